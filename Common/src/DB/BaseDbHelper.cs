/*
 * Base for database helpers that read rows into lists and delete records through a BaseDbProvider,
 * which must be set before use. Reads open the provider connection, convert each DataTable row
 * with a caller-supplied RowToDto delegate and then close the connection. The BindingSource
 * overloads wrap this in suspended binding so controls refresh once. Deletes run all their queries
 * in one transaction and, after commit, raise OnDataModelChanged so subscribers can update their
 * lists. Errors are shown in a message box and are not thrown to callers.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using Common.Classes;
using System.Collections;
using Common.DB;
using Common.Controls;
using System.Linq;

namespace Common.DB
{
    public class BaseDbHelper
    {
        #region events

        public event EventHandler<DataEventArgs> OnDataModelChanged;

        /// <summary>
        /// For deletes the raw id is passed as dto.
        /// </summary>
        protected void DoOnDataModelChanged(UpdatableDataEntity entity, object dto, bool delete)
        {
            if (OnDataModelChanged != null)
            {
                OnDataModelChanged(this, new DataEventArgs() { Entity = entity, Dto = dto, IsDeleted = delete });
            }
        }
        #endregion

        #region properties

        public BaseDbProvider DbProvider { get; protected set; }
        
        #endregion

        #region methods

        /// <summary>
        /// Has an event-handler signature and only forwards to SyncCompleted, an empty hook for
        /// subclasses.
        /// </summary>
        public void DataSyncComplete(object sender, EventArgs e)
        {
            SyncCompleted();
        }
        
        protected virtual void SyncCompleted()
        {
        }

        protected void ValidateDatabase(string connectionString, string validationQuery, int tablesCount)
        {
            DbProvider.Validate(connectionString, validationQuery, tablesCount);
        }

        public bool IsDatabaseValid
        {
            get
            {
                return DbProvider.IsValid;
            }
        }

        /// <summary>
        /// The list is cleared and refilled while binding is suspended, and binding resumes even if
        /// the read throws.
        /// </summary>
        protected void GetItems<T, Order>(BindingSource dataSource, string query, Dictionary<string, object> prms, RowToDto<T> converter, Func<T, Order> orderPredicate)
        {
            dataSource.DisableControls();
            try
            {
                dataSource.Clear();
                GetItems(dataSource.List, query, prms, converter, orderPredicate);
            }
            finally
            {
                dataSource.EnableControls();
            }
        }

        /// <summary>
        /// Rows are read into a temporary typed list and added in ascending orderPredicate order.
        /// OrderBy is stable, so rows with equal keys keep their query order.
        /// </summary>
        protected void GetItems<T, Order>(IList dataSource, string query, Dictionary<string, object> prms, RowToDto<T> converter, Func<T, Order> orderPredicate)
        {
            dataSource.Clear();
            var list = new List<T>();
            GetItems(list, query, prms, converter);
            foreach (var item in list.OrderBy(orderPredicate))
            {
                dataSource.Add(item);
            }
        }


        protected void GetItems<T>(BindingSource dataSource, string query, Dictionary<string, object> prms, RowToDto<T> converter)
        {
            dataSource.DisableControls();
            try
            {
                dataSource.Clear();
                // The BindingSource must hold a list that implements IList<T>, such as the typed
                // list created from a Type data source.
                GetItems(dataSource.List as IList<T>, query, prms, converter);
            }
            finally
            {
                dataSource.EnableControls();
            }
        }


        protected void GetItems<T>(IList<T> list, string query, Dictionary<string, object> prms, RowToDto<T> converter)
        {
            try
            {

                list.Clear();
                // When OpenConnection returns false, the list stays empty and no message is shown.
                if (DbProvider.OpenConnection())
                {
                    try
                    {
                        var table = DbProvider.GetItems(query, prms);
                        ConvertRowToDto(list, table, converter);
                    }
                    finally
                    {
                        // Runs even if the query or the conversion throws, so the provider's open
                        // count drops back.
                        DbProvider.CloseConnection();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is shown cut to 50 characters, and the list keeps whatever rows were
                // added before it.
                MessageBox.Show(ex.Message.CutString(50));
            }
        }


        /// <summary>
        /// All queries run with the same id in one transaction. Either all succeed and commit, or
        /// the first failure rolls back, is rethrown and ends in the outer message box.
        /// UpdatableDataEntity.None suppresses the notification.
        /// </summary>
        protected void DeleteItem(object id, string[] queries, UpdatableDataEntity entity)
        {
            try
            {
                if (DbProvider.OpenConnection())
                {
                    try
                    {
                        using (var trans = DbProvider.BeginTransaction())
                        {
                            try
                            {
                                foreach (var query in queries)
                                {
                                    DbProvider.DeleteItem(query, id);
                                }
                                trans.Commit();
                                if (entity != UpdatableDataEntity.None)
                                {
                                    DoOnDataModelChanged(entity, id, true);
                                }
                            }
                            catch
                            {
                                trans.Rollback();
                                throw;
                            }
                        }
                    }
                    finally
                    {
                        DbProvider.CloseConnection();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        /// <summary>
        /// A null table adds nothing. Rows are appended in table order, and the list is not cleared
        /// here.
        /// </summary>
        protected void ConvertRowToDto<T>(IList<T> list, DataTable table, RowToDto<T> converter)
        {
            if (table != null)
            {
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    DataRow row = table.Rows[i];
                    list.Add(converter(row));
                }
            }
        }

        #endregion
    }
}
