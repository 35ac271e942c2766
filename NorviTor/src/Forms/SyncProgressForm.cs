/*
 * Shows a maximized dialog without minimize or close boxes that runs one synchronization through a
 * session's sync manager and reports its progress. Open resets the controls, subscribes to the
 * session's progress and completion events, starts the sync, and then shows the dialog modally if
 * the start didn't fail. The completion event closes the form from any thread. Aborting, a failed
 * start, a non-empty LastError or an exception make Open return false, and the handlers are
 * detached before it returns.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Common.Controls;
using Common.Classes;

namespace NorviTor.Forms
{
    public class SyncProgressForm : Form
    {
        private Label label1;
        private Button _btnAbortSync;
        private Label label2;
        private Label label3;
        private Label _lbReceived;
        private Label _lbSent;
        private ProgressBar _progressBar;
        private Label _lbStateMessage;
        private Panel _pnBase;
        private ListBox _syncLog;
        private StatusBar _statusBar;
        private Common.Classes.SyncConnType _connectionType;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Starts true and is returned by Open. Aborting, a failed start, a reported LastError or
        /// an exception caught in Open set it to false.
        /// </summary>
        private bool _result = true;
        private Common.Classes.SyncManager _syncManager;

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this._btnAbortSync = new Button();
            this.label2 = new Label();
            this.label3 = new Label();
            this._lbReceived = new Label();
            this._lbSent = new Label();
            this._progressBar = new ProgressBar();
            this._lbStateMessage = new Label();
            this._pnBase = new Panel();
            this._statusBar = new StatusBar();
            this._syncLog = new ListBox();
            this._pnBase.SuspendLayout();
            this.SuspendLayout();
            //label1
            this.label1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.label1.Font = new Font("Tahoma", 9F, FontStyle.Bold);
            this.label1.Location = new Point(18, 9);
            this.label1.Name = "label1";
            this.label1.Size = new Size(203, 23);
            this.label1.Text = "Выполняется синхронизация";
            this.label1.TextAlign = ContentAlignment.TopCenter;
            //_btnAbortSync
            this._btnAbortSync.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this._btnAbortSync.Location = new Point(73, 248);
            this._btnAbortSync.Name = "_btnAbortSync";
            this._btnAbortSync.Size = new Size(93, 30);
            this._btnAbortSync.TabIndex = 3;
            this._btnAbortSync.Text = "Прервать";
            //label2
            this.label2.Location = new Point(18, 90);
            this.label2.Name = "label2";
            this.label2.Size = new Size(88, 20);
            this.label2.Text = "Принято:";
            //label3
            this.label3.Location = new Point(18, 110);
            this.label3.Name = "label3";
            this.label3.Size = new Size(100, 20);
            this.label3.Text = "Отправлено:";
            //_lbReceived
            this._lbReceived.Location = new Point(135, 90);
            this._lbReceived.Name = "_lbReceived";
            this._lbReceived.Size = new Size(77, 20);
            this._lbReceived.Text = "0 КБ";
            //_lbSent
            this._lbSent.Location = new Point(135, 110);
            this._lbSent.Name = "_lbSent";
            this._lbSent.Size = new Size(77, 20);
            this._lbSent.Text = "0 КБ";
            //_progressBar
            this._progressBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this._progressBar.Location = new Point(18, 67);
            this._progressBar.Name = "_progressBar";
            this._progressBar.Size = new Size(203, 20);
            //_lbStateMessage
            this._lbStateMessage.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this._lbStateMessage.Location = new Point(18, 32);
            this._lbStateMessage.Name = "_lbStateMessage";
            this._lbStateMessage.Size = new Size(203, 28);
            this._lbStateMessage.TextAlign = ContentAlignment.TopCenter;
            //_pnBase
            this._pnBase.AutoScroll = true;
            this._pnBase.Controls.Add(this.label1);
            this._pnBase.Controls.Add(this._statusBar);
            this._pnBase.Controls.Add(this._syncLog);
            this._pnBase.Controls.Add(this._lbStateMessage);
            this._pnBase.Controls.Add(this._progressBar);
            this._pnBase.Controls.Add(this._lbSent);
            this._pnBase.Controls.Add(this.label3);
            this._pnBase.Controls.Add(this._lbReceived);
            this._pnBase.Controls.Add(this.label2);
            this._pnBase.Controls.Add(this._btnAbortSync);
            this._pnBase.Dock = DockStyle.Fill;
            this._pnBase.Location = new Point(0, 0);
            this._pnBase.Name = "_pnBase";
            this._pnBase.Size = new Size(240, 320);
            //_statusBar
            this._statusBar.Location = new Point(0, 298);
            this._statusBar.Name = "_statusBar";
            this._statusBar.Size = new Size(240, 22);
            //_syncLog
            this._syncLog.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this._syncLog.Font = new Font("Tahoma", 8F, FontStyle.Regular);
            this._syncLog.Location = new Point(18, 139);
            this._syncLog.Name = "_syncLog";
            this._syncLog.Size = new Size(203, 93);
            this._syncLog.TabIndex = 8;
            this._syncLog.TabStop = false;
            //SyncProgressForm
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new Size(240, 320);
            this.ControlBox = false;
            this.Controls.Add(this._pnBase);
            this.Location = new Point(0, 0);
            this.MinimizeBox = false;
            this.Name = "SyncProgressForm";
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "Синхронизация данных";
            this.WindowState = FormWindowState.Maximized;
            this._pnBase.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public SyncProgressForm()
        {
            InitializeComponent();
            this._btnAbortSync.Click += new EventHandler(this._btnAbortSync_Click);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Re-applied at load so the window stays maximized with no minimize or close box,
            // whatever was changed after construction.
            this.MinimizeBox = false;
            this.ControlBox = false;
            this.WindowState = FormWindowState.Maximized;
        }

        private void _btnAbortSync_Click(object sender, EventArgs e)
        {
            // Disabled first so a second click cannot start another abort while the form closes.
            _btnAbortSync.Enabled = false;
            this.AbortSynchronization();
        }

        private void AbortSynchronization()
        {
            try
            {
                // Cleared before Abort so the run counts as failed even if Abort throws. Any such
                // exception is swallowed and the form is closed regardless.
                this._result = false;
                this._syncManager.Abort();
            }
            catch (Exception) {}
            this.Close();
        }

        private void StartSynchronization()
        {
            try
            {
                _syncManager.Synchronize(_connectionType);
            }
            catch (Exception e)
            {
                // The message is cut with CutString(50) to keep the box short. The abort that
                // follows clears _result, so Open skips ShowDialog.
                MessageBox.Show("Ошибка синхронизации! \n" + e.Message.CutString(50));
                this.AbortSynchronization();
            }
        }

        void syncManager_OnSyncComplete(object sender, EventArgs e)
        {
            // Completion may be raised off the UI thread. BeginInvoke queues Close onto the form's
            // thread without waiting for it.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new NoParamsDelegate(this.Close));
            }
            else
            {
                this.Close();
            }
        }

        void syncManager_OnProgress(SyncProgressArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new DisplaySyncProgress(this.ChangeProgressValue), new object[] { e });
            }
            else
            {
                this.ChangeProgressValue(e);
            }

            // Pumps pending messages so the labels repaint even when progress is raised on the UI
            // thread, for example inside Synchronize before ShowDialog runs.
            Application.DoEvents();
        }

        private void ChangeProgressValue(SyncProgressArgs e)
        {
            this._lbReceived.Text = e.Received + " КБ";
            this._lbSent.Text = e.Sent + " КБ";
            this._statusBar.Text = "сервер - " + e.Host;
            // Tag holds the last logged message, so repeated progress with the same state adds
            // only one line. States A, A, B log two lines and select B. Tag must already be a
            // non-null string, which ResetControls ensures.
            if (!this._syncLog.Tag.Equals(e.StateMessage))
            {
                this._syncLog.Tag = e.StateMessage;
                this._syncLog.Items.Add(e.StateMessage);
                this._syncLog.SelectedIndex = _syncLog.Items.Count - 1;
            }
            this._lbStateMessage.Text = e.StateMessage;
            // The bar keeps its default range of 0 to 100, so it cycles to show activity, not a
            // percentage. At 100 it drops to 0 and then becomes 1.
            if (_progressBar.Value >= 100) _progressBar.Value = 0;
            this._progressBar.Value += 1;
        }

        private void ResetControls()
        {
            this._lbStateMessage.Text = String.Empty;
            // An empty Tag gives Equals a non-null target and lets the first state message differ
            // from it, so that message is logged.
            this._syncLog.Tag = String.Empty;
            this._syncLog.Items.Clear(); 
            this._lbReceived.Text = String.Empty;
            this._lbSent.Text = String.Empty;
            this._statusBar.Text = String.Empty;
        }

        public bool Open(AppSession appSession, Common.Classes.SyncConnType connectionType)
        {
            this.ResetControls();

            this._connectionType = connectionType;
            this._syncManager = appSession.SyncManager;
            // Handlers are attached on each Open and removed at its end. Removing them with new
            // delegate instances works because delegates compare by target and method.
            appSession.EventAggregator.OnSyncProgress += new DisplaySyncProgress(syncManager_OnProgress);
            appSession.EventAggregator.OnSyncComplete += new EventHandler(syncManager_OnSyncComplete);

            try
            {
                // Synchronize is called before ShowDialog; progress raised before the dialog is
                // shown reaches controls that are not yet visible. A start that failed has already
                // closed the form, so it is not shown.
                this.StartSynchronization();
                if (_result)
                    this.ShowDialog();
                // Checked even after a normal close, so an error recorded by the sync manager
                // still turns the result false and is shown to the user.
                if (!String.IsNullOrEmpty(_syncManager.LastError))
                {
                    MessageBox.Show(_syncManager.LastError, "NorviTor");
                    _result = false;
                }
            }
            catch(Exception e) 
            {
                MessageBox.Show(e.Message, "NorviTor");
                _result = false;
            }

            appSession.EventAggregator.OnSyncProgress -= new DisplaySyncProgress(syncManager_OnProgress);
            appSession.EventAggregator.OnSyncComplete -= new EventHandler(syncManager_OnSyncComplete);

            return this._result;
        }

        public Button BtnAbortSync
        {
            get { return this._btnAbortSync; }
        }
    }
}
