/*
 * Tests how BaseController reacts to DbHelper's data events, and how the end of a sync reaches
 * DbHelper and then the controllers, over a session that CommonTestSession puts together.
 * CommonTestSession sets the session's properties by reflection. It fires events by reading the
 * private delegate behind each event and invoking it, as the owning class would. TestView runs
 * each delegate at once on the calling thread, so every controller call has finished before the
 * assertion after it. CountingController records each load, reset and model change in Calls, in
 * order, and each test compares that list with the expected sequence.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Common.Classes;
using Common.Controllers;
using Common.DB;
using Xunit;

namespace NorviTor.Tests
{
    /// <summary>
    /// A session as AppSession.Init joins it for the controllers: the EventAggregator listening to a
    /// DbHelper (whose database is not there, so it stays invalid).
    /// </summary>
    internal static class CommonTestSession
    {
        public static AppSession Create()
        {
            var session = new AppSession(null);
            Set(session, "AppSettings", new AppSettings());
            Set(session, "EventAggregator", new EventAggregator());
            Set(session, "DbHelper", new DbHelper(session));
            session.EventAggregator.Listen(session.DbHelper);
            return session;
        }

        /// <summary>
        /// A name with no public property gives a null PropertyInfo, and the call then throws
        /// NullReferenceException.
        /// </summary>
        static void Set(AppSession session, string property, object value)
        {
            typeof(AppSession).GetProperty(property).SetValue(session, value, null);
        }

        /// <summary>
        /// Calls every subscriber of DbHelper's OnReloadData at once; with no subscriber the field
        /// is null and the call throws.
        /// </summary>
        public static void RaiseReloadData(DbHelper db)
        {
            var handler = (EventHandler)typeof(DbHelper).GetField("OnReloadData", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(db);
            handler(db, EventArgs.Empty);
        }

        /// <summary>
        /// Invokes the non-public DoOnDataModelChanged with the entity, the dto and false; an
        /// exception inside it reaches the test wrapped in TargetInvocationException, as
        /// MethodInfo.Invoke does.
        /// </summary>
        public static void RaiseDataModelChanged(DbHelper db, UpdatableDataEntity entity, object dto)
        {
            typeof(BaseDbHelper).GetMethod("DoOnDataModelChanged", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(db, new object[] { entity, dto, false });
        }
    }

    internal class TestView : IView
    {
        /// <summary>
        /// Starts with an empty customer name, which GetFilter returns unchanged.
        /// </summary>
        public ViewFilterInfo Filter = new ViewFilterInfo { CustomerName = string.Empty };

        public void ThreadSafeExecute(NoParamsDelegate method)
        {
            method();
        }

        public ViewFilterInfo GetFilter()
        {
            return Filter;
        }
    }

    public class BaseControllerTests
    {
        class CountingController : BaseController
        {
            public readonly List<string> Calls = new List<string>();

            public CountingController(AppSession appSession) : base(appSession)
            {
            }

            protected override void InternalLoadData()
            {
                base.InternalLoadData();
                Calls.Add("load, events " + (EventsEnabled ? "on" : "off"));
                // Raises the totals event with a fixed text, so the test can see that the load
                // made during Init reaches OnTotalCalculated subscribers.
                DoOnTotalCalculated(new TotalsCalculatedEventArgs { CalcResult = "Итого: 1.00" });
            }

            protected override void InternalResetData()
            {
                base.InternalResetData();
                Calls.Add("reset");
            }

            protected override void InternalDataModelChanged(object sender, DataEventArgs e)
            {
                base.InternalDataModelChanged(sender, e);
                Calls.Add("changed " + e.Entity);
            }
        }

        [Fact]
        public void DataEventsAreIgnoredBeforeInitAndFollowedAfterIt()
        {
            var session = CommonTestSession.Create();
            var controller = new CountingController(session);
            string totals = null;
            controller.OnTotalCalculated += (s, e) => totals = e.CalcResult;

            // A screen that was never opened has no view: the events must not reach it.
            CommonTestSession.RaiseReloadData(session.DbHelper);
            CommonTestSession.RaiseDataModelChanged(session.DbHelper, UpdatableDataEntity.Payment, new PaymentDto());
            Assert.Empty(controller.Calls);
            Assert.False(controller.Initialized);

            controller.Init(new TestView());
            Assert.True(controller.Initialized);
            Assert.True(controller.EventsEnabled);
            Assert.Equal("Итого: 1.00", totals);

            CommonTestSession.RaiseReloadData(session.DbHelper);
            CommonTestSession.RaiseDataModelChanged(session.DbHelper, UpdatableDataEntity.Payment, new PaymentDto());
            controller.Init(new TestView());

            // Init gives the first load; the reload gives a reset and then a load, with events off
            // while loading; the model change adds "changed Payment"; the second Init adds
            // nothing.
            Assert.Equal(new[] { "load, events off", "reset", "load, events off", "changed Payment" }, controller.Calls);
            Assert.True(controller.EventsEnabled);
        }

        [Fact]
        public void SyncCompletionReachesDbHelperBeforeLaterHandlers()
        {
            // AppSession.Init adds DbHelper.DataSyncComplete first: it rereads the database and
            // resets or reloads the controllers before the session's own handler runs.
            var session = CommonTestSession.Create();
            System.IO.File.Delete(session.DatabaseFilePath); // no database yet: the sync's end resets the data
            session.DbHelper.Init();
            var controller = new CountingController(session);
            controller.Init(new TestView());
            var syncManager = new SyncManager(session);
            // Multicast handlers run in the order they were added, so DataSyncComplete runs before
            // the handler added below.
            session.EventAggregator.OnSyncComplete += session.DbHelper.DataSyncComplete;
            session.EventAggregator.OnSyncComplete += (s, e) => controller.Calls.Add("session handler");
            session.EventAggregator.Listen(syncManager);

            // Invoking SyncManager's private OnSyncComplete delegate fires the sync's completion
            // as SyncManager would.
            var complete = (EventHandler)typeof(SyncManager).GetField("OnSyncComplete", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(syncManager);
            complete(syncManager, EventArgs.Empty);

            // The load comes from controller.Init, the reset from DataSyncComplete finding no
            // database, and the session handler's entry comes last.
            Assert.Equal(new[] { "load, events off", "reset", "session handler" }, controller.Calls);
        }
    }
}
