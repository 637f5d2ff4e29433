/*
 * Holds one service entry of a service directory: its name, a description and the available
 * versions. As a COM-visible class with ClassInterfaceType.None, COM clients reach these members
 * only through IDienstInformation.
 */
using System.Runtime.InteropServices;

namespace Prilaria.TI.Konnektor
{
    [ComVisible(true)]
    [Guid("4E6D4582-4F28-4004-86DD-42B79F6E5352")]
    [ClassInterface(ClassInterfaceType.None)]
    public class DienstInformation : IDienstInformation
    {

        public string Abstract
        {
            get;
            set;
        }

        public string Name 
        { 
            get;
            set; 
        }


        /// <summary>
        /// Holds one DienstVersion per available version of this service; it stays null until a
        /// caller assigns it.
        /// </summary>
        public DienstVersion[] arrVersionen
        {
            get;
            set;
        }


    }
}
