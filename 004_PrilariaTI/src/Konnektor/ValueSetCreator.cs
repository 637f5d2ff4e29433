/*
 * Loads coded value lists from a folder of XML value-set files and publishes them as static lists
 * on the IHE value classes. FillValueSets is the only entry point. It first parses one file per
 * value class into that class's Alle list, then derives each class's ShortList by keeping only
 * entries whose code and code system appear in a fixed list held in this class. GetValueList,
 * GetIncludes and ExtractDataFromInclude do the parsing and build each entry through a factory
 * delegate. Short lists are built from whatever Alle holds at that moment, so the loading pass
 * must run before the filtering pass.
 */
using Prilaria.TI.Ihe;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Prilaria.TI.Konnektor
{
    /// <summary>
    /// Holds no instance state; every result is written to static Alle and ShortList members of the
    /// value classes, so all callers share what one call produces.
    /// </summary>
    public class ValueSetCreator
    {
        #region Constructor

        /// <summary>
        /// Parameterless constructor with nothing to set up; instances are interchangeable.
        /// </summary>
        public ValueSetCreator() : base() { }

        #endregion Constructor

        #region public Methoden

        /// <summary>
        /// Expects source to be a folder that holds the vs-*.xml files. If the folder is missing,
        /// it logs and changes nothing. Otherwise it refills the lists for all ten value classes in
        /// two passes.
        /// </summary>
        public void FillValueSets(string source)
        {
            // A missing folder is reported only through the log; the caller gets no return value
            // or exception, and every Alle and ShortList keeps its earlier content.
            if (!Directory.Exists(source))
            {
                Logger.Write("Die Dateien zum Erstellen der ValueSets wurden nicht gefunden", LogLevel.Fehler);
                return;
            }

            // First pass: each call reads one file and replaces that class's Alle. A file that is
            // absent is skipped silently, and its Alle is left as it was. An XML parse error
            // inside one of these calls is not caught here, so it stops the remaining calls.
            FillAuthorRole(source);
            FillAuthorSpecialty(source);
            FillClassCode(source);
            FillConfidentialityCode(source);
            FillContentTypeCode(source);
            FillEventCode(source);
            FillFormatCode(source);
            FillHealthcareFacilityTpyeCode(source);
            FillPracticeSettingCode(source);
            FillTypeCode(source);

            // Second pass: the filters read Alle, so they must run after the first pass, or they
            // would work on stale or unset lists.
            FillAuthorRoleShortList();
            FillAuthorSpecialtyShortList();
            FillClassCodeShortList();
            FillConfidentialityCodeShortList();
            FillContentTypeShortList();
            FillEventCodeShortList();
            FillFormatCodeShortList();
            FillHealtcareFacilityTypeCodeShortList();
            FillPracticeSettingShortList();
            FillTypeCodeShortList();
        }

        #endregion public Methoden

        #region private Methoden

        #region ValueSet

        /// <summary>
        /// Loads vs-author-role.xml into IHEXDSauthorRole.Alle. The nine methods that follow use
        /// the same pattern with another file name and another value class.
        /// </summary>
        private void FillAuthorRole(string source)
        {
            var path = Path.Combine(source, "vs-author-role.xml");
            // Only an existing file replaces Alle. Without the file, the previous Alle stays in
            // place and is later used for the short list.
            if (File.Exists(path))
            {
                // The factory delegate lets the generic parser build the concrete type. It passes
                // its six arguments straight to the constructor in the order code, name,
                // description, code system, level and type.
                Func<string, string, string, string, string, string, IHEXDSauthorRole> createFunctor = (code, name, beschreibung, codesystem, level, type) => new IHEXDSauthorRole(code, name, beschreibung, codesystem, level, type);
                // The whole list is replaced rather than merged, so entries from an earlier load
                // that are missing from this file disappear.
                IHEXDSauthorRole.Alle = GetValueList<IHEXDSauthorRole>(path, createFunctor);
            }
        }

        private void FillAuthorSpecialty(string source)
        {
            var path = Path.Combine(source, "vs-author-specialty.xml");
            if (File.Exists(path))
            {
                Func<string, string, string, string, string, string, IHEXDSauthorSpeciality> createFunctor = (code, name, beschreibung, codesystem, level, type) => new IHEXDSauthorSpeciality(code, name, beschreibung, codesystem, level, type);
                IHEXDSauthorSpeciality.Alle = GetValueList<IHEXDSauthorSpeciality>(path, createFunctor);
            }
        }

        private void FillClassCode(string source)
        {
            // The file name is fixed per value class; a file with another name in the folder is
            // never read.
            var path = Path.Combine(source, "vs-class-code.xml");
            if (File.Exists(path))
            {
                Func<string, string, string, string, string, string, IHEXDSclassCode> createFunctor = (code, name, beschreibung, codesystem, level, type) => new IHEXDSclassCode(code, name, beschreibung, codesystem, level, type);
                IHEXDSclassCode.Alle = GetValueList<IHEXDSclassCode>(path, createFunctor);
            }
        }

        private void FillConfidentialityCode(string source)
        {
            var path = Path.Combine(source, "vs-confidentiality-code.xml");
            if (File.Exists(path))
            {
                Func<string, string, string, string, string, string, IHEXDSconfidentialityCode> createFunctor = (code, name, beschreibung, codesystem, level, type) => new IHEXDSconfidentialityCode(code, name, beschreibung, codesystem, level, type);
                IHEXDSconfidentialityCode.Alle = GetValueList<IHEXDSconfidentialityCode>(path, createFunctor);
            }
        }

        private void FillContentTypeCode(string source)
        {
            var path = Path.Combine(source, "vs-content-type-code.xml");
            if (File.Exists(path))
            {
                Func<string, string, string, string, string, string, IHEXDScontentTypeCode> createFunctor = (code, name, beschreibung, codesystem, level, type) => new IHEXDScontentTypeCode(code, name, beschreibung, codesystem, level, type);
                IHEXDScontentTypeCode.Alle = GetValueList<IHEXDScontentTypeCode>(path, createFunctor);
            }
        }

        private void FillEventCode(string source)
        {
            var path = Path.Combine(source, "vs-event-code.xml");
            if (File.Exists(path))
            {
                // The file and the value class are paired only here; the short-list step for this
                // class reads IHEXDSeventCodeList.Alle, so both must name the same type.
                Func<string, string, string, string, string, string, IHEXDSeventCodeList> createFunctor = (code, name, beschreibung, codesystem, level, type) => new IHEXDSeventCodeList(code, name, beschreibung, codesystem, level, type);
                IHEXDSeventCodeList.Alle = GetValueList<IHEXDSeventCodeList>(path, createFunctor);
            }
        }

        private void FillFormatCode(string source)
        {
            var path = Path.Combine(source, "vs-format-code.xml");
            if (File.Exists(path))
            {
                // Format codes are parsed like the other lists; their code values are whole URN
                // strings rather than short tokens.
                Func<string, string, string, string, string, string, IHEXDSformatCodeDE> createFunctor = (code, name, beschreibung, codesystem, level, type) => new IHEXDSformatCodeDE(code, name, beschreibung, codesystem, level, type);
                IHEXDSformatCodeDE.Alle = GetValueList<IHEXDSformatCodeDE>(path, createFunctor);
            }
        }

        private void FillHealthcareFacilityTpyeCode(string source)
        {
            var path = Path.Combine(source, "vs-healthcare-facility-type-code.xml");
            if (File.Exists(path))
            {
                Func<string, string, string, string, string, string, IHEXDShealthcareFacilityTypeCode> createFunctor = (code, name, beschreibung, codesystem, level, type) => new IHEXDShealthcareFacilityTypeCode(code, name, beschreibung, codesystem, level, type);
                // The method name's spelling is used by FillValueSets; a rename must change both
                // places.
                IHEXDShealthcareFacilityTypeCode.Alle = GetValueList<IHEXDShealthcareFacilityTypeCode>(path, createFunctor);
            }
        }

        private void FillPracticeSettingCode(string source)
        {
            var path = Path.Combine(source, "vs-practice-setting-code.xml");
            if (File.Exists(path))
            {
                Func<string, string, string, string, string, string, IHEXDSpracticeSettingCode> createFunctor = (code, name, beschreibung, codesystem, level, type) => new IHEXDSpracticeSettingCode(code, name, beschreibung, codesystem, level, type);
                IHEXDSpracticeSettingCode.Alle = GetValueList<IHEXDSpracticeSettingCode>(path, createFunctor);
            }
        }

        private void FillTypeCode(string source)
        {
            var path = Path.Combine(source, "vs-type-code.xml");
            if (File.Exists(path))
            {
                Func<string, string, string, string, string, string, IHEXDStypeCode> createFunctor = (code, name, beschreibung, codesystem, level, type) => new IHEXDStypeCode(code, name, beschreibung, codesystem, level, type);
                IHEXDStypeCode.Alle = GetValueList<IHEXDStypeCode>(path, createFunctor);
            }
        }

        /// <summary>
        /// Keeps an Alle entry only when some entry in AuthorRoleShortListDict has the same Code
        /// and the same CodeSystem. Both strings are compared with ==, which is an exact,
        /// case-sensitive ordinal match. Where is lazy, so the value handed to ShortList is a query
        /// over the Alle list as it stood at this call; the predicate, including building the code
        /// list, runs each time that query is enumerated.
        /// </summary>
        private void FillAuthorRoleShortList()
        {
            // Count(...) > 0 only tests whether a match exists, so duplicate entries in the code
            // list change nothing. An Alle entry that appears twice in the files passes twice.
            IHEXDSauthorRole.ShortList = IHEXDSauthorRole.Alle.Where(x => AuthorRoleShortListDict.Count(y => (y.Code == x.Code) && (y.CodeSystem == x.CodeSystem)) > 0) ?? new List<IHEXDSauthorRole>();
        }

        private void FillAuthorSpecialtyShortList()
        {
            IHEXDSauthorSpeciality.ShortList = IHEXDSauthorSpeciality.Alle.Where(x => AuthorSpecialtyShortListDict.Count(y => (y.Code == x.Code) && (y.CodeSystem == x.CodeSystem)) > 0) ?? new List<IHEXDSauthorSpeciality>();
        }

        /// <summary>
        /// The class-code list mixes two code systems, and both the code and the system must match.
        /// The same code from another system is dropped.
        /// </summary>
        private void FillClassCodeShortList()
        {
            IHEXDSclassCode.ShortList = IHEXDSclassCode.Alle.Where(x => ClassCodeShortListDict.Count(y => (y.Code == x.Code) && (y.CodeSystem == x.CodeSystem)) > 0) ?? new List<IHEXDSclassCode>();
        }

        /// <summary>
        /// The code list includes "LEÄ". Ordinal comparison means the file must hold the same
        /// character sequence; a decomposed Ä, written as A plus a combining mark, would not match.
        /// </summary>
        private void FillConfidentialityCodeShortList()
        {
            IHEXDSconfidentialityCode.ShortList = IHEXDSconfidentialityCode.Alle.Where(x => ConfidentialityCodeShortListDict.Count(y => (y.Code == x.Code) && (y.CodeSystem == x.CodeSystem)) > 0) ?? new List<IHEXDSconfidentialityCode>();
        }

        private void FillEventCodeShortList()
        {
            IHEXDSeventCodeList.ShortList = IHEXDSeventCodeList.Alle.Where(x => EventCodeShortListDict.Count(y => (y.Code == x.Code) && (y.CodeSystem == x.CodeSystem)) > 0) ?? new List<IHEXDSeventCodeList>();
        }

        private void FillHealtcareFacilityTypeCodeShortList()
        {
            IHEXDShealthcareFacilityTypeCode.ShortList = IHEXDShealthcareFacilityTypeCode.Alle.Where(x => HealtcareFacilityTypeCodeShortListDict.Count(y => (y.Code == x.Code) && (y.CodeSystem == x.CodeSystem)) > 0) ?? new List<IHEXDShealthcareFacilityTypeCode>();
        }

        /// <summary>
        /// Example: a concept with code "ALLG" under system "urn:oid:1.3.6.1.4.1.19376.3.276.1.5.4"
        /// is stored with CodeSystem "1.3.6.1.4.1.19376.3.276.1.5.4". It matches the first entry of
        /// PracticeSettingShortListDict and stays in ShortList. The same concept coded "allg" would
        /// be dropped.
        /// </summary>
        private void FillPracticeSettingShortList()
        {
            IHEXDSpracticeSettingCode.ShortList = IHEXDSpracticeSettingCode.Alle.Where(x => PracticeSettingShortListDict.Count(y => (y.Code == x.Code) && (y.CodeSystem == x.CodeSystem)) > 0) ?? new List<IHEXDSpracticeSettingCode>();
        }

        private void FillTypeCodeShortList()
        {
            IHEXDStypeCode.ShortList = IHEXDStypeCode.Alle.Where(x => TypeCodeShortListDict.Count(y => (y.Code == x.Code) && (y.CodeSystem == x.CodeSystem)) > 0) ?? new List<IHEXDStypeCode>();
        }

        /// <summary>
        /// Content-type codes are not filtered: ShortList is set to the very same object as Alle,
        /// so the two refer to one list.
        /// </summary>
        private void FillContentTypeShortList()
        {
            IHEXDScontentTypeCode.ShortList = IHEXDScontentTypeCode.Alle;
        }

        /// <summary>
        /// Format codes are matched as whole URN strings, so a suffix or version difference in the
        /// file, such as ":2015" against ":2017", makes an entry drop out.
        /// </summary>
        private void FillFormatCodeShortList()
        {
            IHEXDSformatCodeDE.ShortList = IHEXDSformatCodeDE.Alle.Where(x => FormatCodeShortListDict.Count(y => (y.Code == x.Code) && (y.CodeSystem == x.CodeSystem)) > 0) ?? new List<IHEXDSformatCodeDE>();
        }

        #endregion ValueSet

        #region ShortLists

        /// <summary>
        /// Each getter builds a new list on every access. The filter lambdas access it once per
        /// Alle element, so an Alle of 400 entries builds 400 of these lists each time a short list
        /// is enumerated. Each entry pairs a code system with a code; both take part in the match.
        /// </summary>
        private List<UniqueCode> AuthorRoleShortListDict
        {
            get
            {
                return new List<UniqueCode>()
                {
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.13", "1"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.13", "3"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.13", "4"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.13", "8"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.13", "9"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.13", "11"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.14", "101"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.14", "104")
                };
            }
        }

        /// <summary>
        /// Codes here are strings, so leading zeros count: "010" matches only "010" in the file,
        /// not "10".
        /// </summary>
        private List<UniqueCode> AuthorSpecialtyShortListDict
        {
            get
            {
                return new List<UniqueCode>()
                {
                    new UniqueCode("1.2.276.0.76.5.114", "010"),
                    new UniqueCode("1.2.276.0.76.5.114", "030"),
                    new UniqueCode("1.2.276.0.76.5.114", "050"),
                    new UniqueCode("1.2.276.0.76.5.114", "060"),
                    new UniqueCode("1.2.276.0.76.5.114", "070"),
                    new UniqueCode("1.2.276.0.76.5.114", "080"),
                    new UniqueCode("1.2.276.0.76.5.114", "110"),
                    new UniqueCode("1.2.276.0.76.5.114", "130"),
                    new UniqueCode("1.2.276.0.76.5.114", "142"),
                    new UniqueCode("1.2.276.0.76.5.114", "147"),
                    new UniqueCode("1.2.276.0.76.5.114", "150"),
                    new UniqueCode("1.2.276.0.76.5.114", "200"),
                    new UniqueCode("1.2.276.0.76.5.114", "304"),
                    new UniqueCode("1.2.276.0.76.5.114", "313"),
                    new UniqueCode("1.2.276.0.76.5.114", "341"),
                    new UniqueCode("1.2.276.0.76.5.114", "544"),
                    new UniqueCode("1.2.276.0.76.5.514", "11001"),
                    new UniqueCode("1.2.276.0.76.5.514", "51001"),
                    new UniqueCode("1.2.276.0.76.5.514", "71107"),
                    new UniqueCode("1.2.276.0.76.5.514", "71002"),
                    new UniqueCode("1.2.276.0.76.5.514", "71003"),
                    new UniqueCode("1.2.276.0.76.5.514", "81002"),
                    new UniqueCode("1.2.276.0.76.5.514", "91001"),
                    new UniqueCode("1.2.276.0.76.5.514", "101002"),
                    new UniqueCode("1.2.276.0.76.5.514", "141002"),
                    new UniqueCode("1.2.276.0.76.5.514", "151002"),
                    new UniqueCode("1.2.276.0.76.5.514", "171001"),
                    new UniqueCode("1.2.276.0.76.5.514", "191002"),
                    new UniqueCode("1.2.276.0.76.5.514", "221001"),
                    new UniqueCode("1.2.276.0.76.5.514", "251003"),
                    new UniqueCode("1.2.276.0.76.5.514", "291002"),
                    new UniqueCode("1.2.276.0.76.5.514", "371001"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.11", "2"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.11", "41")
                };
            }
        }

        /// <summary>
        /// The entries are compared in no particular order; list order has no effect on which
        /// values pass.
        /// </summary>
        private List<UniqueCode> ClassCodeShortListDict
        {
            get
            {
                return new List<UniqueCode>()
                {
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.8", "ADM"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.8", "BEF"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.8", "BIL"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.8", "BRI"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.8", "DOK"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.8", "DUR"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.8", "LAB"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.8", "AUS"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.8", "PLA"),
                    new UniqueCode("2.16.840.1.113883.6.1", "57016-8"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.8", "VER"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.8", "VID")
                };
            }
        }

        /// <summary>
        /// Holds seven entries across two code systems; a file value matches only if its code
        /// system string equals one of these exactly.
        /// </summary>
        private List<UniqueCode> ConfidentialityCodeShortListDict
        {
            get
            {
                return new List<UniqueCode>()
                {
                    new UniqueCode("1.2.276.0.76.5.491", "LEI"),
                    new UniqueCode("1.2.276.0.76.5.491", "KTR"),
                    new UniqueCode("1.2.276.0.76.5.491", "PAT"),
                    new UniqueCode("1.2.276.0.76.5.491", "LEÄ"),
                    new UniqueCode("2.16.840.1.113883.5.25", "N"),
                    new UniqueCode("2.16.840.1.113883.5.25", "R"),
                    new UniqueCode("2.16.840.1.113883.5.25", "V")
                };
            }
        }

        /// <summary>
        /// The entries span two code systems; the first entry alone belongs to the first one.
        /// </summary>
        private List<UniqueCode> EventCodeShortListDict
        {
            get
            {
                return new List<UniqueCode>()
                {
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.15", "H1"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.16", "E100"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.16", "E110"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.16", "E280"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.16", "E300"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.16", "E400")
                };
            }
        }

        /// <summary>
        /// Six codes, all from one code system.
        /// </summary>
        private List<UniqueCode> HealtcareFacilityTypeCodeShortListDict
        {
            get
            {
                return new List<UniqueCode>()
                {
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.2", "BER"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.2", "PRA"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.2", "BAA"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.2", "HEB"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.2", "MVZ"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.2", "TMZ")
                };
            }
        }

        /// <summary>
        /// The largest list, with entries from two code systems; the last three belong to the
        /// second.
        /// </summary>
        private List<UniqueCode> PracticeSettingShortListDict
        {
            get
            {
                return new List<UniqueCode>()
                {
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.4", "ALLG"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.4", "ANAE"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.4", "ARBE"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.4", "AUGE"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.4", "CHIR"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.4", "FRAU"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.4", "GERI"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.4", "HNOH"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.4", "HAUT"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.4", "HUMA"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.4", "HYGI"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.4", "INNE"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.4", "INTM"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.4", "INTO"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.4", "INTS"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.4", "KIJU"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.4", "KPSY"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.4", "LABO"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.4", "MIKR"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.4", "MKGC"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.4", "NATU"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.4", "NOTF"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.4", "NRCH"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.4", "NEUR"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.4", "NUKL"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.4", "GESU"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.4", "PALL"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.4", "PATH"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.4", "PHAR"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.4", "REHA"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.4", "PSYC"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.4", "PSYM"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.4", "RADI"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.4", "RECH"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.4", "SCHL"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.4", "SPOR"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.4", "STRA"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.4", "TRAN"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.4", "TROP"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.4", "UROL"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.5", "ERN"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.5", "POD"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.5", "PST")
                };
            }
        }

        /// <summary>
        /// Contains "ANAE", "PATH" and "INTS", which also appear in the practice-setting list. They
        /// do not clash because each list filters only its own value class.
        /// </summary>
        private List<UniqueCode> TypeCodeShortListDict
        {
            get
            {
                return new List<UniqueCode>()
                {
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.9", "ABRE"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.9", "ANTR"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.9", "ANAE"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.9", "BERI"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.9", "BESC"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.9", "BEFU"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.9", "EINW"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.9", "FUNK"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.9", "BILD"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.9", "FALL"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.9", "FOTO"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.9", "FPRO"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.9", "IMMU"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.9", "INTS"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.9", "KOMP"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.9", "MEDI"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.9", "MKRO"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.9", "OPDK"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.9", "ONKO"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.9", "PATH"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.9", "PATI"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.9", "PFLG"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.9", "QUAL"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.9", "RETT"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.9", "SCHR"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.9", "GEBU"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.9", "STUD"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.9", "TRFU"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.9", "TRPL"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.9", "VERO"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.9", "VERT"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.9", "VIRO"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.9", "WUND")
                };
            }
        }

        /// <summary>
        /// Entries from two code systems, whose code values are full URN strings; the match must be
        /// character for character.
        /// </summary>
        private List<UniqueCode> FormatCodeShortListDict
        {
            get
            {
                return new List<UniqueCode>()
                {
                    new UniqueCode("1.3.6.1.4.1.19376.1.2.3", "urn:ihe:iti:xds-sd:pdf:2008"),
                    new UniqueCode("1.3.6.1.4.1.19376.1.2.3", "urn:ihe:iti:xds-sd:text:2008"),
                    new UniqueCode("1.3.6.1.4.1.19376.1.2.3", "urn:ihe:iti:xds:2017:mimeTypeSufficient"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.6", "urn:ihe-d:ig:Medikationsplan:2015"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.6", "urn:ihe-d:ig:Arztbriefplus:2017"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.6", "urn:ihe-d:ig:arztbrief:2014:nonXmlBody"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.6", "urn:ihe-d:spec:PDF_A1:2005"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.6", "urn:ihe-d:spec:PDF_A2:2011"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.6", "urn:ihe-d:spec:PDF_UA:2008"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.6", "urn:gematik:ig:Arztbrief:r3.1"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.6", "urn:gematik:ig:Medikationsplan:r3.1"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.6", "urn:gematik:ig:Notfalldatensatz:r3.1"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.6", "urn:gematik:ig:DatensatzPersoenlicheErklaerungen:r3.1"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.6", "urn:gematik:ig:Arbeitsunfaehigkeitsbescheinigung:r4.0"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.6", "urn:gematik:ig:DMP-Asthma:v4"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.6", "urn:gematik:ig:DMP-BRK:v4"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.6", "urn:gematik:ig:DMP-COPD:v4"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.6", "urn:gematik:ig:DMP-Rueckenschmerz:v1"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.6", "urn:gematik:ig:DMP-Depression:v1"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.6", "urn:gematik:ig:DMP-DM1:v5"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.6", "urn:gematik:ig:DMP-DM2:v6"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.6", "urn:gematik:ig:DMP-HI:v1"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.6", "urn:gematik:ig:DMP-KHK:v4"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.6", "urn:gematik:ig:DMP-OST:v1"),
                    new UniqueCode("1.3.6.1.4.1.19376.3.276.1.5.6", "urn:gematik:ig:DMP-Rheuma:v1")
                };
            }
        }

        #endregion ShortLists

        #region ExtractValuesFromPath

        /// <summary>
        /// Builds the full value list for one file. GetIncludes finds the include elements, and
        /// each of them is turned into values by ExtractDataFromInclude. The results are appended
        /// in document order without removing duplicates, so a code listed in two includes appears
        /// twice.
        /// </summary>
        private List<T> GetValueList<T>(string path, Func<string, string, string, string, string, string, T> ctor) where T : IheValueEnum
        {
            var rtn = new List<T>();

            // A null result means the file has no ValueSet root or no compose child. It is handled
            // the same as zero includes.
            var includes = GetIncludes(path);

            // In that case an empty list is returned, not null, so Alle becomes empty and the
            // short-list filters yield nothing without throwing.
            if (includes == null || includes.Count() < 1)
            { return rtn; }

            // Count() above and this loop each enumerate the lazy Where result from GetIncludes
            // separately; both passes see the same elements of the parsed document.
            foreach (var item in includes)
            {
                // Includes without a usable system or without concepts add nothing, but the
                // remaining includes are still processed.
                var list = ExtractDataFromInclude<T>(item, ctor);
                rtn.AddRange(list);
            }

            return rtn;
        }

        /// <summary>
        /// Reads the whole file and parses it. Malformed XML makes XDocument.Parse throw an
        /// XmlException that this method does not catch. Element names are compared by local name
        /// in lower case, so namespaces and letter case are ignored: ValueSet, valueset and a
        /// namespaced ValueSet all match.
        /// </summary>
        private IEnumerable<XElement> GetIncludes(string path)
        {
            var document = File.ReadAllText(path);

            // Elements() on an XDocument yields only the root element, so the ValueSet element
            // must be the document root, not nested deeper.
            var elements = XDocument.Parse(document).Elements();
            // If the root is not named ValueSet, root is null, and the null-conditional chain
            // carries that null to the caller.
            var root = elements?.FirstOrDefault(x => x.Name.LocalName.ToLower() == "valueset");
            // Only the first compose child is used; any further compose elements are ignored.
            var compose = root?.Elements()?.FirstOrDefault(x => x.Name.LocalName.ToLower() == "compose");
            // The result is lazy: it is evaluated only when the caller enumerates it.
            return compose?.Elements()?.Where(x => x.Name.LocalName.ToLower() == "include");
        }

        /// <summary>
        /// Turns one include element into values. The code system comes from the include's system
        /// value. Every concept child with a non-blank code becomes one value, named by its display
        /// and described by a matching comment extension. Level and type are always passed as empty
        /// strings. A null include or factory yields an empty list.
        /// </summary>
        private List<T> ExtractDataFromInclude<T>(XElement include, Func<string, string, string, string, string, string, T> ctor) where T : IheValueEnum
        {
            var rtn = new List<T>();

            if (include == null || ctor == null)
            { return rtn; }

            // Only the first system child counts. Without it, or without a value attribute on it,
            // the whole include is skipped.
            var system = include.Elements()?.FirstOrDefault(x => x.Name.LocalName.ToLower() == "system");
            // Replace removes every occurrence of "urn:oid:", not only a leading one. Example:
            // "urn:oid:1.2.276.0.76.5.114" becomes "1.2.276.0.76.5.114". A value without the
            // prefix is kept unchanged.
            var codeSystem = system?.Attribute("value")?.Value?.Replace("urn:oid:", "");
            // A missing code system discards all concepts of this include, because entries without
            // a system could never match the short lists.
            if (codeSystem == null)
            { return rtn; }

            // Concepts must be direct children of the include element; nested elements of the same
            // name are not searched.
            var concepts = include.Elements()?.Where(x => x.Name.LocalName.ToLower() == "concept");
            if (concepts == null || concepts.Count() < 1)
            { return rtn; }

            foreach (var concept in concepts)
            {
                // The code is read from the value attribute of the first code child; a code given
                // as element text is not picked up.
                var code = concept.Elements()?.FirstOrDefault(x => x.Name.LocalName.ToLower() == "code")?.Attribute("value")?.Value;

                // Concepts with a missing, empty or whitespace-only code are skipped; no entry is
                // created for them.
                if (!string.IsNullOrWhiteSpace(code))
                {
                    // Name stays null when there is no display child or it has no value attribute;
                    // the value object is still created.
                    var name = concept.Elements()?.FirstOrDefault(x => x.Name.LocalName.ToLower() == "display")?.Attribute("value")?.Value;
                    // Picks the first extension whose url attribute contains
                    // "valueset-concept-comments" anywhere. Extensions without a url, or with any
                    // other url, are passed over.
                    var extensions = concept.Elements()?.FirstOrDefault(x => (x.Name.LocalName.ToLower() == "extension") && (x.Attribute("url") != null) && (x.Attribute("url").Value.Contains("valueset-concept-comments")));
                    // The description comes from the value attribute of the extension's
                    // valueString child. It stays null when no such extension or child exists.
                    var beschreibung = extensions?.Elements()?.FirstOrDefault(x => x.Name.LocalName.ToLower() == "valuestring")?.Attribute("value").Value;

                    // Level and type are always empty strings here, so every value loaded this way
                    // carries empty values in those two fields.
                    rtn.Add(ctor(code, name, beschreibung, codeSystem, "", ""));
                }
            }

            return rtn;
        }

        #endregion ExtractValuesFromPath

        #endregion private Methoden
    }
}
