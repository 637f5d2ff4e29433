/*
 * Turns one EauSendDto into an HL7 FHIR resource for a sick-note (AU) bundle. The DTO carries
 * key/value text blocks (Kopf, Inhalt, More, Arzt). GetEau calls GetEauBundle, which calls
 * GetEauComposition. That method runs one small builder per part and links the shared patient and
 * author objects into the AU, the diagnoses, the coverage and the service request. GetEauBundle
 * then adds the composition and each part to the bundle as FHIR resources. Building the bundle
 * also stores the new bundle's id in Id, which callers read after GetEau returns.
 */
using Hl7.Fhir.Model;
using Prilaria.Eau.Dto;
using Prilaria.Eau.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Prilaria.Eau
{
    public class Eau
    {
        /// <summary>
        /// Written by GetEauBundle, so it holds the id of the bundle built by the most recent
        /// GetEau call on this instance.
        /// </summary>
        public string Id { get; set; }

        public Resource GetEau(Kontext kontext, EauSendDto dto)
        {
            // The kontext parameter is not used when the resource is built; everything comes from
            // dto.
            return GetEauBundle(dto).ToFhir();
        }

        EauComposition GetEauComposition(EauSendDto dto)
        {
            var eauComposition = new EauComposition();

            var kopf = new Properties(dto.Kopf);

            // The value is split on single spaces, and only exactly four segments are accepted.
            // For example, "a b c 01" sets StatusKennzeichen to "01". Any other count leaves it
            // unset.
            var kopfStatus = kopf["Kopf_Status"];
            if (!string.IsNullOrEmpty(kopfStatus))
            {
                var segs = kopfStatus.Split(' ');
                if (segs.Length == 4)
                {
                    var statusKenn = segs[3];

                    eauComposition.StatusKennzeichen = statusKenn;
                }
            }

            // The same patient and author instances are assigned below to AU, every ICD, the
            // coverage and the service request, so the FHIR resources built later refer to one
            // shared object.
            var patient = GetEauPatient(dto);
            eauComposition.Patient = patient;
            var autor = GetEauPractionerAutor(dto);
            eauComposition.Autor = autor;
            var vArzt = GetEauPractionerVerantwortlicher(dto);
            eauComposition.VerantwortlicherArzt = vArzt;
            var praxis = GetEauOrganization(dto);
            eauComposition.Praxis = praxis;
            var au = GetEauAu(dto);
            au.Patient = patient;
            au.Arzt = autor;
            eauComposition.AU = au;

            var icds = GetEauIcds(dto);
            foreach (var icd in icds)
            {
                icd.Arzt = autor;
                icd.Patient = patient;
                // The ICD-10 version is the four-digit year of the issue date (dto.Datum), written
                // as a string.
                icd.Icd10Version = dto.Datum.Year.ToString();
            }
            eauComposition.Icds = icds;
            var coverage = GetEauCoverage(dto);
            eauComposition.Kostentraeger = coverage;
            coverage.Versicherter = patient;
            var serviceRequest = GetEauServiceRequest(dto);
            serviceRequest.Patient = patient;
            serviceRequest.Arzt = autor;
            serviceRequest.AU = au;

            eauComposition.WeitereSchritte = serviceRequest;
            // The ASV team and the diagnosis text are optional. Their builders return null when
            // the source key is empty, and the composition property then stays unset.
            var asv = GetEauAsv(dto);
            if (asv != null)
            {
                asv.Arzt = autor;
                eauComposition.AsvTeam = asv;
            }
                
            var diagText = GetEauIcdText(dto);
            if(diagText != null)
            {
                diagText.Arzt = autor;
                diagText.Patient = patient;
                eauComposition.Diagnosetext = diagText;
            }

            eauComposition.Ausstellungsdatum = dto.Datum;

            return eauComposition;
        }

        EauAu GetEauAu(EauSendDto dto)
        {
            var au = new EauAu();

            var inhalt = new Properties(dto.Inhalt);

            // All three dates must match dd.MM.yyyy exactly. A missing or differently formatted
            // value leaves the property at its default instead of throwing.
            if (DateTime.TryParseExact(inhalt["First"], "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var ersterFeststellung))
            {
                au.FestgestelltAm = ersterFeststellung;
            }

            if (DateTime.TryParseExact(inhalt["Seit"], "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var seit))
            {
                au.Seit = seit;
            }
            if (DateTime.TryParseExact(inhalt["Bis"], "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var bis))
            {
                au.VoraussichtlichBis = bis;
            }

            //7Wochen - Kennzeichen & Endbescheinigung
            var kString = inhalt["KString"];
            // The flags are only read from a value exactly two characters long. For example, "10"
            // gives SiebenWochen true and Endbescheinigung false. Any other length leaves both
            // unset.
            if (!string.IsNullOrEmpty(kString) && kString.Length == 2)
            {
                au.SiebenWochen = kString[0] == '1' ? true : false;
                au.Endbescheinigung = kString[1] == '1' ? true : false;
            }

            //Erst Folge Bescheinigung
            var erstFolge = inhalt["EF"];
            // Only the exact value "E" marks a first certificate. Any other value, including an
            // absent one, gives false.
            au.Erstbescheinigung = erstFolge == "E";

            //Ursachen
            var ursachen = new List<int>();

            // Each flag is set only by the exact value "J". The cause codes are added in fixed
            // order, so Unf and BVG set give [1, 3].
            var unfall = inhalt["Unf"] == "J";
            var bg = inhalt["BG"] == "J";
            var bvg = inhalt["BVG"] == "J";

            if (unfall)
            {
                ursachen.Add(1);
            }
            if (bg)
            {
                ursachen.Add(2);
            }
            if (bvg)
            {
                ursachen.Add(3);
            }

            au.Ursachen = ursachen;

            return au;
        }
        EauBundle GetEauBundle(EauSendDto dto)
        {
            var eauBundle = new EauBundle();
            // The id is taken before the composition is built, so Id is set even if a later step
            // throws.
            Id = eauBundle.Id.ToString();
            var eauComp = GetEauComposition(dto);
            // The composition goes in first and the parts follow in a fixed order. The ?. calls
            // pass null to AddResource for parts that were left unset, such as a missing
            // responsible doctor, ASV team or diagnosis text.
            eauBundle.AddResource(eauComp.ToFhir());
            eauBundle.AddResource(eauComp.Patient?.ToFhir());
            eauBundle.AddResource(eauComp.Autor?.ToFhir());
            eauBundle.AddResource(eauComp.VerantwortlicherArzt?.ToFhir());
            eauBundle.AddResource(eauComp.Praxis?.ToFhir());
            eauBundle.AddResource(eauComp.AU?.ToFhir());
            if (eauComp.Icds != null)
            {
                foreach (var item in eauComp.Icds)
                {
                    eauBundle.AddResource(item.ToFhir());
                }
            }
            eauBundle.AddResource(eauComp.Kostentraeger?.ToFhir());
            // WeitereSchritte yields a sequence of resources rather than one resource, and each of
            // them is added on its own.
            var fhirResource = eauComp.WeitereSchritte.ToFhir();
            if (fhirResource != null)
            {
                foreach (var resource in fhirResource)
                {
                    eauBundle.AddResource(resource);
                }
            }
            eauBundle.AddResource(eauComp.AsvTeam?.ToFhir());
            eauBundle.AddResource(eauComp.Diagnosetext?.ToFhir());
        

            return eauBundle;
        }

        List<EauIcd> GetEauIcds(EauSendDto dto)
        {
            // Codes found in this string are taken as diagnosis certainty. Any other second token
            // is taken as side localisation.
            var icdLokKodesystem = "AGVZ";

            var inhalt = new Properties();
            inhalt.Load(dto.Inhalt);

            var icds = new List<EauIcd>();

            // Only keys ICD1 to ICD6 are read. An empty slot is skipped, so the list can have
            // fewer than six entries and may have gaps in the source numbering.
            for (int i = 1; i <= 6; i++)
            {
                var icd = new EauIcd();

                var itemIcd = inhalt["ICD" + i];
                if (!string.IsNullOrEmpty(itemIcd))
                {
                    var segs = itemIcd.Split(' ');
                    // Tokens are split on single spaces. "J06.9" gives code only. "J06.9 G" gives
                    // certainty G. "S52.5 R" gives side R. "S52.5 G R" gives side R and certainty
                    // G. Four or more tokens keep only the code.
                    switch (segs.Length)
                    {
                        case 1:
                            {
                                break;
                            }

                        case 2:
                        case 3:
                            {
                                //DiagBegr-Code ist leer
                                //DiagBegr-Lat ist gesetzt
                                if (segs.Length == 3)
                                {
                                    icd.Seitenlokalisation = segs[2];
                                }
                                //DiagBegr-Code ist gesetzt
                                //DiagBegr-Lat ist leer
                                //oder
                                //DiagBegr-Code ist gesetzt
                                //DiagBegr-Lat ist gesetzt
                                if (icdLokKodesystem.Contains(segs[1]))
                                {
                                    icd.Diagnosesicherheit = segs[1];
                                }
                                else
                                {
                                    icd.Seitenlokalisation = segs[1];
                                }

                                break;
                            }

                        default:
                            icd.Code = segs[0];
                            break;
                    }
                    // The first token is always the code, whatever the branch above did.
                    icd.Code = segs[0];

                    icds.Add(icd);
                }
            }

            return icds;
        }

        EauPatient GetEauPatient(EauSendDto dto)
        {
            var patient = new EauPatient();

            var more = new Properties();
            more.Load(dto.More);
            var kopf = new Properties();
            kopf.Load(dto.Kopf);

            // The birth date is taken only if it matches dd.MM.yyyy exactly; otherwise
            // Geburtsdatum stays unset.
            if (DateTime.TryParseExact(kopf["Kopf_Geboren"], "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var birthday))
            {
                patient.Geburtsdatum = birthday;
            }

            patient.HatPostfach = false;
            patient.Nachname = kopf["Kopf_Name"];
            patient.Namenszusatz = more["Pat_NZusatz"];
            //eGk Adresse hat Vorrang vor der Adresse im comHap
            if (!string.IsNullOrEmpty(more["eGK_Str"]))
            {
                patient.Anschriftenzusatz = more["eGK_Zusatz"];
                patient.Ort = more["eGK_Ort"];
                patient.Plz = more["eGK_PLZ"];
                patient.Postfach = more["eGK_PF"];
                patient.Strasse = more["eGK_Str"];
                patient.Hausnummer = more["eGK_HNr"];
                patient.Land = more["eGK_Land"];
            }
            else
            {
                patient.Ort = more["Pat_Ort"];
                patient.Plz = more["Pat_PLZ"];
                patient.Strasse = more["Pat_Str"];
                patient.Hausnummer = more["Pat_HNr"];
                patient.Land = more["Pat_Land"];
            }

            patient.Vorname = more["Pat_Vorn"];
            patient.Vorsatzwort = more["Pat_NVorsatz"];
            patient.VersNr = kopf["Kopf_VersNr"];
            patient.Titel = more["Pat_Tit"];

            return patient;
        }

        EauPractitioner GetEauPractionerAutor(EauSendDto dto)
        {
            var practitioner = new EauPractitioner();

            var arzt = new Properties();
            arzt.Load(dto.Arzt);

            // The author is built from the LANR_A_ keys and is returned even when those keys are
            // empty.
            practitioner.Berufsbezeichnung = arzt["LANR_A_Fach"];
            practitioner.Lanr = arzt["LANR_A"];
            practitioner.Nachname = arzt["LANR_A_Name"];
            practitioner.Namenszusatz = arzt["LANR_A_NZusatz"];
            practitioner.Qualifikation = arzt["LANR_A_Typ"];
            practitioner.Titel = arzt["LANR_A_Titel"];
            practitioner.Vorname = arzt["LANR_A_Vorname"];
            practitioner.Vorsatzwort = arzt["LANR_A_Vorsatz"];

            return practitioner;
        }

        EauPractitioner GetEauPractionerVerantwortlicher(EauSendDto dto)
        {
            var practitioner = new EauPractitioner();

            var arzt = new Properties();
            arzt.Load(dto.Arzt);

            var lanrVerantwortlicher = arzt["LANR_B"];
            // Without LANR_B there is no responsible doctor, and GetEauComposition stores null.
            if (string.IsNullOrEmpty(lanrVerantwortlicher))
            {
                return null;
            }
            practitioner.Lanr = lanrVerantwortlicher;
            practitioner.Berufsbezeichnung = arzt["LANR_B_Fach"];
            practitioner.Nachname = arzt["LANR_B_Name"];
            practitioner.Namenszusatz = arzt["LANR_B_NZusatz"];
            practitioner.Qualifikation = arzt["LANR_B_Typ"];
            practitioner.Titel = arzt["LANR_B_Titel"];
            practitioner.Vorname = arzt["LANR_B_Vorname"];
            practitioner.Vorsatzwort = arzt["LANR_B_Vorsatz"];

            return practitioner;
        }

        EauCoverage GetEauCoverage(EauSendDto dto)
        {
            var coverage = new EauCoverage();

            var kopf = new Properties();
            kopf.Load(dto.Kopf);
            var more = new Properties();
            more.Load(dto.More);

            coverage.BesonderePersonenGruppe = more["Pat_PGr"];
            coverage.DmpKennzeichen = more["Pat_DMP"];
            coverage.Versichertenart = more["Pat_VPK"];
            coverage.WOP = kopf["Kopf_WOP"];
            coverage.Ik = kopf["Kopf_IK"];
            // The payer type is fixed to GKV and is not read from the DTO.
            coverage.KostentraegerArt = "GKV";
            coverage.Kostentraegername = kopf["Kopf_Kasse"];
            //Versichertenende
            var vEnde = more["Pat_VEnde"];
            // This date uses yyyyMMdd, unlike the dd.MM.yyyy dates elsewhere in this class. For
            // example, "20251231" is accepted, while "31.12.2025" leaves VersicherungsEnde unset.
            if (!string.IsNullOrEmpty(vEnde) && DateTime.TryParseExact(vEnde, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var versichertenende))
            {
                coverage.VersicherungsEnde = versichertenende;
            }

            return coverage;

        }

        EauOrganization GetEauOrganization(EauSendDto dto)
        {
            var org = new EauOrganization();

            var arzt = new Properties(dto.Arzt);

            // The practice data comes from the BSNR_ keys of the Arzt block.
            org.Bsnr = arzt["BSNR"];
            org.Email = arzt["BSNR_Mail"];
            org.Fax = arzt["BSNR_Fax"];
            org.Hausnummer = arzt["BSNR_HNr"];
            org.Name = arzt["BSNR_Praxis"];
            org.Ort = arzt["BSNR_Ort"];
            org.Plz = arzt["BSNR_PLZ"];
            org.Strasse = arzt["BSNR_Str"];
            org.Telefon = arzt["BSNR_Tel"];

            return org;
        }

        EauAsv GetEauAsv(EauSendDto dto)
        {
            var asv = new EauAsv();

            var arzt = new Properties();
            arzt.Load(dto.Arzt);
            var asvTeam = arzt["ASV_Team"];
            if (string.IsNullOrEmpty(asvTeam))
            {
                return null;
            }

            asv.AsvTeamnummer = asvTeam;

            return asv;

        }

        EauServiceRequest GetEauServiceRequest(EauSendDto dto)
        {
            var serviceRequest = new EauServiceRequest();

            var inhalt = new Properties(dto.Inhalt);
            var mString = inhalt["MString"];
            // The three flags are only read from a value exactly three characters long. For
            // example, "101" gives Reha true, Wiedereingliederung false and Sonstige true.
            if (!string.IsNullOrEmpty(mString) && mString.Length == 3)
            {
                serviceRequest.Reha = mString[0] == '1' ? true : false;
                serviceRequest.Wiedereingliederung = mString[1] == '1' ? true : false;
                serviceRequest.Sonstige = mString[2] == '1' ? true : false;
            }
            // The free text is read only when the Sonstige flag is set.
            if (serviceRequest.Sonstige)
            {
                serviceRequest.SonstigeText = inhalt["Sonstige"];
            }

            serviceRequest.DArzt = inhalt["DArzt"] == "J";

            return serviceRequest;
        }

        EauIcdText GetEauIcdText(EauSendDto dto)
        {
            var icdText = new EauIcdText();

            var inhalt = new Properties(dto.Inhalt);

            var diagText = inhalt["DiagText"];
            // An empty diagnosis text yields null, so the composition gets no Diagnosetext.
            if (string.IsNullOrEmpty(diagText))
            {
                return null;
            }
            icdText.DiagnoseText = diagText;

            return icdText;
        }
    }
}
