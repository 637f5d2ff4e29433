using System;
using System.Text;

using System.Runtime.InteropServices;

namespace Prilaria.TI.Konnektor
{
    /// <summary>
    /// One trace entry of a SOAP fault.
    /// </summary>
    [ComVisible(true)]
    [Guid("2A5BBC38-BBE3-4332-BACE-4BBB05A13F6F")]
    [ClassInterface(ClassInterfaceType.None)]
    public class FehlerTrace : IFehlerTrace
    {
        /// <summary>
        ///  z.B. 4001 Error parsing input documentData
        ///  z.B. 4004 Unfollowed link to a super-catalog
        /// </summary>
        public string Code { get; set; }


        public string CompType { get; set; }

        public string DetailEncoding { get; set; }
    
        public string DetailValue { get; set; }
    
        public string ErrorText { get; set; }
        
        /// <summary>
        /// z.B.  urn:ihe:iti:xca:2010:LinkError
        ///        urn:ihe:iti:xds-b:2010:SubmissionDocumentorSemanticError
        ///        urn:ihe:iti:xds-b:2010:RequiredValueMissing  => e.g. no ID or uniqueID for identified object
        ///		   oder Fehlgeschlagene Prüfung nach Level 3_2 (Inhaltliche Prüfung)
        /// </summary>
        public string ErrorType { get; set; }

        public string EventID { get; set; }

        public string Instance { get; set; }

        public string LogReference { get; set; }
        
        /// <summary>
        ///  Error, Warning, Information, Critical | Error 4004
        ///  2.1.1.1 Fehlermeldung mit Rückgabewert soap:Fault 
        ///  <Severity type="string">Error</Severity>
        ///  Critical: wird nur für Sicherheitsrelevante Fehler verwendet, die in der Regel zum Verbindungsabbruch führen.
        /// </summary>
        public string Severity { get; set; }

        /// <summary>
        /// Gives only Code, ErrorType, DetailValue and ErrorText; the other fields are left out of
        /// the text.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();

            sb.AppendLine("SoapFault/Error: ");
            sb.AppendLine("Code: " + this.Code);
            sb.AppendLine("ErrorType: " + this.ErrorType);
            sb.AppendLine("DetailValue: " + this.DetailValue);
            sb.AppendLine("ErrorText: " + this.ErrorText);

            return sb.ToString();
        }

    }
}
