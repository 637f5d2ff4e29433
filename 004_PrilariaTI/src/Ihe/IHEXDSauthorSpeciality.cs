/*
 * Holds author speciality values whose lists are not built in this class but assigned from outside
 * through the static Alle and ShortList properties. GetValue looks a value up by code and code
 * system.
 */
using System.Collections.Generic;
using Prilaria.TI.Konnektor;
using System.Linq;

namespace Prilaria.TI.Ihe
{
    public class IHEXDSauthorSpeciality : IheValueEnum
    {

        public static IEnumerable<IHEXDSauthorSpeciality> Alle { get; set; }
        public static IEnumerable<IHEXDSauthorSpeciality> ShortList { get; set; }

        public IHEXDSauthorSpeciality(string code, string name, string beschreibung, string codesystem, string level, string type) : base(code, name, beschreibung, codesystem, level, type)
        {

        }
        public static IHEXDSauthorSpeciality GetValue(string code, string oid)
        {
            
            // Alle must be assigned before this runs, because FirstOrDefault on a null source
            // throws.
            var spec = Alle.FirstOrDefault(x => x.Code == code && x.CodeSystem == oid);
            // An unknown code and OID pair yields a new instance with empty texts, so the method
            // never returns null.
            if (spec != null)
                return spec;
            else
                return new IHEXDSauthorSpeciality(code, "", "", oid, "", "");
        }

    }
}
