using System;

namespace Prilaria.Dokumentverwaltung.DataClasses.Exceptions
{
    /// <summary>A document with this DocumentEntryUniqueId is already stored.</summary>
    public class IdExistsException : Exception
    {
        public IdExistsException() : base("Ein Dokument mit dieser ID existiert bereits.")
        {
        }
    }
}
