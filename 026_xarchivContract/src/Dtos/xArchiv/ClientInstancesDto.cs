/*
 * Describes one client instance by its instance, user, practitioner and patient ids, with a
 * readable ToString and a field-by-field Equals.
 */
namespace x.archiv.Contract.Dtos.xArchiv
{
    public class ClientInstancesDto
    {
        public string? clientInstanceId { get; set; }
        public string? userId { get; set; }
        public string? practitionerId { get; set; }
        public string? patientId { get; set; }

        public override string ToString()
        {
            return $"clientInstanceId: {clientInstanceId}, userId: {userId}, practitionerId: {practitionerId}, patientId: {patientId}";
        }

        /// <summary>
        /// Returns true only when all four ids are equal as case-sensitive ordinal strings, so two
        /// instances that differ only in patientId are unequal.
        /// </summary>
        public override bool Equals(object? obj)
        {
            ClientInstancesDto vergleich = (ClientInstancesDto)obj;
            if ((vergleich?.clientInstanceId == clientInstanceId)
                && (vergleich?.userId == userId)
                && (vergleich?.practitionerId == practitionerId)
                && (vergleich?.patientId == patientId)
                )
                return true;
            else
                return false;
        }
    }
}
