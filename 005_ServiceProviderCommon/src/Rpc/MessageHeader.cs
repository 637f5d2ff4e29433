/*
 * Defines a fixed 12-byte message header and converts it to and from a byte array. Byte 0 holds
 * the message type, byte 1 the method name length, bytes 2 and 3 are zero padding, bytes 4 to 7
 * hold the message id and bytes 8 to 11 the parameter length.
 */
using System;

namespace ServiceProvider.Common.Rpc;

internal readonly struct MessageHeader
{
    public const int HeaderSize = 12;
    public const int HeaderLength = HeaderSize;

    public MessageHeader(MessageType messageType, int messageId, int parameterLength, byte methodNameLength)
    {
        MessageType = messageType;
        MessageId = messageId;
        ParameterLength = parameterLength;
        MethodNameLength = methodNameLength;
    }

    public MessageType MessageType { get; }

    public byte MethodNameLength { get; }

    public int MessageId { get; }

    public int ParameterLength { get; }

    public static MessageHeader Read(byte[] buffer)
    {
        if (buffer.Length < HeaderSize)
        {
            throw new ArgumentException("Buffer ist zu kurz", nameof(buffer));
        }

        var messageType = buffer[0];
        var methodNameLength = buffer[1];
        // The integers go through BitConverter, so they use the machine's byte order, and both
        // ends must share it. Only the first 12 bytes are read, and the padding bytes are ignored.
        var messageId = BitConverter.ToInt32(buffer, 4);
        var parameterLength = BitConverter.ToInt32(buffer, 8);

        return new MessageHeader((MessageType)messageType, messageId, parameterLength, methodNameLength);
    }

    public void WriteToBuffer(byte[] buffer)
    {
        if (buffer.Length < HeaderSize)
        {
            throw new ArgumentException("Buffer ist zu kurz", nameof(buffer));
        }

        buffer[0] = (byte)MessageType;
        buffer[1] = MethodNameLength;

        // 2 bytes for alignment...
        buffer[2] = 0;
        buffer[3] = 0;

        BitConverter.GetBytes(MessageId).CopyTo(buffer, 4);
        BitConverter.GetBytes(ParameterLength).CopyTo(buffer, 8);
    }
}
