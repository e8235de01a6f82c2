using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace DriveSimulator
{
    /// <summary>
    /// The drive's discovery port (UDP 3677). Answers the ESDCP identity request with its name
    /// and IP address (option code 3, type 2, length 4), to the requester and to the broadcast
    /// address of its /8 on port 3678, where the app listens. It binds only to its own address
    /// and that broadcast address.
    /// </summary>
    public class DiscoveryResponder
    {
        public const int PORT = 3677;
        public const int REPLY_PORT = 3678;
        private const int SCP_IDENTITY = 1;
        private static readonly byte[] MAGIC = { 0xAF, 0xFE, 0xBA, 0xFF };

        private readonly Drive drive;
        private readonly IPAddress address;
        private readonly IPAddress broadcast;
        private UdpClient own;
        private UdpClient shared;

        public DiscoveryResponder(Drive drive, IPAddress address)
        {
            this.drive = drive;
            this.address = address;
            broadcast = new IPAddress(new byte[] { address.GetAddressBytes()[0], 255, 255, 255 });
        }

        public void Start()
        {
            own = new UdpClient(new IPEndPoint(address, PORT)) { EnableBroadcast = true };
            shared = new UdpClient();
            shared.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            shared.Client.Bind(new IPEndPoint(broadcast, PORT));
            listen(own, own);
            listen(shared, own);
        }

        /// <summary>
        /// The drive goes off the network: discovery requests go unanswered.
        /// </summary>
        public void Stop()
        {
            own.Close();
            shared.Close();
        }

        private async void listen(UdpClient socket, UdpClient sender)
        {
            while (true)
            {
                UdpReceiveResult received;
                try
                {
                    received = await socket.ReceiveAsync();
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
                {
                    return;
                }
                byte[] request = received.Buffer;
                // Request: magic, then the command big-endian at bytes 18-19.
                if (request.Length < 54 || request[0] != MAGIC[0] || request[1] != MAGIC[1] || request[2] != MAGIC[2] || request[3] != MAGIC[3]
                    || (request[18] << 8 | request[19]) != SCP_IDENTITY)
                {
                    continue;
                }
                byte[] reply = identity();
                sender.Send(reply, reply.Length, received.RemoteEndPoint);
                sender.Send(reply, reply.Length, new IPEndPoint(broadcast, REPLY_PORT));
                Console.WriteLine("discovery from {0}", received.RemoteEndPoint);
            }
        }

        /// <summary>
        /// The 64-byte reply: magic, version, MAC, command, end of options (64), text = name,
        /// and from byte 56 the IP address option.
        /// </summary>
        private byte[] identity()
        {
            byte[] ip = address.GetAddressBytes();
            byte[] reply = new byte[64];
            MAGIC.CopyTo(reply, 0);
            reply[4] = 0x02;
            new byte[] { 0x02, 0x00, ip[0], ip[1], ip[2], ip[3] }.CopyTo(reply, 6);
            reply[19] = SCP_IDENTITY;
            reply[21] = (byte)reply.Length;
            string name;
            lock (drive)
            {
                name = drive.Name;
            }
            byte[] text = Encoding.Latin1.GetBytes(name);
            Array.Copy(text, 0, reply, 38, Math.Min(text.Length, 16));
            new byte[] { 3, 0, 4, 2 }.CopyTo(reply, 56);
            ip.CopyTo(reply, 60);
            return reply;
        }
    }
}
