namespace Common.GPS
{
    /// <summary>
    /// Cell-tower data of the phone radio, written instead of coordinates when a fix has too few
    /// satellites. This machine has no radio, so RilCellTowerInfo is null.
    /// </summary>
    public static class RIL
    {
        public static RilCellTowerInfo RilCellTowerInfo
        {
            get { return null; }
        }
    }

    public class RilCellTowerInfo
    {
        public uint dwMobileCountryCode;
        public uint dwMobileNetworkCode;
        public uint dwLocationAreaCode;
        public uint dwCellID;
    }
}
