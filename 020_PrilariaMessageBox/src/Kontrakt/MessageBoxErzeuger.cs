namespace Prilaria.MessageBox.Kontrakt
{
    /// <summary>
    /// Factory for IMessageBox. The adapter type itself is internal, so callers outside this
    /// assembly get instances only through here.
    /// </summary>
    public class MessageBoxErzeuger
    {
        /// <summary>
        /// Standard Konstruktor
        /// </summary>
        public MessageBoxErzeuger()
        {

        }


        /// <summary>
        /// Erstellt eine neue MessageBox- Instanz.
        /// </summary>
        /// <returns>MessageBox- Instanz</returns>
        public IMessageBox Erstellen()
        {
            // The instance has no path and no workstation, and its logger is set up with NLogger's
            // defaults.
            return new MessageBoxAdapter();
        }


        /// <summary>
        /// Erstellt eine neue MessageBox- Instanz.
        /// </summary>
        /// <param name="elPfad">ElPfad des Prilaria- Kerns.</param>
        /// <param name="arbeitsPlatz">Arbeitsplatz des Users.</param>
        /// <returns>MessageBox- Instanz</returns>
        public IMessageBox Erstellen(string elPfad, string arbeitsPlatz)
        {
            // The values are forwarded unchecked. The adapter accepts them only as a complete pair
            // and otherwise falls back to empty strings.
            return new MessageBoxAdapter(elPfad, arbeitsPlatz);
        }
    }
}
