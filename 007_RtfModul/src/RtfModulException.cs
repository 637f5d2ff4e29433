/*
 * Exception the RTF module throws for input it cannot use, such as unknown formats or images.
 */
using System;

namespace RtfModul
{
    public class RtfModulException : Exception
    {
        public RtfModulException(string message) : base(message) { }

        public RtfModulException(string message, Exception inner) : base(message, inner) { }
    }
}
