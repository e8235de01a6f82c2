/*
 * Serialises GCI requests and pairs each one with the number of reply bytes the caller should
 * read. CreateGCIRequest is the only public entry point. It dispatches on the request type to a
 * private builder, which fills a GciRequest with the shared CommunicationService.TRANS_ACTION_ID
 * and calls GetGCIRequestAsBytes. Parameter addresses of the form "hex:decimal" become index pairs
 * through parseIndexParts. Reply sizes start at 28 bytes; single string parameters add 128, block
 * requests add 8 per entry, and file reads add the segment length. Failures inside a builder are
 * logged and leave RequestData null instead of propagating to the caller.
 */
using System;
using System.Text;
using SmartKeyPad.Model;
using SmartKeyPad.Service;
using SmartKeyPad.Communication;
using SmartKeyPad.Util;

namespace SmartKeyPad.Service
{

    /// <summary>
    /// Carries a serialised request together with what the reader needs for its reply. RequestData
    /// is null when building failed. ReadBlockData is the number of reply bytes to expect, 28
    /// unless a builder enlarges it. Part1 and Part2 hold the per-entry index pairs only for block
    /// requests.
    /// </summary>
    public class ReadData
    {
        //Resopnse block data
        public byte[] RequestData;
        public int ReadBlockData;
        public int[] Part1;
        public int[] Part2;

        public ReadData() {
            this.RequestData = null;
            this.ReadBlockData = 28;
            this.Part1 = null;
            this.Part2 = null;
        }

        public ReadData(byte[] requestData, int readBlockData = 28, int[] part1 = null, int[] part2 = null)
        {
            this.RequestData = requestData;
            this.ReadBlockData = readBlockData;
            this.Part1 = part1;
            this.Part2 = part2;
        }
    }

    public class GCIRequestCreationService
    {

        /// <summary>
        /// GCI Request builder private constructor.
        /// </summary>
        private GCIRequestCreationService() { }

        /// <summary>
        /// Method to create request data of type GCIRequestType.GetSegmentSize
        /// </summary>
        /// <param name="requestType">request type.</param>
        /// <returns>ReadData with Request data and Read Size.</returns>
        private static ReadData createRequestDataForSegmentSize(GCIRequestType requestType)
        {
            byte[] buffer = null;

            try
            {
                // Segment-size requests carry no indices, data types or payload, so every optional
                // argument is null.
                GciRequest gciRequest = new GciRequest(requestType, null, null, null, CommunicationService.TRANS_ACTION_ID, null);
                buffer = gciRequest.GetGCIRequestAsBytes();
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }

            // On failure the buffer stays null, and the default 28-byte reply size is still
            // returned.
            return new ReadData(buffer);
        }

        /// <summary>
        /// Method to create GCI read request data.
        /// </summary>
        /// <param name="requestType">GCIRequestType.</param>
        /// <param name="parameterlist">List of Parameters.</param>
        /// <returns>ReadData which holds GCI request data and its size.</returns>
        private static ReadData createRequestDataForReadSingleParam(GCIRequestType requestType, GCIParameterBase[] parameterlist)
        {
            byte[] requestData = null;
            // 28 bytes is the reply size for numeric types; string types add 128 below.
            int responseSize = 28;

            int[] part1 = null;
            int[] part2 = null;

            GCIParameterBase parameter = null;

            try
            {
                part1 = new int[1];
                part2 = new int[1];
                // Only the first entry is used. A null or empty list throws here and is caught
                // below, which leaves requestData null.
                parameter = parameterlist[0];

                if (parameter != null)
                {

                    var parameterSplit = parameter.Address.Split(':');
                    // An address that does not split into exactly two parts leaves both indices at
                    // 0, and the request is still built with them.
                    if (parameterSplit.Length == 2)
                    {
                        // For the address "1A:3", this gives part1[0] = 26 (read as hexadecimal)
                        // and part2[0] = 3 (read as decimal).
                        parseIndexParts(parameterSplit, out part1[0], out part2[0]);
                    }

                    GCIParameterDataType[] dataTypes = new GCIParameterDataType[] { parameter.ParamDataType };
                    GciRequest gciRequest = new GciRequest(requestType, part1, part2, dataTypes, CommunicationService.TRANS_ACTION_ID, null);
                    requestData = gciRequest.GetGCIRequestAsBytes();

                    // A VISIBLE_STRING or OCTET_STRING read expects 28 + 128 = 156 reply bytes.
                    if ((parameter.ParamDataType == GCIParameterDataType.VISIBLE_STRING)
                        || (parameter.ParamDataType == GCIParameterDataType.OCTET_STRING))
                    {
                        responseSize += 128;
                    }
                   
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }

            return new ReadData(requestData,responseSize);
        }

        /// <summary>
        /// Common method to parse the multi slave address
        /// </summary>
        /// <param name="parameterSplit">string array</param>
        /// <param name="part1">int</param>
        /// <param name="part2">int</param>
        private static void parseIndexParts(string[] parameterSplit, out int part1, out int part2 )
        {

            //parameter.Address.Split(':') '0' in second index is not converted to some numerical value, do not know why. so used below 
            //code to remove the leading '0'.
            while (parameterSplit[0].StartsWith("0", StringComparison.CurrentCultureIgnoreCase) && !parameterSplit[0].Equals("0"))
            {
                // Each pass drops one leading zero but stops at a lone "0", so "00A" becomes "A"
                // and "000" becomes "0". The trimmed strings are written back into the caller's
                // array.
                parameterSplit[0] = parameterSplit[0].Substring(1);
            }

            // The first part is read as hexadecimal; with base 16, Convert.ToInt32 accepts the
            // "0x" prefix. For example, "A" gives 10, and non-hex text throws FormatException to
            // the calling builder.
            part1 = Convert.ToInt32("0x" + parameterSplit[0], 16);

            while (parameterSplit[1].StartsWith("0", StringComparison.CurrentCultureIgnoreCase) && !parameterSplit[1].Equals("0"))
             {
                  parameterSplit[1] = parameterSplit[1].Substring(1);
             }
             // The second part is read as decimal, so "007" gives 7. "0A" is trimmed to "A", which
             // then throws.
             part2 = Convert.ToInt32(parameterSplit[1]);
            
        }

        /// <summary>
        /// Method to create GCI read block request data.
        /// </summary>
        /// <param name="requestType">GCIRequestType.</param>
        /// <param name="parameterlist">List of Parameters.</param>
        /// <returns>ReadData which holds GCI request data and its size.</returns>
        private static ReadData createRequestDataForReadBlockParam(GCIRequestType requestType, GCIParameterBase[] parameterlist)
        {
            byte[] buffer = null;

            int[] param1 = null;
            int[] param2 = null;

            int readSize = 28;
            int[] part1 = null;
            int[] part2 = null;

            try
            {
                // The index arrays are sized to the whole list, so each position lines up with its
                // parameterlist entry, including null entries.
                part1 = new int[parameterlist.Length];
                part2 = new int[parameterlist.Length];

                for (int count = 0; count < parameterlist.Length; count++)
                {

                    // Null entries and entries without an address are sent as the pair 0:0 rather
                    // than skipped. A malformed address also stays 0:0 because new int arrays
                    // start zeroed.
                    if (parameterlist[count] != null && parameterlist[count].Address != null)
                    {
                        var parameterSplit = parameterlist[count].Address.Split(':');
                        if (parameterSplit.Length == 2)
                        {
                            parseIndexParts(parameterSplit, out part1[count], out part2[count]);
                        }
                    }
                    else
                    {
                        part1[count] = 0;
                        part2[count] = 0;
                    }
                }

                // param1 and param2 are separate copies returned in ReadData, while part1 and
                // part2 go into the request itself.
                param1 = new int[parameterlist.Length];
                param2 = new int[parameterlist.Length];

                for (int count = 0; count < part1.Length; count++)
                    {
                        param1[count] = part1[count];
                        param2[count] = part2[count];
                    }                

                // Block reads pass no data types, unlike single reads.
                GciRequest gciRequest = new GciRequest(requestType, part1, part2, null, CommunicationService.TRANS_ACTION_ID, null);

                buffer = gciRequest.GetGCIRequestAsBytes();
                // Each entry adds 8 reply bytes, so three entries give 28 + 24 = 52. This runs
                // only after serialisation succeeds, so a failure keeps 28.
                readSize += 8 * part1.Length;
            }
            catch (Exception e)
            {
                // A null list throws on Length before anything is assigned, which returns a null
                // buffer, size 28 and null index arrays.
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }

            return new ReadData(buffer, readSize, param1, param2);
        }

        /// <summary>
        /// Method to create GCI write request data.
        /// </summary>
        /// <param name="requestType">GCIRequestType.</param>
        /// <param name="parameterlist">List of Parameters.</param>
        /// <returns>ReadData which holds GCI request data and its size.</returns>
        private static ReadData createRequestDataForWriteSingleParam(GCIRequestType requestType, GCIParameterBase[] parameterlist)
        {
            byte[] requestData = null;
            int responseSize = 28; //For float/int/uint/ulong/long

            int[] part1 = null;
            int[] part2 = null;

            GCIParameterBase parameter = null;

            try
            {
                part1 = new int[1];
                part2 = new int[1];
                // As with single reads, only the first list entry is written.
                parameter = parameterlist[0];

                if (parameter != null)
                {

                    var parameterSplit = parameter.Address.Split(':');
                    // Unlike single reads, a write is built only when the address splits into
                    // exactly two parts; otherwise requestData stays null.
                    if (parameterSplit.Length == 2)
                    {
                        parseIndexParts(parameterSplit, out part1[0], out part2[0]);
                    
                        // The payload array has one slot per list entry, but only slot 0 is
                        // filled. The list length is also passed as the starting size for the
                        // value bytes.
                        byte[][] requestDataBase = new byte[parameterlist.Length][];
                        // The cast throws for a parameter that is not a GCIWriteParameter, and an
                        // unparsable value is rethrown by getWriteByteArray. Both end in the catch
                        // below with requestData null.
                        requestDataBase[0] = getWriteByteArray((GCIWriteParameter)parameter, parameterlist.Length);

                        if (requestDataBase[0] != null)
                        {
                            GCIParameterDataType[] dataTypes = new GCIParameterDataType[] { parameter.ParamDataType };
                            GciRequest gciRequest = new GciRequest(requestType, part1, part2, dataTypes, CommunicationService.TRANS_ACTION_ID, requestDataBase);
                            requestData = gciRequest.GetGCIRequestAsBytes();

                            if ((parameter.ParamDataType == GCIParameterDataType.VISIBLE_STRING)
                                || (parameter.ParamDataType == GCIParameterDataType.OCTET_STRING))
                            {
                                // String writes expect 28 + 128 = 156 reply bytes; numeric writes
                                // expect 28.
                                responseSize += 128;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }

            return new ReadData(requestData, responseSize);
        }


        /// <summary>
        /// Method to create GCI write request data.
        /// </summary>
        /// <param name="requestType">GCIRequestType.</param>
        /// <param name="parameterlist">List of Parameters.</param>
        /// <returns>ReadData which holds GCI request data and its size.</returns>
        private static ReadData createRequestDataForWriteBlockParam(GCIRequestType requestType, GCIParameterBase[] parameterlist)
        {
            byte[] buffer = null;

            int[] param1 = null;
            int[] param2 = null;

            int writeSize = 28;
            int[] part1 = null;
            int[] part2 = null;

            try
            {
                part1 = new int[parameterlist.Length];
                part2 = new int[parameterlist.Length];
     
                GCIParameterDataType[] dataTypes = new GCIParameterDataType[parameterlist.Length];
                string[][] parameterData = new string[parameterlist.Length][];
                byte[][] requestData = new byte[parameterlist.Length][];

                for (int count = 0; count < parameterlist.Length; count++)
                {
                    // Entries that are null, lack an address or have a malformed address keep
                    // index pair 0:0, the default data type and a null payload, yet still take a
                    // slot in the request.
                    if (parameterlist[count] != null && parameterlist[count].Address != null)
                    {
                        
                        parameterData[count] = parameterlist[count].Address.Split(':');
                        if (parameterData[count].Length == 2)
                        {
                            parseIndexParts(parameterData[count], out part1[count], out part2[count]);
                            dataTypes[count] = parameterlist[count].ParamDataType;
                            // One unparsable value throws out of the loop, which abandons the
                            // whole block request and leaves buffer null.
                            requestData[count] = getWriteByteArray((GCIWriteParameter)parameterlist[count], parameterlist.Length);
                        }
                    }
                }

                param1 = new int[parameterlist.Length];
                param2 = new int[parameterlist.Length];

                for (int count = 0; count < part1.Length; count++)
                {
                    param1[count] = part1[count];
                    param2[count] = part2[count];
                }
                GciRequest gciRequest = new GciRequest(requestType, part1, part2, dataTypes, CommunicationService.TRANS_ACTION_ID, requestData);
                buffer = gciRequest.GetGCIRequestAsBytes();
                // Sizing matches block reads, 28 plus 8 per entry, so two entries give 44.
                writeSize += 8 * part1.Length;
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION,e.Message);
            }

            return new ReadData(buffer, writeSize, param1,param2);
        }

        /// <summary>
        /// Method to create request data of type GCIRequestType.GetFileSize
        /// </summary>
        /// <param name="requestType">request type.</param>
        /// <param name="fileName">File Name.</param>
        /// <returns>ReadData with Request data and Read Size.</returns>
        private static ReadData createRequestDataForGetFileSize(GCIRequestType requestType, string fileName)
        {     
            byte[] buffer = null;

            try
            {
                // The object initializer sets FileName before GetGCIRequestAsBytes reads it.
                GciRequest gciRequest = new GciRequest(requestType, null, null, null, CommunicationService.TRANS_ACTION_ID, null)
                {
                    FileName = fileName
                };
                buffer = gciRequest.GetGCIRequestAsBytes();
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }

            return new ReadData(buffer);
        }

        /// <summary>
        /// Method to create request data of type GCIRequestType.OpenFile
        /// </summary>
        /// <param name="requestType">request type.</param>
        /// <param name="fileName">File Name.</param>
        /// <param name="mode">File Mode.</param>
        /// <returns>ReadData with Request data and Read Size.</returns>
        private static ReadData createRequestDataForOpenFile(GCIRequestType requestType, string fileName, string mode)
        {
            byte[] buffer = null;

            try
            {
                // The file name and mode text are copied from the caller unchanged.
                GciRequest gciRequest = new GciRequest(requestType, null, null, null, CommunicationService.TRANS_ACTION_ID, null)
                {
                    FileName = fileName,
                    Mode = mode
                };

                buffer = gciRequest.GetGCIRequestAsBytes();
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }

            return new ReadData(buffer);
        }

        /// <summary>
        /// Method to create request data of type GCIRequestType.ReadFile
        /// </summary>
        /// <param name="requestType">request type.</param>
        /// <param name="fileHandle">File Handle.</param>
        /// <param name="offset">offset to read file.</param>
        /// <param name="length">size of file to read.</param>
        /// <returns>ReadData with Request data and Read Size.</returns>
        private static ReadData createRequestDataForReadFile(GCIRequestType requestType, int fileHandle , int offset, int length)
        {
            byte[] buffer = null;

            try
            {
                // Offset and length select the segment; all three values must be set before
                // serialisation, which the initializer ensures.
                GciRequest gciRequest = new GciRequest(requestType, null, null, null, CommunicationService.TRANS_ACTION_ID, null)
                {
                    FileHandle = fileHandle,
                    SegmentOffset = offset,
                    SegmentLength = length
                };
                buffer = gciRequest.GetGCIRequestAsBytes();
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }

            // The reply holds 28 bytes plus the requested segment, so a length of 512 expects 540
            // bytes. This size is set even when buffer is null.
            return new ReadData(buffer)
            {
                ReadBlockData = 28 + length
            };
        }

        private static ReadData createRequestDataForCloseFile(GCIRequestType requestType, int fileHandle)
        {
            byte[] buffer = null;

            try
            {
                // Only the handle is carried, and the reply size stays at the default 28.
                GciRequest gciRequest = new GciRequest(requestType, null, null, null, CommunicationService.TRANS_ACTION_ID, null)
                {
                    FileHandle = fileHandle
                };

                buffer = gciRequest.GetGCIRequestAsBytes();
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }

            return new ReadData(buffer);
        }

        /// <summary>
        /// Method to create write request data
        /// </summary>
        /// <param name="parameter">GCIWriteParameter</param>
        /// <param name="paramerterLength"></param>
        /// <returns>Byte array</returns>
        private static byte[] getWriteByteArray(GCIWriteParameter parameter, int paramerterLength)
        {
            // Starts as a zero-filled array of the given length, which is what the data types with
            // no conversion below return.
            byte[] finalBytes = new byte[paramerterLength];
            string writeData = string.Empty;

            try
            {
                GCIParameterDataType paramType = parameter.ParamDataType;
                switch (paramType)
                {
                    case GCIParameterDataType.FLOAT_32:
                        // The float is returned in an 8-byte array. Its first four bytes come from
                        // FloatToByteArray and its last four stay zero.
                        byte[] result = new byte[8];
                        byte[] floatBytes = new byte[8];
                        floatBytes = CommonUtility.FloatToByteArray(float.Parse(parameter.WriteData.ToString()));
                        result[0] = floatBytes[0];
                        result[1] = floatBytes[1];
                        result[2] = floatBytes[2];
                        result[3] = floatBytes[3];
                        finalBytes = result;
                        break;

                    case GCIParameterDataType.VISIBLE_STRING:
                        writeData = parameter.WriteData.ToString();
                        // ISO-8859-1 maps each character to a single byte.
                        finalBytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(writeData);
                        break;

                    case GCIParameterDataType.OCTET_STRING:
                        writeData = parameter.WriteData.ToString();
                        // The value is given as hex text and converted to raw bytes.
                        finalBytes = CommonUtility.GetByteArrayFromHexString(writeData);
                        break;

                    case GCIParameterDataType.INTEGER_8:
                    case GCIParameterDataType.BOOLEAN:
                        finalBytes = CommonUtility.IntegerToByteArray((int)Convert.ToDouble(parameter.WriteData.ToString()), 8);
                        break;

                    case GCIParameterDataType.INTEGER_16:
                        finalBytes = CommonUtility.IntegerToByteArray((short)Convert.ToDouble(parameter.WriteData.ToString()), 16);
                        break;

                    case GCIParameterDataType.INTEGER_32:
                        finalBytes = CommonUtility.IntegerToByteArray((int)Convert.ToDouble(parameter.WriteData.ToString()), 32);
                        break;

                    case GCIParameterDataType.INTEGER_64:
                        // 64-bit values use long.Parse, so text with a fractional part throws here
                        // instead of being truncated.
                        finalBytes = CommonUtility.LongToByteArray(long.Parse(parameter.WriteData.ToString()));
                        break;

                    case GCIParameterDataType.UNSIGNED_8:
                        finalBytes = CommonUtility.IntegerToByteArray((int)Convert.ToDouble(parameter.WriteData.ToString()), 8);
                        break;

                    case GCIParameterDataType.UNSIGNED_16:
                        finalBytes = CommonUtility.IntegerToByteArray((ushort)Convert.ToDouble(parameter.WriteData.ToString()), 16);
                        break;

                    case GCIParameterDataType.UNSIGNED_32:
                        // The uint value is widened to long before conversion.
                        finalBytes = CommonUtility.LongToByteArray((uint)Convert.ToDouble(parameter.WriteData.ToString()));
                        break;

                    case GCIParameterDataType.UNSIGNED_64:
                        // In the default unchecked context, values above long.MaxValue keep their
                        // bit pattern and become negative longs before conversion.
                        finalBytes = CommonUtility.LongToByteArray((long)ulong.Parse(parameter.WriteData.ToString()));
                        break;

                    case GCIParameterDataType.FLOATING_POINT:
                        // These types leave finalBytes as the zero-filled starting array, so a
                        // single-entry write sends one zero byte.
                        break;

                    case GCIParameterDataType.BITFIELD_8:
                        break;

                    case GCIParameterDataType.BITFIELD_16:
                        break;

                    case GCIParameterDataType.BITFIELD_32:
                        break;

                    case GCIParameterDataType.FIXPOINT_16:
                        break;

                    case GCIParameterDataType.FIXPOINT_32:
                        break;

                    default:
                        // Any other type is sent as the UTF-8 bytes of its text.
                        finalBytes = Encoding.UTF8.GetBytes(parameter.WriteData.ToString());
                        break;
                }
            }
            catch (Exception e)
            {
                // A parse failure is logged and passed on to the caller, so no request is built
                // with that value.
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
                throw;
            }

            return finalBytes;
        }

        /// <summary>
        /// Method to create GCI request data.
        /// </summary>
        /// <param name="requestType">GCIRequestType.</param>
        /// <param name="parameterlist">List of parameters.</param>
        /// <param name="fileModel">File details.</param>
        /// <returns>ReadData which holds GCI request data and its size.</returns>
        public static ReadData CreateGCIRequest(GCIRequestType requestType, GCIParameterBase[] parameterlist, GCIFileModel fileModel)
        {
            // Returned unchanged, with null data and size 28, for request types the switch does
            // not handle.
            ReadData requestData = new ReadData();
            try
            {
                switch (requestType)
                {
                    case GCIRequestType.GetSegmentSize:
                        requestData = createRequestDataForSegmentSize(requestType);
                        break;

                    case GCIRequestType.ReadParameter:
                        requestData = createRequestDataForReadSingleParam(requestType, parameterlist);
                        break;

                    case GCIRequestType.ReadBlockParameter:
                        requestData = createRequestDataForReadBlockParam(requestType, parameterlist);
                        break;

                    case GCIRequestType.WriteParameter:
                        requestData = createRequestDataForWriteSingleParam(requestType, parameterlist);
                        break;

                    case GCIRequestType.WriteBlockParameter:
                        requestData = createRequestDataForWriteBlockParam(requestType, parameterlist);
                        break;

                    case GCIRequestType.GetFileSize:
                        // File requests read fileModel, so a null fileModel throws here and is
                        // caught below, returning the default ReadData.
                        requestData = createRequestDataForGetFileSize(requestType, fileModel.FileName);
                        break;

                    case GCIRequestType.OpenFile:
                        requestData = createRequestDataForOpenFile(requestType, fileModel.FileName, fileModel.Mode);
                        break;

                    case GCIRequestType.ReadFile:
                        requestData = createRequestDataForReadFile(requestType, fileModel.FileHandle, fileModel.SegmentOffset, fileModel.SegmentLength);
                        break;

                    case GCIRequestType.CloseFile:
                        requestData = createRequestDataForCloseFile(requestType, fileModel.FileHandle);
                        break;
                }
            }
            catch (Exception e)
            {
                // The builders catch their own exceptions, so this catch mainly handles a missing
                // fileModel.
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
            return requestData;
        }
    }
}
