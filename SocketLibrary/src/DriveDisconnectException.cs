/*
 * Thrown by TCPSocket.WriteToSocket when a read or write reports a lost connection.
 */
using System;

namespace SocketLibrary
{
	public class DriveDisconnectException : Exception
	{
		public DriveDisconnectException()
		{ }
	}
}
