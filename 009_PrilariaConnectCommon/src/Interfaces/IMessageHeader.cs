/*
 * Header fields of a message as raw strings, Datum included, so any parsing or format check is
 * left to the code that reads them.
 */
namespace Prilaria.Connect.Interfaces
{
    /// <summary>
    /// Kopfzeilen einer Nachricht als Rohtext.
    /// </summary>
    public interface IMessageHeader
    {
        string Absender { get; set; }
        string Empfaenger { get; set; }
        string Betreff { get; set; }
        string Dienstkennung { get; set; }
        string Datum { get; set; }
        string MessageId { get; set; }
        string DispositionNotificationTo { get; set; }
        string ReturnPath { get; set; }
        string InReplyTo { get; set; }
    }
}
