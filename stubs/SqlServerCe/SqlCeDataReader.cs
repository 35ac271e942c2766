// Stands in for SQL Server Compact's SqlCeDataReader over Mono.Data.Sqlite's reader. Columns of
// declared type keep the CLR type SQLite's declared type gives (smallint -> Int16, numeric ->
// Decimal, uniqueidentifier -> Guid, ...); expression columns, which SQLite types by the value,
// get the type SQL CE gives them (SqlCeDialect).
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeDataReader : DbDataReader
    {
        private readonly SqliteDataReader _inner;
        private readonly Dictionary<string, Type> _columnTypes;

        internal SqlCeDataReader(SqliteDataReader inner, Dictionary<string, Type> columnTypes)
        {
            _inner = inner;
            _columnTypes = columnTypes;
        }

        private Type ColumnType(int ordinal)
        {
            Type type;
            return _columnTypes.TryGetValue(_inner.GetName(ordinal), out type) ? type : null;
        }

        public override Type GetFieldType(int ordinal)
        {
            return ColumnType(ordinal) ?? _inner.GetFieldType(ordinal);
        }

        public override object GetValue(int ordinal)
        {
            var value = _inner.GetValue(ordinal);
            var type = ColumnType(ordinal);
            if (type == null || value == DBNull.Value || value.GetType() == type)
            {
                return value;
            }
            if (type == typeof(DateTime))
            {
                return DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        public override int GetValues(object[] values)
        {
            var count = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < count; i++)
            {
                values[i] = GetValue(i);
            }
            return count;
        }

        public override bool Read()
        {
            try
            {
                return _inner.Read();
            }
            catch (SqliteException e)
            {
                throw SqlCeException.From(e);
            }
        }

        public override bool NextResult() { return _inner.NextResult(); }

        public override void Close() { _inner.Close(); }

        /// <summary>
        /// Comes from Mono.Data.Sqlite, so its rows describe the SQLite columns rather than SQL
        /// Server Compact's schema, and it does not use the column types that GetFieldType and
        /// GetValue apply.
        /// </summary>
        public override DataTable GetSchemaTable() { return _inner.GetSchemaTable(); }

        public override int FieldCount { get { return _inner.FieldCount; } }

        public override bool HasRows { get { return _inner.HasRows; } }

        public override bool IsClosed { get { return _inner.IsClosed; } }

        public override int RecordsAffected { get { return _inner.RecordsAffected; } }

        public override int Depth { get { return _inner.Depth; } }

        public override object this[int ordinal] { get { return GetValue(ordinal); } }

        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }

        public override string GetName(int ordinal) { return _inner.GetName(ordinal); }

        public override int GetOrdinal(string name) { return _inner.GetOrdinal(name); }

        /// <summary>
        /// Gives the type name SQLite reports for the column, not SQL Server Compact's own type
        /// name, and it ignores the types given to expression columns.
        /// </summary>
        public override string GetDataTypeName(int ordinal) { return _inner.GetDataTypeName(ordinal); }

        public override bool IsDBNull(int ordinal) { return _inner.IsDBNull(ordinal); }

        public override bool GetBoolean(int ordinal) { return Convert.ToBoolean(GetValue(ordinal)); }

        public override byte GetByte(int ordinal) { return Convert.ToByte(GetValue(ordinal)); }

        public override char GetChar(int ordinal) { return Convert.ToChar(GetValue(ordinal)); }

        public override short GetInt16(int ordinal) { return Convert.ToInt16(GetValue(ordinal)); }

        public override int GetInt32(int ordinal) { return Convert.ToInt32(GetValue(ordinal)); }

        public override long GetInt64(int ordinal) { return Convert.ToInt64(GetValue(ordinal)); }

        public override float GetFloat(int ordinal) { return Convert.ToSingle(GetValue(ordinal)); }

        public override double GetDouble(int ordinal) { return Convert.ToDouble(GetValue(ordinal)); }

        public override decimal GetDecimal(int ordinal) { return Convert.ToDecimal(GetValue(ordinal)); }

        public override DateTime GetDateTime(int ordinal) { return (DateTime)GetValue(ordinal); }

        public override Guid GetGuid(int ordinal) { return (Guid)GetValue(ordinal); }

        public override string GetString(int ordinal) { return (string)GetValue(ordinal); }

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            return _inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
        }

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            return _inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
        }

        public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }
    }
}
