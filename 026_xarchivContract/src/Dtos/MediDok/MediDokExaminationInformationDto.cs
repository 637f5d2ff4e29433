/*
 * Describes one examination for data-contract serialization: id, description, category and
 * category token, two dates, a document count and a thumbnail, each optional and dropped from the
 * output when null.
 */
using System.Runtime.Serialization;

namespace x.archiv.Contract.Dtos.MediDok
{
    [DataContract]
    public class MediDokExaminationInformationDto
    {
        [DataMember(Name = "Id", IsRequired = false, EmitDefaultValue = false)]
        public string? Id { get; set; }
        [DataMember(Name = "Description", IsRequired = false, EmitDefaultValue = false)]
        public string? Description { get; set; }
        [DataMember(Name = "Category", IsRequired = false, EmitDefaultValue = false)]
        public string? Category { get; set; }
        [DataMember(Name = "CategoryToken", IsRequired = false, EmitDefaultValue = false)]
        public string? CategoryToken { get; set; }
        /// <summary>
        /// Both dates are plain strings, so no parsing or format check happens here and the format
        /// is whatever the producer writes.
        /// </summary>
        [DataMember(Name = "ExaminationDate", IsRequired = false, EmitDefaultValue = false)]
        public string? ExaminationDate { get; set; }
        [DataMember(Name = "SaveDate", IsRequired = false, EmitDefaultValue = false)]
        public string? SaveDate { get; set; }
        /// <summary>
        /// Nullable, so an unknown count is omitted while a count of 0 is still serialized.
        /// </summary>
        [DataMember(Name = "NumberOfDocuments", IsRequired = false, EmitDefaultValue = false)]
        public int? NumberOfDocuments { get; set; }
        [DataMember(Name = "Thumbnail", IsRequired = false, EmitDefaultValue = false)]
        public string? Thumbnail {  get; set; }
    }
}
