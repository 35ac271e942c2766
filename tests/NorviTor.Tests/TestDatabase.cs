/*
 * Builds a SQL Server Compact database file for tests. Create replaces any file at the path,
 * creates an empty database, runs every statement in Tables and then lets Fill insert a small set
 * of rows linked through the public id constants. Execute and Scalar open a new connection for
 * each call and take their parameters as alternating name and value. Insert builds its statement
 * and its parameter names from one column list. Tests use the constants to find the seeded rows
 * without repeating their values.
 */
using System;
using System.Data.SqlServerCe;
using System.IO;

namespace NorviTor.Tests
{
    /// <summary>
    /// A small local database with the tables of shared/notes/schema.md, written through the
    /// SQL Server Compact stand-in as the program writes it, and a few rows to read.
    /// </summary>
    public static class TestDatabase
    {
        /// <summary>
        /// The ids are per table: FirmId and MilkId are both 1, one in cust and one in prod.
        /// StorageId is a cust row and is also the DEP setting and the dep_id of the stock and the
        /// request.
        /// </summary>
        public const int FirmId = 1;
        public const int StorageId = 2;
        public const int CustomerId = 10;
        public const int OtherCustomerId = 11;
        public const int DebetId = 100;
        public const int MilkId = 1;
        public const int BreadId = 2;
        /// <summary>
        /// Fixed Guids let tests find the seeded request, payment and coupure directly.
        /// </summary>
        public static readonly Guid RequestId = new Guid("11111111-0000-0000-0000-000000000001");
        public static readonly Guid PaymentId = new Guid("22222222-0000-0000-0000-000000000001");
        public static readonly Guid CoupureId = new Guid("33333333-0000-0000-0000-000000000001");
        public static readonly DateTime RequestDate = new DateTime(2024, 3, 4, 9, 30, 0);

        /// <summary>
        /// Sixteen tables, the number that SqlCeDBProviderTests expects; the conf and ref keys and
        /// prod_price.price_id use collate nocase, so matches on them ignore case.
        /// </summary>
        private static readonly string[] Tables =
        {
            "create table conf (sect nvarchar(50) collate nocase not null, name nvarchar(50) collate nocase not null, value nvarchar(255), primary key (sect, name))",
            "create table ref (ident nvarchar(20) collate nocase not null, code smallint not null, name nvarchar(100), descr nvarchar(255), def bit, primary key (ident, code))",
            "create table cust (id int primary key, name nvarchar(100), name_lg nvarchar(255), contact nvarchar(100), address nvarchar(255), address_lg nvarchar(255), phone nvarchar(50), edrpou nvarchar(20), inn nvarchar(20), nsvid nvarchar(20), acc nvarchar(30), mfo nvarchar(10), bank nvarchar(100), nlic nvarchar(30), dt_lic datetime, x float, y float, cust_type smallint not null, price_id nvarchar(10), disc smallint)",
            "create table cust_plan (cust_id int not null, dt_plan smallint not null, primary key (cust_id, dt_plan))",
            "create table deb_hd (id int primary key, dt_doc datetime not null, dt_pay datetime, num nvarchar(20), firm_id int, cust_id int not null, amount numeric(18,2) not null, pamount numeric(18,2), curr_id smallint, type_id smallint)",
            "create table pay_hd (id uniqueidentifier primary key, dt_pay datetime not null, num nvarchar(20), type_id smallint not null, firm_id int, deb_id int, ord_id uniqueidentifier, cust_id int, amount numeric(18,2) not null, curr_id smallint, course numeric(18,4), state smallint)",
            "create table ord_hd (id uniqueidentifier primary key, parent_id uniqueidentifier, parent2_id uniqueidentifier, type_id smallint not null, dep_id int, dt_doc datetime not null, num nvarchar(20), cust_id int not null, pay_type smallint not null, tax_type smallint not null, dt_deliver datetime, deliver_type smallint, price_type smallint, price_id nvarchar(10), state smallint, print_state bit, notes nvarchar(255), firm_id int, deb_id int, disc smallint)",
            "create table ord_det (id uniqueidentifier primary key, ord_id uniqueidentifier not null, prod_id int not null, cnt numeric(18,3) not null, un smallint, qty int, price numeric(18,2) not null, price_id int, wgt numeric(18,3), old_cnt numeric(18,3), old_cnt_date datetime, old_un smallint, notes nvarchar(255))",
            "create table prod (id int primary key, name nvarchar(100), code nvarchar(20), group_id int, un smallint, un1 smallint, un2 smallint, un3 smallint, un4 smallint, wgt1 numeric(18,3), wgt2 numeric(18,3), wgt3 numeric(18,3), wgt4 numeric(18,3), qty1 int, qty2 int, qty3 int, qty4 int)",
            "create table prod_gr (id int primary key, name nvarchar(100), parent int)",
            "create table prod_rest (id int primary key, dep_id int not null, prod_id int not null, rest numeric(18,3))",
            "create table prod_price (id int primary key, prod_id int not null, price_type smallint not null, price_id nvarchar(10) collate nocase, price_n numeric(18,2), price_bn numeric(18,2), spec smallint)",
            "create table coupure_hd (id uniqueidentifier primary key, dt_doc datetime not null, state smallint, curr_id smallint, course numeric(18,4))",
            "create table coupure_det (id uniqueidentifier primary key, doc_id uniqueidentifier not null, nom int not null, cnt int not null)",
            "create table svc_gps (id uniqueidentifier primary key, dt_point datetime not null, longitude float not null, latitude float not null, speed float, angle float, altitude float, satellites float, type smallint, type_id int)",
            "create table svc_log (id uniqueidentifier primary key, type_id nvarchar(5), dt_log datetime, msg nvarchar(255))",
        };

        /// <summary>Makes the database at path (an old file there is replaced) and returns the path.</summary>
        public static string Create(string path)
        {
            // GetFullPath first, so a bare file name still yields a directory; CreateDirectory
            // does nothing when the directory already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            // File.Delete does not throw for a missing file, so the first run also works.
            File.Delete(path);
            // CreateDatabase refuses an existing file, hence the delete just above.
            new SqlCeEngine(ConnectionString(path)).CreateDatabase();
            using (var connection = new SqlCeConnection(ConnectionString(path)))
            {
                connection.Open();
                foreach (var table in Tables)
                {
                    new SqlCeCommand(table, connection).ExecuteNonQuery();
                }
                // Rows are inserted on the same connection only after every table exists.
                Fill(connection);
            }
            return path;
        }

        public static string ConnectionString(string path)
        {
            // The connection string carries only the path, with no password or other options.
            return "Data Source=" + path;
        }

        /// <summary>Runs sql with parameters given as name, value, name, value...</summary>
        public static int Execute(string path, string sql, params object[] parameters)
        {
            // Each call opens and closes its own connection, so no connection stays open between
            // calls.
            using (var connection = Open(path))
            {
                return Command(connection, sql, parameters).ExecuteNonQuery();
            }
        }

        /// <summary>The first column of the first row, as the program's provider returns it.</summary>
        public static object Scalar(string path, string sql, params object[] parameters)
        {
            using (var connection = Open(path))
            {
                return Command(connection, sql, parameters).ExecuteScalar();
            }
        }

        private static SqlCeConnection Open(string path)
        {
            var connection = new SqlCeConnection(ConnectionString(path));
            connection.Open();
            return connection;
        }

        private static SqlCeCommand Command(SqlCeConnection connection, string sql, object[] parameters)
        {
            var command = new SqlCeCommand(sql, connection);
            // Steps through the arguments in pairs; a trailing name without a value is ignored, so
            // ("@a", 1, "@b") binds only @a. A null value is bound as DBNull.
            for (int i = 0; i + 1 < parameters.Length; i += 2)
            {
                command.Parameters.AddWithValue((string)parameters[i], parameters[i + 1] ?? DBNull.Value);
            }
            return command;
        }

        private static void Insert(SqlCeConnection connection, string table, string columns, params object[] values)
        {
            var names = columns.Split(',');
            // For "sect, name, value", the join gives "sect, @ name, @ value", and removing the
            // spaces leaves "insert into conf (sect, name, value) values (@sect,@name,@value)".
            var sql = string.Format("insert into {0} ({1}) values (@{2})", table, columns, string.Join(", @", names).Replace(" ", string.Empty));
            var command = new SqlCeCommand(sql, connection);
            for (int i = 0; i < names.Length; i++)
            {
                // The values must come in column order and be at least as many as the columns; the
                // names are trimmed so that they match the statement.
                command.Parameters.AddWithValue("@" + names[i].Trim(), values[i] ?? DBNull.Value);
            }
            command.ExecuteNonQuery();
        }

        private static void Fill(SqlCeConnection c)
        {
            const string conf = "sect, name, value";
            Insert(c, "conf", conf, "USER", "NAME", "Тестовый агент");
            Insert(c, "conf", conf, "USER", "PRICE_DEF", "0");
            Insert(c, "conf", conf, "USER", "DEP", StorageId.ToString());
            foreach (var counter in new[] { "REQUEST_NUM", "SALE_NUM", "STORCHECK_NUM", "GOODBACK_NUM", "PAYMENT_NUM" })
            {
                // REQUEST_NUM starts at 41, the number of the seeded request; the other counters
                // start at 0.
                Insert(c, "conf", conf, "USER", counter, counter == "REQUEST_NUM" ? "41" : "0");
            }

            const string refs = "ident, code, name, descr, def";
            // Each ref row is keyed by ident and code; def is set on most idents, while the
            // PROD_UNIT rows leave it null.
            Insert(c, "ref", refs, "PAY_TYPE", (short)1, "Наличные", "1", true);
            Insert(c, "ref", refs, "PAY_TYPE", (short)2, "Безналичные", "2", false);
            Insert(c, "ref", refs, "TAX_TYPE", (short)1, "С НДС", "20", true);
            Insert(c, "ref", refs, "DELIVER_TYPE", (short)1, "Доставка", null, true);
            Insert(c, "ref", refs, "CURR", (short)1, "грн", null, true);
            Insert(c, "ref", refs, "PROD_UNIT", (short)1, "шт", null, null);
            Insert(c, "ref", refs, "PROD_UNIT", (short)2, "ящ", null, null);
            Insert(c, "ref", refs, "PRICE_CATEGOR", (short)1, "Опт", null, true);

            const string cust = "id, name, address, phone, cust_type, price_id, disc";
            // Firm and storage are cust rows told apart by cust_type 1 and 2; customers have type
            // 0, and only CustomerId has price_id "1" and disc 5.
            Insert(c, "cust", cust, FirmId, "ООО Фирма", null, null, (short)1, null, null);
            Insert(c, "cust", cust, StorageId, "Склад", null, null, (short)2, null, null);
            Insert(c, "cust", cust, CustomerId, "Иванов", "ул. Садовая, 1", "555-01", (short)0, "1", (short)5);
            Insert(c, "cust", cust, OtherCustomerId, "Петров", "ул. Лесная, 2", "555-02", (short)0, null, null);
            // Each customer gets one plan row.
            Insert(c, "cust_plan", "cust_id, dt_plan", CustomerId, (short)1);
            Insert(c, "cust_plan", "cust_id, dt_plan", OtherCustomerId, (short)8);

            const string deb = "id, dt_doc, num, firm_id, cust_id, amount, curr_id, type_id";
            // The first debt belongs to the firm (500.00); the second has no firm (250.50). The
            // payment below covers 120.25 of DebetId.
            Insert(c, "deb_hd", deb, DebetId, new DateTime(2024, 3, 1, 12, 0, 0), "Н-100", FirmId, CustomerId, 500.00m, (short)1, (short)0);
            Insert(c, "deb_hd", deb, DebetId + 1, new DateTime(2024, 3, 2, 15, 45, 0), "Н-101", null, OtherCustomerId, 250.50m, (short)1, (short)1);
            Insert(c, "pay_hd", "id, dt_pay, num, type_id, firm_id, deb_id, cust_id, amount, curr_id, course, state",
                PaymentId, new DateTime(2024, 3, 5, 11, 0, 0), "1", (short)0, FirmId, DebetId, CustomerId, 120.25m, (short)1, 1m, (short)0);

            Insert(c, "prod_gr", "id, name, parent", 1, "Продукты", null);
            const string prod = "id, name, code, group_id, un, un1, qty1";
            // Milk has only its base unit; Bread also has un1 2 (the PROD_UNIT code 2) with qty1
            // 10.
            Insert(c, "prod", prod, MilkId, "Молоко", "M1", 1, (short)1, null, null);
            Insert(c, "prod", prod, BreadId, "Хлеб", "H1", 1, (short)1, (short)2, 10);
            // Both stock rows are in StorageId: 50 of milk and 30 of bread.
            Insert(c, "prod_rest", "id, dep_id, prod_id, rest", 1, StorageId, MilkId, 50m);
            Insert(c, "prod_rest", "id, dep_id, prod_id, rest", 2, StorageId, BreadId, 30m);
            const string price = "id, prod_id, price_type, price_id, price_n, price_bn, spec";
            // Only milk has prices: price_type 0 once, price_type 1 under price_id "1", "10" and
            // "100", and price_type 2 once.
            Insert(c, "prod_price", price, 1, MilkId, (short)0, "1", 12.50m, 13.00m, (short)1);
            Insert(c, "prod_price", price, 2, MilkId, (short)1, "1", 10.00m, 11.00m, null);
            Insert(c, "prod_price", price, 3, MilkId, (short)1, "10", 9.00m, 9.90m, null);
            Insert(c, "prod_price", price, 4, MilkId, (short)1, "100", 8.00m, 8.80m, null);
            Insert(c, "prod_price", price, 5, MilkId, (short)2, "1", 11.00m, 12.00m, null);

            // The num "41" agrees with the REQUEST_NUM counter seeded above.
            Insert(c, "ord_hd", "id, type_id, dep_id, dt_doc, num, cust_id, pay_type, tax_type, price_type, state, firm_id",
                RequestId, (short)1, StorageId, RequestDate, "41", CustomerId, (short)1, (short)1, (short)0, (short)0, FirmId);
            const string det = "id, ord_id, prod_id, cnt, un, qty, price";
            // Line ids are random, so only RequestId is fixed. Milk is 3 in unit 1 at 12.50; bread
            // is 2 in unit 2 with qty 10 at 1.25.
            Insert(c, "ord_det", det, Guid.NewGuid(), RequestId, MilkId, 3m, (short)1, 1, 12.50m);
            Insert(c, "ord_det", det, Guid.NewGuid(), RequestId, BreadId, 2m, (short)2, 10, 1.25m);

            // A coupure with two lines: 2 of 100 and 3 of 50.
            Insert(c, "coupure_hd", "id, dt_doc, state, curr_id, course", CoupureId, new DateTime(2024, 3, 5), (short)0, (short)1, 1m);
            Insert(c, "coupure_det", "id, doc_id, nom, cnt", Guid.NewGuid(), CoupureId, 100, 2);
            Insert(c, "coupure_det", "id, doc_id, nom, cnt", Guid.NewGuid(), CoupureId, 50, 3);
        }
    }
}
