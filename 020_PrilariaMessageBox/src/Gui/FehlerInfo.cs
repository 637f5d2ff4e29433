/*
 * Holds one error as a type text and a message text, together with its source locations
 * (FehlerQuelle) in Verlauf and nested FehlerInfo entries, so that errors can form a tree.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Prilaria.MessageBox.Gui
{
    internal class FehlerInfo
    {
        /// <summary>
        /// Starts both texts and both collections empty, so none of the four properties is null
        /// after this constructor runs.
        /// </summary>
        public FehlerInfo()
        {
            FehlerTyp = string.Empty;
            FehlerText = string.Empty;
            Verlauf = new ObservableCollection<FehlerQuelle>();
            InnererFehler = new List<FehlerInfo>();
        }

        public FehlerInfo(string fehlerTyp, string fehlerText) : this()
        {
            FehlerTyp = fehlerTyp;
            FehlerText = fehlerText;
        }

        public string FehlerTyp { get; private set; }

        public string FehlerText { get; private set; }

        public ObservableCollection<FehlerQuelle> Verlauf { get; set; }

        public List<FehlerInfo> InnererFehler { get; set; }

    }// end of class
}
