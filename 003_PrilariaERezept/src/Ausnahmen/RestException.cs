/*
 * Exception for failed REST calls that carries an HTTP status code next to the message. The
 * constructors with a statusCode argument set it, and the others leave it at 0.
 */
using System;
using System.Runtime.Serialization;

namespace Prilaria.ERezept.Ausnahmen
{
    [Serializable]
    class RestException : ErezeptException
    {
        public new int HttpResponseCode { get; set; }

        public RestException()
        {
            this.HttpResponseCode = 0;
        }

        /// <summary>
        /// No status code is given here, so HttpResponseCode keeps its default of 0, the same as
        /// after the parameterless constructor.
        /// </summary>
        public RestException(string message) : base(message)
        {

        }

        public RestException(string message, int statusCode) : base(message)
        {
            this.HttpResponseCode = statusCode;
        }

        public RestException(string message, Exception innerException) : base(message, innerException)
        {

        }

        /// <summary>
        /// The status code is assigned after the base call, so the message and inner exception are
        /// already set when it is stored.
        /// </summary>
        public RestException(string message, Exception innerException, int statusCode) : base(message, innerException)
        {
            this.HttpResponseCode = statusCode;  
        }

        protected RestException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
