/*
 * Exercises TCPSocket against a loopback TcpListener. One test runs a small server that reads up
 * to four bytes and answers with "re:" plus what it read, then connects, writes "ping" and checks
 * the reply. The other checks that a socket that was never connected reports itself unconnected
 * and returns null from a write.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using SocketLibrary;
using Xunit;

namespace SmartKeyPad.Tests
{
    /// <summary>
    /// The TCP socket every drive request goes through.
    /// </summary>
    public class SocketLibraryTests
    {
        [Fact]
        public async Task TcpSocketWritesARequestAndReadsTheReply()
        {
            // Port 0 asks the system for any free port, and the next lines read the chosen port
            // back from LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task server = Task.Run(async () =>
            {
                using (TcpClient peer = await listener.AcceptTcpClientAsync())
                {
                    NetworkStream stream = peer.GetStream();
                    byte[] request = new byte[4];
                    int read = await stream.ReadAsync(request, 0, 4);
                    byte[] reply = Encoding.ASCII.GetBytes("re:" + Encoding.ASCII.GetString(request, 0, read));
                    await stream.WriteAsync(reply, 0, reply.Length);
                    // Holding the connection open briefly keeps the peer from closing before the
                    // client has read the reply.
                    await Task.Delay(200);
                }
            });

            var socket = new TCPSocket("127.0.0.1", port);
            Assert.True(await socket.Connect());
            // The 7 equals the byte length of the expected reply "re:ping".
            byte[] response = socket.WriteToSocket(Encoding.ASCII.GetBytes("ping"), 7);

            Assert.Equal("re:ping", Encoding.ASCII.GetString(response));
            socket.Disconnect();
            await server;
            listener.Stop();
        }

        [Fact]
        public void TcpSocketThatIsNotConnectedGivesNull()
        {
            // Connect is never called, so the socket has no connection whatever may listen on port
            // 9.
            var socket = new TCPSocket("127.0.0.1", 9);
            Assert.False(socket.IsConnected);
            Assert.Null(socket.WriteToSocket(new byte[] { 1, 2, 3 }, 28));
        }
    }
}
