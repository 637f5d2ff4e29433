/*
 * Pairs a tab header text with a UserControl. Both start non-null, as an empty string and a new,
 * empty UserControl.
 */
using System;
using System.Windows.Controls;

namespace Prilaria.Konfigurationsdialog.Model
{
    internal class TabControlModel
    {
        public TabControlModel()
        {
            HeaderName = String.Empty;
            TheUserControl = new UserControl();
        }

        public String HeaderName { get; set; }
        public UserControl TheUserControl { get; set; }
    }
}
