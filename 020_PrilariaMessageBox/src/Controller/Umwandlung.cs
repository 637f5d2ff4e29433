/*
 * Static mappings between the WPF message box types and the dialog's own types, used by both
 * controllers on the way in and on the way out. It also assembles the report data for the RTF
 * error report. Every switch has a default branch, so unknown values map to None or to a single OK
 * button instead of throwing.
 */
using static Prilaria.MessageBox.Kontrakt.Aufzaehlungen;
using Prilaria.MessageBox.Kontrakt.DTOs;
using Prilaria.MessageBox.Model;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Prilaria.MessageBox.Controller
{
    internal class Umwandlung
    {
        /// <summary>
        /// MessageBoxImage has aliases with equal values, so Information, Warning, Error and Stop
        /// land in the Asterisk, Exclamation and Hand cases. None and any other value give
        /// DialogBildArt.None.
        /// </summary>
        internal static DialogBildArt WandelMessageBoxImageInDialogBildArtUm(MessageBoxImage messageBoxImage)
        {
            DialogBildArt result;
            switch (messageBoxImage)
            {
                case MessageBoxImage.Asterisk:
                    result = DialogBildArt.Information;
                    break;
                case MessageBoxImage.Exclamation:
                    result = DialogBildArt.Warnung;
                    break;
                case MessageBoxImage.Hand:
                    result = DialogBildArt.Fehler;
                    break;
                case MessageBoxImage.Question:
                    result = DialogBildArt.Frage;
                    break;
                default:
                    result = DialogBildArt.None;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Builds the button list in display order; the underscore marks the access key in WPF
        /// labels. An unknown value falls back to a single OK button.
        /// </summary>
        internal static List<TastenPaar> WandelMbbInListeUm(MessageBoxButton messageBoxButton)
        {
            List<TastenPaar> result = new List<TastenPaar>();

            switch (messageBoxButton)
            {
                case MessageBoxButton.OK:
                    result.Add(new TastenPaar(DialogAntwortTyp.OK, "_Ok"));
                    break;
                case MessageBoxButton.OKCancel:
                    result.Add(new TastenPaar(DialogAntwortTyp.OK, "_Ok"));
                    result.Add(new TastenPaar(DialogAntwortTyp.Abbrechen, "_Abbrechen"));
                    break;
                case MessageBoxButton.YesNo:
                    result.Add(new TastenPaar(DialogAntwortTyp.Ja, "_Ja"));
                    result.Add(new TastenPaar(DialogAntwortTyp.Nein, "_Nein"));
                    break;
                case MessageBoxButton.YesNoCancel:
                    result.Add(new TastenPaar(DialogAntwortTyp.Ja, "_Ja"));
                    result.Add(new TastenPaar(DialogAntwortTyp.Nein, "_Nein"));
                    result.Add(new TastenPaar(DialogAntwortTyp.Abbrechen, "_Abbrechen"));
                    break;
                default:
                    result.Add(new TastenPaar(DialogAntwortTyp.OK, "_Ok"));
                    break;


            }
            return result;
        }

        /// <summary>
        /// Only OK, Ja, Nein and Abbrechen have a counterpart; every other answer, including None,
        /// gives MessageBoxResult.None. Together with WandelMbrInDatUm, these four values
        /// round-trip unchanged.
        /// </summary>
        internal static MessageBoxResult WandelDatInMbrUm(DialogAntwortTyp dialogAntwort)
        {
            MessageBoxResult result;
            switch (dialogAntwort)
            {
                case DialogAntwortTyp.OK:
                    result = MessageBoxResult.OK;
                    break;
                case DialogAntwortTyp.Ja:
                    result = MessageBoxResult.Yes;
                    break;
                case DialogAntwortTyp.Nein:
                    result = MessageBoxResult.No;
                    break;
                case DialogAntwortTyp.Abbrechen:
                    result = MessageBoxResult.Cancel;
                    break;
                default:
                    result = MessageBoxResult.None;
                    break;
            }
            return result;
        }

        internal static DialogAntwortTyp WandelMbrInDatUm(MessageBoxResult messageBoxResult)
        {
            DialogAntwortTyp result;
            switch (messageBoxResult)
            {
                case MessageBoxResult.OK:
                    result = DialogAntwortTyp.OK;
                    break;
                case MessageBoxResult.Yes:
                    result = DialogAntwortTyp.Ja;
                    break;
                case MessageBoxResult.No:
                    result = DialogAntwortTyp.Nein;
                    break;
                case MessageBoxResult.Cancel:
                    result = DialogAntwortTyp.Abbrechen;
                    break;
                default:
                    result = DialogAntwortTyp.None;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Copies the report parameters one to one, then sets Meldungen to the message chain
        /// followed by the outer exception's stack trace as the last entry. For example, messages
        /// ["A, weil", "B"] give Meldungen ["A, weil", "B", stack trace].
        /// </summary>
        internal static RtfModul.FehlerReportDaten WandelFRParameterInFRDatenUm(FehlerReportParameter fRParameter, Exception fehler, List<string> meldung)
        {
            RtfModul.FehlerReportDaten reportDaten = new RtfModul.FehlerReportDaten
            {
                Mandant = fRParameter.Mandant,
                Lanr = fRParameter.Lanr,
                Arbeistplatz = fRParameter.Arbeistplatz,
                ElNummer = fRParameter.ElNummer,
                ElLokalPfad = fRParameter.ElLokalPfad,
                ElPfad = fRParameter.ElPfad,
                Zusatzbemerkung = fRParameter.Zusatzbemerkung,
                FormularName = fRParameter.FormularName,
                FehlermeldungKopf = fRParameter.FehlermeldungKopf
            };

            // Building a new list keeps the added stack trace out of the caller's message list,
            // which the error dialog also displays.
            var nachrichtenListe = new List<string>(meldung);
            nachrichtenListe.Add(fehler.StackTrace);

            var nachrichtenArray = nachrichtenListe.ToArray();
            reportDaten.Meldungen = nachrichtenArray;

            return reportDaten;
        }
    }
}
