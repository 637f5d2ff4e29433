// Stand-in for AForge.Video.DirectShow, which no registry serves: the members that 023's VideoCaptureControl calls.
// The camera is a device that cannot be had here: no video input device is attached, so the list of devices is
// empty and a device cannot be started.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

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
    /// The devices of one category that are attached: none on this machine.
    /// </summary>
    public class FilterInfoCollection : ReadOnlyCollection<FilterInfo>
    {
        public FilterInfoCollection(Guid category)
            : base(new List<FilterInfo>())
        {
        }
    }

    public class VideoCaptureDevice
    {
        private readonly string _moniker;

        public VideoCaptureDevice(string deviceMoniker)
        {
            _moniker = deviceMoniker;
        }

        public event NewFrameEventHandler NewFrame;

        public void Start()
        {
            throw new InvalidOperationException("Die Kamera " + _moniker + " ist nicht angeschlossen.");
        }

        public void SignalToStop()
        {
        }

        public void DisplayPropertyPage(IntPtr parentWindow)
        {
            throw new InvalidOperationException("Die Kamera " + _moniker + " ist nicht angeschlossen.");
        }
    }
}
