// Stands in for GpsDeviceState of the Windows Mobile GPS sample (the state gpsapi.dll reports for
// the receiver and its driver service). Here a test builds it.
namespace Microsoft.WindowsMobile.Samples.Location
{
    public class GpsDeviceState
    {
        public GpsServiceState DeviceState { get; set; }
        public GpsServiceState ServiceState { get; set; }
    }
}
