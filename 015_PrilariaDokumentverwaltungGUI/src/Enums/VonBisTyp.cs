namespace Prilaria.Dokumentverwaltung.GUI.Enums
{
    /// <summary>Which end of a date range a value belongs to.</summary>
    public enum VonBisTyp
    {
        Von,
        Bis
    }
}
