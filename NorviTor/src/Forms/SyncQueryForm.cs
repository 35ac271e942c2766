/*
 * Asks whether the user is in the office or on the road, starts sync through a progress form, and
 * saves the choice. Open loads the saved SyncConnType and GPRS entry from AppSettings into the
 * radio buttons and combo, then blocks in ShowDialog. The Start handler maps the checked buttons
 * to _connectionType, and Open writes that field back once the dialog ends. The connection-type
 * buttons and the GPRS combo are created hidden, so by default only the area choice is on screen.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using NorviTor.Classes;
using Common.Classes;

namespace NorviTor.Forms
{
	/// <summary>
	/// Asks for the location and connection type, runs sync, and writes the choice back to
	/// AppSettings when closed.
	/// </summary>
	public class SyncQueryForm : Form
	{
		#region --//-- declare data section --//--
		private System.ComponentModel.IContainer components = null;
		private AppSession _appSession;
		/// <summary>
		/// Defaults to RemoteAuto, to match the designer's checked buttons. Open overwrites it from
		/// settings, and Start updates it.
		/// </summary>
		private SyncConnType _connectionType = SyncConnType.RemoteAuto;
		/// <summary>
		/// Supplies the Close menu item that the constructor adds to the main menu.
		/// </summary>
		private readonly CloseMainMenu _menuItems;
		#endregion

		#region --//-- constructors, distructors section --//--
		public SyncQueryForm()
		{
		  InitializeComponent();
			_menuItems = new CloseMainMenu();
			_mainMenu.MenuItems.Add(_menuItems.Close);
			_menuItems.Close.Click += Close_Click;
			_btnStart.Click += _btnStartClick;
			// This is wired before Open sets the saved checks. Restoring LocalGprs or RemoteGprs
			// therefore fires it and enables the combo.
			_rbConnGprs.CheckedChanged += RbConnGprsCheckedChanged;
		}
		#endregion

		#region --//-- eventhandler section --//--
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// The form runs full screen with minimize turned off.
			MinimizeBox = false;
			WindowState = FormWindowState.Maximized;
		}

		private void Close_Click(object sender, EventArgs e)
		{
			// This ends ShowDialog in Open. Closing without pressing Start saves the loaded type
			// back unchanged.
			Close();
		}
		#endregion

		#region --//-- base methods section --//--
		public void Open(AppSession appSession)
		{
		  _appSession = appSession;

			// GprsConnections
			GetGprsConnections();

			// ConnectionType
			_connectionType = _appSession.AppSettings.ConnectionType;

			// A value not listed here leaves the designer defaults, "В пути" plus automatic
			// selection.
			switch (_connectionType) 
			{
				case SyncConnType.LocalAuto:
					_rbLocalArea.Checked = true;
					_rbConnAuto.Checked = true;
					break;
				case SyncConnType.LocalWiFi:
					_rbLocalArea.Checked = true;
					_rbConnWiFi.Checked = true;
					break;
				case SyncConnType.LocalGprs:
					_rbLocalArea.Checked = true;
					_rbConnGprs.Checked = true;
					break;
				case SyncConnType.RemoteAuto:
					_rbGlobalArea.Checked = true;
					_rbConnAuto.Checked = true;
					break;
				case SyncConnType.RemoteWiFi:
					_rbGlobalArea.Checked = true;
					_rbConnWiFi.Checked = true;
					break;
				case SyncConnType.RemoteGprs:
					_rbGlobalArea.Checked = true;
					_rbConnGprs.Checked = true;
					break;
			}
			// ConnectionEntry
			var savedEntry = _appSession.AppSettings.ConnGprsEntry;
			// The saved entry is restored only if it is still among the RAS entries. Otherwise the
			// combo keeps its current text.
			if (_edGprsConnections.Items.Contains(savedEntry))
			{
				_edGprsConnections.Text = savedEntry;
			}

			// Blocks until the form closes, so everything below runs only after the user leaves
			// the dialog.
			ShowDialog();

			// Save settings
			_appSession.AppSettings.ConnectionType = _connectionType;
			// If the saved entry was not in the list, whatever text the combo holds is saved,
			// replacing the old entry.
			_appSession.AppSettings.ConnGprsEntry = _edGprsConnections.Text;

			var form = _appSession.GlobalCommands.GetMainForm();
			// Setting Normal first makes the following Maximized assignment a real state change,
			// so the main form is re-laid out after this dialog closes.
			form.WindowState = FormWindowState.Normal;
			form.WindowState = FormWindowState.Maximized;
		}

		private void GetGprsConnections()
		{
			// Any failure leaves the list empty, and the dialog still opens.
			try
			{
				var entries = RASManager.GetRASEntries();
				if (entries == null) return;
				if (entries.Length <= 0) return;

				// Entries whose names start with a backtick are left out of the list.
				foreach (var name in entries
																					.Where(e => !e.szEntryName.StartsWith("`"))
																						.Select(e => e.szEntryName))
				{
					// Names are added in the order the RAS entries are returned.
					_edGprsConnections.Items.Add(name);
				}
			}
			catch
			{
			}
		}


		private void RbConnGprsCheckedChanged(object sender, EventArgs e)
		{
			// The entry list is usable only while GPRS is chosen.
			_edGprsConnections.Enabled = _rbConnGprs.Checked;
		}

		/// <summary>
		/// Example: "В офисе" checked with automatic selection gives LocalAuto. "В пути" with Wi-Fi
		/// gives RemoteWiFi.
		/// </summary>
		private void _btnStartClick(object sender, EventArgs e)
		{
			// If neither area button is checked, _connectionType keeps its previous value.
			if (_rbGlobalArea.Checked)
			{
				if (_rbConnAuto.Checked)
					_connectionType = SyncConnType.RemoteAuto;
				else if (_rbConnWiFi.Checked)
					_connectionType = SyncConnType.RemoteWiFi;
				else if (_rbConnGprs.Checked)
					_connectionType = SyncConnType.RemoteGprs;
			}
			else if (_rbLocalArea.Checked) 
			{
				if (_rbConnAuto.Checked)
					_connectionType = SyncConnType.LocalAuto;
				else if (_rbConnWiFi.Checked)
					_connectionType = SyncConnType.LocalWiFi;
				else if (_rbConnGprs.Checked)
					_connectionType = SyncConnType.LocalGprs;
			}

			// The panel is disabled to block a second Start while sync runs. The finally block
			// re-enables it even if sync throws.
			_pnBase.Enabled = false;
			try
			{
				// The using block disposes the progress form once its Open returns, whether sync
				// succeeded or not.
				using (var frm = new SyncProgressForm())
				{
					// This branch runs only when Open reports success. The dialog closes before
					// the sound plays.
					if (frm.Open(_appSession, _connectionType))
		      {
		        // Close ends this form's modal loop, so Open saves the chosen type after this
		        // handler returns.
		        Close();
						// The sound file is looked up in the Sounds folder under the application
						// path.
						var wavFile = System.IO.Path.Combine(_appSession.AppPath, "Sounds", "CNAB4SE.WAV");
						var snd = new Sound(wavFile);
						snd.Play(3);
		      }
				}
			}
			finally
			{
				_pnBase.Enabled = true;
			}
		}
		#endregion

		#region --//-- component InitializeComponent section --//--
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The components container is disposed only on an explicit Dispose, not from a
			// finalizer.
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The designer checks _rbGlobalArea and _rbConnAuto, the state that Open leaves for an
		/// unlisted SyncConnType.
		/// </summary>
		private void InitializeComponent()
		{
			this._mainMenu = new System.Windows.Forms.MainMenu();
			this._pnBase = new System.Windows.Forms.Panel();
			this._btnStart = new System.Windows.Forms.Button();
			this.panel3 = new System.Windows.Forms.Panel();
			this._rbGlobalArea = new System.Windows.Forms.RadioButton();
			this._rbLocalArea = new System.Windows.Forms.RadioButton();
			this._lb = new System.Windows.Forms.Label();
			this._edGprsConnections = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this._rbConnGprs = new System.Windows.Forms.RadioButton();
			this._rbConnWiFi = new System.Windows.Forms.RadioButton();
			this._rbConnAuto = new System.Windows.Forms.RadioButton();
			this._pnBase.SuspendLayout();
			this.panel3.SuspendLayout();
			this.SuspendLayout();
			// 
			// _pnBase
			// 
			this._pnBase.AutoScroll = true;
			this._pnBase.Controls.Add(this._btnStart);
			this._pnBase.Controls.Add(this.panel3);
			this._pnBase.Controls.Add(this._lb);
			this._pnBase.Controls.Add(this._edGprsConnections);
			this._pnBase.Controls.Add(this.label1);
			this._pnBase.Controls.Add(this._rbConnGprs);
			this._pnBase.Controls.Add(this._rbConnWiFi);
			this._pnBase.Controls.Add(this._rbConnAuto);
			this._pnBase.Dock = System.Windows.Forms.DockStyle.Fill;
			this._pnBase.Location = new System.Drawing.Point(0, 0);
			this._pnBase.Name = "_pnBase";
			this._pnBase.Size = new System.Drawing.Size(240, 268);
			// 
			// _btnStart
			// 
			this._btnStart.Location = new System.Drawing.Point(41, 124);
			this._btnStart.Name = "_btnStart";
			this._btnStart.Size = new System.Drawing.Size(159, 35);
			this._btnStart.TabIndex = 6;
			this._btnStart.Text = "Старт";
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this._rbGlobalArea);
			this.panel3.Controls.Add(this._rbLocalArea);
			this.panel3.Location = new System.Drawing.Point(3, 18);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(234, 54);
			// 
			// _rbGlobalArea
			// 
			this._rbGlobalArea.Checked = true;
			this._rbGlobalArea.Location = new System.Drawing.Point(30, 29);
			this._rbGlobalArea.Name = "_rbGlobalArea";
			this._rbGlobalArea.Size = new System.Drawing.Size(138, 20);
			this._rbGlobalArea.TabIndex = 1;
			this._rbGlobalArea.Text = "В пути";
			// 
			// _rbLocalArea
			// 
			this._rbLocalArea.Location = new System.Drawing.Point(30, 3);
			this._rbLocalArea.Name = "_rbLocalArea";
			this._rbLocalArea.Size = new System.Drawing.Size(103, 20);
			this._rbLocalArea.TabIndex = 0;
			this._rbLocalArea.TabStop = false;
			this._rbLocalArea.Text = "В офисе";
			// 
			// _lb
			// 
			this._lb.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this._lb.Location = new System.Drawing.Point(3, 3);
			this._lb.Name = "_lb";
			this._lb.Size = new System.Drawing.Size(218, 20);
			this._lb.Text = "Укажите где Вы находитесь";
			// 
			// _edGprsConnections
			// 
			this._edGprsConnections.Enabled = false;
			this._edGprsConnections.Location = new System.Drawing.Point(93, 150);
			this._edGprsConnections.Name = "_edGprsConnections";
			this._edGprsConnections.Size = new System.Drawing.Size(144, 22);
			this._edGprsConnections.TabIndex = 5;
			this._edGprsConnections.Visible = false;
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label1.Location = new System.Drawing.Point(3, 75);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(218, 20);
			this.label1.Text = "2) Выберите тип соединения";
			this.label1.Visible = false;
			// 
			// _rbConnGprs
			// 
			this._rbConnGprs.Enabled = false;
			this._rbConnGprs.Location = new System.Drawing.Point(33, 150);
			this._rbConnGprs.Name = "_rbConnGprs";
			this._rbConnGprs.Size = new System.Drawing.Size(54, 20);
			this._rbConnGprs.TabIndex = 4;
			this._rbConnGprs.TabStop = false;
			this._rbConnGprs.Text = "GPRS";
			this._rbConnGprs.Visible = false;
			// 
			// _rbConnWiFi
			// 
			this._rbConnWiFi.Enabled = false;
			this._rbConnWiFi.Location = new System.Drawing.Point(33, 124);
			this._rbConnWiFi.Name = "_rbConnWiFi";
			this._rbConnWiFi.Size = new System.Drawing.Size(138, 20);
			this._rbConnWiFi.TabIndex = 3;
			this._rbConnWiFi.TabStop = false;
			this._rbConnWiFi.Text = "Wi-Fi";
			this._rbConnWiFi.Visible = false;
			// 
			// _rbConnAuto
			// 
			this._rbConnAuto.Checked = true;
			this._rbConnAuto.Location = new System.Drawing.Point(33, 98);
			this._rbConnAuto.Name = "_rbConnAuto";
			this._rbConnAuto.Size = new System.Drawing.Size(204, 20);
			this._rbConnAuto.TabIndex = 2;
			this._rbConnAuto.Text = "Выбрать автоматически";
			this._rbConnAuto.Visible = false;
			// 
			// SyncQueryForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this._pnBase);
			this.Menu = this._mainMenu;
			this.Name = "SyncQueryForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Синхронизация данных";
			this._pnBase.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// These controls are created in InitializeComponent, which the constructor must call
		/// before any handler is wired.
		/// </summary>
		private MainMenu _mainMenu;
		private Panel _pnBase;
		private Panel panel3;
		private RadioButton _rbGlobalArea;
		private RadioButton _rbLocalArea;
		private Label _lb;
		private ComboBox _edGprsConnections;
		private Label label1;
		private Button _btnStart;
		private RadioButton _rbConnGprs;
		private RadioButton _rbConnWiFi;
		private RadioButton _rbConnAuto;

		#endregion
	}
}
