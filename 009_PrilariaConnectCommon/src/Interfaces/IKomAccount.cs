namespace Prilaria.Connect.Interfaces
{
    /// <summary>
    /// Postfach eines Kommunikationsdienstes: Id (Verzeichnisname unter Connect\Data) und Mail-Adresse.
    /// </summary>
    public interface IKomAccount
    {
        string Id { get; set; }
        string Mail { get; set; }
    }

    public enum KomAccountType
    {
        Kim
    }
}
