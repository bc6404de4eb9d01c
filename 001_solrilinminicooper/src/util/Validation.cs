/*
 * Static string checks by regular expression. The patterns are unanchored, so a match anywhere in
 * the input passes.
 */
using System;
using System.Text.RegularExpressions;

namespace solrilin.minicooper.util
{
	public class Validation
	{
		public static bool IsValidTagId( string strIn )
		{
			return Regex.IsMatch( strIn, @"[A-Za-z0-9][A-Za-z0-9]*" );
		}
		
		public static bool IsValidTagGroup( string strIn )
		{
			return Regex.IsMatch( strIn, @"[A-Za-z0-9][A-Za-z0-9]*" );
		}
		
		public static bool IsValidHostName( string strIn )
		{
			return Regex.IsMatch( strIn, @"([a-zA-Z\-0-9]+\.)+[a-zA-Z]{2,}" );
		}
		
		/// <summary>
		/// Returns where the first run of digits starts, for example 2 for "ab12c3", or -1 if there
		/// is none.
		/// </summary>
		public static int getDigitSuffix( string strIn )
		{
			Regex regex = new Regex( @"\d{1,}" );
			Match m = regex.Match( strIn );

			if( m.Success )
			{
				return m.Index;
			}

			return -1;
		}

		
	}
}
