/*
 * Plain data holder for a folder: id, name, description, classification and optional last update.
 */
namespace Prilaria.TI.Konnektor
{
    public class Ordner
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Classification { get; set; }
        public VarDateTime? LastUpdatedTime { get; set; }
    }
}
