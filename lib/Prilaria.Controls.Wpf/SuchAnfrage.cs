namespace Prilaria.Controls.Wpf
{
    /// <summary>
    /// Woher eine Suchanfrage der AutoCompleteBox kam: aus der Texteingabe oder vom DropDown-Knopf.
    /// </summary>
    public enum SuchAnfrageTyp
    {
        Text,
        DropDown
    }

    /// <summary>
    /// Eine Suchanfrage der AutoCompleteBox: der eingegebene Text und ihr Typ.
    /// </summary>
    public class SuchAnfrage
    {
        public string Text { get; set; }
        public SuchAnfrageTyp Typ { get; set; }
    }
}
