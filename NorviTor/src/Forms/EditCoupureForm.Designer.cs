namespace NorviTor.Forms
{
	partial class EditCoupureForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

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
			this.components = new System.ComponentModel.Container();
			this._headerSource = new System.Windows.Forms.BindingSource(this.components);
			this.panel2 = new System.Windows.Forms.Panel();
			this._edCurrency = new System.Windows.Forms.ComboBox();
			this._dtDoc = new System.Windows.Forms.DateTimePicker();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this._pnBase = new System.Windows.Forms.Panel();
			this._pnContainer = new System.Windows.Forms.Panel();
			this.panel3 = new System.Windows.Forms.Panel();
			this._pnKeyboard = new System.Windows.Forms.Panel();
			this.panel4 = new System.Windows.Forms.Panel();
			this._edCourse = new NorviTor.Controls.NumericTextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._headerSource)).BeginInit();
			this.panel2.SuspendLayout();
			this._pnBase.SuspendLayout();
			this.panel3.SuspendLayout();
			this.panel4.SuspendLayout();
			this.SuspendLayout();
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
			// _headerSource
			// 
			this._headerSource.DataSource = typeof(Common.DB.CoupureDto);
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this._edCurrency);
			this.panel2.Controls.Add(this._dtDoc);
			this.panel2.Controls.Add(this.label5);
			this.panel2.Controls.Add(this.label4);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel2.Location = new System.Drawing.Point(0, 17);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(240, 30);
			// 
			// _edCurrency
			// 
			this._edCurrency.DataBindings.Add(new System.Windows.Forms.Binding("SelectedValue", this._headerSource, "CurrencyId", true));
			this._edCurrency.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
			this._edCurrency.Location = new System.Drawing.Point(177, 3);
			this._edCurrency.Name = "_edCurrency";
			this._edCurrency.Size = new System.Drawing.Size(60, 27);
			this._edCurrency.TabIndex = 4;
			// 
			// _dtDoc
			// 
			this._dtDoc.DataBindings.Add(new System.Windows.Forms.Binding("Value", this._headerSource, "DocDate", true));
			this._dtDoc.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
			this._dtDoc.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this._dtDoc.Location = new System.Drawing.Point(35, 3);
			this._dtDoc.Name = "_dtDoc";
			this._dtDoc.Size = new System.Drawing.Size(91, 24);
			this._dtDoc.TabIndex = 6;
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(128, 3);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(47, 20);
			this.label5.Text = "Валюта";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(3, 3);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(32, 20);
			this.label4.Text = "Дата";
			// 
			// _pnBase
			// 
			this._pnBase.AutoScroll = true;
			this._pnBase.Controls.Add(this._pnContainer);
			this._pnBase.Controls.Add(this.panel3);
			this._pnBase.Dock = System.Windows.Forms.DockStyle.Fill;
			this._pnBase.Location = new System.Drawing.Point(0, 47);
			this._pnBase.Name = "_pnBase";
			this._pnBase.Size = new System.Drawing.Size(240, 221);
			// 
			// _pnContainer
			// 
			this._pnContainer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this._pnContainer.Location = new System.Drawing.Point(0, 0);
			this._pnContainer.Name = "_pnContainer";
			this._pnContainer.Size = new System.Drawing.Size(178, 221);
			// 
			// panel3
			// 
			this.panel3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.panel3.Controls.Add(this._pnKeyboard);
			this.panel3.Controls.Add(this.panel4);
			this.panel3.Location = new System.Drawing.Point(178, 0);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(62, 221);
			// 
			// _pnKeyboard
			// 
			this._pnKeyboard.Location = new System.Drawing.Point(0, 45);
			this._pnKeyboard.Name = "_pnKeyboard";
			this._pnKeyboard.Size = new System.Drawing.Size(62, 176);
			// 
			// panel4
			// 
			this.panel4.Controls.Add(this._edCourse);
			this.panel4.Controls.Add(this.label1);
			this.panel4.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel4.Location = new System.Drawing.Point(0, 0);
			this.panel4.Name = "panel4";
			this.panel4.Size = new System.Drawing.Size(62, 45);
			// 
			// _edCourse
			// 
			this._edCourse.DataBindings.Add(new System.Windows.Forms.Binding("Text", this._headerSource, "Course", true, System.Windows.Forms.DataSourceUpdateMode.OnValidation, null, "#.###"));
			this._edCourse.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
			this._edCourse.Location = new System.Drawing.Point(0, 19);
			this._edCourse.MaxLength = 9;
			this._edCourse.Name = "_edCourse";
			this._edCourse.NumericValueType = NorviTor.Controls.NumericValueTypes.Decimal;
			this._edCourse.Size = new System.Drawing.Size(61, 23);
			this._edCourse.TabIndex = 6;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(3, 2);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(31, 15);
			this.label1.Text = "Курс";
			// 
			// EditCoupureForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this._pnBase);
			this.Controls.Add(this.panel2);
			this.KeyPreview = true;
			this.MinimizeBox = false;
			this.Name = "EditCoupureForm";
			this.Text = "Купюрник";
			this.Controls.SetChildIndex(this._pnInputPanelSite, 0);
			this.Controls.SetChildIndex(this.panel1, 0);
			this.Controls.SetChildIndex(this.panel2, 0);
			this.Controls.SetChildIndex(this._pnBase, 0);
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this._headerSource)).EndInit();
			this.panel2.ResumeLayout(false);
			this._pnBase.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.panel4.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.BindingSource _headerSource;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.DateTimePicker _dtDoc;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.ComboBox _edCurrency;
		private System.Windows.Forms.Panel _pnBase;
		private System.Windows.Forms.Panel _pnContainer;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Panel _pnKeyboard;
		private NorviTor.Controls.NumericTextBox _edCourse;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel panel4;
	}
}
