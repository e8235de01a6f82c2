/*
 * Static helpers convert IPv4 addresses between a packed integer, text and bytes, validate address
 * strings and check whether a file exists. Conversion failures are logged and returned as an empty
 * string, null or false.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace SocketLibrary
{
	public class Utility
	{
		private Utility()
		{ }
		public static string GetIpAddressString(long hostAddress)
		{
			try
			{
				IPAddress ip = new IPAddress(new byte[] {
					(byte)(0xFF & hostAddress),
					(byte)(0xFF & (hostAddress >>8)),
					(byte)(0xFF & (hostAddress >>16)),
					(byte)(0xFF & (hostAddress >>24))
				});
				return ip.ToString();
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
				return string.Empty;
			}
		}
		public static byte[] GetIpAddressBytes(string ipAddress)
		{
			try
			{
				IPAddress ip = IPAddress.Parse(ipAddress);
				return ip.GetAddressBytes();
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
				return null;
			}
		}
		public static bool IsFileExists(string filePath)
		{
			return System.IO.File.Exists(filePath);
		}

		/// <summary>
		/// Accepts any text IPAddress.Parse accepts, including IPv6; null or malformed input
		/// returns false.
		/// </summary>
		public static bool IsIPValid(string ipAddressString)
		{
			try
			{
				return System.Net.IPAddress.Parse(ipAddressString) != null;
			}
			catch (Exception x)
			{
				Console.Write(x);
				return false;
			}

		}
	}
}
