/*
 * A modal filter dialog that lets the user pick a date from a bound list or search for a customer
 * by name, depending on the criteria passed to Open. Open resets the inputs, shows the dialog and
 * turns the result into a ViewFilterInfo, or null if the dialog is not confirmed with OK. Typing
 * in the name box restarts a 200 ms timer whose tick queries the database and binds the matching
 * customers to the list, and picking an entry copies its name back into the box. On-screen
 * keyboard and scroller buttons are turned into WM_CHAR and WM_KEYDOWN messages for the box and
 * lists. The shared _eventsDisabled flag keeps these handlers from setting each other off.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Common.Classes;
using Common.DB;
using NorviTor.Classes;
using NorviTor.Controls;

namespace NorviTor.Forms
{
    public partial class FilterForm : BaseForm
    {
        readonly OKCancelMainMenu _menuItems;

        /// <summary>
        /// Set by Open before the dialog is shown, and read by OnVisibleChanged and ProcessKey to
        /// choose the panel and the arrow-key handling.
        /// </summary>
        private FilterCriteria _filterCriteria;

        public FilterForm()
        {
            InitializeComponent();

             _menuItems = new OKCancelMainMenu ();
            _mainMenu.MenuItems.Add(_menuItems.OK);
            _mainMenu.MenuItems.Add(_menuItems.Cancel);

            // The OK menu item and the list double-click hook both end in OKClicked, so the two
            // ways of confirming behave the same.
            _menuItems.OK.Click += OK_Click;
            _menuItems.Cancel.Click += CancelButton_Click;
            _upDown1.OnButtonClicked += _upDown_OnButtonClicked1; 
            _upDown2.OnButtonClicked += _upDown_OnButtonClicked2;
        }



        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // The hook is installed on every activation and removed on every deactivation, so a
            // double-click reaches SelectDate_Click only while this form is active. Both lists
            // share the handler, so a double-click in either one confirms the dialog.
            WndProcHooker.HookWndProc(_edDates, SelectDate_Click, WndMessages.WM_LBUTTONDBLCLK);
            WndProcHooker.HookWndProc(_edCustList, SelectDate_Click, WndMessages.WM_LBUTTONDBLCLK);
        }
        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            WndProcHooker.UnhookWndProc(_edDates, WndMessages.WM_LBUTTONDBLCLK);
            WndProcHooker.UnhookWndProc(_edCustList, WndMessages.WM_LBUTTONDBLCLK);
        }



        private void OK_Click(object sender, EventArgs e)
        {
            OKClicked();
        }

        private int SelectDate_Click(IntPtr hwnd, uint msg, uint wParam, int lParam, ref bool handled)
        {
            OKClicked();
            handled = true;
            return 0;
        }

        protected override void Init()
        {
            base.Init();

            // The designer places the two panels side by side. At run time they are docked over
            // the same area, and OnVisibleChanged shows only one of them.
            _pnDates.Dock = DockStyle.Top;
            _pnCustomers.Dock = DockStyle.Fill;

            _edCustList.SelectedIndexChanged += _edCustList_SelectedIndexChanged;
            _edCustName.TextChanged += _edCustName_TextChanged;
            _searchCustomersTimer.Tick += _searchCustomersTimer_Tick;
            _virtualKeyboardFull.OnButtonClicked += _virtualKeyboardFull_OnButtonClicked;
            _btnClear.Click += _btnClear_Click;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The date panel takes the space below the caption, on a portrait and a landscape
            // screen alike (only one of the two panels is shown at a time).
            _pnDates.Height = ClientRectangle.Height - panel1.Height;

            if (_appSession.AppSettings.ShowUpDown)
            {
                _upDown1.Visible = _upDown2.Visible = true;
                _edDates.Dock = _edCustList.Dock = DockStyle.Left;
                // When the scrollers are shown, each list is docked left and sized to the panel
                // width minus the scroller width, so the list and its scroller fit side by side.
                _edDates.Width = _pnDates.Width - _upDown1.Width;
                _edCustList.Width = _pnCustomers.Width - _upDown2.Width;
            }
            else
            {
                _upDown1.Visible = _upDown2.Visible = false;
                _edDates.Dock = _edCustList.Dock = DockStyle.Fill;
            }
        }

        /// <summary>
        /// The form is reused and loads once: the mode Open asks for is chosen at every showing.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (!Visible)
                return;
            _pnDates.Visible = _filterCriteria == FilterCriteria.ByDate;
            _pnCustomers.Visible = _filterCriteria == FilterCriteria.ByText;
            if (_filterCriteria == FilterCriteria.ByText)
            {
                _pnCustomers.BringToFront();
                _edCustName.Focus();
            }
            else
            {
                _pnDates.BringToFront();
                _edDates.Focus();
            }
        }

        public ViewFilterInfo Open(BindingSource dates, string prevClient, FilterCriteria filterCriteria)
        {
            // The flag is raised while the fields are reset, so setting the text and the selection
            // neither starts a search nor copies a name into the box.
            _eventsDisabled = true;
            this._filterCriteria = filterCriteria;
            _edCustList.SelectedIndex = -1;
            _edCustName.Text = prevClient;
            _edDates.DataSource = dates;
            _eventsDisabled = false;
            if (!string.IsNullOrEmpty(_edCustName.Text))
            {
                // A name carried over from the last filter starts the search timer. Because the
                // timer ticks during ShowDialog, the matching list appears about 200 ms after the
                // dialog opens.
                _searchCustomersTimer.Enabled = true;
            }

            if (ShowDialog() == DialogResult.OK)
            {
                // CustomerName stays empty unless the dialog is in ByText mode. Date is the
                // binding source's current item if it is a DatesDto, and null when there is no
                // source, no current item or another type.
                return new ViewFilterInfo()
                           {
                               CustomerName = filterCriteria == FilterCriteria.ByText ? _edCustName.Text : string.Empty,
                               Date = dates != null && dates.Current != null ? dates.Current as DatesDto : null
                           };
            }
            else
                return null;

        }

        protected override bool ProcessKey(Keys key)
        {
            switch (key)
            {
                case Keys.Up:
                case Keys.Down:
                    // In text mode focus stays in the name box, so Up and Down are sent to the
                    // customer list to move its selection. In date mode false is returned and the
                    // focused date list gets the key itself.
                    if (_filterCriteria == FilterCriteria.ByText)
                    {
                        IntPtr wParam = new IntPtr((int)key);
                        WndApiHelper.SendMessage(_edCustList.Handle, WndMessages.WM_KEYDOWN, wParam, IntPtr.Zero);
                        return true;
                    }
                    return false;

                default:
                    return false;
            }
        }

        private void _btnClear_Click(object sender, EventArgs e)
        {
            _edCustName.Text = string.Empty;
            // The list is cleared here directly because an empty text is too short for TextChanged
            // to start a new search.
            _edCustList.DataSource = null;
        }

        private void _virtualKeyboardFull_OnButtonClicked(object sender, ButtonClickedArgs e)
        {
            // The letter is sent as WM_CHAR so the text box treats it as typed input, which raises
            // TextChanged and restarts the search timer.
            IntPtr wParam = new IntPtr(e.Letter);
            WndApiHelper.SendMessage(_edCustName.Handle, WndMessages.WM_CHAR, wParam, IntPtr.Zero);     
        }
        
        private void _edCustList_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_eventsDisabled) return;
            // While the flag is set, the Text assignment below makes TextChanged return early.
            // Without it, picking a customer would start a new search and replace the list being
            // picked from.
            _eventsDisabled = true;
            if (_edCustList.SelectedIndex != -1)
            {
                List<CustomerDto> customers = _edCustList.DataSource as List<CustomerDto>;
                if (customers != null)
                {
                    _edCustName.Text = customers[_edCustList.SelectedIndex].Name;
                    _edCustName.Focus();
                }
            }
            _eventsDisabled = false;
        }

        private void _edCustName_TextChanged(object sender, EventArgs e)
        {
            if (_eventsDisabled) return;
            // A single character does nothing. For example, "A" leaves the timer alone while "Ab"
            // restarts it. Disabling and then re-enabling resets the countdown, so the query runs
            // 200 ms after the last keystroke.
            if (_edCustName.Text.Length > 1)
            {
                _searchCustomersTimer.Enabled = false;
                _searchCustomersTimer.Enabled = true;
            }
        }

        void _searchCustomersTimer_Tick(object sender, EventArgs e)
        {
            if (_eventsDisabled) return;
            // The timer is stopped first so each burst of typing runs only one query.
            _searchCustomersTimer.Enabled = false;
            // The flag stops the SelectedIndexChanged raised by the new DataSource from copying
            // the first customer's name into the box.
            _eventsDisabled = true;
            try
            {
                _edCustList.DisplayMember = "Name";
                _edCustList.ValueMember = "Id";
                // If the query throws, the exception is ignored and the previous list stays. The
                // flag is still cleared afterwards.
                _edCustList.DataSource = _appSession.DbHelper.AutoCompleteCustomers(_edCustName.Text);
            }
            catch
            {
            }
            _eventsDisabled = false;
        }

        private void TogglePanels_Click(object sender, EventArgs e)
        {
        }

        private void _upDown_OnButtonClicked1(object sender, UpDownButtonClickedArgs e)
        {
            // The scroller's key is sent as WM_KEYDOWN so the date list moves its selection as if
            // an arrow key had been pressed.
            IntPtr wParam = new IntPtr((int)e.KeyData);
            WndApiHelper.SendMessage(_edDates.Handle, WndMessages.WM_KEYDOWN, wParam, IntPtr.Zero);
        }

        private void _upDown_OnButtonClicked2(object sender, UpDownButtonClickedArgs e)
        {
            IntPtr wParam = new IntPtr((int)e.KeyData);
            WndApiHelper.SendMessage(_edCustList.Handle, WndMessages.WM_KEYDOWN, wParam, IntPtr.Zero);
        }

    }
}
