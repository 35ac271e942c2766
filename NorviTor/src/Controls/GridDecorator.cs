using Common.Classes;
using Common.Interfaces;
using System.Windows.Forms;

namespace NorviTor.Controls
{
    /// <summary>
    /// Routes per-cell painting of the grid's first table style to an IGridDecoration and repaints
    /// when the current cell moves.
    /// </summary>
    public class GridDecorator
    {
        private IGridDecoration _decoration;
        private readonly DataGrid _grid;
        private bool _cellPaintRegistered = false;

        public GridDecorator(DataGrid grid, IGridDecoration decoration)
        {
            _decoration = decoration;
            _grid = grid;
            _grid.CurrentCellChanged += Grid_CurrentCellChanged;
        }

        /// <summary>
        /// Does nothing until the grid has a table style. The flag stops a second call from
        /// subscribing twice. Every column must be a DataGridTextBoxColumnEx, or the foreach cast
        /// throws.
        /// </summary>
        public void RegCellPaint()
        {
            if (!_cellPaintRegistered && _grid.TableStyles.Count > 0)
            {
                _cellPaintRegistered = true;
                {
                    var style = _grid.TableStyles[0];
                    foreach(DataGridTextBoxColumnEx col in style.GridColumnStyles)
                    {
                        col.CellPaint += Grid_CellPaint;
                    }
                }
            }
        }

        public void UnRegCellPaint()
        {
            if (_cellPaintRegistered && _grid.TableStyles.Count > 0)
            {
                _cellPaintRegistered = false;
                {
                    var style = _grid.TableStyles[0];
                    foreach (DataGridTextBoxColumnEx col in style.GridColumnStyles)
                    {
                        col.CellPaint -= Grid_CellPaint;
                    }
                }
            }
        }

        private void Grid_CellPaint(object sender, DataGridColorEventArgs e)
        {
            _decoration.Draw(e);
        }

        /// <summary>
        /// A full repaint lets the active-row colour follow the current cell.
        /// </summary>
        void Grid_CurrentCellChanged(object sender, System.EventArgs e)
        {
            ((DataGrid) sender).Invalidate();
        }

    }
}
