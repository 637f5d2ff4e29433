/*
 * Holds header values as plain strings for IMessageHeader. Datum stays a string, so no date
 * parsing or formatting happens here.
 */
using Prilaria.Connect.Interfaces;

namespace Prilaria.Connect.Common.Models
{
    public class MessageHeader : IMessageHeader
    {
        public string Absender { get; set; }

        public string Empfaenger { get; set; }

        public string Betreff { get; set; }

        public string Dienstkennung { get; set; }

        public string Datum { get; set; }

        public string MessageId { get; set; }

        public string DispositionNotificationTo { get; set; }

        public string ReturnPath { get; set; }

        public string InReplyTo { get; set; }
    }
}
