using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace solrilin.minicooper.ui
{
	/// <summary>
	/// The coredll structures and call that GradientFill uses.
	/// </summary>
	public sealed class Win32Helper
	{
		[StructLayout( LayoutKind.Sequential )]
		public struct TRIVERTEX
		{
			public int x;
			public int y;
			public ushort Red;
			public ushort Green;
			public ushort Blue;
			public ushort Alpha;

			// Each colour channel is 16 bits wide, so the 8-bit value goes to the high byte.
			public TRIVERTEX( int x, int y, Color color )
			{
				this.x = x;
				this.y = y;
				this.Red = ( ushort )( color.R << 8 );
				this.Green = ( ushort )( color.G << 8 );
				this.Blue = ( ushort )( color.B << 8 );
				this.Alpha = ( ushort )( color.A << 8 );
			}
		}

		[StructLayout( LayoutKind.Sequential )]
		public struct GRADIENT_RECT
		{
			public uint UpperLeft;
			public uint LowerRight;

			public GRADIENT_RECT( uint upperLeft, uint lowerRight )
			{
				this.UpperLeft = upperLeft;
				this.LowerRight = lowerRight;
			}
		}

		[DllImport( "coredll.dll", SetLastError = true, EntryPoint = "GradientFill" )]
		public extern static bool GradientFill( IntPtr hdc, TRIVERTEX[] pVertex, uint dwNumVertex, GRADIENT_RECT[] pMesh, uint dwNumMesh, uint dwMode );
	}
}
