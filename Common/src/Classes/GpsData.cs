namespace Common.Classes
{
    /// <summary>
    /// Event codes written with a GPS stamp (svc_gps.type). New and edit codes are x0 and x1
    /// (request 1x, sale 2x, payment 3x, stor-check 4x, goods-back 5x); a delete is x2.
    /// </summary>
    public class GpsData
    {
        public enum Type : short
        {
            GpsRightRequestDelete = 12,
            GpsRightSaleDelete = 22,
            GpsRightStorCheckDelete = 42,
            GpsRightGoodsBackDelete = 52
        }
    }

    /// <summary>
    /// Payment event codes written with a GPS stamp.
    /// </summary>
    public static class GpsInfoType
    {
        public const short PaymentDeleted = 32;
    }
}
