/*
 * Holds a message record that derives from BindableBase. Only Gelesen, the three Quittung flags,
 * Zugeordnet and PatientenInfo keep private fields and are set through SetProperty. Every other
 * member is a plain auto-property that does not go through BindableBase. Typ starts as
 * MessageType.Unbekannt.
 */
using System;
using Prilaria.Common;

namespace Prilaria.Connect.Common.Models
{
    public class Message : BindableBase
    {
        private bool _Gelesen;
        private bool _QuittungErhalten;
        private bool _QuittungAngefordert;
        private bool _QuittungVersendet;
        private bool _Zugeordnet;
        private string _PatientenInfo;

        public string Account { get; set; }

        public string Betreff { get; set; }

        /// <summary>
        /// Returns Betreff as it is, which is null when no subject was assigned.
        /// </summary>
        public override string ToString()
        {
            return Betreff;
        }

        public DateTime Datum { get; set; }

        public string Sender { get; set; }

        public string SenderLang { get; set; }

        public string EmpfaengerLang { get; set; }

        public string CarbonCopy { get; set; }

        public string MessageId { get; set; }

        public Guid Id { get; set; }

        public bool Verschluesselt { get; set; }

        public MessageType Typ { get; set; } = MessageType.Unbekannt;

        public bool Gelesen
        {
            get { return _Gelesen; }
            set { SetProperty(ref _Gelesen, value); }
        }

        /// <summary>
        /// GelesenProfil and GelesenZeitpunkt are plain properties and are not tied to Gelesen, so
        /// setting Gelesen does not fill them.
        /// </summary>
        public string GelesenProfil { get; set; }

        public DateTime? GelesenZeitpunkt { get; set; }

        public bool QuittungErhalten
        {
            get { return _QuittungErhalten; }
            set { SetProperty(ref _QuittungErhalten, value); }
        }

        public bool QuittungAngefordert
        {
            get { return _QuittungAngefordert; }
            set { SetProperty(ref _QuittungAngefordert, value); }
        }

        public bool QuittungVersendet
        {
            get { return _QuittungVersendet; }
            set { SetProperty(ref _QuittungVersendet, value); }
        }

        public string QuittungId { get; set; }

        public string Folder { get; set; }

        public bool Zugeordnet
        {
            get { return _Zugeordnet; }
            set { SetProperty(ref _Zugeordnet, value); }
        }

        public string PatNr { get; set; }

        public string PatientenInfo
        {
            get { return _PatientenInfo; }
            set { SetProperty(ref _PatientenInfo, value); }
        }

        /// <summary>
        /// This is a stored flag and is not computed from any other member.
        /// </summary>
        public bool HatAnhaenge { get; set; }

        /// <summary>
        /// These four patient fields sit beside PatNr and PatientenInfo, and none of them is
        /// derived from the others.
        /// </summary>
        public string PatID { get; set; }
        public string PatPLZ { get; set; }
        public string PatOrt { get; set; }
        public string PatStr { get; set; }

        public bool Verarbeitet { get; set; }

    }
}
