/*
 * Reads identity values from an i900 drive and matches them against offline drive descriptions to
 * fill a DriveModel. The product type is a 32-bit number whose bits split into a device type, an
 * SOA field and an application number; these build the encoded-type keys. The numeric version
 * packs major and minor into its upper and lower 16 bits. The matcher takes the highest neutral
 * entry first, then prefers an application-specific one, in both cases only at versions not above
 * the drive's. getDriveInfoI900 runs this lookup before it replaces DeviceVersion with the text
 * version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SmartKeyPad.Model;
using SmartKeyPad.Service;
using SmartKeyPad.Util;
using SmartKeyPad.Utility;
using System.Text;

namespace SmartKeyPad.BusinessLayer.ServiceLayer.Strategies
{
    internal class i900IdentificationStrategy
    {
        public List<OfflineDriveDetails> OfflineDrivesDetails;

        private OfflineDriveDetails getOfflineDriveDetailsForConnectedi900Drive(List<OfflineDriveDetails> OfflineDrivesDetails, DriveModel drive, string productType, string driveVersion)
        {
            OfflineDriveDetails offlineDriveDetails = null;

            // Product type must be a decimal 32-bit text; it is turned into a binary string, e.g. 5
            // gives "101".
            string variantNumberFromDevicePC = Convert.ToString(unchecked((int)Convert.ToInt64(productType)), 2);

            // Negative values already come out as 32 two's-complement digits. Smaller positive
            // ones are left-padded with zeros so the fixed substring offsets below line up; "101"
            // becomes 29 zeros followed by "101".
            if (variantNumberFromDevicePC.Length != 32)
            {
                variantNumberFromDevicePC = Binary32BitPadding(variantNumberFromDevicePC);
            }

            // The version must be decimal text that fits an Int32. This conversion and the
            // product-type conversion run outside the try below, so a bad value propagates to
            // getDriveInfoI900's catch, which logs it and returns null.
            byte[] bytes = BitConverter.GetBytes(Convert.ToInt32(driveVersion));
            byte[] bytes1 = new byte[2];
            byte[] bytes2 = new byte[2];

            if (BitConverter.IsLittleEndian)
            {
                bytes1[0] = bytes[2];
                bytes1[1] = bytes[3];
                bytes2[0] = bytes[0];
                bytes2[1] = bytes[1];
            }
            else
            {
                bytes1[0] = bytes[0];
                bytes1[1] = bytes[1];
                bytes2[0] = bytes[2];
                bytes2[1] = bytes[3];
            }

            int majorVersion = BitConverter.ToInt16(bytes1, 0);
            int minorVersion = BitConverter.ToInt16(bytes2, 0);

            string driverversionFromDevicePC = majorVersion.ToString() + "." + minorVersion.ToString() + ".0.0";

            // The 32-character string splits into 16, 6 and 10 bits. Example: 66565 (0x00010405)
            // gives device type "1" in uppercase hex, SOA "000001" kept as binary text, and
            // application number "5", so the keys are "1#000001#Neutral" and "1#000001#5".
            string applicationblockIDSOA = GetSOA(variantNumberFromDevicePC);
            string applicationblockIDApplicationNumber = GetApplicationNumber(variantNumberFromDevicePC);
            string deviceTypeString = Geti900DeviceType(variantNumberFromDevicePC);
            try
            {
                if (OfflineDrivesDetails != null && OfflineDrivesDetails.Count > 0)
                {
                    #region Get neutral application
                    // Neutral entry: encoded types must equal the key exactly and
                    // case-sensitively. Max over nullable keys yields null when no entry has a
                    // version at or below the drive's, leaving the result null; otherwise the
                    // first entry with that highest key is taken.
                    StringBuilder neutralEncodedType = new StringBuilder();
                    neutralEncodedType.Append(deviceTypeString);
                    neutralEncodedType.Append("#");
                    neutralEncodedType.Append(applicationblockIDSOA);
                    neutralEncodedType.Append("#");
                    neutralEncodedType.Append("Neutral");
                    string neutralEncodedTypeFromDevice = neutralEncodedType.ToString();

                    //Get highest Neutral App Version
                    var neutralHighestVersion = OfflineDrivesDetails.Where(nc => nc.Identity.lanrovelSoftwareIdentification.encodedType.ToString() == neutralEncodedTypeFromDevice &&
                                                            VersionKey(nc.Identity.lanrovelSoftwareIdentification.version) <= VersionKey(driverversionFromDevicePC)).Max(nc => (long?)VersionKey(nc.Identity.lanrovelSoftwareIdentification.version));

                    //Get offline drive for Neutral Application
                    if (neutralHighestVersion != null)
                        offlineDriveDetails = OfflineDrivesDetails.FirstOrDefault(nc => nc.Identity.lanrovelSoftwareIdentification.encodedType.ToString() == neutralEncodedTypeFromDevice && VersionKey(nc.Identity.lanrovelSoftwareIdentification.version) == neutralHighestVersion);
                    #endregion

                    #region get non-neutral app version
                    // An application-specific entry found here replaces the neutral one; if none
                    // qualifies, the neutral result stays.
                    StringBuilder encodedType = new StringBuilder();
                    encodedType.Append(deviceTypeString);
                    encodedType.Append("#");
                    encodedType.Append(applicationblockIDSOA);
                    encodedType.Append("#");
                    encodedType.Append(applicationblockIDApplicationNumber);

                    string encodedTypeFromDevice = encodedType.ToString();

                    //Get highest App Version
                    var highestVersion = OfflineDrivesDetails.Where(nc => nc.Identity.lanrovelSoftwareIdentification.encodedType.ToString() == encodedTypeFromDevice &&
                                                            VersionKey(nc.Identity.lanrovelSoftwareIdentification.version) <= VersionKey(driverversionFromDevicePC)).Max(nc => (long?)VersionKey(nc.Identity.lanrovelSoftwareIdentification.version));

                    // Ties on the highest version resolve to the first such entry in list order.
                    if (highestVersion != null)
                        //Get offline drive for Application
                        offlineDriveDetails = OfflineDrivesDetails.FirstOrDefault(nc => nc.Identity.lanrovelSoftwareIdentification.encodedType.ToString() == encodedTypeFromDevice && VersionKey(nc.Identity.lanrovelSoftwareIdentification.version) == highestVersion);
                    #endregion

                    // Compares the versions part by part to flag an exact match.
                    if (VersionKey(offlineDriveDetails.Identity.lanrovelSoftwareIdentification.version) == VersionKey(driverversionFromDevicePC))
                    {
                        drive.DeviceDescriptionMatched = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Whatever was chosen before the exception is still returned.
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, driveVersion + " " + ex.Message, "getOfflineDriveDetailsForConnectedi900Drive");
            }
            return offlineDriveDetails;
        }



        /// <summary>
        /// Returns null for an empty IP address, an empty product-type read or any exception.
        /// Otherwise it returns a drive, relabelled as unknown when product type, version or
        /// offline entry is missing.
        /// </summary>
        public async Task<DriveModel> getDriveInfoI900(string ipAddress, List<OfflineDriveDetails> OfflineDrivesDetails)
        {
            try
            {
                if (!string.IsNullOrEmpty(ipAddress))
                {
                    var drive = new DriveModel { IpAddress = ipAddress };
                    var productType = string.Empty;
                    var writeValue = "0";

                    // Get product type of the connected device
                    productType = await
                        DriveCommunicationService.SharedInstance.ReadWriteSingleParameter<string>(
                            GCIRequestType.WriteRequestReply, 1018.ToString(), 2.ToString(), writeValue,
                            GCIParameterDataType.UNSIGNED_32, ipAddress);
                    // An empty first read skips everything else and falls through to the null
                    // return.
                    if (!string.IsNullOrEmpty(productType))
                    {
                        try
                        {
                            drive.ProductType = productType;
                        }
                        catch (Exception ex)
                        {
                            CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "getDriveInfoI900");
                        }

                        // Get name of the connected device
                        productType = await
                            DriveCommunicationService.SharedInstance.ReadWriteSingleParameter<string>(
                                GCIRequestType.WriteRequestReply, 2001.ToString(), 0.ToString(), writeValue,
                                GCIParameterDataType.VISIBLE_STRING, ipAddress);

                        if (!string.IsNullOrEmpty(productType))
                        {
                            drive.Name = productType;
                        }
                        else
                        {
                            // An empty name is stored as empty text and does not stop
                            // identification.
                            drive.Name = string.Empty;
                        }

                        productType = await
                            DriveCommunicationService.SharedInstance.ReadWriteSingleParameter<string>(
                                GCIRequestType.WriteRequestReply, 1018.ToString(), 3.ToString(), writeValue,
                                GCIParameterDataType.UNSIGNED_32, ipAddress);

                        // Without the numeric version, the lookup and the later text-version and
                        // technology-application reads are all skipped.
                        if (!string.IsNullOrEmpty(productType))
                        {
                            drive.DeviceVersion = productType;

                            drive.SegmentSize =
                                await
                                    DriveCommunicationService.SharedInstance.GetSegmentSize(ipAddress);

                            if (!string.IsNullOrEmpty(drive.ProductType) && !string.IsNullOrEmpty(drive.DeviceVersion))
                            {
                                // The lookup runs while DeviceVersion still holds the numeric
                                // value from the earlier read. The text read below overwrites it,
                                // and the matcher's Int32 conversion could not take that dotted
                                // text.
                                drive.OfflineDriveDetails = getOfflineDriveDetailsForConnectedi900Drive(
                                    OfflineDrivesDetails, drive, drive.ProductType, drive.DeviceVersion);

                                // Only a matched drive is tagged as i900 and given the
                                // optical-tracking and error-hint settings; ProductName comes from
                                // the offline entry.
                                if (drive.OfflineDriveDetails != null)
                                {
                                    drive.DeviceType = DeviceType.i900;
                                    drive.OpticalTrackingAddress = 2021;
                                    drive.OpticalTrackingSubAddress = 1;
                                    drive.OpticalTrackingWriteValue = 1;
                                    drive.ErrorHintProductStr = AppConstants.ERROR_HINT_PRODUCT_STR_i9xx;
                                            drive.ProductName = drive.OfflineDriveDetails.Identity.productName.text;
                                }
                            }


                            // Get version of the connected device
                            productType = await
                                DriveCommunicationService.SharedInstance.ReadWriteSingleParameter<string>(
                                    GCIRequestType.WriteRequestReply, 2000.ToString(), 4.ToString(), writeValue,
                                    GCIParameterDataType.VISIBLE_STRING, ipAddress);
                            // DeviceVersion keeps the numeric value if this text read comes back
                            // empty.
                            if (!string.IsNullOrEmpty(productType))
                            {
                                drive.DeviceVersion = productType;
                            }

                            // Get Thechnology application loaded in the connected device
                            productType = await DriveCommunicationService.SharedInstance.ReadWriteSingleParameter<string>(
                                GCIRequestType.WriteRequestReply, 2013.ToString(), 1.ToString(), writeValue,
                                GCIParameterDataType.UNSIGNED_16, ipAddress);
                            if (!string.IsNullOrEmpty(productType))
                            {
                                drive.ActiveTA = productType.ToString();
                            }
                        }
                        CommonUtility.PrintLog(AppConstants.LOG_INFORMATION, "Drive Details got product type :" + drive.ProductType + " Name : " + (drive.Name ?? "null") + " version " + (drive.DeviceVersion ?? "null"), "getDriveInfoI900");

                        // Unlike the i500 reader, Name is not part of this check, so a drive with
                        // no name but a matched entry is still returned as identified.
                        if (string.IsNullOrEmpty(drive.ProductType) || string.IsNullOrEmpty(drive.DeviceVersion) || (drive.OfflineDriveDetails == null))
                        {
                            drive.Name = LocalisedString.TXT_UNKNOWN_DEVICE;
                            drive.ProductType = string.Empty;
                            drive.DeviceVersion = string.Empty;
                        }

                        return drive;
                    }
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "getDriveInfoI900");
            }
            return null;
        }

        /// <summary>
        /// Packs up to four dot-separated parts into one long, 16 bits each, so versions compare
        /// numerically part by part. Missing parts count as zero, and parts past the fourth are
        /// ignored. For example, "2.3" gives 2×65536³ + 3×65536² = 562962838323200.
        /// </summary>
        private static long VersionKey(string version)
        {
            long key = 0;
            string[] parts = version.Split('.');
            for (int i = 0; i < 4; i++)
                key = key * 65536 + (i < parts.Length ? long.Parse(parts[i]) : 0);
            return key;
        }

        /// <summary>
        /// Returns characters 16 to 21 of the 32-character binary string, kept as binary text.
        /// </summary>
        private string GetSOA(string productType)
        {
            return productType.Substring(16, 6);
        }
        /// <summary>
        /// Converts the first 16 binary digits to uppercase hexadecimal without leading zeros.
        /// </summary>
        private string Geti900DeviceType(string productType)
        {
            return Convert.ToInt64(productType.Substring(0, 16), 2).ToString("X");
        }
        /// <summary>
        /// Returns the last 10 binary digits as a decimal number from 0 to 1023.
        /// </summary>
        private string GetApplicationNumber(string productType)
        {
            return (Convert.ToInt32(productType.Substring(22, 10), 2)).ToString();
        }
        /// <summary>
        /// Reads the decimal digits of the input as binary digits: "101" is parsed as the integer
        /// 101, then 1×1 + 0×2 + 1×4 gives 5.
        /// </summary>
        private int BinaryToDecimal(string number)
        {
            int binarynumber;
            int decimalnumber = 0, j = 1, remainder;
            binarynumber = Convert.ToInt32(number);
            while (binarynumber > 0)
            {
                remainder = binarynumber % 10;
                decimalnumber = decimalnumber + remainder * j;
                binarynumber = binarynumber / 10;
                j = j * 2;
            }
            return decimalnumber;
        }
        /// <summary>
        /// Left-pads with zeros to 32 characters; input that is already 32 characters or longer is
        /// returned unchanged.
        /// </summary>
        private string Binary32BitPadding(string number)
        {
            StringBuilder padNumber = new StringBuilder();
            int padIndex = 0;
            int padCount = 32 - number.Length;
            while (padIndex < padCount)
            {
                padNumber.Append('0');
                padIndex++;
            }
            padNumber.Append(number);
            return (padNumber.ToString());
        }
    }
}
