/*
 * Describes a tag group by id, treat code and family, all of which are empty strings unless set.
 * The fields can be filled by name from parsed attributes and written out as one XML element. They
 * can also be stored in or restored from a binary stream in a fixed field order.
 */
using System;
using System.IO;
using System.Text;
using solrilin.minicooper.util;
using System.Security;

namespace solrilin.minicooper.model
{
	[Serializable]
	public class Group
	{
		public Group( string id )
		{
			_id = id;
		}

		public Group( string id, string treatCode )
		{
			_id = id;
			_treatCode = treatCode;
		}

		string _id = "";
		public string Id
		{
			get{ return _id; }
			set{ _id = value; }
		}

		string _treatCode = "";
		public string TreatCode
		{
			get{ return _treatCode; }
			set{ _treatCode = value; }
		}
		
		string _family = "";
		public string Family
		{
			get{ return _family; }
			set{ _family = value; }
		}

		/// <summary>
		/// Returns an empty string when Id or TreatCode is null. Values are escaped for XML
		/// attributes.
		/// </summary>
		public string toXml()
		{
			if( Id != null && TreatCode != null )
			{
				StringBuilder sb = new StringBuilder( "        <taggroup" );
				sb.Append( " id=\"" + SecurityElement.Escape( Id ) + "\" treatcode=\"" + SecurityElement.Escape( TreatCode ) + "\"" );
				sb.Append( " family=\"" + SecurityElement.Escape( Family ) + "\"" + "/>" + "\n" );
				return sb.ToString();
			}
			return "";
		}
		
		/// <summary>
		/// Family is not required. A group made with only an id stays invalid until a treat code is
		/// set.
		/// </summary>
		public bool valid()
		{
			if( _id == null || _id == "" || _treatCode == null || _treatCode == "" )
			{
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Names are matched ignoring case, and any other name changes nothing.
		/// </summary>
		public void setValue( string name, string value )
		{
			try
			{
				if( name.Equals( "id", StringComparison.CurrentCultureIgnoreCase ) )
				{
					_id = value;
				}
				else if( name.Equals( "treatcode", StringComparison.CurrentCultureIgnoreCase ) )
				{
					_treatCode = value;
				}
				else if( name.Equals( "family", StringComparison.CurrentCultureIgnoreCase ) )
				{
					_family = value;
				}
			}
			catch( ArgumentException ae )
			{
				Console.WriteLine( "{0} caught and ignored. {1}: {2}", ae.GetType().Name, ae.StackTrace, ae.Message );
			}
			catch( FormatException fe )
			{
				Console.WriteLine( "{0} caught and ignored. {1}: {2}", fe.GetType().Name, fe.StackTrace, fe.Message );
			}
		}

		/// <summary>
		/// Reads id, treat code and family in the order save writes them. On any failure the reader
		/// is closed and null is returned, so callers must check for null before reading on.
		/// </summary>
		public BinaryReader load( BinaryReader r )
		{
			try
			{
				_id			= r.ReadString();
				_treatCode	= r.ReadString();
				_family		= r.ReadString();
			}
			catch( Exception )
			{
				r.Close();
				r = null;
			}
			
			return r;
		}

		/// <summary>
		/// On any failure the writer is closed and null is returned.
		/// </summary>
		public BinaryWriter save( BinaryWriter w )
		{
			try
			{
				w.Write( _id );
				w.Write( _treatCode );
				w.Write( _family );
			}
			catch( Exception )
			{
				w.Close();
				w = null;
			}
			
			return w;
		}

		public override string ToString()
		{
			return this.Id + " (" + this.TreatCode + ")";
		}
	}
}
