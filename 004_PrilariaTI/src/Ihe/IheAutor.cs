/*
 * Models a document author as separate name parts plus identifier, institution, roles,
 * specialities and contacts, and converts it to and from text. VollerName, VollerNameOhneZusaetze
 * and GetLangForm build display strings and skip blank parts. GetPersonStringValue writes the name
 * parts as one caret-separated string, and SetPersonValue reads such a string back into the same
 * fields. Equality looks only at Identifier, Nachname and Vorname.
 */
using Prilaria.TI.Konnektor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Prilaria.TI.Ihe
{
    public class IheAutor
    {
        /// <summary>
        /// GetLangForm labels this as LANR, and GetPersonStringValue puts it in component 0.
        /// </summary>
        public string Identifier { get; set; }

        public string Nachname { get; set; }

        public string Vorname { get; set; }

        /// <summary>
        /// Im Gegensatz zu Vorname wie bspw. bei John Forbes Nash, Jr.
        /// </summary>
        public string WeitereVornamen { get; set; }

        public string Namenszusatz { get; set; }
        public string Namensvorsatz { get; set; }

        public string Institution { get; set; }

        public List<IHEXDSauthorRole> Rolle { get; set; }
        public List<IHEXDSauthorSpeciality> Spezialisierung { get; set; }
        public List<Kontakt> Telekommunikation { get; set; }

        public string AutorGuid { get; set; }


        public string VollerName
        {
            get
            {
                // Order is prefix, first name, further first names, surname, suffix. Null or blank
                // parts are dropped, so Vorname "X" and Nachname "Y" alone give "X Y".
                List<string> name = new List<string>() { Namensvorsatz, Vorname, WeitereVornamen, Nachname, Namenszusatz };
                return string.Join(" ", name.Where(x => !string.IsNullOrWhiteSpace(x)));
            }
        }
        public string VollerNameOhneZusaetze
        {
            get
            {
                // Same as VollerName but without Namensvorsatz and Namenszusatz.
                List<string> name = new List<string>() { Vorname, WeitereVornamen, Nachname };
                return string.Join(" ", name.Where(x => !string.IsNullOrWhiteSpace(x)));
            }
        }

        public override string ToString()
        {
            return GetLangForm();
        }

        public override bool Equals(object obj)
        {
            if (obj is IheAutor)
            {
                IheAutor itemToCompare = obj as IheAutor;
                // Compares the three strings with ordinal equality and ignores roles, institution
                // and the other fields. A non-author or null argument falls through to the base,
                // which is reference equality.
                return (Identifier == itemToCompare.Identifier && Nachname == itemToCompare.Nachname && Vorname == itemToCompare.Vorname);
            }
            else return base.Equals(obj);
        }

        /// <summary>
        /// Unlike VollerName, this leaves out Namenszusatz and appends the identifier and roles.
        /// With Vorname "X", Nachname "Y", Identifier "123" and no roles, the result is "X Y, LANR
        /// 123".
        /// </summary>
        public string GetLangForm()
        {
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(Namensvorsatz))
            {
                sb.Append(Namensvorsatz + " ");
            }
            if (!string.IsNullOrWhiteSpace(Vorname))
            {
                sb.Append(Vorname + " ");
            }
            if (!string.IsNullOrWhiteSpace(WeitereVornamen))
            {
                sb.Append(WeitereVornamen + " ");
            }
            if (!string.IsNullOrWhiteSpace(Nachname))
            {
                sb.Append(Nachname);
            }

            if (!string.IsNullOrWhiteSpace(Identifier))
            {
                sb.Append(", LANR " + Identifier);
            }

            if (Rolle != null && 0 < Rolle.Count)
            {
                // Each role is rendered through its own ToString, and roles are separated by " +
                // ".
                sb.Append(", " + string.Join(" + ", Rolle));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Recomputed on every read.
        /// </summary>
        public string LangForm => GetLangForm();


        /// <summary>
        /// Null parts concatenate as empty text, so positions stay fixed: nine caret-separated
        /// components, with the identifier at index 0 and Namensvorsatz at index 5. SetPersonValue
        /// reads this layout back.
        /// </summary>
        public string GetPersonStringValue()
        {
            if (string.IsNullOrWhiteSpace(Identifier))
            {
                return "^" + Nachname + "^" + Vorname + "^" + WeitereVornamen + "^" + Namenszusatz + "^" + Namensvorsatz + "^^^";
            }
            else
            {
                // The ninth component gets the fixed "&1.2.276.0.76.4.16&ISO" text only when an
                // identifier is present. Without one, component 0 and the last three stay empty.
                return Identifier + "^" + Nachname + "^" + Vorname + "^" + WeitereVornamen + "^" + Namenszusatz + "^" + Namensvorsatz + "^^^&1.2.276.0.76.4.16&ISO";
            }
        }

        /// <summary>
        /// Blank input and strings with fewer than six components leave every field unchanged.
        /// Components after index 5 are ignored, and roles, institution and contacts are never
        /// touched.
        /// </summary>
        public void SetPersonValue(string iheString)
        {
            if (!string.IsNullOrWhiteSpace(iheString))
            {
                Console.WriteLine();
                // Logs the attempt to the console before parsing.
                Console.Write("Versuche, {0} zu zerlegen und Autorobjektfelder zu befüllen...", iheString);
                var teile = iheString.Split('^');
                if (6 <= teile.Length)
                {
                    // An empty component becomes an empty string, not null, so a round trip turns
                    // null parts into empty strings.
                    Identifier = teile[0];
                    Nachname = teile[1];
                    Vorname = teile[2];
                    WeitereVornamen = teile[3];
                    Namenszusatz = teile[4];
                    Namensvorsatz = teile[5];
                }
            }
        }

    }

}
