using System;
using System.IO.Ports;
using System.Text;
using solrilin.minicooper;

namespace solrilin.minicooper.reader
{
	/// <summary>
	/// A class that contains a serial line connected to a device.
	/// </summary>
	public class RFDevice
	{
		protected ReaderInfo _info;
		protected DeviceState _state;
		protected StringBuilder _leftOver;

		public RFDevice() {
			_leftOver = new StringBuilder();
			// The builder is new and already empty, so this call changes nothing.
			_leftOver.Remove(0,_leftOver.Length);
		}

		/// <summary>
		/// Accessor for setting the device typen of this Serial Port Object.
		/// </summary>
		public DeviceType DeviceType
		{
			// _info is only set by subclasses; on a plain RFDevice every info accessor throws.
			set { this._info.DeviceType = value; }
			get { return this._info.DeviceType; }
		}

		/// <summary>
		/// Accessor for setting the state of this device state.
		/// </summary>
		public DeviceState State
		{
			set { this._state = value; }
			get { return this._state; }
		}

		/// <summary>
		/// access the reader user typed name for this connection
		/// </summary>
		public string Name
		{
			set { _info.Name = value; }
			get { return _info.Name; }
		}

		/// <summary>
		/// The address assigned to the serial port that connects this stream to an reader.
		/// </summary>
		public string Address
		{
			get { return _info.Address; }
		}
		
		/// <summary>
		/// The TCP port used to connect this stream to an reader, if this is a network
		/// connection.
		/// </summary>
		public int Port
		{
			get { return _info.Port; }
		}

		/// <summary>
		/// the Bluetooth address if this stream points to a serial port emulator.
		/// </summary>
		public byte[] BdAddr
		{
			get { return _info.BdAddr; }
		}

		/// <summary>
		/// Determiner function to check if Controll ports are open.
		/// </summary>
		/// <returns>true it any of the control ints are open</returns>
		public bool IsOpen {
			// Any state other than stopped and unknown counts as open, including states set before
			// the port opens.
			get { return ((State != DeviceState.stopped) &&
				(State != DeviceState.unknown)); }
		}

 
		/// <summary>
		/// opens the serial port, by default it opens at 9600Bps unless
		/// the parameter was set, then it opens at 19200Bps
		/// </summary>
		/// <returns>0 == failed, 1 == success.</returns>
		public virtual long open () {
			// The base device does no input or output, and every method returns 0 so subclasses
			// decide what counts as success.
			return 0;
		}

		/// <summary>
		/// closes the serial port 
		/// </summary>
		/// <returns>0 == failed, 1 == success</returns>
		public virtual long close () {
			return 0;
		}
		
		/// <summary>
		/// Sends the serial port a string
		/// </summary>
		/// <param name="data">The data to be sent out.</param> 
		/// <returns>-1: failed, or the number of chars sent.</returns>
		public virtual long write(string data) {
			return 0;
		}

		/// <summary>
		/// read from the serial port.  Read length characters before
		/// the timeout expires, whichever comes first.
		/// </summary>
		/// <param name="data">The data read from the serial port</param> 
		/// <param name="length">The number of characters to be read</param>
		/// <param name="timeout">The timeout in mSecs</param>
		/// <returns></returns>
		public virtual long read(ref string data, int length, int timeout) {
			return 0;
		}

		/// <summary>
		/// read the next line delimited by a /r.  Unless the timeout based
		/// on the port baudrate has expired.  The read data includes the /r
		/// </summary>
		/// <param name="data"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public virtual long readLine(ref string data, int timeout) {
			return 0;
		}
		/// <summary>
		/// public method for clearing the input buffer before writing.
		/// </summary>
		/// <returns>the number of characters in buffer that were cleared.
		/// </returns>
		public virtual long readExisting() {
			return 0;
		}
	}
} // end namespace
