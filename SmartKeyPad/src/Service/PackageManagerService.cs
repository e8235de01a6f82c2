/*
 * Runs the package update cycle and looks up error hints in the files it downloads. The cycle is a
 * state machine kept in the shared communication service's ServerRequestType. First comes a
 * package check, then an error-hint check. If either needs updating and the user agrees, package
 * files are downloaded, then error-hint files. Each step runs through MessagingCenter callbacks
 * that this singleton subscribes to before starting a request and removes when the step ends.
 * Results go out as PACKAGE_UPDATE_COMPLETED with a bool, and the fields below carry state from
 * one callback to the next.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using SmartKeyPad.Common;
using SmartKeyPad.Communication;
using SmartKeyPad.Model;
using SmartKeyPad.Model.Parser;
using SmartKeyPad.Util;
using SmartKeyPad.Utility;
using SmartKeyPad.ViewModel;
using Xamarin.Forms;

namespace SmartKeyPad.Service
{
    public class PackageManagerService
    {
        /// <summary>
        /// Created eagerly, so the constructor's subscription to the progress pop-up is in place
        /// before any caller reaches SharedInstance.
        /// </summary>
        private static PackageManagerService service = new PackageManagerService();

        private LanrovelServerCommunicationService lanrovelCommunicationService;

        /// <summary>
        /// Text shown to the user at the end of a step; set by check responses and by download
        /// results.
        /// </summary>
        private string message = string.Empty;

        /// <summary>
        /// Whether the affirmative error-hint response asks the user before downloading; it is set
        /// back to false after asking, so the prompt appears once per check.
        /// </summary>
        private bool shouldDisplayDialog;

        /// <summary>
        /// Result of the package check, kept so that the later error-hint response can still start
        /// a download when only the packages need it.
        /// </summary>
        private bool isPackageUpdateAvailable;

        private bool isUpdatedSuccessfully;

        /// <summary>
        /// Cache used by GetErrorHints; it is only added to, never cleared, in this class.
        /// </summary>
        Dictionary<string, string> errorHints = new Dictionary<string, string>();

        private PackageManagerService()
        {
            lanrovelCommunicationService = LanrovelServerCommunicationService.SharedInstance;
            // The progress pop-up reports a cancel as a string, and the handler treats it like a
            // failed download carrying that string. MessagingCenter keys subscriptions by message
            // name, sender type and argument type, so this handler does not receive the bool
            // PACKAGE_UPDATE_COMPLETED messages this class sends.
            MessagingCenter.Subscribe<ProgressPopUpViewModel, string>(this, "PACKAGE_UPDATE_COMPLETED", onPackageUpdateCancel, null);
        }

        public static PackageManagerService SharedInstance
        {
            get {
                return service;
            }
        }

        /// <summary>
        /// Generic in the sender so that one handler serves both the Lanrovel and the HTTP sender.
        /// </summary>
        private async void onPackageUpdateAvailableResponseReceived<T>(T sender, PackageUpdateCheckResponse response)
        {
            // Both subscriptions are dropped together, so a reply from either sender ends this
            // check; CheckIsPackageUpdateIsAvailable adds them again for the next phase.
            MessagingCenter.Unsubscribe<LanrovelServerCommunicationService, PackageUpdateCheckResponse>(this, "PACKAGE_UPDATE_CHECK_COMPLETED");
            MessagingCenter.Unsubscribe<HTTPCommunicationService, PackageUpdateCheckResponse>(this, "PACKAGE_UPDATE_CHECK_COMPLETED");

            if (response != null)
            {
                if (lanrovelCommunicationService.ServerRequestType == ServerRequestType.REQUEST_TYPE_PACKAGE_UPDATE)
                {
                    isPackageUpdateAvailable = response.IsUpdatedRequired;
                    message = response.Message;
                    // Starts the second phase: with the state at PACKAGE_UPDATE, the call moves it
                    // to ERROR_HINT_UPDATE and sends the error-hint check, reusing the stored
                    // dialog flag.
                    CheckIsPackageUpdateIsAvailable(shouldDisplayDialog);
                }
                else if (lanrovelCommunicationService.ServerRequestType == ServerRequestType.REQUEST_TYPE_ERROR_HINT_UPDATE)
                {
                    message = response.Message;
                    // A download is started if either check needs it, unless the user has already
                    // cancelled. For example, packages true and hints false still downloads.
                    if ((response.IsUpdatedRequired || isPackageUpdateAvailable) && !ApplicationUtility.IsUpdatePackageCancelTapped)
                    {
                        // Without a dialog the download counts as allowed.
                        var permissionStatus = true;
                        if (shouldDisplayDialog) {
                            permissionStatus = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(string.Empty, message, LocalisedString.TXT_YES_CAMEL_CASE, LocalisedString.TXT_NO_CAMEL_CASE);
                            shouldDisplayDialog = false;
                        }

                        var updatePackageState = AppPreferencesData.UpdateOfPackages;
                        // In the automatic modes a toast is shown unless an update pop-up is
                        // already present, and it is shown even if the user has just declined.
                        if (updatePackageState == UpdateOfPackage.AutomaticallyOnlyViaWiFi || updatePackageState == UpdateOfPackage.Automatically)
                        {
                            if (!UpdateOfPackagesModel.IsPopUpPresent)
                            {
                                DependencyService.Get<IToastService>().ShowCenteredToastMessage(LocalisedString.TXT_UPDATE_PACKAGE_IN_PROGRESS_AUTO, 5000);
                            }
                        }

                        if (permissionStatus)
                        {
                            updatePackages();
                        }
                    }
                    else
                    {
                        // Nothing to download, so listeners are told the cycle ended without an
                        // update.
                        MessagingCenter.Send(this, "PACKAGE_UPDATE_COMPLETED", false);

                        // The reply text is shown unless the user cancelled or only notifications
                        // are wanted; the cancel flag is cleared afterwards for the next cycle.
                        if (!ApplicationUtility.IsUpdatePackageCancelTapped && AppPreferencesData.UpdateOfPackages != UpdateOfPackage.NotificationOnly)
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(string.Empty, response.Message, LocalisedString.TXT_OK_CAMEL_CASE);
                        }

                        ApplicationUtility.IsUpdatePackageCancelTapped = false;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the state back to PACKAGE_UPDATE so the package files are fetched first. It marks
        /// the stored record as not completed with an empty time and subscribes to per-file results
        /// and errors before the first download starts.
        /// </summary>
        private void updatePackages()
        {
            lanrovelCommunicationService.ServerRequestType = ServerRequestType.REQUEST_TYPE_PACKAGE_UPDATE;
            UpdateUpdatePackageUserDefaults(string.Empty, false);
            Xamarin.Forms.MessagingCenter.Subscribe<HTTPCommunicationService, byte[]>(this, "FILE_DOWNLOAD_COMPLETED", onFileDownloadCompleted);
            Xamarin.Forms.MessagingCenter.Subscribe<HTTPCommunicationService, string>(this, "PACKAGE_UPDATE_COMPLETED", onPackageUpdateCompletedWithError);
            lanrovelCommunicationService.DownloadPackageInfo();
        }

        /// <summary>
        /// Called once per downloaded file: each buffer is saved, and the next download is started
        /// until the service reports the current set complete; only then does the phase logic below
        /// run.
        /// </summary>
        private void onFileDownloadCompleted(HTTPCommunicationService sender, byte[] fileDataBuffer)
        {
            lanrovelCommunicationService.SavePackageInfoFile(fileDataBuffer);

            if (!lanrovelCommunicationService.IsPackageDowloadingCompleted())
            {
                lanrovelCommunicationService.DownloadPackageInfo();
                return;
            }

            var shouldUnsubscribe = true;

            if (lanrovelCommunicationService.ServerRequestType == ServerRequestType.REQUEST_TYPE_PACKAGE_UPDATE)
            {
                // Applies the package files; the message set here is replaced if the final block
                // below runs.
                if (isUpdatedSuccessfully = lanrovelCommunicationService.UpdateLocalPackageInfo())
                {
                    message = LocalisedString.TXT_PACKAGES_UPDATED;
                }
                else
                {
                    message = LocalisedString.ERROR_TXT_UPDATE_FAILED;
                }

                // Moves on to the error-hint files. If any remain to fetch, the subscriptions stay
                // and this method runs again for them, finishing through the block below in the
                // ERROR_HINT_UPDATE state.
                lanrovelCommunicationService.ServerRequestType = ServerRequestType.REQUEST_TYPE_ERROR_HINT_UPDATE;

                if (!lanrovelCommunicationService.IsPackageDowloadingCompleted())
                {
                    shouldUnsubscribe = false;
                    lanrovelCommunicationService.DownloadPackageInfo();
                }
            }

            // End of the cycle: the state returns to NONE. A second UpdateLocalPackageInfo call
            // decides the stored time, the message and the bool sent to listeners.
            if (shouldUnsubscribe)
            {
                lanrovelCommunicationService.ServerRequestType = ServerRequestType.REQUEST_TYPE_NONE;
                MessagingCenter.Unsubscribe<HTTPCommunicationService, byte[]>(this, "FILE_DOWNLOAD_COMPLETED");

                if (lanrovelCommunicationService.UpdateLocalPackageInfo())
                {
                    isUpdatedSuccessfully = true;
                    // The stored record uses current-culture day and month names, while LastUpdate
                    // uses the invariant culture, so the two strings can differ in language.
                    UpdateUpdatePackageUserDefaults(DateTime.Now.ToString("dddd, MMMM d, yyyy HH:mm:ss"), true);
                    AppPreferencesData.LastUpdate = DateTime.Now.ToString("dddd, MMMM d, yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                    message = LocalisedString.TXT_PACKAGES_UPDATED;
                }
                else
                {
                    isUpdatedSuccessfully = false;
                    message = LocalisedString.ERROR_TXT_UPDATE_FAILED;
                }

                // The alert is not awaited, so PACKAGE_UPDATE_COMPLETED goes out while it is still
                // on screen.
                Xamarin.Forms.Application.Current.MainPage.DisplayAlert(string.Empty, message, LocalisedString.TXT_OK_CAMEL_CASE);
                MessagingCenter.Send(this, "PACKAGE_UPDATE_COMPLETED", isUpdatedSuccessfully);
            }
        }

        /// <summary>
        /// Handles both a download error from the HTTP service and a cancel forwarded from the
        /// pop-up with a null sender.
        /// </summary>
        private void onPackageUpdateCompletedWithError(HTTPCommunicationService sender, string errorMessage)
        {
            // Subscriptions are removed first; the package-phase branch below adds them back when
            // it goes on to the error hints.
            MessagingCenter.Unsubscribe<HTTPCommunicationService, byte[]>(this, "FILE_DOWNLOAD_COMPLETED");
            MessagingCenter.Unsubscribe<HTTPCommunicationService, string>(this, "PACKAGE_UPDATE_COMPLETED");

            if (errorMessage.Equals("UPDATE_CANCEL_CLICKED"))
            {
                lanrovelCommunicationService.ResetData(false);
            }
            else
            {
                lanrovelCommunicationService.ResetData(true);
            }

            var shouldUnsubscribe = true;

            // A failed package step does not end the cycle: its error is kept as the message
            // and the error-hint download is still tried.
            if (lanrovelCommunicationService.ServerRequestType == ServerRequestType.REQUEST_TYPE_PACKAGE_UPDATE && !errorMessage.Equals("UPDATE_CANCEL_CLICKED"))
            {
                message = errorMessage;
                lanrovelCommunicationService.ServerRequestType = ServerRequestType.REQUEST_TYPE_ERROR_HINT_UPDATE;
                if (!lanrovelCommunicationService.IsPackageDowloadingCompleted())
                {
                    shouldUnsubscribe = false;
                    Xamarin.Forms.MessagingCenter.Subscribe<HTTPCommunicationService, byte[]>(this, "FILE_DOWNLOAD_COMPLETED", onFileDownloadCompleted);
                    Xamarin.Forms.MessagingCenter.Subscribe<HTTPCommunicationService, string>(this, "PACKAGE_UPDATE_COMPLETED", onPackageUpdateCompletedWithError);
                    lanrovelCommunicationService.DownloadPackageInfo();
                }
            }

            // Since && binds tighter than ||, this reads (shouldUnsubscribe && ERROR_HINT_UPDATE)
            // || cancel. A cancel always ends the cycle, and an error in the hint phase ends it
            // unless hint downloads were just restarted. An error while the state is NONE sends
            // nothing.
            if (shouldUnsubscribe && lanrovelCommunicationService.ServerRequestType == ServerRequestType.REQUEST_TYPE_ERROR_HINT_UPDATE || errorMessage.Equals("UPDATE_CANCEL_CLICKED"))
            {
                if (!errorMessage.Equals("UPDATE_CANCEL_CLICKED"))
                {
                    // A no-internet error stays silent when updates run automatically over Wi-Fi
                    // only; any other error, or any other mode, is shown.
                    if (!errorMessage.Equals(LocalisedString.ERROR_TXT_NO_INTERNET_ACCESS) || AppPreferencesData.UpdateOfPackages != UpdateOfPackage.AutomaticallyOnlyViaWiFi)
                    {
                        Xamarin.Forms.Application.Current.MainPage.DisplayAlert(string.Empty, errorMessage, LocalisedString.TXT_OK_CAMEL_CASE);
                    }
                }

                MessagingCenter.Send(this, "PACKAGE_UPDATE_COMPLETED", false);
            }
        }

        /// <summary>
        /// Every string from the pop-up takes the error path, where only UPDATE_CANCEL_CLICKED is
        /// handled as a cancel.
        /// </summary>
        private void onPackageUpdateCancel(ProgressPopUpViewModel sender, string massage)
        {
            onPackageUpdateCompletedWithError(null, massage);
        }

        /// <summary>
        /// Entry point for a check, and each call advances the state one step: NONE becomes
        /// PACKAGE_UPDATE, PACKAGE_UPDATE becomes ERROR_HINT_UPDATE, and other states stay.
        /// Exceptions are logged and not rethrown, so the state may already have advanced when one
        /// occurs.
        /// </summary>
        public void CheckIsPackageUpdateIsAvailable(bool shouldDisplayDialog)
        {
            try {
	            this.shouldDisplayDialog = shouldDisplayDialog;

	            if (lanrovelCommunicationService.ServerRequestType == ServerRequestType.REQUEST_TYPE_NONE)
	            {
	                lanrovelCommunicationService.ServerRequestType = ServerRequestType.REQUEST_TYPE_PACKAGE_UPDATE;
	            }
	            else if (lanrovelCommunicationService.ServerRequestType == ServerRequestType.REQUEST_TYPE_PACKAGE_UPDATE)
	            {
	                lanrovelCommunicationService.ServerRequestType = ServerRequestType.REQUEST_TYPE_ERROR_HINT_UPDATE;
	            }

	            Xamarin.Forms.MessagingCenter.Subscribe<LanrovelServerCommunicationService, PackageUpdateCheckResponse>(this, "PACKAGE_UPDATE_CHECK_COMPLETED", onPackageUpdateAvailableResponseReceived);
	            Xamarin.Forms.MessagingCenter.Subscribe<HTTPCommunicationService, PackageUpdateCheckResponse>(this, "PACKAGE_UPDATE_CHECK_COMPLETED", onPackageUpdateAvailableResponseReceived);
	            lanrovelCommunicationService.CheckForPackageUpdateAvailability();
	        } catch (Exception e) {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message, "CheckIsPackageUpdateIsAvailable");
            }
        }

        /// <summary>
        /// Rewrites the update record kept as XML in preferences. An existing record keeps its
        /// other fields and receives the two values, while an empty preference starts a new record.
        /// </summary>
        public static void UpdateUpdatePackageUserDefaults(string lastUpdatedTime, bool isPackageUpdateCompleted)
        {
            UpdatePackageModel packageModel = null;
            var updatePackageModel = AppPreferencesData.UpdatePackageModel;
            if (!string.IsNullOrEmpty(updatePackageModel))
            {
                packageModel = XMLParserService.DeserializeObject<UpdatePackageModel>(updatePackageModel);
                if (packageModel != null)
                {
                    packageModel.IsPackageUpdateCompleted = isPackageUpdateCompleted;
                    packageModel.LastUpdatedTime = lastUpdatedTime;
                }
            }
            else
            {
                packageModel = new UpdatePackageModel() { IsPackageUpdateCompleted = isPackageUpdateCompleted, LastUpdatedTime = lastUpdatedTime };
            }

            updatePackageModel = XMLParserService.SerializeObject(packageModel);
            AppPreferencesData.UpdatePackageModel = updatePackageModel;
        }

        /// <summary>
        /// The cache maps an encoded type pattern, minus its first 4 characters, to an error-hint
        /// file name; a product type matches a key it continues with from its fifth character.
        /// </summary>
        public ErrorHint GetErrorHints(string encodedTypePattern)
        {
            ErrorHint errorHint = null;
            string localPackageDictionaryPath = Path.Combine("LanrovelEngineeringPackages", "ErrorHints");
            // Only the hint documents (*.xml); the folder also keeps their package manifests and
            // dictionary, which are no error hints.
            FileDataModel[] errorHintFiles = Xamarin.Forms.DependencyService.Get<IFileHandlerService>().GetFileListOnPath(localPackageDictionaryPath, true)?
                .Where(fileModel => fileModel.FileName.EndsWith(".xml", StringComparison.OrdinalIgnoreCase)).ToArray();

            try
            {
                // With nothing cached yet, every xml file is read and the cache is built while
                // searching.
                if (errorHints.Count == 0)
                {
                    return PopulateErrorHintsDictionary(encodedTypePattern, localPackageDictionaryPath, errorHintFiles);
                }
                else
                {
                    // Cached keys are tried in dictionary order, and the first whose file reads
                    // non-empty wins. For example, pattern ABCD1234XY has tail 1234XY, which
                    // matches key 1234. A pattern shorter than four characters throws here, and
                    // the exception is logged so null is returned.
                    foreach (var key in errorHints.Keys)
                    {
                        if (encodedTypePattern.Substring(4).StartsWith(key, StringComparison.Ordinal))
                        {
                            string fileContents = Path.Combine(localPackageDictionaryPath, errorHints[key]);
                            string errorHintXMLDataTemp = Xamarin.Forms.DependencyService.Get<IFileHandlerService>().Read(fileContents);

                            if (!string.IsNullOrEmpty(errorHintXMLDataTemp))
                            {
                                return XMLParserService.DeserializeObject<ErrorHint>(errorHintXMLDataTemp);
                            }
                        }
                    }

                    // When no cached key matched, only files not yet in the cache are read, so
                    // files added since the last fill are picked up without re-reading old ones.
                    var newErrorHintFiles = errorHintFiles.Where(fileModel => !errorHints.ContainsValue(fileModel.FileName));
                    errorHint = PopulateErrorHintsDictionary(encodedTypePattern, localPackageDictionaryPath, newErrorHintFiles.Cast<FileDataModel>().ToArray());
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message, "GetErrorHints");
            }

            return errorHint;
        }

        /// <summary>
        /// Reads each file whose name matches the UI language or contains en and records its
        /// pattern tail in the cache. It returns the hint whose tail is a prefix of the requested
        /// tail; if several match, the last one read wins, and null means none matched.
        /// </summary>
        private ErrorHint PopulateErrorHintsDictionary(string encodedTypePattern, string localPackageDictionaryPath, FileDataModel[] errorHintFiles)
        {
            ErrorHint errorHint = null;

            if (errorHintFiles != null && errorHintFiles.Count() > 0)
            {
                foreach (FileDataModel fileModel in errorHintFiles)
                {
                    // Every name here ends in .xml, so a dot is found; the extension is cut off so
                    // it cannot take part in the language test.
                    string temp = fileModel.FileName.Substring(0, fileModel.FileName.LastIndexOf('.'));
                    // The parent culture gives the language without its region, e.g. de-DE gives
                    // de, which is matched anywhere in the name, ignoring case.
                    if (temp.IndexOf(CultureInfo.CurrentUICulture.Parent.Name, StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {
                        string fileContents = Path.Combine(localPackageDictionaryPath, fileModel.FileName);
                        string errorHintXMLDataTemp = Xamarin.Forms.DependencyService.Get<IFileHandlerService>().Read(fileContents);

                        if (!string.IsNullOrEmpty(errorHintXMLDataTemp))
                        {
                            ErrorHint newErrorHint = XMLParserService.DeserializeObject<ErrorHint>(errorHintXMLDataTemp);
                            var encodedpattern = newErrorHint.Device.EncodedTypePattern.Remove(0, 4);

                            // The first file read for a pattern owns its key, and later files with
                            // the same pattern are skipped even in another language, so file order
                            // decides which language a pattern maps to.
                            if (!errorHints.ContainsKey(encodedpattern))
                            {
                                errorHints.Add(encodedpattern, fileModel.FileName);
                                if (encodedTypePattern.Substring(4).StartsWith(encodedpattern, StringComparison.Ordinal))
                                {
                                    errorHint = newErrorHint;
                                }
                            }
                        }
                    }
                    else if (temp.IndexOf("en", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {
                        string fileContents = Path.Combine(localPackageDictionaryPath, fileModel.FileName);
                        string errorHintXMLData = Xamarin.Forms.DependencyService.Get<IFileHandlerService>().Read(fileContents);
                        if (!string.IsNullOrEmpty(errorHintXMLData))
                        {
                            ErrorHint newErrorHint = XMLParserService.DeserializeObject<ErrorHint>(errorHintXMLData);
                            var encodedpattern = newErrorHint.Device.EncodedTypePattern.Remove(0, 4);
                            if (!errorHints.ContainsKey(encodedpattern))
                            {
                                errorHints.Add(encodedpattern, fileModel.FileName);
                                if (encodedTypePattern.Substring(4).StartsWith(encodedpattern, StringComparison.Ordinal))
                                {
                                    errorHint = newErrorHint;
                                }
                            }
                        }
                    }
                }
            }

            return errorHint;
        }
    }
}
