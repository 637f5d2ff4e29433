/*
 * Describes a client record for data-contract serialization, with every member optional and
 * nullable; EmitDefaultValue = false leaves a member out of the output when it is null.
 */
using System.Runtime.Serialization;

namespace x.archiv.Contract.Dtos.MediDok
{
    [DataContract]
    public class MediDokClientDto
    {
        [DataMember(Name = "Id", IsRequired = false, EmitDefaultValue = false)]
        public string? Id { get; set; }
        [DataMember(Name = "Name", IsRequired = false, EmitDefaultValue = false)]
        public string? Name { get; set; }
        [DataMember(Name = "Token", IsRequired = false, EmitDefaultValue = false)]
        public string? Token { get; set; }
        [DataMember(Name = "SeparationId", IsRequired = false, EmitDefaultValue = false)]
        public string? SeparationId { get; set; }
        /// <summary>
        /// Only null is omitted, because null is the default of bool?, so a false value is still
        /// written.
        /// </summary>
        [DataMember(Name = "IsBlocked", IsRequired = false, EmitDefaultValue = false)]
        public bool? IsBlocked { get; set; }
    }
}
