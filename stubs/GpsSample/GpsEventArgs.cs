// Stands in for the event arguments of the Windows Mobile GPS sample's Gps events; their delegates
// are in Common/src/Microsoft/WindowsMobile/Samples/Location/GpsTypes.cs.
using System;

namespace Microsoft.WindowsMobile.Samples.Location
{
    public class LocationChangedEventArgs : EventArgs
    {
        public LocationChangedEventArgs(GpsPosition position)
        {
            Position = position;
        }

        public GpsPosition Position { get; private set; }
    }

    public class DeviceStateChangedEventArgs : EventArgs
    {
        public DeviceStateChangedEventArgs(GpsDeviceState deviceState)
        {
            DeviceState = deviceState;
        }

        public GpsDeviceState DeviceState { get; private set; }
    }
}
