/*
 * Holds the ordered list of dialog buttons, each a TastenPaar pairing a DialogAntwortTyp answer
 * with its button text. The text-only constructors pick fixed answers by button count, the typed
 * ones take answers from the caller, and the list constructor adopts a given list or falls back to
 * one OK button. Every public constructor chains to the parameterless one, so the list exists
 * before any button is added.
 */
namespace Prilaria.MessageBox.Kontrakt.DTOs
{
    using System.Collections.Generic;
    using static Aufzaehlungen;
    using Model;

    public class DialogFensterTastenParameter
    {
        /// <summary>
        /// Internal, so code outside the assembly must state its buttons through a public
        /// constructor.
        /// </summary>
        internal DialogFensterTastenParameter()
        {
            ListeNachrichtenFensterTasten = new List<TastenPaar>();
        }

        public DialogFensterTastenParameter(string tastenText)
            : this()
        {
            ListeNachrichtenFensterTasten.Add(new TastenPaar(DialogAntwortTyp.OK, tastenText));
        }

        /// <summary>
        /// Two texts become OK then Abbrechen; list order is the order in which pairs are added.
        /// </summary>
        public DialogFensterTastenParameter(string tastenText1, string tastenText2)
            : this()
        {
            ListeNachrichtenFensterTasten.Add(new TastenPaar(DialogAntwortTyp.OK, tastenText1));
            ListeNachrichtenFensterTasten.Add(new TastenPaar(DialogAntwortTyp.Abbrechen, tastenText2));
        }

        /// <summary>
        /// Three texts become Ja, Nein and Abbrechen, so Abbrechen moves to third place here.
        /// </summary>
        public DialogFensterTastenParameter(string tastenText1, string tastenText2, string tastenText3)
            : this()
        {
            ListeNachrichtenFensterTasten.Add(new TastenPaar(DialogAntwortTyp.Ja, tastenText1));
            ListeNachrichtenFensterTasten.Add(new TastenPaar(DialogAntwortTyp.Nein, tastenText2));
            ListeNachrichtenFensterTasten.Add(new TastenPaar(DialogAntwortTyp.Abbrechen, tastenText3));
        }

        /// <summary>
        /// Answers are not checked, so the same DialogAntwortTyp may appear on several buttons.
        /// </summary>
        public DialogFensterTastenParameter(DialogAntwortTyp tastenAntwort, string tastenText)
            : this()
        {
            ListeNachrichtenFensterTasten.Add(new TastenPaar(tastenAntwort, tastenText));
        }

        public DialogFensterTastenParameter(DialogAntwortTyp tastenAntwort1, string tastenText1, DialogAntwortTyp tastenAntwort2, string tastenText2)
            : this()
        {
            ListeNachrichtenFensterTasten.Add(new TastenPaar(tastenAntwort1, tastenText1));
            ListeNachrichtenFensterTasten.Add(new TastenPaar(tastenAntwort2, tastenText2));
        }

        public DialogFensterTastenParameter(DialogAntwortTyp tastenAntwort1, string tastenText1, DialogAntwortTyp tastenAntwort2, string tastenText2, DialogAntwortTyp tastenAntwort3, string tastenText3)
            : this()
        {
            ListeNachrichtenFensterTasten.Add(new TastenPaar(tastenAntwort1, tastenText1));
            ListeNachrichtenFensterTasten.Add(new TastenPaar(tastenAntwort2, tastenText2));
            ListeNachrichtenFensterTasten.Add(new TastenPaar(tastenAntwort3, tastenText3));
        }

        public DialogFensterTastenParameter(DialogAntwortTyp tastenAntwort1, string tastenText1, DialogAntwortTyp tastenAntwort2, string tastenText2, DialogAntwortTyp tastenAntwort3, string tastenText3, DialogAntwortTyp tastenAntwort4, string tastenText4)
            : this()
        {
            ListeNachrichtenFensterTasten.Add(new TastenPaar(tastenAntwort1, tastenText1));
            ListeNachrichtenFensterTasten.Add(new TastenPaar(tastenAntwort2, tastenText2));
            ListeNachrichtenFensterTasten.Add(new TastenPaar(tastenAntwort3, tastenText3));
            ListeNachrichtenFensterTasten.Add(new TastenPaar(tastenAntwort4, tastenText4));
        }

        public DialogFensterTastenParameter(List<TastenPaar> tastenListe) : this()
        {
            // A null list yields one OK button with text "_OK"; an empty list is kept and yields
            // no buttons.
            if (tastenListe == null)
            {
                ListeNachrichtenFensterTasten.Add(new TastenPaar(DialogAntwortTyp.OK, "_OK"));
            }
            else
            {
                // The caller's list is stored itself, not copied, so later changes to it show
                // here; the list made by this() is dropped.
                ListeNachrichtenFensterTasten = tastenListe;
            }
        }

        internal List<TastenPaar> ListeNachrichtenFensterTasten { get; set; }
    }
}
