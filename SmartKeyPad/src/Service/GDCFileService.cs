/*
 * Reads and writes GDC parameter files for a connected drive. Such a file has a header section
 * opened by VarHeader and a parameter section opened by ParamSet1, each bracketed by lines holding
 * only { and }. The parse methods walk the lines with a few flags and pass each in-section line to
 * a fill method. That method sets GDCFileHeader fields or adds GDCFileParameter entries keyed by
 * address:subaddress, and the parse returns a GDCFileModel or null.
 * WriteHeaderAndParameterSetEntries writes the same layout back, and every stored name first goes
 * through GetGDCFileNameWithExtension, which adds a platform folder and the .gdc extension.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

using Xamarin.Forms;

using SmartKeyPad.Utility;
using SmartKeyPad.Model;
using SmartKeyPad.Model.Parser;
using SmartKeyPad.Util;
using System.Linq;

namespace SmartKeyPad.Service
{
	/// <summary>
	/// Used through the single shared instance, so transferAdditionalData is shared by every caller
	/// of that instance.
	/// </summary>
	public class GDCFileService
	{
		/// <summary>
		/// Filled by GetFileList, one entry per listed file that has a readable header. The shown
		/// code only adds to it, so entries from earlier listings stay.
		/// </summary>
		public Dictionary<FileDataModel, TransferAdditionalInfoModel> transferAdditionalData = new Dictionary<FileDataModel, TransferAdditionalInfoModel>();

		//Constants used in GDC data
		const string VARHEADER = "VarHeader";
		/// <summary>
		/// The key prefixes include their '=' so that a StartsWith match cannot hit a longer key
		/// that shares the same leading letters.
		/// </summary>
		const string VARFILENAME = "VarFileName=";
		const string VARFILEDATE = "VarFileDate=";
		const string PDBNAME = "PdbName=";
		const string USER = "User=";
		const string VARVERSION = "VarVersion=";
		const string PDBID = "PDBId=";
		const string NAME = "Name=";
		const string PARAMSET1 = "ParamSet1";
		const string IDCOUNT = "IdCount=";
		/// <summary>
		/// "Id" is also the start of "IdCount=", so every check for IdCount must run before the
		/// check for Id, as the fill methods do.
		/// </summary>
		const string IDNUMBER = "Id";
		const string SECTION_START = "{";
		const string SECTION_END = "}";
		/// <summary>
		/// Trimmed from both ends of a boolean value. A value made only of spaces and zeros, such
		/// as "0", "00" or " 0 ", becomes empty and is written as False; "10" trims to "1" and
		/// gives True.
		/// </summary>
		private char[] charToTrim = { ' ', '0' };

		/// <summary>
		/// Private, so GDCFileServiceSharedInstance is the only way to reach an instance.
		/// </summary>
		private GDCFileService()
		{
		}

		/// <summary>
		/// Parses the gdc file data.
		/// </summary>
		/// <returns>The gdc file data.</returns>
		/// <param name="isHeaderData">If set to <c>true</c> is header data.</param>
		/// <param name="gdcFileName">Gdc file name.</param>
		private GDCFileModel parseGDCFileData(bool isHeaderData, string gdcFileName, FileStorageType storageType)
		{
			// Stays null unless some line inside a bracketed section is reached, so the method
			// returns null for a missing file, a missing directive or an empty section.
			GDCFileModel fileModel = null;
			// The caller's bare name is mapped to the storage folder and .gdc extension before
			// reading.
			gdcFileName = GetGDCFileNameWithExtension(storageType, gdcFileName);
			try
			{								
				bool isEndorisFileReadCompleted = false;
				bool isMetDirective = false;
				bool isStartData = false;
				bool isEndData = false;
				bool bothReadCompleted = false;
				string readLine = string.Empty;

				// If this returns null, the loop is skipped and null is returned.
				string[] fileContent = DependencyService.Get<IFileHandlerService>().ReadAllLinesFromFile(gdcFileName);

				if (fileContent != null)
				{	
					// The flags move in a fixed order: the directive line sets isMetDirective,
					// then a "{" line sets isStartData, then each line is parsed until a "}" line
					// sets isEndData.
					foreach (string line in fileContent)
					{
						if (isEndorisFileReadCompleted)
						{
							break;
						}

						// In header mode, isStartData stays true after the header's "}". The lines
						// that follow, such as the blank line, ParamSet1 and "{", are still passed
						// to the header fill, which matches none of them. The IdCount= line in the
						// parameter section then sets bothReadCompleted. The line after it marks
						// the read complete, and the next pass breaks, so Id lines are never read
						// in header mode.
						if (isStartData && isEndData && bothReadCompleted)
						{
							isEndorisFileReadCompleted = true;
						}
						else
						{
							// The directive is matched on the trimmed line with a case-sensitive
							// Equals, so "varheader" would not open the section.
							if (!isMetDirective)
							{
								if (isHeaderData)
								{
									if (line.Trim().Equals(VARHEADER))
									{
										isMetDirective = true;
									}
								}
								else
								{
									// In parameter mode bothReadCompleted is never set, so the
									// loop runs to the last line, and any line after the closing
									// "}" still reaches the parameter fill.
									if (line.Trim().Equals(PARAMSET1))
									{
										isMetDirective = true;
									}
								}
							}
							else if (isMetDirective && !isStartData)
							{
								if (line.Trim().Equals(SECTION_START))
								{
									isStartData = true;
								}
							}
							else if (isStartData)
							{
								if (line.Trim().Equals(SECTION_END))
								{
									isEndData = true;
								}
								else
								{
									if (fileModel == null)
									{
										// The model is created lazily on the first in-section
										// line. If the file ends early, the partly filled model is
										// returned.
										fileModel = new GDCFileModel();
									}

									if (isHeaderData)
									{
										if (fileModel.FileHeader == null)
										{
											fileModel.FileHeader = new GDCFileHeader();
										}

										fillDetailsWithHeaderValues(line, ref fileModel);

										// Case-insensitive here, but the Replace below is
										// case-sensitive. A failed TryParse leaves parametercount
										// at 0, so "IdCount=abc" gives a count of 0.
										if (line.StartsWith(IDCOUNT, StringComparison.CurrentCultureIgnoreCase))
										{
											int parametercount;
											int.TryParse(line.Replace(IDCOUNT, string.Empty).Trim(), out parametercount);
											fileModel.ParameterCount = parametercount;

											bothReadCompleted = true;
										}
									}
									else
									{
										//Fill the parameterset entries
										fillParametersetEntryWithValues(line, ref fileModel);
									}
								}
							}

						}//Bothreadcompleted check
					}//FileEntry for Loop
				}
			}
			catch (IOException ex)
			{
				// Only IOException is caught here. Other exceptions reach the public callers,
				// which catch Exception.
				CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "parseGDCFileData", "C:\\NewProjects\\SKA - 1.9.3\\SmartKeyPad\\BusinessLayer\\ServiceLayer\\GDCFileService.cs", 190);
			}
			return fileModel;
		}

		/// <summary>
		/// Runs the same state machine as parseGDCFileData over lines the caller already holds,
		/// with no folder mapping. Parameter lines go to fillExternalGDCParametersetEntryWithValues
		/// instead. As a public method, any exception other than IOException propagates to its
		/// caller.
		/// </summary>
		public GDCFileModel parseExternalGDCFileData(bool isHeaderData, string[] fileLines)
		{
			GDCFileModel fileModel = null;
			
			try
			{
				bool isEndorisFileReadCompleted = false;
				bool isMetDirective = false;
				bool isStartData = false;
				bool isEndData = false;
				bool bothReadCompleted = false;
				string readLine = string.Empty;
					
				// A null array returns null without logging.
				if (fileLines != null)
				{
					foreach (string line in fileLines)
					{
						if (isEndorisFileReadCompleted)
						{
							break;
						}

						// The same completion rule as the file parse: in header mode, reading
						// stops after the IdCount line of the parameter section.
						if (isStartData && isEndData && bothReadCompleted)
						{
							isEndorisFileReadCompleted = true;
						}
						else
						{
							if (!isMetDirective)
							{
								if (isHeaderData)
								{
									if (line.Trim().Equals(VARHEADER))
									{
										isMetDirective = true;
									}
								}
								else
								{
									if (line.Trim().Equals(PARAMSET1))
									{
										isMetDirective = true;
									}
								}
							}
							else if (isMetDirective && !isStartData)
							{
								if (line.Trim().Equals(SECTION_START))
								{
									isStartData = true;
								}
							}
							else if (isStartData)
							{
								if (line.Trim().Equals(SECTION_END))
								{
									isEndData = true;
								}
								else
								{
									if (fileModel == null)
									{
										fileModel = new GDCFileModel();
									}

									if (isHeaderData)
									{
										if (fileModel.FileHeader == null)
										{
											fileModel.FileHeader = new GDCFileHeader();
										}

										fillDetailsWithHeaderValues(line, ref fileModel);

										if (line.StartsWith(IDCOUNT, StringComparison.CurrentCultureIgnoreCase))
										{
											int parametercount;
											int.TryParse(line.Replace(IDCOUNT, string.Empty).Trim(), out parametercount);
											fileModel.ParameterCount = parametercount;

											bothReadCompleted = true;
										}
									}
									else
									{
										//Fill the parameterset entries
										fillExternalGDCParametersetEntryWithValues(line, ref fileModel);
									}
								}
							}

						}
					} 
				} 
			}
			catch (IOException ex)
			{
				CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "parseExternalGDCFileData", "C:\\NewProjects\\SKA - 1.9.3\\SmartKeyPad\\BusinessLayer\\ServiceLayer\\GDCFileService.cs", 315);
			}
			return fileModel;
		}

		/// <summary>
		/// The instance is created by the static initializer below, before the first access.
		/// </summary>
		public static GDCFileService GDCFileServiceSharedInstance
		{
			get
			{
				return fileService;
			}
		}
		private static GDCFileService fileService = new GDCFileService();

		/// <summary>
		/// Gets the file list.
		/// </summary>
		/// <returns>The file list.</returns>
		public List<FileDataModel> GetFileList(FileStorageType storageType)
		{
			// Stays null when no files are found or an exception is thrown, so callers must check
			// for null as well as an empty list.
			List<FileDataModel> gdcFileModelList = null;
			
			try
			{
				string path = string.Empty;
				// These folder names are passed to the handler's directory listing, while
				// single-file reads go through GetGDCFileNameWithExtension, whose Android folder
				// names differ.
				if (storageType == FileStorageType.LOCAL)
				{
					path = "Local";
				}
				else
				{
					path = "Downloaded";
				}

				FileDataModel[] gdcFileList = DependencyService.Get<IFileHandlerService>().GetGDCFileListOnPath (path, true);

				if (gdcFileList != null && gdcFileList.Length != 0)
				{					
					gdcFileModelList = new List<FileDataModel>();
					foreach (FileDataModel gdcFile in gdcFileList)
					{
						GDCFileHeader header = null;
						// Each listed file is parsed in header mode, so only the VarHeader fields
						// and IdCount are read, not the parameter entries.
						GDCFileModel gdcModel = parseGDCFileData(true, gdcFile.FileName, storageType);
						
						if(gdcModel != null)
							header = gdcModel.FileHeader;


						// A file with no parsable header section is left out of both the returned
						// list and transferAdditionalData.
						if (header != null)
						{
							TransferAdditionalInfoModel additionalInfo = new TransferAdditionalInfoModel();

							// FileDate holds the display string built by
							// fillDetailsWithHeaderValues, not a DateTime.
							gdcFile.LastFileModificationTime = header.FileDate;

							//GDC File Type is Stored in Name
							additionalInfo.Type = header.Name;
							additionalInfo.Description = header.PdbName;
							additionalInfo.Pbid = header.PdbId;
							//Read the Number of parameters present in GDC file
							additionalInfo.Parameters = gdcModel.ParameterCount.ToString();
						
							gdcFileModelList.Add(gdcFile);
							// Dictionary.Add throws ArgumentException for a key already present
							// under FileDataModel's equality. The catch below logs it, and the
							// list built up to that file is returned.
							transferAdditionalData.Add (gdcFile, additionalInfo);
						}
					}
				}
			}
			catch (Exception ex)
			{
				CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "GetFileList", "C:\\NewProjects\\SKA - 1.9.3\\SmartKeyPad\\BusinessLayer\\ServiceLayer\\GDCFileService.cs", 651);
			}
			return gdcFileModelList;
		}

		/// <summary>
		/// Gets the gdc file details.
		/// </summary>
		/// <returns>The gdc file details.</returns>
		public GDCFileHeader GetHeaderAsDetails(String gdcFileName, FileStorageType storageType)
		{
			GDCFileHeader header = null;
			try
			{
				// Header mode: parsing stops after the IdCount line of the parameter section.
				GDCFileModel gdcModel = parseGDCFileData(true, gdcFileName, storageType);
				
				if(gdcModel != null)
					header = gdcModel.FileHeader;
			}
			catch (Exception ex)
			{
				CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "GetHeaderAsDetails", "C:\\NewProjects\\SKA - 1.9.3\\SmartKeyPad\\BusinessLayer\\ServiceLayer\\GDCFileService.cs", 681);
			}
			return header;
		}

		/// <summary>
		/// Gets the parameter set entry list.
		/// </summary>
		/// <returns>The parameter set entry list.</returns>
		public GDCFileModel GetParameterSetEntryList(string gdcFileName, FileStorageType storageType)
		{
			GDCFileModel dcFileModel = null;
			try
			{
				// Parameter mode: fills FileParameterDictionary and ParameterCount from the
				// ParamSet1 section.
				dcFileModel = parseGDCFileData(false, gdcFileName, storageType);
			}
			catch (Exception ex)
			{
				CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "GetParameterSetEntryList", "C:\\NewProjects\\SKA - 1.9.3\\SmartKeyPad\\BusinessLayer\\ServiceLayer\\GDCFileService.cs", 704);
			}

			return dcFileModel;
		}

		/// <summary>
		/// Gets the String to write in GDC file
		/// </summary>
		/// <returns>The String to write</returns>
		/// <param name="address">Address.</param>
		/// <param name="subAddress">Sub address.</param>
		/// <param name="value">Value.</param>
		public string GetValueInCorrectFormatForFile(String address, String subAddress, String value)
		{
			// Returned unchanged, as an empty string, when no drive is connected or the parameter
			// type matches no case below. After an exception, whatever was assigned before the
			// throw is returned.
			String valueToWrite = string.Empty;
			const string PARAM_VALUE_FORMAT_HEX_VALUE_8 = "X2";
			const string PARAM_VALUE_FORMAT_HEX_VALUE_16 = "X4";
			const string PARAM_VALUE_FORMAT_HEX_VALUE_32 = "X8";
			const string PARAM_VALUE_FORMAT_HEX_VALUE_64 = "X16";
			const string PARAM_VALUE_HEX_VALUE_PREFIX = "0x";

			try
			{
				DriveModel selectedDrive = DriveService.DriveServiceInstance.ConnectedDrive;
				if (selectedDrive != null)
				{
					// Both the parameter type and the data type come from the connected drive's
					// description, looked up by address and subaddress.
					ParameterTypes parameterType = selectedDrive.DriveDescription.GetReadParamValues<ParameterTypes>(ReadValueParams.VALUE_TYPE_PARAMETER_TYPE,
													address, subAddress, "");
					GCIParameterDataType gCIParameterDataType = selectedDrive.DriveDescription.GetReadParamValues<GCIParameterDataType>(ReadValueParams.VALUE_TYPE_DATA_TYPE,
										address, subAddress, "");

					switch (parameterType)
					{
						case ParameterTypes.LinearValue:
							// Kept as the result if the display string below turns out null or
							// blank.
							valueToWrite = "0";

							string displayString;

							if (gCIParameterDataType == GCIParameterDataType.FLOAT_32)
							{
								byte[] floatToBytes = new byte[4];
								// float.Parse uses the current culture, so a comma decimal is read
								// as such on cultures that use one. A parse failure goes to the
								// catch and leaves "0".
								floatToBytes = CommonUtility.FloatToByteArray(float.Parse(value));
								// Bytes are reversed only on big-endian hosts before conversion to
								// hex. Spaces from the hex helper are then removed, and the result
								// is wrapped as 0x...h.
								floatToBytes = GDCFileServiceSharedInstance.RotateByteArray(floatToBytes);

								string valueHex = CommonUtility.GetHexStringFromByteArray(floatToBytes);
								valueHex = valueHex.Replace(" ", string.Empty);
								valueToWrite = PARAM_VALUE_HEX_VALUE_PREFIX + valueHex + "h";
							}
							else if (gCIParameterDataType == GCIParameterDataType.BOOLEAN)
							{
								if (string.IsNullOrEmpty(value.Trim(charToTrim)))
								{
									valueToWrite = "False";
								}
								else
								{
									valueToWrite = "True";
								}
							}
							else
							{
								// The drive description turns the raw value into its display form,
								// such as a scaled number.
								displayString = selectedDrive.DriveDescription.GetReadParamValues<string>(ReadValueParams.VALUE_TYPE_DISPLAY_STRING,
								                                                                          address, subAddress, value);
								if (displayString != null && !string.IsNullOrEmpty(displayString.Trim()))
								{
									valueToWrite = displayString;                                    
                                    if (!string.IsNullOrEmpty(valueToWrite))
                                    {
                                        // A comma decimal separator is written as a dot, so "12,5"
                                        // is stored as "12.5" whatever the device culture.
                                        if (valueToWrite.Contains(","))
                                        {
                                            valueToWrite = valueToWrite.Replace(',', '.');
                                        }
                                    }
								}
							}
							break;
						case ParameterTypes.AllowedValueList:
							if (gCIParameterDataType == GCIParameterDataType.BOOLEAN)
							{
								if (string.IsNullOrEmpty(value.Trim(charToTrim)))
								{
									valueToWrite = "False";
								}
								else
								{
									valueToWrite = "True";
								}
							}
							else
							{ 
								valueToWrite = value;
							}
							break;
						case ParameterTypes.Array:
							{
								// The array object is looked up by the key "address:subAddress".
								LxdObject currentlxdObject =
								DriveService.DriveServiceInstance.GetIndexObjectSubObject(address +
										":" + subAddress,
										selectedDrive.DriveDescription.IndexObjectList);
								if (currentlxdObject != null)
								{
									// Setting actualValue on the shared index object changes that
									// object for other users of the drive description too, before
									// the byte string is built from it.
									currentlxdObject.actualValue = value;
									valueToWrite = currentlxdObject.GetArrayStringFromByteLenght();
									valueToWrite = valueToWrite.Replace(" ", string.Empty);

									// The trailing "h" is added only when the GDC file option is
									// not selected.
									if (!ApplicationUtility.IsGDCFileOptionSelected)
									{
										valueToWrite += "h";
									}
								}
							}
							break;
						case ParameterTypes.String: 
							valueToWrite = value;
							break;
						case ParameterTypes.BitField:
							{
								// long.Parse throws on a non-integer value, which the catch logs,
								// leaving an empty result.
								long bitFieldValue = long.Parse(value);
								switch (gCIParameterDataType)
								{
									case GCIParameterDataType.UNSIGNED_8:
										// The hex width follows the data type. For example, 255 as
										// UNSIGNED_16 formats as "00FF", becomes "00FFh", and then
										// "0x00FFh" after the prefix step.
										valueToWrite = bitFieldValue.ToString(PARAM_VALUE_FORMAT_HEX_VALUE_8) + "h";
										break;
									case GCIParameterDataType.UNSIGNED_16:
										valueToWrite = bitFieldValue.ToString(PARAM_VALUE_FORMAT_HEX_VALUE_16) + "h";
										break;
									case GCIParameterDataType.UNSIGNED_32:
										valueToWrite = bitFieldValue.ToString(PARAM_VALUE_FORMAT_HEX_VALUE_32) + "h";
										break;
									case GCIParameterDataType.UNSIGNED_64:
										valueToWrite = bitFieldValue.ToString(PARAM_VALUE_FORMAT_HEX_VALUE_64) + "h";
										break;

								}

								// For a data type not listed above, valueToWrite is still empty
								// here, so the result is just "0x".
								if (!valueToWrite.StartsWith(PARAM_VALUE_HEX_VALUE_PREFIX, StringComparison.CurrentCultureIgnoreCase))
								{
									valueToWrite = PARAM_VALUE_HEX_VALUE_PREFIX + valueToWrite;
								}
							}
							break;
						case ParameterTypes.IPv4Address:
							valueToWrite = value;
							break;
					}
				} 
			}
			catch (Exception ex)
			{
				CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "GetValueInCorrectFormatForFile", "C:\\NewProjects\\SKA - 1.9.3\\SmartKeyPad\\BusinessLayer\\ServiceLayer\\GDCFileService.cs", 909);
			}
			return valueToWrite;
		}

		/// <summary>
		/// Writes the gdc file data.
		/// </summary>
		/// <returns><c>true</c>, if gdc file data was written, <c>false</c> otherwise.</returns>
		/// <param name="gdcFileName">Gdc file name.</param>
		/// <param name="parameterSet">Parameter set.</param>
		public bool WriteHeaderAndParameterSetEntries(string gdcFileName,
										GDCFileModel parameterSet, FileStorageType storageType)
		{
			bool fileCreated = false;
			try
			{
				// A null or empty name, or a null model, returns false without writing. A null
				// FileHeader or FileParameterDictionary throws inside, which is logged, and false
				// is returned.
				if (!string.IsNullOrEmpty(gdcFileName) && parameterSet != null)
				{
					StringBuilder stringBuilder = new StringBuilder();

					stringBuilder.Append(VARHEADER);
					stringBuilder.AppendLine();
					stringBuilder.Append(SECTION_START);
					stringBuilder.AppendLine();
					// The model's FileHeader.FileName is overwritten with the name plus .gdc, so
					// the caller's object is changed.
					parameterSet.FileHeader.FileName = gdcFileName.Contains(".gdc") ? gdcFileName : gdcFileName + ".gdc";
					stringBuilder.Append(VARFILENAME + parameterSet.FileHeader.FileName);
					stringBuilder.AppendLine();
					// Written in the en-US 12-hour form, the first pattern tried by
					// fillDetailsWithHeaderValues when the file is read back.
					stringBuilder.Append(VARFILEDATE + DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt", new CultureInfo("en-US")));
					stringBuilder.AppendLine();
					stringBuilder.Append(PDBNAME + parameterSet.FileHeader.PdbName);
					stringBuilder.AppendLine();
					stringBuilder.Append(USER + parameterSet.FileHeader.User);
					stringBuilder.AppendLine();
					stringBuilder.Append(VARVERSION + parameterSet.FileHeader.Version);
					stringBuilder.AppendLine();
					stringBuilder.Append(PDBID + parameterSet.FileHeader.PdbId);
					stringBuilder.AppendLine();
					stringBuilder.Append(NAME + parameterSet.FileHeader.Name);
					stringBuilder.AppendLine();
					stringBuilder.Append(SECTION_END);
					stringBuilder.AppendLine();
					stringBuilder.AppendLine();
					stringBuilder.Append(PARAMSET1);
					stringBuilder.AppendLine();
					stringBuilder.Append(SECTION_START);
					stringBuilder.AppendLine();
					// The count written is ParameterCount from the model, not the number of
					// dictionary entries.
					stringBuilder.Append(IDCOUNT + parameterSet.ParameterCount.ToString());
					stringBuilder.AppendLine();

					//Write the parameterset entries
					int lineno = 0;
					foreach (GDCFileParameter gdcFileParameter in parameterSet.FileParameterDictionary.Values)
					{
						if (gdcFileParameter != null)
						{
                            string entrysubaddress = gdcFileParameter.EntrySubAddress;
                            // Leading zeros are stripped but a lone "0" is kept: "007" becomes
                            // "7", and "000" and "00" become "0".
                            while (entrysubaddress.StartsWith("0", StringComparison.CurrentCultureIgnoreCase) && !entrysubaddress.Equals("0"))
                            {
                                entrysubaddress = entrysubaddress.Substring(1);
                            }
                        
							// Each entry is written as Id<n>=<address>;<subaddress>;<value>, for
							// example "Id0=8050;1;200".
							stringBuilder.Append(IDNUMBER + lineno.ToString() + 
                                         "=" + gdcFileParameter.EntryAddress + 
                                         ";" + entrysubaddress + ";" + gdcFileParameter.EntryValue);
							stringBuilder.AppendLine();
						}
						lineno = lineno + 1;
					}

					// No line break follows the closing brace.
					stringBuilder.Append(SECTION_END);
					// The storage folder is applied only now, after the header line above recorded
					// the bare name.
					gdcFileName = GetGDCFileNameWithExtension(storageType, gdcFileName);
					// The result is true only when the handler reports that the write succeeded.
					if (DependencyService.Get<IFileHandlerService>().Write(gdcFileName, stringBuilder.ToString()))
					{
						fileCreated = true;
					}
				}
			}
			catch (Exception ex)
			{
				CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "WriteHeaderAndParameterSetEntries", "C:\\NewProjects\\SKA - 1.9.3\\SmartKeyPad\\BusinessLayer\\ServiceLayer\\GDCFileService.cs", 1020);
			}
			return fileCreated;
		}

		/// <summary>
		/// Deletes the GDC file.
		/// </summary>
		/// <returns><c>true</c>, if parameter list file was deleted, <c>false</c> otherwise.</returns>
		/// <param name="gdcFileName">Gdc file name.</param>
		public bool DeleteGDCFile(FileStorageType storageType, string gdcFileName)
		{
			try
			{
				// If mapping throws, the delete below runs with the name as passed.
				gdcFileName = GetGDCFileNameWithExtension(storageType, gdcFileName);
			}
			catch (Exception ex)
			{
				CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "DeleteGDCFile", "C:\\NewProjects\\SKA - 1.9.3\\SmartKeyPad\\BusinessLayer\\ServiceLayer\\GDCFileService.cs", 1039);
			}
			// The handler's result is returned as is.
			return DependencyService.Get<IFileHandlerService>().DeleteFile(gdcFileName);
		}

		/// <summary>
		/// Writes the downloaded file data to storage.
		/// </summary>
		/// <returns><c>true</c>, if downloaded file data to storage was written, <c>false</c> otherwise.</returns>
		/// <param name="fileName">File name.</param>
		public bool WriteExternalFileDataToStorage(string fileName, string fileData)
		{
			try
			{
				// Imported data goes to the downloaded storage's folder of the platform, as
				// GetGDCFileNameWithExtension maps it: "Imported" on Android, "Downloaded" on iOS.
				// The mapping also appends ".gdc" when the name holds none.
				fileName = GetGDCFileNameWithExtension(FileStorageType.Download, fileName);                
				
			}
			catch (Exception ex)
			{
				CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "WriteExternalFileDataToStorage", "C:\\NewProjects\\SKA - 1.9.3\\SmartKeyPad\\BusinessLayer\\ServiceLayer\\GDCFileService.cs", 1066);
			}
			// If the mapping above threw, the write uses the unmapped name. The handler's result
			// is returned.
			return DependencyService.Get<IFileHandlerService>().Write(fileName, fileData);
		}

		public string ReadExternalFileData(string sourceFilePath)
		{
			// The path is passed straight to the handler, with no folder mapping or extension
			// added.
			return DependencyService.Get<IFileHandlerService>().ReadExternalFile(sourceFilePath);
		}
	
		public string GetFilePath(FileStorageType storageType, string gdcFileName)
		{
			try
			{
				// On a mapping failure the handler receives the name as passed.
				gdcFileName = GetGDCFileNameWithExtension(storageType, gdcFileName);
			}
			catch (Exception ex)
			{
				CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "GetFilePath", "C:\\NewProjects\\SKA - 1.9.3\\SmartKeyPad\\BusinessLayer\\ServiceLayer\\GDCFileService.cs", 1098);
			}
			return DependencyService.Get<IFileHandlerService>().GetFilePath(gdcFileName);
		}

		private string GetGDCFileNameWithExtension(FileStorageType storageType, string gdcFileName)
		{
			// On any platform other than Android or iOS no folder is added, only the extension.
			switch (Device.RuntimePlatform)
			{
				case Device.Android:
					if (storageType == FileStorageType.LOCAL)
					{
						// On Android, the LOCAL storage type uses its own app folder.
						gdcFileName = System.IO.Path.Combine("LanrovelSmartKeypad", gdcFileName);
					}
					else
					{
						gdcFileName = System.IO.Path.Combine("Imported", gdcFileName);
					}
					break;
				case Device.iOS:
					if (storageType == FileStorageType.LOCAL)
					{
						gdcFileName = System.IO.Path.Combine("Local", gdcFileName);
					}
					else
					{
						gdcFileName = System.IO.Path.Combine("Downloaded", gdcFileName);
					}
					break;
			}	          
			// For example, on iOS LOCAL with "Pump1", the result is "Local/Pump1.gdc", and
			// "Pump1.gdc" keeps its extension. The check is a substring test, not an end-of-name
			// test.
			if (!gdcFileName.Contains(".gdc"))
			{
				gdcFileName += ".gdc";
			}
			return gdcFileName;
		}

		/// <summary>
		/// Fills the details with header values.
		/// </summary>
		/// <returns>The details with header values.</returns>
		/// <param name="readLine">Read line.</param>
		/// <param name="gdcFileModel">Gdc file model.</param>
		private void fillDetailsWithHeaderValues(string readLine, ref GDCFileModel gdcFileModel)
		{
			// Each line matches at most one key, and lines with no matching key, such as blank
			// lines or "{", are ignored.
			string replacedString = null;

			if (readLine.StartsWith(VARFILENAME, StringComparison.CurrentCultureIgnoreCase))
			{
				replacedString = readLine.Replace(VARFILENAME, string.Empty).Trim();
				gdcFileModel.FileHeader.FileName = replacedString;
			}
			else if (readLine.StartsWith(VARFILEDATE, StringComparison.CurrentCultureIgnoreCase))
			{
				replacedString = readLine.Replace(VARFILEDATE, string.Empty).Trim();
				try
				{
					// The first pattern matches what WriteHeaderAndParameterSetEntries writes; the
					// other two accept 24-hour times and other time forms.
					string[] formats = { "MM/dd/yyyy hh:mm:ss tt", "MM/dd/yyyy HH:mm:ss", "MM/dd/yyyy h:mm:FFF tt" };
					DateTime scheduledDate;

					// If no pattern matches, the raw text after "VarFileDate=" is stored
					// unchanged.
					if (DateTime.TryParseExact(replacedString, formats, new CultureInfo("en-US"), DateTimeStyles.None, out scheduledDate))
					{
						// The stored string is a display form that follows the device clock
						// setting: HH:mm for 24-hour, hh:mm with AM/PM otherwise, always with a
						// two-digit year.
						bool is24HourFormat = DependencyService.Get<IDateTimeFormat>().Is24HourFormat();
						if (is24HourFormat)
						{
							// Cultures whose name starts with "de" use dots between day, month and
							// year instead of slashes.
							if (CultureInfo.CurrentCulture.Name.StartsWith("de", StringComparison.CurrentCultureIgnoreCase))
							{
								replacedString = scheduledDate.ToString("dd/MM/yy".Replace("/", ".") + " " + "HH:mm", CultureInfo.CurrentCulture);
							}
							else
							{
								replacedString = scheduledDate.ToString("dd/MM/yy" + " " + "HH:mm", CultureInfo.CurrentCulture);
							}
						}
						else
						{
							if (CultureInfo.CurrentCulture.Name.StartsWith("de", StringComparison.CurrentCultureIgnoreCase))
							{
								replacedString = scheduledDate.ToString("dd/MM/yy".Replace("/", ".") + " " + "hh:mm tt", CultureInfo.CurrentCulture);
							}
							else
							{
								replacedString = scheduledDate.ToString("dd/MM/yy" + " " + "hh:mm tt", CultureInfo.CurrentCulture);
							}
						}
					}
					// Set from the reformatted string on a successful parse, or from the raw text
					// otherwise.
					gdcFileModel.FileHeader.FileDate = replacedString;
				}
				catch (Exception exception)
				{
					CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, exception.Message, "fillDetailsWithHeaderValues", "C:\\NewProjects\\SKA - 1.9.3\\SmartKeyPad\\BusinessLayer\\ServiceLayer\\GDCFileService.cs", 400);
					// Reached only when something in the try throws, for example the date-format
					// service lookup. TryParseExact itself does not throw on bad text.
					gdcFileModel.FileHeader.FileDate = AdjustDateOnError(replacedString);
				}

			}
			else if (readLine.StartsWith(PDBNAME, StringComparison.CurrentCultureIgnoreCase))
			{
				replacedString = readLine.Replace(PDBNAME, string.Empty).Trim();
				gdcFileModel.FileHeader.PdbName = replacedString;
			}
			else if (readLine.StartsWith(USER, StringComparison.CurrentCultureIgnoreCase))
			{
				replacedString = readLine.Replace(USER, string.Empty).Trim();
				gdcFileModel.FileHeader.User = replacedString;
			}
			else if (readLine.StartsWith(VARVERSION, StringComparison.CurrentCultureIgnoreCase))
			{
				replacedString = readLine.Replace(VARVERSION, string.Empty).Trim();
				gdcFileModel.FileHeader.Version = replacedString;
			}
			else if (readLine.StartsWith(PDBID, StringComparison.CurrentCultureIgnoreCase))
			{
				replacedString = readLine.Replace(PDBID, string.Empty).Trim();
				gdcFileModel.FileHeader.PdbId = replacedString;
			}
			else if (readLine.StartsWith(NAME, StringComparison.CurrentCultureIgnoreCase))
			{
				replacedString = readLine.Replace(NAME, string.Empty).Trim();
				gdcFileModel.FileHeader.Name = replacedString;
			}

		}

		private string AdjustDateOnError(string tempstring)
		{
			try
			{

				// Expects at least three colon-separated pieces; fewer makes strArray[2] throw,
				// and the input is returned unchanged.
				string[] strArray = tempstring.Split(':');

				//Incase it is 02:01:52 PM Invalid
				//Resulting date when manually modified is 02:19 PM
				// This is to fix that issue when user manually modifies the date
				if (Convert.ToInt32(strArray[2].ToCharArray()[0].ToString()) > 5)
				{
					strArray[2] = "0" + strArray[2].Remove(0, 1);
					System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
					foreach (String str in strArray)
					{
						stringBuilder.Append(str).Append(":");
					}

					// The join adds a colon after every piece, so the last one is removed. If
					// DateTime.Parse below fails, this rejoined string is returned.
					tempstring = stringBuilder.Remove(stringBuilder.Length - 1, 1).ToString();
					// DateTime.Parse uses the current culture, while the output below is always
					// en-US.
					DateTime date = DateTime.Parse(tempstring);
					tempstring = date.ToString("MM/dd/yyyy hh:mm:ss tt", new CultureInfo("en-US"));
				}
			}
			catch (Exception)
			{
			}

			// Any failure is swallowed, so the caller always gets a string back.
			return tempstring;

		}
		/// <summary>
		/// Fills the parameterset entry with values.
		/// </summary>
		/// <param name="readLine">Read line.</param>
		/// <param name="parameterSet">Parameter set.</param>
		private void fillParametersetEntryWithValues(string readLine,
											ref GDCFileModel parameterSet)
		{
			try
			{
				// IdCount must be tested first, because "IdCount=" also starts with "Id".
				if (readLine.StartsWith(IDCOUNT, StringComparison.CurrentCultureIgnoreCase))
				{
					int parametercount;
					int.TryParse(readLine.Replace(IDCOUNT, string.Empty).Trim(), out parametercount);
					parameterSet.ParameterCount = parametercount;
				}
				else if (readLine.StartsWith(IDNUMBER, StringComparison.CurrentCultureIgnoreCase))
				{
					//Id102=8050;1;200

					GDCFileParameter gdcFileParameter = new GDCFileParameter(readLine.Replace(IDNUMBER, string.Empty).Trim());
					
					if (parameterSet.FileParameterDictionary == null)
					{
						parameterSet.FileParameterDictionary = new Dictionary<string, GDCFileParameter>();
					}
					
					//if Dictionary Does Not contain the Index key
					if (!parameterSet.FileParameterDictionary.ContainsKey(gdcFileParameter.EntryAddress + ":" + gdcFileParameter.EntrySubAddress))
					{
						parameterSet.FileParameterDictionary.Add(gdcFileParameter.EntryAddress +":" + gdcFileParameter.EntrySubAddress , gdcFileParameter);
					}
				}
			}
			catch (Exception ex)
			{
				// Errors on one line are written to the console and the loop carries on with the
				// next line.
				Console.WriteLine(ex.Message.ToString());
			}
		}

		/// <summary>
		/// Fill the parameter set loaded from the GDC file in to list these parameters will 
		/// be compared with the drive data available in the memory to verify the parameters 
		/// in the file and device.
		/// </summary>
		/// <param name="readLine">Read line.</param>
		/// <param name="parameterSet">Parameter set.</param>
		private void fillExternalGDCParametersetEntryWithValues(string readLine, ref GDCFileModel parameterSet)
		{
			try
			{
				if (readLine.StartsWith(IDCOUNT, StringComparison.CurrentCultureIgnoreCase))
				{
					int parametercount;
					int.TryParse(readLine.Replace(IDCOUNT, string.Empty).Trim(), out parametercount);
					parameterSet.ParameterCount = parametercount;
				}
				else if (readLine.StartsWith(IDNUMBER, StringComparison.CurrentCultureIgnoreCase))
				{                                      
					// Built with the extra true argument, then copied into a new four-field
					// GDCFileParameter, so the stored entry comes from the standard constructor.
					GDCFileParameter gdcFileParameter = new GDCFileParameter(readLine.Replace(IDNUMBER, string.Empty).Trim(), true);
					if (parameterSet.FileParameterDictionary == null)
					{
						parameterSet.FileParameterDictionary = new Dictionary<string, GDCFileParameter>();
					}
					//if Dictionary Does Not contain the Index key                                        
					if (!parameterSet.FileParameterDictionary.ContainsKey(gdcFileParameter.EntryAddress + ":" + gdcFileParameter.EntrySubAddress))
					{
						parameterSet.FileParameterDictionary.Add(gdcFileParameter.EntryAddress + ":" + gdcFileParameter.EntrySubAddress,
													new GDCFileParameter(gdcFileParameter.EntryId, gdcFileParameter.EntryAddress, gdcFileParameter.EntrySubAddress, gdcFileParameter.EntryValue));
					}
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message.ToString());
			}
		}

		/// <summary>
		/// Rotates the byte array.
		/// Reverses the byte order on big-endian platforms.
		/// </summary>
		/// <returns>The byte array.</returns>
		/// <param name="byteArray">Byte array.</param>
		public byte[] RotateByteArray(byte[] byteArray)
		{
			// The array is reversed in place, so the caller's array changes, and the same
			// reference is returned.
			if (!BitConverter.IsLittleEndian)
			{
				Array.Reverse(byteArray, 0, byteArray.Length);
			}
			return byteArray;
		}
	}
}
