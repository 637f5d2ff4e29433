/*
 * Holds the data for one version of a service: a description, the version string, plain and TLS
 * endpoint addresses, a target namespace and a WSDL value. All members are plain auto-properties
 * with no checks, so any value, including null, is kept as given.
 */
using System;

using System.Runtime.InteropServices;


namespace Prilaria.TI.Konnektor
{
    [ComVisible(true)]
    [Guid("386451D1-B8BD-43E6-ABA0-F838E88D9983")]
    [ClassInterface(ClassInterfaceType.None)]
    public class DienstVersion : IDienstVersion
    {

        public string Abstract
        {
            get;
            set;
        }

        public string Endpunkt
        {
            get;
            set;
        }


        /// <summary>
        /// Kept separately from Endpunkt, so the plain and the TLS address can both be set at once.
        /// </summary>
        public string EndpunktTls
        {
            get;
            set;
        }

        public string TargetNamespace
        {
            get;
            set;
        }

        public string Version 
        { 
            get;
            set; 
        }

        public string WSDL
        {
            get;
            set;
        }


    }
}
