/*
 * Describes a user for data-contract serialization, with every member optional and left out of the
 * output when null; UserDto.ToMediDokUserDto fills every member except Clients.
 */
using System.Runtime.Serialization;

namespace x.archiv.Contract.Dtos.MediDok
{
    [DataContract]
    public class MediDokUserDto
    {
        [DataMember(Name = "Id", IsRequired = false, EmitDefaultValue = false)]
        public string? Id { get; set; }
        [DataMember(Name = "Name", IsRequired = false, EmitDefaultValue = false)]
        public string? Name { get; set; }
        [DataMember(Name = "Account", IsRequired = false, EmitDefaultValue = false)]
        public string? Account { get; set; }
        [DataMember(Name = "GivenName", IsRequired = false, EmitDefaultValue = false)]
        public string? GivenName { get; set; }
        /// <summary>
        /// Set from the negation of UserDto.isValid, so a valid user serializes IsBlocked as false.
        /// </summary>
        [DataMember(Name = "IsBlocked", IsRequired = false, EmitDefaultValue = false)]
        public bool? IsBlocked { get; set; }
        /// <summary>
        /// Holds a single string, not a list.
        /// </summary>
        [DataMember(Name = "Clients", IsRequired = false, EmitDefaultValue = false)]
        public string? Clients { get; set; }
    }
}
