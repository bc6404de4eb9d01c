/*
 * Holds a tag group's id, treat code and family strings, and converts them to an XML element, to
 * and from a binary stream, and from name/value pairs. load and save use the same order (id, treat
 * code, family), so data written by save is read back by load; on any exception both close the
 * stream and return null in its place.
 */
using System;
using System.Text;
using System.IO;
using System.Security;

namespace solrilin.minicooper.model
{
	[Serializable] public class Group
	{
		public Group(String id)
		{
			this._id = id;
		}

		/// <summary>
		/// The single-argument constructor leaves the treat code as "", so valid returns false
		/// until it is set.
		/// </summary>
		public Group(String id,String treatCode)
		{
			this._id = id;
            this._treatCode = treatCode;
		}

		// Properties
		private String _id="";	
		public String Id
		{
			get { return _id; }
			set { _id = value; }
		}

		private String _treatCode="";	
		public String TreatCode
		{
			get { return _treatCode; }
			set { _treatCode = value; }
		}

		private String _family="";	
		public String Family
		{
			get { return _family; }
			set { _family = value; }
		}

		#region Public Methods
		public String toXml()
		{
			// Family is not checked here. Example: id "a&b", treat code "T1", family "" gives
			// eight spaces, then <taggroup id="a&amp;b" treatcode="T1" family=""/>, then a
			// newline.
			if (Id != null && TreatCode != null )
			{
				StringBuilder b = new StringBuilder("        <taggroup");
				b.Append(" id=\""+ SecurityElement.Escape(Id) +"\" treatcode=\""+SecurityElement.Escape(TreatCode)+"\"");
				b.Append(" family="+"\""+ SecurityElement.Escape(Family) +"\"");
				b.Append("/>\n");

				return b.ToString();
			}
			return "";
		}
		//validate whether all the data needed are there
		public bool valid()
		{
			// Family may be empty; only id and treat code are required.
			if( _id== null || _id == "" ||
				_treatCode== null || _treatCode == "" )
			{
				return false;
			}
			return true;
		}									
		//stores the value of a known field name and ignores all the other names
		public void setValue(String name, String value)
		{
			try 
			{
				// Names are matched ignoring case under the current culture, so "ID" or
				// "TreatCode" work; any other name changes nothing.
				if (name.Equals("id", StringComparison.CurrentCultureIgnoreCase)) 
				{
					_id = value;
				}
				else if(name.Equals("treatcode", StringComparison.CurrentCultureIgnoreCase))
				{
					_treatCode = value;		
				}
				else if(name.Equals("family", StringComparison.CurrentCultureIgnoreCase))
				{
					_family = value;		
				}
			} 
			catch( ArgumentException e ) 
			{
				Console.WriteLine( "{0} caught and ignored. {1}: {2}",
					e.GetType().Name, e.StackTrace, e.Message );
			} 
			catch( FormatException f )
			{
				Console.WriteLine( "{0} caught and ignored. {1}: {2}",
					f.GetType().Name, f.StackTrace, f.Message );
			};
		}
		public BinaryReader load(BinaryReader r)
		{
			try
			{
                // If a read fails partway, the fields read before it have already been
                // overwritten.
                this._id = r.ReadString();
                this._treatCode = r.ReadString();
				this._family = r.ReadString();
			}
			catch(Exception)
			{
				r.Close();
				r = null;
			}
			return r;
		}

		public BinaryWriter save(BinaryWriter w)
		{
			try
			{
                w.Write(this._id);
                w.Write(this._treatCode);
				w.Write(this._family);
			}
			catch(Exception)
			{
				w.Close();
				w = null;
			}
			return w;
		}

        //subclass of Object
        public override String ToString()
        {
            // Example: id "G1" with treat code "T1" gives "G1 (T1)".
            return _id +" ("+_treatCode+")";
        }
		#endregion	
	}
}
