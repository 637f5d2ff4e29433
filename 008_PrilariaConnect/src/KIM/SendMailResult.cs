/*
 * Reports one send attempt's outcome and error, keyed by Message-Id.
 */
namespace Prilaria.Connect.KIM
{
    public class SendMailResult
    {
        public string MessageId { get; set; }
        public bool Success { get; set; }
        public string Error { get; set; }
    }
}
