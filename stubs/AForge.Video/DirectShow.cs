// Stand-in for AForge.Video.DirectShow, which no registry serves: the members that 023's VideoCaptureControl calls.
// One video input device, "Bilddatei-Kamera", whose frames come from the image file "Kamera.jpg" beside the program
// (AppDomain base directory): while started it raises that picture as NewFrame ten times a second. Without that file
// no device is attached, so the list of devices is empty and a device cannot be started.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Threading;

namespace AForge.Video.DirectShow
{
    public static class FilterCategory
    {
        // DirectShow's category of video input devices.
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11d0-BD3B-00A0C911CE86");
    }

    public class FilterInfo
    {
        public FilterInfo(string name, string monikerString)
        {
            Name = name;
            MonikerString = monikerString;
        }

        public string Name { get; }

        public string MonikerString { get; }
    }

    /// <summary>
    /// The devices of one category that are attached: the image file camera among the video input devices while its
    /// file is there.
    /// </summary>
    public class FilterInfoCollection : ReadOnlyCollection<FilterInfo>
    {
        private const string KameraName = "Bilddatei-Kamera";

        private static string KameraDatei => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Kamera.jpg");

        public FilterInfoCollection(Guid category)
            : base(Geraete(category))
        {
        }

        private static List<FilterInfo> Geraete(Guid category)
        {
            var geraete = new List<FilterInfo>();
            if (category == FilterCategory.VideoInputDevice && File.Exists(KameraDatei))
                geraete.Add(new FilterInfo(KameraName, KameraDatei));
            return geraete;
        }
    }

    /// <summary>
    /// The device with the given moniker (the image file camera's moniker is its file). Frames are raised on a thread of
    /// their own, each a new bitmap that is disposed once the handlers have returned.
    /// </summary>
    public class VideoCaptureDevice
    {
        private const int BildAbstandMs = 100;

        private readonly string _moniker;
        private volatile bool _anhalten;
        private Thread _thread;

        public VideoCaptureDevice(string deviceMoniker)
        {
            _moniker = deviceMoniker;
        }

        public event NewFrameEventHandler NewFrame;

        /// <summary>
        /// Starts raising frames; a running device stays as it is.
        /// </summary>
        public void Start()
        {
            if (_thread != null && _thread.IsAlive)
                return;
            if (!File.Exists(_moniker))
                throw new InvalidOperationException("Die Kamera " + _moniker + " ist nicht angeschlossen.");
            Bitmap bild;
            using (var datei = Image.FromStream(new MemoryStream(File.ReadAllBytes(_moniker))))
                bild = new Bitmap(datei);
            _anhalten = false;
            _thread = new Thread(() => Aufnehmen(bild)) { IsBackground = true, Name = "Kamera " + _moniker };
            _thread.Start();
        }

        /// <summary>
        /// Asks the device to stop and returns without waiting.
        /// </summary>
        public void SignalToStop()
        {
            _anhalten = true;
        }

        /// <summary>
        /// The image file camera has no settings, so there is no page to show.
        /// </summary>
        public void DisplayPropertyPage(IntPtr parentWindow)
        {
        }

        private void Aufnehmen(Bitmap bild)
        {
            using (bild)
            {
                while (!_anhalten)
                {
                    using (var frame = new Bitmap(bild))
                        NewFrame?.Invoke(this, new NewFrameEventArgs(frame));
                    Thread.Sleep(BildAbstandMs);
                }
            }
        }
    }
}
