using System;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Prilaria.Logger;
using x.archiv.Body;
using x.archiv.Contract.Dtos;
using x.archiv.Contract.Interfaces.Extern;

namespace Prilaria.xArchiv
{
    /// <summary>
    /// Opens xArchiv documents of the current patient from Elwin. The connection to the xArchiv
    /// server (Schnittstelle) is made on first use and kept; it reports the current patient and user
    /// to the server through SignalR, as the practice system's own side does.
    /// </summary>
    public class XArchivClient : IDisposable
    {
        private IXArchivePvsSchnittstelle _schnittstelle;
        private ILogger _logger;

        public string ElPfad { get; set; }

        /// <summary>
        /// Passed to xArchiv as the practitioner.
        /// </summary>
        public string Mandant { get; set; }

        public string PatNr { get; set; }

        public string Station { get; set; }

        /// <summary>
        /// Passed to xArchiv as the user.
        /// </summary>
        public string Login { get; set; }

        /// <summary>
        /// Has xArchiv show the document with the given reference of patient PatNr. A wrong server address or a
        /// failed request is logged (in the document management's log under ElPfad), not thrown.
        /// </summary>
        public async Task OpenDocumentAsync(int documentReference)
        {
            try
            {
                await GibSchnittstelle().OpenDocument(ContextCreator.GetContext(Login, Mandant), PatNr,
                    documentReference.ToString(CultureInfo.InvariantCulture));
            }
            catch (Exception e) when (e is UriFormatException || e is HttpRequestException)
            {
                _logger ??= new NLogger(ElPfad, Station, @"Logs\Dokumentenverwaltung\DokVer_${shortdate}.log");
                _logger.Error(e, "Fehler beim Öffnen des xArchiv-Dokuments " + documentReference);
            }
        }

        private IXArchivePvsSchnittstelle GibSchnittstelle()
        {
            // The ServiceProvider's data (serviceprovider.ini, the xarchiv table) lies in ElPfad\SeP.
            return _schnittstelle ??= new Schnittstelle(Path.Combine(ElPfad, "SeP"),
                () => new CurrentContextDto { UserId = Login, PractitionerId = Mandant, PatientId = PatNr });
        }

        public void Dispose()
        {
            _schnittstelle?.Dispose();
            _schnittstelle = null;
        }
    }
}
