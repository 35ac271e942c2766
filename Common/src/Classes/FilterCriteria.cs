/*
 * Two int-backed filter criteria: ByDate is 0, ByText is 1.
 */
namespace Common.Classes
{
    public enum FilterCriteria : int
    {
        ByDate = 0,
        ByText = 1
    }

}
