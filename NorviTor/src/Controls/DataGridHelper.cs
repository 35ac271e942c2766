/*
 * Sets up Windows Forms DataGrid controls for touch use and keeps each grid's column layout in a
 * small text file. Register fixes each grid's style and hooks its binding, keys and mouse. It then
 * builds one table style from the given columns and lays saved widths and order over it. Every
 * later call finds a grid's columns, decorator and scroll bars in _gridInfos. Dragging scrolls a
 * grid through the grid's non-public scroll members, using drag state that all grids share.
 * AppSession must be set before the first Register, because scroll-bar setup and settings paths
 * read it.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NorviTor.Classes;
using Common.Classes;
using Common.DB;
using Common.Interfaces;

#endregion

namespace NorviTor.Controls
{
	public class DataGridHelper : IDataGridHelper
	{		
		/// <summary>
		/// Register adds one entry per grid. Registering the same grid twice makes Dictionary.Add
		/// throw, and looking up a grid that was never registered throws KeyNotFoundException.
		/// </summary>
		private readonly Dictionary<DataGrid, DataGridInfo> _gridInfos;

		#region fields
		/// <summary>
		/// Holds the widened width of the last vertical bar that SetupScrollBars found, or zero if
		/// it found none. CreateGridColumns leaves this much room when it spreads spare width over
		/// default columns.
		/// </summary>
		private int _gridVScrollWidth;		
		/// <summary>
		/// Drag state shared by every grid: where the pointer was at the last mouse event, and
		/// movement not yet turned into scrolling. MouseDown sets it and MouseUp clears the flag.
		/// </summary>
		private Point _scrollStartPoint;
		private bool _scrolling = false;
		private int _deltaX;
		private int _deltaY;
		#endregion

		private const string SETT_FOLDER = "sett";
		private const string SETT_FILE_NAME_FORMAT = "{0}.txt";
		/// <summary>
		/// Each settings line holds a mapping name and a width, such as "Name;120".
		/// LoadGridSettings splits on ';' and needs exactly two parts, so a mapping name that
		/// contains ';' is not read back.
		/// </summary>
		private const string SETT_FILE_DATA_FORMAT = "{0};{1}";

		public AppSession AppSession { get; set; }

		public DataGridHelper()
		{
            _gridInfos = new Dictionary<DataGrid, DataGridInfo>();
		}

		public void Register( Control grid, string tableName, GridColumnData[] columns, string settingsFileName, 
			IGridDecoration decoration )
		{
			Register( grid, tableName, columns, settingsFileName, decoration, true, true );
		}

		public void Register( Control grid, string tableName, GridColumnData[] columns, string settingsFileName,
			IGridDecoration decoration, bool fixContextMenuActiveRow, bool activateTooltip )
		{
			// Only a DataGrid is handled. Any other control gives null here, and the dictionary
			// Add below then throws.
			DataGrid dataGrid = grid as DataGrid;
			DataGridInfo info = new DataGridInfo() { Columns = columns, TableName = tableName, 
				SettingsFileName = settingsFileName, Decorator = new GridDecorator(dataGrid, decoration) };
			_gridInfos.Add( dataGrid, info );
			// The handheld's grid has no caption bar; the desktop grid shows one.
			dataGrid.CaptionVisible = false;
			// The handheld's grid cannot be edited or sorted and offers no new row.
			dataGrid.ReadOnly = true;
			dataGrid.AllowSorting = false;
			dataGrid.DataSourceChanged += Grid_DataSourceChanged;
			dataGrid.PreviewKeyDown += Grid_PreviewKeyDown;

			// The order matters. Scroll-bar setup records _gridVScrollWidth, which is used when
			// default columns are widened. CreateGridTable adds the single style that every other
			// method reads as TableStyles[0].
			SetupScrollBars( dataGrid, info );
			CreateGridTable( dataGrid, info );
			LoadGridSettings( dataGrid, info );

			if( fixContextMenuActiveRow )
			{
				ActivateContextMenuActiveRowFix( dataGrid );
			}

			if( activateTooltip )
			{
				ActivateCellTooltip( dataGrid );
			}
		}

		/// <summary>
		/// The grid's non-public row array, which Source_PositionChanged reads to see how many rows
		/// the grid still holds.
		/// </summary>
		private static readonly FieldInfo GridRows = typeof( DataGrid ).GetField( "rows", BindingFlags.Instance | BindingFlags.NonPublic );

		/// <summary>
		/// A read-only Mono grid still adds an item to an empty list that allows new ones, and
		/// reads past its rows there. It also moves to the list's position before it follows a
		/// changed list, and then reads past the rows (and the first shown row) it still holds;
		/// the list's own PositionChanged comes first, so a grid that lags is bound again there.
		/// </summary>
		private void Grid_DataSourceChanged( object sender, EventArgs e )
		{
			object source = ( (DataGrid)sender ).DataSource;
			// Removing the handler before adding it keeps exactly one PositionChanged handler per
			// source, even when the same source is bound again, as Source_PositionChanged does.
			if( source is BindingSource )
			{
				( (BindingSource)source ).AllowNew = false;
				( (BindingSource)source ).PositionChanged -= Source_PositionChanged;
				( (BindingSource)source ).PositionChanged += Source_PositionChanged;
			}
			else if( source is DataTable )
				( (DataTable)source ).DefaultView.AllowNew = false;
		}

		/// <summary>
		/// Mono's grid removes its selected rows on Delete, read-only or not: the key goes to the
		/// grid as a plain key, which does nothing.
		/// </summary>
		private static void Grid_PreviewKeyDown( object sender, PreviewKeyDownEventArgs e )
		{
			if( e.KeyCode == Keys.Delete )
				e.IsInputKey = true;
		}

		private void Source_PositionChanged( object sender, EventArgs e )
		{
			foreach( DataGrid grid in _gridInfos.Keys.Where( g => g.DataSource == sender ).ToList() )
			{
				Array rows = (Array)GridRows.GetValue( grid );
				// A row count that differs from the list's count means the grid still lays out the
				// old list. Binding null and then the source again makes it rebuild its rows. For
				// example, a list cut from 10 items to 3 while the grid holds 10 rows gets
				// rebound.
				if( rows != null && rows.Length != ( (BindingSource)sender ).Count )
				{
					grid.DataSource = null;
					grid.DataSource = sender;
				}
			}
		}

		private void SetupScrollBars( DataGrid grid, DataGridInfo info )
		{
            grid.MouseDown += new MouseEventHandler( Grid_MouseDown );
            grid.MouseMove += new MouseEventHandler( Grid_MouseMove );
			grid.MouseUp += new MouseEventHandler( this.Grid_MouseUp );

			foreach (object c in grid.Controls)
			{
				ScrollBar sb = c as ScrollBar;
				if( sb != null )
				{
					if( sb is HScrollBar )
					{
						info.HScroll = sb;
						// With auto-scroll on, horizontal dragging replaces the horizontal bar, so
						// the bar is given zero height. Otherwise it is made half again as tall,
						// so 16 becomes 24.
						if( AppSession.AppSettings.AllowAutoScroll )
						{
							info.HScroll.Height = 0;
						}
						else
						{
							info.HScroll.Height = (int)(info.HScroll.Height * 1.5);
						}
					}
					else if( sb is VScrollBar )
					{
						info.VScroll = sb;
						// The vertical bar is always widened by half and steps one row at a time.
						// Its width is kept for column sizing.
						info.VScroll.Width = (int)( info.VScroll.Width * 1.5 );
						info.VScroll.SmallChange = 1;
						_gridVScrollWidth = info.VScroll.Width;
					}
				}
			}
		}

		private void Grid_MouseDown( object sender, MouseEventArgs e )
		{
			DataGrid grid = sender as DataGrid;
			if( grid == null || grid.VisibleRowCount == 0 || grid.VisibleColumnCount == 0 )
				return;
			DataGrid.HitTestInfo info = grid.HitTest( e.X, e.Y );

			// A press on a header or a resize zone starts no drag, so header clicks and column
			// resizing keep working.
			if( info.Type ==  DataGrid.HitTestType.ColumnResize || info.Type == DataGrid.HitTestType.ColumnHeader )
				return;

			if( AppSession.AppSettings.AllowAutoScroll )
			{
				_scrollStartPoint = new Point( e.X, e.Y );
				_scrolling = true;
				_deltaX = _deltaY = 0;
			}
		}

		private void Grid_MouseMove(object sender, MouseEventArgs e)
		{
			if (_scrolling)
			{
				DataGrid grid = sender as DataGrid;
				if( grid == null || grid.VisibleRowCount == 0 || grid.VisibleColumnCount == 0 )
					return;
				// Approximate row height, such as 300 / 10 visible rows = 30 pixels. It sets how
				// far the pointer must move for one row.
				int rowHeight = grid.Height / grid.VisibleRowCount;

				DataGridInfo info = _gridInfos[grid];

				// Movement since the last event is added to what is still unscrolled. The start
				// point moves on at the end, so each event counts only its own step.
				_deltaX += (e.X - _scrollStartPoint.X);
				_deltaY += (e.Y - _scrollStartPoint.Y);

				// The dominant axis wins. Horizontal movement scrolls at once by the pixel
				// distance, negated so the content follows the finger.
				if( Math.Abs(_deltaX) > Math.Abs(_deltaY) )
				{
					ScrollGrid( grid, false, -_deltaX );
					_deltaX = 0;
				}
				else if( GetScrollBar( grid, true ).Visible )
				{
					// Integer division by the row height: with rows of 30, a pending -65 gives -2,
					// so the grid scrolls 2 rows forward and the pending amount resets. Smaller
					// moves keep adding up until they reach a whole row.
					double shift = _deltaY / rowHeight;
					if( Math.Abs(shift) >= 1 )
					{
						ScrollGrid( grid, true, -(int)Math.Round(shift) );
						_deltaY = 0;
					}
				}

				_scrollStartPoint = new Point( e.X, e.Y );
			}

		}

		private void Grid_MouseUp(object sender, MouseEventArgs e)
		{
			_scrolling = false;
		}

		/// <summary>
		/// The grid's own scroll bar. Under Mono a grid has no scroll bar children until data is
		/// bound, so the bars found at Register may be missing; the grid always has both.
		/// </summary>
		private static ScrollBar GetScrollBar( DataGrid grid, bool vertical )
		{
			PropertyInfo bar = typeof( DataGrid ).GetProperty( vertical ? "VertScrollBar" : "HorizScrollBar",
				BindingFlags.Instance | BindingFlags.NonPublic );
			return (ScrollBar)bar.GetValue( grid, null );
		}

		/// <summary>
		/// Moves a scroll bar by delta, kept within its range, and scrolls the grid with it the way
		/// the grid does for its own bars: setting Value alone does not scroll a desktop DataGrid.
		/// A hidden bar means there is nothing to scroll that way.
		/// </summary>
		private static void ScrollGrid( DataGrid grid, bool vertical, int delta )
		{
			ScrollBar bar = GetScrollBar( grid, vertical );
			if( !bar.Visible )
				return;
			// This is the highest value reachable, Maximum less one page. With Minimum 0, Maximum
			// 100 and LargeChange 10 it is 91, so Value 88 plus delta 5 is clamped to 91. Math.Max
			// keeps it at Minimum when a page is larger than the range.
			int max = Math.Max( bar.Minimum, bar.Maximum - bar.LargeChange + 1 );
			int value = Math.Min( max, Math.Max( bar.Minimum, bar.Value + delta ) );
			if( value == bar.Value )
				return;
			MethodInfo scrolled = typeof( DataGrid ).GetMethod( vertical ? "GridVScrolled" : "GridHScrolled",
				BindingFlags.Instance | BindingFlags.NonPublic );
			// The grid's own scroll handler is called with the new position, as if the thumb had
			// been dragged there. The bar is then moved to match.
			scrolled.Invoke( grid, new object[] { bar, new ScrollEventArgs( ScrollEventType.ThumbPosition, value ) } );
			bar.Value = value;
		}

		public void OpenGridProperties( Control grid )
		{
            DataGrid dataGrid = grid as DataGrid;
			DataGridInfo info = _gridInfos[dataGrid];
			// Widths the user dragged in the grid are copied into the column list first, so the
			// settings dialog starts from what is shown.
			SyncColumnWidth( dataGrid, info );
			
			List<GridColumnData> settColumns = 
				AppSession.GlobalCommands.ShowGridSettings(dataGrid, info.Columns);
			// A null result leaves the grid untouched. Otherwise the returned columns are shown as
			// given, in their order and widths with no padding, and saved at once.
			if( settColumns != null )
			{
				this.CreateGridColumns( dataGrid, info.Decorator, settColumns, false );
				this.SaveGridSettings( dataGrid, info );
			}
		}

		private void SyncColumnWidth( DataGrid grid, DataGridInfo info )
		{
			DataGridTableStyle style = grid.TableStyles[ 0 ];
			foreach( DataGridColumnStyle col in style.GridColumnStyles )
			{
				// Columns are matched by mapping name, and a shown column that is not in the list
				// is ignored.
				GridColumnData dataCol = info.Columns.FirstOrDefault( i => i.MappingName == col.MappingName );
				if( dataCol != null )
				{
					dataCol.Width = col.Width;
				}
			}
		}

		public void LoadGridSettings( Control grid, string fileName )
		{			
			DataGrid dataGrid = grid as DataGrid;			
			// A grid with no table style is left alone. Otherwise the grid is first reset to its
			// default columns, so a missing file leaves the defaults rather than an earlier file's
			// layout.
			if( dataGrid.TableStyles.Count > 0 )
			{
				DataGridInfo info = _gridInfos[dataGrid];
				info.SettingsFileName = fileName;

				CreateGridColumns( dataGrid, info.Decorator, info.Columns, true );
                LoadGridSettings( dataGrid, info );
			}
		}

		private void CreateGridTable( DataGrid grid, DataGridInfo info )
		{
			DataGridTableStyle style = new DataGridTableStyle();
			style.MappingName = info.TableName;
			grid.TableStyles.Add( style );
			CreateGridColumns( grid, info.Decorator, info.Columns, true );
		}

		private void CreateGridColumns( DataGrid grid, GridDecorator decorator, IEnumerable<GridColumnData> columns, 
			bool useDefaultSettings )
		{
			DataGridTableStyle style = grid.TableStyles[ 0 ];	
			decorator.UnRegCellPaint();
			style.GridColumnStyles.Clear();

			int width = 0;
			foreach( GridColumnData colData in columns )
			{
				// Default layouts skip columns that are hidden by default. A saved or chosen
				// layout shows every column it is given.
				if( useDefaultSettings && !colData.VisibleByDefault )
					continue;

				DataGridTextBoxColumnEx col = 
					new DataGridTextBoxColumnEx() { Format = colData.Format, HeaderText = colData.Header, 
						MappingName = colData.MappingName, Width = colData.Width, NullText = colData.NullText };

				width += colData.Width;						
				style.GridColumnStyles.Add( col );
			}

			// Only default layouts are stretched. Spare width, less room for the vertical bar, is
			// split evenly. With client width 400, bar 24 and three columns totalling 300, each
			// column gets (400 - 24 - 300) / 3 = 25 more, and any remainder is left over.
			if( useDefaultSettings && width < grid.ClientSize.Width - _gridVScrollWidth )
			{
				int wPlus = ( grid.ClientSize.Width - _gridVScrollWidth - width ) / style.GridColumnStyles.Count;
				foreach( DataGridTextBoxColumnEx col in style.GridColumnStyles )
				{					
					col.Width += wPlus;
				}
			}

			decorator.RegCellPaint();

			// Mono's grid does not follow changes to its column list; taking the style out and
			// back in makes it lay the new columns out.
			grid.TableStyles.Remove( style );
			grid.TableStyles.Add( style );
		}

		private string GetGridSettPath( string fileName )
		{
			// Settings live in a sett folder under AppPath, which is created on first use, with
			// one file per grid named after its settings name plus .txt.
			string settFolder = Path.Combine( AppSession.AppPath, SETT_FOLDER );
			if( !Directory.Exists( settFolder ) )
			{
				Directory.CreateDirectory( settFolder );
			}
			return Path.Combine( settFolder, string.Format( SETT_FILE_NAME_FORMAT, fileName ) );
		}

		private void LoadGridSettings( DataGrid grid, DataGridInfo info )
		{
			try
			{
				// A grid registered without a settings file name keeps its default layout.
				if( string.IsNullOrEmpty( info.SettingsFileName ) )
					return;

				string path = GetGridSettPath( info.SettingsFileName );
				if( File.Exists( path ) )
				{
					DataGridTableStyle style = grid.TableStyles[ 0 ];

					List<GridColumnData> loadedCols = new List<GridColumnData>();
					using( StreamReader sr = File.OpenText( path ) )
					{
						while( !sr.EndOfStream )
						{
							string line = sr.ReadLine();
							string[] parts = line.Split( ';' );
							// Malformed lines and unknown mapping names are skipped. An unparsable
							// width keeps the column's current width, but the column is still
							// shown.
							if( parts.Length == 2 )
							{
								GridColumnData col = info.Columns.FirstOrDefault( c => c.MappingName == parts[0] );
								if( col != null )
								{
									int width = -1;
									try
									{
										width = int.Parse( parts[ 1 ] );
									}
									catch
									{
									}

									if( width != -1 )
									{
										// The width is written into the shared GridColumnData, so
										// later default layouts of this grid use it as well.
										col.Width = width;
									}
									loadedCols.Add( col );
								}
							}
						}

						// The loaded columns replace the shown ones in file order, and columns
						// missing from the file are hidden. An existing but empty file leaves the
						// grid with no columns.
						CreateGridColumns( grid, info.Decorator, loadedCols, false );
					}
				}
			}
			catch
			{				
			}				
		}

		private void SaveGridSettings( DataGrid grid, DataGridInfo info )
		{
			try
			{
				string path = GetGridSettPath( info.SettingsFileName );
				StringBuilder sb = new StringBuilder();

				DataGridTableStyle style = grid.TableStyles[ 0 ];
				// Lines follow the shown columns in order with their current widths, so a reload
				// restores both. The file is overwritten whole, and any failure is ignored.
				foreach( DataGridColumnStyle col in style.GridColumnStyles )
				{
					sb.AppendFormat( SETT_FILE_DATA_FORMAT, col.MappingName, col.Width );
					sb.AppendLine();
				}

				using( StreamWriter sw = File.CreateText( path ) )
				{
					sw.Write( sb.ToString() );
				}
			}
			catch
			{				
			}		
		}

		public void SaveGridSettings()
		{
			foreach( DataGrid grid in _gridInfos.Keys )
			{
				SaveGridSettings( grid, _gridInfos[ grid ] );
			}
		}

		private void ActivateContextMenuActiveRowFix( DataGrid grid )
		{
			// Only a grid that already has a context menu is hooked.
			if( grid.ContextMenu != null )
			{
                grid.ContextMenu.Popup += new EventHandler(
					delegate(object sender, EventArgs e)
					{
						try
						{
							// The position of the message that opened the menu, split into a low
							// half as x and a high half as y. It is then converted to grid
							// coordinates.
							IntParts msgPos = new IntParts() { Number = WndApiHelper.GetMessagePos() };
							Point pt = new Point( msgPos.Low, msgPos.High );
							pt = grid.PointToClient( pt );
							DataGrid.HitTestInfo hitTest = grid.HitTest( pt.X, pt.Y );
							// Opening the menu over a cell or a row header makes that row current,
							// so menu commands act on the row under the pointer. Anywhere else the
							// current row stays as it was.
							if( hitTest.Type == DataGrid.HitTestType.Cell || hitTest.Type == DataGrid.HitTestType.RowHeader )
							{
								grid.CurrentRowIndex = hitTest.Row;
							}
						}
						catch
						{
						}
					});
            }
		}

        private void ActivateCellTooltip(DataGrid grid)
        {
            try
            {
                // One Graphics object is kept for measuring text and is disposed together with the
                // grid.
                var graphics = grid.CreateGraphics();

                // The tooltip is a read-only text box as wide as the grid. It shows when a string
                // cell becomes current and hides when the grid loses focus.
                TextBox tooltip = new TextBox();
                tooltip.Font = grid.Font;
                tooltip.Visible = false;
                tooltip.Width = grid.Width;
                tooltip.BackColor = SystemColors.Info;
                tooltip.ReadOnly = true;
                grid.Controls.Add(tooltip);

                grid.LostFocus += delegate(object sender, EventArgs e)
                  {
                      tooltip.Visible = false;
                  };

                grid.Disposed += delegate(object sender, EventArgs e)
                  {
                      graphics.Dispose();
                  };

                grid.CurrentCellChanged += delegate(object sender, EventArgs e)
                   {
                       if (grid.CurrentCell.RowNumber != -1 && grid.CurrentCell.ColumnNumber != -1)
                       {
                           DataGridTextBoxColumnEx col = grid.TableStyles[0].GridColumnStyles[grid.CurrentCell.ColumnNumber] as DataGridTextBoxColumnEx;
                           object value = grid[grid.CurrentCell.RowNumber, grid.CurrentCell.ColumnNumber];
                           if (value != null)
                           {
                               // Only string values are shown; other types leave the tooltip as it
                               // was.
                               if (value.GetType() == typeof(string))
                               {
                                   tooltip.Multiline = false;
                                   tooltip.Height = 23;
                                   tooltip.Text = String.Format("{0:" + col.Format + "}", value);
                                   SizeF textSize = graphics.MeasureString(tooltip.Text, tooltip.Font);
                                   // Text wider than the grid switches to multiline and doubles
                                   // the height from 23 to 46.
                                   if (textSize.Width > grid.Width)
                                   {
                                       tooltip.Multiline = true;
                                       tooltip.Height += tooltip.Height;
                                   }
                                   tooltip.Visible = true;
                               }
                           }
                       }
                   };
            }
            catch (Exception) { }
        }

	}
}
