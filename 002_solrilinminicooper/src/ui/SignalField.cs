using System;

using System.Windows.Forms;
using System.Drawing;

namespace solrilin.minicooper.ui
{
	/// <summary>
	/// Shows a signal strength as a bar graph.
	/// </summary>
	public class SignalField : Control
	{
		private int _numBars;
		private int _signalValue;
		private short _color;

		private Color _textColor;

		/// <summary>
		/// Back buffer
		/// </summary>
		private Bitmap _backBuffer;

		/// <summary>
		/// The Signal value
		/// </summary>
		public int SignalValue
		{
			get
			{
				return _signalValue;
			}
		}

		/// <summary>
		/// The number of bars in the graph
		/// </summary>
		public int SignalBars
		{
			get
			{
				return _numBars;
			}
		}

		public Color TextColor
		{
			set
			{
				_textColor = value;
				// Redraws the back buffer so the new text colour shows at once.
				setStrength(_signalValue);
				Invalidate();
			}
		}

		public SignalField() : this(10, 6, 3, true)
		{
			_textColor=SystemColors.WindowText;
		}

		/// <summary>
		/// The constructor.
		/// </summary>
		/// <param name="numBars">The number of bars</param>
		/// <param name="barWidth">The width of a bar</param>
		/// <param name="barHeight">The height step between bars</param>
		/// <param name="showdb">Not used</param>
		///
		public SignalField(int numBars, int barWidth, int barHeight, bool showdb)
		{
			_numBars = numBars;
			// -1 means no value yet, so no bars or text are drawn.
			_signalValue = -1;
			_color = 0;

			// calculate the width and height needed
			Width = (_numBars * barWidth) + 2;
			Height = (_numBars * barHeight) + 2;

			TabStop = false;

			_textColor=SystemColors.WindowText;

			// Create backbuffer
			_backBuffer = new Bitmap(ClientSize.Width, ClientSize.Height, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
		}

		/// <summary>
		/// Sets the signal strength value and displays it graphically
		/// </summary>
		/// <param name="value">The dbm value</param>
		public void setStrength(int value)
		{
			/* Determine how many bars to display */
			_signalValue=value;
			int canvasWidth = Width;
			int canvasHeight = Height;
			// Parent must be set before this is called; the background colour comes from it.
			Color backGround = Parent.BackColor;

			Brush backBrush = new SolidBrush(backGround);

			// Bar sizes come from the current size, which the constructor set as numBars * size +
			// 2.
			int barWidth = (canvasWidth - 2) / _numBars;
			int barHeight = (canvasHeight - 2) / _numBars;

			Rectangle bounds = new Rectangle(0, 0, canvasWidth - 1, canvasHeight - 1);

			Rectangle progressBounds =
				new Rectangle(1, 1, canvasWidth - 2, canvasHeight - 2);

			// The Rectangle on the outside
			ForeColor = Color.Green;
			Pen outsidePen = new Pen(Parent.BackColor);


			Rectangle p3 =
				new Rectangle(progressBounds.X + 1, progressBounds.Y + 1,
				              progressBounds.Width - 1, progressBounds.Height - 1);

			Graphics g=Graphics.FromImage(_backBuffer);

			if(Enabled)
			{
				// draw the Outside Border
				g.DrawRectangle(outsidePen, bounds);

				if(_color == 2)
					GradientFill.Fill(g, progressBounds, Color.LightPink, Color.DeepPink,
						GradientFill.FillDirection.LeftToRight);
				else if(_color == 1)
					GradientFill.Fill(g, progressBounds, Color.LightCyan, Color.DarkCyan,
						GradientFill.FillDirection.LeftToRight);
				else
					GradientFill.Fill(g, progressBounds, Color.LightGreen, Color.DarkGreen,
						GradientFill.FillDirection.LeftToRight);
			}
			else
			{
				g.FillRectangle(backBrush, ClientRectangle);
			}

			// Display the bars
			Pen barPen = new Pen(Color.Gray);
			for(int i = 0; i < _numBars; i++)
			{
				int x = progressBounds.X + (i * barWidth);
				int y = (progressBounds.Bottom) - (barHeight * (i + 1));
				// The names are swapped here: height holds the bar width and width holds the bar
				// height.
				int height = barWidth;
				int width = (barHeight*(i + 1));

				// Draw a border around the bar
				g.DrawRectangle(barPen, (x), y,
				                (height - 1), (width - 1));

				if(Enabled)
				{
					// -1 means no reading yet; it is kept as -1 so that every bar index is at
					// least showBars and is blanked.
					int showBars = _signalValue == - 1 ? _signalValue :
					                                     getSignalBars(_signalValue,_numBars);
					if(i >= showBars)
					{
						g.FillRectangle(backBrush, x + 1, y + 1, height - 2,
						                width - 2);
					}

					// Clears the space above each bar, which gives the graph its rising staircase
					// outline.
					g.FillRectangle(backBrush, x, progressBounds.Y, height,
					                (y - progressBounds.Y) );
				}
			}

			if(_signalValue != - 1 && Enabled)
			{
				// The stored value is the magnitude, so the text shows it with a leading minus
				// sign.
				string strVal = "-" + _signalValue;
				Font antiFont = new Font("Arial", 8, FontStyle.Regular);
				SolidBrush strBrush = new SolidBrush(_textColor);
				g.DrawString(strVal, antiFont, strBrush, 3, 2);
				antiFont.Dispose();
				strBrush.Dispose();
			}

			barPen.Dispose();
			backBrush.Dispose();
			outsidePen.Dispose();
			g.Dispose();
		}

		public void setColor(short color)
		{
			_color = color;
			setStrength(_signalValue);
			Invalidate();
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged(e);
			// The back buffer is redrawn in the new state.
			setStrength(_signalValue);
			Invalidate();
		}

		/// <summary>
		/// The picture only changes when setStrength redraws the back buffer; Invalidate alone
		/// repeats the last picture.
		/// </summary>
		protected override void OnPaint(PaintEventArgs pe)
		{
			// only paint using _backBuffer
			pe.Graphics.DrawImage(_backBuffer, 0,0);
			// allow anyone to paint in
			base.OnPaint(pe);
		}

		/// <summary>
		/// Left empty so that OnPaint draws only the back buffer over the control.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			 // leave this empty
		}

		public static int getSignalBars(int iStrength,int numBars)
		{
			// Values are clamped to 40..115, so 40 or less lights every bar and 115 or more lights
			// none.
			if(iStrength <= 40)
			iStrength = 40;
			else if(iStrength >= 115)
			iStrength = 115;

			// Example with 10 bars: a value of 70 gives (115 - 70) / 75 * 10 = 6.0, so 6 bars; 77
			// gives 5.07, so 5. A fraction of .5 or more rounds up.
			double calcVal = ((115 - iStrength) / 75.0) * numBars;
			double checkVal = calcVal - (int)calcVal;
			if(checkVal >= .5)
				return (int)calcVal+1;
			return (int)calcVal;
		}
	}
}
