using System.IO;


namespace RtfModul
{
    /// <summary>
    /// Image section of a document. Without a call to HinzufuegenBild, the path is empty and the
    /// size is 10 x 10 cm.
    /// </summary>
    class Bild : IBild
    {
        public Bild()
        {
            FormatId     = "";
            Breite       = 10.0;
            Hoehe        = 10.0;
            RandAbstand  = new Abstand();
            Pfad         = "";
            Darstellung  = BildDarstellungTyp.KeineAnpassung;
        }

        /// <summary>
        /// Liefert den Typ für diesen Dokumentenabschnitt, in diesem Fall <para />
        /// DokumentAbschnittTyp.Bild.
        /// </summary>
        public DokumentAbschnittTyp AbschnittTyp
        {
            get { return DokumentAbschnittTyp.Bild; }
        }

        /// <summary>
        /// Typ für das Einpassung des Bildes in den Dokumentinhalt.
        /// </summary>
        public BildDarstellungTyp Darstellung { get; set; }

        /// <summary>
        /// Eine Id, die für die Verknüpfung auf eine zugehörige Formatierung.
        /// </summary>
        public string FormatId { get; set; }

        /// <summary>
        /// Gibt die Abstände des Absatzes zum übergeordneten Kontext <para />
        /// wie Tabellen- oder Dokumentenrand an.
        /// </summary>
        public Abstand RandAbstand { get; set; }

        /// <summary>
        /// Breite des Bildes in Zentimetern.
        /// </summary>
        public double Breite { get; set; }


        /// <summary>
        /// Höhe des Bildes in Zentimetern.
        /// </summary>
        public double Hoehe { get; set; }

        /// <summary>
        /// Pfad des Bildes.
        /// </summary>
        public string Pfad { get; set; }

        /// <summary>
        /// Does nothing when the path is empty or the file does not exist, so Pfad always names an
        /// existing file or stays as it was. A width or height of zero or less leaves the previous
        /// size, for example the default of 10 cm.
        /// </summary>
        public void HinzufuegenBild(string pfad, double breite, double hoehe)
        {
            if (!string.IsNullOrEmpty(pfad) && File.Exists(pfad))
            {
                Pfad = pfad;

                if (breite > 0.0)
                    Breite = breite;

                if (hoehe > 0.0)
                    Hoehe = hoehe;
            }
        }
    }
}
