/*
 * Holds the data of one card terminal: product information, id, name, network addresses, workplace
 * ids, slot value and two state flags. All members are plain auto-properties; none is checked or
 * derived from another.
 */
using System.Runtime.InteropServices;

namespace Prilaria.TI.Konnektor
{
    [ComVisible(true)]
    [Guid("B934C826-70C1-4C57-A9E2-EA042C61812D")]
    [ClassInterface(ClassInterfaceType.None)]
    public class KartenTerminal : IKartenTerminal
    {

        public ProduktInformation ProduktInformation
        {
            get;
            set;
        }


        public string ctId
        {
            get;
            set;
        }

        /// <summary>
        /// A terminal can be assigned to several workplaces, hence the array; it stays null until
        /// set.
        /// </summary>
        public string[] workplaceIds
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public string macAddress
        {
            get;
            set;
        }


        public string IpAdresse
        {
            get;
            set;
        }

        /// <summary>
        /// Held as a string, not a number, so whatever text the source supplies is kept without
        /// checking.
        /// </summary>
        public string slots
        {
            get;
            set;
        }

        public bool IsPhysical
        {
            get;
            set;
        }

        public bool IsConnected
        {
            get;
            set;
        }


    }
}
