using System;
using static Prilaria.MessageBox.Kontrakt.Aufzaehlungen;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace Prilaria.MessageBox.Kontrakt.Ausnahmen
{
    /// <summary>
    /// Exception die von MessageBox ausgelöst wird.    
    /// </summary>
    [Serializable]
    public class MessageBoxException : Exception
    {
        #region Default Konstruktoren

        /// <summary>
        /// Constructors without a code leave DialogFehlerCode at its default and write no file.
        /// </summary>
        public MessageBoxException()
        {

        }

        public MessageBoxException(string nachricht)
            : base(nachricht)
        {

        }

        public MessageBoxException(string nachricht, Exception innerException)
            : base(nachricht, innerException)
        {

        }

        #endregion

        #region Interne Konstruktoren

        public MessageBoxException(string nachricht, MessageBoxFehlerCode fehlerCode)
            : base(nachricht)
        {
            DialogFehlerCode = fehlerCode;
            // Must run after the assignment, since the file receives the current property value.
            SerialisiereDialogFehlerCode();
        }

        public MessageBoxException(string nachricht, MessageBoxFehlerCode fehlerCode, Exception inner)
            : base(nachricht, inner)
        {
            DialogFehlerCode = fehlerCode;
            SerialisiereDialogFehlerCode();
        }

        #endregion

        /// <summary>
        /// Applikationsinterner Fehlercode Welcher auf eine Ausgabebedingung hinweist.
        /// </summary>
        public MessageBoxFehlerCode DialogFehlerCode
        {
            get;
            set;
        }

        #region Deserialisierung/Serialisierung

        /// <summary>
        /// Deserialisiert vorhandenes Objekt info.
        /// </summary>
        /// <seealso cref="Exception(SerializationInfo, StreamingContext)"/>
        protected MessageBoxException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The key "Fehler" must match GetObjectData. GetType on the still-default property
            // yields the enum type, because an enum value is never null.
            DialogFehlerCode = (MessageBoxFehlerCode)info.GetValue("Fehler", DialogFehlerCode.GetType());
        }

        /// <summary>
        /// Serialisiert Exception in info.
        /// </summary>
        /// <param name="info">zu füllendes Serialisierungsobjekt.</param>
        /// <param name="context">Quelle und Ziel für serialisierung,kann null sein.</param>
        /// <exception cref="ArgumentNullException">info ist null</exception>
        /// <seealso cref="ISerializable"/>
        /// <seealso cref="Exception.GetObjectData(SerializationInfo, StreamingContext)"/>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Fehler", DialogFehlerCode, DialogFehlerCode.GetType());

        }

        #endregion

        /// <summary>
        /// Serialisiert MessageBoxFehlerCode
        /// </summary>
        private void SerialisiereDialogFehlerCode()
        {
            // Relative path resolves against the current working directory. FileMode.Create
            // truncates, so the file holds only the code of the most recently constructed
            // exception. Errors while writing are ignored so that the constructor does not throw.
            try
            {
                using (var stream = new FileStream("messageboxexception.dat",FileMode.Create))
                {
                    var formatter = new BinaryFormatter();
                    formatter.Serialize(stream, DialogFehlerCode);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
