/*
 * Holds a flat patient record that repeats the patient fields instead of inheriting them, and adds
 * an examination id, size, weight and pregnancy status.
 */
using System.Collections.Generic;

namespace x.archiv.Contract.Dtos.MediDok
{
    public class MediDokPatientsDto
    {
        /// <summary>
        /// Id and healthInsuranceNumber have no initializer, but like the other strings they start
        /// as null.
        /// </summary>
        public string Id { get; set; }
        public string examinationId { get; set; } = null!;
        public string size { get; set; } = null!;
        public string weight { get; set; } = null!;
        public string pregnancyStatus { get; set; } = null!;
        public string name { get; set; } = null!;
        public string givenName { get; set; } = null!;
        public string dateOfBirth { get; set; } = null!;
        public string gender { get; set; } = null!;
        public string healthInsuranceNumber { get; set; }
        public string street { get; set; } = null!;
        public string zipCode { get; set; } = null!;
        public string city { get; set; } = null!;
        public IList<string> phone { get; set; } = null!;
    }
}
