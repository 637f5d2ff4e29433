/*
 * Pairs a document identifier with its content type for data-contract serialization, leaving
 * either member out of the output when it is null.
 */
using System.Runtime.Serialization;

namespace x.archiv.Contract.Dtos.MediDok
{
    [DataContract]
    public class MediDokDocumentInformationDto
    {
        [DataMember(Name = "Id", IsRequired = false, EmitDefaultValue = false)]
        public string? Id { get; set; }
        [DataMember(Name = "ContentType", IsRequired = false, EmitDefaultValue = false)]
        public string? ContentType { get; set; }
    }
}
