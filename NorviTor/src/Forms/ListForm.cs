/*
 * Hosts one full-screen list control per Windows value, shows one at a time and cycles through
 * them with the left and right keys or each control's prev and next buttons. Init builds every
 * control through InitControl, and closes the application if the user has access to none of them.
 * Rollover picks the next control it may show, skipping those without access, and
 * ChangeActiveControl moves the filter click hooks and clear-button handlers from the old control
 * to the new one. _activeControl and _prevControl are the shared state read by Back, ShowWindow,
 * the filter handlers and GetActiveGrid. Text filters go to every control that allows them, while
 * date filters touch only the active control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Common.Classes;
using NorviTor.Controls;

namespace NorviTor.Forms
{
    public class ListForm : BaseForm
    {
        /// <summary>
        /// Null until the first Rollover in Init, so the filter, menu and grid members check it
        /// before use.
        /// </summary>
        private BaseUserControl _activeControl;
        /// <summary>
        /// Set on the outermost Rollover call, by Back and by ShowWindow; ChangeActiveControl
        /// unhooks this control and Back swaps it with _activeControl.
        /// </summary>
        private BaseUserControl _prevControl;
        /// <summary>
        /// Rollover cycles through Values in this dictionary's enumeration order, and Add throws if
        /// a window is registered twice.
        /// </summary>
        private readonly Dictionary<Windows, BaseUserControl> _controls;
        private readonly Dictionary<string, EventHandler> _commands;

        private System.Windows.Forms.MenuItem _miMenu;
        private System.Windows.Forms.MenuItem _miWindows;

        private System.ComponentModel.IContainer components = null;

        private RestUserControl _restUserControl;
        private RouteUserControl _routeUserControl;
        private RequestUserControl _requestUserControl;
        private SaleUserControl _saleUserControl;
        private PaymentUserControl _paymentUserControl;
        private DebetUserControl _debetUserControl;
        private CoupureUserControl _coupureUserControl;
        private StorCheckUserControl _storCheckUserControl;
        private GoodsBackUserControl _goodsBackUserControl;

        public ListForm()
        {
            InitializeComponent();

            _controls = new Dictionary<Windows, BaseUserControl>();
            _commands = new Dictionary<string, EventHandler>();

            _miWindows.Click += _miWindows_Click;
            _miMenu.Click += _miMenu_Click;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Убираем splash
            _appSession.GlobalCommands.SplashForm.Close();
            _appSession.GlobalCommands.SplashForm.Dispose();
        }

        /// <summary>
        /// The prev and next buttons of every control go through ProcessKey, so a button press and
        /// an arrow key take the same Rollover path.
        /// </summary>
        private void _miLeft_Click(object sender, EventArgs e)
        {
            ProcessKey(Keys.Left);
        }

        private void _miRight_Click(object sender, EventArgs e)
        {
            ProcessKey(Keys.Right);
        }

        private void _miWindows_Click(object sender, EventArgs e)
        {
            _appSession.GlobalCommands.ShowMainMenu();
        }

        private void _miMenu_Click(object sender, EventArgs e)
        {
            ShowMenu();
        }

        /// <summary>
        /// The control is added to the form before Add to _controls, so a duplicate window throws
        /// only after the control is already a child of the form.
        /// </summary>
        private void InitControl(Windows window, BaseUserControl control)
        {
            control._btnPrev.Click += _miLeft_Click;
            control._btnNext.Click += _miRight_Click;

            control.BackColor = SystemColors.ControlLightLight;
            Controls.Add(control);
            // Index 0 puts the new control on top of the z-order, so the control registered last
            // covers the others until Rollover brings one to front.
            Controls.SetChildIndex(control, 0);
            control.Dock = DockStyle.Fill;

            control.Init(_appSession);

            _controls.Add(window, control);
        }

        #region Implementation of BaseForm

        protected override void Init()
        {
            base.Init();

            // Маршрут
            _routeUserControl = new RouteUserControl();
            InitControl(Windows.Route, _routeUserControl);

            // Заявки
            _requestUserControl = new RequestUserControl();
            InitControl(Windows.Request, _requestUserControl);

            // Реализации
            _saleUserControl = new SaleUserControl();
            InitControl(Windows.Sale, _saleUserControl);

            // Платежи
            _paymentUserControl = new PaymentUserControl();
            InitControl(Windows.Payment, _paymentUserControl);

            // Долг клиентов
            _debetUserControl = new DebetUserControl();
            InitControl(Windows.Debet, _debetUserControl);

            _coupureUserControl = new CoupureUserControl();
            InitControl(Windows.Coupure, _coupureUserControl);

            _storCheckUserControl = new StorCheckUserControl();
            InitControl(Windows.StorCheck, _storCheckUserControl);

            // Возвраты на склад
            _goodsBackUserControl = new GoodsBackUserControl();
            InitControl(Windows.GoodsBack, _goodsBackUserControl);

            _restUserControl = new RestUserControl();
            InitControl(Windows.Rest, _restUserControl);

            // Each control's list fills its host control, and this is done once all controls
            // exist.
            foreach (var c in _controls.Values)
            {
                c.List.Dock = DockStyle.Fill;
            }

            // The first Rollover below needs at least one accessible control to stop, and this
            // check ensures there is one.
            if (_controls.All(x => !_appSession.AdminHelper.CheckAccess(x.Value.EntityName, false)))
            {
                MessageBox.Show("Нет прав доступа для работы с программой. Приложение будет закрыто.", "NorviTor");
                _appSession.GlobalCommands.CloseApplication(this, new EventArgs());
            }
            else
            {
                // With _activeControl still null, Rollover starts at the Route control. If Route
                // is not allowed, the recursive calls move forward from it while _prevControl
                // stays null.
                Rollover(true, _controls, true);
            }
        }

        /// <summary>
        /// Returns false for any key other than Left or Right to report it unhandled; after a
        /// switch it returns true.
        /// </summary>
        protected override bool ProcessKey(Keys key)
        {
            switch (key)
            {
                case Keys.Left:
                case Keys.Right:
                    Rollover(key == Keys.Right, _controls, true);
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// With the nine controls from Init, max is 8: going next from index 8 wraps to 0, and
        /// going back from 0 wraps to 8. Only the outermost call, with firstCall true, saves
        /// _prevControl, so controls skipped for lack of access never become the previous view.
        /// Each denied control triggers one more recursive step in the same direction until an
        /// allowed one is found.
        /// </summary>
        private void Rollover(bool next, Dictionary<Windows, BaseUserControl> controls, bool firstCall)
        {
            if (_activeControl == null)
            {
                _activeControl = controls[Windows.Route];
            }
            else
            {
                var controlList = controls.Values.ToList();
                var max = controlList.Count - 1;
                var index = controlList.IndexOf(_activeControl);

                if (firstCall)
                {
                    _prevControl = _activeControl;
                }

                if (next)
                {
                    _activeControl = index == max ? controlList[0] : controlList[index + 1];
                }
                else
                {
                    _activeControl = index == 0 ? controlList[max] : controlList[index - 1];
                }
            }

            if (!_appSession.AdminHelper.CheckAccess(_activeControl.EntityName, false))
            {
                Rollover(next, controls, false);
            }
            else
            {
                ChangeActiveControl(_prevControl, _activeControl);
            }
        }

        /// <summary>
        /// Handlers are removed from the old control and then added to the new one, so the clear
        /// buttons and filter hooks respond only on the visible control. The text filter is hooked
        /// only when the control supports it, but the date filter is always hooked.
        /// </summary>
        private void ChangeActiveControl(BaseUserControl prevControl, BaseUserControl activeControl)
        {
            if (prevControl != null)
            {
                if (prevControl.SupportTextFilter)
                {
                    WndProcHooker.UnhookWndProc(prevControl.TextFilter, WndMessages.WM_LBUTTONDOWN);
                }

                WndProcHooker.UnhookWndProc(prevControl.DateFilter, WndMessages.WM_LBUTTONDOWN);

                prevControl._btnClearDates.Click -= _btnClearDates_Click;
                prevControl._btnClearText.Click -= _btnClearText_Click;
            }

            // Фильтры
            if (activeControl.SupportTextFilter)
            {
                WndProcHooker.HookWndProc(activeControl.TextFilter, SetFilter_Click, WndMessages.WM_LBUTTONDOWN);
            }

            WndProcHooker.HookWndProc(activeControl.DateFilter, SetFilter_Click, WndMessages.WM_LBUTTONDOWN);

            activeControl._btnClearDates.Click += _btnClearDates_Click;
            activeControl._btnClearText.Click += _btnClearText_Click;

            _activeControl.BringToFront();
            Text = activeControl.Caption;
            SetCaption();
        }

        /// <summary>
        /// An empty CustomerName sends ApplyTextFilter down its clear branch, which clears the text
        /// filter on every control that allows clearing.
        /// </summary>
        private void _btnClearText_Click(object sender, EventArgs e)
        {
            if (_activeControl != null)
            {
                ApplyTextFilter(new ViewFilterInfo { CustomerName = string.Empty });
            }
        }

        /// <summary>
        /// Unlike the text filter, clearing dates affects and refreshes only the active control.
        /// </summary>
        private void _btnClearDates_Click(object sender, EventArgs e)
        {
            if (_activeControl != null)
            {
                _activeControl.ClearDateFilter();
                _activeControl.Controller.Refresh();
            }
        }

        /// <summary>
        /// Runs on WM_LBUTTONDOWN for the hooked filter controls. Comparing handles tells which
        /// filter was clicked. handled is set whenever a control is active, even if hwnd matches
        /// neither filter.
        /// </summary>
        private int SetFilter_Click(IntPtr hwnd, uint msg, uint wParam, int lParam, ref bool handled)
        {
            if (_activeControl != null)
            {
                handled = true;

                if (_activeControl.DateFilter.Handle == hwnd)
                {
                    _activeControl.FilterByDate();
                    _activeControl.Controller.Refresh();
                }
                else if (_activeControl.TextFilter.Handle == hwnd)
                {
                    if (_activeControl.SupportTextFilter)
                    {
                        // ApplyTextFilter does nothing if FilterByText returns null.
                        ApplyTextFilter(_activeControl.FilterByText());
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Runs only while the active control supports text filters. A null or empty CustomerName
        /// clears the filter on controls with AllowClearTextFilter. Otherwise the name is set, with
        /// a null object value, on controls with AllowSetTextFilter. Each control changed this way
        /// is refreshed.
        /// </summary>
        private void ApplyTextFilter(ViewFilterInfo filter)
        {
            // Применяем фильтр к тем контролам, что его поддерживают
            if (_activeControl != null && _activeControl.SupportTextFilter)
            {
                foreach (BaseUserControl control in _controls.Values)
                {
                    if (filter != null)
                    {
                        if (string.IsNullOrEmpty(filter.CustomerName))
                        {
                            if (control.AllowClearTextFilter)
                            {
                                control.ClearTextFilter();
                                control.Controller.Refresh();
                            }
                        }
                        else
                        {
                            if (control.AllowSetTextFilter)
                            {
                                control.SetTextFilterValue(filter.CustomerName, null);
                                control.Controller.Refresh();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The "Меню" soft key forwards to the active control's own menu and does nothing before
        /// Init has chosen one.
        /// </summary>
        private void ShowMenu()
        {
            if (_activeControl != null)
            {
                _activeControl.ShowMenu();
            }
        }

        #endregion

        /// <summary>
        /// Swaps the active and previous controls, so two calls return to the starting view. Like
        /// ShowWindow, it skips the access check done by Rollover.
        /// </summary>
        public void Back()
        {
            if (_prevControl != null)
            {
                var control = _prevControl;
                _prevControl = _activeControl;
                _activeControl = control;
                ChangeActiveControl(_prevControl, _activeControl);
            }
        }

        /// <summary>
        /// Opens a view directly and skips the access check. A window with no control throws
        /// KeyNotFoundException after _prevControl has taken the current view, and the catch drops
        /// it, so the active view stays as it was.
        /// </summary>
        public void ShowWindow(Windows window)
        {
            try
            {
                _prevControl = _activeControl;
                _activeControl = _controls[window];
                ChangeActiveControl(_prevControl, _activeControl);
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// Применение фильтра из внешних источников
        /// </summary>
        /// <param name="value"></param>
        /// <param name="objValue"></param>
        public void SetTextFilterValue(string value, object objValue)
        {
            // Unlike ApplyTextFilter, this does not depend on the active control and does not
            // treat an empty value as a clear. It passes objValue through to every control that
            // allows setting the filter.
            foreach (BaseUserControl control in _controls.Values)
            {
                if (control.AllowSetTextFilter)
                {
                    control.SetTextFilterValue(value, objValue);
                    control.Controller.Refresh();
                }
            }
        }

        #region Overrides of BaseForm

        /// <summary>
        /// Returns null before the first Rollover, and afterwards the grid of whichever control is
        /// shown.
        /// </summary>
        protected override DataGrid GetActiveGrid()
        {
            return _activeControl != null ? _activeControl.List : null;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Adds the "Меню" and "Окна" items to the inherited main menu and sizes the form to 240 by
        /// 268. KeyPreview is set so the form gets key events before its focused child controls.
        /// </summary>
        private void InitializeComponent()
        {
            this._miMenu = new System.Windows.Forms.MenuItem();
            this._miWindows = new System.Windows.Forms.MenuItem();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu
            // 
            this._mainMenu.MenuItems.Add(this._miMenu);
            this._mainMenu.MenuItems.Add(this._miWindows);
            // 
            // _lbCaption
            // 
            this._lbCaption.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(145)))), ((int)(((byte)(211)))));
            this._lbCaption.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this._lbCaption.Size = new System.Drawing.Size(240, 17);
            this._lbCaption.Text = "BaseForm";
            // 
            // panel1
            // 
            this.panel1.Size = new System.Drawing.Size(240, 17);
            // 
            // _pnInputPanelSite
            // 
            this._pnInputPanelSite.Location = new System.Drawing.Point(0, 268);
            this._pnInputPanelSite.Size = new System.Drawing.Size(240, 0);
            // 
            // _miMenu
            // 
            this._miMenu.Text = "Меню";
            // 
            // _miWindows
            // 
            this._miWindows.Text = "Окна";
            // 
            // ListForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.KeyPreview = true;
            this.MinimizeBox = false;
            this.Name = "ListForm";
            this.Text = "ListForm";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
