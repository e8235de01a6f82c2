/*
 * Decodes one binary log entry from a reader into typed fields, a list of raw parameters and a
 * trailing checksum, then turns it into a message type and timestamps. ReadLogEntry picks the
 * version 0 or version 1 layout, and each layout reader fills the header fields and then appends
 * its parameters through AddParameterRange. getMessageType and the timestamp methods only read
 * fields that were filled earlier, so they are meaningful only after ReadLogEntry has run.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SmartKeyPad.Model
{
    public class LogBookItem : SmartKeyPadBaseModel
    {
        public UInt16 Length { get; set; }

        public byte EntryVersion { get; set; }

        public UInt32 EntryNumber { get; set; }

        public UInt16 TextListId { get; set; }

        public UInt16 InstanceTypeId { get; set; }

        public UInt16 EventId { get; set; }

        public UInt16 EventCounter { get; set; }

        public UInt16 Layer { get; set; }

        public byte Severity { get; set; }

        public UInt32 TimeStampLowWord { get; set; }

        public UInt32 TimeStampHighWord { get; set; }

        public UInt32 Checksum { get; set; }
        /// <summary>
        /// Kept private so callers can only add parameters, never remove or replace them.
        /// </summary>
        readonly private List<Parameter> parameterList = new List<Parameter>();
        public List<Parameter> Parameters
        {
            get
            {
                // Returns a new list on every call, so changing it leaves the entry alone, but the
                // Parameter objects inside are the same instances.
                return new List<Parameter>(this.parameterList);
            }
        }

        public void AddParameter(Parameter parameter)
        {
            this.parameterList.Add(parameter);
        }
        public void AddParameterRange(List<Parameter> parameters)
        {
            this.parameterList.AddRange(parameters);
        }

        /// <summary>
        /// Any version other than 0 or 1 reads no entry fields at all, and only the checksum is
        /// consumed, so a wrong version leaves the stream misaligned.
        /// </summary>
        public void ReadLogEntry(BinaryReader reader, int logLineVersion)
        {
            switch (logLineVersion)
            {
                case 0:
                    ReadLogLineV0(reader);
                    break;
                case 1:
                    ReadLogLineV1(reader);
                    break;
            }
            // Read CAL check sum
            this.Checksum = reader.ReadUInt32();
        }
        /// <summary>
        /// Maps in two steps, from the raw severity code to a SeverityType and then to a
        /// MessageType. For example, severity 13 becomes Warning and then MessageType.Warning,
        /// while 22 stays None and returns Unknown.
        /// </summary>
        public MessageType getMessageType()
        {
            MessageType messageType = MessageType.Unknown;
            SeverityType severityType = SeverityType.None;

            switch (this.Severity)
            {
                case 1:     // Fatal error
                case 18:    // Error exceding watchdog
                case 19:    // Thread closed eccesion
                case 20:    // Thread closed normal
                case 21:    // Error memmory allocation fail
                case 23:    // Intrernal error
                    severityType = SeverityType.Error;
                    break;
                case 2:     // Error
                    severityType = SeverityType.Error;
                    break;
                case 13:    // Remark
                    severityType = SeverityType.Warning;
                    break;
                case 11:    // Information
                    severityType = SeverityType.Information;
                    break;
                case 12:    // Information
                    break;
                case 14:    // Bypass Requested (not in use in log file)
                    break;
                case 15:    // Override Requested (not in use in log file)
                    severityType = SeverityType.Warning;
                    break;
                case 16:    // Override executed
                    severityType = SeverityType.Warning;
                    break;
                case 17:    // Time Verification (not in use in log file)
                    break;
                case 22:    // Thread open - normal operation
                    break;
            }
            // Codes with no case above keep SeverityType.None and fall through to
            // MessageType.Unknown.
            switch (severityType)
            {
                case SeverityType.FatalError:
                case SeverityType.Error:
                    messageType = MessageType.Error;
                    break;
                case SeverityType.Warning:
                    messageType = MessageType.Warning;
                    break;
                case SeverityType.Information:
                    messageType = MessageType.Info;
                    break;
            }
            return messageType;
        }

        public long getTimeStampInNanoSeconds()
        {
            // The high word counts whole seconds. The ulong literals widen the product to 64 bits,
            // so a value over 4 always fits: high 2 with low 500 gives 2000000500.
            UInt64 seconds = TimeStampHighWord * 1000ul * 1000ul * 1000ul;
            Int64 nanoseconds = TimeStampLowWord;
            return (Int64)seconds + nanoseconds;
        }

        public long getTimeStampMilliSeconds()
        {
            // Only the low word is used: 1500000 divided by 1000 and then by 1000 gives 1.
            return (long)this.TimeStampLowWord / 1000 / 1000;
        }


        /// <summary>
        /// Fields are read strictly in file order, and each skipped read keeps later fields
        /// aligned. TextListId, InstanceTypeId and EventCounter are not part of this layout and
        /// keep their previous values.
        /// </summary>
        private void ReadLogLineV0(BinaryReader reader)
        {
            //Not used in IMC\LOG.H
            this.EntryVersion = 0;
            // Read log line structure
            this.Layer = reader.ReadUInt16();
            reader.ReadUInt32(); //thread id 
            this.TimeStampLowWord = reader.ReadUInt32();
            this.TimeStampHighWord = reader.ReadUInt32();
            this.Severity = reader.ReadByte();
            reader.ReadUInt16(); //for adding to align next uint16
            this.EventId = reader.ReadUInt16();
            var numberOfParameters = reader.ReadByte();
            // Read log line parameters
            AddParameterRange(ReadParametersV0(reader, numberOfParameters));
        }
        /// <summary>
        /// Each parameter here is two unused characters, one length byte and then that many value
        /// bytes. DataType is not stored, so it stays at its default.
        /// </summary>
        private List<Parameter> ReadParametersV0(BinaryReader reader, byte numberOfParameters)
        {
            List<Parameter> parameterList = new List<Parameter>();

            for (int i = 0; i < numberOfParameters; i++)
            {
                Parameter parameter = new Parameter();
                // ReadChar consumes one character in the reader's encoding, which is not
                // necessarily one byte.
                reader.ReadChar();   // is not used
                reader.ReadChar();   // is not used
                parameter.Length = reader.ReadByte();
                // The one-byte length caps a value at 255 bytes. Near the end of the stream,
                // ReadBytes can return fewer bytes than Length.
                parameter.Value = reader.ReadBytes(parameter.Length);
                parameterList.Add(parameter);
            }
            return parameterList;
        }

        /// <summary>
        /// Unlike version 0, the timestamps come after the event fields, and Layer is read from a
        /// single byte.
        /// </summary>
        private void ReadLogLineV1(BinaryReader reader)
        {
            // Not used in IMC\LOG.H
            this.EntryVersion = 1;

            // readUint8 is not used
            reader.ReadByte(); //alligment byte
            // Read log line structure
            this.Layer = reader.ReadByte();
            this.TextListId = reader.ReadUInt16();
            // readUint32 is not used
            reader.ReadUInt32(); //thread id
            this.InstanceTypeId = reader.ReadUInt16();  // always have the value 0x101
            this.EventId = reader.ReadUInt16();
            this.EventCounter = reader.ReadUInt16();
            this.Severity = reader.ReadByte();
            reader.ReadUInt16(); //for adding to align next uint16
            this.TimeStampLowWord = reader.ReadUInt32();
            this.TimeStampHighWord = reader.ReadUInt32();
            var numberOfParameters = reader.ReadByte();
            // Read log line parameters
            AddParameterRange(ReadParametersV1(reader, numberOfParameters));
        }

        /// <summary>
        /// Each parameter starts with a two-byte type code, followed by a length byte and the value
        /// bytes.
        /// </summary>
        private List<Parameter> ReadParametersV1(BinaryReader reader, byte numberOfParameters)
        {
            List<Parameter> parameterList = new List<Parameter>();
            for (int i = 0; i < numberOfParameters; i++)
            {
                Parameter parameter = new Parameter();
                var parameterDataType = reader.ReadUInt16();
                try
                {
                    // A code with no named enum member is still kept as its number.
                    parameter.DataType = (ParameterDataType)parameterDataType;
                }
                catch
                {
                    parameter.DataType = ParameterDataType.None;
                }
                //the length is to be in bytes
                parameter.Length = reader.ReadByte();
                parameter.Value = reader.ReadBytes(parameter.Length);
                parameterList.Add(parameter);
            }
            return parameterList;
        }
    }
}
