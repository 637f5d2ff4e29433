using System.Linq;
using System.Windows.Input;

namespace Hilfen
{
    public static class Hilfsmethoden
    {
        /// <summary>
        /// PreviewTextInput handler for port boxes: typed text other than digits is rejected.
        /// </summary>
        public static void NurZahlenInTextbox(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !e.Text.All(char.IsDigit);
        }
    }
}
