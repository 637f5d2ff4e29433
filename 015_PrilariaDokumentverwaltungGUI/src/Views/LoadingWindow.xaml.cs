/*
 * Shows a loading window over a given element on its own STA thread with its own dispatcher, so
 * the window keeps running while the calling thread is busy. CreatAsync starts that thread and
 * blocks until CreateWindow has built the window. Closing the window shuts down its dispatcher,
 * which lets Dispatcher.Run return and the thread end.
 */
using System.Windows;
using System.Threading;
using System.Windows.Threading;

namespace Prilaria.Dokumentverwaltung.GUI.Views
{
    /// <summary>
    /// Interaktionslogik für LoadingWindow.xaml
    /// </summary>
    public partial class LoadingWindow : Window
    {
        private LoadingWindow _loadingWindow;
        private AutoResetEvent _windowCreatedEvent;

        public LoadingWindow()
        {

        }

        /// <summary>
        /// Call this on the thread that owns overlayElement, and only once the element is on
        /// screen, because PointToScreen needs a presentation source. The returned window belongs
        /// to the new thread, so it must be closed through its Dispatcher.
        /// </summary>
        public LoadingWindow CreatAsync(FrameworkElement overlayElement)
        {
            _windowCreatedEvent = new AutoResetEvent(false); //erstelle ein Event wo das Fenster sagt - Ich bin fertig geladen
             
            Point position = overlayElement.PointToScreen(new Point(0, 0));

            Thread thread = new Thread(() => 
            {
                CreateWindow(position, overlayElement.ActualWidth, overlayElement.ActualHeight);
            });

            thread.SetApartmentState(ApartmentState.STA); // Das Fenster muss im STA-Thread erstellt werden
            thread.IsBackground = true;
            thread.Start();

            _windowCreatedEvent.WaitOne(); // warte auf das Event

            return _loadingWindow;
        }
        private void CreateWindow(Point position, double width, double height)
        {
            _loadingWindow = new LoadingWindow();
            _loadingWindow.InitializeComponent();

            _loadingWindow.Left = position.X;
            _loadingWindow.Top = position.Y;
            _loadingWindow.Width = width;
            _loadingWindow.Height = height;
            _loadingWindow.Closed += _loadingWindow_Closed;
            // The event is signalled before Show, so the caller may get the window back before it
            // is visible.
            _windowCreatedEvent.Set();

            _loadingWindow.Show();


            Dispatcher.Run(); // Windows-Message-Pumpe für dieses Fenster starten
        }

        private void _loadingWindow_Closed(object sender, System.EventArgs e)        
        {            
            _loadingWindow.Dispatcher.InvokeShutdown(); // Dispatcher-Event-Loop beenden
        }
    }
}
