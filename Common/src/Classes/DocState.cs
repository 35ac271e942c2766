/*
 * Short-backed document states, numbered 0 for New through 3 for Completed.
 */
namespace Common.Classes
{
    public enum DocState : short
    {
        New = 0,
        SentToServer = 1,
        InProgress = 2,
        Completed = 3
    }
}
