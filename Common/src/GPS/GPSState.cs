/*
 * Four GPS states numbered 0 to 3; a default value reads TimeOut.
 */
namespace Common.GPS
{
    public enum GPSState
    {
        TimeOut = 0,
        Execution = 1,
        StartedByUser = 2,
        Closed = 3
    }
}
