/*
 * Holds content type codes whose lists are assigned from outside through Alle and ShortList.
 * GetValue resolves a code and code system pair against Alle.
 */
using System.Collections.Generic;
using System.Linq;
using Prilaria.TI.Konnektor;

namespace Prilaria.TI.Ihe
{
    public class IHEXDScontentTypeCode : IheValueEnum
    {
        public static IEnumerable<IHEXDScontentTypeCode> Alle { get; set; }
        public static IEnumerable<IHEXDScontentTypeCode> ShortList { get; set; }


        public IHEXDScontentTypeCode(string code, string name, string beschreibung, string codesystem, string level, string type) : base(code, name, beschreibung, codesystem, level, type)
        {

        }

        public static IHEXDScontentTypeCode GetValue(string code, string oid)
        {
            // Needs Alle to be set. When no match is found, the fallback builds a bare instance
            // with empty name, description, level and type, so callers always get a value.
            var spec = Alle.FirstOrDefault(x => x.Code == code && x.CodeSystem == oid);
            if (spec != null)
                return spec;
            else
                return new IHEXDScontentTypeCode(code, "", "", oid, "", "");
        }

    }
}
