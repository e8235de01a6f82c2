using System;
using System.Text;
using SmartKeyPad.Model;

namespace SmartKeyPad.Service
{
    /// <summary>
    /// One GCI request as it goes to the drive on TCP 9410. The layout mirrors the reply that
    /// GCIResponseParserService reads: a 28-byte head (status word, header, transaction
    /// information), then a body of 8-byte entries, all numbers little-endian.
    ///
    /// Head:
    ///   0-1   request type (GCIRequestType number)
    ///   2     flags: 0 in a request; a reply sets 0x80, and 0x40 when it reports an error
    ///   3     transaction id
    ///   4-7   length of the whole request in bytes
    ///   8-9   error code: 0 in a request
    ///   10-11 number of parameter entries in the body
    ///   12-15 segment length (ReadFile), else 0
    ///   16-19 length of the body in bytes
    ///   20-23 file handle (ReadFile, CloseFile), else 0
    ///   24-27 segment offset (ReadFile), else 0
    /// Body:
    ///   ReadParameter, WriteParameter, ReadBlockParameter, WriteBlockParameter: one 8-byte entry a
    ///   parameter, as in a block reply: index (2) | subindex (1) | data type (1, GCIParameterDataType
    ///   number; 0 when the request names none) | value (4: the first four value bytes of a block
    ///   write, else 0).
    ///   WriteParameter: after its entry, all its value bytes (body length - 8 of them).
    ///   GetFileSize, OpenFile: the file name in ISO-8859-1; OpenFile adds a 0 byte and the mode.
    ///   GetSegmentSize, ReadFile, CloseFile: no body.
    /// </summary>
    public class GciRequest
    {
        public const int HEADER_LENGTH = 28;
        public const int ENTRY_LENGTH = 8;

        private readonly GCIRequestType requestType;
        private readonly int[] part1;
        private readonly int[] part2;
        private readonly GCIParameterDataType[] dataTypes;
        private readonly byte transactionId;
        private readonly byte[][] requestData;

        /// <param name="part1">Indexes of the parameters.</param>
        /// <param name="part2">Subindexes of the parameters.</param>
        /// <param name="dataTypes">Data types of the parameters, or null.</param>
        /// <param name="requestData">Value bytes of the parameters to write, or null.</param>
        public GciRequest(GCIRequestType requestType, int[] part1, int[] part2, GCIParameterDataType[] dataTypes, byte transactionId, byte[][] requestData)
        {
            this.requestType = requestType;
            this.part1 = part1;
            this.part2 = part2;
            this.dataTypes = dataTypes;
            this.transactionId = transactionId;
            this.requestData = requestData;
        }

        public string FileName { get; set; }

        public string Mode { get; set; }

        public int FileHandle { get; set; }

        public int SegmentOffset { get; set; }

        public int SegmentLength { get; set; }

        /// <summary>
        /// The request as it is written to the socket.
        /// </summary>
        public byte[] GetGCIRequestAsBytes()
        {
            byte[] body = createBody();
            byte[] request = new byte[HEADER_LENGTH + body.Length];
            int entries = part1 == null ? 0 : part1.Length;

            putNumber(request, 0, (int)requestType, 2);
            request[3] = transactionId;
            putNumber(request, 4, request.Length, 4);
            putNumber(request, 10, entries, 2);
            putNumber(request, 12, requestType == GCIRequestType.ReadFile ? SegmentLength : 0, 4);
            putNumber(request, 16, body.Length, 4);
            putNumber(request, 20, FileHandle, 4);
            putNumber(request, 24, SegmentOffset, 4);
            Array.Copy(body, 0, request, HEADER_LENGTH, body.Length);
            return request;
        }

        private byte[] createBody()
        {
            switch (requestType)
            {
                case GCIRequestType.GetFileSize:
                    return Encoding.GetEncoding("ISO-8859-1").GetBytes(FileName ?? string.Empty);

                case GCIRequestType.OpenFile:
                    return Encoding.GetEncoding("ISO-8859-1").GetBytes((FileName ?? string.Empty) + "\0" + (Mode ?? string.Empty));

                case GCIRequestType.ReadParameter:
                case GCIRequestType.WriteParameter:
                case GCIRequestType.ReadBlockParameter:
                case GCIRequestType.WriteBlockParameter:
                    return createParameterEntries();

                default:
                    return new byte[0];
            }
        }

        private byte[] createParameterEntries()
        {
            int count = part1 == null ? 0 : part1.Length;
            byte[] singleValue = null;
            if (requestType == GCIRequestType.WriteParameter && requestData != null && requestData.Length > 0)
            {
                singleValue = requestData[0];
            }

            byte[] body = new byte[count * ENTRY_LENGTH + (singleValue == null ? 0 : singleValue.Length)];
            for (int i = 0; i < count; i++)
            {
                int entry = i * ENTRY_LENGTH;
                putNumber(body, entry, part1[i], 2);
                body[entry + 2] = (byte)part2[i];
                if (dataTypes != null && i < dataTypes.Length)
                {
                    body[entry + 3] = (byte)dataTypes[i];
                }
                if (requestType == GCIRequestType.WriteBlockParameter && requestData != null && i < requestData.Length && requestData[i] != null)
                {
                    Array.Copy(requestData[i], 0, body, entry + 4, Math.Min(4, requestData[i].Length));
                }
            }
            if (singleValue != null)
            {
                Array.Copy(singleValue, 0, body, count * ENTRY_LENGTH, singleValue.Length);
            }
            return body;
        }

        private static void putNumber(byte[] buffer, int offset, int value, int length)
        {
            for (int i = 0; i < length; i++)
            {
                buffer[offset + i] = (byte)(value >> (8 * i));
            }
        }
    }
}
