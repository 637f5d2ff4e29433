using System.Collections.Generic;

namespace DateiTypChecker.Interface
{
    /// <summary>
    /// Checks a file's content against its extension or a declared MIME type by the bytes it
    /// starts with. Null means the type has no known header, so nothing can be said.
    /// </summary>
    public interface IDateiTypCheck
    {
        /// <summary>MIME type to the headers a file of that type may start with.</summary>
        Dictionary<string, List<byte[]>> MimeTypeHeaderDict { get; }

        bool? DateiEndungEntsprichtDateiTyp(string pfad);

        bool? DateiEntsprichtMimeType(byte[] inhalt, string mimeType);
    }
}
