using System;

namespace Prilaria.AccountManager.Ausnahmen
{
    /// <summary>
    /// Fehler bei einem REST-Aufruf des Clientmoduls
    /// </summary>
    [Serializable]
    class RestException : AccountManagerException
    {
        public RestException(string message) : base(message) { }
    }
}
