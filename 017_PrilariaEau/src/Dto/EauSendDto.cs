/*
 * Carries the data of one eAU to be sent: patient number, date, certificate number, id, computer,
 * content, header parts, doctor, a cancellation flag and a Back string.
 */
using System;

namespace Prilaria.Eau.Dto
{
    public class EauSendDto
    {
        public string PatNr { get; set; }
        public DateTime Datum { get; set; }
        public string Scheinnummer { get; set; }
        public Guid Id { get; set; }
        public string Computer { get; set; }
        public string Inhalt { get; set; }
        public string Kopf { get; set; }
        public string More { get; set; }
        public string Arzt { get; set; }
        public bool Storniert { get; set; }
        public string Back { get; set; }
    }
}
