/*
 * Checks that DataConverter's row writers store missing optional keys as database nulls and that a
 * saved document's price type and price id read back unchanged. Each test writes through
 * SqlCeDBProvider.UpdateItem with the same select DbHelper sends, then reads the stored row back.
 * It reads either through TestDatabase.Scalar or through GetItem and DocRowToDto.
 */
using System;
using System.IO;
using Common.Classes;
using Common.DB;
using Xunit;

namespace NorviTor.Tests
{
    /// <summary>
    /// DataConverter's row writers and readers as DbHelper's saves use them: through the program's
    /// provider (UpdateItem with the select DbHelper sends) on a small database.
    /// </summary>
    public class DataConverterTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own uniquely named
        /// database file, which Dispose deletes.
        /// </summary>
        private readonly string _dbPath = TestDatabase.Create(Path.Combine(Path.GetTempPath(), "DataConverterTests-" + Guid.NewGuid() + ".sdf"));
        private readonly SqlCeDBProvider _provider = new SqlCeDBProvider();

        public DataConverterTests()
        {
            // Validate runs before OpenConnection, and the constructor stops the test at once if
            // the connection cannot be opened.
            _provider.Validate(TestDatabase.ConnectionString(_dbPath), "select count(*) from information_schema.tables t where t.table_type = 'TABLE'", 16);
            Assert.True(_provider.OpenConnection());
        }

        public void Dispose()
        {
            // The connection is released before the delete, so the file is no longer held open
            // when it is removed.
            _provider.DisposeConnection();
            File.Delete(_dbPath);
        }

        private DocDto NewDoc()
        {
            // A document with a customer and a storage set, so each test changes only the field it
            // checks.
            return new DocDto { Id = Guid.NewGuid(), DocType = DocType.Request, DocDate = DateTime.Now, Number = "43", CustomerId = TestDatabase.CustomerId, PayType = PayType.Nal, TaxType = TaxType.WithNds, StorageId = TestDatabase.StorageId };
        }

        [Fact]
        public void PaymentWithoutFirmOrCustomerAndDocumentWithoutStorageAreSaved()
        {
            // FirmId and CustomerId are left unset; the asserts below expect them stored as
            // DBNull, not as a default key.
            var payment = new PaymentDto { Id = Guid.NewGuid(), DocDate = DateTime.Now, Number = "2", DebetId = TestDatabase.DebetId + 1, Summa = 50m };
            _provider.UpdateItem(@"select * from pay_hd where id = @id", payment.Id, payment, DataConverter.SetPaymentRowData);
            Assert.Equal(DBNull.Value, TestDatabase.Scalar(_dbPath, "select firm_id from pay_hd where id = @id", "@id", payment.Id));
            Assert.Equal(DBNull.Value, TestDatabase.Scalar(_dbPath, "select cust_id from pay_hd where id = @id", "@id", payment.Id));

            var doc = NewDoc();
            // With StorageId null, SetDocRowData must write DBNull into dep_id.
            doc.StorageId = null;
            _provider.UpdateItem(@"select * from ord_hd where id = @id", doc.Id, doc, DataConverter.SetDocRowData);
            Assert.Equal(DBNull.Value, TestDatabase.Scalar(_dbPath, "select dep_id from ord_hd where id = @id", "@id", doc.Id));
        }

        [Fact]
        public void DocumentKeepsItsPriceTypeAndCategory()
        {
            var doc = NewDoc();
            doc.PriceType = PriceType.ByCategory;
            doc.PriceId = "1";
            _provider.UpdateItem(@"select * from ord_hd where id = @id", doc.Id, doc, DataConverter.SetDocRowData);

            // The read goes through DocRowToDto, so both the writer and the reader have to keep
            // the category price type and the "1" id.
            var read = DataConverter.DocRowToDto(_provider.GetItem(@"select * from ord_hd d where d.id = @id", doc.Id));
            Assert.Equal(PriceType.ByCategory, read.PriceType);
            Assert.Equal("1", read.PriceId);
        }
    }
}
