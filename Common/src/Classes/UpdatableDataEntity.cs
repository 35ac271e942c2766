/*
 * Int-backed enum of updatable data entities; None is 0, the default.
 */
namespace Common.Classes
{
    public enum UpdatableDataEntity : int
    {
        None=0,
        Request = 1,
        Sale = 2,
        StorCheck = 3,
        GoodsBack = 4,
        Coupure=5,
        Payment=6,
    }
}
