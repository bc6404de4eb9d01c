/*
 * Draws a small battery icon at the right edge of the control. It shows charge bars and either a
 * percentage or a localised charging label to the left of the icon. The control starts hidden, and
 * setting Charge decides whether it is shown. A value of 0 or more, or -2, shows it and forces a
 * repaint. Any other value hides it. OnPaint works out the body, terminal and fill rectangles from
 * the client area on every paint.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;

namespace solrilin.minicooper.ui
{
	public class BatteryField : Control 
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;


		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Windows Form Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion


		private int _preferredWidth = 100;
		private int _preferredHeight = 12;

		/// <summary>
		/// -1 is the initial, hidden state, -2 shows the charging label, and 0 or more is a
		/// percentage.
		/// </summary>
		private int _charge = -1;

		public BatteryField()
		{
			InitializeComponent();

			this.Visible = false;
		}

		public int PreferredWidth 
		{
			get { return _preferredWidth; }
		}

		public int PreferredHeight 
		{
			get { return _preferredHeight; }
		}

		public int Charge 
		{
			get { return _charge; }
			set 
			{ 
				// Setting the same value again does nothing, which avoids needless repaints.
				if(value != _charge) 
				{
					_charge = value;

					if(_charge >= 0 || _charge == -2) 
					{
						this.Visible = true;
						this.Invalidate();
					}
					else
					{
						this.Visible = false;
					}
				}
			}
		}

		protected override void OnPaint(PaintEventArgs pe) 
		{	
			int bodyWidth = 34;
			int nubWidth = 3;

			Rectangle rcControl = this.ClientRectangle;

			// The body is anchored to the right edge. For a 100x12 client area it starts at x 68,
			// is 30 wide and 11 high, and the terminal sits just left of it at x 66.
			Rectangle rcBody = new Rectangle(rcControl.Right - 1 - bodyWidth + nubWidth, 
				this.ClientRectangle.Top, 
				bodyWidth - nubWidth - 1, 
				this.ClientRectangle.Height - 1);

			Rectangle rcNub = new Rectangle(rcBody.Left - nubWidth + 1, 
				rcBody.Top + nubWidth, 
				nubWidth - 1, 
				rcBody.Height - nubWidth*2);

			// The fill area is inset from the body. With the 100x12 example it is 23 wide and 8
			// high, starting at x 72.
			Rectangle rcFill = new Rectangle(rcBody.Left + 4, 
				rcBody.Top + 2, 
				rcBody.Width - 7, 
				rcBody.Height - 3);

			Color colNub = Color.FromArgb(255, 100, 100);
			Color colPen = Color.Red;
			Color colBkgrd = this.Parent.BackColor;

			// -1 draws a red outline and terminal, and every other value uses grey tones.
			if(_charge != -1) 
			{
				colNub = Color.DarkGray;
				colPen = Color.FromArgb(105, 112, 137);
			}

			Pen pen = new Pen(colPen);
			Pen penNub = new Pen(colNub);
			Pen penHacks = new Pen(colBkgrd);
			
			Brush brNub = new SolidBrush(colNub);

			pe.Graphics.DrawRectangle(pen, rcBody);

			pe.Graphics.FillRectangle(brNub, rcNub);
			
			pe.Graphics.DrawLine(pen, rcBody.Left+1, rcBody.Top + 1, rcBody.Left + 1, rcNub.Top);

			pe.Graphics.DrawLine(pen, rcBody.Left+1, rcBody.Bottom - 1, rcBody.Left + 1, rcNub.Bottom - 1);

			pe.Graphics.DrawLine(pen, rcBody.Right - 1, rcBody.Top + 1, rcBody.Right - 1, rcBody.Bottom - 1);

			// Short terminal-coloured strokes at the inner corners of the body.
			pe.Graphics.DrawLine(penNub, rcBody.Left + 1, rcBody.Top + 1, rcBody.Left + 1 + 1, rcBody.Top + 1);
			pe.Graphics.DrawLine(penNub, rcBody.Left + 1, rcBody.Bottom - 1, rcBody.Left + 1 + 1, rcBody.Bottom - 1);
			
			pe.Graphics.DrawLine(penNub, rcBody.Right - 1, rcBody.Top + 1, rcBody.Right -1- 1, rcBody.Top + 1);
			pe.Graphics.DrawLine(penNub, rcBody.Right - 1, rcBody.Bottom - 1, rcBody.Right -1- 1, rcBody.Bottom - 1);

			if(_charge > 0) 
			{
				// Each bar covers 25 percent, and any remainder adds a bar. With a fill width of
				// 23 each bar is 5 wide. A charge of 60 gives 3 bars, a gradient width of 3*5+2 =
				// 17, and 100 gives 4 bars filling all 23.
				int length = (rcFill.Width - 3) / 4;
				int bars   = _charge / 25 + ((_charge % 25 > 0) ? 1 : 0);
				int pos    = rcFill.Left;

				int height = rcFill.Height / 2;
				
				Rectangle rcGrad = new Rectangle(rcFill.Left, rcFill.Top, bars*length + (bars -1), height - 1);
				// The lower half repeats the gradient in reverse, starting one pixel above the
				// midpoint so the halves overlap.
				Rectangle rcGradMirror = new Rectangle(rcFill.Left, rcFill.Top + height - 1, rcGrad.Width, height + 1);

				Brush gradFront;
				Brush gradBack;

				// Charges above 20 use a green gradient, and 20 or less a red one.
				if(_charge > 20) 
				{
					Color colBegin = Color.FromArgb(73, 180, 3);
					Color colEnd   = Color.FromArgb(151, 253, 83);

					gradFront = new LinearGradientBrush(rcGrad, colBegin, colEnd, LinearGradientMode.Vertical);
					gradBack  = new LinearGradientBrush(rcGradMirror, colEnd, colBegin, LinearGradientMode.Vertical);
				}
				else 
				{
					Color colBegin = Color.FromArgb(237, 46, 24);
					Color colEnd   = Color.FromArgb(247, 155, 145);
				
					gradFront = new LinearGradientBrush(rcGrad, colBegin, colEnd, LinearGradientMode.Vertical);
					gradBack  = new LinearGradientBrush(rcGradMirror, colEnd, colBegin, LinearGradientMode.Vertical);
				}

				pe.Graphics.FillRectangle(gradFront, rcGrad);
				pe.Graphics.FillRectangle(gradBack, rcGradMirror);
				gradFront.Dispose();
				gradBack.Dispose();

				// The first pass only moves past the first bar. Each later pass draws a one-pixel
				// separator in the parent's background colour, then steps over one bar.
				for(int cbar = 0; cbar < bars; ++cbar) 
				{
					if(cbar > 0) 
					{
						pe.Graphics.DrawLine(penHacks, pos, rcFill.Top, pos, rcFill.Bottom);
						
						pos+= length + 1;
					}
					else 
					{
						pos+= length;
					}
				}
			}

			if(_charge >= 0 || _charge == -2)
			{
				string str = "";

				if(_charge >= 0) str = _charge.ToString() + "%";
				else str = MobileTrak_Lite___Windows.solrilin.minicooper.localisation.Resource1.ChargingLabel;

				Font fnt = new Font("Arial", 8, FontStyle.Regular);
				Brush brText = new SolidBrush(Color.Black);

				SizeF sz = pe.Graphics.MeasureString(str, fnt);

				// The text is drawn 5 pixels left of the terminal, slightly above the top.
				pe.Graphics.DrawString(str, fnt, brText, rcNub.Left - sz.Width - 5, -2);
				fnt.Dispose();
				brText.Dispose();
			}
			pen.Dispose();
			penNub.Dispose();
			penHacks.Dispose();
			brNub.Dispose();
		}
	}
}
