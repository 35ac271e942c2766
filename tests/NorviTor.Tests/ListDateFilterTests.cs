/*
 * The payment, request and cash-count list controllers must keep their selected date entry after a
 * data-model change for a document dated now. Each controller is initialised with a TestView, and
 * CommonTestSession.RaiseDataModelChanged delivers the new DTO to it. DateComparer must take
 * entries as equal by Date alone.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Common.Classes;
using Common.Controllers;
using Common.DB;
using Xunit;

namespace NorviTor.Tests
{
    /// <summary>
    /// A new document is saved with the time of day; its list keeps the chosen date when that day
    /// is already listed.
    /// </summary>
    public class ListDateFilterTests
    {
        /// <summary>
        /// Appends an all-dates entry, today and yesterday, then makes yesterday current with
        /// Position 2. It returns that same object, so tests can check identity with Assert.Same.
        /// </summary>
        static DatesDto ChooseYesterday(BindingSource dates)
        {
            dates.Add(new DatesDto { Description = "Все", DateType = DatesType.All });
            dates.Add(new DatesDto { Date = DateTime.Today, DateType = DatesType.ByDate });
            var yesterday = new DatesDto { Date = DateTime.Today.AddDays(-1), DateType = DatesType.ByDate };
            dates.Add(yesterday);
            dates.Position = 2;
            return yesterday;
        }

        [Fact]
        public void SavedPaymentKeepsThePaymentListsDate()
        {
            var session = CommonTestSession.Create();
            var controller = new PaymentController(session);
            controller.Init(new TestView());
            var chosen = ChooseYesterday(controller.DatesSource);

            CommonTestSession.RaiseDataModelChanged(session.DbHelper, UpdatableDataEntity.Payment,
                new PaymentDto { Id = Guid.NewGuid(), DocDate = DateTime.Now, CustomerName = "Иванов", Summa = 10 });

            // Today is already listed, so the new document adds no entry: the count stays 3 and
            // the yesterday object stays current.
            Assert.Equal(3, controller.DatesSource.Count);
            Assert.Same(chosen, controller.DatesSource.Current);
        }

        [Fact]
        public void SavedRequestKeepsTheRequestListsDate()
        {
            var session = CommonTestSession.Create();
            var controller = new RequestController(session);
            controller.Init(new TestView());
            var chosen = ChooseYesterday(controller.DatesSource);

            CommonTestSession.RaiseDataModelChanged(session.DbHelper, UpdatableDataEntity.Request,
                new DocDto { Id = Guid.NewGuid(), DocDate = DateTime.Now, CustomerName = "Иванов" });

            Assert.Equal(3, controller.DatesSource.Count);
            Assert.Same(chosen, controller.DatesSource.Current);
        }

        [Fact]
        public void SavedCashCountKeepsTheCashCountListsDate()
        {
            var session = CommonTestSession.Create();
            var controller = new CoupureController(session);
            controller.Init(new TestView());
            var chosen = ChooseYesterday(controller.DatesSource);

            CommonTestSession.RaiseDataModelChanged(session.DbHelper, UpdatableDataEntity.Coupure,
                new CoupureDto { Id = Guid.NewGuid(), DocDate = DateTime.Now });

            Assert.Equal(3, controller.DatesSource.Count);
            Assert.Same(chosen, controller.DatesSource.Current);
        }

        [Fact]
        public void DateComparerTakesEntriesOfOneDateAsOneWhateverTheirDescription()
        {
            var dates = new[]
            {
                new DatesDto { Date = DateTime.Today, Description = "Маршрут" },
                new DatesDto { Date = DateTime.Today, Description = "Заявка" },
                new DatesDto { Date = DateTime.Today },
            };

            // Distinct with DateComparer keeps one of the three entries, so Description plays no
            // part in equality.
            Assert.Single(dates.Distinct(new DateComparer()));
        }
    }
}
