using Common.Classes;

namespace Common.Interfaces
{
	/// <summary>
	/// Описание расчетной колонки в просмотровой форме
	/// </summary>
	public interface IGridDecoration
	{
		/// <summary>
		/// Called while a grid cell is painted, so the column can set its colours from the event
		/// data.
		/// </summary>
		void Draw(DataGridColorEventArgs e);
	}
}
