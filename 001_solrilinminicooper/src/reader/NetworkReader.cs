/*
 * Talks to a reader over TCP at the address and port in its ReaderInfo, exchanging ASCII text.
 * open must succeed before the other calls act on the connection. open, write, read and readLine
 * each handle a failure by closing the socket and setting the state to unknown. readLine keeps
 * text past a line end in a buffer shared between calls.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace solrilin.minicooper.reader
{
	public class NetworkReader : RFDevice
	{
		/// <summary>
		/// If CreationTime is still zero, it is set to milliseconds since the DateTime epoch, the
		/// same unit later used for LastConnect.
		/// </summary>
		public NetworkReader( ReaderInfo ri )
		{
			_info = ri;
			if( _info.CreationTime == 0 )
			{
				_info.CreationTime = DateTime.Now.Ticks/TimeSpan.TicksPerMillisecond;
			}
		}
		
		IAsyncResult _asyncResult;
		
		NetworkStream _networkStream;
		Socket _socket;

		/// <summary>
		/// Closes any open socket first. Returns 1 if the connect completes within 5000 ms, and
		/// otherwise -2, discarding the socket.
		/// </summary>
		public override long open()
		{
			long ret = 0;

			try
			{
				if( _socket != null )
				{
					close();
				}

				_socket = new Socket( AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp );
				if( _socket != null )
				{
					IPEndPoint endPoint = new IPEndPoint( IPAddress.Parse( _info.Address ), _info.Port );
					if( endPoint != null )
					{
						_asyncResult = _socket.BeginConnect( ( EndPoint )endPoint, null, _socket );
					
						if( _asyncResult.AsyncWaitHandle.WaitOne( 5000, false ) )
						{
							_socket.LingerState = new LingerOption( true, 0 );
							_socket.ReceiveBufferSize <<= 1;
							_networkStream = new NetworkStream( _socket );
							ret = 1;
							_state = DeviceState.started;
							_info.LastConnect = DateTime.Now.Ticks/TimeSpan.TicksPerMillisecond;
						}
						else
						{
							ret = -2;
						}
					}
				}
			}
			catch( Exception )
			{
				ret = -2;
			}
			finally
			{
				if( ret < 0 )
				{
					if( _socket != null )
					{
						_socket.Close();
						_socket = null;
						_state = DeviceState.unknown;
					}
				}
			}

			return ret;
		}
		
		/// <summary>
		/// Returns 1 after a clean shutdown, -1 if shutting down throws, and 0 when there is no
		/// socket. The socket is closed and released whenever one exists.
		/// </summary>
		public override long close()
		{
			long ret = 0;

			if( _socket != null )
			{
				try
				{
					// A socket the peer dropped is only closed.
					if( _socket.Connected )
					{
						_socket.Shutdown( SocketShutdown.Both );
					}
					_state = DeviceState.stopped;
					ret = 1;
				}
				catch( Exception )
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
		
		/// <summary>
		/// Returns the number of bytes sent, 0 when there is no socket or the stream cannot write,
		/// and -1 on error.
		/// </summary>
		public override long write( string data )
		{
			long ret = 0;
			
			if( _socket != null )
			{
				try
				{
					if( !_socket.Connected )
					{
						ret = -1;	// client/server error
					}
					else if( _networkStream.CanWrite )
					{
						byte[] buffer = System.Text.Encoding.ASCII.GetBytes( data );
						_networkStream.Write( buffer, 0, buffer.Length );
						_networkStream.Flush();
						ret = ( long )buffer.Length;
					}
				}
				catch
				{
					ret = -1;
				}
				finally
				{
					if( ret < 0 )
					{
						close();
						_state = DeviceState.unknown;
					}
				}
			}

			return ret;
		}
		
		/// <summary>
		/// Stops as soon as no data is waiting, so timeout bounds only a run of back-to-back reads,
		/// not a wait for data to arrive.
		/// </summary>
		public override long read( ref string data, int length, int timeout )
		{
			long ret = 0;
			long timeoutTicks = timeout * TimeSpan.TicksPerMillisecond;

			StringBuilder sb = new StringBuilder( length + 1000 );

			if( _socket == null )
			{
				ret = 0;
			}
			else
			{
				try
				{
					if( !_socket.Connected )
					{
						ret = -1;	// client/server error
					}
					else
					{
						byte[] buffer = new byte[2000];
						int len = length;
						int size = 2000;
						int totRead = 0;
						int read;
						long startTimeTicks, elapsedTimeTicks;

						startTimeTicks = DateTime.Now.Ticks;
						elapsedTimeTicks = 0;
						
						data = "";
						
						do
						{
							if( !_networkStream.CanRead ) break;
							if( !_networkStream.DataAvailable ) break;

							read = _networkStream.Read( buffer, 0, size );

							if( read > 0 )
							{
								sb.Append( System.Text.Encoding.ASCII.GetString( buffer, 0, read ) );

								totRead += read;

								// Later reads ask only for what is still missing, capped at 2000.
								// With length 3000 and a first read of 2000 bytes, the next read
								// asks for 1000.
								size = len - totRead;
								if( size > 2000 )
								{
									size = 2000;
								}
							}

							elapsedTimeTicks = DateTime.Now.Ticks - startTimeTicks;
						}
						while( totRead < len && elapsedTimeTicks < timeoutTicks );
						
						if( totRead > 0 )
						{
							ret = data.Length;
						}
					}
				}
				catch( Exception )
				{
					ret = -1;
				}
				finally
				{
					if( ret < 0 )
					{
						close();
						_state = DeviceState.unknown;
					}
				}
				
				// Text gathered before a failure is still returned, and its length replaces the
				// -1.
				if( sb.Length > 0 )
				{
					data = sb.ToString();
					ret = data.Length;
				}
			}
			
			return ret;
		}
				
		/// <summary>
		/// Returns the text up to the first carriage return, without it, along with its length. It
		/// returns 0 with empty data when no full line arrives before input runs dry or the timeout
		/// passes; an empty line also returns 0.
		/// </summary>
		public override long readLine( ref string data, int timeout )
		{
			long ret = 0;
			long timeoutTicks = timeout * TimeSpan.TicksPerMillisecond;

			data = "";

			if( _socket == null )
			{
				ret = 0;
			}
			else
			{
				string str = "";
				if( _leftOver.Length > 0 )
				{
					str = _leftOver.ToString();
					_leftOver.Remove( 0, _leftOver.Length );
				}
				
				try
				{
					if( !_socket.Connected )
					{
						ret = -1;	// client/server error
					}
					else
					{
						int retIndex;

						byte[] buffer = new byte[2000];
						int size = 2000;
						int read;
						long startTimeTicks, elapsedTimeTicks;

						startTimeTicks = DateTime.Now.Ticks;
						elapsedTimeTicks = 0;
	
						while( elapsedTimeTicks < timeoutTicks )
						{
							retIndex = str.IndexOf( "\r" );
							if( retIndex < 0 )
							{
								if( !_networkStream.CanRead ) break;
								if( !_networkStream.DataAvailable ) break;
								
								read = _networkStream.Read( buffer, 0, size );
								if( read <= 0 ) break;
								str += System.Text.Encoding.ASCII.GetString( buffer, 0, read );
								retIndex = str.IndexOf( "\r" );
							}
							if( retIndex >= 0 )
							{
								data = str.Substring( 0, retIndex );
								ret = data.Length;

								// Text after the carriage return is kept for the next call. From
								// "ab\rcd", this call returns "ab" and the next call starts with
								// "cd".
								retIndex++;
								if( retIndex < str.Length )
								{
									_leftOver.Append( str.Substring( retIndex ) );
								}

								break;
							}

							elapsedTimeTicks = DateTime.Now.Ticks - startTimeTicks;
						}
					}
				}
				catch( Exception )
				{
					ret = -1;
				}
				finally
				{
					if( ret < 0 )
					{
						close();
						_state = DeviceState.unknown;
					}
				}	
			}

			return ret;
		}

		/// <summary>
		/// Reads 1000-character chunks with a 200 ms limit until one yields nothing. The text is
		/// discarded, and the method returns the total length or the first negative status.
		/// </summary>
		public override long readExisting()
		{
			long ret = 0;
			
			if( _socket == null )
			{
				ret = 0;
			}
			else
			{
				int timeout = 200;
				int length = 1000;
				string data = "";
				long read = 0;
				
				while( true )
				{
					read = this.read( ref data, length, timeout );
					
					if( read > 0 )
					{
						ret += read;
					}
					else if( read < 0 )
					{
						ret = read;
						break;
					}
					else
					{
						break;
					}
				}
			}

			return ret;
		}
	}
}
