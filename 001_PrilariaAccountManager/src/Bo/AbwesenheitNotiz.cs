using System;

namespace Prilaria.AccountManager.Bo
{
    /// <summary>
    /// Abwesenheitsnotiz eines KIM-Kontos
    /// </summary>
    class AbwesenheitNotiz
    {
        public AbwesenheitNotiz()
        {
            Nachricht = "";
            IstAktiviert = false;
            // Start and end both default to today at midnight, so a new notice spans no time.
            Start = DateTime.Today;
            Ende = DateTime.Today;
        }

        public string Nachricht { get; set; }
        public bool IstAktiviert { get; set; }
        public DateTime Start { get; set; }
        public DateTime Ende { get; set; }
    }
}
