/*
 * Holds a patient with all fields nullable and converts it to the MediDok patient types;
 * PatientsWithCount wraps a sequence of patients together with its count.
 */
using System.Collections.Generic;
using System.Linq;
using x.archiv.Contract.Dtos.MediDok;

namespace x.archiv.Contract.Dtos.xArchiv
{
    public class PatientDto
    {
        public string? id { get; set; }
        public string? surname { get; set; }
        public string? givenName { get; set; }
        public string? birthDate { get; set; }
        public string? gender { get; set; }
        public IEnumerable<string>? phone { get; set; }
        public string? healthInsuranceNumber { get; set; }
        public string? street { get; set; }
        public string? zipCode { get; set; }
        public string? city { get; set; }

        /// <summary>
        /// Copies field by field: surname becomes name and birthDate becomes dateOfBirth, while the
        /// other fields keep their names; phone is copied into a new List, or stays null when phone
        /// is null.
        /// </summary>
        public MediDokPatientDto ToMediDokPatientDto()
        {
            return new MediDokPatientDto
            {
                city = city,
                dateOfBirth = birthDate,
                gender = gender,
                givenName = givenName,
                healthInsuranceNumber = healthInsuranceNumber,
                id = id,
                name = surname,
                phone = phone?.ToList(),
                street = street,
                zipCode = zipCode
            };
        }
        /// <summary>
        /// Builds the patient part through ToMediDokPatientDto, so the base-typed PatientDto
        /// property holds a MediDokPatientDto; a null examinationId is passed on unchanged.
        /// </summary>
        public MediDokPatientActionParametersDto ToMediDokPatientActionParametersDto(string? examinationId)
        {
            return new MediDokPatientActionParametersDto
            {
                PatientDto = ToMediDokPatientDto(),
                examinationId = examinationId
            };
        }
    }

    public class PatientsWithCount(IEnumerable<PatientDto> patients)
    {
        /// <summary>
        /// Keeps the given sequence as it is, and count is taken once in the constructor, so a lazy
        /// sequence runs there and may run again when patients is enumerated later.
        /// </summary>
        public IEnumerable<PatientDto> patients { get; } = patients;

        /// <summary>
        /// The number of patients, e.g. 4 patients give 4.
        /// </summary>
        public int count { get; } = patients.Count();
    }
}
