// Stand-in for SQL Server Compact's Remote Data Access client (SqlCeRemoteDataAccess.Pull and
// RdaTrackOption). Pull posts the select text and the server connection string to the RDA address
// (the office server stand-in answers /sqlcesa35.dll), receives the rowset with its schema, and
// creates the local table with those rows through its own connection. Proxy settings and the
// compression level are kept but not used: the server is on this machine.
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Only TrackingOff is here; SQL Server Compact's enum also has TrackingOn,
    /// TrackingOnWithIndexes and TrackingOffWithIndexes, and Pull never reads trackOption.
    /// </summary>
    public enum RdaTrackOption
    {
        TrackingOff
    }

    public class SqlCeRemoteDataAccess : IDisposable
    {
        public SqlCeRemoteDataAccess(string internetUrl, string internetLogin, string internetPassword, string localConnectionString)
        {
            InternetUrl = internetUrl;
            InternetLogin = internetLogin;
            InternetPassword = internetPassword;
            LocalConnectionString = localConnectionString;
        }

        public string InternetUrl { get; set; }
        public string InternetLogin { get; set; }
        public string InternetPassword { get; set; }
        public string LocalConnectionString { get; set; }
        public short CompressionLevel { get; set; }
        public string InternetProxyServer { get; set; }
        public string InternetProxyLogin { get; set; }
        public string InternetProxyPassword { get; set; }

        /// <summary>Fails when localTableName already exists, as SQL Server Compact does.</summary>
        public void Pull(string localTableName, string sqlSelectString, string oledbConnectionString, RdaTrackOption trackOption)
        {
            DataTable rows = Fetch(sqlSelectString, oledbConnectionString);
            using (var conn = new SqlCeConnection(LocalConnectionString))
            {
                conn.Open();
                var exists = new SqlCeCommand("select count(*) from information_schema.tables t where upper(t.table_name) = @name", conn);
                exists.Parameters.AddWithValue("@name", localTableName.ToUpperInvariant());
                if (Convert.ToInt32(exists.ExecuteScalar()) > 0)
                    throw new SqlCeException("The table already exists. [ Table name = " + localTableName + " ]", SqlCeException.E_FAIL, null);
                using (var tx = conn.BeginTransaction())
                {
                    var columns = new StringBuilder();
                    var names = new StringBuilder();
                    var values = new StringBuilder();
                    for (int i = 0; i < rows.Columns.Count; i++)
                    {
                        var col = rows.Columns[i];
                        string sep = i == 0 ? "" : ", ";
                        columns.Append(sep).Append(col.ColumnName).Append(' ').Append(SqlType(col));
                        names.Append(sep).Append(col.ColumnName);
                        values.Append(sep).Append("@p").Append(i);
                    }
                    new SqlCeCommand("create table " + localTableName + " (" + columns + ")", conn).ExecuteNonQuery();
                    foreach (DataRow row in rows.Rows)
                    {
                        var insert = new SqlCeCommand("insert into " + localTableName + " (" + names + ") values (" + values + ")", conn);
                        for (int i = 0; i < rows.Columns.Count; i++)
                            insert.Parameters.AddWithValue("@p" + i, row[i]);
                        insert.ExecuteNonQuery();
                    }
                    tx.Commit();
                }
            }
        }

        private DataTable Fetch(string sql, string connect)
        {
            // No credentials go with the request: InternetLogin and InternetPassword are kept but
            // never sent, where SQL Server Compact uses them to log on at the RDA address.
            var request = (HttpWebRequest)WebRequest.Create(InternetUrl);
            request.Method = "POST";
            request.ContentType = "text/xml; charset=utf-8";
            var body = new MemoryStream();
            using (var w = XmlWriter.Create(body, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                w.WriteStartElement("pull");
                w.WriteElementString("sql", sql);
                w.WriteElementString("connect", connect ?? "");
                w.WriteEndElement();
            }
            try
            {
                request.ContentLength = body.Length;
                using (var s = request.GetRequestStream()) body.WriteTo(s);
                using (var response = request.GetResponse())
                using (var s = response.GetResponseStream())
                {
                    var table = new DataTable();
                    table.ReadXml(s);
                    return table;
                }
            }
            catch (WebException e)
            {
                string message = e.Message;
                if (e.Response != null)
                    using (var reader = new StreamReader(e.Response.GetResponseStream(), Encoding.UTF8)) message = reader.ReadToEnd();
                throw new SqlCeException("RDA: " + message, SqlCeException.E_FAIL, e);
            }
        }

        /// <summary>The server's SQL type when it sends one, else one that SQL Server Compact maps back to the column's type.</summary>
        private static string SqlType(DataColumn col)
        {
            var declared = col.ExtendedProperties["SqlType"] as string;
            if (!string.IsNullOrEmpty(declared)) return declared;
            var t = col.DataType;
            if (t == typeof(Guid)) return "uniqueidentifier";
            if (t == typeof(DateTime)) return "datetime";
            if (t == typeof(short)) return "smallint";
            if (t == typeof(int)) return "int";
            if (t == typeof(long)) return "bigint";
            if (t == typeof(byte)) return "tinyint";
            if (t == typeof(bool)) return "bit";
            if (t == typeof(double)) return "float";
            if (t == typeof(decimal)) return "numeric(18,4)";
            if (t == typeof(byte[])) return "image";
            return "nvarchar(4000)";
        }

        /// <summary>
        /// Releases nothing here, while SQL Server Compact's Dispose frees the resources the object
        /// holds.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
