/*
 * Provides a TCP client for request/response exchanges with one endpoint, a UDP sender that
 * broadcasts datagrams, and a UDP listener that raises an event for each datagram it receives.
 * TCPSocket must be connected with Connect before WriteToSocket does anything. Its writes, reads
 * and shutdown are serialized on one lock. Most failures come back as false or a null response,
 * with HostUnReachableException and DriveDisconnectException kept for lost hosts. UDPClient binds
 * a fixed local port on its first send, while UDPServer binds the given port and loops on
 * ReceiveAsync until its client is disposed. Errors are written to the console.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace SocketLibrary
{
	public class TCPSocket : IDisposable
	{
		private int portNumber;
		private IPAddress ipAddress;
		private IPEndPoint ipEndPoint;
		private TcpClient client;
		/// <summary>
		/// A Read that waits longer than this throws an IOException, which WriteToSocket turns into
		/// a null response unless the inner socket error is one of its four listed codes.
		/// </summary>
		private const int READ_TIMEOUT_MS = 3000;
		/// <summary>
		/// Caps the size of each Read, so larger replies are assembled over several Reads into the
		/// full-size response array.
		/// </summary>
		private const int READ_BUFFER_SIZE = 1024;
		/// <summary>
		/// Shared by WriteToSocket and Dispose so a shutdown cannot interleave with a write/read
		/// exchange.
		/// </summary>
		private object lockObject = new object();
		/// <summary>
		/// Reflects TcpClient.Connected, which reports the state as of the last I/O operation, so
		/// it can stay true after the peer is gone until a write or read fails.
		/// </summary>
		public bool IsConnected
		{
			get
			{
				if (client == null)
				{
					return false;
				}
				return client.Connected;
			}
		}
		public string IpAddress
		{
			get
			{
				return ipAddress.ToString();
			}
		}
		#region Public Functions
		/// <summary>
		/// Parses the address up front, so an invalid string throws here rather than in Connect; no
		/// connection is opened.
		/// </summary>
		public TCPSocket(string ipAddress, int portNumber)
		{
			this.portNumber = portNumber;
			this.ipAddress = IPAddress.Parse(ipAddress);
			ipEndPoint = new IPEndPoint(this.ipAddress, portNumber);
		}
		/// <summary>
		/// Returns false on most failures instead of throwing; only an unreachable, timed-out or
		/// refusing host raises HostUnReachableException.
		/// </summary>
		public async Task<bool> Connect()
		{
			// A TcpClient is created on first use or after Dispose has set it to null.
			if (client == null)
			{
				client = new TcpClient();
			}
			// If the client is already connected, no connect is attempted and the method returns
			// true.
			if (!client.Connected)
			{
				try
				{
					await client.ConnectAsync(ipAddress, portNumber);
				}
				catch (SocketException s)
				{
					Console.WriteLine(s.Message);
					if (s.SocketErrorCode == SocketError.HostUnreachable || s.SocketErrorCode == SocketError.TimedOut || s.SocketErrorCode == SocketError.ConnectionRefused)
					{
						Console.WriteLine("The host is not reachable. Please check the connections.");
						// Callers get this exception only for these three socket errors (a drive
						// that refuses the connection is gone too); any other SocketException just
						// yields false.
						throw new HostUnReachableException(10065);
					}
				}
				catch (Exception e)
				{
					// Other exceptions are logged and fall through to the Connected check, which
					// gives false.
					Console.WriteLine(e.Message);
				}
			}
			return (client != null && client.Connected);
		}
		/// <summary>
		/// Returns null when not connected, when readBlockSize is zero or less (nothing is read),
		/// or when any caught error occurs. A reply longer than readBlockSize makes Array.Copy
		/// throw, and the general catch turns that into null.
		/// </summary>
		public byte[] WriteToSocket(byte[] data, int readBlockSize)
		{
			byte[] response = null;
			byte[] buffer = null;
			try
			{
				if (client != null && client.Connected)
				{
					lock (lockObject)
					{
						NetworkStream clientStream = client.GetStream();
						if (clientStream != null)
						{
							if (clientStream.CanWrite)
							{
								clientStream.Write(data, 0, data.Length);
							}
							if (readBlockSize > 0)
							{
								response = new byte[readBlockSize];
								int totalBytesread = 0;
								int readBytesCount = readBlockSize;
								clientStream.ReadTimeout = READ_TIMEOUT_MS;
								// For example, readBlockSize 3000 gives 1024-byte reads, and
								// readBlockSize 200 gives a single 200-byte buffer.
								if (readBlockSize > READ_BUFFER_SIZE)
								{
									readBytesCount = READ_BUFFER_SIZE;
								}
								buffer = new byte[readBytesCount];
								// The first Read blocks up to READ_TIMEOUT_MS; further Reads
								// happen only while data is already pending, so the loop ends once
								// the stream has nothing buffered.
								do
								{
									if (clientStream.CanRead)
									{
										int readBytes = clientStream.Read(buffer, 0, buffer.Length);
										// Each chunk lands right after the bytes already received.
										Array.Copy(buffer, 0, response, totalBytesread, readBytes);
										totalBytesread += readBytes;
									}
								}
								while (clientStream.DataAvailable);
								// Trims the array to the bytes actually received, for example 1500
								// of a 3000-byte block.
								Array.Resize<byte>(ref response, totalBytesread);
							}
						}
					}
				}
			}
			catch (ObjectDisposedException o)
			{
				response = null;
				Console.WriteLine(o.Message);
			}
			catch (InvalidOperationException i)
			{
				response = null;
				Console.WriteLine(i.Message);
			}
			catch (Exception e)
			{
				response = null;
				Console.WriteLine(e.Message);
				// Only an IOException wrapping one of these four socket error codes escapes, as
				// DriveDisconnectException; every other failure returns null.
				if (e is System.IO.IOException && e.InnerException is SocketException)
				{
					SocketException soc = (SocketException)e.InnerException;
					if (soc.ErrorCode == 10054 || soc.ErrorCode == 10057
						|| soc.ErrorCode == 10064 || soc.ErrorCode == 10065)
					{
						throw new DriveDisconnectException();
					}
				}
			}
			return response;
		}
		/// <summary>
		/// Same as Dispose. Afterward Connect can no longer succeed, because the address has been
		/// cleared.
		/// </summary>
		public void Disconnect()
		{
			try
			{
				Dispose();
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
			}
		}
		public void Dispose()
		{
			try
			{
				// Only a connected client is shut down and released, but the address and endpoint
				// are cleared in either case.
				if (client != null && client.Connected)
				{
					lock (lockObject)
					{
						client.Client.Shutdown(SocketShutdown.Both);
						client.Dispose();
						client = null;
					}
				}
				ipAddress = null;
				ipEndPoint = null;

			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
			}
		}
		#endregion
	}
	/// <summary>
	/// Sends datagrams from the fixed local port 3678 to one endpoint, which is the limited
	/// broadcast address on the given port unless another address is passed.
	/// </summary>
	public class UDPClient : IDisposable
	{
		private IPEndPoint endpoint;
		private UdpClient client;
		private bool isDisposed;
		private const int UDP_CLIENT_PORT = 3678;
		/// <summary>
		/// True only after Dispose has released a client that was created; disposing before any
		/// send leaves it false.
		/// </summary>
		public bool IsDisposed
		{
			get
			{
				return isDisposed;
			}
		}
		#region Public Functions
		public UDPClient(int portNumber)
		{
			endpoint = new IPEndPoint(IPAddress.Broadcast, portNumber);
		}
		/// <summary>
		/// Sends go to the given broadcast address on the given port.
		/// </summary>
		public UDPClient(int portNumber, string broadcastAddress)
		{
			endpoint = new IPEndPoint(IPAddress.Parse(broadcastAddress), portNumber);
		}
		/// <summary>
		/// Null data is ignored. The UdpClient is created and bound on the first call and reused
		/// afterward.
		/// </summary>
		public void WriteToSocket(byte[] data)
		{
			if (data != null)
			{
				try
				{
					if (client == null)
					{
						client = new UdpClient();

						// Must be set before Bind to take effect; false lets other sockets share
						// the port.
						client.ExclusiveAddressUse = false;
						client.Client.Bind(new IPEndPoint(IPAddress.Any, UDP_CLIENT_PORT));
					}
					client.EnableBroadcast = true;

					// The returned task is not awaited, so the method returns without waiting for
					// the send to finish.
					client.SendAsync(data, data.Length, endpoint);

				}
				catch (SocketException s)
				{

					Console.WriteLine(s.Message);
				}
				catch (Exception e)
				{
					Console.WriteLine(e.Message);
				}
			}

		}

		public void close()
		{
			try
			{
				Dispose();
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
			}
		}
		public void Dispose()
		{
			try
			{
				if (client != null)
				{
					client.Dispose();
					client = null;
					isDisposed = true;
				}
				// Cleared even when no client was ever created.
				endpoint = null;
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
			}
		}
		#endregion
	}

	/// <summary>
	/// Binds the given port and raises OnNotifyDriveFound with the payload of each received
	/// datagram.
	/// </summary>
	public class UDPServer : IDisposable
	{
		public delegate void UDPResponseReceived(byte[] response);
		/// <summary>
		/// Raised once per datagram; if no handler is attached, the datagram is still consumed and
		/// its timestamp recorded.
		/// </summary>
		public event UDPResponseReceived OnNotifyDriveFound;
		private bool isListening;
		/// <summary>
		/// Set by the first datagram and never reset.
		/// </summary>
		private bool responseReceived;
		private int portNumber;
		private UdpClient client;
		/// <summary>
		/// Time of day of the latest datagram, guarded by readLock because the receive loop writes
		/// it while other code may read it.
		/// </summary>
		private TimeSpan responceTimestamp;
		public bool IsListening
		{
			get
			{
				return isListening;
			}
		}
		public bool ResponseReceived
		{
			get
			{
				return responseReceived;
			}
		}
		public TimeSpan ResponceTimestamp
		{
			get
			{
				lock (readLock)
				{
					return responceTimestamp;
				}
			}
			private set
			{
				lock (readLock)
				{
					responceTimestamp = value;
				}
			}
		}
		private void realeseUDP()
		{
			Dispose();
		}
		#region Public Functions
		private readonly object readLock = new object();
		public UDPServer(int portNumber)
		{
			this.portNumber = portNumber;
			isListening = false;
		}
		/// <summary>
		/// Declared async void, so callers cannot await it and it returns at the first await. A
		/// call made while already listening does nothing. The loop checks isListening only after
		/// each datagram arrives.
		/// </summary>
		public async void StartListening()
		{
			if (!isListening)
			{
				isListening = true;
				try
				{
					if (client == null)
					{
						client = new UdpClient();
						client.ExclusiveAddressUse = false;
						client.Client.Bind(new IPEndPoint(IPAddress.Any, portNumber));
					}
					while (isListening)
					{
						UdpReceiveResult received = await client.ReceiveAsync();
						responseReceived = true;
						ResponceTimestamp = DateTime.Now.TimeOfDay;
						if (received.Buffer != null && OnNotifyDriveFound != null)
						{
							OnNotifyDriveFound(received.Buffer);
						}
					}
				}
				catch (SocketException s)
				{
					// On a socket error the client is disposed, and after one second
					// StartListening binds a new client, retrying for as long as errors continue.
					isListening = false;
					Dispose();
					await Task.Delay(1000);
					StartListening();
					Console.WriteLine(s.Message);
				}
				catch (ObjectDisposedException b)
				{
					// Disposal of the client ends listening here without a restart.
					isListening = false;
					Console.WriteLine(b.Message);
				}
				catch (Exception e)
				{
					isListening = false;
					Dispose();
					await Task.Delay(1000);
					StartListening();
					Console.WriteLine(e.Message);
				}
			}
		}
		/// <summary>
		/// Clears the flag and disposes the client, which interrupts the pending receive in
		/// StartListening.
		/// </summary>
		public void StopListener()
		{
			try
			{
				isListening = false;
				realeseUDP();
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
			}
		}
		/// <summary>
		/// Releases only the client and leaves isListening unchanged.
		/// </summary>
		public void Dispose()
		{

			try
			{
				if (client != null)
				{
					client.Dispose();
					client = null;
				}

			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
			}
		}
		#endregion
	}
	/// <summary>
	/// Carries a numeric code in ErrorCode; Connect throws it with a fixed value.
	/// </summary>
	public class HostUnReachableException : Exception
	{
		public int ErrorCode { get; set; }

		public HostUnReachableException(int errorCode)
		{
			ErrorCode = errorCode;
		}
	}
}
