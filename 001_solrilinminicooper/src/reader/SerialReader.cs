using System;
using System.IO.Ports;
using System.Text;
using solrilin.minicooper;

namespace solrilin.minicooper.reader
{
	/// <summary>
	/// A class that contains a serial line connected to a device.
	/// </summary>
	public class SerialReader : RFDevice
	{
		SerialPort _device;
		int _baudRate;

		public SerialReader(ReaderInfo ri, int baud) {
			_info = ri;
			if (_info.CreationTime == 0) {
				// Stamped only on first use, so a record loaded from disk keeps its first creation
				// time.
				_info.CreationTime = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
			}
			if(baud > 0) {
				_baudRate = baud;
				// Without a baud rate the SerialPort default is used.
				_device = new SerialPort(_info.Address, _baudRate);
			}
			else {
				_device = new SerialPort(_info.Address);
			}
		}

		/// <summary>
		/// opens the serial port, by default it opens at 9600Bps unless
		/// the parameter was set, then it opens at 19200Bps
		/// </summary>
		/// <returns>0 == failed, 1 == success.</returns>
		public override long open () {
			if ((_device == null) || (_device.IsOpen == true)) {
				return 0;
			}
			try {
				_device.Open();
				if(_device.IsOpen) {
					if(_baudRate > 0) {
						// DTR and RTS are raised only when an explicit baud rate was given.
						_device.DtrEnable = true;
						_device.RtsEnable = true;
					}
					_state = DeviceState.started;
					_info.LastConnect = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
				}
			}
			catch (Exception) {
				// An open failure returns -1 and not the documented 0, and the state is left
				// unchanged.
				return -1;
			}
			return 1;
		}

		/// <summary>
		/// closes the serial port 
		/// </summary>
		/// <returns>0 == failed, 1 == success</returns>
		public override long close () {
			int result = 0;
			
			if(_device == null) {
				return 0;
			}

			try {
				// close device and release stream
				if (_device.IsOpen) {
					// Result reaches 2 only when Close returns normally, and only then does the
					// state become stopped.
					result = 1;
					_device.Close();
					result = 2;
				}
			}
			catch(Exception) {
			}
			finally {
				// initialize
				_device = null;
				if(_baudRate > 0) {
					// A fresh port object is built each time, because a closed SerialPort is
					// replaced instead of reused for the next open.
					_device = new SerialPort(_info.Address, _baudRate);
				}
				else {
					_device = new SerialPort(_info.Address);
				}
				_state = (result >= 2) ? DeviceState.stopped : DeviceState.unknown;
			}
			// Close throwing leaves result at 1, which is a failure.
			return (result == 1) ? 0 : 1;
		}

		/// <summary>
		/// Sends the serial port a string
		/// </summary>
		/// <param name="data">The data to be sent out.</param> 
		/// <returns>-1: failed, or the number of chars sent.</returns>
		public override long write(string data) {
			long retValue = 0;
			try {
				if(_device == null) {
					retValue = 0;
				}
				else {
					if(_device.IsOpen == false) {
						retValue = -1;
					}
					else {
						// Write waits up to one second before it times out, which counts as a
						// failure.
						_device.WriteTimeout = 1000;
						_device.Write(data);
						retValue = data.Length;
					}
				}
			}
			catch(Exception) {
				retValue = -1;
			}
			finally {
				if(retValue < 0) {
					// Any failure closes the port and sets the state to unknown, so callers must
					// open it again.
					this.close();
					_state = DeviceState.unknown;
				}
			}
			return retValue;
		}

		/// <summary>
		/// read from the serial port.  Read length characters before
		/// the timeout expires, whichever comes first.
		/// </summary>
		/// <param name="data">The data read from the serial port</param> 
		/// <param name="length">The number of characters to be read</param>
		/// <param name="timeout">The timeout in msecs</param>
		/// <returns></returns>
		public override long read(ref string data, int length, int timeout) {
			long retValue = 0;
			// Milliseconds are turned into DateTime ticks, 100 ns each, for example 500 ms gives
			// 5,000,000.
			long maxTimeout = timeout * TimeSpan.TicksPerMillisecond;
			data = "";
			try { 
				if(_device == null) {
					retValue = 0;
				}
				else {
					if(_device.IsOpen==false) {
						retValue = -1;
					}
					else {
						const int MAX_CHARS = 10000;
						byte[] buf = new Byte[MAX_CHARS];
						int i_size = length;
						int i_count = length;
						int i_total = 0;
						int i_read;
						long start = DateTime.Now.Ticks;
						long end = 0;
						_device.ReadTimeout = timeout;
						do {
							// Stops as soon as the input buffer is empty, so a short read can come
							// back before the timeout.
							if (_device.BytesToRead <= 0) break;
							// A length over MAX_CHARS makes Read throw, and that counts as a
							// failure.
							i_read = _device.Read(buf, 0, i_count);
							if (i_read <= 0) break;
							// add the number of character recieved to the data string.
							data = data + System.Text.Encoding.ASCII.GetString(buf,0,i_read);
							i_total += i_read;
							// Later reads ask for what remains of length, at most MAX_CHARS.
							i_count = i_size - i_total;
							if(i_count > MAX_CHARS) {
								i_count = MAX_CHARS;
							}
							end = DateTime.Now.Ticks - start;
						} while((i_total < i_size) && (end < maxTimeout));
						if (i_total > 0) {
							retValue = data.Length;
						}
					}
				}
			} 
			catch(System.TimeoutException) {
				// A timeout is not an error; whatever arrived so far is returned.
				retValue = data.Length;
			}
			catch(Exception) {
				retValue = -1;
			}
			finally {
				if(retValue < 0) {
					this.close();
					_state = DeviceState.unknown;
				}
			}
			return retValue;
		}

		/// <summary>
		/// read the next line delimited by a /r.  Unless the timeout based
		/// on the port baudrate has expired.  The read data includes the /r
		/// </summary>
		/// <param name="data"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public override long readLine(ref string data, int timeout) {
			long retValue = 0;
			long maxTimeout = timeout * TimeSpan.TicksPerMillisecond;
			data = "";
			try {
                if(_device == null) {
					retValue = 0;
				}
				else {
					if(_device.IsOpen==false) {
						retValue = -1;
					}
					else {
						string sData = "";
						// Text left over from the last call is searched first, so the lines after
						// the first one in a single read are not lost.
						if(_leftOver.Length > 0) {
							sData = _leftOver.ToString();
							_leftOver.Remove(0,_leftOver.Length);
						}
						int pos = -1;
						const int MAX_CHARS = 2000;
						byte[] buf = new Byte[MAX_CHARS];
						int i_size = MAX_CHARS;
						int i_count;
						long start = DateTime.Now.Ticks;
						long end = 0;
						_device.ReadTimeout = timeout;
						while(end < maxTimeout) {
						pos = sData.IndexOf("\r");
						if(pos < 0) {
							if(_device.BytesToRead <= 0) break;
							i_count = _device.Read(buf, 0, i_size);
							if (i_count <= 0) break;
							sData = sData + System.Text.Encoding.ASCII.GetString(buf,0,i_count);
							pos = sData.IndexOf("\r");
						}
						if(pos >= 0) {
							// The returned line leaves out the \r, and the count is its length, so
							// an empty line returns 0.
							data = sData.Substring(0,pos);
							retValue = data.Length;
							++pos;
							// Nothing follows the \r, so there is nothing to keep.
							if(pos >= sData.Length) break;
							// save left over data.
							_leftOver.Append(sData.Substring(pos));
							break;
						}
						end = DateTime.Now.Ticks - start;
						} // end while
						// A part line without its \r is kept for the next call.
						if(pos < 0) _leftOver.Append(sData);
					}
				}
			} 
			catch(System.TimeoutException) {
				retValue = data.Length;
			}
			catch(Exception) {
				retValue = -1;
			}
			finally {
				if(retValue < 0) {
					this.close();
					_state = DeviceState.unknown;
				}
			}
			return retValue;
		}

		/// <summary>
		/// public method for clearing the input buffer before writing.
		/// </summary>
		/// <returns>the number of characters in buffer that were cleared.
		/// </returns>
		public override long readExisting() {
			long retValue = 0;
			try {
				if(_device == null) {
					retValue = 0;
				}
				else {
					if(_device.IsOpen == false) {
						retValue = -1;
					}
					else {
						if(_device.BytesToRead > 0) {
							// Returns how many characters were thrown away; 0 means the buffer was
							// already empty.
							string trash = _device.ReadExisting();
							retValue += trash.Length;
						}
					}
				}
			}
			catch(Exception) {
				retValue = -1;
			}
			finally {
				if(retValue < 0) {
					this.close();
					_state = DeviceState.unknown;
				}
			}
			return retValue;
		}
	}
} // end namespace
