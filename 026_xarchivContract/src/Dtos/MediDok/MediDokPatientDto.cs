/*
 * Extends the base patient data with an insurance number, address and phone list;
 * PatientDto.ToMediDokPatientDto fills it and copies phone into a new list.
 */
using System.Collections.Generic;

namespace x.archiv.Contract.Dtos.MediDok
{
    public class MediDokPatientDto : MediDokPatientBaseDataDto
    {
        public string healthInsuranceNumber { get; set; } = null!;
        public string street { get; set; } = null!;
        public string zipCode { get; set; } = null!;
        public string city { get; set; } = null!;
        public IList<string> phone { get; set; } = null!;
    }
}
