/*
 * Holds a whole service directory: two flags about the connection, the product information and the
 * list of services. Each service entry in turn holds its versions, so a caller walks directory,
 * then service, then version to reach an endpoint.
 */
using System.Runtime.InteropServices;


namespace Prilaria.TI.Konnektor
{
    [ComVisible(true)]
    [Guid("71B6A31F-4D39-4DB5-9BE9-0322E0BA1429")]
    [ClassInterface(ClassInterfaceType.None)]
    public class DienstVerzeichnis : IDienstVerzeichnis
    {
   
        public bool IsClientAutMandatory
        {
            get;
            set;
        }

        public bool IsTlsMandatory
        {
            get;
            set;
        }

        public ProduktInformation ProduktInformation
        {
            get;
            set;
        }

        /// <summary>
        /// Stays null until assigned; no empty array is created by default.
        /// </summary>
        public DienstInformation[] arrDienste
        {
            get;
            set;
        }

    }
}
