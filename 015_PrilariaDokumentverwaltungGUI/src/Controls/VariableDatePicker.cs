using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Prilaria.TI.Konnektor;

namespace Prilaria.Dokumentverwaltung.GUI.Controls
{
    /// <summary>
    /// A date of variable precision as the ePA metadata allow it (VarDateTime): the year
    /// ("2023"), month and year ("06.2023") or the full day ("14.06.2023") is typed in. Datum is
    /// null while the text is empty or no such date.
    /// </summary>
    public class VariableDatePicker : UserControl
    {
        public static readonly DependencyProperty DatumProperty =
            DependencyProperty.Register(nameof(Datum), typeof(VarDateTime?), typeof(VariableDatePicker),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnDatumChanged));

        private readonly TextBox _eingabe;
        private bool _schreibt;

        public VariableDatePicker()
        {
            _eingabe = new TextBox();
            _eingabe.TextChanged += (s, e) =>
            {
                _schreibt = true;
                Datum = Lies(_eingabe.Text);
                _schreibt = false;
            };
            Content = _eingabe;
        }

        public VarDateTime? Datum
        {
            get => (VarDateTime?)GetValue(DatumProperty);
            set => SetValue(DatumProperty, value);
        }

        private static void OnDatumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (VariableDatePicker)d;
            if (picker._schreibt) return;
            var wert = (VarDateTime?)e.NewValue;
            picker._eingabe.Text = wert == null ? string.Empty
                : wert.Value.Tag != null ? $"{wert.Value.Tag:00}.{wert.Value.Monat:00}.{wert.Value.Jahr:0000}"
                : wert.Value.Monat != null ? $"{wert.Value.Monat:00}.{wert.Value.Jahr:0000}"
                : wert.Value.Jahr.ToString("0000");
        }

        /// <summary>"yyyy", "MM.yyyy" or "dd.MM.yyyy" to VarDateTime ("yyyy[MM[dd]]").</summary>
        public static VarDateTime? Lies(string text)
        {
            var teile = (text ?? string.Empty).Trim().Split('.');
            var zahlen = new int[teile.Length];
            for (int i = 0; i < teile.Length; i++)
                if (!int.TryParse(teile[i], NumberStyles.None, CultureInfo.InvariantCulture, out zahlen[i])) return null;
            switch (teile.Length)
            {
                case 1 when teile[0].Length == 4:
                    return new VarDateTime(teile[0]);
                case 2 when teile[1].Length == 4 && zahlen[0] >= 1 && zahlen[0] <= 12:
                    return new VarDateTime($"{teile[1]}{zahlen[0]:00}");
                case 3 when teile[2].Length == 4 && zahlen[1] >= 1 && zahlen[1] <= 12 && zahlen[0] >= 1 && zahlen[0] <= System.DateTime.DaysInMonth(zahlen[2], zahlen[1]):
                    return new VarDateTime($"{teile[2]}{zahlen[1]:00}{zahlen[0]:00}");
                default:
                    return null;
            }
        }
    }
}
