/*
 * Holds the settings for a message dialog: owner window, title, message lines, button data, icon,
 * default answer and a button unlock time. The parameterless constructor sets the defaults: no
 * owner, empty title, icon None, an empty list, new button data, default answer None and a time of
 * 0. Every other constructor chains to it first and then overwrites only the values it takes. The
 * overloads come in pairs, one without and one with an owner Window. One group appends a single
 * message string to the fresh list; the other replaces the list with a List<string> from the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using static Prilaria.MessageBox.Kontrakt.Aufzaehlungen;

namespace Prilaria.MessageBox.Kontrakt.DTOs
{
    public class NachrichtenFensterParameter
    {
        /// <summary>
        /// Every overload runs this first through this(), so any value an overload does not take
        /// keeps the default set here. For example, the three-argument string form leaves Icon
        /// None, DefaultAntwort None and TastenFreischaltenZeit 0.
        /// </summary>
        public NachrichtenFensterParameter()
        {
            this.Owner = null;
            this.Titel = "";
            this.Icon = DialogBildArt.None;
            // Each instance gets its own list, so the single-string overloads add to a list no
            // other instance shares.
            this.Meldung = new List<string>();
            // Overloads replace this with the caller's object, so a null nachrichtenTasten
            // argument leaves TastenDaten null.
            this.TastenDaten = new DialogFensterTastenParameter();
            this.DefaultAntwort = DialogAntwortTyp.None;
            this.TastenFreischaltenZeit = 0;
        }

        #region Titel, Meldung, Nachrichten - Tasten (Texte und Enum)
        /// <summary>
        /// Smallest single-message form: title, one message line and button data. The owner stays
        /// null, icon and default answer stay None, and the unlock time stays 0.
        /// </summary>
        public NachrichtenFensterParameter(string titel, string meldung, DialogFensterTastenParameter nachrichtenTasten) : this()
        {
            this.Titel = titel;
            // Appends to the list from the default constructor, so Meldung holds exactly one entry
            // here, even when meldung is null or empty.
            Meldung.Add(meldung);
            this.TastenDaten = nachrichtenTasten;
        }

        /// <summary>
        /// Same as the previous form plus the owner. The owner overloads are the only way to set
        /// Owner, because its setter is private.
        /// </summary>
        public NachrichtenFensterParameter(Window owner, string titel, string meldung, DialogFensterTastenParameter nachrichtenTasten) : this()
        {
            Owner = owner;
            Titel = titel;
            Meldung.Add(meldung);
            TastenDaten = nachrichtenTasten;
        }

        /// <summary>
        /// Adds an icon, which overwrites the None default; the default answer stays None and the
        /// unlock time 0.
        /// </summary>
        public NachrichtenFensterParameter(string titel, string meldung, DialogFensterTastenParameter nachrichtenTasten, DialogBildArt icon) : this()
        {
            this.Titel = titel;
            Meldung.Add(meldung);
            this.TastenDaten = nachrichtenTasten;
            this.Icon = icon;
        }

        public NachrichtenFensterParameter(Window owner, string titel, string meldung, DialogFensterTastenParameter nachrichtenTasten, DialogBildArt icon) : this()
        {
            Owner = owner;
            Titel = titel;
            Meldung.Add(meldung);
            TastenDaten = nachrichtenTasten;
            Icon = icon;
        }

        /// <summary>
        /// Takes a default answer instead of an icon, so Icon stays None.
        /// </summary>
        public NachrichtenFensterParameter(string titel, string meldung, DialogFensterTastenParameter nachrichtenTasten, DialogAntwortTyp defaultAntwort) : this()
        {
            this.Titel = titel;
            Meldung.Add(meldung);
            this.TastenDaten = nachrichtenTasten;
            DefaultAntwort = defaultAntwort;
        }

        public NachrichtenFensterParameter(Window owner, string titel, string meldung, DialogFensterTastenParameter nachrichtenTasten, DialogAntwortTyp defaultAntwort) : this()
        {
            Owner = owner;
            Titel = titel;
            Meldung.Add(meldung);
            TastenDaten = nachrichtenTasten;
            DefaultAntwort = defaultAntwort;
        }

        /// <summary>
        /// Icon and default answer together; the unlock time stays 0.
        /// </summary>
        public NachrichtenFensterParameter(string titel, string meldung, DialogFensterTastenParameter nachrichtenTasten, DialogBildArt icon, DialogAntwortTyp defaultAntwort) : this()
        {
            this.Titel = titel;
            Meldung.Add(meldung);
            this.TastenDaten = nachrichtenTasten;
            this.Icon = icon;
            DefaultAntwort = defaultAntwort;
        }

        public NachrichtenFensterParameter(Window owner, string titel, string meldung, DialogFensterTastenParameter nachrichtenTasten, DialogBildArt icon, DialogAntwortTyp defaultAntwort) : this()
        {
            Owner = owner;
            Titel = titel;
            Meldung.Add(meldung);
            TastenDaten = nachrichtenTasten;
            this.Icon = icon;
            DefaultAntwort = defaultAntwort;
        }

        /// <summary>
        /// Adds the unlock time. A literal 0 passed as the fourth argument binds here, not to the
        /// icon or default-answer forms: int to int is an exact match, while 0 to an enum is only
        /// an implicit conversion.
        /// </summary>
        public NachrichtenFensterParameter(string titel, string meldung, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit) : this()
        {
            this.Titel = titel;
            Meldung.Add(meldung);
            this.TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
        }

        public NachrichtenFensterParameter(Window owner, string titel, string meldung, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit) : this()
        {
            Owner = owner;
            Titel = titel;
            Meldung.Add(meldung);
            TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
        }

        /// <summary>
        /// Icon plus unlock time; the default answer stays None.
        /// </summary>
        public NachrichtenFensterParameter(string titel, string meldung, DialogFensterTastenParameter nachrichtenTasten, DialogBildArt icon, int tastenFreischaltenZeit) : this()
        {
            this.Titel = titel;
            Meldung.Add(meldung);
            this.TastenDaten = nachrichtenTasten;
            this.Icon = icon;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
        }

        public NachrichtenFensterParameter(Window owner, string titel, string meldung, DialogFensterTastenParameter nachrichtenTasten, DialogBildArt icon, int tastenFreischaltenZeit) : this()
        {
            Owner = owner;
            Titel = titel;
            Meldung.Add(meldung);
            TastenDaten = nachrichtenTasten;
            Icon = icon;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
        }

        /// <summary>
        /// The time comes before the default answer; no overload takes them in the other order.
        /// </summary>
        public NachrichtenFensterParameter(string titel, string meldung, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit, DialogAntwortTyp defaultAntwort) : this()
        {
            this.Titel = titel;
            Meldung.Add(meldung);
            this.TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
            DefaultAntwort = defaultAntwort;
        }

        public NachrichtenFensterParameter(Window owner, string titel, string meldung, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit, DialogAntwortTyp defaultAntwort) : this()
        {
            Owner = owner;
            Titel = titel;
            Meldung.Add(meldung);
            TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
            DefaultAntwort = defaultAntwort;
        }

        /// <summary>
        /// Fullest single-message form without an owner; it sets every property except Owner.
        /// </summary>
        public NachrichtenFensterParameter(string titel, string meldung, DialogFensterTastenParameter nachrichtenTasten, DialogBildArt icon, int tastenFreischaltenZeit, DialogAntwortTyp defaultAntwort) : this()
        {
            this.Titel = titel;
            Meldung.Add(meldung);
            this.TastenDaten = nachrichtenTasten;
            this.Icon = icon;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
            DefaultAntwort = defaultAntwort;
        }

        /// <summary>
        /// Fullest single-message form; only the list object itself comes from the default
        /// constructor.
        /// </summary>
        public NachrichtenFensterParameter(Window owner, string titel, string meldung, DialogFensterTastenParameter nachrichtenTasten, DialogBildArt icon, int tastenFreischaltenZeit, DialogAntwortTyp defaultAntwort) : this()
        {
            Owner = owner;
            Titel = titel;
            Meldung.Add(meldung);
            TastenDaten = nachrichtenTasten;
            Icon = icon;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
            DefaultAntwort = defaultAntwort;
        }
        #endregion

        #region Titel, Meldung[], Nachrichten - Tasten (Texte und Enum)
        /// <summary>
        /// Multi-line group: the list passed in replaces the default one. Only the reference is
        /// stored, so later changes the caller makes to that list show up in Meldung, and a null
        /// list leaves Meldung null.
        /// </summary>
        public NachrichtenFensterParameter(string titel, List<string> meldung, DialogFensterTastenParameter nachrichtenTasten) : this()
        {
            this.Titel = titel;
            Meldung = meldung;
            this.TastenDaten = nachrichtenTasten;
        }

        /// <summary>
        /// Same as the previous form plus the owner, which cannot be set after construction.
        /// </summary>
        public NachrichtenFensterParameter(Window owner, string titel, List<string> meldung, DialogFensterTastenParameter nachrichtenTasten) : this()
        {
            Owner = owner;
            Titel = titel;
            Meldung = meldung;
            TastenDaten = nachrichtenTasten;
        }

        /// <summary>
        /// Multi-line form with an icon; the default answer and unlock time keep their defaults.
        /// </summary>
        public NachrichtenFensterParameter(string titel, List<string> meldung, DialogFensterTastenParameter nachrichtenTasten, DialogBildArt icon) : this()
        {
            this.Titel = titel;
            Meldung = meldung;
            this.TastenDaten = nachrichtenTasten;
            this.Icon = icon;
        }

        public NachrichtenFensterParameter(Window owner, string titel, List<string> meldung, DialogFensterTastenParameter nachrichtenTasten, DialogBildArt icon) : this()
        {
            Owner = owner;
            Titel = titel;
            Meldung = meldung;
            TastenDaten = nachrichtenTasten;
            Icon = icon;
        }

        /// <summary>
        /// Multi-line form with a default answer; Icon stays None.
        /// </summary>
        public NachrichtenFensterParameter(string titel, List<string> meldung, DialogFensterTastenParameter nachrichtenTasten, DialogAntwortTyp defaultAntwort) : this()
        {
            this.Titel = titel;
            Meldung = meldung;
            this.TastenDaten = nachrichtenTasten;
            DefaultAntwort = defaultAntwort;
        }

        public NachrichtenFensterParameter(Window owner, string titel, List<string> meldung, DialogFensterTastenParameter nachrichtenTasten, DialogAntwortTyp defaultAntwort) : this()
        {
            Owner = owner;
            Titel = titel;
            Meldung = meldung;
            TastenDaten = nachrichtenTasten;
            DefaultAntwort = defaultAntwort;
        }

        public NachrichtenFensterParameter(string titel, List<string> meldung, DialogFensterTastenParameter nachrichtenTasten, DialogBildArt icon, DialogAntwortTyp defaultAntwort) : this()
        {
            this.Titel = titel;
            Meldung = meldung;
            this.TastenDaten = nachrichtenTasten;
            this.Icon = icon;
            DefaultAntwort = defaultAntwort;
        }

        public NachrichtenFensterParameter(Window owner, string titel, List<string> meldung, DialogFensterTastenParameter nachrichtenTasten, DialogBildArt icon, DialogAntwortTyp defaultAntwort) : this()
        {
            Owner = owner;
            Titel = titel;
            Meldung = meldung;
            TastenDaten = nachrichtenTasten;
            Icon = icon;
            DefaultAntwort = defaultAntwort;
        }

        /// <summary>
        /// The literal-0 rule applies here as well: a plain 0 in the fourth place picks this int
        /// form over the icon and default-answer forms.
        /// </summary>
        public NachrichtenFensterParameter(string titel, List<string> meldung, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit) : this()
        {
            this.Titel = titel;
            Meldung = meldung;
            this.TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
        }

        public NachrichtenFensterParameter(Window owner, string titel, List<string> meldung, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit) : this()
        {
            Owner = owner;
            Titel = titel;
            Meldung = meldung;
            TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
        }

        /// <summary>
        /// Icon plus unlock time; the default answer stays None.
        /// </summary>
        public NachrichtenFensterParameter(string titel, List<string> meldung, DialogFensterTastenParameter nachrichtenTasten, DialogBildArt icon, int tastenFreischaltenZeit) : this()
        {
            this.Titel = titel;
            Meldung = meldung;
            this.TastenDaten = nachrichtenTasten;
            this.Icon = icon;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
        }

        public NachrichtenFensterParameter(Window owner, string titel, List<string> meldung, DialogFensterTastenParameter nachrichtenTasten, DialogBildArt icon, int tastenFreischaltenZeit) : this()
        {
            Owner = owner;
            Titel = titel;
            Meldung = meldung;
            TastenDaten = nachrichtenTasten;
            Icon = icon;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
        }

        /// <summary>
        /// As in the single-message group, the time comes before the default answer.
        /// </summary>
        public NachrichtenFensterParameter(string titel, List<string> meldung, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit, DialogAntwortTyp defaultAntwort) : this()
        {
            this.Titel = titel;
            Meldung = meldung;
            this.TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
            DefaultAntwort = defaultAntwort;
        }

        public NachrichtenFensterParameter(Window owner, string titel, List<string> meldung, DialogFensterTastenParameter nachrichtenTasten, int tastenFreischaltenZeit, DialogAntwortTyp defaultAntwort) : this()
        {
            Owner = owner;
            Titel = titel;
            Meldung = meldung;
            TastenDaten = nachrichtenTasten;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
            DefaultAntwort = defaultAntwort;
        }

        /// <summary>
        /// Fullest multi-line form without an owner.
        /// </summary>
        public NachrichtenFensterParameter(string titel, List<string> meldung, DialogFensterTastenParameter nachrichtenTasten, DialogBildArt icon, int tastenFreischaltenZeit, DialogAntwortTyp defaultAntwort) : this()
        {
            this.Titel = titel;
            Meldung = meldung;
            this.TastenDaten = nachrichtenTasten;
            this.Icon = icon;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
            DefaultAntwort = defaultAntwort;
        }

        /// <summary>
        /// Largest overload; each argument maps to exactly one property.
        /// </summary>
        public NachrichtenFensterParameter(Window owner, string titel, List<string> meldung, DialogFensterTastenParameter nachrichtenTasten, DialogBildArt icon, int tastenFreischaltenZeit, DialogAntwortTyp defaultAntwort) : this()
        {
            Owner = owner;
            Titel = titel;
            Meldung = meldung;
            TastenDaten = nachrichtenTasten;
            Icon = icon;
            TastenFreischaltenZeit = tastenFreischaltenZeit;
            DefaultAntwort = defaultAntwort;
        }
        #endregion

        /// <summary>
        /// Only the owner constructors set this; every other constructor leaves it null.
        /// </summary>
        public Window Owner { get; private set; }
        public string Titel { get; set; }
        /// <summary>
        /// Publicly settable, so a caller can still replace or edit the message lines after
        /// construction.
        /// </summary>
        public List<string> Meldung { get; set; }
        public DialogFensterTastenParameter TastenDaten { get; set; }
        public DialogBildArt Icon { get; set; }
        public DialogAntwortTyp DefaultAntwort { get; set; }
        /// <summary>
        /// Stored as given with no range check, and it stays 0 unless an overload with an int is
        /// used.
        /// </summary>
        public int TastenFreischaltenZeit { get; set; }
    }
}
