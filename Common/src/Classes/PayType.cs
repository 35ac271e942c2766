/*
 * Short-backed payment types; Unknown is 0, so a default value reads Unknown.
 */
namespace Common.Classes
{
    public enum PayType : short
    {
        Unknown=0,
        Nal=1,
        BNal=2
    }
}
