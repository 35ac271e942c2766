/*
 * Checks that SqlCeDBProvider.Validate recounts the tables on every call and compares the result
 * with the expected number. A fresh TestDatabase with its 16 tables passes, but after one table is
 * dropped the same call marks the provider invalid, and OpenConnection then returns false. The
 * finally block disposes the connection before it deletes the file.
 */
using System;
using System.IO;
using Common.DB;
using Xunit;

namespace NorviTor.Tests
{
    public class SqlCeDBProviderTests
    {
        [Fact]
        public void RevalidationOfADatabaseThatLostATableMarksItInvalid()
        {
            var path = TestDatabase.Create(Path.Combine(Path.GetTempPath(), "SqlCeDBProviderTests-" + Guid.NewGuid() + ".sdf"));
            // Counts only user tables, which gives 16 for the TestDatabase schema.
            const string tablesCount = "select count(*) from information_schema.tables t where t.table_type = 'TABLE'";
            var provider = new SqlCeDBProvider();
            try
            {
                provider.Validate(TestDatabase.ConnectionString(path), tablesCount, 16);
                Assert.True(provider.IsValid);

                // Leaves 15 tables, one short of the expected 16.
                TestDatabase.Execute(path, "drop table svc_log");
                provider.Validate(TestDatabase.ConnectionString(path), tablesCount, 16);
                Assert.False(provider.IsValid);
                Assert.False(provider.OpenConnection());
            }
            finally
            {
                provider.DisposeConnection();
                File.Delete(path);
            }
        }
    }
}
