using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Common.Classes;
using Common.DB;

namespace Common.Controllers
{
    /// <summary>
    /// Sale history of one product: its sales to one customer, its stock per storage and its
    /// properties, each with a totals line.
    /// </summary>
    public class SaleHistoryController : BaseController
    {
        /// <summary>
        /// Product properties shown on the third tab, in this order, by the column names of
        /// DbHelper.GetProdInfo. Empty values are left out.
        /// </summary>
        private static readonly string[,] ProdInfoNames =
        {
            { "name", "Наименование" }, { "code", "Код" }, { "group_name", "Группа" }, { "un_name", "ЕИ" },
            { "un_name1", "Упаковка 1" }, { "qty1", "Кол-во в упаковке 1" }, { "wgt1", "Вес упаковки 1" },
            { "un_name2", "Упаковка 2" }, { "qty2", "Кол-во в упаковке 2" }, { "wgt2", "Вес упаковки 2" },
            { "un_name3", "Упаковка 3" }, { "qty3", "Кол-во в упаковке 3" }, { "wgt3", "Вес упаковки 3" },
            { "un_name4", "Упаковка 4" }, { "qty4", "Кол-во в упаковке 4" }, { "wgt4", "Вес упаковки 4" }
        };

        public event EventHandler<TotalsCalculatedEventArgs> OnRestTotalCalculated = delegate { };

        public BindingSource ListSource { get; private set; }
        public BindingSource RestSource { get; private set; }
        /// <summary>
        /// The table itself, not a BindingSource over it: the grid style is found by the list's
        /// name, which Mono's BindingSource gives as "DataRowView" instead of the table's name.
        /// </summary>
        public DataTable AddInfoSource { get; private set; }

        public SaleHistoryController(AppSession appSession)
            : base(appSession)
        {
            ListSource = new BindingSource();
            ListSource.DataSource = typeof(SaleHistoryDto);
            RestSource = new BindingSource();
            RestSource.DataSource = typeof(RestDto);

            // The grid style of the properties tab is registered under this table name.
            AddInfoSource = new DataTable("add_info");
            AddInfoSource.Columns.Add("name", typeof(string));
            AddInfoSource.Columns.Add("value", typeof(string));
        }

        protected override void InternalResetData()
        {
            base.InternalResetData();

            ListSource.Clear();
            RestSource.Clear();
            AddInfoSource.Rows.Clear();
        }

        /// <summary>
        /// custId 0 (from the stock list) has no sales tab, so its list stays empty.
        /// </summary>
        public void RefreshListSourceRestByProd(int prodId, int custId)
        {
            using (new WaitCursor())
            {
                if (custId != 0)
                {
                    _appSession.DbHelper.FillSaleHistory(ListSource, prodId, custId);
                }
                else
                {
                    ListSource.Clear();
                }
                _appSession.DbHelper.FillRestByProd(RestSource, prodId);
                FillAddInfo(prodId);
            }

            var sales = (BindingList<SaleHistoryDto>)ListSource.List;
            DoOnTotalCalculated(new TotalsCalculatedEventArgs() { CalcResult = string.Format("Итого: {0:0.00}", sales.Sum(i => i.Summa)) });
            OnRestTotalCalculated(this, new TotalsCalculatedEventArgs() { CalcResult = string.Format("Всего остаток: {0:0.000}", RestController.CalcTotals(RestSource)) });
        }

        private void FillAddInfo(int prodId)
        {
            AddInfoSource.Rows.Clear();
            var info = _appSession.DbHelper.GetProdInfo(prodId);
            if (info == null || info.Rows.Count == 0)
                return;

            var row = info.Rows[0];
            for (int i = 0; i < ProdInfoNames.GetLength(0); i++)
            {
                string column = ProdInfoNames[i, 0];
                if (info.Columns.Contains(column) && row[column] != DBNull.Value && !string.IsNullOrEmpty(row[column].ToString()))
                {
                    AddInfoSource.Rows.Add(ProdInfoNames[i, 1], row[column].ToString());
                }
            }
        }
    }
}
