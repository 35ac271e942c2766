/*
 * Sync connection kinds, local or remote over auto, WiFi or GPRS, plus a progress callback
 * delegate.
 */
using Common.Classes;

namespace Common.Classes
{
    public enum SyncConnType: int
    {
        None=0,
        LocalAuto=1,
        LocalWiFi=2,
        LocalGprs=3,
        RemoteAuto=4,
        RemoteWiFi=5,
        RemoteGprs=6
    }


    public delegate void DisplaySyncProgress(SyncProgressArgs e);
}
