/*
 * Checks that CheckAccess refuses a report whose upper-cased name is in AdminHelper's deny list,
 * even when it is asked for in mixed case, and allows a report that is not in the list. The test
 * fills the private _denyList by reflection after setting _alreadyLoaded to true.
 */
using System.Collections.Generic;
using System.Reflection;
using Common.Classes;
using Xunit;

namespace NorviTor.Tests
{
    public class AdminHelperTests
    {
        [Fact]
        public void ReportDeniedInConfIsRefusedByItsMixedCaseName()
        {
            var session = CommonTestSession.Create();
            var admin = new AdminHelper(session);
            // What DbHelper.FillDenyList loads for conf row ADMIN/OrderReport = '0': the name
            // upper-cased.
            var denyList = (Dictionary<string, int>)typeof(AdminHelper).GetField("_denyList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(admin);
            typeof(AdminHelper).GetField("_alreadyLoaded", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(admin, true);
            denyList.Add("ORDERREPORT", 0);

            Assert.False(admin.CheckAccess("OrderReport", false));
            Assert.True(admin.CheckAccess("SaleReport", false));
        }
    }
}
