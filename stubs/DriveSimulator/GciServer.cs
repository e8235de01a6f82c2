/*
 * Accepts TCP connections in a loop and hands each one to serve on a pool thread, keeping it in
 * clients so that Stop can close it after stopping the listener. serve reads the 28-byte head and
 * takes the total request length from bytes 4 to 7, with 28 as the minimum. It then reads the rest
 * of the request and builds the reply while holding a lock on the drive, calling Update before
 * answer. answer dispatches on bytes 0 and 1 to parameter reads and writes, block transfers of
 * 8-byte entries, segment and file-size queries, and file reads. Open files live in openFiles
 * under handles counted up from nextHandle, and every connection shares them. head and error build
 * the reply header that every answer starts from.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace DriveSimulator
{
    /// <summary>
    /// The drive's GCI port (TCP 9410). Reads requests in the layout the app's GciRequest writes
    /// (28-byte head, 8-byte parameter entries, all little-endian) and answers in the layout its
    /// GCIResponseParserService reads, each reply in one write. Requests on one connection are
    /// served in order; several connections are served at once.
    /// </summary>
    public class GciServer
    {
        public const int PORT = 9410;
        private const int HEADER_LENGTH = 28;
        private const int SEGMENT_SIZE = 1024;
        private const byte NOT_HELD = 132;

        private readonly Drive drive;
        private readonly IPAddress address;
        private readonly System.Collections.Generic.Dictionary<int, byte[]> openFiles = new System.Collections.Generic.Dictionary<int, byte[]>();
        private readonly System.Collections.Generic.List<TcpClient> clients = new System.Collections.Generic.List<TcpClient>();
        private TcpListener listener;
        private int nextHandle = 1;

        public GciServer(Drive drive, IPAddress address)
        {
            this.drive = drive;
            this.address = address;
        }

        public async void Start()
        {
            listener = new TcpListener(address, PORT);
            listener.Start();
            try
            {
                while (true)
                {
                    TcpClient client = await listener.AcceptTcpClientAsync();
                    lock (clients)
                    {
                        clients.Add(client);
                    }
                    _ = Task.Run(() => serve(client));
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                // Stopped.
            }
        }

        /// <summary>
        /// The drive goes off the network: no new connections, and the open ones are closed.
        /// </summary>
        public void Stop()
        {
            listener.Stop();
            lock (clients)
            {
                clients.ForEach(client => client.Close());
            }
        }

        private void serve(TcpClient client)
        {
            try
            {
                using (client)
                using (NetworkStream stream = client.GetStream())
                {
                    byte[] head = new byte[HEADER_LENGTH];
                    while (true)
                    {
                        stream.ReadExactly(head);
                        byte[] request = new byte[Math.Max(HEADER_LENGTH, BitConverter.ToInt32(head, 4))];
                        head.CopyTo(request, 0);
                        stream.ReadExactly(request, HEADER_LENGTH, request.Length - HEADER_LENGTH);
                        byte[] reply;
                        lock (drive)
                        {
                            drive.Update();
                            reply = answer(request);
                        }
                        stream.Write(reply, 0, reply.Length);
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is EndOfStreamException || e is ObjectDisposedException)
            {
                // The app closed the connection.
            }
        }

        /// <summary>
        /// The reply to one request; request type numbers as in the app's GCIRequestType.
        /// </summary>
        private byte[] answer(byte[] request)
        {
            int count = BitConverter.ToUInt16(request, 10);
            byte[] reply;
            switch (BitConverter.ToUInt16(request, 0))
            {
                case 1: // ReadParameter
                    {
                        int index = BitConverter.ToUInt16(request, 28);
                        Parameter parameter = drive.Find(index, request[30]);
                        byte[] value = drive.Read(index, request[30]);
                        if (value == null)
                        {
                            return error(request);
                        }
                        // Strings (VISIBLE_STRING 9, OCTET_STRING 10) from byte 28, 156 bytes in all.
                        int dataType = request[31];
                        if (dataType == 9 || dataType == 10 || (dataType == 0 && parameter.IsText))
                        {
                            reply = head(request, 128);
                            Array.Copy(value, 0, reply, HEADER_LENGTH, Math.Min(value.Length, 128));
                        }
                        else
                        {
                            reply = head(request, 0);
                            Array.Copy(value, 0, reply, 20, Math.Min(value.Length, 8));
                        }
                        return reply;
                    }
                case 2: // WriteParameter: one entry, then the value bytes
                    {
                        byte[] data = new byte[request.Length - HEADER_LENGTH - 8];
                        Array.Copy(request, HEADER_LENGTH + 8, data, 0, data.Length);
                        return drive.Write(BitConverter.ToUInt16(request, 28), request[30], data) ? head(request, 0) : error(request);
                    }
                case 3: // ReadBlockParameter
                case 4: // WriteBlockParameter
                    reply = head(request, 8 * count);
                    for (int i = 0; i < count; i++)
                    {
                        int entry = HEADER_LENGTH + 8 * i;
                        int index = BitConverter.ToUInt16(request, entry);
                        byte[] value;
                        if (request[0] == 3)
                        {
                            value = drive.Read(index, request[entry + 2]);
                        }
                        else
                        {
                            value = new byte[4];
                            Array.Copy(request, entry + 4, value, 0, 4);
                            Parameter parameter = drive.Find(index, request[entry + 2]);
                            if (parameter != null && parameter.IsText)
                            {
                                value = Encoding.Latin1.GetBytes(Encoding.Latin1.GetString(value).TrimEnd('\0'));
                            }
                            value = drive.Write(index, request[entry + 2], value) ? value : null;
                        }
                        Array.Copy(request, entry, reply, entry, 3);
                        reply[entry + 3] = value == null ? NOT_HELD : (byte)0;
                        if (value != null)
                        {
                            Array.Copy(value, 0, reply, entry + 4, Math.Min(value.Length, 4));
                        }
                    }
                    return reply;
                case 5: // GetSegmentSize
                    reply = head(request, 0);
                    BitConverter.GetBytes(SEGMENT_SIZE).CopyTo(reply, 20);
                    return reply;
                case 6: // GetFileSize
                    {
                        byte[] file;
                        if (!drive.Files.TryGetValue(fileName(request), out file))
                        {
                            return error(request);
                        }
                        reply = head(request, 0);
                        BitConverter.GetBytes(file.Length).CopyTo(reply, 16);
                        return reply;
                    }
                case 7: // OpenFile: name, 0, mode
                    {
                        byte[] file;
                        if (!drive.Files.TryGetValue(fileName(request), out file))
                        {
                            return error(request);
                        }
                        openFiles[nextHandle] = file;
                        reply = head(request, 0);
                        BitConverter.GetBytes(nextHandle++).CopyTo(reply, 20);
                        return reply;
                    }
                case 8: // ReadFile: length at 12, handle at 20, offset at 24
                    {
                        byte[] file;
                        if (!openFiles.TryGetValue(BitConverter.ToInt32(request, 20), out file))
                        {
                            return error(request);
                        }
                        int offset = Math.Min(BitConverter.ToInt32(request, 24), file.Length);
                        int length = Math.Min(BitConverter.ToInt32(request, 12), file.Length - offset);
                        reply = head(request, length);
                        Array.Copy(file, offset, reply, HEADER_LENGTH, length);
                        return reply;
                    }
                case 9: // CloseFile
                    openFiles.Remove(BitConverter.ToInt32(request, 20));
                    return head(request, 0);
                default:
                    return error(request);
            }
        }

        /// <summary>
        /// A reply of 28 + bodyLength bytes: request type and transaction id echoed, byte 2 with
        /// 0x80 (answered), length, error code 0, entry count.
        /// </summary>
        private static byte[] head(byte[] request, int bodyLength)
        {
            byte[] reply = new byte[HEADER_LENGTH + bodyLength];
            reply[0] = request[0];
            reply[1] = request[1];
            reply[2] = 0x80;
            reply[3] = request[3];
            BitConverter.GetBytes(reply.Length).CopyTo(reply, 4);
            reply[10] = request[10];
            reply[11] = request[11];
            return reply;
        }

        /// <summary>
        /// A negative reply: 0x40 set in byte 2 and a non-zero error code.
        /// </summary>
        private static byte[] error(byte[] request)
        {
            byte[] reply = head(request, 0);
            reply[2] |= 0x40;
            reply[8] = NOT_HELD;
            return reply;
        }

        private static string fileName(byte[] request)
        {
            return Encoding.Latin1.GetString(request, HEADER_LENGTH, request.Length - HEADER_LENGTH).Split('\0')[0];
        }
    }
}
