/*
 * Model for a plain message dialog. It adds an image type and a default answer to the shared
 * DialogBasis data.
 */
using System;
using System.Collections.Generic;
using static Prilaria.MessageBox.Kontrakt.Aufzaehlungen;
using Prilaria.MessageBox.Gui;
using System.Windows;

namespace Prilaria.MessageBox.Model
{
    internal class NachrichtenDialog : DialogBasis
    {
        #region -- Konstruktor -- 

        internal NachrichtenDialog(Window owner, String titel, DialogBildArt icon, List<String> text, List<TastenPaar> tastenPaare,
            DialogAntwortTyp defaultAntwort, DialogAntwortTyp dialogAntwort, Int32 tastenFreischaltenZeit)
            : base(owner, titel, text, tastenPaare, dialogAntwort, tastenFreischaltenZeit)
        {
            Icon = icon;
            // The default answer is kept apart from dialogAntwort, which the base stores in its
            // writable DialogAntwort property.
            DefaultAntwort = defaultAntwort;
        }

        #endregion -- Konstruktor -- 

        #region -- Properties -- 

        internal DialogBildArt Icon { get; private set; }
        internal DialogAntwortTyp DefaultAntwort { get; private set; }

        #endregion
    }
}
