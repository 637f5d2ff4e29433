/*
 * Holds the data every dialog model shares: owner window, title, text lines, button pairs, the
 * answer and an enable delay. FehlerDialog and NachrichtenDialog derive from it.
 */
using System;
using System.Collections.Generic;
using static Prilaria.MessageBox.Kontrakt.Aufzaehlungen;
using Prilaria.MessageBox.Gui;
using System.Windows;

namespace Prilaria.MessageBox.Model
{
    abstract class DialogBasis
    {
        #region -- Konstruktor -- 

        internal DialogBasis(Window owner, string titel, List<String> text, List<TastenPaar> tastenPaare,
            DialogAntwortTyp dialogAntwort, int tastenFreischaltenZeit)
        {
            Owner = owner;
            // A null title becomes an empty string and null text becomes an empty list, so readers
            // need no null checks for these two. Button pairs get no such substitution.
            Titel = titel == null ? "" : titel;
            NachrichtenText = text == null ? new List<String>() : text;
            TastenPaare = tastenPaare;
            DialogAntwort = dialogAntwort;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
        }

        #endregion -- Konstruktor -- 

        #region -- Properties -- 

        internal Window Owner { get; private set; }
        internal String Titel { get; private set; }
        internal List<String> NachrichtenText { get; private set; }
        internal List<TastenPaar> TastenPaare { get; private set; }
        /// <summary>
        /// This is the only property whose setter is open to the assembly, so the answer can be
        /// written after construction.
        /// </summary>
        internal DialogAntwortTyp DialogAntwort { get; set; }
        internal Int32 TastenFreischaltenZeit { get; private set; }

        #endregion
    }
}
