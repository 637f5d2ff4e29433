/*
 * Exception type for process-level failures in the e-prescription code; it derives from
 * ErezeptException and hands message, inner exception and serialization data straight to the base.
 */
using System;
using System.Runtime.Serialization;

namespace Prilaria.ERezept.Ausnahmen
{
    [Serializable]
    class ProzessException : ErezeptException
    {
        public ProzessException()
        {
        }
        public ProzessException(string message) : base(message)
        {
        }
        public ProzessException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Used when the exception is deserialized; the base restores all stored state.
        /// </summary>
        protected ProzessException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
