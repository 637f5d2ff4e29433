namespace ServiceProvider.Common.Rpc;

/// <summary>
/// Art eines Frames (Byte 0 des MessageHeader).
/// </summary>
internal enum MessageType : byte
{
    Notification = 0,
    Request = 1,
    Response = 2,
    ErrorResponse = 3,
    Cancellation = 4
}
