namespace NorviTor.Controls
{
    partial class PaymentUserControl
    {
        /// <summary> 
        /// Требуется переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором компонентов

        /// <summary> 
        /// Обязательный метод для поддержки конструктора - не изменяйте 
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this._btnAdd = new System.Windows.Forms.Button();
            this._btnEdit = new System.Windows.Forms.Button();
            this._btnDel = new System.Windows.Forms.Button();
            this._pnHeader.SuspendLayout();
            this._pnInfo.SuspendLayout();
            this._pnQuickCmds.SuspendLayout();
            this.SuspendLayout();
            // 
            // _edText
            // 
            this._edText.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Italic);
            // 
            // _edDates
            // 
            this._edDates.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Italic);
            // 
            // _lbInfo
            // 
            this._lbInfo.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this._lbInfo.Font = new System.Drawing.Font("Tahoma", 9F);
            // 
            // _pnQuickCmds
            // 
            this._pnQuickCmds.Controls.Add(this._btnAdd);
            this._pnQuickCmds.Controls.Add(this._btnEdit);
            this._pnQuickCmds.Controls.Add(this._btnDel);
            // 
            // _grList
            // 
            this._grList.Dock = System.Windows.Forms.DockStyle.None;
            this._grList.Font = new System.Drawing.Font("Tahoma", 10F);
            // 
            // _btnAdd
            // 
            this._btnAdd.Location = new System.Drawing.Point(3, 1);
            this._btnAdd.Name = "_btnAdd";
            this._btnAdd.Size = new System.Drawing.Size(72, 20);
            this._btnAdd.TabIndex = 35;
            this._btnAdd.Text = "Добавить";
            // 
            // _btnEdit
            // 
            this._btnEdit.Location = new System.Drawing.Point(84, 1);
            this._btnEdit.Name = "_btnEdit";
            this._btnEdit.Size = new System.Drawing.Size(72, 20);
            this._btnEdit.TabIndex = 34;
            this._btnEdit.Text = "Открыть";
            // 
            // _btnDel
            // 
            this._btnDel.Location = new System.Drawing.Point(165, 1);
            this._btnDel.Name = "_btnDel";
            this._btnDel.Size = new System.Drawing.Size(72, 20);
            this._btnDel.TabIndex = 33;
            this._btnDel.Text = "Удалить";
            // 
            // PaymentUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Name = "PaymentUserControl";
            this._pnHeader.ResumeLayout(false);
            this._pnInfo.ResumeLayout(false);
            this._pnQuickCmds.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button _btnAdd;
        private System.Windows.Forms.Button _btnEdit;
        private System.Windows.Forms.Button _btnDel;
    }
}
