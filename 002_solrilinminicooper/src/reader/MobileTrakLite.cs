/*
 * Two RFDevice transports, one over a TCP socket and one over a Bluetooth serial-port socket,
 * share one contract. open returns 1 on success and a negative code on failure. write and the read
 * methods return a count, 0 when not open, or -1 on a caught error, and that error closes the link
 * and leaves the state unknown. readLine splits on carriage return and keeps the unused tail in
 * _leftOver, so each call depends on what the previous one left. A BluetoothDevice wrapper opens a
 * stream to a service, BatteryField paints a charge indicator, and ImportContainer fills a
 * Configuration from XML and reports which sections loaded as a bit mask.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml;
using solrilin.minicooper.reader;
using solrilin.minicooper.readerwm;
using Microsoft.WindowsMobile.SharedSource.Bluetooth;

namespace solrilin.minicooper.reader
{
	/// <summary>
	/// TCP reader access
	/// </summary>
	public class NetworkReader : RFDevice
	{
		/// <summary>
		/// Pending connect started in open; it is waited on for at most 5000 ms.
		/// </summary>
		private IAsyncResult _asyncResult;
		/// <summary>
		/// Stream over _socket, created only once a connect completes; write and the read methods
		/// go through it whenever _socket is non-null.
		/// </summary>
		private NetworkStream _networkStream;
		private Socket _socket;

		/// <summary>
		/// CreationTime is stamped in milliseconds only when it is still 0, so a ReaderInfo passed
		/// in again keeps its first time.
		/// </summary>
		public NetworkReader(ReaderInfo ri)
		{
			_info = ri;
			if (_info.CreationTime == 0)
				_info.CreationTime = DateTime.Now.Ticks/TimeSpan.TicksPerMillisecond;
		}

		/// <summary>
		/// Returns 1 when connected, or -2 on timeout, a bad address or any other error. An
		/// existing socket is closed first, so each call starts a fresh connection.
		/// </summary>
		public override Int64 open()
		{
			Int64 ret = 0;
			try
			{   
				if (_socket != null)
					close();
				_socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream,
					ProtocolType.Tcp);
				if (_socket != null)
				{

					IPEndPoint ep = new IPEndPoint(System.Net.IPAddress.Parse(_info.Address),
						_info.Port);
					if (ep != null)
					{
						// BeginConnect with WaitOne bounds the attempt to 5000 ms, where a
						// blocking Connect would have no such limit.
						_asyncResult = _socket.BeginConnect(ep, null, _socket);
						if (_asyncResult.AsyncWaitHandle.WaitOne(5000, false))
						{
							// Linger on with a 0 second timeout makes Close drop the connection at
							// once instead of waiting to send queued data.
							LingerOption l = new LingerOption(true, 0);
							_socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, l);
							_networkStream = new NetworkStream(_socket);
							ret = 1;
							_state = DeviceState.started;
							_info.LastConnect = DateTime.Now.Ticks/TimeSpan.TicksPerMillisecond;
						}
						else
						{
							ret = -2; // timeout
						}
					}
				}
			}
			catch (Exception)
			{
				ret = -2;
			}
			finally
			{
				// Any failure, timeout included, closes the half-made socket and clears the field,
				// so the next open or close finds no socket.
				if (ret < 0 && _socket != null)
				{
					_socket.Close();
					_socket = null;
					_state = DeviceState.unknown;
				}
			}
			return ret;
		}

		public override Int64 close()
		{
			Int64 ret = 0;
			// Only a connected socket is shut down, but any socket is closed. Without one, 0 is
			// returned and the state is unchanged. Returns 1 on success, or -1 if shutdown throws.
			if (_socket != null)
			{
				try
				{
					if (_socket.Connected)
						_socket.Shutdown(SocketShutdown.Both);
					_state = DeviceState.stopped;
					ret = 1;
				}
				catch (Exception) 
				{
					ret = -1;
				}
				finally
				{
					_socket.Close();
					_socket = null;
				}
			}
			return ret;
		}

		public override Int64 write(String data)
		{
			Int64 ret = 0;
			// No socket gives 0 and a dropped connection gives -1; a stream that cannot write
			// leaves 0. On success the result is the number of bytes sent.
			if (_socket != null)
			{
				try
				{
					if (!_socket.Connected)
					{
						ret = -1;
					}
					else if (_networkStream.CanWrite)
					{
						byte[] buffer = System.Text.Encoding.ASCII.GetBytes(data);
						_networkStream.Write(buffer, 0, buffer.Length);
						_networkStream.Flush();
						ret = buffer.Length;
					}
				}
				catch
				{
					ret = -1;
				}
				finally
				{
					// close() sets stopped, so unknown is assigned after it to mark the link as
					// failed rather than closed on request.
					if (ret < 0)
					{
						close();
						_state = DeviceState.unknown;
					}
				}
			}
			return ret;
		}

		public override Int64 read(ref String data, int length, int timeout)
		{	
			Int64 ret = 0;
			// timeout is in milliseconds and is turned into ticks to compare with
			// DateTime.Now.Ticks.
			Int64 timeout_ticks = timeout*TimeSpan.TicksPerMillisecond;
			StringBuilder buffer = new StringBuilder(length+1000);
			if (_socket == null)
			{
				ret = 0;
			}
			else
			{
				try
				{
					if (!_socket.Connected)
					{
						ret = -1;
					}
					else 
					{
						byte[] read_bytes = new byte[2000];
						int bytes_left = length;
						int read_bytes_length = 2000;
						int bytes_read = 0;
						int read;
						long start = DateTime.Now.Ticks;
						long delta;
						data = "";
						// The loop never waits for data: it stops as soon as DataAvailable is
						// false, so timeout only limits how long a steady flow is drained. Each
						// Read asks for at most 2000 bytes, and after that only for what remains;
						// e.g. with length 2500 and a full first read of 2000, the next request is
						// 500.
						do
						{
							if (!_networkStream.CanRead || !_networkStream.DataAvailable)
								break;
							read = _networkStream.Read(read_bytes, 0, read_bytes_length);
							if (read>0)
							{
								buffer.Append( System.Text.Encoding.ASCII.GetString(read_bytes, 0, read) );
								bytes_read += read;
								read_bytes_length = bytes_left-bytes_read;
								if (read_bytes_length > 2000)
									read_bytes_length = 2000;
							}
							delta = DateTime.Now.Ticks-start;

						}while (bytes_read<length && delta<timeout_ticks);
						if (bytes_read>0)
							ret = data.Length;
					}
				}
				catch (Exception)
				{
					ret = -1;
				}
				finally
				{
					if (ret < 0)
					{
						close();
						_state = DeviceState.unknown;
					}
				}
				// Text gathered before an error is still handed back in data, and its length then
				// becomes the return value.
				if (buffer.Length>0)
				{
					data = buffer.ToString();
					ret = data.Length;
				}
			}// _socket == null
			return ret;
		}

		public override Int64 readLine(ref String data, int timeout)
		{	
			Int64 ret = 0;
			Int64 timeout_ticks = timeout*TimeSpan.TicksPerMillisecond;
			data = "";

			if (_socket == null)
			{
				ret = 0;
			}
			else
			{
				// _leftOver holds text after the line break consumed by an earlier call; it is
				// moved into tempstr and emptied so it is not returned twice.
				String tempstr = "";
				if (_leftOver.Length>0)
				{
					tempstr = _leftOver.ToString();
					_leftOver.Remove(0, _leftOver.Length);
				}
				try
				{
					if (!_socket.Connected)
					{
						ret = -1;
					}
					else 
					{
						int index;
						byte[] read_bytes = new byte[2000];
						int read_bytes_length = 2000;
						int read;
						long start = DateTime.Now.Ticks;
						long delta = 0;
						// Each pass first looks for \r in what is already held and reads another
						// chunk only when there is none. For example, carried-over "AB\rCD"
						// returns "AB" with ret 2 and keeps "CD" for the next call without
						// touching the stream.
						while (delta<timeout_ticks)
						{
							index = tempstr.IndexOf("\r");
							if (index<0)
							{
								if (!_networkStream.CanRead || !_networkStream.DataAvailable)
									break;
								read = _networkStream.Read(read_bytes, 0, read_bytes_length);
								if (read<=0)
									break;
								tempstr += System.Text.Encoding.ASCII.GetString(read_bytes, 0, read);
								index = tempstr.IndexOf("\r");
							}
							if (index>=0)
							{
								data = tempstr.Substring(0, index);
								ret = data.Length;
								// Skips past the \r itself; when it was the last character nothing
								// is carried over.
								index++;
								if (index >= tempstr.Length)
									break;
								_leftOver.Append( tempstr.Substring(index));
								break;
							}
							delta = DateTime.Now.Ticks-start;
						}// (delta<timeout_ticks)
					}
				}
				catch (Exception)
				{
					ret = -1;
				}
				finally
				{
					if (ret < 0)
					{
						close();
						_state = DeviceState.unknown;
					}
				}
			}// _socket == null
			return ret;
		}

		public override Int64 readExisting()
		{	
			Int64 ret = 0;

			if (_socket == null)
			{
				ret = 0;
			}
			else
			{
				String tempstr = "";
				Int64 count;
				while (true)
				{
					// Drains the socket with calls of up to 1000 characters and a 200 ms window
					// each, summing the counts; the text itself is not kept. A 0 ends the loop,
					// and a negative count ends it and becomes the result.
					count = read(ref tempstr, 1000, 200);
                if (count <= 0) {
                    if (count < 0) {
                        ret = count;
                    }
                    break;
                }
					ret += count;
				}
			}// _socket == null
			return ret;
		}

	}// EOF class NetworkReader

}// EOF namespace solrilin.minicooper.reader

namespace solrilin.minicooper.readerwm
{
	/// <summary>
	/// Serial reader access
	/// </summary>
	public class BluetoothReader : RFDevice
	{
		/// <summary>
		/// Created with ownership of its socket, so closing the stream also closes the socket; null
		/// means not open.
		/// </summary>
		NetworkStream _networkStream;

		public BluetoothReader(ReaderInfo ri)
		{
			_info = ri;
			if (_info.CreationTime == 0)
				_info.CreationTime = DateTime.Now.Ticks/TimeSpan.TicksPerMillisecond;
		}

		public override long open()
		{
			try 
			{
                // An earlier stream is closed first so each open starts a new connection to the
                // serial port service of the device at _info.BdAddr.
                if (_networkStream != null)
                    close();

                Guid guid = Microsoft.WindowsMobile.SharedSource.Bluetooth.StandardServices.SerialPortServiceGuid;
                Socket socket = new Socket((AddressFamily)32, SocketType.Stream,
                        ProtocolType.Ggp);
                
                Microsoft.WindowsMobile.SharedSource.Bluetooth.BluetoothEndPoint endPoint = new Microsoft.WindowsMobile.SharedSource.Bluetooth.BluetoothEndPoint(_info.BdAddr, guid);
                try
                {
                    socket.Connect( endPoint );
                }
                catch
                {
                    // A socket that did not connect is closed before the error is handled.
                    socket.Close();
                    throw;
                }
                // Only SocketException and IOException are caught below; any other exception
                // reaches the caller with the state unchanged.
                _networkStream = new NetworkStream( socket, true );
			}
            catch (SocketException e)
			{
                // 10022 (WSAEINVAL): 
                // Device "turns off" the serial port (like if someone hits disconnect 
                // from the remote device). The Stop is happening in another thread.
                if (e.ErrorCode == 10022) {
                    return -1;
                }
                return -2;
			}
			catch (IOException)
			{
				return -2;
			}
			if (_networkStream == null)
				return -2;
			_state = DeviceState.started;
			_info.LastConnect = DateTime.Now.Ticks/TimeSpan.TicksPerMillisecond;
			return 1;
		}// Start()

		/// <summary>
		/// Stop
		/// </summary>
		public override long close()
		{
			if (_networkStream != null)
			{
				// Flush and Close run outside any try, so an exception here reaches the caller
				// before the field is cleared.
				_networkStream.Flush();
				_networkStream.Close();
				_networkStream = null;
				_state = DeviceState.stopped;
				return 1;
			}
			return 0;
		}// Stop()


		/// <summary>
		/// Writing to serial port
		/// </summary>
		public override long write(string data) //---------- Write
		{
			long ret = 0;
			if (_networkStream == null)
			{
				return ret;
			}
			try
			{
				// Unlike the TCP reader there is no Connected check; a broken link shows up as an
				// exception from Write, which closes it.
				if (_networkStream.CanWrite)
				{
					byte[] buffer = System.Text.Encoding.ASCII.GetBytes(data);
					_networkStream.Write(buffer, 0, buffer.Length);
					_networkStream.Flush();
                    ret = buffer.Length;
				}
			}
			catch
			{
				ret = -1;
			}
			finally
			{
				if (ret < 0)
				{
					close();
					_state = DeviceState.unknown;
				}
			}
			return ret;
		}// write(input)

		/// <summary>
		/// Reading without termination character
		/// </summary>
		public override long read(ref string data, int length, int timeout) //---------- Read
		{	
			long ret = 0;
			long timeout_ticks = timeout*TimeSpan.TicksPerMillisecond;
			if (_networkStream == null)
			{
				ret = 0;
			}
			else
			{
				try
				{
					// Same chunking and early stop as the TCP read, but the text is built by
					// string concatenation. Only IOException and ObjectDisposedException are
					// caught; other exceptions propagate without closing.
					byte[] read_bytes = new byte[2000];
					int bytes_left = length;
					int read_bytes_length = 2000;
					int bytes_read = 0;
					int read;
					long start = DateTime.Now.Ticks;
					long delta;
					data = "";
					do
					{
						if (!_networkStream.CanRead || !_networkStream.DataAvailable)
							break;
						read = _networkStream.Read(read_bytes, 0, read_bytes_length);
						if (read>0)
						{
							data = data + System.Text.Encoding.ASCII.GetString(read_bytes, 0, read);
							bytes_read += read;
							read_bytes_length = bytes_left-bytes_read;
							if (read_bytes_length > 2000)
								read_bytes_length = 2000;
						}
						delta = DateTime.Now.Ticks-start;
					}while (bytes_read<length && delta<timeout_ticks);
					if (bytes_read>0)
						ret = data.Length;
				}
				catch (IOException)
				{
					ret = -1;
				}
				catch (ObjectDisposedException)
				{
					ret = -1;
				}
				finally
				{
					if (ret < 0)
					{
						close();
						_state = DeviceState.unknown;
					}
				}
			}
			return ret;
		}// read(data, length etc)

		/// <summary>
		/// reads until '\r'
		/// </summary>
		public override long readLine(ref string data, int timeout) 
		{	
			long ret = 0;
			long timeout_ticks = timeout*TimeSpan.TicksPerMillisecond;
			data = "";
			if (_networkStream == null)
			{
				ret = 0;
			}
			else
			{
				string tempstr = "";
				// Carry-over text from the previous call is taken and cleared, as in the TCP
				// readLine, so a line split across calls is joined here.
				if (_leftOver.Length>0)
				{
					tempstr = _leftOver.ToString();
					_leftOver.Remove(0, _leftOver.Length);
				}
				try
				{
					int index;
					byte[] read_bytes = new byte[2000];
					int read_bytes_length = 2000;
					int read;
					long start = DateTime.Now.Ticks;
					long delta = 0;
					while (delta<timeout_ticks)
					{
						index = tempstr.IndexOf("\r");
						if (index<0)
						{
							if (!_networkStream.CanRead || !_networkStream.DataAvailable)
								break;
							read = _networkStream.Read(read_bytes, 0, read_bytes_length);
							if (read<=0)
								break;
							tempstr += System.Text.Encoding.ASCII.GetString(read_bytes, 0, read);
							index = tempstr.IndexOf("\r");
						}
						if (index>=0)
						{
							data = tempstr.Substring(0, index);
							ret = data.Length;
							index++;
							if (index >= tempstr.Length)
								break;
							_leftOver.Append( tempstr.Substring(index));
							break;
						}
						delta = DateTime.Now.Ticks-start;
					}// (delta<timeout_ticks)
				}
				catch (IOException)
				{
					ret = -1;
				}
				catch (ObjectDisposedException)
				{
					ret = -1;
				}
				finally
				{
					if (ret < 0)
					{
						close();
						_state = DeviceState.unknown;
					}
				}
			}
			return ret;
		}// readLine()

		public override long readExisting()
		{	
			long ret = 0;
			if (_networkStream == null)
			{
				ret = 0;
			}
			else
			{
				try
				{
					// Reads up to 10000 bytes per call and only counts them; each read overwrites
					// the previous one, so this empties whatever is waiting and returns how many
					// bytes were dropped.
					byte[] read_bytes = new byte[10001];
					int read_bytes_length = 10000;
					while (true)
					{
						if (!_networkStream.CanRead || !_networkStream.DataAvailable)
							break;

						int c = this._networkStream.Read(read_bytes, 0, read_bytes_length);
						if (c>0)
							ret+=c;
					}
				}
				catch (IOException)
				{
					ret = -1;
				}
				catch (ObjectDisposedException)
				{
					ret = -1;
				}
				finally
				{
					if (ret < 0)
					{
						close();
						_state = DeviceState.unknown;
					}
				}
			}
			return ret;
		}
	}// EOF class BluetoothReader

}// EOF namespace solrilin.minicooper.readerwm

namespace Microsoft.WindowsMobile.SharedSource.Bluetooth
{
    /// <summary>
    /// Bluetooth device
    /// </summary>
    public class BluetoothDevice
    {
        // Name and address of found device
        private string name;
        private byte[] address;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">The name of the device as known to a user</param>
        /// <param name="address">6 byte hardware address of the device</param>
        public BluetoothDevice(string name, byte[] address)
        {
            // Both arguments are required. The array is stored as given, and Address returns that
            // same array.
            if (name == null) throw new ArgumentNullException("name");
            if (address == null) throw new ArgumentNullException("address");

            this.name = name;
            this.address = address;
        }

        /// <summary>
        /// The name of the device
        /// </summary>
        public String Name
        {
            get { return name; }
        }

        /// <summary>
        /// The hardware address of the device
        /// </summary>
        public byte[] Address
        {
            get { return address; }
        }

        /// <summary>
        /// Connect to a service on the device
        /// </summary>
        /// <param name="serviceGuid"></param>
        /// <returns></returns>
        public NetworkStream Connect(Guid serviceGuid)
        {
            // The returned stream owns the socket. Connect failures close the socket and are
            // thrown to the caller.
            Socket s = new Socket(
                (AddressFamily)32,
                SocketType.Stream,
                ProtocolType.Ggp);

            // The endpoint is built from this device and the requested service.
            BluetoothEndPoint ep = new BluetoothEndPoint(this, serviceGuid);
            try
            {
                s.Connect(ep);
            }
            catch
            {
                s.Close();
                throw;
            }
            return new NetworkStream(s, true);
        }
    }
}

namespace solrilin.minicooper.ui
{
	/// <summary>
	/// Summary description for BatteryField.
	/// </summary>
	public class BatteryField : System.Windows.Forms.Control
	{
		/// <summary>
		/// Size the control reports to its host; nothing in this class changes it.
		/// </summary>
		private int _preferredWidth = 100;
		private int _preferredHeight = 12;
		private System.ComponentModel.IContainer components;



		public BatteryField()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Starts hidden and stays hidden until Charge is given a value that shows it.
			this.Visible = false;
		}

		public int PreferredWidth
		{
			get { return _preferredWidth; }
		}

		public int PreferredHeight
		{
			get { return _preferredHeight; }
		}

		/// <summary>
		/// -1 means no reading and hides the control, -2 shows a charging label, and 0 or above is
		/// a percentage; any other negative also hides it. Setting the current value again does
		/// nothing, so no repaint is queued.
		/// </summary>
		private int _charge = -1;
		public int Charge
		{
			get { return _charge; }
			set 
			{ 
				if (value != _charge)
				{
					_charge = value;
					if (_charge >= 0 || _charge == -2)
					{
						this.Visible = true;
						this.Invalidate();
					}
					else
					{
						this.Visible = false;
					}
				}
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( this.components != null )
					this.components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs pe)
		{
			int rect_width = 34;
			int rect_offset = 3;
			// Layout runs from the right edge of the client area. The body is 30 px wide (34-3-1),
			// with a 2 px end piece just to its left. At the default 12 px height the body is 11
			// px tall, the end piece 5 px tall starting 3 px down, and the charge area 23 by 8 px
			// inside the body.
			System.Drawing.Rectangle r = this.ClientRectangle;
			System.Drawing.Rectangle battery = new System.Drawing.Rectangle(
				r.Right-1-rect_width+rect_offset,
				this.ClientRectangle.Top,
				rect_width-rect_offset-1,
				this.ClientRectangle.Height-1);

			System.Drawing.Rectangle end_piece = new System.Drawing.Rectangle(
				battery.Left-rect_offset+1,
				battery.Top+rect_offset,
				rect_offset-1,
				battery.Height-rect_offset*2);

			System.Drawing.Rectangle charging_area = new System.Drawing.Rectangle(
				battery.Left+4,
				battery.Top+2,
				battery.Width-7,
				battery.Height-3);

			System.Drawing.Color end_piece_pensc = System.Drawing.Color.FromArgb(255, 100, 100);
			System.Drawing.Color battery_pensc = System.Drawing.Color.Red;
			// The parent's background colour draws the gaps between blocks, so the control needs a
			// parent when it paints.
			System.Drawing.Color bgclr = this.Parent.BackColor;
			// The outline is red for -1 and gray-blue for every other value.
			if (_charge != -1)
			{
				end_piece_pensc = System.Drawing.Color.DarkGray;
				battery_pensc =  System.Drawing.Color.FromArgb(105, 112, 137);
			}
			System.Drawing.Pen pen1 = new System.Drawing.Pen(battery_pensc);
			System.Drawing.Pen pen2 = new System.Drawing.Pen(end_piece_pensc);
			System.Drawing.Pen pen3 = new System.Drawing.Pen(bgclr);
			System.Drawing.Brush br = new System.Drawing.SolidBrush(end_piece_pensc);

			// Paint battery
			pe.Graphics.DrawRectangle(pen1, battery);
			pe.Graphics.FillRectangle(br, end_piece);
			pe.Graphics.DrawLine(pen1, battery.Left+1, battery.Top+1, battery.Left+1, end_piece.Top);
			pe.Graphics.DrawLine(pen1, battery.Left+1, battery.Bottom-1, battery.Left+1, end_piece.Bottom-1);
			pe.Graphics.DrawLine(pen1, battery.Right-1, battery.Top+1, battery.Right-1, battery.Bottom-1);
			pe.Graphics.DrawLine(pen2, battery.Left+1, battery.Top+1, battery.Left+2, battery.Top+1);
			pe.Graphics.DrawLine(pen2, battery.Left+1, battery.Bottom-1, battery.Left+2, battery.Bottom-1);
			pe.Graphics.DrawLine(pen2, battery.Right-1, battery.Top+1, battery.Right-2, battery.Top+1);
			pe.Graphics.DrawLine(pen2, battery.Right-1, battery.Bottom-1, battery.Right-2, battery.Bottom-1);

			// Charge
			if (_charge>0)
			{
				// At default size blockwidth is (23-3)/4 = 5. There is one block per started 25
				// percent: charge 60 gives 60/25 = 2 plus 1 for the remainder, so 3 blocks and a
				// bar 3*5+2 = 17 px wide; charge 100 gives 4 blocks and 23 px, the full area.
				int blockwidth = (charging_area.Width-3)/4;
				int blocksnmb = _charge/25 + (_charge%25>0 ? 1 : 0);
				int left = charging_area.Left;
				// The bar is split into upper and lower halves filled with opposite gradients, so
				// the lighter colour meets in the middle.
				int half_high = charging_area.Height/2;
				System.Drawing.Rectangle rt = new System.Drawing.Rectangle(
					charging_area.Left,
					charging_area.Top,
					blocksnmb*blockwidth+(blocksnmb-1),
					half_high-1);
				System.Drawing.Rectangle rb = new System.Drawing.Rectangle(
					charging_area.Left, 
					charging_area.Top+half_high-1,
					rt.Width,
					half_high+1);
				// Above 20 percent the bar is green; 20 and below it is red.
				if (_charge>20)
				{
					System.Drawing.Color start = System.Drawing.Color.FromArgb(73, 180, 3);
					System.Drawing.Color end = System.Drawing.Color.FromArgb(151, 253, 83);
					GradientFill.Fill(pe.Graphics, rt, start, end, GradientFill.FillDirection.TopToBottom);
					GradientFill.Fill(pe.Graphics, rb, end, start, GradientFill.FillDirection.TopToBottom);
				}
				else
				{
					System.Drawing.Color start = System.Drawing.Color.FromArgb(237, 46, 24);
					System.Drawing.Color end = System.Drawing.Color.FromArgb(247, 155, 145);
					GradientFill.Fill(pe.Graphics, rt, start, end, GradientFill.FillDirection.TopToBottom);
					GradientFill.Fill(pe.Graphics, rb, end, start, GradientFill.FillDirection.TopToBottom);
				}
				// Draws a one-pixel divider in the parent's colour between blocks. With 3 blocks
				// the lines fall at Left+5 and Left+11, which uses the (blocksnmb-1) extra pixels
				// added to the bar width.
				for (int i=0;i<blocksnmb;i++)
				{
					if (i>0)
					{
						pe.Graphics.DrawLine(pen3, left, charging_area.Top, left, charging_area.Bottom);
						left += blockwidth+1;
					}
					else
					{
						left += blockwidth;
					}
				}
			}

			// Text
			if (_charge >= 0 || _charge == -2)
			{
				string charge_str = "";
				if (_charge >= 0)
				{
					charge_str = _charge+"%";
				}
				else
				{
					charge_str = MobileTrakLite.solrilin.minicooper.localisation.Resource1.ChargingLabel;
				}
				System.Drawing.Font font = new System.Drawing.Font("Arial", 8, System.Drawing.FontStyle.Regular);
				System.Drawing.SolidBrush textbrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
				System.Drawing.SizeF size = pe.Graphics.MeasureString(charge_str, font);
				pe.Graphics.DrawString(charge_str, font,textbrush , end_piece.Left-size.Width-5f, -2);
				font.Dispose();
				textbrush.Dispose();
			}
			pen1.Dispose();
			pen2.Dispose();
			pen3.Dispose();
			br.Dispose();
		}
	}
}

namespace solrilin.minicooper.model
{
	/// <summary>
	/// Summary description for ImportContainer.
	/// </summary>
	public class ImportContainer
	{
		private Configuration _configuration;

		private string _subject;
		private string _sender;

		private string _xmlError;
		public string XmlError
		{
			get { return _xmlError;}
		}

		public ImportContainer(Configuration configuration, string subject, string sender )
		{
			_configuration = configuration;
			_subject = subject;
			_sender = sender;
		}

        /// <summary>
        /// Starts with an empty Configuration so the load methods have one to fill.
        /// </summary>
        public ImportContainer() {
            _configuration = new Configuration();
        }

		public Configuration Configuration
		{
			get { return _configuration;  }
			set { _configuration  = value; }
		}

		public string Subject
		{
			get { return _subject;  }
			set { _subject = value; }
		}

		public string Sender
		{
			get { return _sender;   }
			set { _sender = value;  }
		}


		

		public int loadFromString( string str)
		{
			if (str == null)
				return 0;
			this.Configuration.FileName = str;
			XmlTextReader reader = new XmlTextReader( new StringReader(str) );
			return this.loadFromReader(reader);
		}

		/// <summary>
		/// Returns a bit mask of the sections that yielded at least one valid item: 1 assets, 2
		/// zones, 4 taggroups; e.g. assets and taggroups loaded gives 5. Any exception, a version
		/// mismatch included, is stored in XmlError, and bits gained before it are kept.
		/// </summary>
		private int loadFromReader(XmlTextReader reader)
		{
			int ret = 0;
			reader.WhitespaceHandling = WhitespaceHandling.None;
			// With no resolver, external entities and DTDs are not fetched.
			reader.XmlResolver = null;
			try
			{
				reader.Read();
				if (       (reader.NodeType == XmlNodeType.Element)
					&&  ( reader.Name.Equals("mobiletrak", StringComparison.CurrentCultureIgnoreCase) )
					)
				{
					// Only the root's first attribute is checked: if it is version, anything but
					// 1.0 aborts the load; any other first attribute skips the check.
					reader.MoveToNextAttribute();
					if (reader.Name.Equals("version", StringComparison.CurrentCultureIgnoreCase) && !(reader.Value.Equals("1.0")))
					{
						throw new Exception("Unsupported xml version");
					}
				}

				// Each parse method consumes nodes up to its section's closing tag, so this loop
				// resumes after that section.
				while (reader.Read())
				{
					switch(reader.NodeType)
					{
						case XmlNodeType.Element:
						{
							if ( reader.Name.Equals("assets", StringComparison.CurrentCultureIgnoreCase) )
							{
								if ( 0<this.parseAsset(ref reader) )
									ret += 1;
							}
							else if ( reader.Name.Equals("zones", StringComparison.CurrentCultureIgnoreCase) )
							{
								if ( 0<this.parseZone(ref reader) )
									ret += 2;
							}
							else if ( reader.Name.Equals("taggroups", StringComparison.CurrentCultureIgnoreCase) )
							{
								// readerfamily is taken only when it is the section's first
								// attribute.
								if (reader.HasAttributes)
								{
									reader.MoveToNextAttribute();
									if (reader.Name.Equals("readerfamily", StringComparison.CurrentCultureIgnoreCase))
										this.Configuration.ReaderFamily = reader.Value;
								}
								if ( 0<this.parseGroupCode(ref reader) )
									ret += 4;
							}
							break;
						}
					}
				}
			}
			catch (Exception re)
			{
				this._xmlError = re.Message;
			}
			finally
			{
				if (reader!=null)
					reader.Close();
			}
			return ret;
		}

		public int loadFromFile(string url)
		{
			// -1 for a missing file is kept apart from 0, which means nothing was loaded. FileName
			// keeps only the part after the last backslash, e.g. \Storage\a.xml gives a.xml.
			if (!File.Exists(url))
				return -1;
            this.Configuration.FileName = url.Substring(url.LastIndexOf("\\") + 1);
			XmlTextReader reader = new XmlTextReader(url);
			return loadFromReader(reader);
		}

		private int parseAsset(ref XmlTextReader reader)
		{
			int ret = 0;
			while (reader.Read())
			{
					switch(reader.NodeType)
					{
						case XmlNodeType.Element:
						{
							// Only asset elements with attributes become tags, and each attribute
							// is passed to Tag.setValue by name.
							if (reader.HasAttributes && reader.Name.Equals("asset", StringComparison.CurrentCultureIgnoreCase) )
							{
								// An empty asset element has no tag children to read.
								bool empty = reader.IsEmptyElement;
                                Tag tag = new Tag("", "");
								while (reader.MoveToNextAttribute())
								{
									if (reader.Name != null && reader.Value != null)
									{
										// add value to member name as per property names in Tag class
                                        tag.setValue(reader.Name, reader.Value);
									}
								}
								// Reads following nodes while they are tag elements and takes id
								// and taggroupid from each, so a later tag overwrites earlier
								// values. The node that ends this loop has already been consumed.
								while (!empty && reader.Read() && reader.Name.Equals("tag", StringComparison.CurrentCultureIgnoreCase) ) // Tag element skip to next element
								{
									while (reader.MoveToNextAttribute())
									{
										if (reader.Name != null && reader.Value != null)
										{
											if ( reader.Name.Equals("id", StringComparison.CurrentCultureIgnoreCase) )
                                                tag.Id = reader.Value;
											else if ( reader.Name.Equals("taggroupid", StringComparison.CurrentCultureIgnoreCase) )
                                                tag.Group = reader.Value;
										}
									}
								}
								// Only tags that pass valid() are added and counted.
								if (tag.valid())
								{ 
									this.Configuration.addTag(tag);
									ret ++;
								}
							}
							break;
						}
						case XmlNodeType.EndElement:
						{
							// The closing assets tag ends this section and returns the count;
							// reaching the end of the document returns it as well.
							if (reader.LocalName.Equals("assets", StringComparison.CurrentCultureIgnoreCase))
								return ret;
							break;
						}
					}
			}
			return ret;
		}

		private int parseZone(ref XmlTextReader reader)
		{
			int ret = 0;
			while (reader.Read())
			{
					switch(reader.NodeType)
					{
						case XmlNodeType.Element:
						{
							// Only zone elements with attributes are read, each attribute going to
							// Zone.setValue; invalid zones are dropped.
							if (reader.HasAttributes && reader.Name.Equals("zone", StringComparison.CurrentCultureIgnoreCase) )
							{
								Zone z = new Zone();
								while (reader.MoveToNextAttribute())
								{
									if (reader.Name != null && reader.Value != null)
									{
										// add value to member name as per property names in Zone class
										z.setValue(reader.Name, reader.Value);
									}
								}
								if (z.valid())
								{ 
									this.Configuration.addZone(z);
									ret ++;
								}
							}
							break;
						}
						case XmlNodeType.EndElement:
						{
							if (reader.LocalName.Equals("zones", StringComparison.CurrentCultureIgnoreCase))
								return ret;
							break;
						}
					}
			}
			return ret;
		}


		private int parseGroupCode(ref XmlTextReader reader)
		{
			int ret = 0;
			while (reader.Read())
			{
					switch(reader.NodeType)
					{
						case XmlNodeType.Element:
						{
							// Only taggroup elements with attributes are read, each attribute
							// going to Group.setValue; valid groups go straight into
							// Configuration.Groups.
							if (reader.HasAttributes && reader.Name.Equals("taggroup", StringComparison.CurrentCultureIgnoreCase) )
							{
								Group gc = new Group("");
								while (reader.MoveToNextAttribute())
								{
									if (reader.Name != null && reader.Value != null)
									{
										// add value to member name as per property names in Group class
										gc.setValue(reader.Name, reader.Value);
									}
								}
								if (gc.valid())
								{ 
									this.Configuration.Groups.Add(gc);
									ret ++;
								}
							}
							break;
						}
						case XmlNodeType.EndElement:
						{
							if (reader.LocalName.Equals("taggroups", StringComparison.CurrentCultureIgnoreCase))
								return ret;
							break;
						}
					}
			}
			return ret;
		}

	}
}

namespace Microsoft.WindowsMobile.SharedSource.Bluetooth
{
    public enum BluetoothRadioMode
    {
        Off = 0, On = 1, Discoverable = 2
    }
}

namespace solrilin.minicooper.reader
{
	/// <summary>
	/// Summary description for StackType.
	/// </summary>
	public enum StackType
	{
		unknown		= 0  ,
		Microsoft	= 1  ,
		Widcomm		= 2  ,
		Toshiba		= 3  
	}// EOF enum StackType

	/// <summary>
	/// Summary description for DeviceState.
	/// </summary>
	public enum DeviceState
	{
		/// <summary>
		/// The readers here set started after a successful open, stopped after close, and unknown
		/// after a failed read or write, or when a TCP open fails.
		/// </summary>
		unknown		= 0 ,
		starting	= 1 ,
		started   =	2 ,
		active    =	3 ,
		stopped   =	4
	}// EOF enum DeviceState

	/// <summary>
	/// Summary description for DeviceType.
	/// </summary>
	public enum DeviceType
	{
		unknown		= 0 ,
		bluetooth   =	1 ,
		serial    =		2 ,
		pcmcia    =		3 ,
		network   =		4
	}// EOF enum DeviceType

    public delegate void ReaderStatusHandler(ReaderStatus s);
}

namespace solrilin.minicooper.ui {
    public delegate void UpdateStatusHandler(solrilin.minicooper.reader.ReaderStatus s);
}

namespace solrilin.minicooper.reader
{

	/// <summary>
	/// Event that tags changed
	/// </summary>
	public delegate void ReaderTagHandler(TagEvent t);

    public delegate void ReaderChangedHandler();

}// EOF namespace solrilin.minicooper.reader
