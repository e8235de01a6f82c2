/*
 * Feeds hand-built reply buffers to GCIResponseParserService.ParseGCIResponse and checks the typed
 * results for good replies and for a reply flagged as an error.
 */
using System;
using System.Text;
using SmartKeyPad.Model;
using SmartKeyPad.Service;
using Xunit;

namespace SmartKeyPad.Tests
{
    /// <summary>
    /// Replies of a drive as GCIResponseParserService reads them.
    /// </summary>
    public class GciReplyParsingTests
    {
        private static byte[] reply(byte[] value, byte flags = 0x80, int valueOffset = 20)
        {
            // Zero-filled and at least 28 bytes long, with the flags in byte 2 and the value at
            // valueOffset; a 9-byte string at offset 28 gives 37 bytes.
            byte[] data = new byte[Math.Max(28, valueOffset + value.Length)];
            data[2] = flags;
            Array.Copy(value, 0, data, valueOffset, value.Length);
            return data;
        }

        private static string read(GCIParameterDataType type, byte[] data)
        {
            return GCIResponseParserService.ParseGCIResponse<string>(GCIRequestType.ReadParameter, new[] { type }, 156, data, new[] { 0x2000 }, new[] { 1 });
        }

        [Fact]
        public void SingleReadsGiveTheValueOfTheirType()
        {
            // BitConverter writes each value in the platform's byte order, which the parser has to
            // read back.
            Assert.Equal("-2", read(GCIParameterDataType.INTEGER_16, reply(BitConverter.GetBytes((short)-2))));
            Assert.Equal("4000000000", read(GCIParameterDataType.UNSIGNED_32, reply(BitConverter.GetBytes(4000000000u))));
            Assert.Equal(1.5f, float.Parse(read(GCIParameterDataType.FLOAT_32, reply(BitConverter.GetBytes(1.5f)))));
            Assert.Equal("i550 demo", read(GCIParameterDataType.VISIBLE_STRING, reply(Encoding.ASCII.GetBytes("i550 demo"), valueOffset: 28)));
        }

        [Fact]
        public void AnErrorReplyGivesTheErrorResults()
        {
            // Flags 0xC0 instead of the default 0x80 mark an error, even though a value is still
            // present.
            byte[] negative = reply(BitConverter.GetBytes(7), flags: 0xC0);
            Assert.Equal(string.Empty, read(GCIParameterDataType.UNSIGNED_32, negative));
            Assert.True(GCIResponseParserService.ParseGCIResponse<bool>(GCIRequestType.WriteParameter, new[] { GCIParameterDataType.UNSIGNED_32 }, 28, negative, null, null));
            // Each request type has its own error result: an empty string for reads, true for
            // writes and -1 for segment size.
            Assert.Equal(-1, GCIResponseParserService.ParseGCIResponse<int>(GCIRequestType.GetSegmentSize, null, 28, negative, null, null));
        }
    }
}
