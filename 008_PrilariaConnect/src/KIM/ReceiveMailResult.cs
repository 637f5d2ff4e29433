/*
 * Pairs a fetched message with its header, and reports whether the fetch succeeded and why not.
 */
using MimeKit;

namespace Prilaria.Connect.KIM
{
    public class ReceiveMailResult
    {
        public MimeMessage Mail { get; set; }
        public MessageHeader Header { get; set; }
        public bool Success { get; set; }
        public string Error { get; set; }
    }
}
