using System;

namespace Prilaria.TiAdapter
{
    /// <summary>
    ///     Den Name des TI-Dienstes kennen und die enthaltende Version
    /// </summary>
    public class TiDienst
    {
        private string _name;

        /// <summary>
        ///     Standard-Konstruktor
        /// </summary>
        public TiDienst()
        {
            // Assigning through the property also sets Id to "".
            Name = "";
            DienstVersion = new Version(0, 0, 0);
            Url = "";
            UrlTls = "";
        }

        /// <summary>
        ///     klein geschriebener eindeutiger Schlüssel
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        ///     Name des Dienstes (Gross-/Kleinschreibung wird berücksichtigt.
        /// </summary>
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                // Id is a trimmed, lower-cased copy (using the current culture), while Name keeps
                // the text as given. Example: " Kartendienst " gives Id "kartendienst". Assigning
                // null throws NullReferenceException. Id can only change through Name.
                Id = _name.ToLower().Trim();
            }
        }

        /// <summary>
        ///     Version des Dienstes
        /// </summary>
        public Version DienstVersion { get; set; }

        /// <summary>
        ///     URL des Dienstes ohne TLS (Standardfall)
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        ///     URL des Dienstes mit TLS (mit Authentisierung)
        /// </summary>
        public string UrlTls { get; set; }

        /// <summary>
        ///     Text der Objekteigenschaften
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // A null DienstVersion yields an empty version text instead of an exception.
            return "Dienstname = " + Name + Environment.NewLine + "Version = " +
                   DienstVersion?.ToString() + Environment.NewLine + "URL ohne TLS = " + Url + Environment.NewLine +
                   "URL mit TLS = " + UrlTls;
        }
    }
}
