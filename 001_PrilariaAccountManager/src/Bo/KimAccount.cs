/*
 * Holds one KIM account: its email and password, the linked client module, the card data and the
 * creation status. StatusTiAdatpter translates that status to and from the TI adapter's
 * KontoStatusTyp, and Name passes every assigned value through Left(40).
 */
using Prilaria.AccountManager.Helper;
using Prilaria.Logger;
using Prilaria.TiAdapter;

namespace Prilaria.AccountManager.Bo
{
    class KimAccount
    {
        /// <summary>
        /// This is the backing field for Name. It is set to an empty string so the getter never
        /// returns null before the first assignment.
        /// </summary>
        private string _name;


        public KimAccount()
        {
            Email = "";
            Passwort = new Passwort();
            ClientmodulId = 0;
            ClientmodulName = "";
            Name = "";
            Lanr = "";
            IstHbaAccount = false;
            Iccsn = "";
            Anzeige = "";
            Status = ErstellungStatusTyp.Unbekannt;
            IstIbmClientmodul = false;

            _name = string.Empty;
        }


        #region Public-Properties

        public string Email { get; set; }
        public Passwort Passwort { get; set; }
        public int ClientmodulId { get; set; }
        public string ClientmodulName { get; set; }
        public string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                _name = value.Left(40);
            }
        }
        public string Lanr { get; set; }
        public bool IstHbaAccount { get; set; }
        public string Iccsn { get; set; }
        public string Anzeige { get; set; }
        public bool IstIbmClientmodul { get; set; }
        public ErstellungStatusTyp Status { get; set; }
        /// <summary>
        /// Info is the only property the constructor does not set, so it is null until a caller
        /// assigns it.
        /// </summary>
        public string Info { get; set; }

        public KontoStatusTyp StatusTiAdatpter
        {
            get
            {
                // Status values without a case here, such as Unbekannt, give
                // default(KontoStatusTyp), the enum's zero value.
                KontoStatusTyp result = default(KontoStatusTyp);
                switch (this.Status)
                {
                    case ErstellungStatusTyp.Angelegt:
                        result = KontoStatusTyp.Angelegt;
                        break;
                    case ErstellungStatusTyp.Gesperrt:
                        result = KontoStatusTyp.Gesperrt;
                        break;
                    case ErstellungStatusTyp.Registriert:
                        result = KontoStatusTyp.Registriert;
                        break;
                    case ErstellungStatusTyp.Deregistriert:
                        result = KontoStatusTyp.Deregistriert;
                        break;
                    case ErstellungStatusTyp.Gekuendigt:
                        result = KontoStatusTyp.Gekuendigt;
                        break;
                }
                return result;
            }
            set
            {
                // Status is reset first, so a KontoStatusTyp without a matching case leaves Status
                // as Unbekannt rather than keeping the earlier value.
                this.Status = ErstellungStatusTyp.Unbekannt;
                switch (value)
                {
                    case KontoStatusTyp.Angelegt:
                        this.Status = ErstellungStatusTyp.Angelegt;
                        break;
                    case KontoStatusTyp.Gesperrt:
                        this.Status = ErstellungStatusTyp.Gesperrt;
                        break;
                    case KontoStatusTyp.Registriert:
                        this.Status = ErstellungStatusTyp.Registriert;
                        break;
                    case KontoStatusTyp.Deregistriert:
                        this.Status = ErstellungStatusTyp.Deregistriert;
                        break;
                    case KontoStatusTyp.Gekuendigt:
                        this.Status = ErstellungStatusTyp.Gekuendigt;
                        break;
                }
            }
        }
        #endregion



    }
}
