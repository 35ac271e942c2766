using System;
using System.Drawing;
using System.Windows.Forms;
using Common.Classes;

namespace NorviTor.Controls
{
    /// <summary>
    /// One row of SetupGridForm's column list: a check box that shows or hides the column and its
    /// header text. The row docks to the top of the list, so the highest child index is the top
    /// row. A click anywhere on the row raises the row's Click, so the form can select it.
    /// </summary>
    public class ItemWithCheckBox : Panel
    {
        private CheckBox _checkBox;
        private Label _lbText;

        public ItemWithCheckBox(bool isChecked, string text, GridColumnData column)
        {
            InitializeComponent();

            _checkBox.Checked = isChecked;
            _lbText.Text = text;
            Column = column;

            _checkBox.Click += new EventHandler(Child_Click);
            _lbText.Click += new EventHandler(Child_Click);
        }

        public GridColumnData Column { get; private set; }

        public bool Checked
        {
            get { return _checkBox.Checked; }
            set { _checkBox.Checked = value; }
        }

        /// <summary>
        /// Highlights the row and gives it the focus.
        /// </summary>
        public new void Select()
        {
            BackColor = SystemColors.Highlight;
            _lbText.ForeColor = SystemColors.HighlightText;
            _checkBox.Focus();
        }

        public void Deselect()
        {
            BackColor = SystemColors.Window;
            _lbText.ForeColor = SystemColors.WindowText;
        }

        private void Child_Click(object sender, EventArgs e)
        {
            OnClick(e);
        }

        private void InitializeComponent()
        {
            this._checkBox = new System.Windows.Forms.CheckBox();
            this._lbText = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // _checkBox
            // 
            this._checkBox.Dock = System.Windows.Forms.DockStyle.Left;
            this._checkBox.Location = new System.Drawing.Point(0, 0);
            this._checkBox.Name = "_checkBox";
            this._checkBox.Size = new System.Drawing.Size(20, 22);
            this._checkBox.TabIndex = 0;
            // 
            // _lbText
            // 
            this._lbText.Dock = System.Windows.Forms.DockStyle.Fill;
            this._lbText.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
            this._lbText.Location = new System.Drawing.Point(20, 0);
            this._lbText.Name = "_lbText";
            this._lbText.Size = new System.Drawing.Size(188, 22);
            this._lbText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ItemWithCheckBox
            // 
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this._lbText);
            this.Controls.Add(this._checkBox);
            this.Dock = System.Windows.Forms.DockStyle.Top;
            this.Size = new System.Drawing.Size(208, 22);
            this.ResumeLayout(false);
        }
    }
}
