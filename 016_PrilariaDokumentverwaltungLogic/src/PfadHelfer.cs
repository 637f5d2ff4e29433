/*
 * Builds absolute file-system paths for stored documents under the context's ElPfad root, choosing
 * a per-Mandant folder and a year-and-Quartal subfolder from the document date. GibDateiPfad
 * returns the full path of a document's file, and GibFilesQuartalsOrdner returns the matching
 * "Files" folder without a file name.
 */
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.Logic.Contract;
using Prilaria.Common;
using System.IO;
using System;

namespace Prilaria.Dokumentverwaltung.Logic
{
    public class PfadHelfer : IPfadHelfer
    {
        private readonly Kontext _kontext;

        
        public PfadHelfer(Kontext kontext)
        {
            _kontext = kontext;
        }

        public string GibDateiPfad(Dokument dokument)
        {

            string dateiPfad = string.Empty;

            // A blank stored Dateipfad yields an empty string rather than a bare folder path.
            if (string.IsNullOrWhiteSpace(dokument.ContainerEpaDokument.Dateipfad))
            {
                return string.Empty;
            }

            // EArztA and EArztE documents live under "KVCFiles"+suffix/"eArztBrief"; every other
            // DokBed lives under "Files"+suffix.
            if ((dokument.DokBed == EintragTyp.EArztA) || (dokument.DokBed == EintragTyp.EArztE))
            {
                // Mandant "A" gets no suffix; e.g. Mandant "B" gives "KVCFilesB".
                string subOrdner = _kontext.Mandant != "A" ? _kontext.Mandant : "";
                dateiPfad = Path.Combine(_kontext.ElPfad, "KVCFiles" + subOrdner, "eArztBrief", dokument.DokDat.Year + "_" + (new SlQuartal(dokument.DokDat)).Quartal, dokument.ContainerEpaDokument.Dateipfad);
            }
            else {
                string subOrdner = _kontext.Mandant != "A" ? _kontext.Mandant : "";
                dateiPfad = Path.Combine(_kontext.ElPfad, "Files" + subOrdner, dokument.DokDat.Year + "_" + (new SlQuartal(dokument.DokDat)).Quartal, dokument.ContainerEpaDokument.Dateipfad);
            }

            return dateiPfad;
        }

        public string GibFilesQuartalsOrdner(DateTime dokDat)
        {
            string subOrdner = _kontext.Mandant != "A" ? _kontext.Mandant : "";
            // This is the same folder the non-eArzt branch of GibDateiPfad builds, so both must
            // change together.
            return Path.Combine(_kontext.ElPfad, "Files" + subOrdner,dokDat.Year + "_" + (new SlQuartal(dokDat)).Quartal);
        }
    }
}
