using System;
using System.Globalization;
using System.Windows.Forms;

namespace Common.Classes
{
    /// <summary>
    /// Count entry of the current product (or banknote): one registered text box and the +/-
    /// buttons. The count is always read from the box's text, so it is current even inside the
    /// box's own TextChanged handlers.
    /// </summary>
    public class PodborHelper
    {
        private readonly AppSession _appSession;
        private TextBox _countTextBox;
        private bool _settingCount;

        /// <summary>
        /// Raised when the user changes the count (typing, keypad, +/-), not when Count is set in
        /// code.
        /// </summary>
        public event EventHandler CountChanged = delegate { };

        public PodborHelper(AppSession appSession)
        {
            _appSession = appSession;
        }

        public void RegCountTextBox(TextBox textBox)
        {
            if (_countTextBox != null)
                _countTextBox.TextChanged -= CountTextBox_TextChanged;
            _countTextBox = textBox;
            _countTextBox.TextChanged += CountTextBox_TextChanged;
        }

        /// <summary>
        /// Empty text is 0; '.' and ',' are both taken as the decimal separator. Setting 0 empties
        /// the box.
        /// </summary>
        public decimal Count
        {
            get
            {
                decimal result;
                if (_countTextBox == null || !decimal.TryParse(_countTextBox.Text.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out result))
                    return 0;
                return result;
            }
            set
            {
                _settingCount = true;
                try
                {
                    SetText(value);
                }
                finally
                {
                    _settingCount = false;
                }
            }
        }

        public void AddCount_Click(object sender, EventArgs e)
        {
            SetText(Count + 1);
        }

        public void SubCount_Click(object sender, EventArgs e)
        {
            SetText(Math.Max(0, Count - 1));
        }

        private void SetText(decimal count)
        {
            if (_countTextBox == null)
                return;
            _countTextBox.Text = count == 0 ? string.Empty : count.ToString("0.###", CultureInfo.InvariantCulture);
            _countTextBox.SelectionStart = _countTextBox.Text.Length;
        }

        private void CountTextBox_TextChanged(object sender, EventArgs e)
        {
            if (!_settingCount)
                CountChanged(this, EventArgs.Empty);
        }
    }
}
