// Stands in for the Gps class of the Windows Mobile GPS sample (Microsoft.WindowsMobile.Samples.Location,
// over the GPS Intermediate Driver gpsapi.dll). No receiver here: Open only marks the device opened and
// nothing is raised by itself; Gps.SimulatePosition / SimulateDeviceState hand a fix or a state to open receivers.
using System.Collections.Generic;

namespace Microsoft.WindowsMobile.Samples.Location
{
    public class Gps
    {
        private static readonly List<Gps> OpenedGps = new List<Gps>();

        public event DeviceStateChangedEventHandler DeviceStateChanged;
        public event LocationChangedEventHandler LocationChanged;

        public bool Opened { get; private set; }

        public void Open()
        {
            lock (OpenedGps)
            {
                if (!Opened) OpenedGps.Add(this);
                Opened = true;
            }
        }

        public void Close()
        {
            lock (OpenedGps)
            {
                OpenedGps.Remove(this);
                Opened = false;
            }
        }

        private static Gps[] Receivers()
        {
            lock (OpenedGps) return OpenedGps.ToArray();
        }

        /// <summary>Test hook: raises LocationChanged (on the caller's thread) on every opened Gps.</summary>
        public static void SimulatePosition(GpsPosition position)
        {
            foreach (var gps in Receivers())
                if (gps.LocationChanged != null) gps.LocationChanged(gps, new LocationChangedEventArgs(position));
        }

        /// <summary>Test hook: raises DeviceStateChanged (on the caller's thread) on every opened Gps.</summary>
        public static void SimulateDeviceState(GpsDeviceState deviceState)
        {
            foreach (var gps in Receivers())
                if (gps.DeviceStateChanged != null) gps.DeviceStateChanged(gps, new DeviceStateChangedEventArgs(deviceState));
        }
    }
}
