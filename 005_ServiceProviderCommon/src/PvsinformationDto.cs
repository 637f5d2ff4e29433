using ServiceProvider.Common.Enums;

namespace ServiceProvider.Common
{
		/// <summary>
		/// Pvs-Informationen, die im ServiceContext übergeben werden.
		/// </summary>
		[Serializable]
		public class PVSInformationDto
		{
				/// <summary>
				/// Der PVS-Name
				/// </summary>
				public PVS PVSTyp { get; set; }

				/// <summary>
				/// Das PVS-Dateiverzeichnis
				/// </summary>
				public string? PVSDataPath { get; set; }

				/// <summary>
				/// Die PVS-Kundennummer.
				/// </summary>
				public string? Kundennummer { get; set; }

				/// <summary>
				/// Der PVS-Name in korrekter Schreibweise
				/// </summary>
				public string PVSName
				{
						get
						{
								// PVS values without a case, including None, yield an empty
								// string.
								switch (PVSTyp)
								{
										case PVS.Concept:
												return "X.CONCEPT";
										case PVS.Comfort:
												return "X.COMFORT";
										case PVS.Isynet:
												return "X.ISYNET";
										case PVS.Easymed:
												return "EASYMED";
										case PVS.EL:
												return "EL";
										default:
												return string.Empty;
								}
						}
				}
		}
}
