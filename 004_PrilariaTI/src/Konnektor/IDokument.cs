/*
 * Exposes a document to COM clients as an identifier, content, reference type and URI, schema
 * references and a short text.
 */
namespace Prilaria.TI.Konnektor
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Provides the interface for the document.
    /// </summary>
    [GuidAttribute("583AD4EA-7666-4F3C-A46E-439BA73D84C6")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDokument
    {
        // DFDL: Interfaces
        string ID { get; set; }
        /// <summary>
        /// Typed as object, so the concrete type of the content is left to the implementation and
        /// the caller.
        /// </summary>
        object Item { get; set; }
        string RefType { get; set; }
        string RefURI { get; set; }
        string SchemaRefs { get; set; }
        string ShortText { get; set; }
    }
}
