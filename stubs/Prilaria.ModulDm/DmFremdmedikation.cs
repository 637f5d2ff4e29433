// Stand-in for the host's permanent-medication module (Prilaria.ModulDm): the dialog in which the user
// picks which medications of other doctors go into the patient's permanent medication. The host keeps
// the permanent medication; this stand-in shows the list and returns the entries picked.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Prilaria.ModulDm
{
    public class DmFremdmedikation
    {
        public DmFremdmedikation(string elPfad, string mandant, string elNummer)
        {
            ElPfad = elPfad;
            Mandant = mandant;
            ElNummer = elNummer;
        }

        public string ElPfad { get; }
        public string Mandant { get; }
        public string ElNummer { get; }

        /// <summary>
        /// Shows the entries at (left, top); returns those the user ticked, none when cancelled.
        /// </summary>
        public IList<DauerMedikation> Eintragen(IList<DauerMedikation> medikationen, double left, double top)
        {
            var liste = new ListBox { Margin = new Thickness(10), SelectionMode = SelectionMode.Multiple, MaxHeight = 400 };
            foreach (var m in medikationen)
            {
                liste.Items.Add(new ListBoxItem { Content = m.Pzn + "  " + m.Handelsname + "  " + m.DosierungMorgens + "-" + m.DosierungMittags + "-" + m.DosierungAbends + "-" + m.DosierungNachts + " " + m.DosiereinheitText, Tag = m, IsSelected = true });
            }
            var fenster = new Window { Title = "Fremdmedikation in die Dauermedikation übernehmen", Left = left, Top = top, Width = 520, SizeToContent = SizeToContent.Height, WindowStartupLocation = WindowStartupLocation.Manual };
            bool uebernehmen = false;
            var knopf = new Button { Content = "Übernehmen", Margin = new Thickness(10), HorizontalAlignment = HorizontalAlignment.Right, MinWidth = 90 };
            knopf.Click += (s, e) => { uebernehmen = true; fenster.Close(); };
            var panel = new StackPanel();
            panel.Children.Add(liste);
            panel.Children.Add(knopf);
            fenster.Content = panel;
            fenster.ShowDialog();
            if (!uebernehmen)
            {
                return new List<DauerMedikation>();
            }
            return liste.SelectedItems.Cast<ListBoxItem>().Select(i => (DauerMedikation)i.Tag).ToList();
        }
    }
}
