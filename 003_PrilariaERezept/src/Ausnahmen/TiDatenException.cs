/*
 * Exception for errors with TI data that can carry the details of a TI adapter failure: whether it
 * was a TI error, a log id and a trace text. Only the TiAdapterException constructor fills these
 * fields; the other constructors leave them at their defaults.
 */
using System;
using System.Runtime.Serialization;
using Prilaria.TiAdapter;

namespace Prilaria.ERezept.Ausnahmen
{
    [Serializable]
    class TiDatenException : ErezeptException
    {
        public bool IstTiFehler { get; set; }
        public int TiLogId { get; set; }
        public string TiTrace { get; set; }

        public TiDatenException()
        {
            IstTiFehler = false;
        }
        /// <summary>
        /// IstTiFehler stays false, TiLogId 0 and TiTrace null here, as in every constructor except
        /// the wrapping one.
        /// </summary>
        public TiDatenException(string message) : base(message)
        {
        }
        /// <summary>
        /// Wraps the adapter exception: its message becomes this message, it becomes the inner
        /// exception, and its three TI fields are copied over.
        /// </summary>
        public TiDatenException(TiAdapterException tiex) :base( tiex.Message, tiex)
        {
            IstTiFehler = tiex.IstTiFehler;
            TiLogId = tiex.TiLogId;
            TiTrace = tiex.TiTrace;
        }
        public TiDatenException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected TiDatenException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        
    }
}
