/*
 * Loads a customer's purchase history into a bindable list and reports its total. The generic base
 * owns the BindingSource typed to T. Subclasses decide how the list is filled (FillList) and which
 * amount each row adds (GetSumma). RefreshListSource calls FillList, sums every row and raises the
 * totals event with one formatted line. This controller fills the list from DbHelper's
 * per-customer history.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Common.Classes;
using Common.DB;

namespace Common.Controllers
{
    /// <summary>
    /// A customer's purchases, one row each or one per product, with the total amount.
    /// </summary>
    public abstract class HistoryByCustomerControllerBase<T> : BaseController
    {
        public BindingSource ListSource { get; private set; }

        protected HistoryByCustomerControllerBase(AppSession appSession)
            : base(appSession)
        {
            ListSource = new BindingSource();
            // Setting the DataSource to a type gives the source T's properties before any rows
            // exist, so a bound grid can build its columns while the list is empty.
            ListSource.DataSource = typeof(T);
        }

        protected abstract void FillList(int custId);

        protected abstract decimal GetSumma(T item);

        protected override void InternalResetData()
        {
            base.InternalResetData();

            // Clearing here keeps a previous customer's rows from showing once the session data is
            // reset.
            ListSource.Clear();
        }

        public void RefreshListSource(int custId)
        {
            using (new WaitCursor())
            {
                FillList(custId);
            }
            // The sum runs after FillList has finished, over every row now in the list. Rows of
            // 10.50 and 2.25 give "Итого: 12.75"; an empty list gives "Итого: 0.00".
            decimal total = ListSource.List.Cast<T>().Sum(i => GetSumma(i));
            DoOnTotalCalculated(new TotalsCalculatedEventArgs() { CalcResult = string.Format("Итого: {0:0.00}", total) });
        }
    }

    public class HistoryByCustomerController : HistoryByCustomerControllerBase<HistoryByCustomerDto>
    {
        public HistoryByCustomerController(AppSession appSession)
            : base(appSession)
        {
        }

        protected override void FillList(int custId)
        {
            _appSession.DbHelper.FillHistoryByCustomer(ListSource, custId);
        }

        protected override decimal GetSumma(HistoryByCustomerDto item)
        {
            return item.Summa;
        }
    }
}
