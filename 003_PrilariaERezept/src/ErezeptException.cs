using System;
using System.Runtime.Serialization;

namespace Prilaria.ERezept
{
	/// <summary> Exceptions for ERezept Base Exception</summary>
	[Serializable()]
	public class ErezeptException : Exception
	{
		/// <summary> 
		/// Standard Constructor
		/// </summary>
		public ErezeptException() : base() { }
		/// <summary> 
		/// Constructor
		/// </summary>
		/// <param name="message">Message fuer den Benutzer</param>
		public ErezeptException(string message) : base(message) { }
		/// <summary> 
		/// Constructor
		/// </summary>
		/// <param name="message">Message fuer den Benutzer</param>
		/// <param name="innerException">Innere Message</param>
		public ErezeptException(string message, Exception innerException) : base(message, innerException) { }
		/// <summary>
		///  Konstruktor fuer logginf
		/// </summary>
		/// <param name="info">Additional Information</param>
		/// <param name="context">Context</param>
		protected ErezeptException(SerializationInfo info, StreamingContext context) : base(info, context) { }
		/// <summary>
		///  Anzeige
		/// </summary>
		public string Anzeige()
		{
			string text = "";
			string empfehlung = "";
			string meldung = "";
			string letzteMeldung = "";
			// Walks from this exception to the innermost cause, outermost message first.
			for (var exc = (Exception)this; exc != null; exc = exc.InnerException)
			{
				if (!string.IsNullOrEmpty(exc.Message))
				{
					if (meldung == "")
						meldung = exc.Message;
					else if (exc.Message != letzteMeldung)
						meldung = meldung + Environment.NewLine + "weil" + Environment.NewLine + exc.Message;
					// Only a message equal to the last non-empty one is skipped, so the chain "A",
					// "A", "B" gives "A", "weil", "B", while "A", "B", "A" keeps all three.
					letzteMeldung = exc.Message;
				}
			}
			if (empfehlung != "")
				text = empfehlung + Environment.NewLine + Environment.NewLine;
			text += meldung;
			return text;
		}
		/// <summary>
		///  LoggerAnzeige
		/// </summary>
		public string LoggerAnzeige()
		{
			Exception exc = this;
			// The loop body is empty; it stops at the innermost cause, whose ToString includes
			// type and stack trace.
			for (; exc.InnerException != null; exc = exc.InnerException);
			return exc.ToString();
		}
	}
}
