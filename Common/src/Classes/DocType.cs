/*
 * Short-backed document types; Unknown is 0, so a default value reads Unknown.
 */
namespace Common.Classes
{
    public enum DocType : short
    {
        Unknown =0,
        Request=1,
        Sale=2,
        StorCheck=3,
        GoodsBack=4
    }
}
