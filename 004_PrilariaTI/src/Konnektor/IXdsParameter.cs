namespace Prilaria.TI.Konnektor
{
	/// <summary>
	/// A value set entry that goes into an XDS slot as its code value.
	/// </summary>
	public interface IXdsParameter
	{
		string GetValue();
	}
}
