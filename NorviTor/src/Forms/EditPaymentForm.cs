/*
 * Shows a payment header in a modal dialog and lets the user edit it, with PaymentEditController
 * loading, saving, cancelling and resetting the data. Init must run before New, Edit or
 * OpenByBase, because those calls use the controller that Init obtains. Each opening adds the
 * controller's DocHeader to _headerSource, so the firm, currency, customer, rate and amount fields
 * bind to it, and shows the dialog. After the dialog closes, the form, binding and controller are
 * cleared. An on-screen numeric keypad types into whichever amount or rate field last had focus.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Common.Classes;
using Common.Controllers;
using Common.DB;
using NorviTor.Classes;
using Common.GPS;
using NorviTor.Controls;

namespace NorviTor.Forms
{
    /// <summary>
    /// Entry form for a payment document; New, Edit and OpenByBase each show it modally and clear
    /// the bound data once the dialog closes.
    /// </summary>
    public class EditPaymentForm : BaseForm
    {
        private TextBox _edCustomer;
        private Button _btnCustomerSearch;
        private Label label7;
        private Label label2;
        private Panel _pnBase;
        private NumericTextBox _edSumma;
        private ContextMenu _mnClient;
        private MenuItem _miCustomerInfo;
        private BindingSource _headerSource;
        private ComboBox _edCurrency;
        private Label label5;
        private NumericTextBox _edCourse;
        private Label label1;
        private readonly OKCancelMainMenu _menuItems;
        private readonly VirtualKeyboard _keyboard;
        private Panel panel2;
        private Panel panel3;
        private Label _edBaseDescr;
        private Label label3;
        private Panel _pnKeyboard;
        private Button _btnFirmaInfoS;
        private ComboBox _edFirma;
        private Label label12;
        private PaymentDto _paymentDocDto;
        private TextBox _activeControl;
        private PaymentEditController _controller;

        public EditPaymentForm()
        {
            InitializeComponent();

            _menuItems = new OKCancelMainMenu();
            _mainMenu.MenuItems.Add(_menuItems.OK);
            _mainMenu.MenuItems.Add(_menuItems.Cancel);

            _menuItems.OK.Click += OKButton_Click;
            _menuItems.Cancel.Click += CancelButton_Click;

            // The keypad is built in _pnKeyboard, which panel3 docks at its top, below the entry
            // fields.
            _keyboard = new VirtualKeyboard(_pnKeyboard, VirtualKeyboardType.UNumeric);
            _keyboard.OnButtonClicked += _keyboard_OnButtonClicked;
            _edSumma.GotFocus += _edSumma_GotFocus;
            _edCourse.GotFocus += _edSumma_GotFocus;
        }

        /// <summary>
        /// Both numeric fields share this handler. The reference is never cleared, so after the
        /// first focus the keypad keeps typing into the last amount or rate field, even when focus
        /// moves to another control or the form is opened again.
        /// </summary>
        private void _edSumma_GotFocus(object sender, EventArgs e)
        {
            _activeControl = sender as TextBox;
        }

        private void _keyboard_OnButtonClicked(object sender, ButtonClickedArgs e)
        {
            var letter = new IntPtr(e.Letter);
            // Stays null until the amount or rate field has had focus, so keypad presses before
            // that are dropped.
            if (_activeControl != null)
            {
                // WM_CHAR makes the pressed key reach the focused field as typed input and go
                // through its own validation.
                WndApiHelper.SendMessage(_activeControl.Handle, WndMessages.WM_CHAR, letter, IntPtr.Zero);
            }
        }

        #region Override Methods
        protected override void Init()
        {
            base.Init();

            // The controller is taken here, not in the constructor, so New, Edit and OpenByBase
            // depend on Init having run first.
            _controller = _appSession.ControllerManager.GetController<PaymentEditController>();
            _controller.Init(this);

            // Each combo shows a lookup's Name and stores its Id, and the SelectedValue bindings
            // write that Id into FirmaId or CurrencyId on the header.
            _edCurrency.DataSource = _appSession.DbHelper.Currencies;
            _edCurrency.DisplayMember = "Name";
            _edCurrency.ValueMember = "Id";

            _edFirma.DataSource = _appSession.DbHelper.Firms;
            _edFirma.DisplayMember = "Name";
            _edFirma.ValueMember = "Id";

            _controller.OnCustomerLoaded += Controller_OnCustomerLoaded;

            // These clicks go straight to controller handlers, so the form itself does no customer
            // or firm lookup.
            _btnCustomerSearch.Click += _controller.SearchCustomer_Click;
            _miCustomerInfo.Click += _controller.ShowCustomerInfo_Click;
            _btnFirmaInfoS.Click += _controller.ShowFirmaInfo_Click;
        }

        private void Controller_OnCustomerLoaded(object sender, CustomerDataEventArgs e)
        {
            // The text is set directly as well as through the CustomerName binding, which is why
            // the form's ResetData clears _edCustomer by hand.
            _edCustomer.Text = e.Customer.Name;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Добавление нового догумента оплаты
        /// </summary>
        public void New()
        {
            _paymentDocDto = null;
            Open(null);
        }

        /// <summary>
        /// Редактирование существующего документа оплаты
        /// </summary>
        /// <param name="doc">Документ для редактирования</param>
        public void Edit(PaymentDto doc)
        {
            _paymentDocDto = doc;
            Open(doc);
        }

        private void Open(PaymentDto doc)
        {
            // GPS tracking runs while the form is open; closing the form, saved or not, puts it back
            // on the timetable.
            _appSession.GpsManager.GPSState = GPSState.StartedByUser;

            _controller.Open(doc);
            OpenForm();
        }

        /// <summary>
        /// Редактирование документа по основанию - Дебиторке
        /// </summary>
        /// <param name="baseDoc">Документ основания - Дебиторка</param>
        public void OpenByBase(DebetDto baseDoc)
        {
            // A payment opened from a base document is also treated as new, so a successful save
            // logs it with the new-payment action.
            _paymentDocDto = null;
            // The form is shown only when the controller accepts the base document; otherwise the
            // controller's partial state is cleared.
            if (_controller.OpenByBase(baseDoc))
            {
                OpenForm();
            }
            else
            {
                // Only the controller is reset here, because nothing has been added to
                // _headerSource yet.
                _controller.ResetData();
            }
        }

        /// <summary>
        /// Редактирование документа по основанию - Заказом
        /// </summary>
        /// <param name="baseDoc">Документ основания - Заказом</param>
        public void OpenByBase(DocDto baseDoc)
        {
            _paymentDocDto = null;
            if (_controller.OpenByBase(baseDoc))
            {
                OpenForm();
            }
            else
            {
                _controller.ResetData();
            }
        }

        private void OpenForm()
        {
            // The header is added fresh on every open and ResetData clears it afterwards, so the
            // binding source never holds more than one header.
            _headerSource.Add(_controller.DocHeader);
            SetReadOnlyState();

            ShowDialog();
            _appSession.GpsManager.GPSState = GPSState.Execution;

            // Runs after ShowDialog returns, whether the user saved or cancelled, so a reused form
            // starts empty.
            ResetData();
        }

        private void ResetData()
        {
            _edCustomer.Text = string.Empty;
            // Removing the header leaves the binding empty until OpenForm adds the next one.
            _headerSource.Clear();

            _controller.ResetData();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Установка режима "Только для чтения"
        /// </summary>
        private void SetReadOnlyState()
        {
            // One flag locks both panels together: the firm, currency, customer, rate and amount
            // inputs, plus the base description area.
            panel2.Enabled = panel3.Enabled = !_controller.DocHeader.ReadOnly;
            // Copies the state of _pnBase, not the read-only flag: this form never changes
            // _pnBase, so the keypad is not disabled for locked documents here.
            _keyboard.Enabled = _pnBase.Enabled;
            // Customer search is allowed only for a payment with no debt or order base, since
            // those bases fix the customer.
            _btnCustomerSearch.Enabled = (!_controller.DocHeader.DebetId.HasValue) && (!_controller.DocHeader.OrderId.HasValue);
        }
        #endregion

        #region Overrides
        protected override void OKClicked()
        {
            if (_controller.DocHeader.ReadOnly)
            {
                // A read-only document closes without EndEdit or save, and no GPS entry is
                // written.
                base.OKClicked();
                return;
            }
            // Bindings update on validation, so EndEdit pushes any pending value of the focused
            // field into the header before saving.
            _headerSource.EndEdit();

            // When saving fails the form stays open and GPS stays on, letting the user correct the
            // data.
            if (_controller.ChangesSaved())
            {
                // A new payment is logged with action 30 and no customer (-1); an edited one with
                // action 31 and its customer id.
                if (_paymentDocDto == null)
                {
                    _appSession.GpsManager.WriteInfoRightNow(30, -1);
                }
                else
                {
                    _appSession.GpsManager.WriteInfoRightNow(31, _paymentDocDto.CustomerId);
                }
                _appSession.GpsManager.GPSState = GPSState.Execution;
                base.OKClicked();
            }
        }

        protected override void CancelClicked()
        {
            // The list holds the edited payment itself, so its old values are put back.
            _controller.CancelChanges();
            // The revert happens before the base class closes the dialog, and OpenForm then clears
            // the data.
            base.CancelClicked();
        }
        #endregion

        #region Designer Code
        protected override void Dispose(bool disposing)
        {
            // Only components is disposed here, and the base class handles the controls it owns.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this._edCustomer = new TextBox();
            this._mnClient = new ContextMenu();
            this._miCustomerInfo = new MenuItem();
            this._headerSource = new BindingSource(this.components);
            this._btnCustomerSearch = new Button();
            this.label7 = new Label();
            this.label2 = new Label();
            this._pnBase = new Panel();
            this.panel3 = new Panel();
            this._edBaseDescr = new Label();
            this.label3 = new Label();
            this._pnKeyboard = new Panel();
            this.panel2 = new Panel();
            this._btnFirmaInfoS = new Button();
            this._edFirma = new ComboBox();
            this.label12 = new Label();
            this._edCurrency = new ComboBox();
            this.label1 = new Label();
            this.label5 = new Label();
            this._edCourse = new NumericTextBox();
            this._edSumma = new NumericTextBox();
            this.panel1.SuspendLayout();
            ((ISupportInitialize)(this._headerSource)).BeginInit();
            this._pnBase.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // _lbCaption
            // 
            this._lbCaption.BackColor = Color.FromArgb(55, 145, 211);
            this._lbCaption.Font = new Font("Tahoma", 9F, FontStyle.Bold);
            this._lbCaption.Size = new Size(240, 17);
            // 
            // panel1
            // 
            this.panel1.Size = new Size(240, 17);
            // 
            // _pnInputPanelSite
            // 
            this._pnInputPanelSite.Location = new Point(0, 268);
            this._pnInputPanelSite.Size = new Size(240, 0);
            // 
            // _edCustomer
            // 
            this._edCustomer.BackColor = SystemColors.Info;
            this._edCustomer.ContextMenu = this._mnClient;
            this._edCustomer.DataBindings.Add(new Binding("Text", this._headerSource, "CustomerName", true));
            this._edCustomer.Font = new Font("Tahoma", 10F, FontStyle.Regular);
            this._edCustomer.Location = new Point(3, 48);
            this._edCustomer.Name = "_edCustomer";
            this._edCustomer.ReadOnly = true;
            this._edCustomer.Size = new Size(192, 23);
            this._edCustomer.TabIndex = 2;
            // 
            // _mnClient
            // 
            this._mnClient.MenuItems.Add(this._miCustomerInfo);
            // 
            // _miCustomerInfo
            // 
            this._miCustomerInfo.Text = "Информация...";
            // 
            // _headerSource
            // 
            this._headerSource.DataSource = typeof(PaymentDto);
            // 
            // _btnCustomerSearch
            // 
            this._btnCustomerSearch.Location = new Point(197, 48);
            this._btnCustomerSearch.Name = "_btnCustomerSearch";
            this._btnCustomerSearch.Size = new Size(39, 23);
            this._btnCustomerSearch.TabIndex = 3;
            this._btnCustomerSearch.Text = "...";
            // 
            // label7
            // 
            this.label7.Location = new Point(3, 103);
            this.label7.Name = "label7";
            this.label7.Size = new Size(48, 15);
            this.label7.Text = "Сумма";
            // 
            // label2
            // 
            this.label2.Location = new Point(3, 33);
            this.label2.Name = "label2";
            this.label2.Size = new Size(75, 15);
            this.label2.Text = "Клиент / ТТ";
            // 
            // _pnBase
            // 
            this._pnBase.AutoScroll = true;
            this._pnBase.Controls.Add(this.panel3);
            this._pnBase.Controls.Add(this.panel2);
            this._pnBase.Dock = DockStyle.Fill;
            this._pnBase.Location = new Point(0, 17);
            this._pnBase.Name = "_pnBase";
            this._pnBase.Size = new Size(240, 251);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this._edBaseDescr);
            this.panel3.Controls.Add(this.label3);
            this.panel3.Controls.Add(this._pnKeyboard);
            this.panel3.Dock = DockStyle.Top;
            this.panel3.Location = new Point(0, 128);
            this.panel3.Name = "panel3";
            this.panel3.Size = new Size(240, 123);
            // 
            // _edBaseDescr
            // 
            this._edBaseDescr.DataBindings.Add(new Binding("Text", this._headerSource, "BaseDocDescription", true));
            this._edBaseDescr.Dock = DockStyle.Fill;
            this._edBaseDescr.Location = new Point(0, 68);
            this._edBaseDescr.Name = "_edBaseDescr";
            this._edBaseDescr.Size = new Size(240, 55);
            this._edBaseDescr.Text = "_edBaseDescr";
            // 
            // label3
            // 
            this.label3.Dock = DockStyle.Top;
            this.label3.Location = new Point(0, 52);
            this.label3.Name = "label3";
            this.label3.Size = new Size(240, 16);
            this.label3.Text = "Оплата создана на основании:";
            // 
            // _pnKeyboard
            // 
            this._pnKeyboard.Dock = DockStyle.Top;
            this._pnKeyboard.Location = new Point(0, 0);
            this._pnKeyboard.Name = "_pnKeyboard";
            this._pnKeyboard.Size = new Size(240, 52);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this._btnFirmaInfoS);
            this.panel2.Controls.Add(this._edFirma);
            this.panel2.Controls.Add(this.label12);
            this.panel2.Controls.Add(this._edCurrency);
            this.panel2.Controls.Add(this.label7);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Controls.Add(this.label2);
            this.panel2.Controls.Add(this.label5);
            this.panel2.Controls.Add(this._btnCustomerSearch);
            this.panel2.Controls.Add(this._edCourse);
            this.panel2.Controls.Add(this._edCustomer);
            this.panel2.Controls.Add(this._edSumma);
            this.panel2.Dock = DockStyle.Top;
            this.panel2.Location = new Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(240, 128);
            // 
            // _btnFirmaInfoS
            // 
            this._btnFirmaInfoS.Font = new Font("Tahoma", 10F, FontStyle.Bold);
            this._btnFirmaInfoS.Location = new Point(197, 3);
            this._btnFirmaInfoS.Name = "_btnFirmaInfoS";
            this._btnFirmaInfoS.Size = new Size(39, 23);
            this._btnFirmaInfoS.TabIndex = 1;
            this._btnFirmaInfoS.Text = "i";
            // 
            // _edFirma
            // 
            this._edFirma.DataBindings.Add(new Binding("SelectedValue", this._headerSource, "FirmaId", true));
            this._edFirma.Font = new Font("Tahoma", 12F, FontStyle.Regular);
            this._edFirma.Location = new Point(59, 3);
            this._edFirma.Name = "_edFirma";
            this._edFirma.Size = new Size(136, 27);
            this._edFirma.TabIndex = 0;
            // 
            // label12
            // 
            this.label12.Font = new Font("Tahoma", 10F, FontStyle.Regular);
            this.label12.Location = new Point(3, 3);
            this.label12.Name = "label12";
            this.label12.Size = new Size(53, 20);
            this.label12.Text = "Фирма";
            // 
            // _edCurrency
            // 
            this._edCurrency.DataBindings.Add(new Binding("SelectedValue", this._headerSource, "CurrencyId", true));
            this._edCurrency.Font = new Font("Tahoma", 12F, FontStyle.Regular);
            this._edCurrency.Location = new Point(57, 74);
            this._edCurrency.Name = "_edCurrency";
            this._edCurrency.Size = new Size(79, 27);
            this._edCurrency.TabIndex = 4;
            // 
            // label1
            // 
            this.label1.Location = new Point(140, 74);
            this.label1.Name = "label1";
            this.label1.Size = new Size(31, 20);
            this.label1.Text = "Курс";
            // 
            // label5
            // 
            this.label5.Location = new Point(3, 74);
            this.label5.Name = "label5";
            this.label5.Size = new Size(48, 15);
            this.label5.Text = "Валюта";
            // 
            // _edCourse
            // 
            this._edCourse.DataBindings.Add(new Binding("Text", this._headerSource, "Course", true, DataSourceUpdateMode.OnValidation, null, "#.###"));
            this._edCourse.Font = new Font("Tahoma", 10F, FontStyle.Regular);
            this._edCourse.Location = new Point(173, 74);
            this._edCourse.MaxLength = 6;
            this._edCourse.Name = "_edCourse";
            this._edCourse.NumericValueType = NumericValueTypes.Decimal;
            this._edCourse.Size = new Size(63, 23);
            this._edCourse.TabIndex = 5;
            // 
            // _edSumma
            // 
            this._edSumma.DataBindings.Add(new Binding("Text", this._headerSource, "Summa", true, DataSourceUpdateMode.OnValidation, null, "#.##"));
            this._edSumma.Font = new Font("Tahoma", 10F, FontStyle.Regular);
            this._edSumma.Location = new Point(57, 103);
            this._edSumma.MaxLength = 6;
            this._edSumma.Name = "_edSumma";
            this._edSumma.NumericValueType = NumericValueTypes.Decimal;
            this._edSumma.Size = new Size(79, 23);
            this._edSumma.TabIndex = 6;
            // 
            // EditPaymentForm
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this._pnBase);
            this.KeyPreview = true;
            this.MinimizeBox = false;
            this.Name = "EditPaymentForm";
            this.Text = "Оплата";
            this.Controls.SetChildIndex(this._pnInputPanelSite, 0);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this._pnBase, 0);
            this.panel1.ResumeLayout(false);
            ((ISupportInitialize)(this._headerSource)).EndInit();
            this._pnBase.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Owns the binding source, so disposing it in Dispose also releases _headerSource.
        /// </summary>
        private IContainer components = null;
        #endregion
    }
}
