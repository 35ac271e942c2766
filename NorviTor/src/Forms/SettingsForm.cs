/*
 * Lets the user edit the application settings held in _appSession.AppSettings: the printer, the
 * default double-click action in routes, the user name, the server host and three list options.
 * Open loads these values into the controls, shows the form as a modal dialog, and writes them
 * back only when it closes with OK. The printer name lives in _edPrinter.Text and its address in
 * _edPrinter.Tag. Both are filled from the stored settings or by the Bluetooth device search, and
 * Open reads them back when it saves. The delete-database button acts at once, whatever the dialog
 * result is.
 */
using System;
using System.Windows.Forms;
using Common.Classes;
using NorviTor.Classes;
using PrinterSettings=Common.Classes.PrinterSettings;
using RouteAction=Common.Classes.RouteAction;

namespace NorviTor.Forms
{
    public class SettingsForm : BaseForm
    {
        /// <summary>
        /// OK and Cancel menu items, added to the form's main menu in that order.
        /// </summary>
        private readonly OKCancelMainMenu _menuItems;
        private Panel _pnBase;
        private Panel _pnPrinterSett;
        /// <summary>
        /// Text holds the printer name and Tag holds its device address; the two are always set
        /// together.
        /// </summary>
        private TextBox _edPrinter;
        private Button _btnSearchDev;
        private Label label1;
        private Panel panel3;
        private ComboBox _edRouteAction;
        private Label label2;
        private Panel panel2;
        private TextBox _edHost;
        private TextBox _edUserName;
        private Label label5;
        private Label label4;
        private Label label3;
        private Panel panel4;
        private CheckBox _edShowUpDown;
        private CheckBox _edAllowScroll;
        private CheckBox _edFilterByNumInDebet;
        private Button _btnRestart;
        private Panel panel5;
        private Button _btnHelp;
        private System.ComponentModel.IContainer components = null;


        public SettingsForm()
        {
            InitializeComponent();

            // InitializeComponent has to run first, because the buttons wired below are created
            // there and would still be null before it.
            _menuItems = new OKCancelMainMenu();
            _mainMenu.MenuItems.Add(_menuItems.OK);
            _mainMenu.MenuItems.Add(_menuItems.Cancel);

            _menuItems.OK.Click += OKButton_Click;
            _menuItems.Cancel.Click += CancelButton_Click;

            _btnRestart.Click += _btnRestartClick;
            _btnSearchDev.Click += _btnSearchDev_Click;

            _btnHelp.Click += _btnHelp_Click;
        }

        private void _btnHelp_Click(object sender, EventArgs e)
        {
            // Opens the "Index" help topic through BrowserLauncher, passing the current session.
            BrowserLauncher.ShowHelp("Index", _appSession);
        }

        protected override void Init()
        {
            base.Init();

            // Both text fields are registered with the input panel so the on-screen keyboard can
            // serve them.
            _appSession.SubscribeToInputPanel(_edHost);
            _appSession.SubscribeToInputPanel(_edUserName);
        }

        public void Open()
        {
            // The stored Printer string is parsed into an object here; on OK the same object gets
            // the edited name and address and is turned back into a string with ToString.
            var printerSettings = new PrinterSettings(_appSession.AppSettings.Printer);
            _edPrinter.Text = printerSettings.Name;
            _edPrinter.Tag = printerSettings.Address;
            using (new WaitCursor())
            {
                // The printer section is hidden when Bluetooth is unsupported; the check runs
                // under a wait cursor.
                _pnPrinterSett.Visible = BluetoothWrapper.IsSupported;
            }

            RouteAction defRouteAction = _appSession.AppSettings.RouteDefaultAction;
            // The combo items are added in the same order as the RouteAction values, so
            // SelectedIndex and the enum cast back and forth; reordering the items or the enum
            // changes which action is saved.
            _edRouteAction.SelectedIndex = (int) defRouteAction;
            // Each of the following controls mirrors one AppSettings property; the OK branch
            // writes them back to the same properties.
            _edUserName.Text = _appSession.AppSettings.UserName;
            _edHost.Text = _appSession.AppSettings.DefaultServerHost;
            _edAllowScroll.Checked = _appSession.AppSettings.AllowAutoScroll;
            _edShowUpDown.Checked = _appSession.AppSettings.ShowUpDown;
            _edFilterByNumInDebet.Checked = _appSession.AppSettings.FilterByNumberInDebet;

            // The user name is captured before the dialog so a change can be detected after OK;
            // the check is a plain string comparison, so a change of letter case alone also
            // counts.
            string oldUser = _appSession.AppSettings.UserName;

            // Nothing is written back unless the dialog closes with OK; Cancel leaves all settings
            // as they were.
            if (ShowDialog() == DialogResult.OK)
            {
                printerSettings.Name = _edPrinter.Text;
                // Tag holds the device address from the settings or from the last device search;
                // it is cast straight to string when saved.
                printerSettings.Address = (string)_edPrinter.Tag;
                _appSession.AppSettings.Printer = printerSettings.ToString();
                // The selected index maps straight onto the enum. For example, index 2, the third
                // item, is saved as (RouteAction)2.
                _appSession.AppSettings.RouteDefaultAction = (RouteAction) _edRouteAction.SelectedIndex;
                _appSession.AppSettings.UserName = _edUserName.Text;
                _appSession.AppSettings.DefaultServerHost = _edHost.Text;

                // Data reinitialisation happens only when the user name changed, and before the
                // list options are stored.
                if (oldUser != _appSession.AppSettings.UserName)
                {
                    // UserName and DefaultServerHost have already been assigned at this point, so
                    // the reinitialisation sees the new values.
                    _appSession.DbHelper.ReinitData();
                }

                // These options are stored whether or not the user name changed.
                _appSession.AppSettings.AllowAutoScroll = _edAllowScroll.Checked;
                _appSession.AppSettings.ShowUpDown = _edShowUpDown.Checked;
                _appSession.AppSettings.FilterByNumberInDebet = _edFilterByNumInDebet.Checked;
            }
        }

        protected override void SetCaption()
        {
            // The caption label shows the form's Text, which InitializeComponent sets.
            _lbCaption.Text = Text;
        }


        /// <summary>
        /// Creates a top-docked panel parented to this form and brought to the front; the caller
        /// owns it and must dispose it.
        /// </summary>
        private Panel CreateCaptBottomPart()
        {
            Panel pnResult = new Panel
                                        {
                                            Parent = this,
                                            BackColor = _lbCaption.BackColor,
                                            Text = String.Empty,
                                            Dock = DockStyle.Top
                                        };

            // BringToFront moves the panel to the top of the z-order, so it is drawn over the
            // other controls while the device is being selected.
            pnResult.BringToFront();

            return pnResult;
        }

        /// <summary>
        /// Flow: check Bluetooth support, power the radio on if needed, show the temporary panel,
        /// let the user pick a device, then restore the panel and the radio.
        /// </summary>
        private void _btnSearchDev_Click(object sender, EventArgs e)
        {
            if (!BluetoothWrapper.IsSupported)
            {
                // Nothing else is changed here; the radio is not touched and the printer fields
                // stay as they are.
                MessageBox.Show("Bluetooth соединение не поддерживается!");
                return;
            }

            // Bluetooth is switched on only if it was off, and needDisconnect makes sure it is
            // switched off again afterwards, so the radio ends in its earlier state.
            bool needDisconnect = false;
            if (BluetoothWrapper.IsPowerOff)
            {
                BluetoothWrapper.Connect();
                needDisconnect = true;
            }

            // A temporary panel in the caption colour is docked at the top during device
            // selection; the finally block hides and disposes it even if selection throws.
            Panel pnExit = CreateCaptBottomPart();
            // The panel is shown before SelectDevice is called, so it stays visible for the whole
            // selection.
            pnExit.Visible = true;
            try
            {
                string name, address;
                // The printer fields change only when a device was actually chosen; otherwise the
                // previous name and address stay.
                if (BluetoothWrapper.SelectDevice(out name, out address))
                {
                    _edPrinter.Text = name;
                    _edPrinter.Tag = address;
                }
            }
            finally
            {
                pnExit.Visible = false;
                // Disposing the panel also removes it from the form's controls, so each search
                // leaves no panel behind.
                pnExit.Dispose();

                if (needDisconnect)
                {
                    BluetoothWrapper.Disconnect();
                }
            }
        }

        /// <summary>
        /// Deletes the local database right away, independent of OK or Cancel on this form; No is
        /// the default button, so an accidental confirm keeps the data.
        /// </summary>
        private void _btnRestartClick(object sender, EventArgs e)
        {
            DialogResult dr = MessageBox.Show("Существующие данные будут удалены! " +
                "Данные не отправленные на сервер будут утеряны! " +
                "По окончании удаления необходимо будет произвести синхронизацию.\n\n" +
                "Продолжить удаление?", "NorviTor", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (dr == DialogResult.Yes)
            {
                // The settings dialog stays open after this; edits made on the form are still
                // saved or dropped by OK or Cancel as usual.
                _appSession.SyncManager.DeleteDb();
            }
        }

        #region Infrastructure

        protected override void Dispose( bool disposing )
        {
            // The null check covers the case where components was never set; base.Dispose then
            // releases the form itself.
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// The top-docked panels inside _pnBase stack in reverse order of adding. panel2, added
        /// last, sits at y 0, then panel3 at 98, _pnPrinterSett at 143 and panel4 at 187. When Open
        /// hides _pnPrinterSett, its 44-pixel slot closes up and panel4 moves up.
        /// </summary>
        private void InitializeComponent()
        {
            _pnBase = new System.Windows.Forms.Panel();
            panel5 = new System.Windows.Forms.Panel();
            _btnHelp = new System.Windows.Forms.Button();
            _btnRestart = new System.Windows.Forms.Button();
            panel4 = new System.Windows.Forms.Panel();
            _edFilterByNumInDebet = new System.Windows.Forms.CheckBox();
            _edShowUpDown = new System.Windows.Forms.CheckBox();
            _edAllowScroll = new System.Windows.Forms.CheckBox();
            _pnPrinterSett = new System.Windows.Forms.Panel();
            _edPrinter = new System.Windows.Forms.TextBox();
            _btnSearchDev = new System.Windows.Forms.Button();
            label1 = new System.Windows.Forms.Label();
            panel3 = new System.Windows.Forms.Panel();
            _edRouteAction = new System.Windows.Forms.ComboBox();
            label2 = new System.Windows.Forms.Label();
            panel2 = new System.Windows.Forms.Panel();
            _edHost = new System.Windows.Forms.TextBox();
            _edUserName = new System.Windows.Forms.TextBox();
            label5 = new System.Windows.Forms.Label();
            label4 = new System.Windows.Forms.Label();
            label3 = new System.Windows.Forms.Label();
            panel1.SuspendLayout();
            _pnBase.SuspendLayout();
            panel5.SuspendLayout();
            panel4.SuspendLayout();
            _pnPrinterSett.SuspendLayout();
            panel3.SuspendLayout();
            panel2.SuspendLayout();
            SuspendLayout();
            // 
            // _lbCaption
            // 
            _lbCaption.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(55)), ((System.Byte)(145)), ((System.Byte)(211)));
            _lbCaption.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            _lbCaption.Size = new System.Drawing.Size(240, 17);
            // 
            // panel1
            // 
            panel1.Size = new System.Drawing.Size(240, 17);
            // 
            // _pnInputPanelSite
            // 
            _pnInputPanelSite.Location = new System.Drawing.Point(0, 268);
            _pnInputPanelSite.Size = new System.Drawing.Size(240, 0);
            // 
            // _pnBase
            // 
            _pnBase.AutoScroll = true;
            _pnBase.Controls.Add(panel5);
            _pnBase.Controls.Add(panel4);
            _pnBase.Controls.Add(_pnPrinterSett);
            _pnBase.Controls.Add(panel3);
            _pnBase.Controls.Add(panel2);
            _pnBase.Dock = System.Windows.Forms.DockStyle.Fill;
            _pnBase.Location = new System.Drawing.Point(0, 17);
            _pnBase.Name = "_pnBase";
            _pnBase.Size = new System.Drawing.Size(240, 251);
            // 
            // panel5
            // 
            panel5.Controls.Add(_btnHelp);
            panel5.Controls.Add(_btnRestart);
            panel5.Dock = System.Windows.Forms.DockStyle.Bottom;
            panel5.Location = new System.Drawing.Point(0, 252);
            panel5.Name = "panel5";
            panel5.Size = new System.Drawing.Size(227, 44);
            // 
            // _btnHelp
            // 
            _btnHelp.Location = new System.Drawing.Point(7, 10);
            _btnHelp.Name = "_btnHelp";
            _btnHelp.Size = new System.Drawing.Size(28, 22);
            _btnHelp.TabIndex = 9;
            _btnHelp.Text = "?";
            // 
            // _btnRestart
            // 
            _btnRestart.Location = new System.Drawing.Point(58, 10);
            _btnRestart.Name = "_btnRestart";
            _btnRestart.Size = new System.Drawing.Size(159, 22);
            _btnRestart.TabIndex = 8;
            _btnRestart.Text = "Удалить базу данных";
            // 
            // panel4
            // 
            panel4.Controls.Add(_edFilterByNumInDebet);
            panel4.Controls.Add(_edShowUpDown);
            panel4.Controls.Add(_edAllowScroll);
            panel4.Dock = System.Windows.Forms.DockStyle.Top;
            panel4.Location = new System.Drawing.Point(0, 187);
            panel4.Name = "panel4";
            panel4.Size = new System.Drawing.Size(227, 65);
            // 
            // _edFilterByNumInDebet
            // 
            _edFilterByNumInDebet.Location = new System.Drawing.Point(7, 39);
            _edFilterByNumInDebet.Name = "_edFilterByNumInDebet";
            _edFilterByNumInDebet.Size = new System.Drawing.Size(230, 20);
            _edFilterByNumInDebet.TabIndex = 0;
            _edFilterByNumInDebet.Text = "Фильтр по номеру в дебеторке";
            // 
            // _edShowUpDown
            // 
            _edShowUpDown.Location = new System.Drawing.Point(7, 21);
            _edShowUpDown.Name = "_edShowUpDown";
            _edShowUpDown.Size = new System.Drawing.Size(230, 20);
            _edShowUpDown.TabIndex = 0;
            _edShowUpDown.Text = "Показать кнопки Вверх/Вниз";
            // 
            // _edAllowScroll
            // 
            _edAllowScroll.Location = new System.Drawing.Point(7, 3);
            _edAllowScroll.Name = "_edAllowScroll";
            _edAllowScroll.Size = new System.Drawing.Size(230, 20);
            _edAllowScroll.TabIndex = 0;
            _edAllowScroll.Text = "Включить прокрутку в списках";
            // 
            // _pnPrinterSett
            // 
            _pnPrinterSett.Controls.Add(_edPrinter);
            _pnPrinterSett.Controls.Add(_btnSearchDev);
            _pnPrinterSett.Controls.Add(label1);
            _pnPrinterSett.Dock = System.Windows.Forms.DockStyle.Top;
            _pnPrinterSett.Location = new System.Drawing.Point(0, 143);
            _pnPrinterSett.Name = "_pnPrinterSett";
            _pnPrinterSett.Size = new System.Drawing.Size(227, 44);
            // 
            // _edPrinter
            // 
            _edPrinter.Location = new System.Drawing.Point(3, 20);
            _edPrinter.Name = "_edPrinter";
            _edPrinter.Size = new System.Drawing.Size(189, 21);
            _edPrinter.TabIndex = 0;
            // 
            // _btnSearchDev
            // 
            _btnSearchDev.Location = new System.Drawing.Point(198, 20);
            _btnSearchDev.Name = "_btnSearchDev";
            _btnSearchDev.Size = new System.Drawing.Size(39, 21);
            _btnSearchDev.TabIndex = 1;
            _btnSearchDev.Text = "...";
            // 
            // label1
            // 
            label1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            label1.Location = new System.Drawing.Point(24, 3);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(193, 15);
            label1.Text = "Выберите принтер";
            label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // panel3
            // 
            panel3.Controls.Add(_edRouteAction);
            panel3.Controls.Add(label2);
            panel3.Dock = System.Windows.Forms.DockStyle.Top;
            panel3.Location = new System.Drawing.Point(0, 98);
            panel3.Name = "panel3";
            panel3.Size = new System.Drawing.Size(227, 45);
            // 
            // _edRouteAction
            // 
            _edRouteAction.Items.Add("Создать Заказ");
            _edRouteAction.Items.Add("Создать Продажу");
            _edRouteAction.Items.Add("Открыть дебеторку");
            _edRouteAction.Items.Add("Показать инф-цию о клиенте");
            _edRouteAction.Location = new System.Drawing.Point(3, 20);
            _edRouteAction.Name = "_edRouteAction";
            _edRouteAction.Size = new System.Drawing.Size(234, 22);
            _edRouteAction.TabIndex = 0;
            // 
            // label2
            // 
            label2.Location = new System.Drawing.Point(3, 3);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(193, 15);
            label2.Text = "Двойной клик в маршрутах:";
            // 
            // panel2
            // 
            panel2.Controls.Add(_edHost);
            panel2.Controls.Add(_edUserName);
            panel2.Controls.Add(label5);
            panel2.Controls.Add(label4);
            panel2.Controls.Add(label3);
            panel2.Dock = System.Windows.Forms.DockStyle.Top;
            panel2.Location = new System.Drawing.Point(0, 0);
            panel2.Name = "panel2";
            panel2.Size = new System.Drawing.Size(227, 98);
            // 
            // _edHost
            // 
            _edHost.Location = new System.Drawing.Point(3, 75);
            _edHost.Name = "_edHost";
            _edHost.Size = new System.Drawing.Size(234, 21);
            _edHost.TabIndex = 1;
            // 
            // _edUserName
            // 
            _edUserName.Location = new System.Drawing.Point(3, 36);
            _edUserName.Name = "_edUserName";
            _edUserName.Size = new System.Drawing.Size(234, 21);
            _edUserName.TabIndex = 0;
            // 
            // label5
            // 
            label5.Location = new System.Drawing.Point(3, 58);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(104, 15);
            label5.Text = "Сервер:";
            // 
            // label4
            // 
            label4.Location = new System.Drawing.Point(3, 19);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(119, 15);
            label4.Text = "Имя пользователя:";
            // 
            // label3
            // 
            label3.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            label3.Location = new System.Drawing.Point(24, 3);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(193, 20);
            label3.Text = "Cоединение с сервером";
            label3.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // SettingsForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            ClientSize = new System.Drawing.Size(240, 268);
            ControlBox = false;
            Controls.Add(_pnBase);
            KeyPreview = true;
            MinimizeBox = false;
            Name = "SettingsForm";
            Text = "Настройки программы";
            Controls.SetChildIndex(_pnInputPanelSite, 0);
            Controls.SetChildIndex(panel1, 0);
            Controls.SetChildIndex(_pnBase, 0);
            panel1.ResumeLayout(false);
            _pnBase.ResumeLayout(false);
            panel5.ResumeLayout(false);
            panel4.ResumeLayout(false);
            _pnPrinterSett.ResumeLayout(false);
            panel3.ResumeLayout(false);
            panel2.ResumeLayout(false);
            ResumeLayout(false);

        }

        #endregion
    }
}
