/*
 * Describes one event type by topic, description, user instruction, group and an integer
 * importance. The constructor sets every string to empty and the importance to zero.
 */
namespace Prilaria.Konfigurationsdialog.Model
{
    internal class EreignisModel
    {
        public EreignisModel()
        {
            Topic = string.Empty;
            Beschreibung = string.Empty;
            NutzerAnweisung = string.Empty;
            Wichtigkeit = 0;
            Gruppe = string.Empty;
        }

        public string Topic { get; set; }
        public string Beschreibung { get; set; }
        public string NutzerAnweisung { get; set; }
        public int Wichtigkeit { get; set; }
        public string Gruppe { get; set; }
    }
}
