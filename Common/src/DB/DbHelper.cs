/*
 * Keeps the application's reference lists, customers, debts, products and product groups in memory
 * over a SQL Server Compact database, and serves the document, payment, coupure, route and log
 * screens from them. Init builds the BindingSources and caches once, checks the database by
 * counting its tables, and loads everything. ReinitData, which also runs after a synchronisation,
 * clears the caches and reloads them, then raises OnReloadData or OnResetData. Read methods fill
 * caller-supplied lists from queries and add names and totals from the caches, so the caches must
 * be loaded first. Document and payment saves run in one transaction, raise the stored last
 * document number and then notify listeners through DoOnDataModelChanged. Most errors are shown in
 * a message box and logged through WriteLog, which falls back to a local file that
 * LoadLogsFromFileToDb later writes into the database.
 */
namespace Common.DB
{
    using Common.Classes;
    using Common.Controllers;
    using Common.Controls;
    using Microsoft.Synchronization.Data;
    using Microsoft.Synchronization.Data.SqlServerCe;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Data.Common;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    /// <summary>
    /// Every query runs through base.DbProvider, which the constructor sets to a SqlCeDBProvider.
    /// The cached lists exist only in this object, and they are the single place where the open
    /// document's product lines are held between loading and saving.
    /// </summary>
    public class DbHelper : BaseDbHelper
    {
        // Methods
        #region "Constructors"

        public DbHelper(AppSession appSession)
        {
            // The session supplies the connection string and settings, the default price type and
            // storages, the application path for log files, and the controller manager used when
            // documents are deleted.
            this._appSession = appSession;
            // Only the provider object is created here; no connection is opened and nothing is
            // loaded until Init runs.
            base.DbProvider = new SqlCeDBProvider();
        }

        #endregion

        #region "Methods"

        /// <summary>
        /// Builds the caches and BindingSources only on the first call, so later calls do nothing.
        /// It must run before ReinitData, ResetData or any method that reads a cache or a
        /// BindingSource, because those fields stay null until now.
        /// </summary>
        public void Init()
        {
            if (!this._initialized)
            {
                // The flag is set before any loading starts. If validation or loading throws, the
                // helper still counts as initialized and a repeated Init does not retry;
                // ReinitData is then the way to reload.
                this._initialized = true;
                this._debetCache = new BindingList<DebetDto>();
                this._customerCache = new BindingList<CustomerDto>();
                this._refCache = new BindingList<ShortSimpleDictionaryDto>();
                this._prodCache = new BindingList<ProdRestDto>();
                this._prodGroupCache = new List<ProductGroupDto>();

                this.Firms = new BindingSource();
                // When a BindingSource's DataSource is a Type, it creates an empty BindingList of
                // that type as its List. GetCurrencyName, GetUnitTypeName, GetStorageName and
                // GetDefaultRef cast List back to that BindingList, so each source must keep its
                // type-based data source.
                this.Firms.DataSource = typeof(CustomerDto);

                this.PayTypes = new BindingSource();
                this.PayTypes.DataSource = typeof(ShortSimpleDictionaryDto);

                this.DeliveryTypes = new BindingSource();
                this.DeliveryTypes.DataSource = typeof(ShortSimpleDictionaryDto);

                this.Currencies = new BindingSource();
                this.Currencies.DataSource = typeof(ShortSimpleDictionaryDto);

                this.UnitTypes = new BindingSource();
                this.UnitTypes.DataSource = typeof(ShortSimpleDictionaryDto);

                this.TaxTypes = new BindingSource();
                this.TaxTypes.DataSource = typeof(ShortSimpleDictionaryDto);

                this.PriceCategories = new BindingSource();
                this.PriceCategories.DataSource = typeof(ShortSimpleDictionaryDto);

                this.Storages = new BindingSource();
                // Storages hold CustomerDto rows because storages are customer rows whose CustType
                // is Storage; FillCustomerAndDebetCache sorts them in here.
                this.Storages.DataSource = typeof(CustomerDto);

                // Validation comes before loading because LoadCommonData reads nothing unless
                // IsDatabaseValid was set by the check.
                using (new WaitCursor())
                {
                    this.ValidateDatabase();
                    this.LoadCommonData();
                }
            }
        }

        private void ValidateDatabase()
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                // The database is taken as valid when the count of base tables reaches
                // ValidTablesCount from the settings.
                this.ValidateDatabase(this._appSession.ConnectionString, DbConstants.ValidationQuery, this._appSession.AppSettings.ValidTablesCount);
            }
        }

        /// <summary>
        /// Empties every cache and BindingSource, checks the database again and reloads, all under
        /// a wait cursor. Init must have run first, or the Clear calls in ResetData meet null
        /// fields.
        /// </summary>
        public void ReinitData()
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                using (new WaitCursor())
                {
                    // Reset comes first, so when validation fails, screens bound to these sources
                    // show empty lists instead of data from the earlier database.
                    this.ResetData();
                    this.ValidateDatabase();
                    // When the table count falls short, the caches stay empty and listeners get
                    // OnResetData instead of a reload.
                    if (base.IsDatabaseValid)
                    {
                        this.LoadCommonData();
                        this.OnReloadData(this, EventArgs.Empty);
                    }
                    else
                    {
                        this.OnResetData(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// The base class handles the end of synchronisation first. The synchronised database may
        /// hold different rows, so every cache is rebuilt afterwards.
        /// </summary>
        protected override void SyncCompleted()
        {
            base.SyncCompleted();
            this.ReinitData();
        }

        /// <summary>
        /// Loads the cached data only for a valid database that opens, and always closes the
        /// connection in the finally block, even when a step throws.
        /// </summary>
        private void LoadCommonData()
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                if (base.IsDatabaseValid && base.DbProvider.OpenConnection())
                {
                    try
                    {
                        // The order matters. FillDictionary fills Currencies before
                        // FillCustomerAndDebetCache looks up currency names for debts, and
                        // Storages is filled before later calls such as FillRestByProd need
                        // storage names. Each step calls OpenConnection again inside this already
                        // open connection.
                        this.FillDictionary();
                        this.FillProdGroups();
                        this.FillCustomerAndDebetCache();
                        this.FillProdCache();
                    }
                    finally
                    {
                        base.DbProvider.CloseConnection();
                    }
                }
            }
        }

        /// <summary>
        /// Clears the eight BindingSources, which empties their internal lists, and the five
        /// private caches. The FillDictionary and FillCustomerAndDebetCache steps add rows without
        /// clearing first, so this reset must precede any reload.
        /// </summary>
        private void ResetData()
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                this.Firms.Clear();
                this.PayTypes.Clear();
                this.DeliveryTypes.Clear();
                this.Currencies.Clear();
                this.UnitTypes.Clear();
                this.TaxTypes.Clear();
                this.PriceCategories.Clear();
                this.Storages.Clear();
                this._customerCache.Clear();
                this._debetCache.Clear();
                this._refCache.Clear();
                this._prodCache.Clear();
                this._prodGroupCache.Clear();
            }
        }

        /// <summary>
        /// Reads every reference row into _refCache, passing t.Id as the last argument to GetItems,
        /// and then hands each row to the BindingSource that matches its Ident. Errors are shown
        /// and logged but not rethrown, so a failed load leaves the lists empty or partly filled
        /// and loading goes on.
        /// </summary>
        public void FillDictionary()
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                try
                {
                    GetItems(_refCache, DbConstants.Ref, null, DataConverter.ShortSimpleDictionaryRowToDto, t => t.Id);
                    for (int i = 0; i < _refCache.Count; i++)
                    {
                        var dto = _refCache[i];

                        // Each reference row goes to at most one list. Rows whose Ident matches
                        // none of the six constants stay only in _refCache.
                        switch(dto.Ident)
                        {
                            case DbConstants.DeliveryType_LK:
                                this.DeliveryTypes.Add(dto);
                                break;

                            case DbConstants.PayType_LK:
                                this.PayTypes.Add(dto);
                                break;

                            case DbConstants.Currency_LK:
                                this.Currencies.Add(dto);
                                break;

                            case DbConstants.ProdUnit_LK:
                                this.UnitTypes.Add(dto);
                                break;

                            case DbConstants.TaxType_LK:
                                this.TaxTypes.Add(dto);
                                break;

                            case DbConstants.PriceCategories_LK:
                                this.PriceCategories.Add(dto);
                                break;
                        }
                    }
                }
                catch (Exception exception)
                {
                    // The user sees a message cut with CutString(50), while the log receives the
                    // full exception, including its stack trace, under this method's name.
                    MessageBox.Show(exception.Message.CutString(50));
                    this.WriteLog(string.Format("({0}) {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, exception), DbConstants.LogTypeError);
                }
            }
        }


        /// <summary>
        /// Loads customers and all debts, then works out each debt's paid amount, its customer and
        /// currency names, and each plain customer's total debt. Exceptions are not caught here, so
        /// they pass up through LoadCommonData to the Init or ReinitData caller.
        /// </summary>
        private void FillCustomerAndDebetCache()
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                if (base.DbProvider.OpenConnection())
                {
                    try
                    {
                        GetItems(_customerCache, DbConstants.Customers, null, DataConverter.CustomerRowToDto);
                        GetItems(_debetCache, DbConstants.DebetsAll, null, DataConverter.DebetRowToDto);
                        var debetsWithPayments = new List<DebetPayed>();
                        // One query returns the payment total per debt, for all debts at once. It
                        // is matched to each cached debt by Id below.
                        GetItems(debetsWithPayments, DbConstants.PayedDebets,
                            null, DataConverter.DebetPayedRowToDto);

                        for (int i = 0; i < this._debetCache.Count; i++)
                        {
                            var debet = this._debetCache[i];
                            // SingleOrDefault throws if the payment query returns two rows with
                            // the same debt Id. Debts with no payment row get zero below instead
                            // of keeping an old value.
                            var payDebet = debetsWithPayments.SingleOrDefault(t => t.Id == debet.Id);
                            if (payDebet != null)
                            {
                                debet.PayedAmountByDocs = payDebet.Total;
                            }
                            else
                            {
                                debet.PayedAmountByDocs = 0;
                            }
                            // Names come from caches that are already loaded: customers from the
                            // query above, and currencies from FillDictionary, which runs earlier
                            // in LoadCommonData.
                            debet.CustomerName = GetCustomerName(debet.CustomerId);
                            debet.CurrencyName = GetCurrencyName(debet.CurrencyId);
                        }

                        for (int i = 0; i < this._customerCache.Count; i++)
                        {
                            var dto = this._customerCache[i];
                            // Customers are split by type. Firma rows go to Firms, which NewDoc
                            // and NewPayment draw their firm from, and Storage rows go to
                            // Storages. Every other type gets its debt total, while firms and
                            // storages keep no Debet value.
                            if (dto.CustType == CustomerType.Firma)
                            {
                                this.Firms.Add(dto);
                            }
                            else if (dto.CustType == CustomerType.Storage)
                            {
                                this.Storages.Add(dto);
                            }
                            else
                            {
                                // Debet is the sum of DebetAmount over this customer's cached
                                // debts. For example, debts of 100 and 50 give 150; a customer
                                // with no debts gets 0, because Sum of an empty sequence is zero.
                                dto.Debet = _debetCache.Where(t => t.CustomerId == dto.Id).Sum(t => t.DebetAmount);
                            }
                        }
                    }
                    finally
                    {
                        base.DbProvider.CloseConnection();
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the cached figures touched by one payment after it is saved or deleted. It
        /// runs one query for the paid total of that debt and recomputes the customer's debt total
        /// from the cache. Nothing changes when the payment has no DebetId or the debt is not in
        /// _debetCache.
        /// </summary>
        private void ReloadDebetPayedAndCustomerDebet(PaymentDto payment)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                if (!payment.DebetId.HasValue)
                    return;
                //
                // debet
                //
                var debet = _debetCache.SingleOrDefault(i => i.Id == payment.DebetId.Value);
                if (debet != null)
                {
                    var prms = new Dictionary<string, object>();
                    // The query is limited to this one debt, so only a single row, or none, is
                    // expected; no row means nothing is paid on it any more, and the amount
                    // becomes 0.
                    prms.Add(DbConstants.Prm_Id, payment.DebetId.Value);
                    var debetsWithPayments = new List<DebetPayed>();
                    GetItems(debetsWithPayments, DbConstants.PayedDebet,
                        prms, DataConverter.DebetPayedRowToDto);
                    var payDebet = debetsWithPayments.SingleOrDefault(i => i.Id == payment.DebetId.Value);
                    if (payDebet != null)
                    {
                        debet.PayedAmountByDocs = payDebet.Total;
                    }
                    else
                    {
                        debet.PayedAmountByDocs = 0;
                    }
                    //
                    // customer
                    //
                    if (payment.CustomerId.HasValue)
                    {
                        var customer = this._customerCache.SingleOrDefault(i => i.Id == payment.CustomerId.Value);
                        if (customer != null)
                        {
                            // The customer's total is summed again over all of the customer's
                            // cached debts rather than changed by the payment's amount. It
                            // therefore reflects whatever DebetAmount now reports for each debt.
                            customer.Debet = _debetCache.Where(i => i.CustomerId == customer.Id).Sum(i => i.DebetAmount);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Loads products with their rests into _prodCache. The same cached items later carry the
        /// open document's Doc* fields, which SetDoc reads back when saving.
        /// </summary>
        private void FillProdCache()
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                if (base.DbProvider.OpenConnection())
                {
                    try
                    {
                        GetItems(_prodCache, DbConstants.Prod, null, DataConverter.ProdRestRowToDto);
                    }
                    finally
                    {
                        base.DbProvider.CloseConnection();
                    }
                }
            }
        }


        /// <summary>
        /// Returns the raw rows for one product, or null when the connection cannot be opened; the
        /// connection is closed in every case.
        /// </summary>
        public DataTable GetProdInfo(int prodId)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                if (base.DbProvider.OpenConnection())
                {
                    try
                    {
                        var prms = new Dictionary<string, object>() { { DbConstants.Prm_Id, prodId } };
                        return base.DbProvider.GetItems(DbConstants.ProdById, prms);
                    }
                    finally
                    {
                        base.DbProvider.CloseConnection();
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Fills the caller's source with one product's rest at each storage. Each rest is reduced
        /// by the quantity in not-completed sales at that storage: a rest of 12 with 5 still
        /// pending shows 7. Storage names come from the Storages list.
        /// </summary>
        public void FillRestByProd(BindingSource source, int prodId)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                var prms = new Dictionary<string, object>() { { DbConstants.Prm_ProdId, prodId } };
                GetItems(source, DbConstants.ProdRestByProd, prms, DataConverter.RestRowToDto);
                List<TotalDto> salesByStorage = new List<TotalDto>();
                GetItems(salesByStorage, DbConstants.NotCompletedSalesByProd, prms, DataConverter.NotCompletedSalesRowToDto);
                for (int i = 0; i < source.Count; i++)
                {
                    var item = source[i] as RestDto;
                    // Totals are matched by storage id through IntId. Storages with no pending
                    // sales keep their full rest, and two totals for one storage make
                    // SingleOrDefault throw.
                    var storageSales = salesByStorage.SingleOrDefault(t => t.IntId == item.StorageId);
                    if (storageSales != null)
                    {
                        item.RestCount -= storageSales.Total;
                    }
                    item.StorageName = GetStorageName(item.StorageId);
                }
            }
        }

        /// <summary>
        /// Looks up a currency name in the Currencies list. A null id or an id with no match gives
        /// an empty string, and two currencies with the same Id make SingleOrDefault throw.
        /// </summary>
        private string GetCurrencyName(short? id)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                var res = string.Empty;
                if (id.HasValue)
                {
                    var items = Currencies.List as BindingList<ShortSimpleDictionaryDto>;
                    var item = items.SingleOrDefault(i => i.Id == id);
                    if (item != null)
                    {
                        res = item.Name;
                    }
                }

                return res;
            }
        }

        /// <summary>
        /// Same lookup over UnitTypes. It is public because document lines and last-order data show
        /// unit names through it.
        /// </summary>
        public string GetUnitTypeName(short? id)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                var res = string.Empty;
                if (id.HasValue)
                {
                    var items = UnitTypes.List as BindingList<ShortSimpleDictionaryDto>;
                    var item = items.SingleOrDefault(i => i.Id == id);
                    if (item != null)
                    {
                        res = item.Name;
                    }
                }

                return res;
            }
        }

        /// <summary>
        /// Searches the whole customer cache, so firm and storage rows resolve as well. A null id
        /// or unknown id gives an empty string.
        /// </summary>
        private string GetCustomerName(int? id)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                var res = string.Empty;
                if (id.HasValue)
                {
                    var customer = this._customerCache.SingleOrDefault(i => i.Id == id);
                    if (customer != null)
                    {
                        res = customer.Name;
                    }
                }
                return res;
            }
        }

        /// <summary>
        /// Only rows in Storages match, so an id that belongs to an ordinary customer gives an
        /// empty string here.
        /// </summary>
        private string GetStorageName(int? id)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                var res = string.Empty;
                if (id.HasValue)
                {
                    var items = Storages.List as BindingList<CustomerDto>;
                    var item = items.SingleOrDefault(i => i.Id == id);
                    if (item != null)
                    {
                        res = item.Name;
                    }
                }

                return res;
            }
        }

        /// <summary>
        /// Replaces the caller's list with the first column of each returned row, as text. The list
        /// is cleared first, so when the connection does not open or the query fails, it is left
        /// empty.
        /// </summary>
        public void FillHosts(List<string> list)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                try
                {
                    list.Clear();
                    if (base.DbProvider.OpenConnection())
                    {
                        try
                        {
                            var dt = base.DbProvider.GetItems(DbConstants.HOSTS_LK, null);
                            if (dt != null)
                            {
                                for (int i = 0; i < dt.Rows.Count; i++)
                                {
                                    var row = dt.Rows[i];
                                    list.Add(row[0].ToString());
                                }
                            }
                        }
                        finally
                        {
                            base.DbProvider.CloseConnection();
                        }
                    }
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.Message);
                    this.WriteLog(string.Format("({0}) {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, exception), DbConstants.LogTypeError);
                }
            }
        }

        /// <summary>
        /// Replaces the caller's dictionary with one entry per row: the first column upper-cased as
        /// key, the second parsed as an int. A value that does not parse stops the fill, shows the
        /// error, and keeps only the rows added so far.
        /// </summary>
        public void FillDenyList(Dictionary<string, int> list)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                try
                {
                    list.Clear();
                    if (base.DbProvider.OpenConnection())
                    {
                        try
                        {
                            var dt = base.DbProvider.GetItems(DbConstants.AdminAccessDeniedList, null);
                            if (dt != null)
                            {
                                for (int i = 0; i < dt.Rows.Count; i++)
                                {
                                    var row = dt.Rows[i];
                                    // Dictionary.Add throws on a repeated key, and keys are
                                    // upper-cased first. Rows "abc" and "ABC" therefore collide:
                                    // the second throws, the catch shows the message, and the
                                    // dictionary keeps only the earlier rows.
                                    list.Add(row[0].ToString().ToUpper(), int.Parse(row[1].ToString()));
                                }
                            }
                        }
                        finally
                        {
                            base.DbProvider.CloseConnection();
                        }
                    }
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.Message);
                    this.WriteLog(string.Format("({0}) {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, exception), DbConstants.LogTypeError);
                }
            }
        }

        /// <summary>
        /// Returns the one entry flagged Default true from a type-based BindingSource. No flagged
        /// entry gives null. Two flagged entries make SingleOrDefault throw, and a List that is not
        /// a BindingList of T leaves items null; the catch turns both into default(T), which is
        /// null for these classes.
        /// </summary>
        T GetDefaultRef<T>(BindingSource source) where T : SimpleDictionaryDto
        {
            try
            {
                var items = source.List as BindingList<T>;
                return items.SingleOrDefault(i => i.Default.HasValue && i.Default.Value);
            }
            catch
            {
                return default(T);
            }
        }

        /// <summary>
        /// Reads one configuration value by section and name. An empty string comes back when the
        /// connection does not open or no row matches, and null when the "value" column holds
        /// something other than a string, such as DBNull.
        /// </summary>
        public string GetConfValue(string sect, string name)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                if (base.DbProvider.OpenConnection())
                {
                    try
                    {
                        var prms = new Dictionary<string, object>() { { DbConstants.Prm_ConfSect, sect }, { DbConstants.Prm_ConfName, name } };
                        var row = base.DbProvider.GetItem(DbConstants.ConfValue, prms);
                        if (row != null)
                        {
                            return row["value"] as string;
                        }
                    }
                    finally
                    {
                        base.DbProvider.CloseConnection();
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Stores newNum as the last number for a document type, but only when it is larger than
        /// the stored one. It opens no connection of its own, so it runs inside the connection and
        /// transaction of SetDoc or SetPayment.
        /// </summary>
        private void SetLastDocNumber(string docType, string newNum)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                var row = base.DbProvider.GetItem(DbConstants.GetDocNumber, docType);
                if (row != null)
                {
                    var num = row["value"] as string;
                    int lastDocNum = 0;
                    try
                    {
                        // A stored value that does not parse counts as 0. Any positive new number
                        // then replaces it.
                        lastDocNum = int.Parse(num, CultureInfo.InvariantCulture);
                    }
                    catch { }

                    int newDocNum = 0;
                    try
                    {
                        newDocNum = int.Parse(newNum, CultureInfo.InvariantCulture);
                    }
                    catch { }

                    // For example, stored "17" and new "18" writes "18"; new "12" writes nothing,
                    // so saving an older document never lowers the counter. A new number that does
                    // not parse becomes 0 and is never written, and a missing counter row writes
                    // nothing at all.
                    if (newDocNum > lastDocNum)
                    {
                        var cmd = base.DbProvider.GetCommand(DbConstants.SetDocNumber);
                        base.DbProvider.AddParameter(cmd, DbConstants.Prm_Id, docType);
                        base.DbProvider.AddParameter(cmd, DbConstants.Prm_DocNumber, newNum);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Proposes the next document number as the stored last number plus one: "41" gives "42",
        /// and a value that does not parse gives "1". An empty string comes back when no counter
        /// row exists or the connection fails. Reading reserves nothing; the counter moves only
        /// when a save calls SetLastDocNumber.
        /// </summary>
        public string GetNewDocNumber(string docType)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                string res = string.Empty;
                try
                {
                    if (base.DbProvider.OpenConnection())
                    {
                        try
                        {
                            var row = base.DbProvider.GetItem(DbConstants.GetDocNumber, docType);
                            if (row != null)
                            {
                                res = row["value"] as string;
                                int num = 0;
                                try
                                {
                                    num = int.Parse(res, CultureInfo.InvariantCulture);
                                }
                                catch { }
                                num++;
                                res = num.ToString();
                            }
                        }
                        finally
                        {
                            base.DbProvider.CloseConnection();
                        }
                    }
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.Message);
                    this.WriteLog(string.Format("({0}) {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, exception), DbConstants.LogTypeError);
                }

                return res;
            }
        }

        /// <summary>
        /// Loads route rows, passing CustomerName as the last argument to GetItems, and sets each
        /// row's Debet from the debt cache. It therefore needs FillCustomerAndDebetCache to have
        /// run, or every Debet is 0.
        /// </summary>
        public void FillRoute(BindingSource source)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                GetItems(source, DbConstants.Routes, null, DataConverter.RouteRowToDto, t => t.CustomerName);
                for (int i = 0; i < source.Count; i++)
                {
                    var item = source[i] as RouteDto;
                    item.Debet = _debetCache.Where(t => t.CustomerId == item.CustomerId).Sum(t => t.DebetAmount);
                }
            }
        }

        /// <summary>
        /// Builds a fixed route-day list: an all-days row, seven numbered days named from
        /// DAY_NAMES, and a RouteDay 8 row. Binding updates are suspended while the rows are built,
        /// and the current row then moves to match today.
        /// </summary>
        public void FillRouteDates(BindingSource source)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                int idx = -1;
                source.DisableControls();
                try
                {
                    source.Clear();
                    source.Add(new DatesDto() { Description = "Все", DateType = DatesType.All });
                    for (int i = 1; i < 8; i++)
                    {
                        source.Add(new DatesDto() { Description = string.Format("{0} {1}", i, Constants.DAY_NAMES[i - 1]), DateType = DatesType.ByDate, RouteDay = i });
                        // DayOfWeek runs from Sunday 0 to Saturday 6. On a Monday (1) the loop
                        // matches i = 2 and idx becomes 1, which is the RouteDay 1 row, since the
                        // all-days row sits at 0. On a Sunday idx becomes 0, so the all-days row
                        // is chosen.
                        if ((int)DateTime.Today.DayOfWeek == i - 1)
                        {
                            idx = i - 1;
                        }
                    }
                    // Day 8 is the last row. It uses DateType ByDate like the seven weekdays, so
                    // it is told apart from them only by its RouteDay.
                    source.Add(new DatesDto() { Description = "Вне плана", DateType = DatesType.ByDate, RouteDay = 8 });
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.Message);
                    this.WriteLog(string.Format("({0}) {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, exception), DbConstants.LogTypeError);
                }
                finally
                {
                    // Re-enabling in finally keeps bound controls from staying suspended after an
                    // error. The position is set only afterwards, so the change reaches the
                    // controls.
                    source.EnableControls();
                }
                if (idx != -1)
                {
                    source.Position = idx;
                }
            }
        }

        /// <summary>
        /// Case-insensitive substring match over the whole customer cache, firms and storages
        /// included. It returns at most the first 10 matches in cache order. A customer with a null
        /// Name makes ToLower throw.
        /// </summary>
        public List<CustomerDto> AutoCompleteCustomers(string search)
        {
            return _customerCache.Where(i => i.Name.ToLower().Contains(search.ToLower())).Take(10).ToList();
        }

        public void FillDocs(DocType docType, BindingSource source)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                // The enum is cast to short and then to int, so the parameter carries the document
                // type's numeric value as an int.
                var prms = new Dictionary<string, object>() { { DbConstants.Prm_TypeId, (int)(short)docType } };
                // Loads the document list of one type, then adds totals and customer data from a
                // second query and the customer cache.
                GetItems(source, DbConstants.Docs, prms, DataConverter.DocRowToDto);
                FillDocAdditionals(source);
            }
        }

        /// <summary>
        /// Fills the date filter for one document type's list through FillDates, with the type
        /// passed as an int in the same way as in FillDocs.
        /// </summary>
        public void FillDocDates(DocType docType, BindingSource source)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                var prms = new Dictionary<string, object>() { { DbConstants.Prm_TypeId, (int)(short)docType } };
                FillDates(source, DbConstants.DocDates, prms);
            }
        }

        /// <summary>
        /// Adds a total and customer details to each loaded document. Totals come from one query
        /// for all documents and are matched by Id, so a document without a total row keeps the
        /// Total it was loaded with. Errors are shown and logged, and the list keeps what it has so
        /// far.
        /// </summary>
        private void FillDocAdditionals(BindingSource source)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                if (base.DbProvider.OpenConnection())
                {
                    try
                    {
                        var totalList = new List<TotalDto>();
                        GetItems(totalList, DbConstants.DocTotals, null, DataConverter.DocTotalRowToDto);
                        for (var i = 0; i < source.Count; i++)
                        {
                            var doc = source[i] as DocDto;
                            var total = totalList.SingleOrDefault(t => t.Id == doc.Id);
                            if (total != null)
                            {
                                var amount = total.Total.HasValue ? total.Total.Value : 0;
                                var disc = doc.Discount.HasValue ? doc.Discount.Value : 0;
                                // The discount is a percentage taken off the sum. For example, 250
                                // with a 4 % discount gives 250 − 10 = 240; a null total counts as
                                // 0, and a null discount leaves the amount unchanged.
                                amount -= (amount * disc) / 100;
                                doc.Total = amount;
                            }
                            // Customer name and address come from the cache. When the customer is
                            // unknown, both stay as loaded.
                            var customer = GetCustomer(doc.CustomerId);
                            if (customer != null)
                            {
                                doc.CustomerName = customer.Name;
                                doc.CustomerAddress = customer.Address1;
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        MessageBox.Show(exception.Message);
                        this.WriteLog(string.Format("({0}) {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, exception), DbConstants.LogTypeError);
                    }
                    finally
                    {
                        base.DbProvider.CloseConnection();
                    }
                }
            }
        }

        /// <summary>
        /// Loads one document by id with its customer data and discounted total. It returns null
        /// when no single row matches, when the connection does not open, or after an error, which
        /// is also shown and logged.
        /// </summary>
        public DocDto GetDoc(Guid id)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                try
                {
                    if (base.DbProvider.OpenConnection())
                    {
                        try
                        {
                            var prms = new Dictionary<string, object>() { { DbConstants.Prm_Id, id } };
                            var list = new List<DocDto>();
                            GetItems(list, DbConstants.DocById, prms, DataConverter.DocRowToDto);
                            if (list.Count == 1)
                            {
                                var doc = list[0];
                                var customer = GetCustomer(doc.CustomerId);
                                if (customer != null)
                                {
                                    doc.CustomerName = customer.Name;
                                    doc.CustomerAddress = customer.Address1;
                                }
                                // The total as the document list computes it (FillDocAdditionals).
                                var totals = new List<TotalDto>();
                                // The total is the sum of price × cnt × qty over the document's
                                // lines. It uses the same parameter dictionary, so @id here is the
                                // document id.
                                GetItems(totals, @"select sum(d.price*d.cnt*d.qty) total, d.ord_id id from ord_det d where d.ord_id = @id group by d.ord_id", prms, DataConverter.DocTotalRowToDto);
                                if (totals.Count == 1 && totals[0].Total.HasValue)
                                {
                                    // With a sum of 300 and a null discount, the total stays 300;
                                    // with a 10 % discount it becomes 270. A document without
                                    // lines keeps the Total it was loaded with.
                                    doc.Total = totals[0].Total - totals[0].Total * (doc.Discount ?? 0) / 100;
                                }
                                return doc;
                            }
                        }
                        finally
                        {
                            base.DbProvider.CloseConnection();
                        }
                    }
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.Message);
                    this.WriteLog(string.Format("({0}) {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, exception), DbConstants.LogTypeError);
                }
                return null;
            }
        }
        
        /// <summary>
        /// Builds an unsaved document of the given type with a new id and a number proposed from
        /// that type's counter. The document date is now and the delivery date is one day later.
        /// Payment, tax and delivery types come from the default reference entries, and the firm is
        /// the first one in Firms.
        /// </summary>
        public DocDto NewDoc(DocType docType)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                string numberKey = string.Empty;
                // A document type not listed here leaves the key empty, and the number is then
                // looked up under an empty key.
                switch (docType)
                {
                    case DocType.Request:
                        numberKey = DbConstants.DocTypeRequest;
                        break;
                    case DocType.Sale:
                        numberKey = DbConstants.DocTypeSale;
                        break;
                    case DocType.StorCheck:
                        numberKey = DbConstants.DocTypeStorCheck;
                        break;
                    case DocType.GoodsBack:
                        numberKey = DbConstants.DocTypeGoodsBack;
                        break;
                }
                var result = new DocDto 
                { 
                    Id = Guid.NewGuid(), 
                    DocType = docType, 
                    PriceType = _appSession.DefaultPriceType,
                    StorageId = _appSession.DefaultStorageId,
                    DocDate = DateTime.Now, 
                    DeliveryDate = DateTime.Now.AddDays(1), 
                    Number = GetNewDocNumber(numberKey),
                    State = DocState.New
                };
                try
                {
                    // Each default is null when no entry is flagged or more than one is, and the
                    // matching document field then stays unset.
                    var payType = GetDefaultRef<ShortSimpleDictionaryDto>(this.PayTypes);
                    var taxType = GetDefaultRef<ShortSimpleDictionaryDto>(this.TaxTypes);
                    var deliveryType = GetDefaultRef<ShortSimpleDictionaryDto>(this.DeliveryTypes);
                    var firm = default(CustomerDto);
                    if (this.Firms != null && this.Firms.Count > 0)
                    {
                        // The first firm is taken in the order FillCustomerAndDebetCache added
                        // them. With no firms, FirmaId stays unset.
                        firm = this.Firms[0] as CustomerDto;
                    }
                    if (payType != null)
                        result.PayType = payType.PayType;
                    if (taxType != null)
                    {
                        result.TaxType = taxType.TaxType;
                    }
                    if (deliveryType != null)
                        result.DeliveryTypeId = deliveryType.Id;
                    if (firm != null)
                        result.FirmaId = firm.Id;
                    // A price category is looked up only for ByCategory pricing. Its numeric Id is
                    // stored in PriceId as a string.
                    if (result.PriceType == PriceType.ByCategory)
                    {
                        var category = GetDefaultRef<ShortSimpleDictionaryDto>(this.PriceCategories);
                        if (category != null)
                        {
                            result.PriceId = category.Id.ToString();
                        }
                    }
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.Message);
                    this.WriteLog(string.Format("({0}) {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, exception), DbConstants.LogTypeError);
                }
                return result;
            }
        }

        /// <summary>
        /// Saves a document header and its lines in one transaction and advances the number
        /// counter. It returns false when the connection does not open or any step fails, and true
        /// otherwise. Listeners are told only after the commit.
        /// </summary>
        public bool SetDoc(DocDto header)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                try
                {
                    using (new WaitCursor())
                    {
                        if (base.DbProvider.OpenConnection())
                        {
                            try
                            {
                                // One transaction covers the header, the line inserts and deletes,
                                // and the counter update, so a failure before the commit leaves
                                // none of them stored.
                                var tr = DbProvider.BeginTransaction();
                                var committed = false;

                                try
                                {
                                    // The header is written by its Id through UpdateItem, with
                                    // SetDocRowData mapping the fields to the row.
                                    DbProvider.UpdateItem(DbConstants.DocForUpdate, header.Id, header, DataConverter.SetDocRowData);

                                    var newDetails = new List<DocDetailDto>();
                                    // Lines come from _prodCache, not from the caller: every
                                    // cached product whose DocDetailId is set is a line of this
                                    // document. FillDocDetails or the editing screens must
                                    // therefore have set those fields before the save.
                                    foreach (ProdRestDto rest in this._prodCache.Where(i => i.DocDetailId.HasValue))
                                    {
                                        var newDetail = CopyFromRestToDocDetail(rest, header.Id);
                                        // A line whose count is zero, or unset, since the copy
                                        // turns null into 0, is deleted by its id instead of being
                                        // stored. All other lines are written together below.
                                        if (newDetail.Count == 0m)
                                        {
                                            DbProvider.DeleteItem(DbConstants.DeleteDocDetailById, newDetail.Id);
                                        }
                                        else
                                        {
                                            newDetails.Add(newDetail);
                                        }
                                    }
                                    base.DbProvider.UpdateItems(DbConstants.DocDetailForUpdate, newDetails, DataConverter.SetDocDetailRowData);
                                    
                                    string numberKey = string.Empty;
                                    switch (header.DocType)
                                    {
                                        case DocType.Request:
                                            numberKey = DbConstants.DocTypeRequest;
                                            break;
                                        case DocType.Sale:
                                            numberKey = DbConstants.DocTypeSale;
                                            break;
                                        case DocType.StorCheck:
                                            numberKey = DbConstants.DocTypeStorCheck;
                                            break;
                                        case DocType.GoodsBack:
                                            numberKey = DbConstants.DocTypeGoodsBack;
                                            break;
                                    }
                                    // The document's number is offered to the counter inside the
                                    // same transaction. A type not listed above passes an empty
                                    // key.
                                    SetLastDocNumber(numberKey, header.Number);
                                    tr.Commit();
                                    committed = true;
                                    var updMode = UpdatableDataEntity.None;

                                    switch (header.DocType)
                                    {
                                        case DocType.Request:
                                            updMode = UpdatableDataEntity.Request;
                                            break;
                                        case DocType.Sale:
                                            updMode = UpdatableDataEntity.Sale;
                                            break;
                                        case DocType.StorCheck:
                                            updMode = UpdatableDataEntity.StorCheck;
                                            break;
                                        case DocType.GoodsBack:
                                            updMode = UpdatableDataEntity.GoodsBack;
                                            break;
                                    }
                                    // Listeners hear of the change only after the commit, under
                                    // the entity that matches the document type. An unlisted type
                                    // is sent as None.
                                    DoOnDataModelChanged(updMode, header, false);
                                }
                                catch (Exception exception)
                                {
                                    // Nothing to roll back once committed.
                                    if (!committed) tr.Rollback();
                                    MessageBox.Show(exception.Message);
                                    this.WriteLog(string.Format("({0}) {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, exception), DbConstants.LogTypeError);
                                    return false;
                                }
                                finally
                                {
                                    tr.Dispose();
                                }
                            }
                            finally
                            {
                                base.DbProvider.CloseConnection();
                            }
                        }
                        else
                        {
                            // a database that cannot be opened saves nothing
                            return false;
                        }
                    }
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.Message);
                    this.WriteLog(string.Format("({0}) {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, exception), DbConstants.LogTypeError);
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Copies the cached debts into the caller's source without querying; the source is cleared
        /// first.
        /// </summary>
        public void FillDebets(BindingSource source)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                source.Clear();
                for (int i = 0; i < _debetCache.Count; i++)
                {
                    source.Add(_debetCache[i]);
                }
            }
        }

        /// <summary>
        /// Date filter for the debt list, built by FillDates from the debt dates query.
        /// </summary>
        public void FillDebetDates(BindingSource source)
        {
            FillDates(source, DbConstants.DebetsDates, null);
        }

        /// <summary>
        /// Looks the debt up in the cache only. Null comes back for an unknown id, and
        /// FirstOrDefault takes the first of any duplicates.
        /// </summary>
        public DebetDto GetDebet(int id)
        {
            return _debetCache.FirstOrDefault(i => i.Id == id);
        }

        /// <summary>
        /// Loads payments, then adds customer and currency names from the caches.
        /// </summary>
        public void FillPayments(BindingSource source)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                GetItems(source, DbConstants.Payments, null, DataConverter.PaymentRowToDto);
                FillPaymentAdditionals(source);
            }
        }

        public void FillPaymentDates(BindingSource source)
        {
            FillDates(source, DbConstants.PaymentsDates, null);
        }

        /// <summary>
        /// Only cache lookups happen in the loop; the connection is opened and closed around them
        /// all the same, and errors are shown and logged.
        /// </summary>
        private void FillPaymentAdditionals(BindingSource source)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                if (base.DbProvider.OpenConnection())
                {
                    try
                    {
                        for (var i = 0; i < source.Count; i++)
                        {
                            var payment = source[i] as PaymentDto;
                            payment.CustomerName = GetCustomerName(payment.CustomerId);
                            payment.CurrencyName = GetCurrencyName(payment.CurrencyId);
                        }
                    }
                    catch (Exception exception)
                    {
                        MessageBox.Show(exception.Message);
                        this.WriteLog(string.Format("({0}) {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, exception), DbConstants.LogTypeError);
                    }
                    finally
                    {
                        base.DbProvider.CloseConnection();
                    }
                }
            }
        }
        
        /// <summary>
        /// Creates an unsaved payment with a new id, the current time, a number from the payment
        /// counter, TypeId 0 and Course 1. The currency is the default one and the firm the first
        /// in Firms, and each stays unset when none is found.
        /// </summary>
        public PaymentDto NewPayment()
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                var result = new PaymentDto 
                { 
                    Id = Guid.NewGuid(),
                    DocDate = DateTime.Now, 
                    Number = GetNewDocNumber(DbConstants.DocTypePayment),
                    TypeId = 0,
                    Course = 1
                };
                try
                {
                    var currency = GetDefaultRef<ShortSimpleDictionaryDto>(this.Currencies);
                    if (currency != null)
                    {
                        result.CurrencyId = currency.Id;
                        result.CurrencyName = currency.Name;
                    }
                    var firm = default(CustomerDto);
                    if (this.Firms != null && this.Firms.Count > 0)
                    {
                        firm = this.Firms[0] as CustomerDto;
                    }
                    if (firm != null)
                        result.FirmaId = firm.Id;
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.Message);
                    this.WriteLog(string.Format("({0}) {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, exception), DbConstants.LogTypeError);
                }
                return result;
            }
        }

        public bool SetPayment(PaymentDto payment)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                try
                {
                    // A null payment skips the whole save and falls through to the final return.
                    if (payment != null)
                    {
                        using (new WaitCursor())
                        {
                            if (base.DbProvider.OpenConnection())
                            {
                                try
                                {
                                    var tr = DbProvider.BeginTransaction();
                                    var committed = false;
                                    try
                                    {
                                        // Names are refreshed on the object before the save, so
                                        // any screen that shows this payment afterwards displays
                                        // the current customer and currency names.
                                        payment.CustomerName = GetCustomerName(payment.CustomerId);
                                        payment.CurrencyName = GetCurrencyName(payment.CurrencyId);
                                        DbProvider.UpdateItem(DbConstants.PaymentForUpdate, payment.Id, payment, DataConverter.SetPaymentRowData);
                                        // The payment number joins the payment counter in the same
                                        // transaction as the payment row.
                                        SetLastDocNumber(DbConstants.DocTypePayment, payment.Number);
                                        tr.Commit();
                                        committed = true;

                                        // After the commit, listeners are told and the related
                                        // debt's paid amount and customer total are recomputed.
                                        // The connection is still open during these steps.
                                        DoOnDataModelChanged(UpdatableDataEntity.Payment, payment, false);

                                        ReloadDebetPayedAndCustomerDebet(payment);
                                    }
                                    catch (Exception exception)
                                    {
                                        // Nothing to roll back once committed.
                                        if (!committed) tr.Rollback();
                                        MessageBox.Show(exception.Message);
                                        this.WriteLog(string.Format("({0}) {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, exception), DbConstants.LogTypeError);
                                        return false;
                                    }
                                    finally
                                    {
                                        tr.Dispose();
                                    }
                                }
                                finally
                                {
                                    base.DbProvider.CloseConnection();
                                }
                            }
                            else
                            {
                                // a database that cannot be opened saves nothing
                                return false;
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.Message);
                    this.WriteLog(string.Format("({0}) {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, exception), DbConstants.LogTypeError);
                    return false;
                }
                return true;
            }
        }

        public decimal GetPayedAmount(object docId, Guid paymentId, string query)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                try
                {
                    if (base.DbProvider.OpenConnection())
                    {
                        try
                        {
                            var prms = new Dictionary<string, object>() { { DbConstants.Prm_Id, paymentId }, { DbConstants.Prm_DocId, docId } };
                            var row = base.DbProvider.GetItem(query, prms);
                            if (row != null)
                            {
                                // The "as decimal?" cast gives null for DBNull or for any boxed
                                // type other than decimal, such as a double, and null becomes 0.
                                var result = row["amount"] as decimal?;
                                return result.HasValue ? result.Value : 0;
                            }
                        }
                        finally
                        {
                            base.DbProvider.CloseConnection();
                        }
                    }
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.Message);
                    this.WriteLog(string.Format("({0}) {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, exception), DbConstants.LogTypeError);
                }
                return 0;
            }
        }

        /// <summary>
        /// Cache lookup only. SingleOrDefault returns null for an unknown id and throws if two
        /// cached customers share the id.
        /// </summary>
        public CustomerDto GetCustomer(int? id)
        {
            return _customerCache.SingleOrDefault(c => c.Id == id);
        }

        /// <summary>
        /// Lists only ordinary customers. Firms, storages and any other types are left out, unlike
        /// AutoCompleteCustomers.
        /// </summary>
        public void FillCustomers(BindingSource source)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                source.Clear();
                foreach (CustomerDto dto in this._customerCache)
                {
                    if (dto.CustType == CustomerType.Customer)
                    {
                        source.Add(dto);
                    }
                }
            }
        }

        /// <summary>
        /// Loads coupures, then adds their totals and currency names.
        /// </summary>
        public void FillCoupures(BindingSource source)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                GetItems(source, DbConstants.Coupures, null, DataConverter.CoupureRowToDto);
                FillCoupureAdditionals(source);
            }
        }

        public void FillCoupureDates(BindingSource source)
        {
            FillDates(source, DbConstants.CoupureDates, null);
        }

        /// <summary>
        /// Loads the nominal lines of one coupure, passing Nominal as the last argument to
        /// GetItems.
        /// </summary>
        public void FillCoupureDetails(Guid coupureId, BindingSource source)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                var prms = new Dictionary<string, object> {{ DbConstants.Prm_DocId, coupureId }};
                GetItems(source, DbConstants.CoupureDetails, prms, DataConverter.CoupureDetailRowToDto, c => c.Nominal);
            }
        }

        /// <summary>
        /// Joins coupures to their totals by Id. Only coupures with a total row are updated, so one
        /// without lines keeps both its Total and CurrencyName as loaded. A null total sets Total
        /// to null.
        /// </summary>
        private void FillCoupureAdditionals(BindingSource source)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                if (base.DbProvider.OpenConnection())
                {
                    try
                    {
                        var totalList = new List<TotalDto>();
                        GetItems(totalList, DbConstants.CoupureTotals, null, DataConverter.DocIntTotalRowToDto);
                        var items = source.List as BindingList<CoupureDto>;
                        items.Join(totalList,
                            c => c.Id,
                            t => t.Id,
                            (c, t) => new { c, t }).ToList()
                            .ForEach(i =>
                                { if (i.t.Total.HasValue) { i.c.Total = (int)i.t.Total.Value; } else { i.c.Total = null; } i.c.CurrencyName = GetCurrencyName(i.c.CurrencyId); });
                    }
                    catch (Exception exception)
                    {
                        MessageBox.Show(exception.Message);
                        this.WriteLog(string.Format("({0}) {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, exception), DbConstants.LogTypeError);
                    }
                    finally
                    {
                        base.DbProvider.CloseConnection();
                    }
                }
            }
        }

        /// <summary>
        /// Creates an unsaved coupure dated today, at Course 1 and in the default currency. It also
        /// adds one zero-count line per entry of COUPURE_NOMINALS to the caller's source without
        /// clearing it, so the caller must pass an empty source.
        /// </summary>
        public CoupureDto NewCoupure(BindingSource coupureDetails)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                var id = Guid.NewGuid();
                var result = new CoupureDto { Id = id, DocDate = DateTime.Today, Course = 1 };
                try
                {
                    var currency = GetDefaultRef<ShortSimpleDictionaryDto>(this.Currencies);
                    if (currency != null)
                    {
                        result.CurrencyId = currency.Id;
                        result.CurrencyName = currency.Name;
                    }
                    foreach (var nominal in Constants.COUPURE_NOMINALS)
                    {
                        coupureDetails.Add(new CoupureDetailDto
                        {
                            Id = Guid.NewGuid(),
                            CoupureId = id,
                            Nominal = nominal,
                            Count = 0
                        });
                    }
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.Message);
                    this.WriteLog(string.Format("({0}) {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, exception), DbConstants.LogTypeError);
                }
                return result;
            }
        }

        /// <summary>
        /// Saves the header and every line of the given source in one transaction, including lines
        /// whose count is zero. It returns false when the connection does not open or any step
        /// fails.
        /// </summary>
        public bool SetCoupure(CoupureDto header, BindingSource details)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                try
                {
                    using (new WaitCursor())
                    {
                        if (base.DbProvider.OpenConnection())
                        {
                            try
                            {
                                var tr = DbProvider.BeginTransaction();
                                var committed = false;
                                try
                                {
                                    header.CurrencyName = GetCurrencyName(header.CurrencyId);
                                    DbProvider.UpdateItem(DbConstants.CoupureForUpdate, header.Id, header, DataConverter.SetCoupureRowData);
                                    // The cast needs the source's List to be a BindingList of
                                    // CoupureDetailDto. Any other list throws, and the transaction
                                    // is rolled back.
                                    BindingList<CoupureDetailDto> items = (BindingList<CoupureDetailDto>)details.List;
                                    base.DbProvider.UpdateItems(DbConstants.CoupureDetailForUpdate, items, DataConverter.SetCoupureDetailRowData);
                                    tr.Commit();
                                    committed = true;
                                    DoOnDataModelChanged(UpdatableDataEntity.Coupure, header, false);
                                }
                                catch (Exception exception)
                                {
                                    // Nothing to roll back once committed.
                                    if (!committed) tr.Rollback();
                                    MessageBox.Show(exception.Message);
                                    this.WriteLog(string.Format("({0}) {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, exception), DbConstants.LogTypeError);
                                    return false;
                                }
                                finally
                                {
                                    tr.Dispose();
                                }
                            }
                            finally
                            {
                                base.DbProvider.CloseConnection();
                            }
                        }
                        else
                        {
                            // a database that cannot be opened saves nothing
                            return false;
                        }
                    }
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.Message);
                    this.WriteLog(string.Format("({0}) {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, exception), DbConstants.LogTypeError);
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Sales history of one product for one customer, filled straight from the query.
        /// </summary>
        public void FillSaleHistory(BindingSource source, int prodId, int custId)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                var prms = new Dictionary<string, object>() { { DbConstants.Prm_ProdId, prodId }, { DbConstants.Prm_CustId, custId } };
                GetItems(source, DbConstants.SaleHistory, prms, DataConverter.SaleHistoryRowToDto);
            }
        }

        /// <summary>
        /// History of one customer, row by row; no caches are involved.
        /// </summary>
        public void FillHistoryByCustomer(BindingSource source, int custId)
        {
            var prms = new Dictionary<string, object>() { { DbConstants.Prm_CustId, custId } };
            GetItems(source, DbConstants.HistoryByCustomer, prms, DataConverter.HistoryByCustomerRowToDto);
        }

        /// <summary>
        /// The same customer history, as grouped rows from a separate query.
        /// </summary>
        public void FillHistoryByCustomerGrouped(BindingSource source, int custId)
        {
            var prms = new Dictionary<string, object>() { { DbConstants.Prm_CustId, custId } };
            GetItems(source, DbConstants.HistoryByCustomerGrouped, prms, DataConverter.HistoryByCustomerGroupedRowToDto);
        }

        /// <summary>
        /// The note hints of conf DOC_NOTES (forDocument) or DOC_ITEM_NOTES, one menu item each.
        /// </summary>
        public void FillComments(Menu.MenuItemCollection menuItems, bool forDocument)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                try
                {
                    if (base.DbProvider.OpenConnection())
                    {
                        try
                        {
                            // Failures here are only logged, with no message box, so a failed load
                            // simply leaves the menu without the added items.
                            base.DbProvider.GetMenuItems(menuItems, forDocument ? DbConstants.GetDocumentComments : DbConstants.GetGoodsPositionComments, null);
                        }
                        finally
                        {
                            base.DbProvider.CloseConnection();
                        }
                    }
                }
                catch (Exception exception)
                {
                    this.WriteLog(string.Format("({0}) {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, exception), DbConstants.LogTypeError);
                }
            }
        }

        /// <summary>
        /// Line rows are deleted before the coupure row itself, in the order the statements are
        /// listed.
        /// </summary>
        public void DeleteCoupure(Guid id)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                DeleteItem(id, new string[] { DbConstants.DeleteCoupureDetails, DbConstants.DeleteCoupure }, UpdatableDataEntity.Coupure);
            }
        }

        /// <summary>
        /// Deletes a document together with its payments and lines, then drops its payments from
        /// the payments controller. After deleting a sale dated today, it reloads the product cache
        /// and raises OnReloadData.
        /// </summary>
        public void DeleteDoc(DocDto doc)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                using (new WaitCursor())
                {
                    // The entity sent to listeners matches the document type; an unlisted type is
                    // sent as None.
                    var mode = UpdatableDataEntity.None;
                    switch(doc.DocType)
                    {
                        case DocType.Request:
                            mode = UpdatableDataEntity.Request;
                            break;
                        case DocType.Sale:
                            mode = UpdatableDataEntity.Sale;
                            break;
                        case DocType.StorCheck:
                            mode = UpdatableDataEntity.StorCheck;
                            break;
                        case DocType.GoodsBack:
                            mode = UpdatableDataEntity.GoodsBack;
                            break;
                    }
                    // The statements run in list order: payments tied to the document, then its
                    // lines, then the document.
                    DeleteItem(doc.Id, new string[] { DbConstants.DeletePaymentByDoc, DbConstants.DeleteDocDetails, DbConstants.DeleteDoc }, mode);
                    var paymentsController = _appSession.ControllerManager.GetController<PaymentController>();
                    // The in-memory payment list is updated only when its controller exists and
                    // has been initialized.
                    if (paymentsController != null && paymentsController.Initialized)
                    {
                        paymentsController.RemoveRelatedPayments(doc.Id);
                    }
                    // Only a sale dated today reloads the product cache. Reloading replaces the cached
                    // items, so any unsaved document values on them are dropped.
                    if (doc.DocType == DocType.Sale && doc.DocDate.Date == DateTime.Today)
                    {
                        FillProdCache();
                        this.OnReloadData(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the payment row, then recomputes the paid amount of its debt and its customer's
        /// debt total from the database and the cache.
        /// </summary>
        public void DeletePayment(PaymentDto payment)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                DeleteItem(payment.Id, new string[] { DbConstants.DeletePayment }, UpdatableDataEntity.Payment);

                ReloadDebetPayedAndCustomerDebet(payment);
            }
        }

        /// <summary>
        /// Copies the product cache into the caller's source without querying; the source is
        /// cleared first.
        /// </summary>
        public void FillProd(BindingSource source)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                source.Clear();
                for (int i = 0; i < _prodCache.Count; i++)
                {
                    source.Add(_prodCache[i]);
                }
            }
        }

        /// <summary>
        /// Fills the picking list with cached products and the rests that apply to the document
        /// type. Requests read one storage's rest or the summed rest, and sales read the chosen
        /// storage minus pending sales. Stock checks and returns load no rests, so every RestCount
        /// is null.
        /// </summary>
        public void FillProdRestPodbor(DocType docType, int? storageId, BindingList<ProdRestDto> source)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                var rests = new List<RestDto>();
                string query = string.Empty;
                int storId = 0;
                var prms = default(Dictionary<string, object>);
                switch (docType)
                {
                    case DocType.Request:
                        // A request uses RestStorageId when the session has one and the summed
                        // query otherwise. For example, with no RestStorageId and DefaultStorageId
                        // 3, the summed query runs with storage 3 as its parameter.
                        query = _appSession.RestStorageId.HasValue ? DbConstants.ProdRestCurStor : DbConstants.ProdRestSumma;
                        storId = _appSession.RestStorageId.HasValue ? _appSession.RestStorageId.Value : _appSession.DefaultStorageId;
                        prms = new Dictionary<string, object> { { DbConstants.Prm_StorageId, storId } };
                        GetItems(rests, query, prms, DataConverter.RestRowToDtoSimple);
                        break;
                    case DocType.Sale:
                        // A sale without a storage loads no rests, and all products end with a
                        // null RestCount.
                        if (storageId.HasValue)
                        {
                            prms = new Dictionary<string, object> { { DbConstants.Prm_StorageId, storageId } };
                            GetItems(rests, DbConstants.ProdRestByStorage, prms, DataConverter.RestRowToDtoSimple);
                            if (rests != null && rests.Count > 0)
                            {
                                // get not completed sales
                                var salesByProd = new List<TotalDto>();
                                GetItems(salesByProd, DbConstants.NotCompletedSalesByStorage, prms, DataConverter.NotCompletedSalesRowToDto);

                                if (salesByProd != null && salesByProd.Count > 0)
                                {
                                    rests.Join(
                                        salesByProd,
                                        r => r.ProdId,
                                        t => t.IntId,
                                        (r, t) => new { r, t }).ToList()
                                        .ForEach(i =>
                                        {
                                            // The pending amount is subtracted per product: a rest
                                            // of 10 with 3 in not-completed sales shows 7, and a
                                            // rest of 2 with 5 pending shows −3.
                                            i.r.RestCount -= i.t.Total;
                                        });
                                }

                            }
                        }
                        break;
                    case DocType.StorCheck:
                        break;
                    case DocType.GoodsBack:
                        break;
                }

                source.Clear();
                // Every product's RestCount is cleared first, so a product missing from the rest
                // rows shows no rest rather than one from an earlier fill.
                var prodRests = this._prodCache.ToList();
                prodRests.ForEach(i => i.RestCount = null);
                if (rests != null && rests.Count > 0)
                {
                    prodRests.Join(
                        rests,
                        prod => prod.ProdId,
                        rest => rest.ProdId,
                        (prod, rest) => new { prod, rest }).ToList()
                        .ForEach(i =>
                        {
                            // When one product has several rest rows, the join applies them in
                            // turn and the last one stays.
                            i.prod.RestCount = i.rest.RestCount;
                        });
                }
                if (docType == DocType.Sale)
                {
                    // For a sale, only products with a non-zero rest, or already on the document
                    // (DocDetailId set), are offered. A negative rest left after subtracting
                    // not completed sales still shows, so the user can see the overdraw.
                    prodRests.Where(i => (i.RestCount.HasValue && i.RestCount.Value != 0) || i.DocDetailId.HasValue)
                        .ToList()
                        .ForEach(i => source.Add(i));
                }
                else
                {
                    // For requests, stock checks and returns, every cached product is offered,
                    // whether it has a rest or not.
                    for (int i = 0; i < prodRests.Count; i++)
                    {
                        source.Add(prodRests[i]);
                    }
                }

            }
        }

        /// <summary>
        /// Looks up the price that applies to a given quantity of one product. Both outputs stay
        /// null unless the query returns exactly one row, so no row and several rows both mean no
        /// price.
        /// </summary>
        public void GetPriceByCount(decimal count, int prodId, PayType payType, out decimal? price, out int? priceId)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                price = null;
                priceId = null;
                var prms = new Dictionary<string, object> { { DbConstants.Prm_ProdId, prodId }, { DbConstants.Prm_Count, count } };
                var items = new List<ProdPriceDto>();
                GetItems(items, DbConstants.ProdPriceByCount, prms, DataConverter.ProdPriceRowToDto);

                if (items != null && items.Count == 1)
                {
                    // Nal selects PriceNal; every other pay type takes PriceBnal.
                    price = payType == PayType.Nal ? items[0].PriceNal : items[0].PriceBnal;
                    priceId = items[0].Id;
                }
            }
        }

        /// <summary>
        /// Sets prices from one price list on the given products. Every product first loses its
        /// Price and DocPrice. With ByCountRange pricing no list is read, and all prices stay null.
        /// </summary>
        public void FillPricePodbor(string priceId, PayType payType, PriceType priceType, BindingList<ProdRestDto> source)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                var prodRests = source.ToList();
                prodRests.ForEach(i => { i.Price = null; i.DocPrice = null; });
                if (priceType != PriceType.ByCountRange)
                {
                    var prms = new Dictionary<string, object> { { DbConstants.Prm_PriceId, priceId }, { DbConstants.Prm_PriceType, priceType } };
                    var items = new BindingList<ProdPriceDto>();
                    GetItems(items, DbConstants.ProdPrices, prms, DataConverter.ProdPriceRowToDto);
                    if (items != null && items.Count > 0)
                    {
                        prodRests.Join(
                            items,
                            rest => rest.ProdId,
                            price => price.ProdId,
                            (rest, price) => new { rest, price }).ToList()
                            .ForEach(i =>
                            {
                                i.rest.Price = payType == PayType.Nal ? i.price.PriceNal : i.price.PriceBnal;
                                i.rest.PriceId = i.price.Id;
                                // DocPrice was cleared above, so it becomes this Price. If one
                                // product matches two price rows, Price and PriceId take the later
                                // row, while DocPrice keeps the first row's price.
                                i.rest.DocPrice = i.rest.DocPrice.HasValue ? i.rest.DocPrice.Value : i.rest.Price;
                                i.rest.Specification = i.price.Specification;
                            });
                    }
                }
            }
        }

        /// <summary>
        /// Loads one document's lines onto the cached products by ProdId. Every cached product's
        /// document fields are cleared first. Products listed on the document get the line's id,
        /// count, unit, weight, price and notes, and their unit names are then resolved.
        /// </summary>
        public void FillDocDetails(Guid docId, bool createNewId)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                var prms = new Dictionary<string, object> { { DbConstants.Prm_DocId, docId } };
                var docDetails = new BindingList<DocDetailDto>();
                GetItems(docDetails, DbConstants.DocDetails, prms, DataConverter.DocDetailRowToDto);
                var prodRests = this._prodCache.ToList();
                // Clearing every product first keeps lines from a previously opened document from
                // showing up on this one or being saved with it.
                prodRests.ForEach(i => i.ClearDocProps(true));
                if (docDetails != null && docDetails.Count > 0)
                {
                    prodRests.Join(
                        docDetails,
                        prod => prod.ProdId,
                        docDetail => docDetail.ProdId,
                        (prod, doc) => new { prod, doc }).ToList()
                        .ForEach(i =>
                        {
                            if (createNewId)
                            {
                                // With createNewId the loaded lines get fresh ids instead of the
                                // stored ones. A later SetDoc then writes them under new ids, not
                                // under the ids of the rows they were loaded from.
                                i.prod.DocDetailId = Guid.NewGuid();
                            }
                            else
                            {
                                i.prod.DocDetailId = i.doc.Id;
                            }
                            // Counts are rounded to three places with decimal.Round, which rounds
                            // halves to even: 1.2345 gives 1.234 and 1.2346 gives 1.235.
                            i.prod.DocCount = decimal.Round(i.doc.Count, 3);
                            i.prod.DocQuantity = i.doc.Quantity;
                            i.prod.DocUnitType = i.doc.UnitType;
                            i.prod.DocWeight = i.doc.Weight;
                            i.prod.DocPrice = i.doc.Price;
                            i.prod.DocPriceId = i.doc.PriceId;
                            i.prod.DocNotes = i.doc.Notes;
                            i.prod.DocOldCount = i.doc.OldCount;
                            i.prod.DocOldUnitType = i.doc.OldUnitType;
                            i.prod.DocOldCountDate = i.doc.OldCountDate;
                        });
                }
                // Unit names are resolved only when reference data is loaded; otherwise the name
                // fields keep their cleared values.
                if (this._refCache != null && this._refCache.Count > 0)
                {
                    for (int i = 0; i < prodRests.Count; i++)
                    {
                        prodRests[i].DocUnitTypeName = GetUnitTypeName(prodRests[i].DocUnitType);
                        prodRests[i].DocOldUnitTypeName = GetUnitTypeName(prodRests[i].DocOldUnitType);
                    }
                }
            }
        }

        /// <summary>
        /// Adds two reference views to the cached products without clearing them first. From the
        /// last request it takes the ordered and unloaded quantities, and from the stock check the
        /// counted rest. Products absent from a document keep whatever values they had before.
        /// </summary>
        public void FillDocDetailsWithStorCheckAndLastRequestData(Guid? lastRequestId, Guid? storCheckId)
        {
            var prms = default(Dictionary<string, object>);
            var docDetails = default(BindingList<DocDetailDto>);
            if (lastRequestId.HasValue)
            {
                prms = new Dictionary<string, object> { { DbConstants.Prm_DocId, lastRequestId.Value } };
                docDetails = new BindingList<DocDetailDto>();
                GetItems(docDetails, DbConstants.DocDetails, prms, DataConverter.DocDetailRowToDto);
                if (docDetails != null && docDetails.Count > 0)
                {
                    var prodRests = this._prodCache.ToList();
                    prodRests.Join(
                        docDetails,
                        prod => prod.ProdId,
                        docDetail => docDetail.ProdId,
                        (prod, doc) => new { prod, doc }).ToList()
                        .ForEach(i =>
                        {
                            // On the request line, OldCount and OldUnitType become the last
                            // ordered quantity, while Count and UnitType become the last unloaded
                            // quantity.
                            i.prod.LastOrderCnt = i.doc.OldCount;
                            i.prod.LastOrderUnitType = i.doc.OldUnitType;
                            i.prod.LastOrderUnitTypeName = GetUnitTypeName(i.prod.LastOrderUnitType);
                            i.prod.LastUnloadCnt = i.doc.Count;
                            i.prod.LastUnloadUnitType = i.doc.UnitType;
                            i.prod.LastUnloadUnitTypeName = GetUnitTypeName(i.prod.LastUnloadUnitType);
                        });
                }
            }

            if (storCheckId.HasValue)
            {
                prms = new Dictionary<string, object> { { DbConstants.Prm_DocId, storCheckId.Value } };
                docDetails = new BindingList<DocDetailDto>();
                GetItems(docDetails, DbConstants.DocDetails, prms, DataConverter.DocDetailRowToDto);
                if (docDetails != null && docDetails.Count > 0)
                {
                    var prodRests = this._prodCache.ToList();
                    prodRests.Join(
                        docDetails,
                        prod => prod.ProdId,
                        docDetail => docDetail.ProdId,
                        (prod, doc) => new { prod, doc }).ToList()
                        .ForEach(i =>
                        {
                            // The stock check's counted quantity and unit become the product's
                            // current rest.
                            i.prod.CurrentRest = i.doc.Count;
                            i.prod.CurrentRestUnitType = i.doc.UnitType;
                            i.prod.CurrentRestUnitTypeName = GetUnitTypeName(i.prod.CurrentRestUnitType);
                        });
                }
            }
        }

        /// <summary>
        /// Clears the document fields of every cached product, without the price preset that
        /// ClearRest adds.
        /// </summary>
        public void ClearDetails()
        {
            this._prodCache.ToList().ForEach(i => i.ClearDocProps(true));
        }

        /// <summary>
        /// Turns a cached product's document fields into a line of the given document. The
        /// product's DocDetailId becomes the line id, and a missing count or price becomes 0.
        /// </summary>
        private DocDetailDto CopyFromRestToDocDetail(ProdRestDto rest, Guid docId)
        {
            return new DocDetailDto
            {
                Id = rest.DocDetailId,
                DocId = docId,
                ProdId = rest.ProdId,
                Count = rest.DocCount.HasValue ? (decimal)rest.DocCount : 0,
                Quantity = rest.DocQuantity,
                UnitType = rest.DocUnitType,
                Weight = rest.DocWeight,
                Price = rest.DocPrice.HasValue ? (decimal)rest.DocPrice : 0,
                PriceId = rest.DocPriceId,
                Notes = rest.DocNotes,
                OldCount = rest.DocOldCount,
                OldUnitType = rest.DocOldUnitType,
                OldCountDate = rest.DocOldCountDate
            };
        }

        /// <summary>
        /// Clears the document fields of every cached product and presets DocPrice to the current
        /// Price. A new line then starts at the list price, or at null when no price is loaded.
        /// </summary>
        public void ClearRest()
        {
            for (int i = 0; i < _prodCache.Count; i++)
            {
                var item = _prodCache[i];
                item.ClearDocProps(true);
                item.DocPrice = item.Price;
            }
        }

        /// <summary>
        /// Reloads the product groups; the cache is cleared first, so a failed load leaves it
        /// empty. Errors are shown and logged.
        /// </summary>
        private void FillProdGroups()
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                try
                {
                    _prodGroupCache.Clear();
                    if (base.DbProvider.OpenConnection())
                    {
                        try
                        {
                            GetItems(_prodGroupCache, DbConstants.ProdGroups, null, DataConverter.ProdGroupRowToDto);
                        }
                        finally
                        {
                            base.DbProvider.CloseConnection();
                        }
                    }
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.Message);
                    this.WriteLog(string.Format("({0}) {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, exception), DbConstants.LogTypeError);
                }
            }
        }

        /// <summary>
        /// OrderBy is evaluated lazily, so a caller that enumerates later sees the cache as it
        /// stands then, for example after a reload.
        /// </summary>
        public IEnumerable<ProductGroupDto> GetProdGroups()
        {
            return _prodGroupCache.OrderBy(i => i.Name);
        }

        /// <summary>
        /// Writes one GPS record by its id in a transaction, rolling back and logging on failure.
        /// The result is true on every path.
        /// </summary>
        public bool SetGps(GpsDto gps)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                try
                {
                    if (base.DbProvider.OpenConnection())
                    {
                        try
                        {
                            var tr = DbProvider.BeginTransaction();
                            try
                            {
                                DbProvider.UpdateItem(DbConstants.GpsForUpdate, gps.Id, gps, DataConverter.SetGpsRowData);
                                tr.Commit();
                            }
                            catch (Exception exception)
                            {
                                tr.Rollback();
                                MessageBox.Show(exception.Message);
                                this.WriteLog(string.Format("({0}) {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, exception), DbConstants.LogTypeError);
                            }
                            finally
                            {
                                tr.Dispose();
                            }
                        }
                        finally
                        {
                            base.DbProvider.CloseConnection();
                        }
                    }
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.Message);
                    this.WriteLog(string.Format("({0}) {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, exception), DbConstants.LogTypeError);
                }
                return true;
            }
        }

        /// <summary>
        /// Rebuilds a date filter list: an all-dates row, then one row per date the query returns
        /// from its "dt_value" column, and the row for today becomes current. Binding updates are
        /// suspended while the rows are built.
        /// </summary>
        private void FillDates(BindingSource source, string selectSql, Dictionary<string, object> prms)
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                int idx = -1;
                source.DisableControls();
                try
                {
                    source.Clear();
                    if (base.DbProvider.OpenConnection())
                    {
                        try
                        {
                            // The all-dates row is added only after the connection opens, so a
                            // failed open leaves the list empty.
                            source.Add(new DatesDto() { Description = "Все", DateType = DatesType.All });
                            var dt = base.DbProvider.GetItems(selectSql, prms);
                            if (dt != null)
                            {
                                for (int i = 0; i < dt.Rows.Count; i++)
                                {
                                    var row = dt.Rows[i];
                                    var dateValue = (DateTime)row["dt_value"];
                                    // The day name table is indexed by DayOfWeek, 0 for Sunday to
                                    // 6 for Saturday, so it must hold seven entries in that order.
                                    var dayName = Constants.DAY_NAMES_BY_DAY_OF_WEEK[(int)dateValue.DayOfWeek];
                                    // The description is the day and month followed by the day
                                    // name: a date of 5 March gives "05.03" and that day's name.
                                    // The stored Date drops the time part.
                                    var dto = new DatesDto() { Date = dateValue.Date, DateType = DatesType.ByDate, Description = string.Format("{0:dd.MM} {1}", dateValue, dayName) };
                                    source.Add(dto);
                                    // Dates are compared without time, so only today's row is
                                    // selected. When several rows are today, the last one wins,
                                    // and with no such row the position stays where Clear left it.
                                    if (dto.Date == DateTime.Today)
                                    {
                                        idx = source.Count - 1;
                                    }
                                }
                            }
                        }
                        finally
                        {
                            base.DbProvider.CloseConnection();
                        }
                    }
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.Message);
                    this.WriteLog(string.Format("({0}) {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, exception), DbConstants.LogTypeError);
                }
                finally
                {
                    source.EnableControls();
                }
                if (idx != -1)
                {
                    source.Position = idx;
                }
            }
        }

        /// <summary>
        /// Returns the first column of every row as text. The list is empty when the connection
        /// does not open.
        /// </summary>
        public IEnumerable<string> GetAppProblems()
        {
            using (StopwatchHelper stopwatchHelper = new StopwatchHelper(System.Reflection.MethodInfo.GetCurrentMethod().Name))
            {
                var res = new List<string>();
                if (DbProvider.OpenConnection())
                {
                    try
                    {
                        var dt = DbProvider.GetItems(DbConstants.AppProblems, null);
                        foreach (DataRow row in dt.Rows)
                        {
                            res.Add(row[0].ToString());
                        }
                    }
                    finally
                    {
                        DbProvider.CloseConnection();
                    }
                }

                return res;
            }
        }

        /// <summary>
        /// Logs under the problem type rather than the error type, through the same
        /// database-or-file path.
        /// </summary>
        public void WriteProblems(string error)
        {
            WriteLog(error, DbConstants.LogTypeProblem);
        }

        /// <summary>
        /// Logs under the error type, as the catch blocks in this class do.
        /// </summary>
        public void WriteLog(string error)
        {
            WriteLog(error, DbConstants.LogTypeError);
        }

        /// <summary>
        /// Writes one log entry to the database, or to the local file when that fails. Messages
        /// longer than 250 characters are cut to their first 250. Exceptions are swallowed, so
        /// logging never throws to the caller.
        /// </summary>
        public void WriteLog(string message, string type)
        {
            try
            {
                if (message.Length > 250)
                {
                    message = message.Substring(0, 250);
                }
                var id = Guid.NewGuid().ToString();
                // The time is formatted in the current culture, and WriteLogToDb parses it back
                // with DateTime.Parse in the same culture.
                var dt = DateTime.Now.ToString();
                // Entries are joined as id;type;time;message. The split in WriteLogToDb depends on
                // exactly this order and separator.
                var logStr = string.Join(";", new[] { id, type, dt, message });
                if (!WriteLogToDb(logStr))
                {
                    WriteLogToFile(logStr);
                }
            }
            catch { }
        }

        /// <summary>
        /// Inserts one log line into the database and returns whether it was stored. A connection
        /// that does not open, a malformed line or a failed insert all give false, and the
        /// connection is closed after every attempt.
        /// </summary>
        private bool WriteLogToDb(string logStr)
        {
            try
            {
                if (!base.DbProvider.OpenConnection())
                    return false;
                try
                {
                    // The line is "id;type;time;message" as WriteLog joins it; the message may
                    // itself hold ';'.
                    var fields = logStr.Split(new[] { ';' }, 4);
                    using (var cmd = base.DbProvider.GetCommand(DbConstants.SetLog))
                    {
                        // The first field must be a Guid and the third a parsable time. Otherwise
                        // the parse throws, and the catch turns it into false.
                        base.DbProvider.AddParameter(cmd, "@id", new Guid(fields[0]));
                        base.DbProvider.AddParameter(cmd, "@type_id", fields[1]);
                        base.DbProvider.AddParameter(cmd, "@dt_log", DateTime.Parse(fields[2]));
                        base.DbProvider.AddParameter(cmd, "@msg", fields[3]);
                        cmd.ExecuteNonQuery();
                    }
                    return true;
                }
                finally
                {
                    base.DbProvider.CloseConnection();
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Appends to the fixed exceptions log file, the one LoadLogsFromFileToDb replays.
        /// </summary>
        private void WriteLogToFile(string logStr)
        {
            WriteLogToFile(DbHelper.LOG_FILE_NAME, logStr);
        }

        /// <summary>
        /// Appends one line to a file in the log folder under the application path, creating the
        /// folder when missing. Any failure is swallowed, so the entry is then lost.
        /// </summary>
        private void WriteLogToFile(string fileName, string logStr)
        {
            try
            {
                var logsPath = Path.Combine(this._appSession.AppPath, DbHelper.LOG_FILES_FOLDER);
                if (!Directory.Exists(logsPath))
                {
                    Directory.CreateDirectory(logsPath);
                }
                logsPath = Path.Combine(logsPath, fileName);
                using (var stream = File.Open(logsPath, FileMode.Append))
                {
                    // The writer is flushed before the stream is disposed, so the line reaches the
                    // file.
                    var sw = new StreamWriter(stream);
                    // Line breaks become spaces so that each entry stays a single line;
                    // LoadLogsFromFileToDb reads the file one line per entry.
                    logStr = logStr.Replace("\r\n", " ").Replace("\r", " ").Replace("\n", " ");
                    sw.WriteLine(logStr);
                    sw.Flush();
                }
            }
            catch { }
        }

        /// <summary>
        /// Replays the local log file into the database line by line and deletes the file only
        /// after every line is stored. The first failed line stops the replay and keeps the file,
        /// so lines already stored are sent again on the next run.
        /// </summary>
        public void LoadLogsFromFileToDb()
        {
            try
            {
                var logsPath = Path.Combine(this._appSession.AppPath, DbHelper.LOG_FILES_FOLDER);
                logsPath = Path.Combine(logsPath, LOG_FILE_NAME);
                if (File.Exists(logsPath))
                {
                    using (StreamReader sr = File.OpenText(logsPath))
                    {
                        while (!sr.EndOfStream)
                        {
                            var str = sr.ReadLine();
                            if (!WriteLogToDb(str))
                                return;
                        }
                    }
                    File.Delete(logsPath);
                }
            }
            catch { }
        }
        #endregion

        /// <summary>
        /// File name of the fallback log, inside the log folder under the application path.
        /// </summary>
        private const string LOG_FILE_NAME = @"exceptions.log";
        /// <summary>
        /// Folder under the application path that holds the fallback log file.
        /// </summary>
        private const string LOG_FILES_FOLDER = @"Exceptions";

        /// <summary>
        /// Set once in the constructor; session data used for connection settings, defaults, paths
        /// and controllers.
        /// </summary>
        private readonly AppSession _appSession;

        /// <summary>
        /// All debts, with paid amounts and names filled in by FillCustomerAndDebetCache. Customer
        /// and route debt totals are summed from this list.
        /// </summary>
        private BindingList<DebetDto> _debetCache;
        /// <summary>
        /// All customer rows, including firms and storages; name lookups, AutoCompleteCustomers and
        /// FillCustomers read from here.
        /// </summary>
        private BindingList<CustomerDto> _customerCache;
        /// <summary>
        /// Every reference row before it is sorted into the typed BindingSources; FillDocDetails
        /// checks it to decide whether unit names can be resolved.
        /// </summary>
        private BindingList<ShortSimpleDictionaryDto> _refCache;
        /// <summary>
        /// Cached products with rests and prices. Their Doc* fields hold the open document's lines,
        /// which SetDoc saves, and the picking lists hand out these same items.
        /// </summary>
        private BindingList<ProdRestDto> _prodCache;
        /// <summary>
        /// Product groups, read through GetProdGroups ordered by name.
        /// </summary>
        private List<ProductGroupDto> _prodGroupCache;

        /// <summary>
        /// Guards Init so that its caches and BindingSources are created only once.
        /// </summary>
        private bool _initialized = false;
        #region "Properties"
        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check. Raised after a
        /// successful reload and after deleting a sale dated today.
        /// </summary>
        public event EventHandler OnReloadData = delegate { };

        /// <summary>
        /// Raised by ReinitData when the database fails validation and the caches stay empty.
        /// </summary>
        public event EventHandler OnResetData = delegate { };

        /// <summary>
        /// Customers of type Firma; new documents and payments take the first one as their firm.
        /// </summary>
        public BindingSource Firms { get; private set; }

        /// <summary>
        /// Payment type entries; NewDoc takes the one flagged default.
        /// </summary>
        public BindingSource PayTypes { get; private set; }

        /// <summary>
        /// Delivery type entries; NewDoc takes the one flagged default.
        /// </summary>
        public BindingSource DeliveryTypes { get; private set; }

        /// <summary>
        /// Currency entries, used for currency names and as the default currency of new payments
        /// and coupures.
        /// </summary>
        public BindingSource Currencies { get; private set; }

        /// <summary>
        /// Unit type entries, used by GetUnitTypeName.
        /// </summary>
        public BindingSource UnitTypes { get; private set; }

        /// <summary>
        /// Tax type entries; NewDoc takes the one flagged default.
        /// </summary>
        public BindingSource TaxTypes { get; private set; }

        /// <summary>
        /// Price categories; with ByCategory pricing, NewDoc takes the one flagged default.
        /// </summary>
        public BindingSource PriceCategories { get; private set; }

        /// <summary>
        /// Customers of type Storage, used by GetStorageName for rest lists.
        /// </summary>
        public BindingSource Storages { get; private set; }
        #endregion
    }
}
