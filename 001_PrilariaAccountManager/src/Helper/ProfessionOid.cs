/*
 * Maps profession and institution OIDs, given as dotted strings, to German display labels. The
 * constructor fills a fresh dictionary for every instance, and GibBezeichnung answers lookups from
 * it, returning an empty string for any OID it does not hold.
 */
using System.Collections.Generic;

namespace Prilaria.AccountManager.Helper
{
    class ProfessionOid
    {
        /// <summary>
        /// Keyed by the full OID text with the default string comparer, so matching is exact and
        /// case-sensitive, with no trimming or normalisation.
        /// </summary>
        private Dictionary<string, string> Oids { get; set; }

        public ProfessionOid()
        {
            // Add throws an ArgumentException when a key is already present, so a repeated OID in
            // this list would make every construction fail; new entries need a unique key.
            Oids = new Dictionary<string, string>();
            // Labels for individual people come first, from physicians through pharmacy roles and
            // psychotherapists to insured persons; list position has no effect on lookups.
            Oids.Add("1.2.276.0.76.4.30", "Ärztin/Arzt");
            Oids.Add("1.2.276.0.76.4.31", "Zahnärztin/Zahnarzt");
            Oids.Add("1.2.276.0.76.4.32", "Apotheker/-in");
            Oids.Add("1.2.276.0.76.4.33", "Apothekerassistent/-in");
            Oids.Add("1.2.276.0.76.4.34", "Pharmazieingenieur/-in");
            Oids.Add("1.2.276.0.76.4.35", "pharmazeutisch-technische/-r Assistent/-in");
            Oids.Add("1.2.276.0.76.4.36", "pharmazeutisch-kaufmännische/-r Angestellte");
            Oids.Add("1.2.276.0.76.4.37", "Apothekenhelfer/-in");
            Oids.Add("1.2.276.0.76.4.38", "Apothekenassistent/-in");
            Oids.Add("1.2.276.0.76.4.39", "Pharmazeutische/-r Assistent/-in");
            Oids.Add("1.2.276.0.76.4.40", "Apothekenfacharbeiter/-in");
            Oids.Add("1.2.276.0.76.4.41", "Pharmaziepraktikant/-in");
            Oids.Add("1.2.276.0.76.4.42", "Stud.pharm. oder Famulant/-in");
            Oids.Add("1.2.276.0.76.4.43", "PTA-Praktikant/-in");
            Oids.Add("1.2.276.0.76.4.44", "PKA Auszubildende/-r");
            Oids.Add("1.2.276.0.76.4.45", "Psychotherapeut/-in");
            Oids.Add("1.2.276.0.76.4.46", "Psychologische/-r Psychotherapeut/-in");
            Oids.Add("1.2.276.0.76.4.47", "Kinder- und Jugendlichenpsychotherapeut/-in");
            Oids.Add("1.2.276.0.76.4.48", "Rettungsassistent/-in");
            Oids.Add("1.2.276.0.76.4.49", "Versicherte/-r");
            // The numbers are not contiguous: after .49 this block goes on with .178 and a run
            // from .232 to .241, so a gap such as .60 simply has no label.
            Oids.Add("1.2.276.0.76.4.178", "Notfallsanitäter/-in");
            // One key can carry a label that covers several professions in a single string.
            Oids.Add("1.2.276.0.76.4.232", "Gesundheits- und Krankenpfleger/-in, Gesundheits- und Kinderkrankenpfleger/-in");
            Oids.Add("1.2.276.0.76.4.233", "Altenpfleger/-in");
            Oids.Add("1.2.276.0.76.4.234", "Pflegefachfrauen und Pflegefachmänner");
            Oids.Add("1.2.276.0.76.4.235", "Hebamme");
            Oids.Add("1.2.276.0.76.4.236", "Physiotherapeut/-in");
            Oids.Add("1.2.276.0.76.4.237", "Augenoptiker/-in und Optometrist/-in");
            Oids.Add("1.2.276.0.76.4.238", "Hörakustiker/-in");
            Oids.Add("1.2.276.0.76.4.239", "Orthopädieschuhmacher/-in");
            Oids.Add("1.2.276.0.76.4.240", "Orthopädietechniker/-in");
            Oids.Add("1.2.276.0.76.4.241", "Zahntechniker/-in");
            // Therapy professions with the higher numbers .274 to .277 still belong to the person
            // labels.
            Oids.Add("1.2.276.0.76.4.274", "Ergotherapeut/-in");
            Oids.Add("1.2.276.0.76.4.275", "Logopäde/Logopädin");
            Oids.Add("1.2.276.0.76.4.276", "Podologe/Podologin");
            Oids.Add("1.2.276.0.76.4.277", "Ernährungstherapeut/-in");
            // From here the labels name institutions and practices rather than people, starting
            // again at .50. Keys are not in numeric order; for example .224 follows .228.
            Oids.Add("1.2.276.0.76.4.50", "Betriebsstätte Arzt");
            Oids.Add("1.2.276.0.76.4.51", "Zahnarztpraxis");
            Oids.Add("1.2.276.0.76.4.52", "Betriebsstätte Psychotherapeut");
            Oids.Add("1.2.276.0.76.4.53", "Krankenhaus");
            Oids.Add("1.2.276.0.76.4.54", "Öffentliche Apotheke");
            Oids.Add("1.2.276.0.76.4.55", "Krankenhausapotheke");
            Oids.Add("1.2.276.0.76.4.56", "Bundeswehrapotheke");
            Oids.Add("1.2.276.0.76.4.57", "Betriebsstätte Mobile Einrichtung Rettungsdienst");
            Oids.Add("1.2.276.0.76.4.58", "Betriebsstätte gematik");
            Oids.Add("1.2.276.0.76.4.59", "Betriebsstätte Kostenträger");
            // Associations, chambers and federations follow, most of them prefixed with
            // Betriebsstätte.
            Oids.Add("1.2.276.0.76.4.187", "Betriebsstätte Leistungserbringerorganisation Vertragszahnärzte");
            Oids.Add("1.2.276.0.76.4.190", "AdV-Umgebung bei Kostenträger");
            Oids.Add("1.2.276.0.76.4.210", "Betriebsstätte Leistungserbringerorganisation Kassenärztliche Vereinigung");
            Oids.Add("1.2.276.0.76.4.223", "Betriebsstätte GKV-Spitzenverband");
            Oids.Add("1.2.276.0.76.4.226", "Betriebsstätte Mitgliedsverband der Krankenhäuser");
            Oids.Add("1.2.276.0.76.4.227", "Betriebsstätte der Deutsche Krankenhaus TrustCenter und Informationsverarbeitung GmbH");
            Oids.Add("1.2.276.0.76.4.228", "Betriebsstätte der Deutschen Krankenhausgesellschaft");
            Oids.Add("1.2.276.0.76.4.224", "Betriebsstätte Apothekerverband");
            Oids.Add("1.2.276.0.76.4.225", "Betriebsstätte Deutscher Apothekerverband");
            Oids.Add("1.2.276.0.76.4.229", "Betriebsstätte der Bundesärztekammer");
            Oids.Add("1.2.276.0.76.4.230", "Betriebsstätte einer Ärztekammer");
            Oids.Add("1.2.276.0.76.4.231", "Betriebsstätte einer Zahnärztekammer");
            Oids.Add("1.2.276.0.76.4.242", "Betriebsstätte der Kassenärztlichen Bundesvereinigung");
            Oids.Add("1.2.276.0.76.4.243", "Betriebsstätte der Bundeszahnärztekammer");
            Oids.Add("1.2.276.0.76.4.244", "Betriebsstätte der Kassenzahnärztlichen Bundesvereinigung");
            Oids.Add("1.2.276.0.76.4.245", "Betriebsstätte Gesundheits-, Kranken- und Altenpflege");
            Oids.Add("1.2.276.0.76.4.246", "Betriebsstätte Geburtshilfe");
            Oids.Add("1.2.276.0.76.4.247", "Betriebsstätte Physiotherapie");
            Oids.Add("1.2.276.0.76.4.248", "Betriebsstätte Augenoptiker");
            Oids.Add("1.2.276.0.76.4.249", "Betriebsstätte Hörakustiker");
            Oids.Add("1.2.276.0.76.4.250", "Betriebsstätte Orthopädieschuhmacher");
            Oids.Add("1.2.276.0.76.4.251", "Betriebsstätte Orthopädietechniker");
            Oids.Add("1.2.276.0.76.4.252", "Betriebsstätte Zahntechniker");
            Oids.Add("1.2.276.0.76.4.253", "Rettungsleitstelle");
            Oids.Add("1.2.276.0.76.4.254", "Betriebsstätte Sanitätsdienst Bundeswehr");
            Oids.Add("1.2.276.0.76.4.255", "Betriebsstätte Öffentlicher Gesundheitsdienst");
            Oids.Add("1.2.276.0.76.4.256", "Betriebsstätte Arbeitsmedizin");
            Oids.Add("1.2.276.0.76.4.257", "Betriebsstätte Vorsorge- und Rehabilitation");
            // Not every key here names an institution; this one names an access authorisation.
            Oids.Add("1.2.276.0.76.4.273", "ePA KTR-Zugriffsautorisierung");
            Oids.Add("1.2.276.0.76.4.262", "Betriebsstätte Pflegeberatung nach § 7a SGB XI");
            Oids.Add("1.2.276.0.76.4.263", "Betriebsstätte Psychotherapeutenkammer");
            Oids.Add("1.2.276.0.76.4.264", "Betriebsstätte Bundespsychotherapeutenkammer");
            Oids.Add("1.2.276.0.76.4.265", "Betriebsstätte Landesapothekerkammer");
            Oids.Add("1.2.276.0.76.4.266", "Betriebsstätte Bundesapothekerkammer");
            Oids.Add("1.2.276.0.76.4.267", "Betriebsstätte elektronisches Gesundheitsberuferegister");
            Oids.Add("1.2.276.0.76.4.268", "Betriebsstätte Handwerkskammer");
            Oids.Add("1.2.276.0.76.4.269", "Betriebsstätte Register für Gesundheitsdaten");
            Oids.Add("1.2.276.0.76.4.270", "Betriebsstätte Abrechnungsdienstleister");
            Oids.Add("1.2.276.0.76.4.271", "Betriebsstätte PKV-Verband");
            // Practice labels for the therapy professions listed earlier under .274 to .277.
            Oids.Add("1.2.276.0.76.4.278", "Ergotherapiepraxis");
            Oids.Add("1.2.276.0.76.4.279", "Logopaedische Praxis");
            Oids.Add("1.2.276.0.76.4.280", "Podologiepraxis");
            Oids.Add("1.2.276.0.76.4.281", "Ernährungstherapeutische Praxis");
            Oids.Add("1.2.276.0.76.4.282", "DIGA-Hersteller und Anbieter");
            Oids.Add("1.2.276.0.76.4.284", "Betriebsstätte Weitere Kostenträger im Gesundheitswesen");
            Oids.Add("1.2.276.0.76.4.285", "Weitere Organisationen der Gesundheitsversorgung");

         
            //https://fachdienst.dev.ti-dienste.de/fachdienst/#/profession-oid/uebersicht
            Oids.Add("1.2.276.0.76.4.286", "KIM-Hersteller und -Anbieter");

            //https://fachdienst.dev.ti-dienste.de/fachdienst/#/profession-oid/uebersicht
            Oids.Add("1.2.276.0.76.4.295", "TIM-Hersteller und -Anbieter");
        }

        /// <summary>
        /// Looks the OID up once to check it and once to read it. "1.2.276.0.76.4.30" gives
        /// "Ärztin/Arzt", while an unknown key or one with extra spaces gives "". A null argument
        /// makes ContainsKey throw ArgumentNullException.
        /// </summary>
        public string GibBezeichnung(string oid)
        {
            // The empty string is the only result that is not a label, since every label above is
            // non-empty.
            if (Oids.ContainsKey(oid))
                return Oids[oid];
            else
                return "";
        }
    }
}
