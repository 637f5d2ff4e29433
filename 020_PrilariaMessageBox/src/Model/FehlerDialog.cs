/*
 * Model for an error dialog. It extends DialogBasis with error message lines, instructions, error
 * info entries, an error code and report data, all stored exactly as passed in.
 */
using System;
using System.Collections.Generic;
using static Prilaria.MessageBox.Kontrakt.Aufzaehlungen;
using Prilaria.MessageBox.Gui;
using System.Windows;
using RtfModul;

namespace Prilaria.MessageBox.Model
{
    internal class FehlerDialog : DialogBasis
    {
        #region -- Konstruktor -- 

        /// <summary>
        /// Title, text, buttons, answer and delay go to DialogBasis, which replaces a null title or
        /// text with an empty value. The error-specific arguments are kept as given, so any of them
        /// may be null.
        /// </summary>
        internal FehlerDialog(Window owner, String titel, List<String> text, List<TastenPaar> tastenPaare,
            List<String> fehlermeldung, List<String> handlungsanweisung, List<FehlerInfo> fehlerInfos,
            String fehlercode, DialogAntwortTyp dialogAntwort, Int32 tastenFreischaltenZeit, FehlerReportDaten reportDaten)
            : base(owner, titel, text, tastenPaare, dialogAntwort, tastenFreischaltenZeit)
        {
            this.Fehlermeldung = fehlermeldung;
            this.Handlungsanweisung = handlungsanweisung;
            this.FehlerInfos = fehlerInfos;
            this.Fehlercode = fehlercode;
            this.ReportDaten = reportDaten;
        }

        #endregion -- Konstruktor -- 

        #region -- Properties -- 

        /// <summary>
        /// Private setters make every error property read-only once the constructor has run.
        /// </summary>
        internal List<String> Fehlermeldung { get; private set; }
        internal List<String> Handlungsanweisung { get; private set; }
        internal List<FehlerInfo> FehlerInfos { get; private set; }
        internal String Fehlercode { get; private set; }
        internal FehlerReportDaten ReportDaten { get; private set; }

        #endregion
    }
}
