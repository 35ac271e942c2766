using System;
using Microsoft.WindowsMobile.Samples.Location;

namespace Common.GPS
{
    /// <summary>
    /// The receiver's latest state and position as GpsService raises them. Either may be null until
    /// its first change arrives; a fix is valid only when the position has both coordinates.
    /// </summary>
    public class GpsServiceEventArgs : EventArgs
    {
        public GpsServiceEventArgs(GpsDeviceState device, GpsPosition position)
        {
            IsValid = position != null && position.LatitudeValid && position.LongitudeValid;
            if (!IsValid) return;
            Latitude = position.Latitude;
            Longitude = position.Longitude;
            Speed = position.Speed;
            Altitude = position.SeaLevelAltitude;
            SatelliteCount = position.SatelliteCount;
        }

        public bool IsValid { get; private set; }

        public double Latitude { get; private set; }

        public double Longitude { get; private set; }

        public double Speed { get; private set; }

        public double Altitude { get; private set; }

        public int SatelliteCount { get; private set; }
    }
}
