using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Prilaria.SplashScreen
{
    /// <summary>
    /// Shows splash and error windows for callers that have no window of their own (a COM call
    /// from EL): Splash runs the work on its own STA thread, where Fehler can open its window.
    /// </summary>
    public interface ISplashManager<T>
    {
        T Splash(Func<T> arbeit);
        void Fehler(string titel, string text);
    }

    public class SplashManager<T> : ISplashManager<T>
    {
        public T Splash(Func<T> arbeit)
        {
            T ergebnis = default;
            Exception fehler = null;
            var thread = new Thread(() =>
            {
                try { ergebnis = arbeit(); }
                catch (Exception e) { fehler = e; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (fehler != null) throw new InvalidOperationException("Fehler im Splash-Thread", fehler);
            return ergebnis;
        }

        /// <summary>Modal error window with the message and an OK button.</summary>
        public void Fehler(string titel, string text)
        {
            var ok = new Button { Content = "OK", Width = 80, Margin = new Thickness(0, 15, 0, 0), HorizontalAlignment = HorizontalAlignment.Right, IsDefault = true };
            var panel = new StackPanel { Margin = new Thickness(20) };
            panel.Children.Add(new TextBlock { Text = titel, FontWeight = FontWeights.Bold, TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(new TextBlock { Text = text, Margin = new Thickness(0, 10, 0, 0), TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(ok);
            var fenster = new Window
            {
                Title = titel,
                Content = panel,
                Width = 450,
                SizeToContent = SizeToContent.Height,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ResizeMode = ResizeMode.NoResize,
                Topmost = true
            };
            ok.Click += (s, e) => fenster.Close();
            fenster.ShowDialog();
        }
    }
}
