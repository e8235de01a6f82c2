/*
 * Checks an HTTP update server for newer engineering and help packages, downloads them through
 * Android's DownloadManager, verifies and unpacks them, and rewrites the local package dictionary.
 * IsUpdatePackagesAvailable or CheckDictionariesForChanges compares the server dictionary with the
 * internal one and caches both, per package type, in instance fields.
 * DownloadPackagesFromUpdateServer then enqueues the differing packages, and
 * MoveLpkFilesFromDownloadsToTempDir checks size and SHA-256 and copies good archives to a
 * temporary "lpk" folder. UnzipLPKFilesFromTemporary sorts their contents into manifest, ldp and
 * xml folders. BuildPackageDictionary finally writes the merged dictionary from the cached fields,
 * so it must follow CheckDictionariesForChanges for the same type on the same instance.
 */
using Android.Net;
using Java.Net;
using SmartKeyPad.UpdatePackageModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Android.Content;
using Android.App;
using SmartKeyPad.Droid.Utils;
using Android.Database;
using Android.OS;
using SmartKeyPad.Droid.UpdatePackage.Utils;
using SmartKeyPad.Droid.UpdatePackage.Helper;
using Lanrovel.SmartKeyPad.Droid.UpdatePackage.Manager;
using SmartKeyPad.Service;
using Java.Util.Zip;

namespace Lanrovel.SmartKeyPad.Droid.UpdatePackage.Helper
{
    /// <summary>
    /// The cached dictionaries live on the instance, so BuildPackageDictionary sees only what an
    /// earlier call on the same instance stored; every path is resolved through the FileManager
    /// given to the constructor.
    /// </summary>
    public class UpdatePackageExecuter
    {
        private string packageServerAddress;
        FileManager fileManager;

        public UpdatePackageExecuter(FileManager fileManager, string packageServerAddress) 
        {
            this.fileManager = fileManager;
            this.packageServerAddress = packageServerAddress;
        }

        /// <summary>
        /// Maps a package type to its folder on the server: for a server address S, HELP gives S +
        /// "/updates/Help/". Any type other than the two handled here gives null.
        /// </summary>
        private string GetBaseURL(PackageType packageType)
        {
            string baseURL = null;
            if (packageType == PackageType.LANROVEL_ENGINEERING_PACKAGE)
            {
                baseURL = packageServerAddress + "/updates/LanrovelEngineering/";
            }
            else if(packageType == PackageType.HELP)
            {
                baseURL = packageServerAddress + "/updates/Help/";
            }
            return baseURL;
        }

        /// <summary>
        /// Combines both per-type results. A locked server on either side wins, then a 3 on either
        /// side, and 2 only when both are 2. Everything else yields 1, including a 6 from a failed
        /// hash check or a 1 from an unreachable server. Example: help 2 and engineering 6 give 1;
        /// help 3 and engineering 6 give 3. Both checks always run, even when the first is locked.
        /// </summary>
        public int IsUpdatePackagesAvailable()
        {
            int lEStatus = CheckUpdatePackagesAvailableOrNot(PackageType.LANROVEL_ENGINEERING_PACKAGE);
            int helpStatus = CheckUpdatePackagesAvailableOrNot(PackageType.HELP);
            int status = 1;
            if (helpStatus == CheckResult.ServerLocked || lEStatus == CheckResult.ServerLocked)
            {
                status = CheckResult.ServerLocked;
            }
            else if(helpStatus == 3 || lEStatus == 3)
            {
                status = 3;
            }
            else if (helpStatus == 2 && lEStatus == 2)
            {
                status = 2;
            }
            return status;
        }

        /// <summary>
        /// Blocks on each reachability task through .Result. If the base folder is unreachable the
        /// result is 1. If admin.lock is reachable the server counts as locked. Otherwise the .chk
        /// hash file is fetched and compared; an unreachable .chk leaves the result at 1.
        /// </summary>
        private int CheckUpdatePackagesAvailableOrNot(PackageType packageType)
        {
            int status = 1;
            string baseURL = GetBaseURL(packageType);
            
            if (NetworkUtils.IsWebsiteReachable(baseURL).Result)
            {
                string urlLockFileHasPackagingStarted = baseURL + "admin.lock";
                if (NetworkUtils.IsWebsiteReachable(urlLockFileHasPackagingStarted).Result)
                {
                    status = CheckResult.ServerLocked;
                }
                else
                {
                    string urlDictionaryCheckString = baseURL + "app.packages.dictionary.chk";
                    if (NetworkUtils.IsWebsiteReachable(urlDictionaryCheckString).Result)
                    {
                        status = CheckResultPackageContentHashChangedOrNot(packageType, urlDictionaryCheckString);
                        if(status == 3)
                        {
                            // A 3 from the hash comparison is confirmed against the full
                            // dictionary and lowered to 2 when no package actually differs. This
                            // call also refreshes the cached dictionaries for this type; when the
                            // hashes match, the caches are left as they were.
                            if(CheckDictionariesForChanges(packageType).Count > 0)
                            {
                                status = 3;
                            }
                            else
                            {
                                status = 2;
                            }
                        }
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// Downloads the server's app.packages.dictionary.chk into the TEMPORARY folder and
        /// compares its Hash with the INTERNAL copy. The result is 1 if the download parses to
        /// null, 3 if no internal copy could be read or both hashes exist and differ, 2 if they
        /// match or either hash is null, and 6 on any exception.
        /// </summary>
        private int CheckResultPackageContentHashChangedOrNot(PackageType packageType,
            string urlDictionaryCheckString)
        {
            int status = 1;
            HttpURLConnection connection = null;

            try
            {
                connection = (HttpURLConnection)new URL(urlDictionaryCheckString).OpenConnection();
                connection.Connect();

                string tempFilePath = fileManager.GetFilePath(packageType,
                    DirType.TEMPORARY, "app.packages.dictionary.chk");
                WriteStreamToFile(connection.InputStream, tempFilePath);

                PackageContentHash packageContentHash = XMLParserService.GetPackageData<PackageContentHash>(File.OpenRead(tempFilePath));
                if (packageContentHash != null)
                {
                    string internalFilePath = fileManager.GetFilePath(packageType,
                        DirType.INTERNAL, "app.packages.dictionary.chk");
                    PackageContentHash currentContentHash = null;
                    if (fileManager.IsFileExist(internalFilePath))
                    {
                        currentContentHash = XMLParserService.GetPackageData<PackageContentHash>(File.OpenRead(internalFilePath));
                    }
                    if (currentContentHash == null)
                    {
                        status = 3;
                    }
                    else
                    {
                        // Starts from "unchanged", so a missing hash on either side counts as no
                        // change.
                        status = 2;

                        string serverHash = packageContentHash.Hash;
                        string internalHash = currentContentHash.Hash;

                        if (serverHash != null && internalHash != null)
                        {
                            if (!serverHash.Equals(internalHash))
                            {
                                status = 3;
                            }
                        }
                    }                    
                }
            }
            catch (Exception ex)
            {
                status = 6;
            }
            finally
            {
                connection.Disconnect();
            }

            return status;
        }

        /// <summary>
        /// Fetches the full server dictionary, stores it in TEMPORARY, and returns the server
        /// packages that are new or newer than those in the internal dictionary. An unreachable URL
        /// gives an empty list. Any exception is swallowed, and because AddRange is the last step,
        /// that also gives an empty list.
        /// </summary>
        public List<PackageInfoClass> CheckDictionariesForChanges(PackageType packageType)
        {
            List<PackageInfoClass> packageInfoToDownload = new List<PackageInfoClass>();
            string baseURL = GetBaseURL(packageType);
            string urlDictionaryString = baseURL + "app.packages.dictionary";
            
            if (NetworkUtils.IsWebsiteReachable(urlDictionaryString).Result)
            {
                HttpURLConnection connection = null;

                try
                {
                    connection = (HttpURLConnection)new URL(urlDictionaryString).OpenConnection();
                    connection.Connect();

                    string tempFilePath = fileManager.GetFilePath(packageType,
                        DirType.TEMPORARY, "app.packages.dictionary");

                    WriteStreamToFile(connection.InputStream, tempFilePath);

                    PackageDictionary tempPackageDictionary = XMLParserService.GetPackageData<PackageDictionary>(File.OpenRead(tempFilePath));

                    // The server copy is cached before the null check. A parse that yields null
                    // therefore also clears the cached server dictionary for this type, which
                    // BuildPackageDictionary later reads for its date and schema version.
                    switch(packageType)
                    {
                        case PackageType.LANROVEL_ENGINEERING_PACKAGE:
                            tempPackageDictionaryLanrovelEngg = tempPackageDictionary;
                            break;
                         case PackageType.HELP:
                            tempPackageDictionaryHelp = tempPackageDictionary;
                            break;
                    }
                    
                    if (tempPackageDictionary != null)
                    {
                        string internalFilePath = fileManager.GetFilePath(packageType,
                        DirType.INTERNAL, "app.packages.dictionary");

                        PackageDictionary internalPackageDictionary = null;
                        if (fileManager.IsFileExist(internalFilePath))
                        {
                            internalPackageDictionary = XMLParserService.GetPackageData<PackageDictionary>(File.OpenRead(internalFilePath));
                        }

                        // The internal cache is replaced even with null when no internal file
                        // exists; GetInternalPackageInfo then returns null, and the merge keeps
                        // only the downloads.
                        switch (packageType)
                        {
                            case PackageType.LANROVEL_ENGINEERING_PACKAGE:
                                internalPackageDictionaryLanrovelEngg = internalPackageDictionary;
                                break;
                            case PackageType.HELP:
                                internalPackageDictionaryHelp = internalPackageDictionary;
                                break;
                        }
                        packageInfoToDownload.AddRange(GetPackageInfoDifference(tempPackageDictionary, internalPackageDictionary));
                    }
                }
                catch(Exception ex)
                {
                    
                }
                finally
                {
                    connection.Disconnect();
                }
            }

            return packageInfoToDownload;
        }

        /// <summary>
        /// Per-type caches set by CheckDictionariesForChanges: the "temp" pair holds the last
        /// server dictionary, the "internal" pair the local one read at the same time.
        /// </summary>
        private PackageDictionary tempPackageDictionaryLanrovelEngg;
        private PackageDictionary internalPackageDictionaryLanrovelEngg;

        private PackageDictionary tempPackageDictionaryHelp;
        private PackageDictionary internalPackageDictionaryHelp;

        /// <summary>
        /// With no internal dictionary, every server entry is returned; otherwise the two lists are
        /// compared entry by entry. If either side's PackageInfo list is null, nothing is returned.
        /// In every case the result is a non-null list.
        /// </summary>
        private List<PackageInfoClass> GetPackageInfoDifference(PackageDictionary tempPackageDictionary, 
                PackageDictionary internalPackageDictionary)
        {
            List<PackageInfoClass> packageInfoToDownload = new List<PackageInfoClass>();
            if (internalPackageDictionary == null)
            {
                List<PackageInfoClass> packageInfo = tempPackageDictionary.PackageInfo;
                if (packageInfo != null && packageInfo.Count > 0)
                {
                    packageInfoToDownload = packageInfo;
                }
            }
            else
            {
                List<PackageInfoClass> serverPackageInfoList = tempPackageDictionary.PackageInfo;
                List<PackageInfoClass> localPackageInfoList = internalPackageDictionary.PackageInfo;

                if (serverPackageInfoList != null && localPackageInfoList != null)
                {
                    List<PackageInfoClass> packageInfoResult = GetPackageInfoDifference(localPackageInfoList, serverPackageInfoList);
                    if (packageInfoResult != null && packageInfoResult.Count > 0)
                    {
                        packageInfoToDownload = packageInfoResult;
                    }                    
                }
            }

            return packageInfoToDownload;
        }

        /// <summary>
        /// A server entry is returned unless some local entry with the same Identification.Id has a
        /// version at least as high, with versions parsed and compared as doubles. Example: server
        /// A 1.2 against local A 1.1 is returned; against local A 1.2 or 1.3 it is not. A server
        /// entry B with no local match is always returned. When several local entries share an Id,
        /// they are checked in turn until one is high enough.
        /// </summary>
        private List<PackageInfoClass> GetPackageInfoDifference(
            List<PackageInfoClass> packageInfoLocalList, List<PackageInfoClass> packageInfoServerList)
        {
            List<PackageInfoClass> result = new List<PackageInfoClass>();
            foreach (PackageInfoClass packageInfoServer in packageInfoServerList)
            {
                PackageDictionaryIdentification identification = packageInfoServer.Identification;
                string idServer = identification.Id.ToString();

                bool idExistsWithNewVersion = false;
                List<PackageInfoClass> infoClasses = packageInfoLocalList.FindAll(info => info.Identification.Id.Equals(packageInfoServer.Identification.Id));
                foreach (PackageInfoClass packageInfoLocal in infoClasses)
                {
                    if (packageInfoLocal != null)
                    {
                        PackageDictionaryIdentification identificationLocal = packageInfoLocal.Identification;
                        string serverVersion = identification.Version.ToString();
                        string localVersion = identificationLocal.Version.ToString();
                        double serVer = Convert.ToDouble(serverVersion);
                        double locVer = Convert.ToDouble(localVersion);

                        if (serVer <= locVer)
                        {
                            // True here means a local copy is already up to date, so this server
                            // entry is skipped.
                            idExistsWithNewVersion = true;
                            break;
                        }
                        else
                        {
                            idExistsWithNewVersion = false;
                        }
                    }
                }
                if (!idExistsWithNewVersion)
                {
                    result.Add(packageInfoServer);
                }
            }
            return result;
        }

        /// <summary>
        /// Enqueues one DownloadManager request per non-null item and returns a map from each
        /// download id to its item, which MoveLpkFilesFromDownloadsToTempDir uses later. The URL is
        /// the type's base folder, then Description.Content, a separator and Filename. For example,
        /// HELP with content "docs" and file "a.lpk" gives S + "/updates/Help/docs/a.lpk". The
        /// method returns as soon as the requests are queued; the downloads themselves run
        /// asynchronously.
        /// </summary>
        public Dictionary<long, PackageInfoWithType> DownloadPackagesFromUpdateServer(Context context,
                                        List<PackageInfoWithType> packageInfoList)
        {
            Dictionary<long, PackageInfoWithType> activeDownloads = new Dictionary<long, PackageInfoWithType>();
            DownloadManager downloadManager = (DownloadManager)context.GetSystemService(Context.DownloadService);

            foreach (PackageInfoWithType packageInfoWithType in packageInfoList)
            {
                if(packageInfoWithType != null)
                {
                    string fileDir = packageInfoWithType.PackageInfo.Description.Content.ToString();
                    string fileName = packageInfoWithType.PackageInfo.FileInfo.Filename.ToString();
                    DownloadManager.Request request = new DownloadManager.Request(
                        Android.Net.Uri.Parse(GetBaseURL(packageInfoWithType.PackageType) + fileDir + Java.IO.File.Separator + fileName));
                    // Allows both Wi-Fi and mobile data and shows a visible notification titled
                    // with the package file name.
                    request.SetAllowedNetworkTypes(DownloadNetwork.Wifi | DownloadNetwork.Mobile);
                    request.SetTitle(fileName);
                    request.SetDescription("Download Packages");
                    request.SetNotificationVisibility(DownloadVisibility.Visible);

                    // The file is saved under the package's file name, which is the name
                    // MoveLpkFilesFromDownloadsToTempDir later looks for.
                    request.SetDestinationInExternalFilesDir(context, NativeAppUtility.ActivityContext.
                        GetExternalFilesDir(null).AbsolutePath, fileName);
                    
                    long downloadId = downloadManager.Enqueue(request);
                    activeDownloads.Add(downloadId, packageInfoWithType);
                }                
            }

            return activeDownloads;
        }

        /// <summary>
        /// For each queued download that DownloadManager reports as successful, verifies the file
        /// against the dictionary's declared Size and Hash and copies it into the type's TEMPORARY
        /// "lpk" folder. Returns the items that passed. Downloads with any other status, or found
        /// while the folder is missing or storage is unmounted, are left untouched in
        /// DownloadManager and can be checked again by a later call.
        /// </summary>
        public List<PackageInfoWithType> MoveLpkFilesFromDownloadsToTempDir(Context context,
                                    Dictionary<long, PackageInfoWithType> activeDownloads)
        {
            List<PackageInfoWithType> successfulDownloads = new List<PackageInfoWithType>();
            DownloadManager downloadManager = (DownloadManager)context.GetSystemService(Context.DownloadService);

            foreach (long id in activeDownloads.Keys)
            {
                ICursor cursor = null;
                int columnIndex = 0;

                DownloadManager.Query query = new DownloadManager.Query();
                query.SetFilterById(new long[] { id });
                cursor = downloadManager.InvokeQuery(query);

                if (cursor.MoveToFirst())
                {
                    columnIndex = cursor.GetColumnIndex(DownloadManager.ColumnStatus);
                    int downloadedStatus = cursor.GetInt(columnIndex);
                    
                    int status = System.Convert.ToInt32(DownloadStatus.Successful);
                    if (downloadedStatus == status)
                    {
                        string fileDir = context.GetExternalFilesDir(null) + 
                            Java.IO.File.Separator + NativeAppUtility.ActivityContext.
                            GetExternalFilesDir(null).AbsolutePath;

                        Java.IO.File file = new Java.IO.File(fileDir);
                        string externalState = Android.OS.Environment.ExternalStorageState;
                        if (file.Exists() && externalState.Equals(Android.OS.Environment.MediaMounted))
                        {
                            //File is ready to copy
                            PackageInfoWithType packageInfoWithType = activeDownloads[id];
                            if (packageInfoWithType != null)
                            {
                                string filename = packageInfoWithType.PackageInfo.FileInfo.Filename.ToString();
                                long fileSize = System.Convert.ToInt64(packageInfoWithType.PackageInfo.FileInfo.Size.ToString());

                                Java.IO.File copyFile = new Java.IO.File(fileDir, filename);

                                // A size mismatch skips the hash step entirely. Size is parsed
                                // with Convert.ToInt64, so a non-numeric value throws out of the
                                // method.
                                if (copyFile.Length() == fileSize)
                                {
                                    string packageHashString = packageInfoWithType.PackageInfo.FileInfo.Hash.ToString();
                                    string copyFileHash = fileManager.GetSHA256Checksum(copyFile.AbsolutePath);
                                    // The final character of the computed checksum is dropped, and
                                    // the rest is compared case-sensitively with the declared
                                    // hash.
                                    copyFileHash = copyFileHash.Substring(0, copyFileHash.Length - 1);

                                    if (packageHashString.Equals(copyFileHash))
                                    {
                                        string destPath = fileManager.GetDirPath(packageInfoWithType.PackageType, DirType.TEMPORARY, "lpk");
                                        Java.IO.File tempLpkFile = new Java.IO.File(destPath);
                                        tempLpkFile.Mkdirs();
                                        Java.IO.File destFile = new Java.IO.File(destPath, copyFile.Name);
                                        fileManager.CopyFile(copyFile, destFile);

                                        successfulDownloads.Add(packageInfoWithType);
                                    }                                    
                                }
                                // Deletion and removal happen whether or not verification passed.
                                // A file that failed the size or hash check is therefore
                                // discarded, and DownloadManager no longer tracks its id.
                                copyFile.Delete();
                                downloadManager.Remove(id);
                            }
                        }
                    }
                }
            }
            return successfulDownloads;
        }

        /// <summary>
        /// Resolves the path with GetFilePath and hands it to FileManager for deletion;
        /// DeleteDirectory below does the same with GetDirPath.
        /// </summary>
        public void DeleteFileIfExist(PackageType packageType, DirType dirType, string fileName)
        {
            string filePath = fileManager.GetFilePath(packageType, dirType, fileName);
            Java.IO.File file = new Java.IO.File(filePath);
            fileManager.DeleteFileOrDirectory(file);
        }

        public void DeleteDirectory(PackageType packageType, DirType dirType, string packageDir)
        {
            string filePath = fileManager.GetDirPath(packageType, dirType, packageDir);
            Java.IO.File file = new Java.IO.File(filePath);
            fileManager.DeleteFileOrDirectory(file);
        }

        /// <summary>
        /// The output folders are created only when the TEMPORARY "lpk" folder exists: ldp for
        /// engineering packages, xml for help packages, and manifest for both. Java's
        /// File.ListFiles returns null for a missing folder, which skips extraction. Archives are
        /// matched on a case-insensitive ".lpk" ending.
        /// </summary>
        public void UnzipLPKFilesFromTemporary(PackageType packageType)
        {
            Java.IO.File lpkTempDir = new Java.IO.File(fileManager.GetDirPath(
                packageType, 
                DirType.TEMPORARY, 
                "lpk")
            );

            Java.IO.File tempLDPDir = new Java.IO.File(fileManager.GetDirPath(
                packageType, 
                DirType.TEMPORARY, 
                "ldp")
            );

            Java.IO.File tempXMLDir = new Java.IO.File(fileManager.GetDirPath(
                packageType,
                DirType.TEMPORARY,
                "xml")
            );

            Java.IO.File tempManifestDir = new Java.IO.File(fileManager.GetDirPath(
                packageType,
                DirType.TEMPORARY,
                "manifest")
            );

            if (lpkTempDir.Exists())
            {
                switch(packageType)
                {
                    case PackageType.LANROVEL_ENGINEERING_PACKAGE: tempLDPDir.Mkdirs(); break;
                    case PackageType.HELP: tempXMLDir.Mkdirs(); break;
                }                               
                tempManifestDir.Mkdirs();
            }

            Java.IO.File[] list = lpkTempDir.ListFiles();
            if (list != null)
            {
                foreach (Java.IO.File file in list)
                {
                    if (file.Name.ToLower().EndsWith(".lpk"))
                    {
                        SaveLpkContentToRespectiveDir(file, tempManifestDir, tempLDPDir, tempXMLDir);
                    }
                }
            }
        }

        /// <summary>
        /// Reads each archive twice. A ZipInputStream pass sorts entry names by case-insensitive
        /// extension into manifest, xml and ldp lists, ignoring directories and any other
        /// extension. A ZipFile then extracts each list into its folder. The manifest test runs
        /// first, so a name ending in ".manifest" never lands in another list.
        /// </summary>
        private void SaveLpkContentToRespectiveDir(Java.IO.File tempLpkFile, 
            Java.IO.File tempManifestDir, Java.IO.File tempLDPDir, Java.IO.File tempXMLDir)
        {
            ZipFile zipFile = null;

            try
            {
                Stream inputStream = new FileStream(tempLpkFile.AbsolutePath, FileMode.Open, FileAccess.ReadWrite);
                ZipInputStream zipInputStream = new ZipInputStream(inputStream);

                List<ZipEntry> manifestFiles = new List<ZipEntry>();
                List<ZipEntry> xmlFiles = new List<ZipEntry>();
                List<ZipEntry> ldpFiles = new List<ZipEntry>();

                zipFile = new ZipFile(tempLpkFile);
                ZipEntry entry;
                while (((entry = zipInputStream.NextEntry) != null))
                {
                    if (!entry.IsDirectory)
                    {
                        string entryLow = entry.Name.ToLower();
                        if (entryLow.EndsWith(".manifest"))
                        {
                            manifestFiles.Add(entry);
                        }
                        else if (entryLow.EndsWith(".xml"))
                        {
                            xmlFiles.Add(entry);
                        }
                        else if (entryLow.EndsWith(".ldp"))
                        {
                            ldpFiles.Add(entry);
                        }
                        
                    }
                }
                // The sequential stream is closed before extraction, while the ZipFile stays open
                // until the finally block.
                zipInputStream.Close();
                inputStream.Close();

                SaveZipEntry(zipFile, tempManifestDir, manifestFiles);
                SaveZipEntry(zipFile, tempLDPDir, ldpFiles);
                SaveZipEntry(zipFile, tempXMLDir, xmlFiles);
                
            }
            finally
            {
                if (zipFile != null)
                {
                    zipFile.Close();
                }
            }
        }

        /// <summary>
        /// Skips any entry whose resolved path leaves the target folder. The separator is appended
        /// so the prefix test matches whole folders: with target "/d/xml", an entry resolving to
        /// "/d/xmlx/a.xml" would otherwise pass. An entry named "../a.xml" resolves to "/d/a.xml"
        /// and is also skipped.
        /// </summary>
        private void SaveZipEntry(Java.Util.Zip.ZipFile file, Java.IO.File dir, List<ZipEntry> entries)
        {
            string dirCanonicalPath = dir.CanonicalPath;
            if (!dirCanonicalPath.EndsWith(Java.IO.File.Separator))
            {
                dirCanonicalPath += Java.IO.File.Separator;
            }

            foreach (ZipEntry zipEntry in entries)
            {
                Java.IO.File destFile = new Java.IO.File(dir, zipEntry.Name);
                if (!destFile.CanonicalPath.StartsWith(dirCanonicalPath, StringComparison.Ordinal))
                {
                    continue;
                }
                GetFileFromZipArchiveAndStoreIt(file, zipEntry, destFile);
            }
        }

        /// <summary>
        /// Streams one entry into destFile through WriteStreamToFile and closes the entry stream
        /// even when writing throws.
        /// </summary>
        private void GetFileFromZipArchiveAndStoreIt(ZipFile zipFile,
            ZipEntry sourceZipEntry, Java.IO.File destFile)
        {
            Stream inputStream = null;
            try
            {
                inputStream = zipFile.GetInputStream(sourceZipEntry);
                WriteStreamToFile(inputStream, destFile.AbsolutePath);
            }
            finally
            {
                if (inputStream != null)
                {
                    inputStream.Close();
                }
            }
        }

        /// <summary>
        /// Copies a file of the same name between two DirType locations of one package type; both
        /// ends are resolved with GetDirPath.
        /// </summary>
        public void CopyFile(PackageType packageType, DirType sourceDir, DirType destDir, string fileName)
        {
            Java.IO.File sourceFile = new Java.IO.File(fileManager.GetDirPath(packageType, sourceDir, fileName));
            Java.IO.File destFile = new Java.IO.File(fileManager.GetDirPath(packageType, destDir, fileName));
            fileManager.CopyFile(sourceFile, destFile);
        }

        public void CopyDirectory(PackageType packageType, DirType sourceDir, DirType destDir, string dirName)
        {
            Java.IO.File sourceFile = new Java.IO.File(fileManager.GetDirPath(packageType, sourceDir, dirName));
            Java.IO.File destFile = new Java.IO.File(fileManager.GetDirPath(packageType, destDir, dirName));
            fileManager.CopyDirectory(sourceFile, destFile);
        }

        /// <summary>
        /// Overload that lets the folder name differ between the source and the destination.
        /// </summary>
        public void CopyDirectory(PackageType packageType, DirType sourceDir, DirType destDir, string srcDirName, string destDirName)
        {
            Java.IO.File sourceFile = new Java.IO.File(fileManager.GetDirPath(packageType, sourceDir, srcDirName));
            Java.IO.File destFile = new Java.IO.File(fileManager.GetDirPath(packageType, destDir, destDirName));
            fileManager.CopyDirectory(sourceFile, destFile);
        }

        /// <summary>
        /// Writes a new INTERNAL app.packages.dictionary from this type's successful downloads
        /// merged with the cached internal entries. DateTime and SchemaVersion come from the server
        /// dictionary cached by CheckDictionariesForChanges, so that call must have run for this
        /// type on this instance first. A null date falls back to the current time formatted
        /// "MM/dd/yyyy h:mm:ss", and a schema version of 0 falls back to 1.1.
        /// </summary>
        public void BuildPackageDictionary(PackageType packageType, List<PackageInfoWithType> successfulDownloads)
        {
            List<PackageInfoClass> internalPackageInfo = GetInternalPackageInfo(packageType);
            List<PackageInfoClass> successfulPackageInfo = GetSuccessfulPackageInfo(packageType, successfulDownloads);
            List<PackageInfoClass> mergedPackageInfoList = GetMergedPackageInfoList(successfulPackageInfo, internalPackageInfo);

            PackageDictionary packageDictionary = new PackageDictionary();

            string dateTime = null;
            float schemaVersion = 0;

            switch (packageType)
            {
                case PackageType.LANROVEL_ENGINEERING_PACKAGE: 
                    dateTime = tempPackageDictionaryLanrovelEngg.DateTime; 
                    schemaVersion = tempPackageDictionaryLanrovelEngg.SchemaVersion;
                    break;

                case PackageType.HELP:
                    dateTime = tempPackageDictionaryHelp.DateTime;
                    schemaVersion = tempPackageDictionaryHelp.SchemaVersion;
                    break;
            }

            packageDictionary.DateTime = (dateTime != null) ? dateTime : DateTime.Now.ToString("MM/dd/yyyy h:mm:ss");
            packageDictionary.SchemaVersion = (schemaVersion != 0) ? schemaVersion : 1.1f;
            packageDictionary.PackageInfo = mergedPackageInfoList;

            // Sorts the merged list in place, ordinally by Description.Name, so "B" comes before
            // "a".
            packageDictionary.PackageInfo.Sort((x, y) => string.Compare(x.Description.Name, y.Description.Name, StringComparison.Ordinal));
            string xmlPackageDictionaryString = XMLParserService.SerializeObject(packageDictionary);
            // When serialization yields null, the existing dictionary file is left as it was.
            if (xmlPackageDictionaryString != null)
            {
                string destFilePath = fileManager.GetFilePath(packageType, DirType.INTERNAL, "app.packages.dictionary");
                Stream dataStream = new System.IO.MemoryStream(Encoding.UTF8.GetBytes(xmlPackageDictionaryString));
                WriteStreamToFile(dataStream, destFilePath);
            }
        }

        /// <summary>
        /// Keeps only items of the requested type whose PackageInfo is non-null; items of the other
        /// type in the same list are ignored.
        /// </summary>
        private List<PackageInfoClass> GetSuccessfulPackageInfo(
            PackageType packageType, List<PackageInfoWithType> successfulDownloads)
        {
            List<PackageInfoClass> successfulPackageInfo = new List<PackageInfoClass>();
            foreach (PackageInfoWithType packageInfoWithType in successfulDownloads)
            {
                if (packageInfoWithType.PackageInfo != null && packageType == packageInfoWithType.PackageType)
                {
                    successfulPackageInfo.Add(packageInfoWithType.PackageInfo);
                }
            }

            return successfulPackageInfo;
        }

        /// <summary>
        /// Returns null when no internal dictionary has been cached for this type.
        /// </summary>
        private List<PackageInfoClass> GetInternalPackageInfo(PackageType packageType)
        {
            List<PackageInfoClass> internalPackageInfo = null;
            switch (packageType)
            {
                case PackageType.LANROVEL_ENGINEERING_PACKAGE:
                    if (internalPackageDictionaryLanrovelEngg != null)
                    {
                        internalPackageInfo = internalPackageDictionaryLanrovelEngg.PackageInfo;
                    }
                    break;

                case PackageType.HELP:
                    if (internalPackageDictionaryHelp != null)
                    {
                        internalPackageInfo = internalPackageDictionaryHelp.PackageInfo;
                    }
                    break;
            }

            return internalPackageInfo;
        }

        /// <summary>
        /// Wraps the .NET stream in a Java buffered stream, which FileManager.WriteStreamToFile
        /// takes as its input.
        /// </summary>
        private void WriteStreamToFile(Stream stream, string fileName)
        {
            Java.IO.BufferedInputStream inputStream = new Java.IO.BufferedInputStream(stream);
            fileManager.WriteStreamToFile(inputStream, fileName);
        }

        /// <summary>
        /// Successful downloads come first. An internal entry is appended only if no entry already
        /// in the list has an Identification.Id equal to that entry's Id converted to a string. A
        /// downloaded entry therefore wins over an internal one when their ids compare equal, and
        /// internal packages with no match are kept.
        /// </summary>
        private List<PackageInfoClass> GetMergedPackageInfoList(
                            List<PackageInfoClass> successfulDownloads, List<PackageInfoClass> internalPackageInfo)
        {
            List<PackageInfoClass> packageInfoMergedList = new List<PackageInfoClass>();
            if (successfulDownloads != null)
            {
                packageInfoMergedList.AddRange(successfulDownloads);
            }
            if (internalPackageInfo != null)
            {
                foreach (PackageInfoClass packageInfoClass in internalPackageInfo)
                {
                    string oldId = packageInfoClass.Identification.Id.ToString();
                    if (!packageInfoMergedList.Exists(item => item.Identification.Id.Equals(oldId)))
                    {
                        packageInfoMergedList.Add(packageInfoClass);
                    }
                }
            }
            return packageInfoMergedList;
        }
    }
}
