/*
 * Grouped variant of the customer history: DbHelper fills the shared list with rows of the grouped
 * DTO, and the base class sums each row's Summa into the same "Итого" line.
 */
using Common.Classes;
using Common.DB;

namespace Common.Controllers
{
    /// <summary>
    /// A customer's purchases summed per product.
    /// </summary>
    public class HistoryByCustomerGroupedController : HistoryByCustomerControllerBase<HistoryByCustomerGroupedDto>
    {
        public HistoryByCustomerGroupedController(AppSession appSession)
            : base(appSession)
        {
        }

        protected override void FillList(int custId)
        {
            _appSession.DbHelper.FillHistoryByCustomerGrouped(ListSource, custId);
        }

        protected override decimal GetSumma(HistoryByCustomerGroupedDto item)
        {
            return item.Summa;
        }
    }
}
