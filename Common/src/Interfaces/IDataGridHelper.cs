/*
 * Grid helper contract: Register attaches a grid with its table name, column data, settings file
 * and decoration, and a second overload adds fixContextMenuActiveRow and activateTooltip flags.
 */
using System.Windows.Forms;
using Common.Classes;

namespace Common.Interfaces
{
    public interface IDataGridHelper
    {
        void Register(Control grid, string tableName, GridColumnData[] columns,
                      string settingsFileName, IGridDecoration decoration);
        void Register(Control grid, string tableName, GridColumnData[] columns,
                      string settingsFileName, IGridDecoration decoration,
                      bool fixContextMenuActiveRow, bool activateTooltip);
        void OpenGridProperties(Control grid);
        void LoadGridSettings(Control grid, string fileName);
    }
}
