using NorviTor.Controls;
namespace NorviTor.Controls
{
    partial class BaseUserControl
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
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._pnHeader = new System.Windows.Forms.Panel();
            this._btnClearText = new System.Windows.Forms.Button();
            this._btnClearDates = new System.Windows.Forms.Button();
            this._edText = new System.Windows.Forms.TextBox();
            this._edDates = new System.Windows.Forms.TextBox();
            this._pnInfo = new System.Windows.Forms.Panel();
            this._lbInfo = new System.Windows.Forms.Label();
            this._pnNavigation = new System.Windows.Forms.Panel();
            this._btnNext = new System.Windows.Forms.Button();
            this._btnPrev = new System.Windows.Forms.Button();
            this._pnHelp = new System.Windows.Forms.Panel();
            this._btnHelp = new System.Windows.Forms.Button();
            this._pnQuickCmds = new System.Windows.Forms.Panel();
            this._grList = new System.Windows.Forms.DataGrid();
            this._upDown = new NorviTor.Controls.UpDownScroller();
            this._pnHeader.SuspendLayout();
            this._pnInfo.SuspendLayout();
            this._pnNavigation.SuspendLayout();
            this._pnHelp.SuspendLayout();
            this.SuspendLayout();
            // 
            // _pnHeader
            // 
            this._pnHeader.Controls.Add(this._btnClearText);
            this._pnHeader.Controls.Add(this._btnClearDates);
            this._pnHeader.Controls.Add(this._edText);
            this._pnHeader.Controls.Add(this._edDates);
            this._pnHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this._pnHeader.Location = new System.Drawing.Point(0, 0);
            this._pnHeader.Name = "_pnHeader";
            this._pnHeader.Size = new System.Drawing.Size(240, 25);
            // 
            // _btnClearText
            // 
            this._btnClearText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._btnClearText.Location = new System.Drawing.Point(221, 1);
            this._btnClearText.Name = "_btnClearText";
            this._btnClearText.Size = new System.Drawing.Size(17, 23);
            this._btnClearText.TabIndex = 39;
            this._btnClearText.Text = "X";
            // 
            // _btnClearDates
            // 
            this._btnClearDates.Location = new System.Drawing.Point(109, 1);
            this._btnClearDates.Name = "_btnClearDates";
            this._btnClearDates.Size = new System.Drawing.Size(17, 23);
            this._btnClearDates.TabIndex = 38;
            this._btnClearDates.Text = "X";
            // 
            // _edText
            // 
            this._edText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this._edText.BackColor = System.Drawing.SystemColors.Info;
            this._edText.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Italic);
            this._edText.Location = new System.Drawing.Point(127, 1);
            this._edText.Name = "_edText";
            this._edText.ReadOnly = true;
            this._edText.Size = new System.Drawing.Size(93, 23);
            this._edText.TabIndex = 28;
            this._edText.Text = "Клиент";
            // 
            // _edDates
            // 
            this._edDates.BackColor = System.Drawing.SystemColors.Info;
            this._edDates.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Italic);
            this._edDates.Location = new System.Drawing.Point(3, 1);
            this._edDates.Name = "_edDates";
            this._edDates.ReadOnly = true;
            this._edDates.Size = new System.Drawing.Size(105, 23);
            this._edDates.TabIndex = 27;
            // 
            // _pnInfo
            // 
            this._pnInfo.Controls.Add(this._lbInfo);
            this._pnInfo.Controls.Add(this._pnNavigation);
            this._pnInfo.Controls.Add(this._pnHelp);
            this._pnInfo.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._pnInfo.Location = new System.Drawing.Point(0, 194);
            this._pnInfo.Name = "_pnInfo";
            this._pnInfo.Size = new System.Drawing.Size(240, 20);
            // 
            // _lbInfo
            // 
            this._lbInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this._lbInfo.Location = new System.Drawing.Point(0, 0);
            this._lbInfo.Name = "_lbInfo";
            this._lbInfo.Size = new System.Drawing.Size(137, 20);
            // 
            // _pnNavigation
            // 
            this._pnNavigation.Controls.Add(this._btnNext);
            this._pnNavigation.Controls.Add(this._btnPrev);
            this._pnNavigation.Dock = System.Windows.Forms.DockStyle.Right;
            this._pnNavigation.Location = new System.Drawing.Point(137, 0);
            this._pnNavigation.Name = "_pnNavigation";
            this._pnNavigation.Size = new System.Drawing.Size(80, 20);
            // 
            // _btnNext
            // 
            this._btnNext.Location = new System.Drawing.Point(41, 3);
            this._btnNext.Name = "_btnNext";
            this._btnNext.Size = new System.Drawing.Size(36, 15);
            this._btnNext.TabIndex = 3;
            this._btnNext.Text = ">";
            // 
            // _btnPrev
            // 
            this._btnPrev.Location = new System.Drawing.Point(2, 3);
            this._btnPrev.Name = "_btnPrev";
            this._btnPrev.Size = new System.Drawing.Size(36, 15);
            this._btnPrev.TabIndex = 2;
            this._btnPrev.Text = "<";
            // 
            // _pnHelp
            // 
            this._pnHelp.Controls.Add(this._btnHelp);
            this._pnHelp.Dock = System.Windows.Forms.DockStyle.Right;
            this._pnHelp.Location = new System.Drawing.Point(217, 0);
            this._pnHelp.Name = "_pnHelp";
            this._pnHelp.Size = new System.Drawing.Size(23, 20);
            // 
            // _btnHelp
            // 
            this._btnHelp.Location = new System.Drawing.Point(2, 3);
            this._btnHelp.Name = "_btnHelp";
            this._btnHelp.Size = new System.Drawing.Size(19, 15);
            this._btnHelp.TabIndex = 1;
            this._btnHelp.Text = "?";
            // 
            // _pnQuickCmds
            // 
            this._pnQuickCmds.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._pnQuickCmds.Location = new System.Drawing.Point(0, 172);
            this._pnQuickCmds.Name = "_pnQuickCmds";
            this._pnQuickCmds.Size = new System.Drawing.Size(240, 22);
            // 
            // _grList
            // 
            this._grList.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this._grList.Dock = System.Windows.Forms.DockStyle.Fill;
            this._grList.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this._grList.Location = new System.Drawing.Point(0, 25);
            this._grList.Name = "_grList";
            this._grList.RowHeadersVisible = false;
            this._grList.Size = new System.Drawing.Size(240, 147);
            this._grList.TabIndex = 21;
            // 
            // _upDown
            // 
            this._upDown.Location = new System.Drawing.Point(0, 82);
            this._upDown.Name = "_upDown";
            this._upDown.Size = new System.Drawing.Size(26, 84);
            // 
            // BaseUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this._upDown);
            this.Controls.Add(this._grList);
            this.Controls.Add(this._pnQuickCmds);
            this.Controls.Add(this._pnInfo);
            this.Controls.Add(this._pnHeader);
            this.Name = "BaseUserControl";
            this.Size = new System.Drawing.Size(240, 214);
            this._pnHeader.ResumeLayout(false);
            this._pnInfo.ResumeLayout(false);
            this._pnNavigation.ResumeLayout(false);
            this._pnHelp.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        protected System.Windows.Forms.Panel _pnHeader;
        protected System.Windows.Forms.TextBox _edText;
        protected System.Windows.Forms.TextBox _edDates;
        protected System.Windows.Forms.Panel _pnInfo;
        protected System.Windows.Forms.Label _lbInfo;
        protected System.Windows.Forms.Panel _pnQuickCmds;
        protected System.Windows.Forms.DataGrid _grList;
        protected UpDownScroller _upDown;
        private System.Windows.Forms.Panel _pnNavigation;
        public System.Windows.Forms.Button _btnNext;
        public System.Windows.Forms.Button _btnPrev;
        private System.Windows.Forms.Panel _pnHelp;
        protected System.Windows.Forms.Button _btnHelp;
        public System.Windows.Forms.Button _btnClearDates;
        public System.Windows.Forms.Button _btnClearText;
    }
}
