/*
 * Builds lists of drive descriptions from packages stored on the device, using IFileHandlerService
 * from DependencyService for all file work. GetOfflineDriveList and GetSimulatedDriveList pick the
 * Android or iOS method from Device.RuntimePlatform. On first run the platform method extracts the
 * bundled resource packages under the root folder. It then unzips each .ldp package into a shared
 * Temp folder and parses each .lxd file found there into one OfflineDriveDetails. Exceptions are
 * logged rather than thrown, so callers get whatever list existed at the failure point: on iOS
 * that can be null, and on Android it is an empty or partly filled list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using SmartKeyPad.Common;
using SmartKeyPad.Model.Parser;
using SmartKeyPad.Service;
using SmartKeyPad.Util;
using SmartKeyPad.Utility;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SmartKeyPad.Model
{
    /// <summary>
    /// One drive description: the parsed identity and description data, plus the names of the .ldp
    /// package, the .lxd file inside it and its matching localised file, which stays empty when no
    /// match is found.
    /// </summary>
    public class OfflineDriveDetails
    {
        private Identity identity;
        /// <summary>
        /// The public field and the DescriptionInformation property read and write the same
        /// storage, so a change through either is seen by both.
        /// </summary>
        public DescriptionInformation descriptionInformation;

        public Identity Identity
        {
            get => identity;
            set => identity = value;
        }

        public DescriptionInformation DescriptionInformation
        {
            get => descriptionInformation;
            set => descriptionInformation = value;
        }

        public string PackageName
        {
            get => packageName;
            set => packageName = value;
        }

        public string DescriptionFileName
        {
            get => descriptionFileName;
            set => descriptionFileName = value;
        }

        public string LocalisedDescriptionFileName
        {
            get => localisedDescriptionFileName;
            set => localisedDescriptionFileName = value;
        }

        /// <summary>
        /// The three names start as empty strings, so an instance made with the parameterless
        /// constructor never returns null for them until a caller assigns null.
        /// </summary>
        private string packageName = string.Empty;
        private string descriptionFileName = string.Empty;
        private string localisedDescriptionFileName = string.Empty;

        public OfflineDriveDetails()
        {

        }

        public OfflineDriveDetails(Identity identity, DescriptionInformation descriptionInformation, string packageName, string descriptionFileName, string localisedDescriptionFileName)
        {
            Identity = identity;
            DescriptionInformation = descriptionInformation;
            PackageName = packageName;
            DescriptionFileName = descriptionFileName;
            LocalisedDescriptionFileName = localisedDescriptionFileName;
        }



        /// <summary>
        /// On a platform other than Android or iOS, no case matches and the empty list created
        /// above is returned. On iOS the result can be null, because GetOfflineDriveListiOS may
        /// return null.
        /// </summary>
        public static List<OfflineDriveDetails> GetOfflineDriveList()
        {
            var driveList = new List<OfflineDriveDetails>();

            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    driveList = GetOfflineDriveListAndroid();
                    break;
                case Device.iOS:
                    driveList = GetOfflineDriveListiOS();
                    break;
            }

            return driveList;
        }

        /// <summary>
        /// Same dispatch as GetOfflineDriveList, with the same empty-list result on any other
        /// platform.
        /// </summary>
        public static List<OfflineDriveDetails> GetSimulatedDriveList()
        {
            var driveList = new List<OfflineDriveDetails>();

            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    driveList = GetSimulatedDriveListAndroid();
                    break;
                case Device.iOS:
                    driveList = GetSimulatedDriveListiOS();
                    break;
            }

            return driveList;
        }

        /// <summary>
        /// The drive list itself comes from the file service, not from parsing packages here. If
        /// the extraction throws, the exception is logged, the list stays empty and the call
        /// returns early.
        /// </summary>
        private static List<OfflineDriveDetails> GetSimulatedDriveListAndroid()
        {
            var driveList = new List<OfflineDriveDetails>();
            try
            {
                if (AppPreferencesData.IsFirstTimeRun)
                {
                    unzipPackagesFromResource(DependencyService.Get<IFileHandlerService>().GetRootFolderPath());
                    // The flag is cleared only after the extraction returns without an exception,
                    // so a failed extraction is tried again on the next call. Of the methods in
                    // this class, only this one clears the flag.
                    AppPreferencesData.IsFirstTimeRun = false;
                }

                driveList = DependencyService.Get<IFileHandlerService>().GetSimulatedDriveDetails();
            }
            catch (Exception er)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, er.Message, MethodBase.GetCurrentMethod().Name);
            }

            return driveList;
        }

        /// <summary>
        /// On iOS the simulated list is the offline list itself, so the two can only differ on
        /// Android.
        /// </summary>
        private static List<OfflineDriveDetails> GetSimulatedDriveListiOS()
        {
            return GetOfflineDriveListiOS();
        }

        /// <summary>
        /// Returns null when no .ldp file is found, or when an exception occurs before the list is
        /// created. Because this method does not clear IsFirstTimeRun, the resource packages are
        /// extracted again on each call while the flag stays true.
        /// </summary>
        public static List<OfflineDriveDetails> GetOfflineDriveListiOS()
        {
            List<OfflineDriveDetails> driveList = null;
            try
            {
                var rootPath = DependencyService.Get<IFileHandlerService>().GetRootFolderPath();
                if (AppPreferencesData.IsFirstTimeRun)
                {
                    unzipPackagesFromResource(rootPath);
                }

                // A relative path: the file service is given paths relative to its own root, while
                // the path used for parsing below adds rootPath in front.
                var ldpFolderPath = Path.Combine("LanrovelEngineeringPackages", "LanrovelPackages");
                var fileList = DependencyService.Get<IFileHandlerService>().GetFilesOnPath(ldpFolderPath, "*.ldp", true);

                if (fileList != null && fileList.Length > 0)
                {
                    driveList = new List<OfflineDriveDetails>();
                    foreach (var fileInfo in fileList)
                    {
                        // Unzip LDP file to Temp folder
                        var ldpFilePath = Path.Combine(ldpFolderPath, fileInfo.Name);
                        // Every package is extracted into the same Temp folder, which is cleared
                        // first so no files of the package before it remain.
                        var tempExtractPath = Path.Combine(ldpFolderPath, "Temp");
                        DependencyService.Get<IFileHandlerService>().UnzipLDPtoLXD(ldpFilePath, tempExtractPath, true);

                        // LXD based upon culture
                        var cultureFolderPath = Path.Combine(tempExtractPath, "Cultures", "de-DE");

                        // The whole Temp folder is searched; it holds only the current package's files.
                        foreach (var lXDfileInfo in DependencyService.Get<IFileHandlerService>().GetFilesOnPath(tempExtractPath, "*.lxd", true))
                        {
                            var localizedFileName = string.Empty;
                            var prefix = lXDfileInfo.Name.Split('.');
                            // The localised file is matched by the text before the first dot of
                            // the description file name, for example "Drive1.lxd" matches
                            // "Drive1*.*". The first match is taken, and if there is none the
                            // name is left empty.
                            var localizedFiles = DependencyService.Get<IFileHandlerService>().GetFilesOnPath(cultureFolderPath, prefix[0] + "*.*", true);
                            localizedFileName = localizedFiles != null && localizedFiles.Length > 0 ? localizedFiles[0].Name : string.Empty;

                            // For a file "Drive1.lxd" this gives
                            // rootPath/LanrovelEngineeringPackages/LanrovelPackages/Temp/Drive1.lxd,
                            // the absolute form of the folder searched above.
                            var lXDExtractedPath = Path.Combine(rootPath, tempExtractPath, lXDfileInfo.Name);
                            // The same .lxd file is parsed twice, once as Identity and once as
                            // DescriptionInformation.
                            var offlineDriveDetails = new OfflineDriveDetails(XMLParserService.ParseLXD<Identity>(lXDExtractedPath), XMLParserService.ParseLXD<DescriptionInformation>(lXDExtractedPath), fileInfo.Name, lXDfileInfo.Name, localizedFileName);
                            driveList.Add(offlineDriveDetails);
                        }
                    }
                }

            }
            catch (Exception er)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, er.Message, MethodBase.GetCurrentMethod().Name);
            }

            return driveList;
        }

        /// <summary>
        /// Follows the same steps as the iOS method, except that the .ldp path passed for unzipping
        /// includes rootPath, and the result is an empty list rather than null when nothing is
        /// found or an early step fails.
        /// </summary>
        public static List<OfflineDriveDetails> GetOfflineDriveListAndroid()
        {
            List<OfflineDriveDetails> driveList = new List<OfflineDriveDetails>();
            try
            {
                var rootPath = DependencyService.Get<IFileHandlerService>().GetRootFolderPath();
                if (AppPreferencesData.IsFirstTimeRun)
                {
                    unzipPackagesFromResource(rootPath);
                }

                var ldpFolderPath = Path.Combine("LanrovelEngineeringPackages", "LanrovelPackages");
                var fileList = DependencyService.Get<IFileHandlerService>().GetFilesOnPath(ldpFolderPath, "*.ldp", true);

                if (fileList != null && fileList.Length > 0)
                {
                    // Replaces the empty list created above. Drives added before a later exception
                    // remain in the returned list.
                    driveList = new List<OfflineDriveDetails>();
                    foreach (var fileInfo in fileList)
                    {
                        // Unzip LDP file to Temp folder
                        var ldpFilePath = Path.Combine(rootPath, ldpFolderPath, fileInfo.Name);
                        // Every package is extracted into this single Temp folder, so the .lxd
                        // files for one package are read before the next package is unzipped.
                        var tempExtractPath = Path.Combine(ldpFolderPath, "Temp");
                        DependencyService.Get<IFileHandlerService>().UnzipLDPtoLXD(ldpFilePath, tempExtractPath, true);

                        // LXD based upon culture
                        var cultureFolderPath = Path.Combine(tempExtractPath, "Cultures", "de-DE");

                        foreach (var lXDfileInfo in DependencyService.Get<IFileHandlerService>().GetFilesOnPath(tempExtractPath, "*.lxd", true))
                        {
                            var localizedFileName = string.Empty;
                            var prefix = lXDfileInfo.Name.Split('.');
                            // The localised file is matched the same way as on iOS: the text
                            // before the first dot of the .lxd name plus "*.*", taking the first
                            // hit.
                            var localizedFiles = DependencyService.Get<IFileHandlerService>().GetFilesOnPath(cultureFolderPath, prefix[0] + "*.*", true);
                            localizedFileName = localizedFiles != null && localizedFiles.Length > 0 ? localizedFiles[0].Name : string.Empty;

                            // The rootPath prefix is added here because the search paths above are
                            // relative.
                            var lXDExtractedPath = Path.Combine(rootPath, tempExtractPath, lXDfileInfo.Name);
                            var offlineDriveDetails = new OfflineDriveDetails(XMLParserService.ParseLXD<Identity>(lXDExtractedPath), XMLParserService.ParseLXD<DescriptionInformation>(lXDExtractedPath), fileInfo.Name, lXDfileInfo.Name, localizedFileName);
                            driveList.Add(offlineDriveDetails);
                        }
                    }
                }

            }
            catch (Exception er)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, er.Message, MethodBase.GetCurrentMethod().Name);
            }

            return driveList;
        }

        /// <summary>
        /// Extracts the "Packages" resource into LanrovelPackages, which is the folder whose .ldp
        /// files the list methods read, and extracts the "ErrorHints" resource into a sibling
        /// ErrorHints folder under the same root.
        /// </summary>
        private static void unzipPackagesFromResource(string rootFolderPath)
        {
            var baseFolderPath = Path.Combine(rootFolderPath, "LanrovelEngineeringPackages", "LanrovelPackages");
            DependencyService.Get<IFileHandlerService>().UnzipLPKtoLDP("Packages", baseFolderPath, false);

            baseFolderPath = Path.Combine(rootFolderPath, "LanrovelEngineeringPackages", "ErrorHints");
            DependencyService.Get<IFileHandlerService>().UnzipLPKtoLDP("ErrorHints", baseFolderPath, false);
        }
    }
}
