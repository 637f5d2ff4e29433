/*
 * Holds product information: central, firmware and hardware versions, product code and name, type
 * and type version, vendor id and name, and the date of the information. DienstVerzeichnis and
 * KartenTerminal each hold one instance.
 */
using System;

using System.Runtime.InteropServices;

namespace Prilaria.TI.Konnektor
{
  

    [ComVisible(true)]
    [Guid("185C0014-9AC7-4DD6-A983-0B4503B24E2C")]
    [ClassInterface(ClassInterfaceType.None)]
    public class ProduktInformation : IProduktInformation
    {

        public string CentralVersion 
        { 
            get;
            set; 
        }


        /// <summary>
        /// The only non-string member; it is DateTime.MinValue until set.
        /// </summary>
        public DateTime InformationDate
        {
            get;
            set;
        }


        public string LocalFwVersion 
        { 
            get;
            set; 
        }


        public string LocalHwVersion
        {
            get;
            set;
        }


        public string ProductCode
        {
            get;
            set;
        }


        public string ProductName 
        { 
            get;
            set; 
        }


        /// <summary>
        /// Typ and TypVersion are separate strings, so a type and its version are set and read one
        /// by one.
        /// </summary>
        public string Typ
        {
            get;
            set;
        }

        public string TypVersion
        {
            get;
            set;
        }


        public string VendorId
        {
            get;
            set;
        }


        public string VendorName
        {
            get;
            set;
        }

    }
}
