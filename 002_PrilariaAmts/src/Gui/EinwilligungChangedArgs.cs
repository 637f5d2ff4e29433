using Prilaria.Amts.Bo;

namespace Prilaria.Amts.Gui
{
    /// <summary>
    /// Argumente für Event bei Änderung der Einwilligung
    /// </summary>
    internal class EinwilligungChangedArgs
    {
        /// <summary>
        /// erzeugen der Event-Argumente
        /// </summary>
        /// <param name="einwilligung"></param>
        public EinwilligungChangedArgs(Einwilligung einwilligung)
        {
            // The instance is held as passed, so handlers see the same object the sender changed.
            this.Einwilligung = einwilligung;
        }

        /// <summary>
        /// die geänderte Einwilligung
        /// </summary>
        public Einwilligung Einwilligung { get; private set; }
    }
}
