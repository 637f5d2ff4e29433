using System;
using System.Runtime.Serialization;
using Prilaria.ERezept;

namespace Prilaria.ERezept
{
	/// <summary>ElDaten Exception</summary>
	[Serializable()]
	public class ElDatenException : ErezeptException
	{
		/// <summary> 
		/// Standard Constructor
		/// </summary>
		public ElDatenException() : base() { }
		/// <summary> 
		/// Constructor
		/// </summary>
		/// <param name="message">Message fuer den benutzer</param>
		public ElDatenException(string message) : base(message) { }
		/// <summary> 
		/// Constructor
		/// </summary>
		/// <param name="message">Message fuer den Benutzer</param>
		/// <param name="innerException">Innere Message</param>
		public ElDatenException(string message, Exception innerException) : base(message, innerException) { }
		/// <summary>
		///  Konstruktor fuer Loggin
		/// </summary>
		/// <param name="info">Zusaetzliche Informationen fuer den Benutzer</param>
		/// <param name="context">Context</param>
		protected ElDatenException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
