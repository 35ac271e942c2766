/// <summary>
/// Unknown is -1, outside the 0 to 5 range the service reports.
/// </summary>
public enum GpsServiceState
{
    Off,         //<0>, "Off",
    On,          //<1>, "On",
    StartingUp,  //<2>, "Starting Up",
    ShuttingDown,//<3>, "Shutting Down",
    Unloading,   //<4>, "Unloading",
    Uninitialized,//<5>, "Uninitialized",
    Unknown = -1
}
