/*
 * Holds one zone's id, name and optional room-locator value, and moves them between three forms:
 * key/value text through setValue, an XML element through toXml, and a binary record through load
 * and save, which must keep the same three fields in the same order.
 */
using System;
using System.IO;
using System.Text;
using System.Security;

namespace solrilin.minicooper.model
{
	[Serializable]
	public class Zone
	{
		int _id;
		string _name = "";
		string _rlval = "";

		public Zone() { }
		
		public Zone(string name)
		{
			this.Name = name;
			// Next(60) + 10 gives an id from 10 to 69, so a new zone never has id 0, which valid
			// rejects; two zones can still draw the same id.
			this.Id = new Random().Next(60) + 10;
		}

		public Zone(string name, string IRVal)
		{
			this.Name = name;
			this.RlVal = IRVal;
			this.Id = new Random().Next(60) + 10;
		}

		public int Id
		{
			get { return _id; }
			set { _id = value; }
		}

		public String Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public String RlVal
		{
			get { return _rlval; }
			set { _rlval = value; }
		}

		public bool valid()
		{
			if (_id == 0 || _name == null || _name == "")
				return false;
			
			return true;
		}

		public void setValue(String name, String value)
		{
			try
			{
				// Keys match case-insensitively and any other key is ignored; id text that is not
				// a number raises FormatException, which is logged and leaves the old id in place.
				if (name.Equals("id", StringComparison.CurrentCultureIgnoreCase))
					_id = Convert.ToInt32(value);
				
				else if (name.Equals("name", StringComparison.CurrentCultureIgnoreCase))
					_name = value;
				
				else if (name.Equals("roomlocatorid", StringComparison.CurrentCultureIgnoreCase))
					_rlval = value;
			}
			catch (ArgumentException ex)
			{
				Console.WriteLine("{0} caught and ignored. {1}: {2}", ex.GetType().Name, ex.StackTrace, ex.Message);
			}
			catch (FormatException ex)
			{
				Console.WriteLine("{0} caught and ignored. {1}: {2}", ex.GetType().Name, ex.StackTrace, ex.Message);
			}
		}

		public String toXml()
		{
			if (_name != null)
			{
				StringBuilder sb = new StringBuilder("        <zone");
				sb.Append(" id=\"" + _id + "\" name=\"" + SecurityElement.Escape(_name) + "\"");

				// The roomlocatorid attribute appears only when the value is not empty.
				if (_rlval != "")
				{
					sb.Append(" roomlocatorid=\"" + SecurityElement.Escape(_rlval) + "\"");
				}

				sb.Append("/>\n");

				return sb.ToString();
			}

			return "";
		}

		public BinaryReader load(BinaryReader r)
		{
			try
			{
				// On any read error the reader is closed and null returned; Store treats null as a
				// failed section and stops reading.
				_id = r.ReadInt32();
				_name = r.ReadString();
				_rlval = r.ReadString();
			}
			catch (Exception ex)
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
				w.Write(_id);
				w.Write(_name);
				w.Write(_rlval);
			}
			catch (Exception ex)
			{
				w.Close();
				w = null;
			}
			return w;
		}
		public override string ToString()
		{
			return Name + (_rlval != "" ? " (" + _rlval + ")" : "");
		}
	}
}
