/*
 * Reads identity values from an i500 drive at an IP address and matches them against a list of
 * offline drive descriptions to fill a DriveModel. getDriveInfoI500 reads name, product type,
 * version and segment size in turn, then calls the matcher. Among entries whose encoded type
 * equals the product type, the matcher picks the one with the highest dotted version not above the
 * drive's version. Product types containing "IOFW67" use a variant matcher that compares only a
 * nine-character prefix, and during a simulation an exact type-and-version match is required
 * instead. Exceptions are logged rather than propagated.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SmartKeyPad.Model;
using SmartKeyPad.Service;
using SmartKeyPad.Util;
using SmartKeyPad.Utility;

namespace SmartKeyPad.BusinessLayer.ServiceLayer.Strategies
{
    internal class i500IdentificationStrategy
    {
        public List<OfflineDriveDetails> OfflineDrivesDetails;

        /// <summary>
        /// Returns the chosen entry, or null when the list is null or empty or nothing qualifies.
        /// It sets drive.DeviceDescriptionMatched when the chosen version equals the drive's
        /// version.
        /// </summary>
        private OfflineDriveDetails getOfflineDriveDetailsForConnectedi500Drive(List<OfflineDriveDetails> OfflineDrivesDetails, DriveModel drive, string productType, string driveVersion)
        {
            OfflineDriveDetails offlineDriveDetails = null;
            try
            {
                // Versions are compared as the integer left after removing the dots, so "1.2.3"
                // becomes 123. A version that is not all digits after this makes Parse throw,
                // which the catch below logs.
                long onlineVersion = long.Parse(driveVersion.Replace(".", string.Empty));

                if (OfflineDrivesDetails != null && OfflineDrivesDetails.Count > 0)
                {
                        // Get offline drive details with matching product type
                        if (ApplicationUtility.IsSimulationInProgress)
                        {
                            // A simulation needs an entry with the same encoded type
                            // (case-insensitive) and the same dot-stripped version. Find returns
                            // the first such entry or null, and DeviceDescriptionMatched is left
                            // untouched.
                            offlineDriveDetails =
                                OfflineDrivesDetails.Find(
                                    obj =>
                                        obj.Identity.lanrovelSoftwareIdentification.encodedType.Equals(productType.ToString(), StringComparison.OrdinalIgnoreCase) &&
                                        long.Parse(obj.Identity.lanrovelSoftwareIdentification.version.Replace(".", string.Empty)) ==
                                        onlineVersion);
                        }
                        else
                        {
                            // Motec drives go to the separate matcher, which compares only a
                            // nine-character prefix of the product type.
                            if (productType.Contains("IOFW67"))
                            {
                                offlineDriveDetails = getOfflineDriveDetailsForConnectedi500MotecDrive(OfflineDrivesDetails, drive, productType, driveVersion);
                            }
                        else
                        {
                            // deviceVersion holds the version of the entry chosen so far; empty
                            // means nothing has been chosen yet.
                            string deviceVersion = string.Empty;
                            foreach (OfflineDriveDetails offlineDriveDetail in OfflineDrivesDetails)
                            {
                                if (offlineDriveDetail.Identity.lanrovelSoftwareIdentification.encodedType.Equals(productType.ToString(), StringComparison.OrdinalIgnoreCase))
                                {
                                    // The first qualifying entry is any entry with a version not
                                    // above the drive's. Later entries replace it when their
                                    // version is at least the chosen one and still not above the
                                    // drive's, so the highest qualifying version wins, and the
                                    // last one seen wins a tie. Example with drive 1.2.0 (120) and
                                    // entries 1.1.0, 1.3.0, 1.2.0: 110 is taken, 130 is skipped,
                                    // then 120 replaces it and sets the match flag.
                                    if (string.IsNullOrEmpty(deviceVersion) && long.Parse(offlineDriveDetail.Identity.lanrovelSoftwareIdentification.version.Replace(".", string.Empty)) <= onlineVersion)
                                    {
                                        offlineDriveDetails = offlineDriveDetail;
                                        deviceVersion = offlineDriveDetail.Identity.lanrovelSoftwareIdentification.version;
                                        if (long.Parse(deviceVersion.Replace(".", string.Empty)) == onlineVersion)
                                        {
                                            // This method only ever sets the flag to true, never
                                            // back to false.
                                            drive.DeviceDescriptionMatched = true;
                                        }
                                    }
                                    else if (long.TryParse(deviceVersion.Replace(".", string.Empty), out long versionNumber) && versionNumber <= long.Parse(offlineDriveDetail.Identity.lanrovelSoftwareIdentification.version.Replace(".", string.Empty)) && long.Parse(offlineDriveDetail.Identity.lanrovelSoftwareIdentification.version.Replace(".", string.Empty)) <= onlineVersion)
                                    {
                                        // While nothing is chosen, TryParse of the empty
                                        // deviceVersion fails, so an entry above the drive's
                                        // version never reaches this branch.
                                        offlineDriveDetails = offlineDriveDetail;
                                        deviceVersion = offlineDriveDetail.Identity.lanrovelSoftwareIdentification.version;
                                        if (long.Parse(deviceVersion.Replace(".", string.Empty)) == onlineVersion)
                                        {
                                            drive.DeviceDescriptionMatched = true;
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
                // Whatever was chosen before the exception is still returned.
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, driveVersion + " " + ex.Message, "getOfflineDriveDetailsForConnectedi500Drive");
            }
            return offlineDriveDetails;
        }

        /// <summary>
        /// Returns null for an empty IP address, an empty name read or any exception. Otherwise it
        /// returns a drive, relabelled as unknown when a later read came back empty or no offline
        /// entry matched.
        /// </summary>
        public async Task<DriveModel> getDriveInfoI500(string ipAddress, List<OfflineDriveDetails> OfflineDrivesDetails)
        {
            try
            {
                if (!string.IsNullOrEmpty(ipAddress))
                {
                    var drive = new DriveModel { IpAddress = ipAddress };
                    var productType = string.Empty;
                    var writeValue = "0";

                    // Get name of the connected device
                    productType = await
                        DriveCommunicationService.SharedInstance.ReadWriteSingleParameter<string>(
                            GCIRequestType.WriteRequestReply, 2001.ToString(), 0.ToString(), writeValue,
                            GCIParameterDataType.VISIBLE_STRING, ipAddress);

                    // An empty name ends the method here, falling through to the final null
                    // return.
                    if (!string.IsNullOrEmpty(productType))
                    {
                        drive.Name = productType;

                        // Get product type of the connected device
                        productType = await
                            DriveCommunicationService.SharedInstance.ReadWriteSingleParameter<string>(
                                GCIRequestType.WriteRequestReply, 2000.ToString(), 5.ToString(), writeValue,
                                GCIParameterDataType.VISIBLE_STRING, ipAddress);

                        if (!string.IsNullOrEmpty(productType))
                        {
                            try
                            {
                                drive.ProductType = productType;
                            }
                            catch (Exception ex)
                            {
                                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "getDriveInfoI500");
                            }

                            // productType is reused as a scratch variable; this read fills
                            // DeviceVersion, not the product type.
                            productType = await
                                DriveCommunicationService.SharedInstance.ReadWriteSingleParameter<string>(
                                    GCIRequestType.WriteRequestReply, 2000.ToString(), 4.ToString(), writeValue,
                                    GCIParameterDataType.VISIBLE_STRING, ipAddress);
                            if (!string.IsNullOrEmpty(productType))
                            {
                                drive.DeviceVersion = productType;
                            }

                            // The segment size is read whenever a product type was found, even if
                            // the version read came back empty.
                            drive.SegmentSize =
                                await
                                    DriveCommunicationService.SharedInstance.GetSegmentSize(ipAddress);

                            if (!string.IsNullOrEmpty(drive.ProductType) && !string.IsNullOrEmpty(drive.DeviceVersion))
                            {

                                // Besides returning the entry, the matcher may set
                                // drive.DeviceDescriptionMatched as a side effect.
                                drive.OfflineDriveDetails = getOfflineDriveDetailsForConnectedi500Drive(
                                    OfflineDrivesDetails, drive, drive.ProductType, drive.DeviceVersion);

                                // Only a matched drive is tagged as i500 and given the
                                // optical-tracking parameter and error-hint settings; the product
                                // name comes from the offline entry.
                                if (drive.OfflineDriveDetails != null)
                                {
                                    drive.DeviceType = DeviceType.i500;
                                    drive.OpticalTrackingAddress = 2021;
                                    drive.OpticalTrackingSubAddress = 1;
                                    drive.OpticalTrackingWriteValue = 1;
                                    drive.ErrorHintProductStr = AppConstants.ERROR_HINT_PRODUCT_STR_i5xx;
                                                drive.ProductName = drive.OfflineDriveDetails.Identity.productName.text;
                                }
                            }
                        }
                        CommonUtility.PrintLog(AppConstants.LOG_INFORMATION, "Drive Details got product type :" + drive.ProductType + " Name : " + (drive.Name ?? "null") + " version " + (drive.DeviceVersion ?? "null"), "getDriveInfoI500");
                        // A missing name, product type, version or offline entry turns the drive
                        // into an unknown device with empty type and version, while its IP address
                        // is kept.
                        if (string.IsNullOrEmpty(drive.Name) || string.IsNullOrEmpty(drive.ProductType) || string.IsNullOrEmpty(drive.DeviceVersion) || (drive.OfflineDriveDetails == null))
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
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "getDriveInfoI500");
            }

            return null;
        }

        /// <summary>
        /// Uses the same highest-not-above selection as the general matcher, but only against
        /// entries whose encoded type equals the first nine characters of the product type. A
        /// product type shorter than nine characters makes Substring throw; the calling matcher's
        /// catch logs this and returns null.
        /// </summary>
        private OfflineDriveDetails getOfflineDriveDetailsForConnectedi500MotecDrive(List<OfflineDriveDetails> OfflineDrivesDetails, DriveModel drive, string productType, string driveVersion)
        {
            OfflineDriveDetails offlineDriveDetails = null;
            long onlineVersion = long.Parse(driveVersion.Replace(".", string.Empty));
            string deviceVersion = string.Empty;
            string subEncodedType = productType.Substring(0, 9);

            foreach (OfflineDriveDetails offlineDriveDetail in OfflineDrivesDetails)
            {
                if (offlineDriveDetail.Identity.lanrovelSoftwareIdentification.encodedType.Equals(subEncodedType.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    if (string.IsNullOrEmpty(deviceVersion) && long.Parse(offlineDriveDetail.Identity.lanrovelSoftwareIdentification.version.Replace(".", string.Empty)) <= onlineVersion)
                    {
                        offlineDriveDetails = offlineDriveDetail;
                        deviceVersion = offlineDriveDetail.Identity.lanrovelSoftwareIdentification.version;
                        if (long.Parse(deviceVersion.Replace(".", string.Empty)) == onlineVersion)
                        {
                            drive.DeviceDescriptionMatched = true;
                        }
                    }
                        else if (long.TryParse(deviceVersion.Replace(".", string.Empty),out long versionNumber)  && versionNumber <= long.Parse(offlineDriveDetail.Identity.lanrovelSoftwareIdentification.version.Replace(".", string.Empty)) && long.Parse(offlineDriveDetail.Identity.lanrovelSoftwareIdentification.version.Replace(".", string.Empty)) <= onlineVersion)
                    {
                        offlineDriveDetails = offlineDriveDetail;
                        deviceVersion = offlineDriveDetail.Identity.lanrovelSoftwareIdentification.version;
                        if (long.Parse(deviceVersion.Replace(".", string.Empty)) == onlineVersion)
                        {
                            drive.DeviceDescriptionMatched = true;
                        }
                    }
                }
            }
            return offlineDriveDetails;
        }
    }
}
