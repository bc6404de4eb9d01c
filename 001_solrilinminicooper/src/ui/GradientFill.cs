/*
 * Paints a two-colour gradient over a rectangle through a native GradientFill call on the Graphics
 * object's device context.
 */
using System;
using System.Drawing;

namespace solrilin.minicooper.ui
{
	public sealed class GradientFill
	{
		public enum FillDirection
		{
			LeftToRight = 0x00000000,
			TopToBottom = 0x00000001
		}
		/// <summary>
		/// The start colour is placed at the top-left and the end colour at the bottom-right; the
		/// native call's result is returned.
		/// </summary>
		public static bool Fill( Graphics gr, Rectangle rc, Color startColor, Color endColor, FillDirection fillDir )
		{
			Win32Helper.TRIVERTEX[] trivert = new Win32Helper.TRIVERTEX[2];
			trivert[0] = new Win32Helper.TRIVERTEX( rc.X, rc.Y, startColor );
			trivert[1] = new Win32Helper.TRIVERTEX( rc.Right, rc.Bottom, endColor );

			Win32Helper.GRADIENT_RECT[] grc = { new Win32Helper.GRADIENT_RECT( 0, 1 ) };

			IntPtr hdc = gr.GetHdc();
			bool b = Win32Helper.GradientFill( hdc, trivert, ( uint )trivert.Length, grc, ( uint )grc.Length, ( uint )fillDir );
			gr.ReleaseHdc( hdc );

			return b;
		}
	}
}
