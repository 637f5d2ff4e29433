/*
 * Holds one further setting, whether thumbnails are used, which defaults to false.
 */
namespace x.archiv.Contract.Dtos.Settings
{
    public class OthersDto
    {
        public bool UseThumbnails { get; set; } = false;
    }
}
