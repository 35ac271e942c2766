using System.Drawing;
using System.Windows.Forms;
using Common.Classes;

namespace NorviTor.Controls
{
    class DataGridTextBoxColumnEx : DataGridTextBoxColumn
    {
        private DataGridColorEventHandler _cellPaint;
        protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
        {
            try
            {
                // Mono repaints a grid while its list is being reset, with rows the list no longer
                // holds; those keep the default brushes.
                if (rowNum >= source.Count)
                    return;
                // Handlers get the column, row and data source and may replace either brush; a
                // null brush keeps the default.
                DataGridColorEventArgs eventArgs = new DataGridColorEventArgs(MappingName, rowNum, source);
                OnCellPaint(eventArgs);
                if (eventArgs.BackBrush != null)
                {
                    backBrush = eventArgs.BackBrush;
                }
                if (eventArgs.ForeBrush != null)
                {
                    foreBrush = eventArgs.ForeBrush;
                }
            }
            finally
            {
                base.Paint(g, bounds, source, rowNum, backBrush, foreBrush, alignToRight);
            }
        }

        /// <summary>
        /// The handheld's grid shows no edit box. Mono's puts a focused text box over the tapped
        /// (or new current) cell, which takes the keys from a filter box and the double-tap.
        /// </summary>
        protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string displayText, bool cellIsVisible)
        {
        }

        public event DataGridColorEventHandler CellPaint
        {
            add { _cellPaint += value; }
            remove { _cellPaint -= value; }
        }

        protected virtual void OnCellPaint(DataGridColorEventArgs e)
        {
            if (_cellPaint != null)
            {
                _cellPaint(this, e);
            }
        }
    }
}
