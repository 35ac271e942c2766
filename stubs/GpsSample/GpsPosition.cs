// Stands in for GpsPosition of the Windows Mobile GPS sample (a fix read from gpsapi.dll). Here a
// test builds it; setting a value marks it valid.
namespace Microsoft.WindowsMobile.Samples.Location
{
    public class GpsPosition
    {
        private double _latitude, _longitude;
        private float _speed, _seaLevelAltitude;
        private int _satelliteCount;

        public bool LatitudeValid { get; private set; }
        public bool LongitudeValid { get; private set; }
        public bool SpeedValid { get; private set; }
        public bool SeaLevelAltitudeValid { get; private set; }
        public bool SatelliteCountValid { get; private set; }

        /// <summary>Degrees, north positive.</summary>
        public double Latitude
        {
            get { return _latitude; }
            set { _latitude = value; LatitudeValid = true; }
        }

        /// <summary>Degrees, east positive.</summary>
        public double Longitude
        {
            get { return _longitude; }
            set { _longitude = value; LongitudeValid = true; }
        }

        /// <summary>Knots.</summary>
        public float Speed
        {
            get { return _speed; }
            set { _speed = value; SpeedValid = true; }
        }

        /// <summary>Metres above sea level.</summary>
        public float SeaLevelAltitude
        {
            get { return _seaLevelAltitude; }
            set { _seaLevelAltitude = value; SeaLevelAltitudeValid = true; }
        }

        /// <summary>Satellites used for the fix.</summary>
        public int SatelliteCount
        {
            get { return _satelliteCount; }
            set { _satelliteCount = value; SatelliteCountValid = true; }
        }
    }
}
