/*
 * Int-backed enum of four route actions, numbered 0 to 3 in order.
 */
namespace Common.Classes
{
    public enum RouteAction : int
    {
        CreateRequest = 0,
        CreateSale = 1,
        ShowDebet = 2,
        ShowCustomerInfo = 3
    }
}
