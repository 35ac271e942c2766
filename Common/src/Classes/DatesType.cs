/*
 * Int-backed enum of four date selections: all, by date, not visited, only visited.
 */
namespace Common.Classes
{
    public enum DatesType : int
    {
        All = 0,
        ByDate = 1,
        NotVisited = 2,
        OnlyVisited = 3
    }
}
