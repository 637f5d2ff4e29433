using System.Windows.Controls;
namespace x.common.WPF.Controls
{
    /// <summary>
    /// Gemeinsame Basis der Datumsauswahl-Controls (DatePickerWithSelection, DateOrAlternativePicker).
    /// </summary>
    public class AdvancedDatePicker : DatePicker
    {
    }
}
