/*
 * Pairs a workplace name with one TerminalModel, which the constructor creates empty so
 * VerbundenesTerminal starts out non-null.
 */
namespace Prilaria.Konfigurationsdialog.Model
{
    internal class ArbeitsplatzModel
    {
        public ArbeitsplatzModel()
        {
            ArbeitsplatzName = string.Empty;
            VerbundenesTerminal = new TerminalModel();
        }

        public string ArbeitsplatzName { get; set; }
        public TerminalModel VerbundenesTerminal { get; set; }
    }
}
