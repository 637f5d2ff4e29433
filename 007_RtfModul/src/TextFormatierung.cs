/*
 * A named text format. The default constructor yields id "" with the Arial font and no colours or
 * size. The copy constructor takes every value from another format and shares its Farbe objects
 * rather than copying them.
 */
namespace RtfModul
{
    class TextFormatierung : ITextFormatierung
    {
        public TextFormatierung()
        {
            Id       = "";
            Fontname = "Arial";
        }

        public TextFormatierung(ITextFormatierung format)
        {
            Id             = format.Id;
            Hintergrund    = format.Hintergrund;
            Textfarbe      = format.Textfarbe;
            Fontname       = format.Fontname;
            Schriftgroesse = format.Schriftgroesse;
        }

        public string Id { get; set; }
        public Farbe Hintergrund { get; set; }
        public Farbe Textfarbe { get; set; }
        public string Fontname { get; set; }
        /// <summary>
        /// Schriftgröße in Punkt; 0.0 lässt die Größe des Lesers.
        /// </summary>
        public double Schriftgroesse { get; set; }
    }
}
