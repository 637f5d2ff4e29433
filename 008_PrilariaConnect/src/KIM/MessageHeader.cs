/*
 * Holds one mailbox message's header values as raw strings, plus its POP3 UID and size, so
 * messages listed once can later be fetched or deleted by Uid.
 */
namespace Prilaria.Connect.KIM
{
    public class MessageHeader
    {
        public string Absender { get; set; }
        public string Empfaenger { get; set; }
        public string Betreff { get; set; }
        public string Dienstkennung{ get; set; }
        public string Datum { get; set; }
        public string MessageId { get; set; }
        public string DispositionNotificationTo { get; set; }
        public string ReturnPath { get; set; }
        public string InReplyTo { get; set; }
        public string Uid { get; set; }
        public int Size { get; set; }

    }
}
