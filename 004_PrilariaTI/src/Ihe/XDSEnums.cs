/*
 * Holds the coded values used for IHE XDS document metadata, one class per code list, each built
 * on IheValueEnum with the same six-string constructor. Most classes keep their catalogue in
 * static Alle and ShortList properties that are assigned from outside. Their GetValue searches
 * Alle by code and code system and builds an ad hoc value when nothing matches. Alle must
 * therefore be assigned before GetValue is called, because FirstOrDefault on a null sequence
 * throws ArgumentNullException. IHEXDScodeList instead declares fixed static instances, and
 * UniqueCode pairs a code system with a code.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using Prilaria.TI.Konnektor;

namespace Prilaria.TI.Ihe
{
    /// <summary>
    /// IHEXDSauthorRole
    /// </summary>
    public class IHEXDSauthorRole : IheValueEnum
    {
        /// <summary>
        /// Catalogue of known author roles that GetValue searches; it is shared by every caller and
        /// replaced as a whole through the public setter.
        /// </summary>
        public static IEnumerable<IHEXDSauthorRole> Alle { get; set; }
        /// <summary>
        /// A second catalogue, assigned independently of Alle; GetValue never consults it.
        /// </summary>
        public static IEnumerable<IHEXDSauthorRole> ShortList { get; set; }

        public IHEXDSauthorRole(string code, string name, string beschreibung, string codesystem, string level, string type) :
            base(code, name, beschreibung, codesystem, level, type)
        {
        }

        /// <summary>
        /// Resolves a code and code-system OID pair to an author role, preferring the catalogued
        /// entry so that its name and description come along.
        /// </summary>
        public static IHEXDSauthorRole GetValue(string code, string oid)
        {
            // Both fields must match with ordinal, case-sensitive string equality. If the
            // catalogue holds duplicates, the first one in enumeration order wins.
            var tmp = Alle.FirstOrDefault(x => x.Code == code && x.CodeSystem == oid);
            if (tmp != null)
            {
                return tmp;
            }
            // An unknown pair still yields a usable value: for example, ("X", "1.2.3") returns a
            // role with Code "X" and CodeSystem "1.2.3", and with empty name, description, level
            // and type. It is not added to Alle, so each call creates a new, distinct instance.
            return new IHEXDSauthorRole(code, "", "", oid, "", "");
        }

        /// <summary>
        /// Formats the role as code, three empty components, then the code system flagged as ISO.
        /// For example, Code "X" with CodeSystem "1.2.3" gives "X^^^&amp;1.2.3&amp;ISO". An empty
        /// CodeSystem still yields the separators and the ISO suffix.
        /// </summary>
        internal string GetIheString()
        {
            return this.Code + "^^^&" + this.CodeSystem + "&ISO";
        }
    }

    /// <summary>
    /// IHEXDSclassCode
    /// </summary>
    public class IHEXDSclassCode : IheValueEnum
    {
        public static IEnumerable<IHEXDSclassCode> Alle { get; set; }
        public static IEnumerable<IHEXDSclassCode> ShortList { get; set; }

        public IHEXDSclassCode(string code, string name, string beschreibung, string codesystem, string level, string type) :
            base(code, name, beschreibung, codesystem, level, type)
        {
        }

        /// <summary>
        /// Same lookup-with-fallback as the author role: a catalogue hit is returned, otherwise a
        /// value that carries only the code and the OID.
        /// </summary>
        public static IHEXDSclassCode GetValue(string code, string oid)
        {
            var tmp = Alle.FirstOrDefault(x => x.Code == code && x.CodeSystem == oid);
            if (tmp != null)
            {
                return tmp;
            }
            return new IHEXDSclassCode(code, "", "", oid, "", "");
        }
    }

    /// <summary>
    /// IHEXDScodeList
    /// </summary>
    public class IHEXDScodeList : IheValueEnum
    {
         /// <summary>
         /// All six entries share one code system, level "0" and type "L", and they differ only in
         /// code and display name. Adding an entry means adding another static readonly field of
         /// this shape.
         /// </summary>
         public static readonly IHEXDScodeList DiseaseManagementProgramm = new IHEXDScodeList("DMP", "Disease Management Programm", "", "1.3.6.1.4.1.19376.3.276.1.5.7", "0", "L");
         public static readonly IHEXDScodeList ElektronischeFallakteEFA = new IHEXDScodeList("ECR", "Elektronische Fallakte (EFA)", "", "1.3.6.1.4.1.19376.3.276.1.5.7", "0", "L");
         public static readonly IHEXDScodeList IntegrierteVersorgungIVaVertrag = new IHEXDScodeList("IVA", "Integrierte Versorgung (IVa-Vertrag)", "", "1.3.6.1.4.1.19376.3.276.1.5.7", "0", "L");
         public static readonly IHEXDScodeList IntegrierteVersorgungIVbVertrag = new IHEXDScodeList("IVB", "Integrierte Versorgung (IVb-Vertrag)", "", "1.3.6.1.4.1.19376.3.276.1.5.7", "0", "L");
         public static readonly IHEXDScodeList MedizinischerFallaufDiagnoseBasis = new IHEXDScodeList("DIAG", "Medizinischer Fall auf Diagnose Basis", "", "1.3.6.1.4.1.19376.3.276.1.5.7", "0", "L");
         public static readonly IHEXDScodeList NotfallrelevanteDokumente = new IHEXDScodeList("EMERG", "Notfall-relevante Dokumente", "", "1.3.6.1.4.1.19376.3.276.1.5.7", "0", "L");

        public IHEXDScodeList(string code, string name, string beschreibung, string codesystem, string level, string type) :
            base(code, name, beschreibung, codesystem, level, type)
        {
        }

        /// <summary>
        /// Unlike the other classes, Alle here is read-only and delegates to the base GetAll on
        /// every access instead of being assigned from outside.
        /// </summary>
        public static IEnumerable<IHEXDScodeList> Alle => GetAll<IHEXDScodeList>(); 
    }

    /// <summary>
    /// IHEXDSconfidentialityCode
    /// </summary>
    public class IHEXDSconfidentialityCode : IheValueEnum
    {
        public static IEnumerable<IHEXDSconfidentialityCode> Alle { get; set; }
        public static IEnumerable<IHEXDSconfidentialityCode> ShortList { get; set; }

        public IHEXDSconfidentialityCode(string code, string name, string beschreibung, string codesystem, string level, string type) :
            base(code, name, beschreibung, codesystem, level, type)
        {
        }

        /// <summary>
        /// Resolves a confidentiality code; an unmatched pair produces a fresh value with empty
        /// descriptive fields.
        /// </summary>
        public static IHEXDSconfidentialityCode GetValue(string code, string oid)
        {
            var tmp = Alle.FirstOrDefault(x => x.Code == code && x.CodeSystem == oid);
            if (tmp != null)
            {
                return tmp;
            }
            return new IHEXDSconfidentialityCode(code, "", "", oid, "", "");
        }
    }

    /// <summary>
    /// IHEXDSeventCodeList
    /// </summary>
    public class IHEXDSeventCodeList : IheValueEnum
    {
        public static IEnumerable<IHEXDSeventCodeList> Alle { get; set; }
        public static IEnumerable<IHEXDSeventCodeList> ShortList { get; set; }

        public IHEXDSeventCodeList(string code, string name, string beschreibung, string codesystem, string level, string type) :
            base(code, name, beschreibung, codesystem, level, type)
        {
        }

        /// <summary>
        /// Resolves an event code; an unmatched pair produces a fresh value with empty descriptive
        /// fields.
        /// </summary>
        public static IHEXDSeventCodeList GetValue(string code, string oid)
        {
            var tmp = Alle.FirstOrDefault(x => x.Code == code && x.CodeSystem == oid);
            if (tmp != null)
            {
                return tmp;
            }
            return new IHEXDSeventCodeList(code, "", "", oid, "", "");
        }
    }

    /// <summary>
    /// IHEXDSformatCodeDE
    /// </summary>
    public class IHEXDSformatCodeDE : IheValueEnum
    {
        public static IEnumerable<IHEXDSformatCodeDE> Alle { get; set; }
        public static IEnumerable<IHEXDSformatCodeDE> ShortList { get; set; }

        public IHEXDSformatCodeDE(string code, string name, string beschreibung, string codesystem, string level, string type) :
            base(code, name, beschreibung, codesystem, level, type)
        {
        }

        /// <summary>
        /// Resolves a format code against its catalogue; an unmatched pair produces a fresh value
        /// with empty descriptive fields.
        /// </summary>
        public static IHEXDSformatCodeDE GetValue(string code, string oid)
        {
            var tmp = Alle.FirstOrDefault(x => x.Code == code && x.CodeSystem == oid);
            if (tmp != null)
            {
                return tmp;
            }
            return new IHEXDSformatCodeDE(code, "", "", oid, "", "");
        }
    }

    /// <summary>
    /// IHEXDShealthcareFacilityTypeCode
    /// </summary>
    public class IHEXDShealthcareFacilityTypeCode : IheValueEnum
    {
        public static IEnumerable<IHEXDShealthcareFacilityTypeCode> Alle { get; set; }
        public static IEnumerable<IHEXDShealthcareFacilityTypeCode> ShortList { get; set; }

        public IHEXDShealthcareFacilityTypeCode(string code, string name, string beschreibung, string codesystem, string level, string type) :
            base(code, name, beschreibung, codesystem, level, type)
        {
        }

        /// <summary>
        /// Resolves a facility type code. Equality is by reference, so two fallback results for the
        /// same pair are different objects.
        /// </summary>
        public static IHEXDShealthcareFacilityTypeCode GetValue(string code, string oid)
        {
            var tmp = Alle.FirstOrDefault(x => x.Code == code && x.CodeSystem == oid);
            if (tmp != null)
            {
                return tmp;
            }
            return new IHEXDShealthcareFacilityTypeCode(code, "", "", oid, "", "");
        }
    }

    /// <summary>
    /// IHEXDSpracticeSettingCode
    /// </summary>
    public class IHEXDSpracticeSettingCode : IheValueEnum
    {
        public static IEnumerable<IHEXDSpracticeSettingCode> Alle { get; set; }
        public static IEnumerable<IHEXDSpracticeSettingCode> ShortList { get; set; }

        public IHEXDSpracticeSettingCode(string code, string name, string beschreibung, string codesystem, string level, string type) :
            base(code, name, beschreibung, codesystem, level, type)
        {
        }

        /// <summary>
        /// Resolves a practice setting code. The arguments are given in the order code, then OID.
        /// </summary>
        public static IHEXDSpracticeSettingCode GetValue(string code, string oid)
        {
            var tmp = Alle.FirstOrDefault(x => x.Code == code && x.CodeSystem == oid);
            if (tmp != null)
            {
                return tmp;
            }
            return new IHEXDSpracticeSettingCode(code, "", "", oid, "", "");
        }
    }

    /// <summary>
    /// IHEXDStypeCode
    /// </summary>
    public class IHEXDStypeCode : IheValueEnum
    {
        public static IEnumerable<IHEXDStypeCode> Alle { get; set; }
        public static IEnumerable<IHEXDStypeCode> ShortList { get; set; }

        public IHEXDStypeCode(string code, string name, string beschreibung, string codesystem, string level, string type) :
            base(code, name, beschreibung, codesystem, level, type)
        {
        }

        /// <summary>
        /// Resolves a type code. Alle must already be assigned, because a null catalogue makes
        /// FirstOrDefault throw.
        /// </summary>
        public static IHEXDStypeCode GetValue(string code, string oid)
        {
            var tmp = Alle.FirstOrDefault(x => x.Code == code && x.CodeSystem == oid);
            if (tmp != null)
            {
                return tmp;
            }
            return new IHEXDStypeCode(code, "", "", oid, "", "");
        }
    }
}

namespace Prilaria.TI.Konnektor
{
    /// <summary>
    /// Mutable pair of code system and code with no equality override, so two instances holding the
    /// same strings compare unequal by reference.
    /// </summary>
    internal class UniqueCode
    {
        /// <summary>
        /// The code system comes first here, which is the reverse of the (code, oid) argument order
        /// of the GetValue methods above.
        /// </summary>
        public UniqueCode(string codeSystem, string code)
        {
            CodeSystem = codeSystem;
            Code = code;
        }
        public string CodeSystem { get; set; }
        public string Code { get; set; }
    }
}
