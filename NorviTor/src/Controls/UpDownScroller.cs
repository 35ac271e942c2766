/*
 * Draws a panel with an up button above a down button and turns presses on them into key events. A
 * press highlights the hit button at once, raises OnButtonClicked with Keys.Up or Keys.Down, and
 * starts a timer that raises the same key every 100 ms until the mouse is released. Release stops
 * the timer and repaints the buttons unhighlighted. Sizes are computed once with ScaleX in the
 * constructor and reused for painting, hit tests and the panel size.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Common.Controls;

namespace NorviTor.Controls
{
	public class UpDownScroller : Panel
	{
		private int BTN_WIDTH;
		private int BTN_HEIGHT;
		private int BTN_Y_INDENT;

		private readonly Pen _penButton;
		private readonly Brush _brushButton;
		private readonly Brush _brushSelectButton;
		private readonly Brush _brushArrow;
		private readonly Rectangle _rectUpBtn;
		private readonly Rectangle _rectDownBtn;
		private readonly Point[] _upBtnArrow;
		private readonly Point[] _downBtnArrow;
		private readonly Timer _timer;

		/// <summary>
		/// This is the key the timer repeats. It is set on each press that hits a button and left
		/// unchanged by a press outside both buttons.
		/// </summary>
		private Keys _pressedButton;

		/// <summary>
		/// The event starts with an empty delegate, so it can be raised without a null check.
		/// </summary>
		public event EventHandler<UpDownButtonClickedArgs> OnButtonClicked = delegate { };
		
		public UpDownScroller()
		{
			_penButton = new Pen(Color.Black, 1);
			_brushButton = new SolidBrush(Color.FromArgb(0xFF, 0xFF, 0xC0));
			_brushSelectButton = new SolidBrush(Color.LightBlue);
			_brushArrow = new SolidBrush(Color.Black);

			using (Graphics gr = CreateGraphics())
			{
				// If ScaleX returns its argument, the buttons are 25 by 40, the down button starts
				// at y = 43, and the panel sizes itself to 26 by 84.
				BTN_WIDTH = gr.ScaleX(25);
				BTN_HEIGHT = gr.ScaleX(40);
				BTN_Y_INDENT = gr.ScaleX(3);

				_rectUpBtn = new Rectangle(0, 0, BTN_WIDTH, BTN_HEIGHT);
				_rectDownBtn = new Rectangle(0, BTN_HEIGHT + BTN_Y_INDENT, BTN_WIDTH, BTN_HEIGHT);
				// The base points sit at half height plus 3 and the apex at half height minus 3,
				// so the triangle points up; the down arrow reverses this.
				_upBtnArrow = new[]
				{
					new Point(gr.ScaleX(7), BTN_HEIGHT/2 + gr.ScaleX(3)),
					new Point(gr.ScaleX(19), BTN_HEIGHT/2 + gr.ScaleX(3)),
					new Point(gr.ScaleX(13), BTN_HEIGHT/2 - gr.ScaleX(3))
				};

				_downBtnArrow = new[]
				{
					new Point(gr.ScaleX(8), BTN_HEIGHT/2 + BTN_HEIGHT + BTN_Y_INDENT - gr.ScaleX(2)),
					new Point(gr.ScaleX(18), BTN_HEIGHT/2 + BTN_HEIGHT + BTN_Y_INDENT - gr.ScaleX(2)),
					new Point(gr.ScaleX(13), BTN_HEIGHT/2 + BTN_HEIGHT + BTN_Y_INDENT + gr.ScaleX(3))
				};
			}

			_timer = new Timer {Interval = 100};
			_timer.Tick += _timer_Tick;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics gr = e.Graphics;
			gr.FillRectangle(_brushButton, _rectUpBtn);
			gr.DrawRectangle(_penButton, _rectUpBtn);
			gr.FillPolygon(_brushArrow, _upBtnArrow);

			gr.FillRectangle(_brushButton, _rectDownBtn);
			gr.DrawRectangle(_penButton, _rectDownBtn);
			gr.FillPolygon(_brushArrow, _downBtnArrow);
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			using (Graphics gr = CreateGraphics())
			{
				// The extra scaled unit keeps the right and bottom edges drawn by DrawRectangle
				// inside the panel, since they fall one pixel past the rectangle's width and
				// height.
				Size = new Size(BTN_WIDTH + gr.ScaleX(1), BTN_HEIGHT * 2 + BTN_Y_INDENT + gr.ScaleX(1));
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// The highlight is drawn straight onto the control instead of through Invalidate, so
			// it lasts only until the next repaint. OnMouseUp invalidates to restore the normal
			// color.
			using (Graphics gr = CreateGraphics())
			{
				if (_rectUpBtn.Contains(e.X, e.Y))
				{
					gr.FillRectangle(_brushSelectButton, _rectUpBtn);
					gr.DrawRectangle(_penButton, _rectUpBtn);
					gr.FillPolygon(_brushArrow, _upBtnArrow);

					_pressedButton = Keys.Up;
					OnButtonClicked(this, new UpDownButtonClickedArgs() {KeyData = _pressedButton});
				}
				else if (_rectDownBtn.Contains(e.X, e.Y))
				{
					gr.FillRectangle(_brushSelectButton, _rectDownBtn);
					gr.DrawRectangle(_penButton, _rectDownBtn);
					gr.FillPolygon(_brushArrow, _downBtnArrow);

					_pressedButton = Keys.Down;
					OnButtonClicked(this, new UpDownButtonClickedArgs() { KeyData = _pressedButton });
				}

				// The timer starts only when the press hits a button, and then repeats that key.
				_timer.Enabled = _rectUpBtn.Contains(e.X, e.Y) || _rectDownBtn.Contains(e.X, e.Y);
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			_timer.Enabled = false;
			Invalidate();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_timer.Dispose();
				_penButton.Dispose();
				_brushButton.Dispose();
				_brushSelectButton.Dispose();
				_brushArrow.Dispose();
			}
			base.Dispose(disposing);
		}

		private void _timer_Tick(object sender, EventArgs e)
		{
			OnButtonClicked(this, new UpDownButtonClickedArgs() { KeyData = _pressedButton });
		}
	}

	public sealed class UpDownButtonClickedArgs : EventArgs
	{
		private Keys _keyData;

		public Keys KeyData
		{
			get { return _keyData; }
			set { _keyData = value; }
		}
	}
}
