using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace solrilin.minicooper.ui
{
	/// <summary>
	/// This class is a small "quality of signal" indictator to be displayed
	/// in a single row highlight table.  It can display a value between 40 and
	/// 115 with an arbitrary number of bars.  The default is 10, which is 
	/// what should normally be used. Note also that the number part represents
	/// the negative signal from the transmitter in decibels. 
	/// </summary>
	public class SignalField : Control
	{
		int _numBars;
		int _signalValue;
		short _color;
		Color _textColor;
		Bitmap _backBuffer;

		/// <summary>
		/// get property to determine current value
		/// </summary>
		public int SignalValue {
			get { return _signalValue; }
		}

		/// <summary>
		/// get the number of bars to display when calculating Signal Stength
		/// </summary>
		public int SignalBars {
			get { return _numBars; }
		}

		/// <summary>
		/// set text color
		/// </summary>
		public Color TextColor {
			set { 
				_textColor = value;
				setStrength(_signalValue);
				Invalidate();
			}
		}

		/// <summary>
		/// default constructor
		/// </summary>
		public SignalField() : this(10, 6, 3, true) {
			this._textColor = SystemColors.WindowText;
		}
		
		/// <summary>
		/// creates the signal stength indication bar with the parameters given
		/// </summary>
		/// <param name="numBars">number of bars to use to indicate strength</param>
		/// <param name="barWidth">the width of the bar, in pixels</param>
		/// <param name="barHeight">the height of the bar, in pixels</param>
		/// <param name="showdb">a flag to show the number indicating strength</param>
		public SignalField(int numBars, int barWidth, int barHeight, bool showdb)
			: base()
		{
			_numBars = numBars;
			_signalValue = -1;
			_color = 0;
			
			// the +2 is for the border that is drawn to the left and right
			this.Width = _numBars * (barWidth) + 2;
			this.Height = _numBars * (barHeight) + 2;
			this.TabStop = false;
			_textColor = SystemColors.WindowText;
            // The back buffer is sized once here, so resizing the control later leaves it at this
            // size.
            _backBuffer = new Bitmap(this.ClientSize.Width, this.ClientSize.Height, PixelFormat.Format32bppRgb);
		}

		/// <summary>
		/// public method to set strength value
		/// </summary>
		/// <param name="value">-1 or between 40 and 115 inclusive</param>
		public void setStrength(int value) {

			// All drawing happens in the back buffer, and OnPaint only copies it to the screen.
			_signalValue = value;
		
			int width = this.Width;
			int height = this.Height;
			Color c = (this.Parent != null) ? this.Parent.BackColor : Color.White;
			
			SolidBrush eraseBrush = new SolidBrush(c);
			Pen erasePen = new Pen(c);
			Font numFont = new Font("Arial", 8, FontStyle.Regular);
			SolidBrush bw = new SolidBrush(_textColor);
			Rectangle overallBounds = new Rectangle(0, 0, width - 1, height - 1);
			Rectangle innerBounds = new Rectangle(1, 1, width - 2, height - 2);
			Rectangle gradientBounds = new Rectangle(innerBounds.X + 1, 
				innerBounds.Y + 1, innerBounds.Width - 1, innerBounds.Height - 1);
			Graphics g = Graphics.FromImage(this._backBuffer);
			LinearGradientBrush b;
		    Color startColor, endColor, startColor2, endColor2;


		    if (_color == 2)
		    {
		        startColor = Color.FromArgb(168, 0, 0);
		        endColor = Color.FromArgb(255, 120, 120);
		        b = new LinearGradientBrush(innerBounds, endColor, startColor, LinearGradientMode.Horizontal);
		    }
		    else if (_color == 1)
		    {
		        startColor2 = Color.FromArgb(10, 89, 186);
		        endColor2 = Color.FromArgb(109, 172, 248);
		        b = new LinearGradientBrush(innerBounds, endColor2, startColor2, LinearGradientMode.Horizontal);
		    }
		    else
		    {
		        b = new LinearGradientBrush(innerBounds, Color.LightGreen, Color.DarkGreen, LinearGradientMode.Horizontal);
		    }
		    Pen border = new Pen(Color.Gray);

			try 
			{
				// 2 acommodates border of 1 pixel all around.
				int currentWidth = (width - 2) / _numBars;
				int currentHeight = (height - 2) / _numBars;
				ForeColor = Color.Green;
				// erase the display and create the border
				if (this.Enabled) {
					g.DrawRectangle(erasePen,overallBounds);
					g.FillRectangle(b,innerBounds);
				}
				else {
					g.FillRectangle(eraseBrush,this.ClientRectangle);
				}
				for(int i = 0; i < _numBars; i++) 
				{
					// adding 1 to innerBounds.x and y to account for internal 
					// border, ex. 20 x 10 becomes 18 x 8
					int x = innerBounds.X + i * currentWidth;
					// Bar i is i + 1 steps tall and sits on the bottom edge, so the bars climb
					// from left to right.
					int y = innerBounds.Bottom - currentHeight * (i+1);
					int curW = currentWidth;
					int curH = currentHeight * (i+1);
					g.DrawRectangle(border,x,y,curW-1,curH-1);
					if (this.Enabled)
					{
						// getSignalBars gives more bars for lower values, so bars from that count
						// onward are wiped.
						int barValue = (_signalValue==-1) ? _signalValue : getSignalBars(_signalValue,_numBars);
						if (i >= barValue)
						{
							// With a value of -1, every index is at least -1, so all bars are
							// wiped.
							g.FillRectangle(eraseBrush, x + 1, y + 1, curW - 2, curH - 2);
						}
						// The space above each bar is always wiped, which leaves the stepped
						// outline.
						g.FillRectangle(eraseBrush,x,innerBounds.Y,curW,(y - innerBounds.Y));
					}
				}
				if(_signalValue!=-1 && this.Enabled)
				{
					// The value is shown as a negative number, so 72 is drawn as "-72".
					string val = "-" + _signalValue;
					g.DrawString(val,numFont,bw,3.0f,2.0f);
				}
			}
			finally
			{
				eraseBrush.Dispose();
				erasePen.Dispose();
				b.Dispose();
				border.Dispose();
				numFont.Dispose();
				bw.Dispose();
				g.Dispose();
			}
			// Update only repaints areas already marked dirty, so callers invalidate afterwards
			// where they need a redraw.
			this.Update();
		}

		/// <summary>
		/// public method to set the foreground color
		/// </summary>
		/// <param name="color"></param>
		public void setColor(short color)
		{
			_color = color;
			setStrength(_signalValue);
			this.Invalidate();
		}

		/// <summary>
		/// overriden event to handle a change in enabled state: the back buffer is redrawn in
		/// the new state
		/// </summary>
		/// <param name="e"></param>
		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged (e);
			setStrength(_signalValue);
			Invalidate();
		}

		/// <summary>
		/// Implement onPaint
		/// </summary>
		/// <param name="pe">this.CreateGraphics()</param>
		protected override void OnPaint(PaintEventArgs pe)
		{
            pe.Graphics.DrawImage(_backBuffer, 0, 0);

			// redraw any internal controls
			base.OnPaint(pe);
		}

        /// <summary>
        /// getting rid of background painting to prevent flickering
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaintBackground(PaintEventArgs e) { }
		
		/// <summary>
		/// utility function for converting signal strength to bars.
		/// </summary>
		/// <param name="iStrength">integer value passed into this
		/// class to display.</param>
		/// <param name="numBars">The maximum number of bars that 
		/// display the strength.</param>
		/// <returns></returns>
		public static int getSignalBars(int iStrength, int numBars) {
			// Input is clamped to 40 to 115, and lower values give more bars.
			if (iStrength <= 40) iStrength = 40;
			else if (iStrength >= 115) iStrength = 115;
			//use the numBars var
			double barvalue = ((double)(115-iStrength)/(115-40))*numBars;
			double rounded = barvalue-(int)(barvalue);
			// Rounds half up, so 6.5 becomes 7.
			if (rounded >= .5) {
				return ((int)barvalue+1);
			}
			else {
				return ((int)barvalue);
			}
		}
	}
}
