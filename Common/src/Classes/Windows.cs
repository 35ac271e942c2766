/*
 * Int-backed enum of application windows, numbered 0 (Route) to 8 (Rest).
 */
namespace Common.Classes
{
    public enum Windows : int
    {
        Route=0,
        Request=1,
        Sale=2,
        Payment=3,
        Debet=4,
        Coupure=5,
        StorCheck=6,
        GoodsBack=7,
        Rest=8
    }
}
