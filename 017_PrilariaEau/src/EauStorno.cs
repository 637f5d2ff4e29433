/*
 * Builds the FHIR bundle that cancels an earlier eAU. GetEauStorno is the entry point: it reads
 * the doctor and the practice fields from the key/value text in dto.Arzt and the eAU id to cancel
 * from dto.Back. It wraps these in a composition dated today and adds the composition,
 * practitioner, organization and Storno resources to a new bundle. The bundle's id is kept in Id,
 * and the bundle is returned converted to FHIR.
 */
using Hl7.Fhir.Model;
using Prilaria.Common;
using Prilaria.Eau.Dto;
using Prilaria.Eau.Models;
using System;

namespace Prilaria.Eau
{
    public class EauStorno
    {
        public string Id { get; set; }

        public Resource GetEauStorno(Kontext kontext, EauSendDto dto)
        {
            var result = GetEauStornoBundle(dto);
            // Id is only filled here, so read it after GetEauStorno has returned.
            Id = result.Id.ToString();
            return result.ToFhir();
        }

        private EauStornoBundle GetEauStornoBundle(EauSendDto dto)
        {
            var bundle = new EauStornoBundle();

            // The composition is added first, followed by the resources it holds, in the order
            // doctor, practice, Storno.
            var comp = GetEauStornoComposition(dto);
            bundle.AddResource(comp.ToFhir());
            bundle.AddResource((comp.Arzt)?.ToFhir());
            bundle.AddResource(comp.Praxis?.ToFhir());
            bundle.AddResource(comp.Storno?.ToFhir());

            return bundle;
        }

        private EauStornoComposition GetEauStornoComposition(EauSendDto dto)
        {
            var comp = new EauStornoComposition();
            var ps = GetEauPractionerAutor(dto);
            comp.Arzt = ps;

            var psp = GetEauOrganization(dto);
            comp.Praxis = psp;

            var au = new EauAuStorno();
            var properties = new Properties(dto.Back);
            // Guid.Parse throws if the EauID entry in Back is not a GUID string, and that stops
            // the whole bundle build.
            au.EauId = Guid.Parse(properties["EauID"]);
            comp.Storno = au;

            // Today is the local date with a zero time part, so the cancellation date has no time
            // of day.
            comp.Stornierungsdatum = DateTime.Today;

            return comp;
        }

        private EauPractitioner GetEauPractionerAutor(EauSendDto dto)
        {
            var ps = new EauPractitioner();

            var lanrp = new Properties();
            lanrp.Load(dto.Arzt);

            // Every practitioner field comes from an LANR_A-prefixed key in the same dto.Arzt text
            // that GetEauOrganization reads for its BSNR keys.
            ps.Berufsbezeichnung = lanrp["LANR_A_Fach"];
            ps.Lanr = lanrp["LANR_A"];
            ps.Nachname = lanrp["LANR_A_Name"];
            ps.Namenszusatz = lanrp["LANR_A_NZusatz"];
            ps.Qualifikation = lanrp["LANR_A_Typ"];
            ps.Titel = lanrp["LANR_A_Titel"];
            ps.Vorname = lanrp["LANR_A_Vorname"];
            ps.Vorsatzwort = lanrp["LANR_A_Vorsatz"];

            return ps;
        }

        private EauOrganization GetEauOrganization(EauSendDto dto)
        {
            var psp = new EauOrganization();
            var bsnrp = new Properties(dto.Arzt);

            psp.Bsnr = bsnrp["BSNR"];
            psp.Email = bsnrp["BSNR_Mail"];
            psp.Fax = bsnrp["BSNR_Fax"];
            psp.Hausnummer = bsnrp["BSNR_HNr"];
            psp.Name = bsnrp["BSNR_Praxis"];
            psp.Ort = bsnrp["BSNR_Ort"];
            psp.Plz = bsnrp["BSNR_PLZ"];
            psp.Strasse = bsnrp["BSNR_Str"];
            psp.Telefon = bsnrp["BSNR_Tel"];
            return psp;
        }
    }
}
