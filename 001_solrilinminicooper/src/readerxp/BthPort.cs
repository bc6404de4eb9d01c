/*
 * Holds descriptive strings for a Bluetooth port entry together with a device address. Setting
 * DeviceKey also fills AssocAddr with bytes parsed from that key.
 */
namespace solrilin.minicooper.readerxp
{
	public class BthPort
	{
		byte[] _assocBdAddr;
		public byte[] AssocAddr 
		{
			get { return _assocBdAddr; }
			set { _assocBdAddr = value; }
		}

		string _deviceName = "";
		string _deviceKey = "";
		public string DeviceKey 
		{
			get { return _deviceKey; }
			set 
			{ 
				// An empty key is ignored, so the previous key and address stay. Otherwise the hex
				// text is read two characters at a time from its end into an 8-byte array, and
				// unused high bytes are zeroed. For example, "0A0B0C" gives 0C 0B 0A 00 00 00 00
				// 00. With an odd length the leading single character is skipped.
				if(value.Length > 0) 
				{
					int iPos = 0;
					_deviceKey = value;
					_assocBdAddr = new byte[8];
					for(int i = value.Length -2; i >= 0; i -= 2) 
					{
						if(i < value.Length) 
						{
							_assocBdAddr[iPos] = byte.Parse(value.Substring(i, 2), System.Globalization.NumberStyles.HexNumber);
						}

						++iPos;
					}

					for(; iPos < 8; ++iPos) _assocBdAddr[iPos] = 0;
				}
			}
		}

		public string DeviceName 
		{
			get { return _deviceName; }
			set { _deviceName = value; }
		}

		string _serviceName = "";
		string _serviceType = "";
		string _portName = "";
		string _stack = "";

		public string ServiceName 
		{
			get { return _serviceName; }
			set { _serviceName = value; }
		}

		public string ServiceType 
		{
			get { return _serviceType; }
			set { _serviceType = value; }
		}

		public string PortName 
		{
			get { return _portName; }
			set { _portName = value; }
		}

		public string Stack 
		{
			get { return _stack; }
			set { _stack = value; }
		}
	}
}
