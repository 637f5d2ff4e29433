namespace ServiceProvider.Common
{
		/// <summary>
		/// Serializable so the context can be passed to plugins; properties without "?" are not
		/// checked here and can still be null.
		/// </summary>
		[Serializable]
		public class ServiceContext
		{
				public string InstanceIdentifier { get; set; }

				/// <summary>
				/// Pvs-Informationen
				/// </summary>
				public PVSInformationDto? PVSInformation { get; set; }

				/// <summary>
				/// Die Rest-URL auf der Plugins die Rest-Requests entgegennehmen sollen.
				/// Die URL ist immer eine Replacement-URL.
				/// </summary>
				public Uri? RestUrl { get; set; }

				/// <summary>
				/// Die ServiceProvider-URL auf der Plugins beispielsweise Dateien abholen sollen.
				/// </summary>
				public Uri ServiceProviderUrl { get; set; }

				/// <summary>
				/// Das Datenverzeichnis des Plugins.
				/// </summary>
				public string PluginDataPath { get; set; }

				/// <summary>
				/// Datei für Logging des Plugins.
				/// </summary>
				public string LogPath { get; set; }

				/// <summary>
				/// Configdatei-Pfad
				/// </summary>
				public string ConfigPath { get; set; }

				/// <summary>
				/// Die Rest-URL auf der Plugins die HTTPS-Rest-Requests entgegennehmen sollen.
				/// Die URL ist immer eine Replacement-URL.
				/// </summary>
				public Uri? HttpsRestUrl { get; set; }

				/// <summary>
				/// The Path where the executable files reside.
				/// Deprecated. Ein Add-In prüft ob der Service-Provider lokal oder auf einem Server läuft und passt ggf. alle Pfade an!
				/// </summary>
				public string RuntimeBasePath { get; set; }
		}
}
