/*
 * Holds one medication's id, error text and action status; all start empty, with status Unbekannt.
 */
namespace Prilaria.ERezept
{
	internal class MedikationStatus
	{
		public MedikationStatus()
		{
			MedikationId = "";
			FehlerMeldung = "";
			Status = AktionTyp.Unbekannt;
		}

		public string MedikationId { get; set; }
		public string FehlerMeldung { get; set; }
		public AktionTyp Status { get; set; }
    }
}
