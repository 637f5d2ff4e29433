namespace RtfModul
{
    /// <summary>
    /// Farbe im internen Format (RGB und Alpha). RTF kennt keinen Alphawert, er wird nur mitgeführt.
    /// </summary>
    class Farbe
    {
        public Farbe(byte r, byte g, byte b, byte a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public byte R { get; private set; }
        public byte G { get; private set; }
        public byte B { get; private set; }
        public byte A { get; private set; }
    }

    /// <summary>
    /// Abstände in Zentimetern.
    /// </summary>
    class Abstand
    {
        public double Links  { get; set; }
        public double Oben   { get; set; }
        public double Rechts { get; set; }
        public double Unten  { get; set; }
    }
}
