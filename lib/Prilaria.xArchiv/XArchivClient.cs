using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using x.archiv.Body;
using x.archiv.Contract.Dtos;

namespace Prilaria.xArchiv
{
    /// <summary>
    /// EL's client of the xArchiv for one patient: opens an archived document in the xArchiv
    /// through the interface of x.archiv.Body, whose settings lie in ElPfad\SeP.
    /// </summary>
    public class XArchivClient
    {
        private Schnittstelle _schnittstelle;

        public string ElPfad { get; set; }
        public string Mandant { get; set; }
        public string PatNr { get; set; }
        public string Station { get; set; }
        public string Login { get; set; }

        public Task OpenDocumentAsync(int dokumentId)
        {
            if (_schnittstelle == null)
            {
                _schnittstelle = new Schnittstelle(Path.Combine(ElPfad, "SeP"),
                    () => new CurrentContextDto { UserId = Login, PractitionerId = Login, PatientId = PatNr });
            }
            var prozess = Process.GetCurrentProcess();
            var kontext = new XarchivContext
            {
                MachineName = Environment.MachineName,
                WindowsSessionId = prozess.SessionId.ToString(),
                ProcessId = prozess.Id.ToString(),
                UserId = Login,
                PractitionerId = Login
            };
            return _schnittstelle.OpenDocument(kontext, PatNr, dokumentId.ToString());
        }
    }
}
