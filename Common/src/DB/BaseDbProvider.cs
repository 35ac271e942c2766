/*
 * Abstract base for database access: subclasses supply commands, parameters, data adapters,
 * command builders and connection handling, and this class builds deletes, reads and single-row
 * upserts on top of them. Reads copy a DbDataReader into a DataTable or into WinForms menu items.
 * Writes select a row by id, reuse it or append a new one, let a caller delegate fill it, and send
 * it back through commands from a DbCommandBuilder. Only the read methods check IsValid, which
 * starts false and can be set only by subclasses.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

using Common.Classes;

using System.Windows.Forms;

namespace Common.DB {
    public abstract class BaseDbProvider {

        protected string _connectionString = null;

        /// <summary>
        /// GetItems, GetMenuItems and through them GetItem return null or do nothing while this is
        /// false; the delete and update methods do not check it.
        /// </summary>
        public bool IsValid { get; protected set; }

        public BaseDbProvider() {
            this.IsValid = false;
        }

        /// <summary>
        /// Wraps the id in a one-entry dictionary under DbConstants.Prm_Id, so deleteByIdSql must
        /// use that parameter name.
        /// </summary>
        public void DeleteItem(string deleteByIdSql, object id) {
            Dictionary<string, object> prms = new Dictionary<string, object>();
            prms.Add(DbConstants.Prm_Id, id);
            DeleteItem(deleteByIdSql, prms);
        }

        /// <summary>
        /// Each dictionary entry becomes a parameter through the subclass AddParameter; a null
        /// dictionary runs the SQL with no parameters.
        /// </summary>
        public void DeleteItem(string deleteByIdSql, Dictionary<string, object> prms) {
            using (DbCommand command = GetCommand(deleteByIdSql)) {
                #region Add Parameters
                if (prms != null) {
                    foreach (string key in prms.Keys) {
                        AddParameter(command, key, prms[key]);
                    }
                }
                #endregion

                command.ExecuteNonQuery();
            }
        }

        #region DataAdapter
        /// <summary>
        /// Upsert: if the select by id returns rows, only the first is edited and becomes Modified;
        /// otherwise a new row is appended as Added, so Update issues an UPDATE or an INSERT
        /// accordingly.
        /// </summary>
        public void UpdateItem<T>(string selectByIdSql, object id, T item, SetRowData<T> fillRowHandler) {
            using (DbDataAdapter adapter = GetDataAdapter(selectByIdSql)) {
                using (DbCommandBuilder builder = GetCommandBuilder(adapter)) {
                    AddParameter(adapter.SelectCommand, DbConstants.Prm_Id, id);

                    DataTable tbl = new DataTable();
                    adapter.Fill(tbl);

                    // OverwriteChanges makes the generated UPDATE and DELETE match on key columns
                    // only, not on original values, and SetAllValues false makes UPDATE set only
                    // the columns whose values changed.
                    builder.ConflictOption = ConflictOption.OverwriteChanges;
                    builder.SetAllValues = false;
                    adapter.InsertCommand = builder.GetInsertCommand();
                    adapter.UpdateCommand = builder.GetUpdateCommand();
                    adapter.DeleteCommand = builder.GetDeleteCommand();

                    DataRow dr;
                    if (tbl.Rows.Count > 0) {
                        dr = tbl.Rows[0];
                    } else {
                        dr = tbl.NewRow();
                        tbl.Rows.Add(dr);
                    }
                    fillRowHandler(item, dr);

                    adapter.Update(tbl);

                }
            }
        }

        /// <summary>
        /// Runs the single-item upsert for every item while reusing one adapter, one set of
        /// generated commands and one table.
        /// </summary>
        public void UpdateItems<T>(string selectByIdSql, IEnumerable<T> items, SetRowData<T> fillRowHandler) where T : IEditableDto {
            using (DbDataAdapter adapter = GetDataAdapter(selectByIdSql)) {
                using (DbCommandBuilder builder = GetCommandBuilder(adapter)) {
                    DataTable tbl = new DataTable();

                    #region SelectCommand - Prepare statement
                    // Adds the id parameter once with no value; the loop then sets it through
                    // Parameters[0], so it must be the select command's first parameter.
                    AddParameter(adapter.SelectCommand, DbConstants.Prm_Id, null);
                    #endregion

                    builder.ConflictOption = ConflictOption.OverwriteChanges;
                    builder.SetAllValues = false;
                    adapter.InsertCommand = builder.GetInsertCommand();
                    adapter.UpdateCommand = builder.GetUpdateCommand();
                    adapter.DeleteCommand = builder.GetDeleteCommand();

                    foreach (T item in items) {
                        adapter.SelectCommand.Parameters[0].Value = item.GetId();
                        // Fill appends to whatever the table already holds, which is why the table
                        // is cleared after each item.
                        adapter.Fill(tbl);

                        DataRow dr;
                        if (tbl.Rows.Count > 0) {
                            dr = tbl.Rows[0];
                        } else {
                            dr = tbl.NewRow();
                            tbl.Rows.Add(dr);
                        }
                        fillRowHandler(item, dr);

                        adapter.Update(tbl);
                        // Without this, Rows[0] would stay the previous item's row. For example,
                        // after item 1 is saved, the table is emptied, so Fill for item 2 leaves
                        // either item 2's row or no row, and in that case a new one is added.
                        tbl.Clear();
                    }
                }
            }
        }

        public abstract DbCommandBuilder GetCommandBuilder(DbDataAdapter adapter);
        public abstract DbDataAdapter GetDataAdapter(string sql);
        #endregion

        #region DataReader
        /// <summary>
        /// Same one-entry wrapping as the id overload of DeleteItem.
        /// </summary>
        public DataRow GetItem(string selectSql, object id) {
            Dictionary<string, object> prms = new Dictionary<string, object>();
            prms.Add(DbConstants.Prm_Id, id);
            return GetItem(selectSql, prms);
        }

        /// <summary>
        /// Returns null both when the provider is invalid and when the query finds no rows.
        /// </summary>
        public DataRow GetItem(string selectSql, Dictionary<string, object> prms) {
            DataRow retVal = null;
            DataTable tbl = GetItems(selectSql, prms);
            if (tbl != null) {
                if (tbl.Rows.Count > 0) {
                    retVal = tbl.Rows[0];
                }
            }
            return retVal;
        }

        /// <summary>
        /// Builds the table by hand: columns come from the reader's names and field types, and each
        /// row is copied through GetValues into ItemArray. A query with no rows gives an empty
        /// table with columns.
        /// </summary>
        public DataTable GetItems(string selectSql, Dictionary<string, object> prms) {
            if (!this.IsValid)
                return null;

            DataTable tbl = null;
            DbCommand command = GetCommand(selectSql);
            try {
                #region Add Parameters
                if (prms != null) {
                    foreach (string key in prms.Keys) {
                        AddParameter(command, key, prms[key]);
                    }
                }
                #endregion

                DbDataReader dataReader = command.ExecuteReader();
                if (dataReader != null) {
                    tbl = new DataTable();
                    int fieldsCount = dataReader.FieldCount;
                    for (int i = 0; i < fieldsCount; i++) {
                        DataColumn column = new DataColumn(dataReader.GetName(i), dataReader.GetFieldType(i));
                        tbl.Columns.Add(column);
                    }
                    try {
                        while (dataReader.Read()) {
                            DataRow dr = tbl.NewRow();
                            object[] items = new object[fieldsCount];
                            dataReader.GetValues(items);
                            dr.ItemArray = items;
                            tbl.Rows.Add(dr);
                        }
                    } finally {
                        dataReader.Close();
                    }
                }
            } finally {
                // The command is disposed even if adding parameters, executing or reading throws.
                if (command != null) command.Dispose();
            }
            return tbl;
        }

        /// <summary>
        /// Appends one MenuItem per row to the given collection without clearing it first; the
        /// query must return a column named value.
        /// </summary>
        public void GetMenuItems(Menu.MenuItemCollection menuItems, string selectSql, Dictionary<string, object> prms) {
            if (!this.IsValid)
                return;


            using (DbCommand command = GetCommand(selectSql)) {
                #region Add Parameters
                if (prms != null) {
                    foreach (string key in prms.Keys) {
                        AddParameter(command, key, prms[key]);
                    }
                }
                #endregion Add Parameters

                DbDataReader dataReader = command.ExecuteReader();
                if (dataReader != null) {
                    try {
                        while (dataReader.Read()) {
                            MenuItem menuItem = new MenuItem();
                            // The as cast turns DBNull or any non-string value into null, so such
                            // rows get an empty text.
                            menuItem.Text = dataReader["value"] as string ?? string.Empty;

                            menuItems.Add(menuItem);
                        }
                    } finally {
                        dataReader.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Every read and delete here goes through these two members; the parameter naming
        /// convention is left to the subclass.
        /// </summary>
        public abstract DbCommand GetCommand(string sql);
        public abstract void AddParameter(DbCommand command, string name, object value);
        #endregion DataReader

        /// <summary>
        /// Neither transactions nor opening and closing the connection are handled by this class;
        /// the read, delete and update methods call none of these members.
        /// </summary>
        public abstract DbTransaction BeginTransaction();
        public abstract bool OpenConnection();
        public abstract void CloseConnection();
        public abstract void Validate(string connectionString, string validationQuery, int tablesCount);
        public abstract void DisposeConnection();
    }
}
