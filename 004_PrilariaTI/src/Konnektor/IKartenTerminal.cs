/*
 * Describes a card terminal to COM clients: its ID, network and MAC address, connection and
 * physical flags, product information, slots and assigned workplace IDs.
 */
namespace Prilaria.TI.Konnektor
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Provides the interface for a card terminal.
    /// </summary>
    [GuidAttribute("77E356BA-F365-46DB-9FBB-9D9C520509FB")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IKartenTerminal
    {
        // DFDL: Interfaces
        string ctId { get; set; }
        string IpAdresse { get; set; }
        bool IsConnected { get; set; }
        bool IsPhysical { get; set; }
        string macAddress { get; set; }
        string Name { get; set; }
        ProduktInformation ProduktInformation { get; set; }
        /// <summary>
        /// slots is a single string rather than a collection, whereas workplaceIds is an array.
        /// </summary>
        string slots { get; set; }
        string[] workplaceIds { get; set; }
    }
}
