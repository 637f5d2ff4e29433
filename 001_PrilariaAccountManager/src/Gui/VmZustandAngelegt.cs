using Prilaria.AccountManager.Bo;
using Prilaria.AccountManager.Interface.Logging;

namespace Prilaria.AccountManager.Gui
{
    /// <summary>
    /// Gui Element für den Zustand Angelegt: das Konto ist in EL gespeichert, aber noch nicht registriert
    /// </summary>
    internal class VmZustandAngelegt : VmZustand
    {
        public VmZustandAngelegt(ViewZustandParameter parameter, IAccountLogger logger) : base(parameter, logger)
        {
            AktuellesKonto.Status = ErstellungStatusTyp.Angelegt;
        }

        /// <summary>
        /// Registrieren des Kontos über das Clientmodul
        /// </summary>
        public void RegistrierenKonto()
        {
            Ausfuehren("Registrierung des Kontos", aErgebnis =>
            {
                if (AktionManager.RegistrierenKimKonto(AktuellesKonto))
                {
                    aErgebnis.Meldung = "Das Konto " + AktuellesKonto.Email + " wurde erfolgreich registriert.";
                    aErgebnis.IstOk = true;
                    aErgebnis.IstKontoaenderung = true;
                }
                else
                    aErgebnis.Meldung = "Das Konto " + AktuellesKonto.Email + " konnte NICHT registriert werden.";
            });
        }
    }
}
