/*
 * Parses a raw ESDCP broadcast datagram from a drive into an identity object and can pull an IPv4
 * address out of its options. The constructor reads a fixed 54-byte header by offset. Only for an
 * identity command with a positive length, it then walks option records from byte 56 through
 * createOptionList. That method calls createOptionObj once per record and advances by the bytes
 * each record consumed, and GetIPAddress searches the stored list. Parse errors are logged and
 * swallowed, so any field may be left null or zero; ESDCPOption holds one decoded record.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using SmartKeyPad.Service;
using SmartKeyPad.Util;

namespace SmartKeyPad.Model
{
    public class ESDCPIdentity
    {
        /// <summary>
        /// Header fields below stay null or zero when the packet is shorter than 54 bytes or when
        /// parsing throws before they are reached.
        /// </summary>
        private byte[] _magic;
        private byte[] _protocolVersion;
        private byte[] _macAddress;
        private short _flags;
        private short _command;
        private int _length;
        private byte[] _authentication;
        private byte[] _text;
        private List<ESDCPOption> _options;

        /// <summary>
        /// Decodes one option record at optionStart, or returns null if only zero bytes remain up
        /// to the end of the packet. Zero bytes before the code are treated as padding and counted.
        /// Example: bytes 0, 0, 3, x, 4, 2 starting at 56 give two padding bytes, code 3 at offset
        /// 58, Length 4, Type 2, Data copied from offsets 62 to 65, and OptionLength 10.
        /// </summary>
        private ESDCPOption createOptionObj(byte[] datagramPacket, int optionStart)
        {
            ESDCPOption esdcpOption = new ESDCPOption();
            int nullLength = 0;
            // Pairing the byte with a zero high byte turns a single packet byte into its plain
            // numeric value.
            UInt16 code = BitConverter.ToUInt16(new byte[2] { datagramPacket[optionStart], 0 }, 0);
            esdcpOption.Code = code;
            // Skips padding; each extra zero byte makes the record one byte longer, so the caller
            // still lands on the next record.
            while (code == 0)
            {
                optionStart = optionStart + 1;
                if (datagramPacket.Length > optionStart)
                {
                    code = BitConverter.ToUInt16(new byte[2] { datagramPacket[optionStart], 0 }, 0);
                    esdcpOption.Code = code;
                    nullLength = nullLength + 1;
                    continue;
                }
                // If it reaches here means all the packet has been iterated and options data are not available to fill.
                return null;
            }
            code = BitConverter.ToUInt16(new byte[2] { datagramPacket[optionStart + 1], 0 }, 0);
            esdcpOption.OptionX = code;
            code = BitConverter.ToUInt16(new byte[2] { datagramPacket[optionStart + 2], 0 }, 0);
            esdcpOption.Length = code;
            code = BitConverter.ToUInt16(new byte[2] { datagramPacket[optionStart + 3], 0 }, 0);
            esdcpOption.Type = code;
            // Data is sized by the declared length; if the packet ends early the copy stops and
            // the trailing bytes stay zero.
            esdcpOption.Data = new byte[esdcpOption.Length];
            for (int i = 0; i < esdcpOption.Length && (((optionStart + 4) + i) < datagramPacket.Length); i++)
            {
                esdcpOption.Data[i] = datagramPacket[optionStart + 4 + i];
            }
            // Total bytes consumed: four header bytes, the skipped padding and the declared data
            // length; it is at least 4, so the caller's loop always moves forward.
            esdcpOption.OptionLength = 4 + nullLength + esdcpOption.Length;
            return esdcpOption;
        }


        /// <summary>
        /// Collects option records from byte 56 onward. The header length is compared against the
        /// absolute offset, so records are read while the offset is below it and still inside the
        /// packet.
        /// </summary>
        private List<ESDCPOption> createOptionList(byte[] datagramPacket, int length)
        {
            List<ESDCPOption> optionList = new List<ESDCPOption>();
            int optionStart = 56;

            while (optionStart < length && optionStart < datagramPacket.Length)
            {
                ESDCPOption _obj = createOptionObj(datagramPacket, optionStart);
                
                if (_obj == null) // If it reaches here means all the packet has been iterated and options 
                                  // are not available to fill. So Break out from the loop.
                    break;

                optionList.Add(_obj);

                // Moves to the byte just after this record, including any padding it skipped.
                optionStart = optionStart + _obj.OptionLength;
                
            }

            return optionList;
        }

        public byte[] Magic
        {
            get
            {
                return _magic;
            }
            set
            {
                _magic = value;
            }
        }

        public byte[] ProtocolVersion
        {
            get
            {
                return _protocolVersion;
            }
            set
            {
               _protocolVersion = value;
            }
        }

        public byte[] MacAddress
        {
            get
            {
                return _macAddress;
            }
            set
            {
                _macAddress = value;
            }
        }

        public short Flags
        {
            get
            {
                return _flags;
            }
            set
            {
                _flags = value;
            }
        }

        public short Command
        {
            get
            {
                return _command;
            }
            set
            {
                _command = value;
            }
        }

        public int Length
        {
            get
            {
                return _length;
            }
            set
            {
                _length = value;
            }
        }

        public byte[] Authentication
        {
            get
            {
                return _authentication;
            }
            set
            {
                _authentication = value;
            }
        }

        public byte[] Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
            }
        }

        public List<ESDCPOption> Options
        {
            get
            {
                return _options;
            }
            set
            {
                _options = value;
            }
        }

        public ESDCPIdentity(byte[] driveBroadcastDataPacket)
        {
            // Packets shorter than the 54-byte header are ignored, leaving every field at its
            // default.
            if (driveBroadcastDataPacket.Length < 54)
                return;
            try
            {
                _magic = new byte[4];
                _magic[0] = driveBroadcastDataPacket[0];
                _magic[1] = driveBroadcastDataPacket[1];
                _magic[2] = driveBroadcastDataPacket[2];
                _magic[3] = driveBroadcastDataPacket[3];

                _protocolVersion = new byte[2];
                _protocolVersion[0] = driveBroadcastDataPacket[4];
                _protocolVersion[1] = driveBroadcastDataPacket[5];

                _macAddress = new byte[6];
                _macAddress[0] = driveBroadcastDataPacket[6];
                _macAddress[1] = driveBroadcastDataPacket[7];
                _macAddress[2] = driveBroadcastDataPacket[8];
                _macAddress[3] = driveBroadcastDataPacket[9];
                _macAddress[4] = driveBroadcastDataPacket[10];
                _macAddress[5] = driveBroadcastDataPacket[11];

                // Multi-byte header fields are big-endian on the wire: the first wire byte goes
                // into the high-order slot of the buffer BitConverter reads. Example: bytes 20 and
                // 21 holding 0x00, 0x40 give a length of 64.
                byte[] _dataArray = new byte[2];
                _dataArray[1] = driveBroadcastDataPacket[12];
                _dataArray[0] = driveBroadcastDataPacket[13];
                _flags = BitConverter.ToInt16(_dataArray, 0);

                // Bytes 14 to 17 are not read into any field.
                _dataArray = new byte[2];
                _dataArray[1] = driveBroadcastDataPacket[18];
                _dataArray[0] = driveBroadcastDataPacket[19];
                _command = BitConverter.ToInt16(_dataArray, 0);

                _dataArray = new byte[2];
                _dataArray[1] = driveBroadcastDataPacket[20];
                _dataArray[0] = driveBroadcastDataPacket[21];
                // Read as a signed 16-bit value, so a wire length of 0x8000 or more becomes
                // negative and no options are parsed.
                _length = BitConverter.ToInt16(_dataArray, 0);

                _authentication = new byte[16];
                for (int i = 0; i < 16; i++)
                {
                    _authentication[i] = driveBroadcastDataPacket[i + 22];
                }

                _text = new byte[16];
                for (int i = 0; i < 16; i++)
                {
                    _text[i] = driveBroadcastDataPacket[i + 38];
                }
                // Options are read only when the command maps to ScpIdentity and the length is
                // positive; otherwise _options stays null.
                if (_length > 0 && (EsdcpCommands)Enum.Parse(typeof(EsdcpCommands), _command.ToString()) == EsdcpCommands.ScpIdentity) //To get Option Data.
                {
                    _options = createOptionList(driveBroadcastDataPacket, _length);
                }
            }
            catch (Exception ex)
            {
                // Logs the message and swallows the exception; fields assigned before the failure
                // keep their values.
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, ".ctor");
            }
        }

        public string GetIPAddress()
        {
            String ipAddress = null;

            //To get IP Address from Option.
            try
            {
                if (_options != null && _options.Count > 0)
                {
                    ESDCPOption option = _options.Find(opt => opt.Code == 3 && opt.Type == 2 && opt.Data != null && opt.Length == 4);

                    if (option != null)
                    {
                        byte[] ipBytes = option.Data;
                        if (ipBytes != null)
                            ipAddress = ipBytes[0] + "." + ipBytes[1] + "." + ipBytes[2] + "." + ipBytes[3];
                    }
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "GetIPAddress");
            }

            return ipAddress;
        }
    }

    /// <summary>
    /// Model class for the ESDCP Option.
    /// </summary>
    public class ESDCPOption
    {
        private UInt16 _code;
        private UInt16 _option;
        private UInt16 _length;
        private UInt16 _type;
        private byte[] _data;
        /// <summary>
        /// Bytes this record occupies in the packet, padding included, which createOptionList adds
        /// to find the next record.
        /// </summary>
        private int _optionLength;

        public UInt16 Code
        {
            get
            {
                return _code;
            }
            set
            {
                _code = value;
            }
        }

        public UInt16 OptionX
        {
            get
            {
                return _option;
            }
            set
            {
                _option = value;
            }
        }

        public UInt16 Length
        {
            get
            {
                return _length;
            }
            set
            {
                _length = value;
            }
        }

        public UInt16 Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        public byte[] Data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
            }
        }

        public int OptionLength
        {
            get
            {
                return _optionLength;
            }
            set
            {
                _optionLength = value;
            }
        }


    }

}
