using System.ComponentModel;
using System.Windows.Forms;
using Common.Classes;
using NorviTor.Classes;
using NorviTor.Controls;

namespace NorviTor.Forms
{
	partial class FilterForm
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private bool _eventsDisabled = false;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this._pnDates = new System.Windows.Forms.Panel();
			this._upDown1 = new NorviTor.Controls.UpDownScroller();
			this._edDates = new System.Windows.Forms.ListBox();
			this.label1 = new System.Windows.Forms.Label();
			this._pnCustomers = new System.Windows.Forms.Panel();
			this.panel4 = new System.Windows.Forms.Panel();
			this._virtualKeyboardFull = new NorviTor.Controls.VirtualKeyboardFull();
			this.panel3 = new System.Windows.Forms.Panel();
			this._upDown2 = new NorviTor.Controls.UpDownScroller();
			this._edCustList = new System.Windows.Forms.ListBox();
			this.panel2 = new System.Windows.Forms.Panel();
			this._btnClear = new System.Windows.Forms.Button();
			this._edCustName = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this._searchCustomersTimer = new System.Windows.Forms.Timer();
			this.panel1.SuspendLayout();
			this._pnDates.SuspendLayout();
			this._pnCustomers.SuspendLayout();
			this.panel4.SuspendLayout();
			this.panel3.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// _lbCaption
			// 
			this._lbCaption.BackColor = System.Drawing.Color.FromArgb(55, 145, 211);
			this._lbCaption.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this._lbCaption.Size = new System.Drawing.Size(364, 17);
			// 
			// panel1
			// 
			this.panel1.Size = new System.Drawing.Size(364, 17);
			// 
			// _pnInputPanelSite
			// 
			this._pnInputPanelSite.Location = new System.Drawing.Point(0, 282);
			this._pnInputPanelSite.Size = new System.Drawing.Size(364, 0);
			// 
			// _pnDates
			// 
			this._pnDates.Controls.Add(this._upDown1);
			this._pnDates.Controls.Add(this._edDates);
			this._pnDates.Controls.Add(this.label1);
			this._pnDates.Location = new System.Drawing.Point(3, 20);
			this._pnDates.Name = "_pnDates";
			this._pnDates.Size = new System.Drawing.Size(118, 190);
			// 
			// _upDown1
			// 
			this._upDown1.Location = new System.Drawing.Point(0, 82);
			this._upDown1.Name = "_upDown1";
			this._upDown1.Size = new System.Drawing.Size(26, 84);
			// 
			// _edDates
			// 
			this._edDates.Dock = System.Windows.Forms.DockStyle.Left;
			this._edDates.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
			this._edDates.Location = new System.Drawing.Point(32, 15);
			this._edDates.Name = "_edDates";
			this._edDates.Size = new System.Drawing.Size(86, 162);
			this._edDates.TabIndex = 1;
			// 
			// label1
			// 
			this.label1.Dock = System.Windows.Forms.DockStyle.Top;
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(118, 15);
			this.label1.Text = "Выберите дату";
			// 
			// _pnCustomers
			// 
			this._pnCustomers.Controls.Add(this.panel4);
			this._pnCustomers.Controls.Add(this.panel3);
			this._pnCustomers.Controls.Add(this.panel2);
			this._pnCustomers.Location = new System.Drawing.Point(127, 23);
			this._pnCustomers.Name = "_pnCustomers";
			this._pnCustomers.Size = new System.Drawing.Size(237, 259);
			// 
			// panel4
			// 
			this.panel4.AutoScroll = true;
			this.panel4.Controls.Add(this._virtualKeyboardFull);
			this.panel4.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel4.Location = new System.Drawing.Point(0, 85);
			this.panel4.Name = "panel4";
			this.panel4.Size = new System.Drawing.Size(237, 174);
			// 
			// _virtualKeyboardFull
			// 
			this._virtualKeyboardFull.BackColor = System.Drawing.Color.White;
			this._virtualKeyboardFull.Location = new System.Drawing.Point(0, -4);
			this._virtualKeyboardFull.Name = "_virtualKeyboardFull";
			this._virtualKeyboardFull.Size = new System.Drawing.Size(237, 180);
			this._virtualKeyboardFull.TabIndex = 7;
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this._upDown2);
			this.panel3.Controls.Add(this._edCustList);
			this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel3.Location = new System.Drawing.Point(0, 25);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(237, 60);
			// 
			// _upDown2
			// 
			this._upDown2.Location = new System.Drawing.Point(0, 6);
			this._upDown2.Name = "_upDown2";
			this._upDown2.Size = new System.Drawing.Size(26, 84);
			// 
			// _edCustList
			// 
			this._edCustList.Dock = System.Windows.Forms.DockStyle.Left;
			this._edCustList.Location = new System.Drawing.Point(69, 0);
			this._edCustList.Name = "_edCustList";
			this._edCustList.Size = new System.Drawing.Size(168, 58);
			this._edCustList.TabIndex = 9;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this._btnClear);
			this.panel2.Controls.Add(this._edCustName);
			this.panel2.Controls.Add(this.label2);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(237, 25);
			// 
			// _btnClear
			// 
			this._btnClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this._btnClear.Location = new System.Drawing.Point(195, 2);
			this._btnClear.Name = "_btnClear";
			this._btnClear.Size = new System.Drawing.Size(39, 22);
			this._btnClear.TabIndex = 9;
			this._btnClear.Text = "X";
			// 
			// _edCustName
			// 
			this._edCustName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			            | System.Windows.Forms.AnchorStyles.Right)));
			this._edCustName.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
			this._edCustName.Location = new System.Drawing.Point(46, 2);
			this._edCustName.Name = "_edCustName";
			this._edCustName.Size = new System.Drawing.Size(145, 23);
			this._edCustName.TabIndex = 7;
			// 
			// label2
			// 
			this.label2.Dock = System.Windows.Forms.DockStyle.Left;
			this.label2.Location = new System.Drawing.Point(0, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(46, 25);
			this.label2.Text = "Клиент";
			// 
			// _searchCustomersTimer
			// 
			this._searchCustomersTimer.Interval = 200;
			// 
			// FilterForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this._pnCustomers);
			this.Controls.Add(this._pnDates);
			this.KeyPreview = true;
			this.MinimizeBox = false;
			this.Name = "FilterForm";
			this.Text = "Фильтр";
			this.Controls.SetChildIndex(this._pnInputPanelSite, 0);
			this.Controls.SetChildIndex(this.panel1, 0);
			this.Controls.SetChildIndex(this._pnDates, 0);
			this.Controls.SetChildIndex(this._pnCustomers, 0);
			this.panel1.ResumeLayout(false);
			this._pnDates.ResumeLayout(false);
			this._pnCustomers.ResumeLayout(false);
			this.panel4.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		private Panel _pnDates;
		private Label label1;
		private ListBox _edDates;
		private Panel _pnCustomers;
		private Timer _searchCustomersTimer;
		private ListBox _edCustList;
		private Panel panel2;
		private TextBox _edCustName;
		private Label label2;
		private Button _btnClear;
		private UpDownScroller _upDown1;
		private Panel panel3;
		private UpDownScroller _upDown2;
		private Panel panel4;
		private VirtualKeyboardFull _virtualKeyboardFull;
	}
}
