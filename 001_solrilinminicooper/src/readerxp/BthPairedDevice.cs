/*
 * Holds a paired device's address bytes, name and service name, plus a text key derived from the
 * address.
 */
using System.Text;

namespace solrilin.minicooper.readerxp
{
	public class BthPairedDevice
	{
		public BthPairedDevice()
		{
		}
		
		private byte[] _assocBdAddr;
		public byte[] AssocAddr
		{
			get{ return _assocBdAddr; }
			// A non-empty address is stored, and its first six bytes become DeviceKey as hex with
			// the byte order reversed; missing bytes become "00". For example, bytes 01 02 03 04
			// 05 06 give "060504030201".
			set
			{
				if( value.Length > 0 )
				{
					StringBuilder addrStr = new StringBuilder();
					if( addrStr != null )
					{
						_assocBdAddr = value;
						for( int i = 0; i < 6; i++ )
						{
							string tmpStr = "";
							if( i < value.Length )
							{
								tmpStr = value[i].ToString( "x2" );
							}
							else
							{
								tmpStr = "00";
							}
							addrStr.Insert( 0, tmpStr );
						}
						_deviceKey = addrStr.ToString();
					}
					
				}
			}
		}
		
		private string _deviceKey = "";
		public string DeviceKey
		{
			get{ return _deviceKey; }
			set{ _deviceKey = value; }
		}
		
		private string _deviceName = "";
		public string DeviceName
		{
			get{ return _deviceName; }
			set{ _deviceName = value; }
		}
		
		private string _serviceName = "";
		public string ServiceName
		{
			get{ return _serviceName; }
			set{ _serviceName = value; }
		}
	}	
}
