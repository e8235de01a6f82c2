/*
 * Decodes reply packets from a net controller into typed results, choosing the decoding by the
 * kind of request that produced the reply. ParseGCIResponse is the only public entry point: it
 * skips null replies, hands the bytes to a private method chosen by GCIRequestType, and converts
 * that result to the caller's T. The reply parsers first run isErrorResponse on the header, then
 * read fields at fixed offsets and use CommonUtility to turn bytes into decimal, float or hex
 * text. Block reads match each reply slot against the requested address arrays to find its data
 * type. Failures are logged, not thrown, and show up as -1, null, an empty string or default(T);
 * all members are static and share no state.
 */
using System;
using System.Collections.Generic;
using System.Text;

using SmartKeyPad.Util;
using SmartKeyPad.Model;

namespace SmartKeyPad.Service
{
    /// <summary>
    /// Provide GCI response parsing service.
    /// </summary>
    public class GCIResponseParserService
    {
        #region Private Constructor

        /// <summary>
        /// Private so the class is never instantiated; every member is static and nothing is kept
        /// between calls.
        /// </summary>
        private GCIResponseParserService() { }
        #endregion Private Constructor

        #region Private Methods

        /// <summary>
        /// This method helps in getting parameter index for send request.
        /// </summary>
        /// <param name="address">Address.</param>
        /// <param name="subAddress">Address.</param> 
        /// <param name="addressPart1">Array holding address.</param>
        /// <param name="addressPart2">Array holding address.</param> 
        /// <returns>integer</returns>
        private static int getIndexOfAddress(string address, string subAddress, int[] addressPart1, int[] addressPart2)
        {
            int index = -1;

            // A linear search for the first slot whose part1 and part2 values, as decimal text,
            // equal the given strings, so later duplicates are never reached and -1 means no
            // match. addressPart2 is indexed with the same i, so it must be at least as long as
            // addressPart1.
            for (int i = 0; i < addressPart1.Length; i++)
            {
                // The match is textual, so the strings decoded from the reply must have the same
                // form as int.ToString, e.g. "5" rather than "05".
                if (addressPart1[i].ToString().Equals(address) && addressPart2[i].ToString().Equals(subAddress))
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// This method returns whether response is error of not.
        /// </summary>
        /// <param name="responseData">responseData</param>       
        /// <returns>True if response is error otherwise false</returns>
        private static bool isErrorResponse(byte[] responseData)
        {
            bool result = false;
            try
            {
                // Error Code
                byte[] errorCode = null;
                // A reply of ten bytes or fewer has no error-code field, so the code counts as
                // zero and byte 2 alone decides.
                if (responseData.Length > 9)
                {
                    errorCode = new byte[] { responseData[8], responseData[9] };
                }
                else
                {
                    errorCode = new byte[2];
                }
                // parse error code
                int errCode = int.Parse(CommonUtility.ByteArrayToUnSignedIntString(errorCode, false, AppConstants.INTEGER_TYPE_INTEGER16));

                // if error code is non zero then there is some error in response
                if (errCode != 0)
                {
                    result = true;
                }
                else
                {
                    // check response, negative response device is not able to understand this request
                    int nr = responseData[2] & 0x80;

                    // A reply counts as good only when bit 0x80 of byte 2 is set and bit 0x40 is
                    // clear: 0x80 passes, while 0xC0 (0x40 also set) and 0x00 (0x80 missing) both
                    // mark an error.
                    int ns = responseData[2] & 0x40;
                    
                    // if negative response then some error has occurred during processing of this request
                    if (nr != 0x80)
                    {
                        result = true;
                    }
                    else if (ns == 0x40)   // Negative response protocol
                    {
                        result = true;
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure is treated as an error and is not passed up, so callers only ever
                // see true or false. An example is a reply shorter than three bytes, which throws
                // IndexOutOfRangeException on byte 2.
                result = true;
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message, "isErrorResponse");    
            }
            return result;
        }

        /// <summary>
        /// This method parse response of GCI packet.
        /// </summary>
        /// <param name="responseData">Data received from net controller.</param>
        /// <returns>integer</returns>
        private static int parseSegmentSizeData(byte[] responseData)
        {
            // Segment-size and open-file replies share one layout, so both delegate to parseData.
            return parseData(responseData);
        }

        /// <summary>
        /// This method parse response of GCI packet.
        /// </summary>
        /// <param name="responseData">Data received from net controller.</param> 
        /// <returns>integer</returns>
        private static int parseOpenFileData(byte[] responseData)
        {
            return parseData(responseData);
        }

        /// <summary>
        /// This method parse response of GCI packet.
        /// </summary>
        /// <param name="responseData">Data received from net controller.</param>
        /// <returns>integer</returns>
        private static int parseData(byte[] responseData)
        {
            // -1 is returned for an error reply or when an exception is logged, such as a reply
            // too short for the four indexed bytes.
            int result = -1;
            try
            {
                if (!isErrorResponse(responseData))
                {
                    string data = CommonUtility.ByteArrayToUnSignedIntString(
                        new byte[]{responseData[AppConstants.INTEGER_TWENTHY],
                       responseData[AppConstants.INTEGER_TWENTONE],
                       responseData[AppConstants.INTEGER_TWENTTWO],
                       responseData[AppConstants.INTEGER_TWENTTHREE]}, false, 32);

                    // integer conversion
                    if (!string.IsNullOrEmpty(data))
                    {
                        // TryParse writes 0 into result when it fails. So a non-empty string that
                        // is not a valid int, such as an unsigned 32-bit value above int.MaxValue
                        // like 4294967295, gives 0 rather than -1.
                        int.TryParse(data, out result);
                    }
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message, "parseData");
            }
            return result;
        }

        /// <summary>
        /// This method parse response of GCI packet.
        /// </summary>
        /// <param name="responseData">Data received from net controller.</param>
        /// <returns>integer</returns>
        private static int parseFileSizeData(byte[] responseData)
        {
            // Works like parseData, but the four value bytes come from the offsets named
            // INTEGER_SIXTEEN to INTEGER_NINTEEN.
            int result = -1;
            try
            {
                if (!isErrorResponse(responseData))
                {
                    string data = CommonUtility.ByteArrayToUnSignedIntString(
                        new byte[]{responseData[AppConstants.INTEGER_SIXTEEN], 
                       responseData[AppConstants.INTEGER_SEVENTEEN],
                       responseData[AppConstants.INTEGER_EIGHTEEN],
                       responseData[AppConstants.INTEGER_NINTEEN]}, false, 32);

                    // integer conversion                    
                    if (!string.IsNullOrEmpty(data))
                    {
                        // As in parseData, a failed TryParse leaves 0, not -1.
                        int.TryParse(data, out result);
                    }
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message, "parseFileSizeData");
            }
            return result;
        }

        /// <summary>
        /// This method parse response of GCI packet.
        /// </summary>
        /// <param name="responseData">Data received from net controller.</param>
        /// <param name="length">Length of file data.</param>
        /// <returns>byte array</returns>
        private static byte[] parseReadFileData(byte[] responseData, int length)
        {
            // The buffer is sized before the try, so a negative length throws out of this method
            // and ParseGCIResponse then returns default(T). With the default length of 0, only a
            // reply of exactly 28 bytes passes, and it yields an empty array.
            byte[] result = new byte[length];
            try
            {
                if (!isErrorResponse(responseData))
                {
                    // File content starts at offset 28, and the reply must be exactly 28 + length
                    // bytes long. For length 100 that is 128 bytes. In every other case, including
                    // an error reply, the caller gets null.
                    if (responseData.Length == 28 + length)
                    {
                        for (int i = 0; i < length; i++)
                        {
                            result[i] = responseData[28 + i];
                        }
                    }
                    else
                    {
                        result = null;
                    }
                }
                else
                {
                    result = null;
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message, "parseReadFileData");
            }
            return result;
        }

        /// <summary>
        /// This method parse response of GCI packet.
        /// </summary>
        /// <param name="responseData">Data received from net controller.</param>
        /// <returns>bool</returns>
        private static bool parseCloseFileData(byte[] responseData)
        {
            bool result = false;
            try
            {
                if (!isErrorResponse(responseData))
                {
                    result = false;
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message, "parseCloseFileData");
                // A logged exception is reported to the caller as true, the same sense
                // isErrorResponse uses for an error.
                result = true;
            }
            return result;
        }

        /// <summary>
        /// This method convert received data in specific format
        /// </summary>
        /// <param name="data">Data which need to parse.</param>
        /// <param name="paramDataType">Type of parameter.</param>
        /// <returns>Parsed string.</returns>
        private static string getParsedReadData(byte[] data, GCIParameterDataType paramDataType)
        {
            // Holds the decoded text for fixed-width numeric types. It stays empty when decoding
            // throws, and the exception is logged.
            string parsedData = string.Empty;
            try
            {
                switch (paramDataType)
                {
                    case GCIParameterDataType.INTEGER_8:
                        parsedData = CommonUtility.ByteArrayToSignedIntString(data, AppConstants.INTEGER_TYPE_INTEGER8);
                        break;
                    // BOOLEAN is decoded as a signed 8-bit integer, so the caller gets numeric
                    // text, not a true/false word.
                    case GCIParameterDataType.BOOLEAN:
                        parsedData = CommonUtility.ByteArrayToSignedIntString(data, AppConstants.INTEGER_TYPE_INTEGER8);
                        break;
                    case GCIParameterDataType.INTEGER_16:
                        parsedData = CommonUtility.ByteArrayToSignedIntString(data, AppConstants.INTEGER_TYPE_INTEGER16);
                        break;
                    case GCIParameterDataType.INTEGER_32:
                        parsedData = CommonUtility.ByteArrayToSignedIntString(data, AppConstants.INTEGER_TYPE_INTEGER32);
                        break;
                    case GCIParameterDataType.INTEGER_64:
                        parsedData = CommonUtility.ByteArrayToSignedIntString(data, AppConstants.INTEGER_TYPE_INTEGER64);
                        break;
                    case GCIParameterDataType.UNSIGNED_8:
                        parsedData = CommonUtility.ByteArrayToUnSignedIntString(data, false, AppConstants.INTEGER_TYPE_INTEGER8);
                        break;
                    case GCIParameterDataType.UNSIGNED_16:
                        parsedData = CommonUtility.ByteArrayToUnSignedIntString(data, false, AppConstants.INTEGER_TYPE_INTEGER16);
                        break;
                    case GCIParameterDataType.UNSIGNED_32:
                        parsedData = CommonUtility.ByteArrayToUnSignedIntString(data, false, AppConstants.INTEGER_TYPE_INTEGER32);
                        break;
                    case GCIParameterDataType.UNSIGNED_64:
                        parsedData = CommonUtility.ByteArrayToUnSignedIntString(data, false, AppConstants.INTEGER_TYPE_INTEGER64);
                        break;
                    // Bitfields are shown as unsigned integers of the matching width.
                    case GCIParameterDataType.BITFIELD_8:
                        parsedData = CommonUtility.ByteArrayToUnSignedIntString(data, false, AppConstants.INTEGER_TYPE_INTEGER8);
                        break;
                    case GCIParameterDataType.BITFIELD_16:
                        parsedData = CommonUtility.ByteArrayToUnSignedIntString(data, false, AppConstants.INTEGER_TYPE_INTEGER16);
                        break;
                    case GCIParameterDataType.BITFIELD_32:
                        parsedData = CommonUtility.ByteArrayToUnSignedIntString(data, false, AppConstants.INTEGER_TYPE_INTEGER32);
                        break;
                    case GCIParameterDataType.FLOAT_32:
                        parsedData = CommonUtility.ByteArrayToFloatString(data);
                        break;
                    // Both string types leave the result empty here. parseReadParamData decodes
                    // them itself from offset 28, while block reads of these types get an empty
                    // string.
                    case GCIParameterDataType.VISIBLE_STRING:
                        break;
                    case GCIParameterDataType.OCTET_STRING:
                        break;
                    default:
                        // Types without a case above become the hex text of every byte passed in.
                        parsedData = CommonUtility.GetHexStringFromByteArray(data);
                        break;
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message, "getParsedReadData");

            }
            return parsedData;
        }

        /// <summary>
        /// This method parse response of GCI packet.
        /// </summary>
        /// <param name="responseData">Data received from net controller.</param>
        /// <param name="paramDataType">Data type of parameter.</param>
        /// <param name="parameterSize">Length of string.</param>
        /// <returns>string</returns>
        private static string parseReadParamData(byte[] responseData, GCIParameterDataType paramDataType, int parameterSize)
        {
            // An error reply or any exception yields an empty string, not null.
            string result = string.Empty;
            try
            {
                if (!isErrorResponse(responseData))
                {
                    // These eight bytes, at the offsets named INTEGER_TWENTHY to
                    // INTEGER_TWENTSEVEN, are read before the type is checked. A reply too short
                    // for them throws and returns an empty string, even for string types.
                    byte[] data = new byte[]{responseData[AppConstants.INTEGER_TWENTHY],
                    responseData[AppConstants.INTEGER_TWENTONE],
                    responseData[AppConstants.INTEGER_TWENTTWO],
                    responseData[AppConstants.INTEGER_TWENTTHREE],
                    responseData[AppConstants.INTEGER_TWENTFOUR],
                    responseData[AppConstants.INTEGER_TWENTFIVE],
                    responseData[AppConstants.INTEGER_TWENTSIX], 
                    responseData[AppConstants.INTEGER_TWENTSEVEN]};

                    int finalLength = 0;

                    if (paramDataType == GCIParameterDataType.VISIBLE_STRING)
                    {
                        // A parameterSize of 0 means the rest of the reply after offset 28, so a
                        // 40-byte reply gives 12 bytes. A reply shorter than 28 bytes makes this
                        // negative, and the allocation throws into the catch.
                        finalLength = parameterSize == 0 ? (responseData.Length - 28) : parameterSize;
                        data = null;
                        data = new byte[finalLength];

                        int size = 0;
                        for (int i = 0; i < finalLength; i++)
                        {
                            // Positions past the end of the reply stay zero; with parameterSize 10
                            // and a 32-byte reply, only 4 bytes are copied.
                            if (responseData.Length > (28 + i))
                            {
                                data[i] = responseData[28 + i];

                                // size counts the bytes before the first zero, and then the first
                                // size bytes are copied. For the bytes 'A', 0, 'B' that gives size 1
                                // and the copied byte 'A'.
                                if (data[i] != 0 && size == i)
                                {
                                    size++;
                                }
                            }
                        }

                        byte[] finalData = new byte[size];

                        for (int j = 0; j < size; j++)
                        {
                            finalData[j] = data[j];
                        }

                        // Only the bytes before the first zero are decoded, with the encoding
                        // named by AppConstants.ENCODEING_TYPE_ISO88591.
                        result = Encoding.GetEncoding(AppConstants.ENCODEING_TYPE_ISO88591).GetString(finalData, 0, finalData.Length);
                    }
                    else if (paramDataType == GCIParameterDataType.OCTET_STRING)
                    {
                        // With no size given, the length falls back to the INTEGER_NINTEEN
                        // constant. Bytes missing from the reply stay zero and, unlike the string
                        // case, zeros are kept in the hex output.
                        finalLength = parameterSize == 0 ? (AppConstants.INTEGER_NINTEEN) : parameterSize;
                        data = null;
                        data = new byte[finalLength];

                        for (int i = 0; i < finalLength; i++)
                        {
                            if (responseData.Length > (28 + i))
                            {
                                data[i] = responseData[28 + i];
                            }
                        }

                        result = CommonUtility.GetHexStringFromByteArray(data);
                    }
                    else
                    {
                        // Numeric types pass all eight bytes to getParsedReadData; how many are
                        // used depends on the width given to the CommonUtility converters.
                        result = getParsedReadData(data, paramDataType);
                    }
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message, "parseReadParamData");
            }
            return result;
        }

        /// <summary>
        /// This method parse response of GCI packet.
        /// </summary>
        /// <param name="responseData">Data received from net controller.</param> 
        /// <param name="part1">Contains part1 address.</param>
        /// <param name="part2">Contains part2 address.</param>
        /// <param name="ParamDataTypes">Contains data types of parameters.</param>
        /// <returns>List of string type</returns>
        private static List<string> parseReadParamBlockData(byte[] responseData, GCIParameterDataType[] ParamDataTypes, int[] part1, int[] part2)
        {
            // Null for an error reply; if an exception is thrown partway through the loop, the
            // entries collected so far are returned.
            List<string> result = null;
            try
            {
                if (!isErrorResponse(responseData))
                {
                    result = new List<string>();
                    // part1 sets how many reply slots are scanned. Each slot is INTEGER_EIGHT
                    // bytes from INTEGER_TWENTYEIGHT: a two-byte address, a one-byte sub-address,
                    // a one-byte per-parameter error code and four value bytes.
                    for (int i = 0; i < part1.Length; i++)
                    {
                        // 8 is size of single parameter read inside reply packet
                        int len = AppConstants.INTEGER_TWENTYEIGHT + ((i + 1) * AppConstants.INTEGER_EIGHT);

                        // A slot is read only if the reply holds all of it; for i = 2 the reply
                        // needs INTEGER_TWENTYEIGHT + 3 * INTEGER_EIGHT bytes. A shorter reply
                        // drops the remaining slots without notice.
                        if (responseData.Length >= len)
                        {
                            string address1 = CommonUtility.ByteArrayToUnSignedIntString(
                                new byte[] { responseData[AppConstants.INTEGER_TWENTYEIGHT + (i * AppConstants.INTEGER_EIGHT)], responseData[AppConstants.INTEGER_TWENTYNINE + (i * AppConstants.INTEGER_EIGHT)] }, false, AppConstants.INTEGER_TYPE_INTEGER16);
                            string address2 = CommonUtility.ByteArrayToUnSignedIntString(new byte[] { responseData[AppConstants.INTEGER_THIRTY + (i * AppConstants.INTEGER_EIGHT)] }, false, AppConstants.INTEGER_TYPE_INTEGER8);
                            string pErrCode = CommonUtility.ByteArrayToUnSignedIntString(new byte[] { responseData[AppConstants.INTEGER_THIRTYONE + (i * AppConstants.INTEGER_EIGHT)] }, false, AppConstants.INTEGER_TYPE_INTEGER8);

                            // The data type comes from the request slot whose address pair
                            // matches, not from position i, so the reply may list parameters in
                            // another order. A slot with no match is skipped, so the list can be
                            // shorter than part1, and its order follows the reply.
                            int index = getIndexOfAddress(address1, address2, part1, part2);

                            if (index >= 0)
                            {
                                // An entry whose error code equals INTEGER_ONETHIRTYTWO adds a
                                // null placeholder, so it still takes a place in the list.
                                if (!pErrCode.Equals(AppConstants.INTEGER_ONETHIRTYTWO.ToString()))
                                {
                                    byte[] data = new byte[]{
                            responseData[AppConstants.INTEGER_THIRTYTWO+(i*AppConstants.INTEGER_EIGHT)],
                            responseData[AppConstants.INTEGER_THIRTYTHREE+(i*AppConstants.INTEGER_EIGHT)],
                            responseData[AppConstants.INTEGER_THIRTYFOUR+(i*AppConstants.INTEGER_EIGHT)],
                            responseData[AppConstants.INTEGER_THIRTYFIVE+(i*AppConstants.INTEGER_EIGHT)]};

                                    result.Add(getParsedReadData(data, ParamDataTypes[index]));
                                }
                                else
                                {
                                    result.Add(null);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message, "parseReadParamBlockData");
            }
            return result;
        }


        /// <summary>
        /// This method parse response of GCI packet.
        /// </summary>
        /// <param name="responseData">Data received from net controller.</param> 
        /// <param name="part1">Contains part1 address.</param>        
        /// <returns>List of string type</returns>
        private static List<string> parseWriteParamBlockData(byte[] responseData, int[] part1)
        {
            List<string> result = null;
            try
            {
                if (!isErrorResponse(responseData))
                {
                    result = new List<string>();
                    // Slots follow the same layout as in parseReadParamBlockData, and the loop
                    // scans one slot per part1 entry.
                    for (int i = 0; i < part1.Length; i++)
                    {
                        // 8 is max size of single parameter read inside reply packet
                        int len = AppConstants.INTEGER_TWENTYEIGHT + ((i + 1) * AppConstants.INTEGER_EIGHT);

                        if (responseData.Length >= len)
                        {
                            // The two address bytes are rendered second byte first, then
                            // AppConstants.SPACE is removed, so for bytes 0x34 then 0x12 the hex
                            // of 0x12 comes before that of 0x34.
                            string pPath1 = CommonUtility.GetHexStringFromByteArray(new byte[] { responseData[AppConstants.INTEGER_TWENTYNINE + (i * AppConstants.INTEGER_EIGHT)], responseData[AppConstants.INTEGER_TWENTYEIGHT + (i * AppConstants.INTEGER_EIGHT)] }).Replace(AppConstants.SPACE, string.Empty);
                            string pPath2 = CommonUtility.ByteArrayToUnSignedIntString(new byte[] { responseData[AppConstants.INTEGER_THIRTY + (i * AppConstants.INTEGER_EIGHT)] }, false, AppConstants.INTEGER_TYPE_INTEGER8);
                            string pErrCode = CommonUtility.ByteArrayToUnSignedIntString(new byte[] { responseData[AppConstants.INTEGER_THIRTYONE + (i * AppConstants.INTEGER_EIGHT)] }, false, AppConstants.INTEGER_TYPE_INTEGER8);

                            // Only slots flagged with the INTEGER_ONETHIRTYTWO code are added, so
                            // the list names just those parameters, and an empty list means none
                            // was flagged.
                            if (pErrCode.Equals(AppConstants.INTEGER_ONETHIRTYTWO.ToString()))
                            {
                                result.Add("0x" + pPath1 + AppConstants.COLON + pPath2);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message, "parseWriteParamBlockData");
            }
            return result;
        }
        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// This method parse response of GCI packet.
        /// </summary>
        /// <typeparam name="T">Template type.</typeparam>
        /// <param name="requestType">Type of GCI request.</param>
        /// <param name="ParamDataTypes">ReadBlockParameter processing type.</param>
        /// <param name="parameterSize">Parameter size if any.</param>
        /// <param name="responseData">Data received from net controller.</param>
        /// <param name="part1">Contains part1 address.</param>
        /// <param name="part2">Contains part2 address.</param>
        /// <param name="length">Contains length.</param>
        /// <returns>Template type</returns>
        public static T ParseGCIResponse<T>(GCIRequestType requestType, GCIParameterDataType[] ParamDataTypes, int parameterSize, byte[] responseData, int[] part1, int[] part2, int length = AppConstants.INTEGER_CONSTANT_ZERO)
        {
            // default(T) is returned for a null reply, an unlisted request type or any exception,
            // which is logged.
            T result = default(T);

            try
            {
                if (responseData != null)
                {
                    switch (requestType)
                    {
                        case GCIRequestType.GetSegmentSize:
                            // Convert.ChangeType converts IConvertible results such as int and
                            // bool to T. List and byte-array results pass only when T is exactly
                            // their type; otherwise InvalidCastException lands in the catch and
                            // gives default(T). A null list or array becomes null.
                            result = (T)Convert.ChangeType(parseSegmentSizeData(responseData), typeof(T));
                            break;

                        case GCIRequestType.ReadParameter:
                            // Only the first entry of ParamDataTypes is used; a null or empty
                            // array throws, and the call returns default(T).
                            result = (T)Convert.ChangeType(parseReadParamData(responseData, ParamDataTypes[0], parameterSize), typeof(T));
                            break;

                        case GCIRequestType.ReadBlockParameter:
                            result = (T)Convert.ChangeType(parseReadParamBlockData(responseData, ParamDataTypes, part1, part2), typeof(T));
                            break;

                        case GCIRequestType.WriteParameter:
                            // The boolean is true when the reply is an error, so a successful
                            // write returns false.
                            result = (T)Convert.ChangeType(isErrorResponse(responseData), typeof(T));
                            break;

                        case GCIRequestType.WriteBlockParameter:
                            result = (T)Convert.ChangeType(parseWriteParamBlockData(responseData, part1), typeof(T));
                            break;

                        case GCIRequestType.GetFileSize:
                            result = (T)Convert.ChangeType(parseFileSizeData(responseData), typeof(T));
                            break;

                        case GCIRequestType.OpenFile:
                            result = (T)Convert.ChangeType(parseOpenFileData(responseData), typeof(T));
                            break;

                        case GCIRequestType.ReadFile:
                            // length must be the exact number of file bytes expected in this
                            // reply; it defaults to 0.
                            result = (T)Convert.ChangeType(parseReadFileData(responseData, length), typeof(T));
                            break;

                        case GCIRequestType.CloseFile:
                            result = (T)Convert.ChangeType(parseCloseFileData(responseData), typeof(T));
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message, "ParseGCIResponse");
            }
            return result;
        }
        #endregion Public Methods
    }
}
