using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Prilaria.TI.Konnektor
{
    [ComVisible(true)]
    [Guid("5509059F-25DA-40E9-8DF4-AD5A98B38CA7")]
    [ClassInterface(ClassInterfaceType.None)]
    public class KonEreignis : IKonEreignis
    {
        /// <summary>
        /// The members have no explicit values, so their order sets the numbers COM clients see;
        /// adding or moving one shifts them.
        /// </summary>
        [ComVisible(true)]
        [Guid("70554724-C601-4ADC-8AEB-C8E6C7372741")]
        public enum SeverityType
        {
            /// <summary>
            /// Informational message
            /// </summary>
            Info,
            // <summary>
            // Not supported in K.21, should be used in K.22 to indicate that an event has arrived after some certain delay.
            // </summary>
            Warning,
            /// <summary>
            /// Uncritical operations error
            /// </summary>
            Error,
            /// <summary>
            /// Critical error of components coming to indicate that an unexpected internal error has occurred
            /// </summary>
            Fatal
        }

        /// <summary>
        /// Numbered by member order as well; new members go at the end.
        /// </summary>
        [ComVisible(true)]
        [Guid("A4BE31CA-24A8-4B8D-8A13-3E8D1A02F6EF")]
        public enum EventType
        {
            /// <summary>
            /// Operations event
            /// </summary>
            Operation,
            /// <summary>
            /// Security event
            /// </summary>
            Security,
            /// <summary>
            /// Consumes/produces TiEvents about the lifecycle of the subsystem and is used to provide accounting and usage statistics
            /// </summary>
            Infrastructure,
            /// <summary>
            /// Business event
            /// </summary>
            Business,
            /// <summary>
            /// Any other event
            /// </summary>
            Other
        }

        public string Parameter { get; set; }
        public string SubscriptionID { get; set; }
     
        public string Topic { get; set; }

        public SeverityType Severity { get; set; }

        public EventType Type { get; set; }

        /// <summary>
        /// Writes one field per line, for logs.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();

            sb.AppendLine("Topic: " + this.Topic);
            sb.AppendLine("Type: " + this.Type.ToString());
            sb.AppendLine("Severity: " + this.Severity.ToString());
            sb.AppendLine("SubscriptionID: " + this.SubscriptionID);
            sb.AppendLine("Parameter: " + this.Parameter);
                        
            return sb.ToString();
        }
  
    }
}
