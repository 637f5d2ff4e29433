/*
 * Holds the stored tracking state of one sent eAU: its ids, patient number, send time,
 * delivery-status result, error details, mail addresses and whether it is a cancellation.
 * ReceiveViewModel looks records up by message id or by id and updates these fields from incoming
 * notifications.
 */
using System;

namespace Prilaria.Eau.Dto
{
    public class EauDto
    {
        public string Id { get; set; }
        public string AuId { get; set; }
        public string PatNr { get; set; }
        /// <summary>
        /// Stays null until a send time exists. ReceiveViewModel then passes null instead of a
        /// formatted date to the error text.
        /// </summary>
        public DateTime? SendeZeitpunkt { get; set; }
        public DateTime? DsnErhalten { get; set; }
        public bool DsnErfolgreich { get; set; }
        public bool HatFehler { get; set; }
        public string FehlerCode { get; set; }
        public string Fehlermeldung { get; set; }
        public string MessageID { get; set; }
        public string MailSender { get; set; }
        public string MailEmpfaenger { get; set; }
        public DateTime LetzteAktualisierung { get; set; }
        public string NameKrankenkasse { get; set; }
        public string NamePatient { get; set; }
        /// <summary>
        /// Chooses whether ReceiveViewModel writes the Storno* keys or the plain keys into the
        /// record's Back properties.
        /// </summary>
        public bool IstStornoNachricht { get; set; }
        public string StornierteEau { get; set; }
    }
}
