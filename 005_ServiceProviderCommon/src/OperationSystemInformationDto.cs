using System.Xml.Serialization;

namespace ServiceProvider.Common;

/// <summary>
/// Operationssystem-Informationen, die im ServiceContext übergeben werden.
/// </summary>
[Serializable]
public class OperationSystemInformationDto
{
		/// <summary>
		/// Die Version des Betriebssystems.
		/// </summary>
		public string? OSVersionAsString
		{
				// Round-trips through Version.Parse, so the serialized string must have the
				// "major.minor[.build[.revision]]" form, or setting it throws.
				get { return OSVersion?.ToString(); }
				set { OSVersion = (value is null) ? null : Version.Parse(value); }
		}

		/// <summary>
		/// Die gekapselte Version des Betriebssystems. Wird für Serialisierung nicht verwendet.
		/// </summary>
		[XmlIgnore]
		public Version? OSVersion { get; set; }

		/// <summary>
		/// Der Name des Betriebssystem-Produkts. Z.B. "Windows 10 Pro".
		/// </summary>
		public string? ProductName { get; set; }
}
