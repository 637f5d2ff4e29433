/*
 * Carries picture metadata for a patient: id, category, source, context text, formatted text and a
 * count.
 */
namespace x.archiv.Contract.Dtos
{
    public class PictureInfos
    {
        public string Id { get; set; }
        public string PatienId { get; set; }
        public string Category { get; set; }
        public string Source { get; set; }
        public string Conctext { get; set; }
        public string FormattedText { get; set; }
        public int Count { get; set; }
    }
}
