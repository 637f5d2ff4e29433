/*
 * Describes a document reference by title, category, time point, source and description, all
 * strings; ToString lists them as comma-separated name: value pairs.
 */
namespace x.archiv.Contract.Dtos.xArchiv
{
    public class DocumentDto
    {
        public string title { get; set; }
        public string category { get; set; }
        public string pointInTime { get; set; }
        public string source { get; set; }
        public string description { get; set; }

        public override string ToString()
        {
            return $"title: {title}, " +
                $"category: {category}, pointInTime: {pointInTime}, source: {source}, description: {description}";
        }
    }
}
