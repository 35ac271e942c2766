using System;
using System.Drawing;
using System.Windows.Forms;
using Common.Classes;
using NorviTor.Utils;

namespace Common.Controllers
{
    /// <summary>
    /// Base of the list and edit controllers. Init binds the view and loads the data once; from
    /// then on the controller follows the EventAggregator's data-changed, reload and reset events,
    /// run on the view's thread. Before Init those events are ignored: there is no view to read
    /// the filter from.
    /// </summary>
    public abstract class BaseController
    {
        protected readonly AppSession _appSession;
        protected IView _view;
        protected readonly TranslitConverter _translitConverter = new TranslitConverter();

        int _eventsDisabled;

        public event EventHandler<TotalsCalculatedEventArgs> OnTotalCalculated;

        protected BaseController(AppSession appSession)
        {
            _appSession = appSession;
            EventAggregator aggregator = appSession.EventAggregator;
            aggregator.OnDataModelChanged += EventAggregator_OnDataModelChanged;
            aggregator.OnDataModelReloadData += EventAggregator_OnDataModelReloadData;
            aggregator.OnDataModelResetData += EventAggregator_OnDataModelResetData;
        }

        public bool Initialized { get; private set; }

        /// <summary>
        /// False while any DisableEvents is not yet matched by EnableEvents.
        /// </summary>
        public bool EventsEnabled
        {
            get { return _eventsDisabled == 0; }
        }

        public void DisableEvents()
        {
            _eventsDisabled++;
        }

        public void EnableEvents()
        {
            if (_eventsDisabled > 0)
                _eventsDisabled--;
        }

        /// <summary>
        /// Binds the view; the first call loads the data. Handlers of OnTotalCalculated attached
        /// before get the totals of this load.
        /// </summary>
        public void Init(IView view)
        {
            _view = view;
            if (Initialized)
                return;
            LoadData();
            Initialized = true;
        }

        public void ResetData()
        {
            InternalResetData();
        }

        public virtual void Refresh()
        {
        }

        protected virtual void InternalLoadData()
        {
        }

        protected virtual void InternalResetData()
        {
        }

        protected virtual void InternalDataModelChanged(object sender, DataEventArgs e)
        {
        }

        protected void DoOnTotalCalculated(TotalsCalculatedEventArgs e)
        {
            EventHandler<TotalsCalculatedEventArgs> handler = OnTotalCalculated;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// A double-click opens the current row only when it hit a cell or a row header, not the
        /// column headers or the scroll bars. Without a grid there is nothing to check.
        /// </summary>
        protected bool AllowDoubleClick(DataGrid grid)
        {
            if (grid == null)
                return true;
            Point p = grid.PointToClient(Control.MousePosition);
            DataGrid.HitTestType type = grid.HitTest(p.X, p.Y).Type;
            return type == DataGrid.HitTestType.Cell || type == DataGrid.HitTestType.RowHeader;
        }

        void LoadData()
        {
            DisableEvents();
            try
            {
                InternalLoadData();
            }
            finally
            {
                EnableEvents();
            }
        }

        void EventAggregator_OnDataModelChanged(object sender, DataEventArgs e)
        {
            if (!Initialized)
                return;
            _view.ThreadSafeExecute(delegate { InternalDataModelChanged(sender, e); });
        }

        void EventAggregator_OnDataModelReloadData(object sender, EventArgs e)
        {
            if (!Initialized)
                return;
            _view.ThreadSafeExecute(delegate
            {
                InternalResetData();
                LoadData();
            });
        }

        void EventAggregator_OnDataModelResetData(object sender, EventArgs e)
        {
            if (!Initialized)
                return;
            _view.ThreadSafeExecute(InternalResetData);
        }
    }
}
