/*
 * Holds a parsed MimeKit message and its MessageHeader, with a success flag and error text.
 */
using MimeKit;

namespace Prilaria.Connect.KIM
{
    public class MailResult
    {
        public MimeMessage Mail { get; set; }
        public MessageHeader Header { get; set; }
        public bool Success { get; set; }
        public string Error { get; set; }
    }
}
