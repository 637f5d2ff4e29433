/*
 * Represents the view state for a deregistered account. Building it marks the current account as
 * deregistered. ReregistrierenKonto asks the action manager to register the same account again and
 * fills the result object that Ausfuehren passes in.
 */
using Prilaria.AccountManager.Bo;
using Prilaria.AccountManager.Interface.Logging;

namespace Prilaria.AccountManager.Gui
{
    /// <summary>
    /// Gui Element für den Zustand Deregistriert
    /// </summary>
    internal class VmZustandDeregistriert : VmZustand
    {
        public VmZustandDeregistriert(ViewZustandParameter parameter, IAccountLogger logger) : base(parameter, logger)
        {
            AktuellesKonto.Status = ErstellungStatusTyp.Deregistriert;
        }

        /// <summary>
        /// erneutes Registrieren des deregistrierten Kontos
        /// </summary>
        public void ReregistrierenKonto()
        {
            Ausfuehren("Reregistrierung des Kontos", aErgebnis =>
            {
                // On failure only the message is filled, so IstOk and IstKontoaenderung keep the
                // values the result object started with; on success all three are set.
                if (AktionManager.RegistrierenKimKonto(AktuellesKonto))
                {
                    aErgebnis.Meldung = "Das Konto " + AktuellesKonto.Email + " wurde erneut registriert.";
                    aErgebnis.IstOk = true;
                    aErgebnis.IstKontoaenderung = true;
                }
                else
                    aErgebnis.Meldung = "Das Konto " + AktuellesKonto.Email + " konnte NICHT registriert werden.";
            });
        }
    }
}
