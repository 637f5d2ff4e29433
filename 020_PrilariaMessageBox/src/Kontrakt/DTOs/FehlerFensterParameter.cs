/*
 * Collects everything an error dialog is built from into one object: an optional owner window, a
 * title, message lines, the exception, instruction lines, an error code, the button data, an int
 * that defaults to 5, and report settings. Every public constructor first chains to the private
 * parameterless one, which fills in defaults. The constructor body then overwrites only the values
 * its signature names. All overloads require the exception and the button data. Parameters keep
 * one fixed order (owner, titel, meldung, fehler, handlungsanweisung, fehlercode,
 * nachrichtenTasten, tastenFreischaltenZeit, fehlerReportParameter), and absent ones are skipped.
 * Setters are private, so after construction only the contents of referenced objects, such as the
 * lists, can change.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Prilaria.MessageBox.Kontrakt.DTOs
{
    /// <summary>
    /// Consumers read the nine properties at the bottom, and nothing outside the class can assign
    /// them. The constructor chosen therefore fixes every value for the object's lifetime; only the
    /// list contents and the referenced objects stay mutable.
    /// </summary>
    public class FehlerFensterParameter
    {
        /// <summary>
        /// Private, so no caller can build an instance without an exception and button data. It
        /// only supplies defaults. C# runs this initializer before each public constructor's body,
        /// so the body's assignments always win over these values.
        /// </summary>
        private FehlerFensterParameter()
        {
            // Null stands for "no owner window"; only overloads whose first parameter is a Window
            // replace it.
            Owner = null;
            // Empty string rather than null when no titel overload is used, so a reader can take
            // Titel's length or compare it without a null check, unless a caller explicitly passes
            // null as titel.
            Titel = "";
            // A fresh empty list for each instance, so objects built without meldung never share
            // one list and can be enumerated without a null check.
            Meldung = new List<string>();
            // Null only until the constructor body runs: every public overload assigns fehler. A
            // caller may still pass null, and it is then stored unchanged.
            Fehler = null;
            // Same pattern as Meldung: each instance gets its own empty list, which survives only
            // when the overload has no handlungsanweisung parameter.
            Handlungsanweisung = new List<string>();
            // Empty string until one of the overloads with a fehlercode parameter overwrites it.
            Fehlercode = "";
            // Every public overload takes nachrichtenTasten and assigns it, so this instance is
            // replaced in all cases. Passing null there leaves TastenDaten null instead of falling
            // back to this default.
            TastenDaten = new DialogFensterTastenParameter();
            // The value 5 stays for every overload without a tastenFreischaltenZeit parameter.
            // This class attaches no unit to the number and never checks its range.
            TastenFreischaltenZeit = 5;
            // Default report settings, kept by every overload that lacks a FehlerReportParameter
            // argument; each instance gets its own object.
            ReportParameter = new FehlerReportParameter();
        }

        /// <summary>
        /// Smallest overload. Only Fehler and TastenDaten change, so Titel and Fehlercode remain
        /// empty strings, both lists remain empty, Owner stays null, TastenFreischaltenZeit stays 5
        /// and ReportParameter keeps its default object.
        /// </summary>
        public FehlerFensterParameter(Exception fehler, DialogFensterTastenParameter nachrichtenTasten)
            : this()
        {
            // Stored as given without a null check, like every other argument in these
            // constructors.
            Fehler = fehler;
            TastenDaten = nachrichtenTasten;
        }

        /// <summary>
        /// Twin of the overload above with Owner added. Every overload without a Window parameter
        /// has such a twin that takes the Window first and otherwise behaves identically.
        /// </summary>
        public FehlerFensterParameter(Window owner, Exception fehler, DialogFensterTastenParameter nachrichtenTasten)
            : this()
        {
            Owner = owner;
            Fehler = fehler;
            TastenDaten = nachrichtenTasten;
        }

        /// <summary>
        /// The int comes after nachrichtenTasten and is stored unchecked. Example: (fehler, tasten,
        /// 10) yields TastenFreischaltenZeit 10 instead of 5, and (fehler, tasten, 0) or a negative
        /// value is kept as is.
        /// </summary>
        public FehlerFensterParameter(Exception fehler, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit)
            : this()
        {
            Fehler = fehler;
            TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
        }

        /// <summary>
        /// Owner plus the unchecked int; Meldung, Handlungsanweisung, Titel and Fehlercode keep
        /// their defaults.
        /// </summary>
        public FehlerFensterParameter(Window owner, Exception fehler, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit)
            : this()
        {
            Owner = owner;
            Fehler = fehler;
            TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
        }

        /// <summary>
        /// First overload with instruction lines. Handlungsanweisung follows fehler in the
        /// parameter list, which is how it differs from meldung, the other List&lt;string&gt;,
        /// which comes before fehler.
        /// </summary>
        public FehlerFensterParameter(Exception fehler, List<string> handlungsanweisung, DialogFensterTastenParameter nachrichtenTasten)
            : this()
        {
            Fehler = fehler;
            // The caller's list reference itself is stored, not a copy, so lines the caller adds
            // to that list later appear through Handlungsanweisung. Passing null replaces the
            // empty default list with null.
            Handlungsanweisung = handlungsanweisung;
            TastenDaten = nachrichtenTasten;
        }

        /// <summary>
        /// Same as the overload above, with the owner window placed first.
        /// </summary>
        public FehlerFensterParameter(Window owner, Exception fehler, List<string> handlungsanweisung, DialogFensterTastenParameter nachrichtenTasten)
            : this()
        {
            Owner = owner;
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            TastenDaten = nachrichtenTasten;
        }

        /// <summary>
        /// Combines instruction lines with the int override; Meldung stays an empty list and Titel
        /// an empty string.
        /// </summary>
        public FehlerFensterParameter(Exception fehler, List<string> handlungsanweisung, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit)
            : this()
        {
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
        }

        /// <summary>
        /// Owner, exception, instruction lines, buttons and the int; only Titel, Meldung,
        /// Fehlercode and ReportParameter keep defaults.
        /// </summary>
        public FehlerFensterParameter(Window owner, Exception fehler, List<string> handlungsanweisung, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit)
            : this()
        {
            Owner = owner;
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
        }

        /// <summary>
        /// First overload that sets Fehlercode. The string sits between handlungsanweisung and
        /// nachrichtenTasten, and a fehlercode is only accepted together with a handlungsanweisung
        /// list.
        /// </summary>
        public FehlerFensterParameter(Exception fehler, List<string> handlungsanweisung, string fehlercode, DialogFensterTastenParameter nachrichtenTasten)
            : this()
        {
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            // Stored verbatim, so passing null here leaves Fehlercode null rather than the
            // empty-string default.
            Fehlercode = fehlercode;
            TastenDaten = nachrichtenTasten;
        }

        /// <summary>
        /// Owner variant of the fehlercode overload; all other values match the line above.
        /// </summary>
        public FehlerFensterParameter(Window owner, Exception fehler, List<string> handlungsanweisung, string fehlercode, DialogFensterTastenParameter nachrichtenTasten)
            : this()
        {
            Owner = owner;
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            Fehlercode = fehlercode;
            TastenDaten = nachrichtenTasten;
        }

        /// <summary>
        /// Fehlercode plus the int override, which again comes after nachrichtenTasten.
        /// </summary>
        public FehlerFensterParameter(Exception fehler, List<string> handlungsanweisung, string fehlercode, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit)
            : this()
        {
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            Fehlercode = fehlercode;
            TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
        }

        /// <summary>
        /// Fullest overload that has neither meldung nor titel nor report settings. Meldung stays
        /// an empty list, Titel an empty string and ReportParameter its default object.
        /// </summary>
        public FehlerFensterParameter(Window owner, Exception fehler, List<string> handlungsanweisung, string fehlercode, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit)
            : this()
        {
            Owner = owner;
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            Fehlercode = fehlercode;
            TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
        }

        /// <summary>
        /// Start of the meldung group. Here meldung precedes fehler, while in the overloads above
        /// handlungsanweisung follows it, so two List&lt;string&gt; arguments are told apart purely
        /// by their position relative to the Exception.
        /// </summary>
        public FehlerFensterParameter(List<string> meldung, Exception fehler, DialogFensterTastenParameter nachrichtenTasten)
            : this()
        {
            // Takes the caller's list by reference, so changes to it after construction are
            // visible through Meldung; null replaces the empty default.
            Meldung = meldung;
            Fehler = fehler;
            TastenDaten = nachrichtenTasten;
        }

        /// <summary>
        /// Owner twin of the meldung overload; Handlungsanweisung keeps its own fresh empty list.
        /// </summary>
        public FehlerFensterParameter(Window owner, List<string> meldung, Exception fehler, DialogFensterTastenParameter nachrichtenTasten)
            : this()
        {
            Owner = owner;
            Meldung = meldung;
            Fehler = fehler;
            TastenDaten = nachrichtenTasten;
        }

        /// <summary>
        /// Message lines plus the int override; Titel remains an empty string.
        /// </summary>
        public FehlerFensterParameter(List<string> meldung, Exception fehler, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit)
            : this()
        {
            Meldung = meldung;
            Fehler = fehler;
            TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
        }

        /// <summary>
        /// Owner, message lines and the int; both string properties keep their empty defaults.
        /// </summary>
        public FehlerFensterParameter(Window owner, List<string> meldung, Exception fehler, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit)
            : this()
        {
            Owner = owner;
            Meldung = meldung;
            Fehler = fehler;
            TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
        }

        /// <summary>
        /// Both lists supplied: the first List&lt;string&gt; becomes Meldung and the one after the
        /// exception becomes Handlungsanweisung. Swapping them swaps what the dialog data carries,
        /// because the compiler cannot tell them apart.
        /// </summary>
        public FehlerFensterParameter(List<string> meldung, Exception fehler, List<string> handlungsanweisung, DialogFensterTastenParameter nachrichtenTasten)
            : this()
        {
            Meldung = meldung;
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            TastenDaten = nachrichtenTasten;
        }

        /// <summary>
        /// Owner twin of the two-list overload above.
        /// </summary>
        public FehlerFensterParameter(Window owner, List<string> meldung, Exception fehler, List<string> handlungsanweisung, DialogFensterTastenParameter nachrichtenTasten)
            : this()
        {
            Owner = owner;
            Meldung = meldung;
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            TastenDaten = nachrichtenTasten;
        }

        /// <summary>
        /// Two lists plus the int override; Fehlercode stays empty and ReportParameter keeps its
        /// default.
        /// </summary>
        public FehlerFensterParameter(List<string> meldung, Exception fehler, List<string> handlungsanweisung, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit)
            : this()
        {
            Meldung = meldung;
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
        }

        /// <summary>
        /// Owner, both lists and the int; only Titel, Fehlercode and ReportParameter stay at their
        /// defaults.
        /// </summary>
        public FehlerFensterParameter(Window owner, List<string> meldung, Exception fehler, List<string> handlungsanweisung, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit)
            : this()
        {
            Owner = owner;
            Meldung = meldung;
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
        }

        /// <summary>
        /// Both lists plus fehlercode. As elsewhere, the code is only accepted after a
        /// handlungsanweisung list.
        /// </summary>
        public FehlerFensterParameter(List<string> meldung, Exception fehler, List<string> handlungsanweisung, string fehlercode, DialogFensterTastenParameter nachrichtenTasten)
            : this()
        {
            Meldung = meldung;
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            Fehlercode = fehlercode;
            TastenDaten = nachrichtenTasten;
        }

        /// <summary>
        /// Owner twin of the overload above.
        /// </summary>
        public FehlerFensterParameter(Window owner, List<string> meldung, Exception fehler, List<string> handlungsanweisung, string fehlercode, DialogFensterTastenParameter nachrichtenTasten)
            : this()
        {
            Owner = owner;
            Meldung = meldung;
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            Fehlercode = fehlercode;
            TastenDaten = nachrichtenTasten;
        }

        /// <summary>
        /// Everything except owner, titel and report settings; the int sits after
        /// nachrichtenTasten.
        /// </summary>
        public FehlerFensterParameter(List<string> meldung, Exception fehler, List<string> handlungsanweisung, string fehlercode, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit)
            : this()
        {
            Meldung = meldung;
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            Fehlercode = fehlercode;
            TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
        }

        /// <summary>
        /// Fullest meldung overload without titel or report settings, so Titel remains an empty
        /// string and ReportParameter its default object.
        /// </summary>
        public FehlerFensterParameter(Window owner, List<string> meldung, Exception fehler, List<string> handlungsanweisung, string fehlercode, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit)
            : this()
        {
            Owner = owner;
            Meldung = meldung;
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            Fehlercode = fehlercode;
            TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
        }

        /// <summary>
        /// Start of the titel group. Every titel overload also requires meldung, so no constructor
        /// sets a title while leaving the message list at its default.
        /// </summary>
        public FehlerFensterParameter(string titel, List<string> meldung, Exception fehler, DialogFensterTastenParameter nachrichtenTasten)
            : this()
        {
            // Stored as given; passing null replaces the empty-string default with null.
            Titel = titel;
            Meldung = meldung;
            Fehler = fehler;
            TastenDaten = nachrichtenTasten;
        }

        /// <summary>
        /// Owner twin of the titel overload; Handlungsanweisung and Fehlercode keep their defaults.
        /// </summary>
        public FehlerFensterParameter(Window owner, string titel, List<string> meldung, Exception fehler, DialogFensterTastenParameter nachrichtenTasten)
            : this()
        {
            Owner = owner;
            Titel = titel;
            Meldung = meldung;
            Fehler = fehler;
            TastenDaten = nachrichtenTasten;
        }

        /// <summary>
        /// Title and message lines plus the int override.
        /// </summary>
        public FehlerFensterParameter(string titel, List<string> meldung, Exception fehler, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit)
            : this()
        {
            Titel = titel;
            Meldung = meldung;
            Fehler = fehler;
            TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
        }

        /// <summary>
        /// Owner, title, message lines and the int.
        /// </summary>
        public FehlerFensterParameter(Window owner, string titel, List<string> meldung, Exception fehler, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit)
            : this()
        {
            Owner = owner;
            Titel = titel;
            Meldung = meldung;
            Fehler = fehler;
            TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
        }

        /// <summary>
        /// Title with both lists. Titel is a string and comes first, so it cannot be confused with
        /// either list.
        /// </summary>
        public FehlerFensterParameter(string titel, List<string> meldung, Exception fehler, List<string> handlungsanweisung, DialogFensterTastenParameter nachrichtenTasten)
            : this()
        {
            Titel = titel;
            Meldung = meldung;
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            TastenDaten = nachrichtenTasten;
        }

        /// <summary>
        /// Owner twin of the overload above.
        /// </summary>
        public FehlerFensterParameter(Window owner, string titel, List<string> meldung, Exception fehler, List<string> handlungsanweisung, DialogFensterTastenParameter nachrichtenTasten)
            : this()
        {
            Owner = owner;
            Titel = titel;
            Meldung = meldung;
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            TastenDaten = nachrichtenTasten;
        }

        /// <summary>
        /// Title, both lists and the int; Fehlercode stays an empty string.
        /// </summary>
        public FehlerFensterParameter(string titel, List<string> meldung, Exception fehler, List<string> handlungsanweisung, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit)
            : this()
        {
            Titel = titel;
            Meldung = meldung;
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
        }

        /// <summary>
        /// Owner, title, both lists and the int; Fehlercode and ReportParameter keep their
        /// defaults.
        /// </summary>
        public FehlerFensterParameter(Window owner, string titel, List<string> meldung, Exception fehler, List<string> handlungsanweisung, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit)
            : this()
        {
            Owner = owner;
            Titel = titel;
            Meldung = meldung;
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
        }

        /// <summary>
        /// Title, both lists and a fehlercode. The two strings are separated by the message lines,
        /// the exception and the instruction lines, so titel and fehlercode cannot be swapped by
        /// mistake.
        /// </summary>
        public FehlerFensterParameter(string titel, List<string> meldung, Exception fehler, List<string> handlungsanweisung, string fehlercode, DialogFensterTastenParameter nachrichtenTasten)
            : this()
        {
            Titel = titel;
            Meldung = meldung;
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            Fehlercode = fehlercode;
            TastenDaten = nachrichtenTasten;
        }

        /// <summary>
        /// Owner twin of the overload above.
        /// </summary>
        public FehlerFensterParameter(Window owner, string titel, List<string> meldung, Exception fehler, List<string> handlungsanweisung, string fehlercode, DialogFensterTastenParameter nachrichtenTasten)
            : this()
        {
            Owner = owner;
            Titel = titel;
            Meldung = meldung;
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            Fehlercode = fehlercode;
            TastenDaten = nachrichtenTasten;
        }

        /// <summary>
        /// Everything but owner and report settings.
        /// </summary>
        public FehlerFensterParameter(string titel, List<string> meldung, Exception fehler, List<string> handlungsanweisung, string fehlercode, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit)
            : this()
        {
            Titel = titel;
            Meldung = meldung;
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            Fehlercode = fehlercode;
            TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
        }

        /// <summary>
        /// Fullest overload without report settings: it assigns every property except
        /// ReportParameter, which keeps the default object from the private constructor.
        /// </summary>
        public FehlerFensterParameter(Window owner, string titel, List<string> meldung, Exception fehler, List<string> handlungsanweisung, string fehlercode, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit)
            : this()
        {
            Owner = owner;
            Titel = titel;
            Meldung = meldung;
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            Fehlercode = fehlercode;
            TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
        }

        /// <summary>
        /// Start of the report group. It mirrors the three groups above with fehlerReportParameter
        /// always last, after tastenFreischaltenZeit when both are present.
        /// </summary>
        public FehlerFensterParameter(Exception fehler, DialogFensterTastenParameter nachrichtenTasten, FehlerReportParameter fehlerReportParameter)
            : this()
        {
            Fehler = fehler;
            TastenDaten = nachrichtenTasten;
            // Replaces the per-instance default; passing null leaves ReportParameter null instead
            // of the default object.
            ReportParameter = fehlerReportParameter;
        }

        /// <summary>
        /// Owner twin of the report overload above.
        /// </summary>
        public FehlerFensterParameter(Window owner, Exception fehler, DialogFensterTastenParameter nachrichtenTasten, FehlerReportParameter fehlerReportParameter)
            : this()
        {
            Owner = owner;
            Fehler = fehler;
            TastenDaten = nachrichtenTasten;
            ReportParameter = fehlerReportParameter;
        }

        /// <summary>
        /// Order here is buttons, then the int, then report settings. Example: (fehler, tasten, 3,
        /// report) sets TastenFreischaltenZeit to 3 and ReportParameter to report.
        /// </summary>
        public FehlerFensterParameter(Exception fehler, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit, FehlerReportParameter fehlerReportParameter)
            : this()
        {
            Fehler = fehler;
            TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
            ReportParameter = fehlerReportParameter;
        }

        /// <summary>
        /// Owner, exception, buttons, the int and report settings; titel, meldung,
        /// handlungsanweisung and fehlercode stay at their defaults.
        /// </summary>
        public FehlerFensterParameter(Window owner, Exception fehler, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit, FehlerReportParameter fehlerReportParameter)
            : this()
        {
            Owner = owner;
            Fehler = fehler;
            TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
            ReportParameter = fehlerReportParameter;
        }

        /// <summary>
        /// Instruction lines with report settings; the int stays 5.
        /// </summary>
        public FehlerFensterParameter(Exception fehler, List<string> handlungsanweisung, DialogFensterTastenParameter nachrichtenTasten, FehlerReportParameter fehlerReportParameter)
            : this()
        {
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            TastenDaten = nachrichtenTasten;
            ReportParameter = fehlerReportParameter;
        }

        /// <summary>
        /// Owner twin of the overload above.
        /// </summary>
        public FehlerFensterParameter(Window owner, Exception fehler, List<string> handlungsanweisung, DialogFensterTastenParameter nachrichtenTasten, FehlerReportParameter fehlerReportParameter)
            : this()
        {
            Owner = owner;
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            TastenDaten = nachrichtenTasten;
            ReportParameter = fehlerReportParameter;
        }

        /// <summary>
        /// Instruction lines, the int and report settings.
        /// </summary>
        public FehlerFensterParameter(Exception fehler, List<string> handlungsanweisung, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit, FehlerReportParameter fehlerReportParameter)
            : this()
        {
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
            ReportParameter = fehlerReportParameter;
        }

        /// <summary>
        /// Owner variant of the overload above.
        /// </summary>
        public FehlerFensterParameter(Window owner, Exception fehler, List<string> handlungsanweisung, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit, FehlerReportParameter fehlerReportParameter)
            : this()
        {
            Owner = owner;
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
            ReportParameter = fehlerReportParameter;
        }

        /// <summary>
        /// Fehlercode with report settings; Meldung stays an empty list.
        /// </summary>
        public FehlerFensterParameter(Exception fehler, List<string> handlungsanweisung, string fehlercode, DialogFensterTastenParameter nachrichtenTasten, FehlerReportParameter fehlerReportParameter)
            : this()
        {
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            Fehlercode = fehlercode;
            TastenDaten = nachrichtenTasten;
            ReportParameter = fehlerReportParameter;
        }

        /// <summary>
        /// Owner twin of the fehlercode report overload.
        /// </summary>
        public FehlerFensterParameter(Window owner, Exception fehler, List<string> handlungsanweisung, string fehlercode, DialogFensterTastenParameter nachrichtenTasten, FehlerReportParameter fehlerReportParameter)
            : this()
        {
            Owner = owner;
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            Fehlercode = fehlercode;
            TastenDaten = nachrichtenTasten;
            ReportParameter = fehlerReportParameter;
        }

        /// <summary>
        /// Fehlercode, the int and report settings; only Owner, Titel and Meldung keep their
        /// defaults.
        /// </summary>
        public FehlerFensterParameter(Exception fehler, List<string> handlungsanweisung, string fehlercode, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit, FehlerReportParameter fehlerReportParameter)
            : this()
        {
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            Fehlercode = fehlercode;
            TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
            ReportParameter = fehlerReportParameter;
        }

        /// <summary>
        /// Fullest overload in the exception-first part of the report group; Titel stays an empty
        /// string and Meldung an empty list.
        /// </summary>
        public FehlerFensterParameter(Window owner, Exception fehler, List<string> handlungsanweisung, string fehlercode, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit, FehlerReportParameter fehlerReportParameter)
            : this()
        {
            Owner = owner;
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            Fehlercode = fehlercode;
            TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
            ReportParameter = fehlerReportParameter;
        }

        /// <summary>
        /// Meldung part of the report group, with the same positional rule: meldung before fehler,
        /// handlungsanweisung after it.
        /// </summary>
        public FehlerFensterParameter(List<string> meldung, Exception fehler, DialogFensterTastenParameter nachrichtenTasten, FehlerReportParameter fehlerReportParameter)
            : this()
        {
            Meldung = meldung;
            Fehler = fehler;
            TastenDaten = nachrichtenTasten;
            ReportParameter = fehlerReportParameter;
        }

        /// <summary>
        /// Owner twin of the overload above.
        /// </summary>
        public FehlerFensterParameter(Window owner, List<string> meldung, Exception fehler, DialogFensterTastenParameter nachrichtenTasten, FehlerReportParameter fehlerReportParameter)
            : this()
        {
            Owner = owner;
            Meldung = meldung;
            Fehler = fehler;
            TastenDaten = nachrichtenTasten;
            ReportParameter = fehlerReportParameter;
        }

        /// <summary>
        /// Message lines, the int and report settings.
        /// </summary>
        public FehlerFensterParameter(List<string> meldung, Exception fehler, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit, FehlerReportParameter fehlerReportParameter)
            : this()
        {
            Meldung = meldung;
            Fehler = fehler;
            TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
            ReportParameter = fehlerReportParameter;
        }

        /// <summary>
        /// Owner, message lines, the int and report settings.
        /// </summary>
        public FehlerFensterParameter(Window owner, List<string> meldung, Exception fehler, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit, FehlerReportParameter fehlerReportParameter)
            : this()
        {
            Owner = owner;
            Meldung = meldung;
            Fehler = fehler;
            TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
            ReportParameter = fehlerReportParameter;
        }

        /// <summary>
        /// Both lists with report settings; both list references are stored without copying.
        /// </summary>
        public FehlerFensterParameter(List<string> meldung, Exception fehler, List<string> handlungsanweisung, DialogFensterTastenParameter nachrichtenTasten, FehlerReportParameter fehlerReportParameter)
            : this()
        {
            Meldung = meldung;
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            TastenDaten = nachrichtenTasten;
            ReportParameter = fehlerReportParameter;
        }

        /// <summary>
        /// Owner twin of the two-list report overload.
        /// </summary>
        public FehlerFensterParameter(Window owner, List<string> meldung, Exception fehler, List<string> handlungsanweisung, DialogFensterTastenParameter nachrichtenTasten, FehlerReportParameter fehlerReportParameter)
            : this()
        {
            Owner = owner;
            Meldung = meldung;
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            TastenDaten = nachrichtenTasten;
            ReportParameter = fehlerReportParameter;
        }

        /// <summary>
        /// Both lists, the int and report settings; Fehlercode stays empty.
        /// </summary>
        public FehlerFensterParameter(List<string> meldung, Exception fehler, List<string> handlungsanweisung, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit, FehlerReportParameter fehlerReportParameter)
            : this()
        {
            Meldung = meldung;
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
            ReportParameter = fehlerReportParameter;
        }

        /// <summary>
        /// Owner variant of the overload above.
        /// </summary>
        public FehlerFensterParameter(Window owner, List<string> meldung, Exception fehler, List<string> handlungsanweisung, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit, FehlerReportParameter fehlerReportParameter)
            : this()
        {
            Owner = owner;
            Meldung = meldung;
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
            ReportParameter = fehlerReportParameter;
        }

        /// <summary>
        /// Both lists, fehlercode and report settings; the int keeps its default of 5.
        /// </summary>
        public FehlerFensterParameter(List<string> meldung, Exception fehler, List<string> handlungsanweisung, string fehlercode, DialogFensterTastenParameter nachrichtenTasten, FehlerReportParameter fehlerReportParameter)
            : this()
        {
            Meldung = meldung;
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            Fehlercode = fehlercode;
            TastenDaten = nachrichtenTasten;
            ReportParameter = fehlerReportParameter;
        }

        /// <summary>
        /// Owner twin of the overload above.
        /// </summary>
        public FehlerFensterParameter(Window owner, List<string> meldung, Exception fehler, List<string> handlungsanweisung, string fehlercode, DialogFensterTastenParameter nachrichtenTasten, FehlerReportParameter fehlerReportParameter)
            : this()
        {
            Owner = owner;
            Meldung = meldung;
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            Fehlercode = fehlercode;
            TastenDaten = nachrichtenTasten;
            ReportParameter = fehlerReportParameter;
        }

        /// <summary>
        /// Everything except owner and titel.
        /// </summary>
        public FehlerFensterParameter(List<string> meldung, Exception fehler, List<string> handlungsanweisung, string fehlercode, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit, FehlerReportParameter fehlerReportParameter)
            : this()
        {
            Meldung = meldung;
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            Fehlercode = fehlercode;
            TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
            ReportParameter = fehlerReportParameter;
        }

        /// <summary>
        /// Fullest overload without a title. Titel is the only property left at its default, the
        /// empty string.
        /// </summary>
        public FehlerFensterParameter(Window owner, List<string> meldung, Exception fehler, List<string> handlungsanweisung, string fehlercode, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit, FehlerReportParameter fehlerReportParameter)
            : this()
        {
            Owner = owner;
            Meldung = meldung;
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            Fehlercode = fehlercode;
            TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
            ReportParameter = fehlerReportParameter;
        }
        /// <summary>
        /// Titel part of the report group. As in the earlier titel overloads, meldung is always
        /// required alongside the title.
        /// </summary>
        public FehlerFensterParameter(string titel, List<string> meldung, Exception fehler, DialogFensterTastenParameter nachrichtenTasten, FehlerReportParameter fehlerReportParameter)
            : this()
        {
            Titel = titel;
            Meldung = meldung;
            Fehler = fehler;
            TastenDaten = nachrichtenTasten;
            ReportParameter = fehlerReportParameter;
        }

        /// <summary>
        /// Owner twin of the overload above.
        /// </summary>
        public FehlerFensterParameter(Window owner, string titel, List<string> meldung, Exception fehler, DialogFensterTastenParameter nachrichtenTasten, FehlerReportParameter fehlerReportParameter)
            : this()
        {
            Owner = owner;
            Titel = titel;
            Meldung = meldung;
            Fehler = fehler;
            TastenDaten = nachrichtenTasten;
            ReportParameter = fehlerReportParameter;
        }

        /// <summary>
        /// Title, message lines, the int and report settings.
        /// </summary>
        public FehlerFensterParameter(string titel, List<string> meldung, Exception fehler, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit, FehlerReportParameter fehlerReportParameter)
            : this()
        {
            Titel = titel;
            Meldung = meldung;
            Fehler = fehler;
            TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
            ReportParameter = fehlerReportParameter;
        }

        /// <summary>
        /// Owner variant of the overload above.
        /// </summary>
        public FehlerFensterParameter(Window owner, string titel, List<string> meldung, Exception fehler, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit, FehlerReportParameter fehlerReportParameter)
            : this()
        {
            Owner = owner;
            Titel = titel;
            Meldung = meldung;
            Fehler = fehler;
            TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
            ReportParameter = fehlerReportParameter;
        }

        /// <summary>
        /// Title, both lists and report settings; Fehlercode stays empty and the int stays 5.
        /// </summary>
        public FehlerFensterParameter(string titel, List<string> meldung, Exception fehler, List<string> handlungsanweisung, DialogFensterTastenParameter nachrichtenTasten, FehlerReportParameter fehlerReportParameter)
            : this()
        {
            Titel = titel;
            Meldung = meldung;
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            TastenDaten = nachrichtenTasten;
            ReportParameter = fehlerReportParameter;
        }

        /// <summary>
        /// Owner twin of the overload above.
        /// </summary>
        public FehlerFensterParameter(Window owner, string titel, List<string> meldung, Exception fehler, List<string> handlungsanweisung, DialogFensterTastenParameter nachrichtenTasten, FehlerReportParameter fehlerReportParameter)
            : this()
        {
            Owner = owner;
            Titel = titel;
            Meldung = meldung;
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            TastenDaten = nachrichtenTasten;
            ReportParameter = fehlerReportParameter;
        }

        /// <summary>
        /// Title, both lists, the int and report settings.
        /// </summary>
        public FehlerFensterParameter(string titel, List<string> meldung, Exception fehler, List<string> handlungsanweisung, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit, FehlerReportParameter fehlerReportParameter)
            : this()
        {
            Titel = titel;
            Meldung = meldung;
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
            ReportParameter = fehlerReportParameter;
        }

        /// <summary>
        /// Owner variant of the overload above; only Fehlercode keeps its default.
        /// </summary>
        public FehlerFensterParameter(Window owner, string titel, List<string> meldung, Exception fehler, List<string> handlungsanweisung, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit, FehlerReportParameter fehlerReportParameter)
            : this()
        {
            Owner = owner;
            Titel = titel;
            Meldung = meldung;
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
            ReportParameter = fehlerReportParameter;
        }

        /// <summary>
        /// Title, both lists, fehlercode and report settings; the int stays 5 and Owner stays null.
        /// </summary>
        public FehlerFensterParameter(string titel, List<string> meldung, Exception fehler, List<string> handlungsanweisung, string fehlercode, DialogFensterTastenParameter nachrichtenTasten, FehlerReportParameter fehlerReportParameter)
            : this()
        {
            Titel = titel;
            Meldung = meldung;
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            Fehlercode = fehlercode;
            TastenDaten = nachrichtenTasten;
            ReportParameter = fehlerReportParameter;
        }

        /// <summary>
        /// Everything except the int, which keeps its default of 5.
        /// </summary>
        public FehlerFensterParameter(Window owner, string titel, List<string> meldung, Exception fehler, List<string> handlungsanweisung, string fehlercode, DialogFensterTastenParameter nachrichtenTasten, FehlerReportParameter fehlerReportParameter)
            : this()
        {
            Owner = owner;
            Titel = titel;
            Meldung = meldung;
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            Fehlercode = fehlercode;
            TastenDaten = nachrichtenTasten;
            ReportParameter = fehlerReportParameter;
        }

        /// <summary>
        /// Everything except the owner window, which stays null.
        /// </summary>
        public FehlerFensterParameter(string titel, List<string> meldung, Exception fehler, List<string> handlungsanweisung, string fehlercode, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit, FehlerReportParameter fehlerReportParameter)
            : this()
        {
            Titel = titel;
            Meldung = meldung;
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            Fehlercode = fehlercode;
            TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
            ReportParameter = fehlerReportParameter;
        }

        /// <summary>
        /// Fullest overload: it assigns all nine properties, so none of the private constructor's
        /// defaults survive.
        /// </summary>
        public FehlerFensterParameter(Window owner, string titel, List<string> meldung, Exception fehler, List<string> handlungsanweisung, string fehlercode, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit, FehlerReportParameter fehlerReportParameter)
            : this()
        {
            Owner = owner;
            Titel = titel;
            Meldung = meldung;
            Fehler = fehler;
            Handlungsanweisung = handlungsanweisung;
            Fehlercode = fehlercode;
            TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
            ReportParameter = fehlerReportParameter;
        }

        /// <summary>
        /// Null unless an overload with a leading Window parameter was used.
        /// </summary>
        public Window Owner { get; private set; }
        /// <summary>
        /// Empty string by default; holds whatever the caller passed, including null.
        /// </summary>
        public string Titel { get; private set; }
        /// <summary>
        /// Either a fresh empty list or the caller's own list instance.
        /// </summary>
        public List<string> Meldung { get; private set; }
        /// <summary>
        /// Set by every public overload, but it may be null if the caller passed null.
        /// </summary>
        public Exception Fehler { get; private set; }
        /// <summary>
        /// Like Meldung: either a fresh empty list or the caller's own list instance.
        /// </summary>
        public List<string> Handlungsanweisung { get; private set; }
        /// <summary>
        /// Empty string unless an overload with fehlercode was used.
        /// </summary>
        public string Fehlercode { get; private set; }
        /// <summary>
        /// Always the caller's nachrichtenTasten argument, because every public overload assigns
        /// it.
        /// </summary>
        public DialogFensterTastenParameter TastenDaten { get; private set; }
        /// <summary>
        /// 5 unless an overload with tastenFreischaltenZeit supplied another value; no range is
        /// enforced.
        /// </summary>
        public int TastenFreischaltenZeit { get; private set; }
        /// <summary>
        /// A per-instance default FehlerReportParameter unless an overload from the report group
        /// supplied one.
        /// </summary>
        public FehlerReportParameter ReportParameter { get; private set; }
    }
}
