using System;
using Prilaria.AccountManager.Bo;

namespace Prilaria.AccountManager.Ausnahmen
{
    /// <summary>
    /// Fehler bei der Konfiguration oder Ausführung des Clientmoduls
    /// </summary>
    [Serializable]
    class ClientModulException : AccountManagerException
    {
        public ClientModulException(string message, ClientModulDaten clientModul) : base(message)
        {
            ClientModul = clientModul;
        }

        [NonSerialized]
        private ClientModulDaten _clientModul;

        /// <summary>
        /// Das Clientmodul, bei dem der Fehler aufgetreten ist (kann null sein)
        /// </summary>
        public ClientModulDaten ClientModul { get => _clientModul; private set => _clientModul = value; }
    }
}
