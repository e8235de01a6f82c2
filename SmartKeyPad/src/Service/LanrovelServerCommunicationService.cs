/*
 * Runs an update check and download for one of two content tracks, packages or error hints, chosen
 * by the static request type that every step branches on. The check is a chain of MessagingCenter
 * request and response steps: server lock, then content hash against the stored preference, then
 * the server dictionary compared with the local one; each branch either starts the next request or
 * sends one "PACKAGE_UPDATE_CHECK_COMPLETED" message. Callers then alternate DownloadPackageInfo
 * and SavePackageInfoFile until IsPackageDowloadingCompleted returns true, and finish with
 * UpdateLocalPackageInfo. That last call unpacks the temp folder, merges the local dictionary and
 * resets the shared counter and lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SmartKeyPad.Common;
using SmartKeyPad.Communication;
using SmartKeyPad.Model;
using SmartKeyPad.Util;
using Xamarin.Forms;
using SmartKeyPad.UpdatePackageModels;

namespace SmartKeyPad.Service
{
    /// <summary>
    /// Singleton whose static lists, counter and request type are shared by every caller, so only
    /// one update run of either track can be in progress at a time.
    /// </summary>
    public class LanrovelServerCommunicationService
    {
        #region  Variables-

        /// <summary>
        /// Created eagerly; the private constructor forces every caller to go through
        /// SharedInstance.
        /// </summary>
        private static LanrovelServerCommunicationService service = new LanrovelServerCommunicationService();

        /// <summary>
        /// Server entries still to download for each track; null means nothing has been computed
        /// since the last reset.
        /// </summary>
        private static List<PackageInfoClass> updatePackageInfoList = null;
        private static List<PackageInfoClass> updateErrorHintInfoList = null;
        /// <summary>
        /// Index into whichever list the request type selects; it is shared by both tracks and only
        /// ResetData sets it back to zero.
        /// </summary>
        private static int currentDownloadCounter = 0;

        /// <summary>
        /// Kept from the check until UpdateLocalPackageInfo, which saves the hash and may reuse the
        /// dictionary; ResetData clears them.
        /// </summary>
        private PackageDictionary serverPackageDictionary;
        private PackageContentHash serverPackageContentHash;

        private PackageDictionary serverErrorHintDictionary;
        private PackageContentHash serverErrorHintHash;

        /// <summary>
        /// Entries whose written file size matched the expected size; these decide whether the hash
        /// is saved and which entries enter the rewritten dictionary.
        /// </summary>
        private List<PackageInfoClass> successfulPackageInfoList = new List<PackageInfoClass>();
        private List<PackageInfoClass> successfulErrorHintInfoList = new List<PackageInfoClass>();

        /// <summary>
        /// Static, so the instance property below and the static GetCountUpdatePackages read the
        /// same value; it must stay unchanged from the check until the final reset.
        /// </summary>
        private static ServerRequestType serverRequestType = ServerRequestType.REQUEST_TYPE_NONE;
        #endregion

        #region Constructors-

        private LanrovelServerCommunicationService()
        {

        }

        #endregion

        #region Public Interface-

        public static LanrovelServerCommunicationService SharedInstance
        {
            get { return service; }
        }

        public ServerRequestType ServerRequestType
        {
            get
            {
                return serverRequestType;
            }
            set
            {
                serverRequestType = value;
            }
        }

        /// <summary>
        /// Subscribes before sending so the response handler is already in place when the reply
        /// arrives; if the send itself fails the subscription is removed and a failure result is
        /// sent immediately.
        /// </summary>
        private void CheckForServerLock()
        {
            MessagingCenter.Subscribe<CheckServerLockWS, bool>(this, "IS_SERVER_LOCKED", OnIsServerLockResponseReceived);
            CheckServerLockWS checkServerLockWS = new CheckServerLockWS(ServerRequestType);
            if (!checkServerLockWS.Send())
            {
                MessagingCenter.Unsubscribe<CheckServerLockWS, bool>(this, "IS_SERVER_LOCKED");
                PackageUpdateCheckResponse packageUpdateCheckResponse = new PackageUpdateCheckResponse(false, LocalisedString.ERROR_TXT_UPDATE_FAILED);
                MessagingCenter.Send(this, "PACKAGE_UPDATE_CHECK_COMPLETED", packageUpdateCheckResponse);
            }
        }

        /// <summary>
        /// Unsubscribes first so the handler runs once per request; an unlocked server moves on to
        /// the hash check, while a locked one ends the flow with a track-specific message, where
        /// any type other than package update gets the error-hint text.
        /// </summary>
        private void OnIsServerLockResponseReceived(CheckServerLockWS sender, bool isLocked)
        {
            MessagingCenter.Unsubscribe<CheckServerLockWS, bool>(this, "IS_SERVER_LOCKED");

            if (!isLocked)
            {
                CheckPackageContentHashChanged();
            }
            else
            {
                string textMsg = serverRequestType == ServerRequestType.REQUEST_TYPE_PACKAGE_UPDATE ? LocalisedString.ERROR_TXT_PACKAGE_UPDATE_LOCKED : LocalisedString.ERROR_TXT_ERROR_HINT_UPDATE_LOCKED;
                PackageUpdateCheckResponse packageUpdateCheckResponse = new PackageUpdateCheckResponse(false, textMsg);
                MessagingCenter.Send(this, "PACKAGE_UPDATE_CHECK_COMPLETED", packageUpdateCheckResponse);
            }
        }

        /// <summary>
        /// Same subscribe, send and roll-back pattern as the lock check, for the content hash step.
        /// </summary>
        private void CheckPackageContentHashChanged()
        {
            MessagingCenter.Subscribe<CheckPackageContentHashWS, PackageContentHash>(this, "GET_PACKAGE_HASH_CONTENT", OnPackageContentHashReceived);
            CheckPackageContentHashWS checkPackageContentHashWS = new CheckPackageContentHashWS(ServerRequestType);
            if (!checkPackageContentHashWS.Send())
            {
                MessagingCenter.Unsubscribe<CheckPackageContentHashWS, PackageContentHash>(this, "GET_PACKAGE_HASH_CONTENT");
                PackageUpdateCheckResponse packageUpdateCheckResponse = new PackageUpdateCheckResponse(false, LocalisedString.ERROR_TXT_UPDATE_FAILED);
                MessagingCenter.Send(this, "PACKAGE_UPDATE_CHECK_COMPLETED", packageUpdateCheckResponse);
            }
        }

        /// <summary>
        /// On a mismatch the server hash is stored for the active track so UpdateLocalPackageInfo
        /// can save it later; with REQUEST_TYPE_NONE nothing is stored, but the dictionary is still
        /// fetched.
        /// </summary>
        private void OnPackageContentHashReceived(CheckPackageContentHashWS sender, PackageContentHash packageContentHash)
        {
            MessagingCenter.Unsubscribe<CheckPackageContentHashWS, PackageContentHash>(this, "GET_PACKAGE_HASH_CONTENT");

            if (!IsPackageContentHashMatches(packageContentHash))
            {
                if (serverRequestType == ServerRequestType.REQUEST_TYPE_PACKAGE_UPDATE)
                {
                    serverPackageContentHash = packageContentHash;
                }
                else if (serverRequestType == ServerRequestType.REQUEST_TYPE_ERROR_HINT_UPDATE)
                {
                    serverErrorHintHash = packageContentHash;
                }

                GetServerPackageDictionaryInfo();
            }
            else
            {
                // A matching hash ends the check with false plus the up-to-date text, so no
                // dictionary request is made.
                string txtMsg = LocalisedString.TXT_PACKAGES_UP_TO_DATE;
                PackageUpdateCheckResponse packageUpdateCheckResponse = new PackageUpdateCheckResponse(false, txtMsg);
                MessagingCenter.Send(this, "PACKAGE_UPDATE_CHECK_COMPLETED", packageUpdateCheckResponse);
            }
        }

        /// <summary>
        /// Returns true only when the server hash is non-null, the stored preference string is
        /// non-empty and deserializes, and both DateTime and Hash are equal. An empty preference,
        /// as on a first run, gives false, so the full check runs; the same Hash with a different
        /// DateTime also gives false.
        /// </summary>
        private bool IsPackageContentHashMatches(PackageContentHash packageContentHash)
        {
            bool result = false;

            if (packageContentHash != null)
            {
                // Any type other than package update reads the error-hint preference.
                string localPackageHash = serverRequestType == ServerRequestType.REQUEST_TYPE_PACKAGE_UPDATE ? AppPreferencesData.PackageContentHash : AppPreferencesData.ErrorHintHash;

                if (!string.IsNullOrEmpty(localPackageHash))
                {
                    var localhash = XMLParserService.DeserializeObject<PackageContentHash>(localPackageHash);

                    if (localhash != null && localhash.DateTime.Equals(packageContentHash.DateTime) && localhash.Hash.Equals(packageContentHash.Hash))
                    {
                        result = true;
                    }
                }
            }
            return result;
        }

        #region Get App Package Info From Server-

        /// <summary>
        /// Requests the server's dictionary for the active track, using the same pattern as the
        /// earlier steps.
        /// </summary>
        private void GetServerPackageDictionaryInfo()
        {
            MessagingCenter.Subscribe<GetPackageDictionaryInfoWS, PackageDictionary>(this, "GET_PACKAGE_INFO", OnServerPackageInfoReceived);

            GetPackageDictionaryInfoWS getPackageDictionaryInfoWS = new GetPackageDictionaryInfoWS(ServerRequestType);
            if (!getPackageDictionaryInfoWS.Send())
            {
                MessagingCenter.Unsubscribe<GetPackageDictionaryInfoWS, PackageDictionary>(this, "GET_PACKAGE_INFO");
                PackageUpdateCheckResponse packageUpdateCheckResponse = new PackageUpdateCheckResponse(false, LocalisedString.ERROR_TXT_UPDATE_FAILED);
                MessagingCenter.Send(this, "PACKAGE_UPDATE_CHECK_COMPLETED", packageUpdateCheckResponse);
            }
        }

        /// <summary>
        /// Works out which server entries are missing locally and reports whether an update is
        /// available; a null dictionary reports failure.
        /// </summary>
        private void OnServerPackageInfoReceived(GetPackageDictionaryInfoWS sender, PackageDictionary packageDictionary)
        {
            bool isUpdateCompleted = false;
            MessagingCenter.Unsubscribe<GetPackageDictionaryInfoWS, PackageDictionary>(this, "GET_PACKAGE_INFO");

            if (packageDictionary != null)
            {
                string filePath = string.Empty;

                if (serverRequestType == ServerRequestType.REQUEST_TYPE_PACKAGE_UPDATE)
                {
                    serverPackageDictionary = packageDictionary;
                    filePath = Path.Combine("LanrovelEngineeringPackages", "LanrovelPackages", "app.packages.dictionary");

                    // Any pending list for this track from an earlier check is discarded before it
                    // is recomputed.
                    updatePackageInfoList?.Clear();
                    updatePackageInfoList = null;
                }
                else if (serverRequestType == ServerRequestType.REQUEST_TYPE_ERROR_HINT_UPDATE)
                {
                    serverErrorHintDictionary = packageDictionary;
                    filePath = Path.Combine("LanrovelEngineeringPackages", "ErrorHints", "app.packages.dictionary");

                    updateErrorHintInfoList?.Clear();
                    updateErrorHintInfoList = null;
                }

                // Reads the track's local dictionary file, which UpdateLocalPackageInfo writes
                // after each update.
                string packageFileContent = DependencyService.Get<IFileHandlerService>().Read(filePath);

                if (!string.IsNullOrEmpty(packageFileContent))
                {
                    var localPackageDictionary = XMLParserService.DeserializeObject<PackageDictionary>(packageFileContent);
                    if (localPackageDictionary != null)
                    {
                        // Keeps the server entries for which the local dictionary's
                        // IsInPackageInfoList returns false. For example, with server entries A, B
                        // and C and local entries A and B, the list becomes [C].
                        var newPackageInfoList = packageDictionary.PackageInfo.FindAll(packageInfo => !localPackageDictionary.IsInPackageInfoList(packageInfo));
                        if (newPackageInfoList != null && newPackageInfoList.Count > 0)
                        {
                            if (serverRequestType == ServerRequestType.REQUEST_TYPE_PACKAGE_UPDATE)
                            {
                                updatePackageInfoList = new List<PackageInfoClass>(newPackageInfoList);
                            }
                            else if (serverRequestType == ServerRequestType.REQUEST_TYPE_ERROR_HINT_UPDATE)
                            {
                                updateErrorHintInfoList = new List<PackageInfoClass>(newPackageInfoList);
                            }
                        }
                        else
                        {
                            // No new entries: false is sent with empty text, which differs from
                            // the up-to-date message, and the flag suppresses the "available"
                            // message below.
                            isUpdateCompleted = true;
                            string txtMsg = string.Empty;
                            PackageUpdateCheckResponse packageUpdateCheckResponse = new PackageUpdateCheckResponse(false, txtMsg);
                            MessagingCenter.Send(this, "PACKAGE_UPDATE_CHECK_COMPLETED", packageUpdateCheckResponse);
                        }
                    }
                }
                else
                {
                    // With no local dictionary file, every server entry is queued for download.
                    if (serverRequestType == ServerRequestType.REQUEST_TYPE_PACKAGE_UPDATE)
                    {
                        updatePackageInfoList = new List<PackageInfoClass>(packageDictionary.PackageInfo);
                    }
                    else if (serverRequestType == ServerRequestType.REQUEST_TYPE_ERROR_HINT_UPDATE)
                    {
                        updateErrorHintInfoList = new List<PackageInfoClass>(packageDictionary.PackageInfo);
                    }
                }

                // This is also reached when the local file exists but does not deserialize; in
                // that case the lists stay null while true is still reported.
                if (!isUpdateCompleted)
                {
                    string txtMsg = LocalisedString.TXT_PACKAGE_UPDATE_AVAILABLE;
                    PackageUpdateCheckResponse packageUpdateCheckResponse = new PackageUpdateCheckResponse(true, txtMsg);
                    MessagingCenter.Send(this, "PACKAGE_UPDATE_CHECK_COMPLETED", packageUpdateCheckResponse);
                }
            }
            else
            {
                PackageUpdateCheckResponse packageUpdateCheckResponse = new PackageUpdateCheckResponse(false, LocalisedString.ERROR_TXT_UPDATE_FAILED);
                MessagingCenter.Send(this, "PACKAGE_UPDATE_CHECK_COMPLETED", packageUpdateCheckResponse);
            }
        }

        #endregion Get App Package Info From Server

        /// <summary>
        /// Entry point of the check; set ServerRequestType first, because the result arrives later
        /// as a message rather than as a return value.
        /// </summary>
        public void CheckForPackageUpdateAvailability()
        {
            CheckForServerLock();
        }

        /// <summary>
        /// Returns false only while the active list exists and the counter is below its count. For
        /// example, with 3 entries and the counter at 2 it returns false; after the third save the
        /// counter is 3 and it returns true. A null list or REQUEST_TYPE_NONE gives true.
        /// </summary>
        public bool IsPackageDowloadingCompleted()
        {
            try
            {
                if (serverRequestType == ServerRequestType.REQUEST_TYPE_PACKAGE_UPDATE)
                {
                    if (updatePackageInfoList != null && currentDownloadCounter < updatePackageInfoList.Count)
                    {
                        return false;
                    }
                }
                else if (serverRequestType == ServerRequestType.REQUEST_TYPE_ERROR_HINT_UPDATE)
                {
                    if (updateErrorHintInfoList != null && currentDownloadCounter < updateErrorHintInfoList.Count)
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            return true;
        }

        /// <summary>
        /// Only starts the HTTP download of the entry at the counter; it does not advance the
        /// counter, so calling it twice without a save in between requests the same entry.
        /// </summary>
        public void DownloadPackageInfo()
        {
            try
            {
                string downloadFilePath = AppPreferencesData.PackageServerAddress;

                if (!string.IsNullOrEmpty(downloadFilePath))
                {
                    var downloadPackageInfoList = serverRequestType == ServerRequestType.REQUEST_TYPE_PACKAGE_UPDATE ? updatePackageInfoList : updateErrorHintInfoList;

                    // The server address is followed by a track folder, then the entry's
                    // Description.Content, with the file name joined on by Path.Combine.
                    downloadFilePath += serverRequestType == ServerRequestType.REQUEST_TYPE_PACKAGE_UPDATE ? "/updates/LanrovelEngineering/" : "/updates/Help/";

                    // Does nothing when the server address is empty, the list is missing or empty,
                    // or the counter is past the end.
                    if (downloadPackageInfoList != null && downloadPackageInfoList.Count > 0 && currentDownloadCounter < downloadPackageInfoList.Count)
                    {
                        PackageInfoClass downloadPackage = downloadPackageInfoList[currentDownloadCounter];
                        downloadFilePath = Path.Combine(downloadFilePath + downloadPackage.Description.Content, downloadPackage.FileInfo.Filename);

                        HTTPCommunicationService httpCommunicationService = new HTTPCommunicationService();
                        httpCommunicationService.DownloadFile(downloadFilePath);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// Stores one downloaded entry in the temp folder and advances the counter. A null buffer
        /// or an exhausted list leaves the counter unchanged.
        /// </summary>
        public void SavePackageInfoFile(byte[] fileDataBuffer)
        {
            try
            {
                var packageInfoList = serverRequestType == ServerRequestType.REQUEST_TYPE_PACKAGE_UPDATE ? updatePackageInfoList : updateErrorHintInfoList;

                if (fileDataBuffer != null && packageInfoList != null && currentDownloadCounter < packageInfoList.Count)
                {
                    string tempDirPath = Path.Combine("LanrovelEngineeringPackages", "Temp");
                    string filePath = Path.Combine(tempDirPath, packageInfoList[currentDownloadCounter].FileInfo.Filename);
                    // A null root becomes empty so that Path.Combine in the path check doesn't
                    // throw.
                    string rootFolderPath = DependencyService.Get<IFileHandlerService>().GetRootFolderPath() ?? string.Empty;

                    // The file name comes from the server entry, so the write happens only when
                    // the resolved path stays inside the temp folder.
                    if (IsPathInsideFolder(Path.Combine(rootFolderPath, tempDirPath), Path.Combine(rootFolderPath, filePath))
                        && DependencyService.Get<IFileHandlerService>().WriteLPKFiles(filePath, fileDataBuffer))
                    {

                        string path = Path.Combine(DependencyService.Get<IFileHandlerService>().GetRootFolderPath(), filePath);

                        DependencyService.Get<IFileHandlerService>().ReadExternalFile(filePath);

                        FileInfo fileInfo = new FileInfo(path);
                        // The download counts as successful only on an exact size match; for
                        // example, 2000 bytes written against an expected 2048 is not recorded.
                        if (fileInfo.Length == packageInfoList[currentDownloadCounter].FileInfo.Size)
                        {
                            if (serverRequestType == ServerRequestType.REQUEST_TYPE_ERROR_HINT_UPDATE)
                            {
                                successfulErrorHintInfoList.Add(packageInfoList[currentDownloadCounter]);
                            }
                            else
                            {
                                successfulPackageInfoList.Add(packageInfoList[currentDownloadCounter]);
                            }
                        }
                    }

                    // The counter advances even when the write or the size check failed, so a
                    // failed entry is skipped rather than retried, and the hash will not be saved
                    // for this run.
                    currentDownloadCounter++;

                    // Reports the new counter and a progress text to subscribers after each entry.
                    MessagingCenter.Send(this, "FILE_UPDATE_PACKAGE", currentDownloadCounter);

                    MessagingCenter.Send(this, "FILE_UPLOAD_DOWNLOAD_PROGRESS_MESSAGE", LocalisedString.TXT_UPDATE_PACKAGE_IN_PROGRESS);
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// Resolves both paths with GetFullPath, which collapses ".." segments, and gives the base
        /// exactly one trailing separator, so a sibling such as "Temp2" is not counted as inside
        /// "Temp". For example, a file name of "../a.lpk" resolves outside ".../Temp/" and returns
        /// false. The comparison is ordinal and case-sensitive, and any exception returns false.
        /// </summary>
        private static bool IsPathInsideFolder(string baseFolder, string path)
        {
            try
            {
                string baseFullPath = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string fullPath = Path.GetFullPath(path);
                return fullPath.StartsWith(baseFullPath, StringComparison.Ordinal);
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Unpacks everything in the temp folder into the track's folder and continues only if that
        /// succeeds; it then saves the hash when all downloads succeeded, rewrites the local
        /// dictionary from the successful entries, and always resets the track.
        /// </summary>
        public bool UpdateLocalPackageInfo()
        {
            bool isUpdateCompleted = false;
            try
            {
                string lpkFilePath = Path.Combine("LanrovelEngineeringPackages", "Temp");
                string savePackageDirPath = serverRequestType == ServerRequestType.REQUEST_TYPE_PACKAGE_UPDATE ? Path.Combine("LanrovelEngineeringPackages", "LanrovelPackages") : Path.Combine("LanrovelEngineeringPackages", "ErrorHints");

                isUpdateCompleted = DependencyService.Get<IFileHandlerService>().UnzipLPKtoLDP(lpkFilePath, savePackageDirPath, true);
                if (isUpdateCompleted)
                {
                    var contentHash = serverRequestType == ServerRequestType.REQUEST_TYPE_PACKAGE_UPDATE ? XMLParserService.SerializeObject<PackageContentHash>(serverPackageContentHash) : XMLParserService.SerializeObject<PackageContentHash>(serverErrorHintHash);
                    var requestedInfoList = serverRequestType == ServerRequestType.REQUEST_TYPE_PACKAGE_UPDATE ? updatePackageInfoList : updateErrorHintInfoList;
                    var succeededInfoList = serverRequestType == ServerRequestType.REQUEST_TYPE_PACKAGE_UPDATE ? successfulPackageInfoList : successfulErrorHintInfoList;
                    // A null requested list counts as all succeeded. For example, with requested
                    // [A, B] and succeeded [A], this is false: the hash is not saved, so the next
                    // check sees a mismatch, and because the dictionary gains only A, B is offered
                    // again.
                    bool allPackagesSucceeded = requestedInfoList == null || requestedInfoList.TrueForAll(p => succeededInfoList.Contains(p));

                    if (!string.IsNullOrEmpty(contentHash) && allPackagesSucceeded)
                    {
                        if (serverRequestType == ServerRequestType.REQUEST_TYPE_PACKAGE_UPDATE)
                        {
                            AppPreferencesData.PackageContentHash = contentHash;
                        }
                        else
                        {
                            AppPreferencesData.ErrorHintHash = contentHash;
                        }
                    }

                    string packageFileName = serverRequestType == ServerRequestType.REQUEST_TYPE_PACKAGE_UPDATE ? "LanrovelPackages" : "ErrorHints";

                    string filePath = Path.Combine("LanrovelEngineeringPackages", packageFileName, "app.packages.dictionary");

                    var localPackageContent = DependencyService.Get<IFileHandlerService>().Read(filePath);

                    PackageDictionary updatedPackineInfo = null;

                    // When a local dictionary exists, successful entries go in first, then each
                    // local entry whose Identification.Id (as text) is not already present. For
                    // example, local {A1 id 1, B id 2} plus a successful {A2 id 1} gives {A2, B}.
                    if (!string.IsNullOrEmpty(localPackageContent))
                    {
                        var packageDict = new PackageDictionary()
                        {
                            PackageInfo = new List<PackageInfoClass>()
                        };

                        var localPackageDict = XMLParserService.DeserializeObject<PackageDictionary>(localPackageContent);

                        List<PackageInfoClass> updatedPackageInfoList = new List<PackageInfoClass>();
                        if (serverRequestType == ServerRequestType.REQUEST_TYPE_PACKAGE_UPDATE)
                        {
                            updatedPackageInfoList = successfulPackageInfoList;
                        }
                        else
                        {
                            updatedPackageInfoList = successfulErrorHintInfoList;
                        }

                        // If nothing succeeded or the local file does not parse, the result stays
                        // null and the dictionary file is not rewritten.
                        if (localPackageDict != null && localPackageDict.PackageInfo != null && updatedPackageInfoList != null && updatedPackageInfoList.Count > 0)
                        {
                            packageDict.PackageInfo.AddRange(updatedPackageInfoList);

                            foreach (var localPackageInfo in localPackageDict.PackageInfo)
                            {
                                string oldId = localPackageInfo.Identification.Id.ToString();
                                if (!packageDict.PackageInfo.Exists(delegate (PackageInfoClass item) { return item.Identification.Id.Equals(oldId); }))
                                {
                                    packageDict.PackageInfo.Add(localPackageInfo);
                                }
                            }

                            updatedPackineInfo = packageDict;
                        }
                    }
                    else
                    {
                        // With no local file, the stored server dictionary object is reused, with
                        // its entries replaced by the successful ones only, so failed entries are
                        // left out.
                        if (serverRequestType == ServerRequestType.REQUEST_TYPE_PACKAGE_UPDATE)
                        {
                            if (successfulPackageInfoList != null && successfulPackageInfoList.Count > 0)
                            {
                                serverPackageDictionary.PackageInfo.Clear();
                                serverPackageDictionary.PackageInfo.AddRange(successfulPackageInfoList);
                                updatedPackineInfo = serverPackageDictionary;
                            }
                        }
                        else if (serverRequestType == ServerRequestType.REQUEST_TYPE_ERROR_HINT_UPDATE)
                        {
                            if (successfulErrorHintInfoList != null && successfulErrorHintInfoList.Count > 0)
                            {
                                serverErrorHintDictionary.PackageInfo.Clear();
                                serverErrorHintDictionary.PackageInfo.AddRange(successfulErrorHintInfoList);
                                updatedPackineInfo = serverErrorHintDictionary;
                            }
                        }
                    }

                    // Both success lists are cleared whichever track ran, so the next run starts
                    // with none recorded.
                    successfulErrorHintInfoList.Clear();
                    successfulPackageInfoList.Clear();

                    if (updatedPackineInfo != null)
                    {
                        // Sorting by Description.Name with an ordinal comparison gives the written
                        // file the same order whatever order the merge produced.
                        updatedPackineInfo.PackageInfo.Sort((x, y) => string.Compare(x.Description.Name, y.Description.Name, StringComparison.Ordinal));
                        var packageContent = XMLParserService.SerializeObject<PackageDictionary>(updatedPackineInfo);
                        if (!string.IsNullOrEmpty(packageContent))
                        {
                            DependencyService.Get<IFileHandlerService>().Write(filePath, packageContent);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            // Placed outside the try block, so the counter and the active track's state are
            // cleared even after an exception.
            ResetData(true);
            return isUpdateCompleted;
        }

        /// <summary>
        /// Static count of queued entries, read through the shared static request type; returns
        /// zero when neither list exists or an exception is logged.
        /// </summary>
        public static int GetCountUpdatePackages()
        {
            int count = 0;
            try
            {
                if (serverRequestType == ServerRequestType.REQUEST_TYPE_PACKAGE_UPDATE && updatePackageInfoList != null)
                {
                    count = updatePackageInfoList.Count;
                }
                else if (updateErrorHintInfoList != null)
                {
                    count = updateErrorHintInfoList.Count;
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
            return count;
        }

        /// <summary>
        /// Always zeroes the counter; with true it also drops the active track's list, hash and
        /// dictionary, while false keeps them so the same list can be downloaded again from the
        /// first entry. The success lists are not touched here.
        /// </summary>
        public void ResetData(bool isException = true)
        {
            currentDownloadCounter = 0;

            if (isException)
            {
                try
                {
                    if (serverRequestType == ServerRequestType.REQUEST_TYPE_PACKAGE_UPDATE)
                    {
                        updatePackageInfoList?.Clear();
                        updatePackageInfoList = null;

                        serverPackageContentHash = null;
                        serverPackageDictionary = null;
                    }
                    else if (serverRequestType == ServerRequestType.REQUEST_TYPE_ERROR_HINT_UPDATE)
                    {
                        updateErrorHintInfoList?.Clear();
                        updateErrorHintInfoList = null;

                        serverErrorHintHash = null;
                        serverErrorHintDictionary = null;
                    }

                }
                catch (Exception ex)
                {
                    CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                }
            }

        }

        #endregion
    }
}
