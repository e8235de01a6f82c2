/*
 * Holds the parts of a parameter-set file: a header of file metadata, parameter entries, and a
 * separate group-list item. Each parameter entry is parsed from a text line of the form
 * ID=ADDRESS;SUB;VALUE, or built from fields already known. Between the two forms the address
 * moves by 0xFFFF: lines store it as a decimal number, while the entry holds it as hexadecimal
 * text. A header is either filled from the currently connected drive or copied from another
 * header. Constructors log and swallow parse or lookup exceptions, so a partly filled object can
 * still be returned.
 */
using SmartKeyPad.Service;
using SmartKeyPad.Util;
using SmartKeyPad.Utility;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace SmartKeyPad.Model
{
    /// <summary>
    /// A parameter-set (.gdc) file: its header and its parameters keyed "INDEX:SUB".
    /// </summary>
    public class GDCFileModel
    {
        public GDCFileModel()
        {
        }

        /// <param name="copyHeader">Keep a copy of the header rather than the header itself.</param>
        public GDCFileModel(GDCFileHeader fileHeader, bool copyHeader)
        {
            // When copyHeader is false the model shares the caller's header object, so later edits
            // through either reference are seen by both. When it is true, a null header yields an
            // empty header, because the copy constructor skips a null source.
            FileHeader = copyHeader ? new GDCFileHeader(fileHeader) : fileHeader;
        }

        public GDCFileHeader FileHeader { get; set; }

        /// <summary>
        /// Neither constructor creates this dictionary, so it stays null until a caller assigns it.
        /// </summary>
        public Dictionary<string, GDCFileParameter> FileParameterDictionary { get; set; }

        /// <summary>
        /// Number of parameters, as the file's IdCount gives it.
        /// </summary>
        public int ParameterCount { get; set; }
    }

    /// <summary>
    /// One parameter entry whose fields can only be set by a constructor. The address is kept as
    /// hexadecimal text, while ID, sub-address and value are kept as text or an int.
    /// </summary>
    public class GDCFileParameter
    {
        #region Fields

        /// <summary>
        /// Backing fields start at 0 or empty, which is what a caller sees for any part the
        /// constructor could not parse.
        /// </summary>
        private int entryId;
        private string entryAddress = string.Empty;
        private string entrySubAddress = string.Empty;
        private string entryValue = string.Empty;
        public int EntryId
        {
            get
            {
                return entryId;
            }
        }
        public string EntryAddress
        {
            get
            {
                return entryAddress;
            }
        }
        public string EntrySubAddress
        {
            get
            {
                return entrySubAddress;
            }
        }
        public string EntryValue
        {
            get
            {
                return entryValue;
            }
        }
        #endregion Fields

        #region methods
        /// <summary>
        /// Constructor to initialize the fileparameter model instance by passing the corresponding line read from the file
        /// </summary>
        /// <param name="readLineFromFile"></param>
        public GDCFileParameter(string readLineFromFile)
        {
            try
            {
                if (!string.IsNullOrEmpty(readLineFromFile))
                {
                    string[] splitLineWithEqual = readLineFromFile.Split('=');
                    if (splitLineWithEqual != null)
                    {
                        // A non-numeric ID throws here and jumps to the catch, leaving every field
                        // at its default.
                        entryId = int.Parse(splitLineWithEqual[0]);
                        if (splitLineWithEqual.Length >= 2)
                        {
                            string[] splitLineWithSemiColon = splitLineWithEqual[1].Split(';');
                            if (splitLineWithSemiColon.Length >= 2)
                            {
                                // The line's address is decimal with an offset of 0xFFFF (65535)
                                // added. For example, 73727 - 65535 = 8192, which formats as
                                // "2000".
                                Int64 tempEntryAddress = Int64.Parse(splitLineWithSemiColon[0]);
                                Int64 constAddress = Int64.Parse("ffff", NumberStyles.HexNumber);
                                entryAddress = (tempEntryAddress - constAddress).ToString("X");
                                entrySubAddress = splitLineWithSemiColon[1];
                            }
                            // A line with fewer than three fields keeps an empty value, and a line
                            // with only one field after '=' also keeps an empty address and
                            // sub-address.
                            if (splitLineWithSemiColon.Length >= 3)
                            {
                                entryValue = splitLineWithSemiColon[2];
                                if (entryValue.StartsWith("0x", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    // Every "0x" is removed, then the last character is dropped.
                                    // For example, "0x1Ax" becomes "1A", and the conversion below
                                    // then gives "26". A value without the prefix is kept as
                                    // written, so it is not converted.
                                    entryValue = entryValue.Replace("0x", string.Empty);
                                    entryValue = entryValue.Substring(0, entryValue.Length - 1);
                                    // With the global GDC option set, the hex value is always
                                    // converted without consulting a drive. Otherwise, the
                                    // connected drive's description decides the conversion.
                                    if (ApplicationUtility.IsGDCFileOptionSelected)
                                    {
                                        long decimalValueIfSetInHex;
                                        decimalValueIfSetInHex = Convert.ToInt64(entryValue, 16);
                                        entryValue = decimalValueIfSetInHex.ToString();
                                    }
                                    else
                                    {
                                        GCIParameterDataType dataType;
                                        // The lookup uses the hex address computed above, so this
                                        // step must follow the address conversion. It also needs a
                                        // connected drive; if that access throws, the catch logs
                                        // the error and entryValue stays as the stripped hex text.
                                        dataType = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetReadParamValues<GCIParameterDataType>(ReadValueParams.VALUE_TYPE_DATA_TYPE, entryAddress, entrySubAddress, string.Empty);

                                        // FLOAT_32 values are left as hex text, because converting
                                        // their bits as a whole number would not give the
                                        // floating-point value. Every other type is turned into a
                                        // decimal integer string.
                                        if (dataType != GCIParameterDataType.FLOAT_32)
                                        {
                                            long decimalValue;
                                            decimalValue = Convert.ToInt64(entryValue, 16);
                                            entryValue = decimalValue.ToString();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged; the constructor still completes, so callers cannot
                // tell a failed parse from an empty line except by the default field values.
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
        }
        /// <summary>
        /// Constructor to initialize the fileparameter model instance by passing the corresponding line read from the external file
        /// </summary>
        /// <param name="readLineFromFile"></param>
        /// <param name="isExternalGDCFile"></param>
        public GDCFileParameter(string readLineFromFile, bool isExternalGDCFile)
        {
            try
            {
                // When isExternalGDCFile is false, nothing is parsed and the entry keeps its
                // defaults, even for a non-empty line.
                if ((!string.IsNullOrEmpty(readLineFromFile)) && (isExternalGDCFile))
                {
                    string[] splitLineWithEqual = readLineFromFile.Split('=');
                    if (splitLineWithEqual != null)
                    {
                        entryId = int.Parse(splitLineWithEqual[0]);
                        if (splitLineWithEqual.Length >= 2)
                        {
                            string[] splitLineWithSemiColon = splitLineWithEqual[1].Split(';');
                            if (splitLineWithSemiColon.Length >= 2)
                            {
                                Int64 tempEntryAddress = Int64.Parse(splitLineWithSemiColon[0]);
                                Int64 constAddress = Int64.Parse("ffff", NumberStyles.HexNumber);
						        entryAddress = (tempEntryAddress - constAddress).ToString("X");
                                entrySubAddress = splitLineWithSemiColon[1];
                            }
                            if (splitLineWithSemiColon.Length >= 3)
                            {
                                entryValue = splitLineWithSemiColon[2];
                                // Unlike the first constructor, prefixed values here are always
                                // converted to decimal with no drive lookup. No connected drive is
                                // needed, and FLOAT_32 values are not kept as hex.
                                if (entryValue.StartsWith("0x", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    entryValue = entryValue.Replace("0x", string.Empty);
                                    entryValue = entryValue.Substring(0, entryValue.Length - 1);
                                    long decimalValueIfSetInHex;

                                    // Convert.ToInt64 with base 16 throws on empty or non-hex
                                    // text, for example a value that was just "0x" plus one
                                    // character; the catch then logs it.
                                    decimalValueIfSetInHex = Convert.ToInt64(entryValue, 16);
                                    entryValue = decimalValueIfSetInHex.ToString();
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
        }
        /// <summary>
        /// Constructor to initialize the fileparameter model instance by passing the decimal values of the fields
        /// </summary>
        /// <param name="idValue"></param>
        /// <param name="addressValue"></param>
        /// <param name="subAddressValue"></param>
        /// <param name="valueValue"></param>
        public GDCFileParameter(int idValue, string addressValue, string subAddressValue, string valueValue)
        {
            try
            {
                // All four fields are assigned before any parsing, so if the address is not valid
                // hex, the entry keeps the address exactly as passed.
                entryId = idValue;
                entryAddress = addressValue;
                entrySubAddress = subAddressValue;
                entryValue = valueValue;
				// This is the reverse of the line parser: hex "2000" is 8192, plus 65535 gives
				// 73727, which is stored as decimal text.
				Int64 tempEntryAddress = Int64.Parse(entryAddress, NumberStyles.HexNumber);
                Int64 constAddress = Int64.Parse("ffff", NumberStyles.HexNumber);
				entryAddress = (tempEntryAddress + constAddress).ToString();
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
        }
        #endregion methods
    }

    /// <summary>
    /// File metadata whose fields all default to empty strings and can be read and written freely.
    /// </summary>
    public class GDCFileHeader
    {
        #region Fields

        private string fileName = string.Empty;
        /// <summary>
        /// gets or sets the file name.
        /// </summary>
        public string FileName
        {
            get
            {
                return fileName;
            }

            set
            {
                fileName = value;
            }
        }

        private string fileDate = string.Empty;
        /// <summary>
        /// gets or sets the file date.
        /// </summary>
        public string FileDate
        {
            get
            {
                return fileDate;
            }
            set
            {
                fileDate = value;
            }
        }

        private string pdbName = string.Empty;
        /// <summary>
        /// gets or sets the pdb name.
        /// </summary>
        public string PdbName
        {
            get
            {
                return pdbName;
            }

            set
            {
                pdbName = value;
            }
        }

        private string user = string.Empty;
        /// <summary>
        /// gets or sets the user.
        /// </summary>
        public string User
        {
            get
            {
                return user;
            }

            set
            {
                user = value;
            }
        }

        private string version = string.Empty;

        /// <summary>
        /// gets or sets the version.
        /// </summary>
        public string Version
        {
            get
            {
                return version;
            }

            set
            {
                version = value;
            }
        }

        private string pdbId = string.Empty;
        /// <summary>
        /// gets or sets the pdbId.
        /// </summary>
        public string PdbId
        {
            get
            {
                return pdbId;
            }

            set
            {
                pdbId = value;
            }
        }

        private string name = string.Empty;
        /// <summary>
        /// gets or sets the name.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }
        #endregion Fields

        #region constructor
        public GDCFileHeader()
        {

        }
        /// <summary>
        /// Constructor to intialize the file name in the intial case to display warning window before saving the file
        /// </summary>
        /// <param name="fileNameValue"></param>
        public GDCFileHeader(string fileNameValue)
        {
            // Filled only when a drive is connected; with no drive every field stays empty. If a
            // lookup fails partway, the fields set before it are kept and the exception is logged.
            try
            {
                DriveModel driveModel = DriveService.DriveServiceInstance.ConnectedDrive;
                if (driveModel != null)
                {
                    fileName = fileNameValue;
                    // The timestamp is local time formatted with the current culture, so its text
                    // depends on machine settings.
                    fileDate = DateTime.Now.ToString();
                    pdbName = driveModel.OfflineDriveDetails.PackageName;
                    user = LocalisedString.TXT_SINGLE_AXIS_DEVICE;
                    // The version is fixed here rather than taken from the drive.
                    version = "1.1";
                    pdbId = driveModel.DriveDescription.DescriptionInformation.PDBID;
                    name = driveModel.DriveDescription.Identity.productName.text;
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
        }
        /// <summary>
        /// Constructor to intialize the file header model by copying another file header
        /// </summary>
        /// <param name="value"></param>
        public GDCFileHeader(GDCFileHeader value)
        {
            try
            {
                // A null source leaves all fields empty instead of throwing. Strings are
                // immutable, so copying the references fully separates this header from the
                // source.
                if (value != null)
                {
                    fileName = value.FileName;
                    fileDate =  value.FileDate;
                    pdbName = value.PdbName;
                    user = value.User;
                    version = value.Version;
                    pdbId =  value.PdbId;
                    name =  value.Name;
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
        }

        #endregion constructor
    }

	/// <summary>
	/// A group entry holding a label and an index string, with an empty constructor and a copy
	/// constructor.
	/// </summary>
	public class GroupListItemModel
	{
        #region Field
        private string index;
        #endregion Field

        #region Properties
        public string LabelGroupName { get; set; }
        public string Index
        {
            get
            {
                return index;
            }
            set
            {
                index = value;
            }
        }
        #endregion Properties

        #region Constructor
        public GroupListItemModel()
        {

        }

        public GroupListItemModel(GroupListItemModel parameterGroupList)
        {
            // Copying from null leaves both LabelGroupName and Index null.
            if(parameterGroupList != null)
            {
                LabelGroupName = parameterGroupList.LabelGroupName;
                Index = parameterGroupList.Index;
            }
        }
        #endregion Constructor
    }
}
