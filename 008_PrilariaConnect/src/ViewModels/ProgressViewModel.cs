/*
 * Sends one doctor's letter from the host: Send reads Id and Datum from Params, finds the letter
 * among those SelectArztbrief returns for that date and passes it to ConnectClient. Every path
 * sets Result, and each failure becomes an Erfolgreich=N text with a Fehler line.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Prilaria.Common;
using Prilaria.Connect.Data;
using Prilaria.Connect.Interfaces;
using Prilaria.Logger;

namespace Prilaria.Connect.ViewModels
{
    /// <summary>
    /// Versand eines Arztbriefs aus dem Host: Params nennt den Brief in der Tabelle arztbrief
    /// (Schlüssel=Wert je Zeile: Id, Datum im Format yyyy-MM-dd); Result ist die Antwort von ConnectClient.SendArztbrief.
    /// </summary>
    public class ProgressViewModel : BindableBase
    {
        private readonly IKontext _kontext;
        private readonly ILogger _logger;

        public ProgressViewModel(IKontext kontext, ILogger logger)
        {
            _kontext = kontext;
            _logger = logger;
        }

        public string Params { get; set; }

        public string Result { get; set; }

        public async Task Send()
        {
            try
            {
                var prop = new SlProperties();
                prop.Load(Params);
                // Both keys must parse; DateTime.TryParse follows the current culture, and a
                // missing or invalid value returns before any database access.
                if (!Guid.TryParse(prop.GetProperty("Id"), out var id) || !DateTime.TryParse(prop.GetProperty("Datum"), out var datum))
                {
                    Result = $"Erfolgreich=N{Environment.NewLine}Fehler=Parameter Id und Datum fehlen oder sind ungültig.";
                    return;
                }

                // The letter is looked up by date first and then by Id, so a correct Id with a
                // wrong date is reported as not found.
                var arztbrief = new DataService(_kontext, _logger).SelectArztbrief(datum).FirstOrDefault(a => a.Id == id);
                if (arztbrief == null)
                {
                    Result = $"Erfolgreich=N{Environment.NewLine}Fehler=Arztbrief {id} nicht gefunden.";
                    return;
                }

                Result = await new ConnectClient(_kontext, _logger).SendArztbrief(arztbrief);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                Result = $"Erfolgreich=N{Environment.NewLine}Fehler={SlUtils.InsertElLinebreak(ex.Message)}";
            }
        }
    }
}
