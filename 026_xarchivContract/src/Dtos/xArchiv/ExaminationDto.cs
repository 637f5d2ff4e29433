/*
 * Carries an examination's category, point in time and text, all as strings.
 */
namespace x.archiv.Contract.Dtos.xArchiv
{
    public class ExaminationDto
    {
        public string Category { get; set; }
        public string PointInTime { get; set; }
        public string Text { get; set; }
    }
}
