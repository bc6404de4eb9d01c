using System;
using System.IO;

namespace solrilin.minicooper.reader
{
	/// <summary>
	/// information about a reader
	/// </summary>
	#region serializable
	[System.SerializableAttribute]
	#endregion
	public class ReaderInfo {
		// device identity information
		protected long _creationTime = 0;
		/// <summary>
		/// Creation and last-connect times are whole milliseconds, found by dividing DateTime ticks
		/// by 10000, as SerialReader does.
		/// </summary>
		protected long _lastConnect = 0;
		private DeviceType _dtype = new DeviceType();
		private StackType _stack = new StackType();
		private string _name = "";

		// connection information
		private string _address = "";
		private int _port = 0;
		private byte[] _bdAddr = null;

		/// <summary>
		/// Creates an empty Reader Info record.
		/// </summary>
		public ReaderInfo() { }

		/// <summary>
		/// copy constructor
		/// </summary>
		/// <param name="ri"> the reader information object to copy</param>
		public ReaderInfo(ReaderInfo ri) { copy(ri); }

		/// <summary>
		/// Create a reader info record.
		/// </summary>
		public ReaderInfo
			(DeviceType devtype, StackType stack, 
			String name, byte[] baddr, String commport) {
			_dtype = devtype;
			_stack = stack;
			// Throws if commport is null, so every record built here has a non-null address.
			_address = new String(commport.ToCharArray());
			if((name != null) && (name.Length > 0)) {
				_name = String.Copy(name);
			}
			else {
				// An empty or null name falls back to the address, so Name is never empty after
				// this constructor.
				_name = _address;
			}
			if(baddr != null) {
				// The copy buffer is always 8 bytes, so a baddr longer than 8 makes CopyTo throw,
				// and a shorter one leaves zero padding at the end.
				_bdAddr = new byte[8];
				baddr.CopyTo(_bdAddr, 0);
			}
		}

		/// <summary>
		/// Create a reader info record.
		/// </summary>
		public ReaderInfo
			(DeviceType devtype, StackType stack,
			String name, String address, int port) {
			_dtype = devtype;
			_stack = stack;
			_address = new String(address.ToCharArray());
			if((name != null) && (name.Length > 0)) {
				_name = String.Copy(name);
			}
			else {
				_name = _address;
			}
			_port = port;
		}

		/// <summary>
		/// Get and set the user defined Name.
		/// </summary>
		public string Name {
			get { return _name; }
			set { _name = value; } 
		}

		/// <summary>
		/// Access the communications address.
		/// </summary>
		public string Address {
			get { return _address; }
			set { _address = value; }
		}

		
		/// <summary>
		/// Access the communications port.
		/// </summary>
		public int Port {
			get { 
				return _port; 
			} 
			set { 
				// Zero and negative values are ignored, so the port keeps its last positive value
				// or its default of 0.
				if (value > 0) {
					_port = value;
				}
			}
		}

		/// <summary>
		/// Get and set the reader model type
		/// </summary>
		public DeviceType DeviceType {
			get { return _dtype; }
			set { _dtype = value; }
		}

		/// <summary>
		/// Get and set the connection stack type
		/// </summary>
		public StackType StackType {
			get { return _stack; }
			set { _stack = value; }
		}

		/// <summary>
		/// the bluetooth address for a bluetooth module
		/// </summary>
		public byte[] BdAddr {
			get { return _bdAddr; }
			set { _bdAddr = value; }
		}

		/// <summary>
		/// time the reader was first added to the list of know readers.
		/// </summary>
		public long CreationTime {
			get { return _creationTime; }
			set { _creationTime = value; }
		}

		/// <summary>
		/// the last time the system connected to this reader.
		/// </summary>
		public long LastConnect {
			get { return _lastConnect; }
			set { _lastConnect = value; }
		}

		/// <summary>
		/// Copy the given ReaderInfo record into this ReaderInfo object
		/// </summary>
		/// <param name="info">the ReaderInfo object whose data is copied
		/// into this record</param>
		public void copy(ReaderInfo info) {
			_dtype = info.DeviceType;
			_stack = info.StackType;
			// Name and Address of the source must not be null, or ToCharArray throws.
			_name = new String(info.Name.ToCharArray());
			_address = new String(info.Address.ToCharArray());
			_port = info.Port;
			if (info.BdAddr != null)
			{
				// BdAddr is cloned, so the two records never share one address array.
				_bdAddr = (byte[])info.BdAddr.Clone();
			}
			else
			{
				_bdAddr = null;
			}
			_creationTime = info.CreationTime;
			_lastConnect = info.LastConnect;
		}

		/// <summary>
		/// Load a ReaderInfo object from a file.  If successful it returns a 
		/// BinaryReader object that is positioned after the objects data.
		/// </summary>
		/// <param name="r">the binary reader reading the ReaderInfo 
		/// object</param>
		/// <returns>a BinaryReader object for continued reading of more 
		/// data from a file. If load failed, the reader will be set to 
		/// null. </returns>
		public BinaryReader load(BinaryReader r) {
			try { 
				// Field order and types must match save exactly, because the stream holds no field
				// names.
				_name = r.ReadString();
				_address = r.ReadString();
				_port = r.ReadInt32();
				_dtype = (DeviceType)r.ReadInt32();
				_stack = (StackType)r.ReadInt32();
				_creationTime = r.ReadInt64();
				_lastConnect = r.ReadInt64();
				int len = r.ReadInt32();
				// A zero length leaves any existing _bdAddr in place instead of clearing it.
				if (len > 0) {
					_bdAddr = r.ReadBytes(len);
				}
			} catch(Exception) { 
				// On a read failure the reader is closed and null comes back, so callers must
				// check for null before reading more records.
				r.Close();
				r = null;
			}
			return r;
		}

		/// <summary>
		/// save this Reader Info object as a binary file.
		/// </summary>
		/// <param name="w"> the BinaryWriter which will be used to write
		/// the Info Object</param>
		/// <returns>A BinaryWriter object positioned after the data the 
		/// method has saved to the output stream</returns>
		public BinaryWriter save(BinaryWriter w) {
			int len = 0;
			try {
				w.Write(_name);
				w.Write(_address);
				w.Write(_port);
				w.Write((int)_dtype);
				w.Write((int)_stack);
				w.Write(_creationTime);
				w.Write(_lastConnect);
				if (_bdAddr != null) {
					len = _bdAddr.Length;
				}
				// The length is written even when the address is absent, so load always finds an
				// Int32 at this spot.
				w.Write(len);
				if (len > 0) {
					w.Write(_bdAddr,0,len);
				}
			} catch(Exception) { 
				// On a write failure the writer is closed and null comes back, as in load.
				w.Close();
				w = null;
			}
			return w;
		}

	}
} // end namespace
