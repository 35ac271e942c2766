// Stands in for SQL Server Compact's SqlCeDataAdapter and SqlCeCommandBuilder; the commands they
// run are SqlCeCommands, so the work goes to SQLite (Mono.Data.Sqlite). The builder makes the
// insert/update/delete commands of a table keyed on its primary key (or unique index).
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeDataAdapter : DbDataAdapter
    {
        private static readonly object RowUpdatingKey = new object();

        public SqlCeDataAdapter(string selectCommandText, SqlCeConnection selectConnection)
        {
            SelectCommand = new SqlCeCommand(selectCommandText, selectConnection);
        }

        public event EventHandler<RowUpdatingEventArgs> RowUpdating
        {
            add { Events.AddHandler(RowUpdatingKey, value); }
            remove { Events.RemoveHandler(RowUpdatingKey, value); }
        }

        protected override void OnRowUpdating(RowUpdatingEventArgs value)
        {
            var handler = Events[RowUpdatingKey] as EventHandler<RowUpdatingEventArgs>;
            if (handler != null)
            {
                handler(this, value);
            }
        }
    }

    public sealed class SqlCeCommandBuilder : DbCommandBuilder
    {
        public SqlCeCommandBuilder(SqlCeDataAdapter adapter)
        {
            QuotePrefix = "[";
            QuoteSuffix = "]";
            DataAdapter = adapter;
        }

        protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause)
        {
            parameter.DbType = (DbType)row[SchemaTableColumn.ProviderType];
        }

        protected override string GetParameterName(int parameterOrdinal)
        {
            return "@p" + parameterOrdinal;
        }

        protected override string GetParameterName(string parameterName)
        {
            return "@" + parameterName;
        }

        protected override string GetParameterPlaceholder(int parameterOrdinal)
        {
            return GetParameterName(parameterOrdinal);
        }

        /// <summary>The builder remakes each row's command as the adapter updates it, so an
        /// update sets only the changed columns (SetAllValues = false).</summary>
        protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
        {
            if (adapter == DataAdapter)
            {
                ((SqlCeDataAdapter)adapter).RowUpdating -= OnRowUpdating;
            }
            else
            {
                ((SqlCeDataAdapter)adapter).RowUpdating += OnRowUpdating;
            }
        }

        private void OnRowUpdating(object sender, RowUpdatingEventArgs e)
        {
            RowUpdatingHandler(e);
        }

        /// <summary>With a key present, SQLite's unique flags are cleared so that the WHERE
        /// clause is built from the key alone.</summary>
        protected override DataTable GetSchemaTable(DbCommand sourceCommand)
        {
            using (var reader = sourceCommand.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo))
            {
                var schema = reader.GetSchemaTable();
                var hasKey = false;
                foreach (DataRow row in schema.Rows)
                {
                    hasKey |= row[SchemaTableColumn.IsKey] is bool && (bool)row[SchemaTableColumn.IsKey];
                }
                if (hasKey)
                {
                    foreach (DataRow row in schema.Rows)
                    {
                        row[SchemaTableColumn.IsUnique] = false;
                    }
                }
                return schema;
            }
        }
    }
}
