/*
 * Acts as a single facade that sends each call either to the TI side (card handles, certificates,
 * signing, comfort signature, service status) or to the local EL data store (medication, task, IDP
 * and issuer data). Both are built in the constructor from the mandant, workplace and path
 * arguments. The only state kept here is the SMC-B card handle. It is looked up lazily from the
 * mandant's SMC-B ICCSN and then reused by the unlock check, the certificate read and challenge
 * signing. Prescription signing is split into one call per message in the Titus environment and
 * passed through as a batch elsewhere.
 */
using Prilaria.TiAdapter;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System;
using Prilaria.ERezept.Logging;
using Prilaria.ERezept.Bo;

namespace Prilaria.ERezept.Daten
{
    class DatenManager
    {
        private ElDaten _elDaten;
        private TiDatenVerwaltung _tiDaten;
        /// <summary>
        /// An empty string means not resolved yet. The first member that needs the SMC-B fills it,
        /// and it is kept for the object's lifetime. If the lookup returns empty, it stays empty
        /// and the next access tries again.
        /// </summary>
        private string _smcbHandle;

        public DatenManager(string elMandant, string arbeitsPlatz, string elWinPfad, ILogger logger)
        {
            Logger = logger;
            ElWinPfad = elWinPfad;
            ArbeitsPlatz = arbeitsPlatz;
            _smcbHandle = "";
            _elDaten = new ElDaten(elWinPfad, elMandant);
            _tiDaten = new TiDatenVerwaltung(elMandant, arbeitsPlatz, elWinPfad);
        }

        /// <summary>
        /// Read from _tiDaten on every access; the SMC-B members use its SmcbIccsn to resolve the
        /// card handle.
        /// </summary>
        public Mandant Mandant
        {
            get { return _tiDaten.Mandant; }
        }

        public string ElWinPfad { get; private set; }

        public string ArbeitsPlatz { get; private set; }

        public ILogger Logger { get; private set; }

        public TiStatus StatusTi
        {
            get { return _tiDaten.GibTiStatus(); }
        }

        public List<string> GibHbaIccsn(string lanr)
        {
            return _tiDaten.GibHbaIccsn(lanr);
        }

        public bool IstSmcbFreigeschaltet
        {
            get
            {
                // If the lookup still yields an empty handle, the short-circuit below returns
                // false without asking the TI side whether the card is unlocked.
                if (_smcbHandle == "")
                {
                    _smcbHandle = _tiDaten.GibKartenHandle(Mandant.SmcbIccsn, "SMCB");
                }
                return _smcbHandle != "" && _tiDaten.IstKarteFreigeschaltet(_smcbHandle, "");
            }
        }

        public string FreischaltenHba(string kartenHandle)
        {
            return _tiDaten.FreischaltenHba(kartenHandle);
        }

        public List<Karte> GibAlleHba()
        {
            return _tiDaten.GibAlleHba();
        }

        public X509Certificate2 GibSmcbZertfikat()
        {
            // Same lazy lookup as IstSmcbFreigeschaltet, but here an empty handle is passed on to
            // GibZertifikat unchanged.
            if (_smcbHandle == "")
            {
                _smcbHandle = _tiDaten.GibKartenHandle(Mandant.SmcbIccsn, "SMCB");
            }
            return _tiDaten.GibZertifikat(_smcbHandle, false, "");
        }

        public byte[] SignierenChallenge(byte[] challengeHash)
        {
            // The lazy lookup runs first, so challenge signing also works when it is the first
            // SMC-B call on this instance.
            if (_smcbHandle == "")
            {
                _smcbHandle = _tiDaten.GibKartenHandle(Mandant.SmcbIccsn, "SMCB");
            }
            return _tiDaten.SignierenChallenge(_smcbHandle, challengeHash);
        }

        public X509Certificate2 GibHbaQesZertfikat(string hbaHandle)
        {
            // The HBA certificate read passes true together with the card's user ID, which is
            // fetched first. The SMC-B read passes false and an empty user ID.
            string userId = _tiDaten.GibUserId(hbaHandle);
            return _tiDaten.GibZertifikat(hbaHandle, true, userId);
        }

        public Dictionary<string, string> SignierenErezept(Dictionary<string, string> xmlDaten, Karte hba)
        {
            Dictionary<string, string> xmlSigniert = new Dictionary<string, string>();

            // For Titus, each message is signed in its own call with a one-entry dictionary and
            // the results are merged; three messages mean three calls. Elsewhere the whole
            // dictionary goes in one call. A key returned twice across the Titus calls makes Add
            // throw ArgumentException.
            if (Umgebung.Instanz.Typ == UmgebungTyp.Titus)
            {
                foreach (KeyValuePair<string, string> xmlNachricht in xmlDaten)
                {
                    Dictionary<string, string> xml = new Dictionary<string, string>();
                    xml.Add(xmlNachricht.Key, xmlNachricht.Value);
                    foreach (KeyValuePair<string, string> signiert in _tiDaten.SignierenErezept(xml, hba))
                    {
                        xmlSigniert.Add(signiert.Key, signiert.Value);
                    }
                }
            }
            else
            {
                xmlSigniert = _tiDaten.SignierenErezept(xmlDaten, hba);
            }
            return xmlSigniert;
        }

        public bool VerifizierenZertifikat(byte[] zertifikat)
        {
            return _tiDaten.VerifizierenZertifikat(zertifikat);
        }

        public RezeptDaten LesenMedikationsDaten(string medikationId)
        {
            return _elDaten.LesenMedikationDaten(medikationId);
        }

        public MedikationText LesenMedikationText(Verordnung verordnung)
        {
            return _elDaten.LesenMedikationText(verordnung);
        }

        public MedikationPzn LesenMedikationPzn(Verordnung verordnung)
        {
            return _elDaten.LesenMedikationPzn(verordnung);
        }

        public void LesenIdpDaten(IdpUrl daten)
        {
            // The environment type as an integer selects the stored IDP data set;
            // SchreibenIdpDaten uses the same key, so reads and writes stay per environment.
            _elDaten.LesenIdpDaten(daten, Umgebung.Instanz.TypAlsInt);
        }

        public void SchreibenIdpDaten(IdpUrl daten)
        {
            _elDaten.SchreibenIdpDaten(daten, Umgebung.Instanz.TypAlsInt);
        }

        public TaskDaten LesenTaskDaten(string medikationId)
        {
            return _elDaten.LesenTaskDaten(medikationId);
        }

        public void SchreibenTaskDaten(TaskDaten daten)
        {
            _elDaten.SchreibenTaskDaten(daten);
        }

        public void LoeschenTaskDaten(int tage)
        {
            // Turns an age in days into a cutoff time. With tage = 30 the cutoff is the current
            // local time minus 30 days, and that instant goes to LoeschenTaskDaten.
            DateTime zeit = DateTime.Now.AddDays(-tage);
            _elDaten.LoeschenTaskDaten(zeit);
        }

        public bool AktivierenKomfortsignatur(string hbaHandle)
        {
            return _tiDaten.AktivierenKomfortsignatur(hbaHandle);
        }

        public void DeaktivierenKomfortsignatur(string hbaHandle)
        {
            _tiDaten.DeaktivierenKomfortsignatur(hbaHandle);
        }

        public KomfortSignaturModus GibSignaturModus(string hbaHandle)
        {
            return _tiDaten.GibSignaturModus(hbaHandle);
        }

        public void EintragenAusstellerDaten(Aussteller aussteller)
        {
            _elDaten.EintragenAusstellerDaten(aussteller);
        }

        public StatusFachdienst AbfragenIdpUndFachdienst()
        {
            return _tiDaten.AbfragenIdpUndFachdienst();
        }
    }
}
