namespace Common.GPS
{
    /// <summary>
    /// svc_gps.type of points the GPS manager writes by itself, below the action codes (10-52).
    /// </summary>
    public enum LogMessageType : short
    {
        GPS = 1,
        Internal = 2
    }
}
