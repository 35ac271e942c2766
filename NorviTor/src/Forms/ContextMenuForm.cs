/*
 * Modal pick list that turns a caption-to-handler dictionary into a column of buttons and runs the
 * chosen handler. Open clears the previous choice, rebuilds the buttons, shows the form and then
 * calls the stored handler. A command button records its handler and closes the dialog, while
 * Cancel only closes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace NorviTor.Forms
{
    /// <summary>
    /// The "Меню" soft key's list: one button per command of the active view. The form is reused,
    /// so the buttons are built again on every Open. The chosen command runs after the list has
    /// closed, so it may open forms of its own.
    /// </summary>
    public class ContextMenuForm : Form
    {
        private Label _lbCaption;
        private Panel _pnCommands;
        private MainMenu _mainMenu;
        private MenuItem _miCancel;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Handler and button kept between the click and the end of ShowDialog; both are null when
        /// nothing was chosen.
        /// </summary>
        private EventHandler _selected;
        private object _selectedSender;

        public ContextMenuForm()
        {
            InitializeComponent();
            _miCancel.Click += new EventHandler(_miCancel_Click);
        }

        /// <summary>
        /// Shows the captions of the commands in the dictionary's order, top to bottom, and runs
        /// the chosen one; Cancel runs nothing.
        /// </summary>
        public void Open(Dictionary<string, EventHandler> commands)
        {
            _selected = null;
            _selectedSender = null;
            FillCommands(commands);

            ShowDialog();

            if (_selected != null)
            {
                // The chosen button is passed as the sender, the same as for a direct click.
                _selected(_selectedSender, EventArgs.Empty);
            }
        }

        private void FillCommands(Dictionary<string, EventHandler> commands)
        {
            _pnCommands.SuspendLayout();
            // The controls are copied to a list first, so the loop does not enumerate the
            // collection it is disposing from.
            foreach (Control c in _pnCommands.Controls.Cast<Control>().ToList())
            {
                c.Dispose();
            }
            _pnCommands.Controls.Clear();

            // Top-docked buttons stack from the last child added, so they are added in reverse to
            // keep the first command at the top.
            int tabIndex = commands.Count;
            foreach (KeyValuePair<string, EventHandler> command in commands.Reverse())
            {
                Button button = new Button();
                button.Dock = DockStyle.Top;
                button.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
                button.Height = 26;
                button.Text = command.Key;
                button.Tag = command.Value;
                // Pre-decrement from Count keeps tab order top to bottom: with three commands, the
                // last added gets 2 and the first gets 0.
                button.TabIndex = --tabIndex;
                button.Click += new EventHandler(Command_Click);
                _pnCommands.Controls.Add(button);
            }
            _pnCommands.ResumeLayout(true);
        }

        private void Command_Click(object sender, EventArgs e)
        {
            _selected = ((Button)sender).Tag as EventHandler;
            _selectedSender = sender;
            // Setting DialogResult closes the modal form, and ShowDialog in Open then returns.
            DialogResult = DialogResult.OK;
        }

        private void _miCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this._lbCaption = new System.Windows.Forms.Label();
            this._pnCommands = new System.Windows.Forms.Panel();
            this._mainMenu = new System.Windows.Forms.MainMenu();
            this._miCancel = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // _lbCaption
            // 
            this._lbCaption.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(145)))), ((int)(((byte)(211)))));
            this._lbCaption.Dock = System.Windows.Forms.DockStyle.Top;
            this._lbCaption.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this._lbCaption.ForeColor = System.Drawing.Color.White;
            this._lbCaption.Location = new System.Drawing.Point(0, 0);
            this._lbCaption.Name = "_lbCaption";
            this._lbCaption.Size = new System.Drawing.Size(240, 17);
            this._lbCaption.Text = "Меню";
            // 
            // _pnCommands
            // 
            this._pnCommands.AutoScroll = true;
            this._pnCommands.Dock = System.Windows.Forms.DockStyle.Fill;
            this._pnCommands.Location = new System.Drawing.Point(0, 17);
            this._pnCommands.Name = "_pnCommands";
            this._pnCommands.Size = new System.Drawing.Size(240, 251);
            // 
            // _mainMenu
            // 
            this._mainMenu.MenuItems.Add(this._miCancel);
            // 
            // _miCancel
            // 
            this._miCancel.Text = "Отменить";
            // 
            // ContextMenuForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this._pnCommands);
            this.Controls.Add(this._lbCaption);
            this.Location = new System.Drawing.Point(0, 0);
            this.Menu = this._mainMenu;
            this.MinimizeBox = false;
            this.Name = "ContextMenuForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Меню";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
