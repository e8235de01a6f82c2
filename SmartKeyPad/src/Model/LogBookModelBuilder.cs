/*
 * Builds the i900 logbook list by having the drive export its log to a file, downloading that file
 * and decoding it. Build starts UploadLogFile without awaiting it and returns the collection as it
 * is at that moment, so one upload spans several Build calls. Each call advances the static
 * LogbookTransact state: InActive sends the export command, ExportInitiated polls until the drive
 * reports completion, ExportSuccess reads and parses the file, and ParseSuccess is reached once
 * entries exist. ReadLogFile checks the file header and CRC and fills items. Those items become
 * LogBookModel entries whose text ReplaceParameters and GetString complete from each entry's
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Globalization;
using SmartKeyPad.Model.Parser;
using SmartKeyPad.Service;
using SmartKeyPad.Util;
using Xamarin.Forms;
using System.IO;

namespace SmartKeyPad.Model
{
    public partial class LogBookModel : SmartKeyPadBaseModel
    {
        /// <summary>
        /// This class build the model for Log Book Hint for i900 SKA
        /// </summary>
        public class i900LogbookBuilder
        {
            /// <summary>
            /// Parameter 2022 takes logbook commands in its subindices: 36 starts an export, and
            /// reading 0 back from it is taken as the export being finished; 37 deletes the
            /// exported file.
            /// </summary>
            public const int CommandParameterNumber = 2022;
            public const UInt16 ExportLogFileCommand = 36;
            public const UInt16 ClearLogEntriesCommand = 15;
            public const UInt16 DeleteLogFileCommand = 37;
            /// <summary>
            /// The export command is tried at most four times (retries 0 to 3) before the state
            /// becomes ExportError.
            /// </summary>
            private const int MAX_FILE_EXPORT_RETRIES = 3;
            private i900LogbookBuilder()
			{

                // Registers Build under the "i900" key; this runs once, on the first read of
                // Instance.
                DriveService.DriveServiceInstance.RegisterModelBuilders<LogBookModel>("i900", Build);
            }
            private static i900LogbookBuilder instance = null;
            public static i900LogbookBuilder Instance
			{ 
				get
				{ 
					if (instance == null)
					{ 
						instance = new i900LogbookBuilder();
					} return instance;
				}
			}
            private static LogBookModel logBookModel = null;
            private static ObservableCollection<LogBookModel> logbookCollection = null;
            /// <summary>
            /// Initialized when the class is first used, so ConnectedDrive must already be set at
            /// that point; Build refreshes it on every call.
            /// </summary>
            private static IndexObjectList indexObjectList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;
            /// <summary>
            /// Path of the exported log file on the drive, passed to GetFileSize and ReadFile.
            /// </summary>
            private static string fileName = "/tmp/LogBook/Export/LogDataExport.bin";
            private static uint fileVersion = 0;
            private static uint logbookchecksum = 0;
            /// <summary>
            /// Decoded entries from file reads; cleared only when a new export starts.
            /// </summary>
            private static List<LogBookItem> items = null;
            /// <summary>
            /// Number of status polls made while the export is running.
            /// </summary>
            public static int transferInitiatedCount = 0;
            public static int transferFailedRetryCount = 0;
            /// <summary>
            /// Stops another Build call from starting a second file read while one is still
            /// awaiting the drive.
            /// </summary>
            private static bool isReadingInProgress = false;

            private static ObservableCollection<SmartKeyPadBaseModel> Build()
			{
                if (logBookModel == null)
                {
					logBookModel = new LogBookModel();
                    logbookCollection = new ObservableCollection<LogBookModel>();
                    items = new List<LogBookItem>();
                }
                //read logbook model
                try
                {
					indexObjectList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;
                    // Not awaited: Build returns at once with the current collection while the
                    // upload keeps running, and its results appear in the collections returned by
                    // later calls.
                    UploadLogFile();
                }
                catch (Exception) { }
                return new ObservableCollection<SmartKeyPadBaseModel>(logbookCollection);
            }
            /// <summary>
            /// This function uploads log file from drive
            /// </summary>
            /// <returns></returns>
            private static async Task<byte[]> UploadLogFile()
            {
                byte[] buffer = null;
                int fileSize = 0;
                try
				{
                    // A new export clears the previous entries, so the list stays empty until this
                    // upload has been parsed.
                    if (LogbookTransact == LogbookTransact.InActive)
					{
                        items.Clear();
                        logbookCollection.Clear();
						isReadingInProgress = false;
                        if (DriveService.DriveServiceInstance.GetIndexObjectSubObject(CommandParameterNumber + ":" + ExportLogFileCommand, indexObjectList) != null)
						{
							int retries = 0;
							bool result = false;
							if (!result)
							{
								while (!result)
								{
									if (retries > MAX_FILE_EXPORT_RETRIES)
									{
										LogbookTransact = LogbookTransact.ExportError;
										return null;
									}
									result = !await WriteValueForParameter<bool>(CommandParameterNumber.ToString(), ExportLogFileCommand.ToString(), 1, GCIParameterDataType.UNSIGNED_8);
									retries++;
								}
								if (result == true)
								{
									LogbookTransact = LogbookTransact.ExportInitiated;
								}
							}
						}
					}
                    if (LogbookTransact == LogbookTransact.ExportInitiated)
					{
                        // Each Build call makes one status read; 30 calls that do not read 0 end
                        // in ExportError. The counter is reset only when the export succeeds.
                        if (transferInitiatedCount < 30)
						{ 
							// The reply is read as a string and converted, so a non-numeric reply
							// throws and is handled by the catch below.
							if (Convert.ToInt32(DriveService.DriveServiceInstance.ReadValueOfParameter<string>(CommandParameterNumber + ":" + ExportLogFileCommand)) == 0)
							{
								LogbookTransact = LogbookTransact.ExportSuccess;
								transferInitiatedCount = 0;
							}
							else
							{
								transferInitiatedCount++;
								return null;
							}
						}
						else
						{
							LogbookTransact = LogbookTransact.ExportError;
                            return null;
						}
					}
                    if (LogbookTransact == LogbookTransact.ExportSuccess && !isReadingInProgress)
					{
                        isReadingInProgress = true;
                        // A size of zero or less leaves the state at ExportSuccess, so the next
                        // call repeats the read.
                        fileSize = await DriveCommunicationService.SharedInstance.GetFileSize(fileName);
                        if (fileSize <= 0)
                        {
                            isReadingInProgress = false;
                            return null;
                        }
						buffer = new byte[fileSize];
                        // The writer writes straight into buffer, so after ReadFile the file bytes
                        // are in buffer.
                        BinaryWriter writer1 = new BinaryWriter(new MemoryStream(buffer, true));
                            {
                                if (await DriveCommunicationService.SharedInstance.ReadFile(fileName, fileSize, writer1))
                                {
									isReadingInProgress = false;
									return null;
                                }
                                // Sent without awaiting, so decoding continues while the delete
                                // request is still in flight.
                                WriteValueForParameter<bool>(CommandParameterNumber.ToString(), DeleteLogFileCommand.ToString(), 1, GCIParameterDataType.UNSIGNED_8);	//Send delete log file command.
                                // ReadLogFile returns false on success; the entries are then shown
                                // highest entry number first.
                                if (!ReadLogFile(buffer) && items != null && items.Count > 0)
                                {
                                    items = items.OrderByDescending(x => x.EntryNumber).ToList();
                                    foreach (var data in items)
                                    {
                                        LogBookModel logBookMessage = new LogBookModel();
                                        logBookMessage.FailureCode = "Err_" + data.TextListId + "." + data.EventId;
                                        string failureReason = LocalisedString.TXT_UNKNOWN_EVENT;
                                        // Entry version 0 carries its message as UTF-8 text in the
                                        // first parameter; version 1 looks up a text template by
                                        // the "Err_list.event" key and fills in its placeholders.
                                        // Any other version keeps the unknown-event text.
                                        if (data.EntryVersion == 0) //V1FW
                                        {
                                            List<Parameter> Parameters = data.Parameters;
                                            if (Parameters.Count > 0)
                                            {
                                                failureReason = System.Text.Encoding.UTF8.GetString(Parameters[0].Value, 0, (int)Parameters[0].Length);
                                            }
                                        }
                                        else if(data.EntryVersion == 1) //V2FW
                                        {
                                           var failureSource = "Err_" + data.TextListId + "." + data.EventId;
                                           var errorObject = DriveService.DriveServiceInstance.GetErrorObjectFromRID(failureSource, DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.ErrorList);
                                            if (errorObject != null)
                                            {
                                                failureReason = ReplaceParameters(errorObject.text, data);
                                            }
                                        }
                                        if (!string.IsNullOrEmpty(failureReason))
                                        {
                                            logBookMessage.FailureReason = failureReason;
                                        }
                                        // The high word is seconds since 1970-01-01 and the low
                                        // word is nanoseconds, cut to whole milliseconds; 60 and
                                        // 500000000 give 00:01:00.500. The DateTime has
                                        // unspecified kind, which ToLocalTime treats as UTC.
                                        DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, 0) + TimeSpan.FromSeconds(data.TimeStampHighWord);
                                        dt = dt.AddMilliseconds(data.TimeStampLowWord / 1000000);
                                        // German cultures get day.month.year and a comma before
                                        // the milliseconds, e.g. "01.01.1970 00:01:00,500" before
                                        // local conversion; other cultures get e.g. "Jan 01, 1970
                                        // 00:01:00.500". The 12-hour variants use hh and the AM/PM
                                        // designator.
                                        if (DependencyService.Get<IDateTimeFormat>().Is24HourFormat() == true)
                                        {
                                            if (CultureInfo.CurrentCulture.Name.StartsWith("de", StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                logBookMessage.FailureSource = dt.ToLocalTime().ToString("dd/MM/yyyy".Replace("/", ".") + " " + "HH:mm:ss.fff".Replace(".", ","));
                                            }
                                            else
                                            {
                                                logBookMessage.FailureSource = dt.ToLocalTime().ToString("MMM dd, yyyy HH:mm:ss.fff");
                                            }
                                        }
                                        else
                                        {
                                            if (CultureInfo.CurrentCulture.Name.StartsWith("de", StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                logBookMessage.FailureSource = dt.ToLocalTime().ToString("dd/MM/yyyy".Replace("/", ".") + " " + "hh:mm:ss tt.fff".Replace(".", ","));
                                            }
                                            else
                                            {
                                                logBookMessage.FailureSource = dt.ToLocalTime().ToString("MMM dd, yyyy hh:mm:ss tt.fff");
                                            }
                                        }
                                        // Types other than error, warning and info get no icon.
                                        MessageType msgType = data.getMessageType();
                                        if (msgType == MessageType.Error)
                                        {
                                            logBookMessage.FailureIcon = "ic_error.png";
                                        }
                                        else if (msgType == MessageType.Warning)
                                        {
                                            logBookMessage.FailureIcon = "ic_warning4.png";
                                        }
                                        else if (msgType == MessageType.Info)
                                        {
                                            logBookMessage.FailureIcon = "ic_info.png";
                                        }
                                        logbookCollection.Add(logBookMessage);
                                    }
                                }
							}
						// ParseSuccess needs at least one shown entry; otherwise the state stays
						// ExportSuccess and the next call repeats the read. No branch above acts
						// on ParseSuccess or ExportError, so later calls do nothing until
						// LogbookTransact is set back to InActive.
						if (fileSize > 0 && logbookCollection.Count > 0)
						{
							LogbookTransact = LogbookTransact.ParseSuccess;
						}
                        isReadingInProgress = false;
                    }
                }
                catch (Exception e)
                {
                    // Any failure releases the read guard so a later call can try again; the state
                    // is left as it was.
                    CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
                    isReadingInProgress = false;
                    return null;
                }
                return buffer;
            }
			/// <summary>
			/// Reads the log based on the FW version and checksum
			/// </summary>
			/// <param name="buffer"></param>
			/// <returns></returns>
			private static bool ReadLogFile(byte[] buffer)
			{
				// Returns true when the file cannot be used (unsupported version, bad checksum or
				// no entries) and false when items were filled. BinaryReader reads values in
				// little-endian order.
				bool returnValue = false;
				try
				{
					BinaryReader reader = new BinaryReader(new MemoryStream(buffer));
					// Header layout: version (4 bytes), CRC (4 bytes), 24 skipped bytes, the entry
					// count at offset 32, then 4 more skipped bytes, so entries start at offset
					// 40.
					fileVersion = reader.ReadUInt32();
					// Versions above 0x1001 are published through LogBookModel.FileVersion and not
					// parsed.
					if (fileVersion > 0x1001)
					{
						LogBookModel.FileVersion = fileVersion;
                        return true;
					}
					logbookchecksum = reader.ReadUInt32();
					if (CheckChecksum(buffer) == false)
					{
						return true;
					}
					reader.BaseStream.Seek(24, SeekOrigin.Current);
					uint numLogEntries = reader.ReadUInt32();
					reader.ReadUInt32();
					for (int i = 0; i < numLogEntries; i++)
					{
						// Each entry starts with a 2-byte length and a 4-byte entry number; 0x1001
						// files add a 1-byte entry version, while 0x1000 files are treated as
						// entry version 0.
						var logBookEntryLength = reader.ReadUInt16();
						var logBookEntryNumber = reader.ReadUInt32();
						int logBookEntryVersion = 0;
						if (fileVersion >= 0x1001)
						{
							logBookEntryVersion = reader.ReadByte();
						}
						// Entries with a version above 1 are skipped without decoding, so later
						// entries can still be read.
						if (logBookEntryVersion > 1)
						{
							reader.ReadBytes(logBookEntryLength - 3);
							continue;
						}

						LogBookItem item = new LogBookItem();
						// LogBookItem reads the entry body itself; the length and number come from
						// the header read here.
						item.ReadLogEntry(reader, logBookEntryVersion);
						item.Length = logBookEntryLength;
						item.EntryNumber = logBookEntryNumber;
						items.Add(item);
					}
					// A file with no entries counts as unusable, so nothing is shown and
					// ParseSuccess is not reached.
					if (items.Count == 0)
					{
						returnValue = true;
					}
				}
				catch (Exception)
				{
				}
				//all success
				return returnValue;
			}
			/// <summary>
			/// Validates the checksum.
			/// </summary>
			/// <returns><c>true</c>, if checksum was checked, <c>false</c> otherwise.</returns>
			/// <param name="buffer">Buffer.</param>
			private static bool CheckChecksum(byte[] buffer)
			{
				// Both formats compute the CRC over the whole buffer with the stored checksum
				// zeroed; V1 also zeroes the version field (bytes 0-3), while V2 keeps it. Any
				// other version fails the check.
				if (fileVersion == 0x1000)   // V1
				{
					byte[] TmpBuf = new byte[buffer.Length];
					Array.Copy(buffer, 8, TmpBuf, 8, buffer.Length - 8);
					UInt32 calculatedChecksum = Checksum.GetCRCChecksum(TmpBuf);
					if (logbookchecksum == calculatedChecksum)
					{
						return true;
					}
				}
				else if (fileVersion == 0x1001) //V2
				{
					byte[] TmpBuf = new byte[buffer.Length];
					buffer.CopyTo(TmpBuf, 0);
					TmpBuf[4] = 0;
					TmpBuf[5] = 0;
					TmpBuf[6] = 0;
					TmpBuf[7] = 0;
					UInt32 calculatedChecksum = Checksum.GetCRCChecksum(TmpBuf);
					if (logbookchecksum == calculatedChecksum)
					{
						return true;
					}
				}
				return false;
			}

			private static string ReplaceParameters(string text, LogBookItem logbookItem)
			{
				char[] FormatCharacters = new char[] { 'c', 'd', 'x', 'u', 's', 'f', 'X' };
				// Each recognised placeholder consumes the next parameter in order; e.g. "Motor %d
				// at %s" with a Signed16 value 5 and a UTF-8 value "x" gives "Motor 5 at x".
				int i = 0;
				int pos = 0;
				var sb = new StringBuilder();
				// search for "%". If found check next character or default back to " "
				for (int next = text.IndexOf("%", StringComparison.OrdinalIgnoreCase); next >= 0; next = text.IndexOf("%", Math.Min(pos, text.Length), StringComparison.OrdinalIgnoreCase))
				{
					// fetch fix part of string to buffer
					string parameter = text.Substring(pos, next - pos);
					// Copies the literal text between the previous placeholder and this % sign.
					sb.Append(parameter);

					// Get data type
					string placeHolder = null;
					// A % followed by an unrecognised character is copied as both characters, so
					// "%%" stays "%%"; a % at the very end is copied alone.
					if (next + 1 < text.Length)
					{
						if (FormatCharacters.Contains(text[next + 1]))
						{
							placeHolder = text.Substring(next, 2);
						}
						else
						{
							sb.Append(text.Substring(next, 2));
						}
					}
					else
					{
						// just % character: handle as normal string
						sb.Append("%");
					}
					if (placeHolder != null)
					{
						Parameter tempParameter = null;
						// When the parameters run out, the placeholder text is left as it is.
						if (logbookItem.Parameters.Count > i)
						{
							tempParameter = logbookItem.Parameters[i++];
						}
                        if (tempParameter != null)
                        {
                            sb.Append(GetString(logbookItem, tempParameter, text.Substring(next, 2)));

                        }
                        else
                        {
                            sb.Append(text.Substring(next, 2));
                        }
                    }
					// Skips the % and its format letter; after a trailing %, pos passes the end
					// and Math.Min in the loop keeps the search index in range.
					pos = next + 2;
				}
				if (pos < text.Length)
				{
					sb.Append(text.Substring(pos));
				}
				return sb.ToString();
			}


			/// <summary>
			/// Finds the string representation of the logbook parameters.
			/// </summary>
			/// <param name="logbookItem">Logbook item.</param>
			/// <param name="parameter">Parameter.</param>
			/// <param name="placeHolder">Place holder.</param>
			public static string GetString(LogBookItem logbookItem, Parameter parameter, string placeHolder)
			{
				// Accepts "%d" or a bare "d"; an empty placeholder, an unsupported letter or type
				// pairing, and any exception all return the placeholder unchanged.
				if (string.IsNullOrEmpty(placeHolder))
				{
					return placeHolder;
				}
				var placeFormat = '\x0000';
				if (placeHolder.StartsWith("%"))
				{
					if (placeHolder.Length > 1)
					{
						placeFormat = placeHolder[1];
					}
				}
				else
				{
					placeFormat = placeHolder[0];
				}
				if (placeFormat == '\x0000')
				{
					return placeHolder;
				}
				string result;
				try
				{
					switch (placeFormat)
					{
						case 'c':
							if (parameter.DataType == ParameterDataType.Bool)
							{
								// BitConverter.ToBoolean is true for any non-zero first byte.
								bool parameterBool = BitConverter.ToBoolean(parameter.Value, 0);
								result = parameterBool.ToString();
							}
							else
							{
								result = placeHolder;
							}
							break;
						case 'd':
							// Multi-byte values are decoded with BitConverter, which uses the
							// machine's byte order.
							switch (parameter.DataType)
							{
								case ParameterDataType.Signed8:
									result = ((sbyte)parameter.Value[0]).ToString();
									break;
								case ParameterDataType.Signed16:
									result = (BitConverter.ToInt16(parameter.Value, 0)).ToString();
									break;
								case ParameterDataType.Signed32:
									result = (BitConverter.ToInt32(parameter.Value, 0)).ToString();
									break;
								case ParameterDataType.Signed64:
									result = (BitConverter.ToInt64(parameter.Value, 0)).ToString();
									break;
								default:
									result = placeHolder;
									break;
							}
							break;
						case 'u':
							switch (parameter.DataType)
							{
								case ParameterDataType.Unsigned8:
									result = (parameter.Value[0]).ToString();
									break;
								case ParameterDataType.Unsigned16:
									result = (BitConverter.ToUInt16(parameter.Value, 0)).ToString();
									break;
								case ParameterDataType.Unsigned32:
									result = (BitConverter.ToUInt32(parameter.Value, 0)).ToString();
									break;
								case ParameterDataType.Unsigned64:
									result = (BitConverter.ToUInt64(parameter.Value, 0)).ToString();
									break;
								default:
									result = placeHolder;
									break;
							}
							break;
						case 'x':
							switch (parameter.DataType)
							{
								case ParameterDataType.Unsigned8:
								case ParameterDataType.Signed8:
									// 8-bit values give lowercase hex without padding, e.g. 10
									// gives "a".
									result = parameter.Value[0].ToString("x");
									break;
								case ParameterDataType.Unsigned16:
								case ParameterDataType.Unsigned32:
								case ParameterDataType.Unsigned64:
								case ParameterDataType.Signed16:
								case ParameterDataType.Signed32:
								case ParameterDataType.Signed64:
									result = CommonUtility.GetHexStringFromByteArray(parameter.Value);
									break;
								default:
									result = placeHolder;
									break;
							}
							break;
						case 'X':
							switch (parameter.DataType)
							{
								case ParameterDataType.Unsigned8:
								case ParameterDataType.Signed8:
									result = parameter.Value[0].ToString("X");
									break;
								case ParameterDataType.Unsigned16:
								case ParameterDataType.Unsigned32:
								case ParameterDataType.Unsigned64:
								case ParameterDataType.Signed16:
								case ParameterDataType.Signed32:
								case ParameterDataType.Signed64:
									// Wider values go through byteArrayToHexString; bytes {0x34,
									// 0x12} give "1234".
									result = byteArrayToHexString(parameter.Value);
									break;
								default:
									result = placeHolder;
									break;
							}
							break;
						case 's':
							switch (parameter.DataType)
							{
								case ParameterDataType.StringUTF8:
								case ParameterDataType.Utf8:
									// Decodes exactly Length bytes of the value.
									result = new UTF8Encoding().GetString(parameter.Value, 0, (int)parameter.Length);
									break;
								case ParameterDataType.TextRefId:
								case ParameterDataType.TextListRefId:
									int eventId = 0;
									int errorListId = 0;
									string searchKey = string.Empty;
									try
									{
										// TextRefId holds only an event id within this entry's
										// text list; TextListRefId packs the list id in the upper
										// 16 bits and the event id in the lower 16, so 0x00030007
										// gives "Err_3.7".
										int value = BitConverter.ToInt32(parameter.Value, 0);
										if (parameter.DataType == ParameterDataType.TextRefId)
										{
											eventId = value;
											errorListId = logbookItem.TextListId;
										}
										else
										{
											eventId = value & 0xffff;
											errorListId = value >> 16;
										}
										searchKey = "Err_" + errorListId + "." + eventId;
									}
									catch (Exception e)
									{
										CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
									}
									// The resolved text replaces the placeholder; without a match
									// the placeholder is kept.
									var errorObject = DriveService.DriveServiceInstance.GetErrorObjectFromRID(searchKey, DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.ErrorList);
									if (errorObject != null)
									{
										result = errorObject.text;
									}
									else
									{
										result = placeHolder;
									}
									break;
								default:
									result = placeHolder;
									break;
							}
							break;
						default:
							return placeHolder;
					}
				}
				catch
				{
					result = placeHolder;
				}
				return result;
			}

            /// <summary>
            /// This method writes the the mentioned boolean value into the corresponding parameter.
            /// </summary>
            /// <param name="paramAddress">Param address.</param>
            /// <param name="paramSubAddress">Param sub address.</param>
            /// <param name="writeValue">Write value.</param>
            /// <param name="dataType">Data type.</param>
            /// <typeparam name="T">The 1st type parameter.</typeparam>
            private async static Task<bool> WriteValueForParameter<T>(string paramAddress, string paramSubAddress, int writeValue, GCIParameterDataType dataType)
            {
                bool result = false;
                try
                {
                    // Any exception is logged and reported as false.
                    result = await DriveCommunicationService.SharedInstance.ReadWriteSingleParameter<bool>(GCIRequestType.WriteParameter, paramAddress, paramSubAddress, writeValue.ToString(), dataType);
                }
                catch (Exception e)
                {
                    CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
                }
                return result;
            }

            private static string byteArrayToHexString(byte[] value)
            {
                // Bytes are written last to first, two lowercase digits each, so a little-endian
                // value reads with its most significant digits first.
                var builder = new StringBuilder(value.Length * 2);
                // Sort value array in little endian order and convert it to 
                // hexadecimal string 
                foreach (byte b in value.Reverse())
                {
                    builder.AppendFormat("{0:x2}", b);
                }
                return builder.ToString();
            }
        }
    }
}
