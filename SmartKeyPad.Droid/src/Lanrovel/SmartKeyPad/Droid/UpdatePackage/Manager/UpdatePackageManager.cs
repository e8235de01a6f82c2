/*
 * Drives a package update in stages: it asks UpdatePackageExecuter whether updates exist and
 * enqueues the changed engineering and help packages with Android's DownloadManager. Once a
 * broadcast has arrived for every enqueued download, it moves the files to temp, unzips them and
 * copies their contents to internal storage. The nested receiver reaches the manager through a
 * static field that the constructor sets. It counts broadcasts in downloadCount against
 * activeDownloads, then runs Steps 3 to 5 on a new thread, each gated by isStepFailed. Failures go
 * through OnUpdatePackageFailedException, and AppPreferencesData.IsUpdateInProgress marks a
 * running update.
 */
using Android.Content;
using Android.Util;
using Java.Lang;
using Java.IO;
using System.Collections.Generic;
using System.IO;
using Android.OS;
using SmartKeyPad.UpdatePackageModels;
using Lanrovel.SmartKeyPad.Droid.UpdatePackage.Helper;
using System;
using SmartKeyPad.Common;
using SmartKeyPad.Droid.Utils;
using SmartKeyPad.Droid.UpdatePackage;
using SmartKeyPad.Droid.UpdatePackage.Helper;
using SmartKeyPad.Droid.UpdatePackage.Utils;
using Android.Views;
using Android.App;
using SmartKeyPad;
using System.Linq;
using SmartKeyPad.Utility;

namespace Lanrovel.SmartKeyPad.Droid.UpdatePackage.Manager
{
    public class UpdatePackageManager
    {
        /// <summary>
        /// Counts each non-null intent as one finished download without checking its action or
        /// download ID, so every broadcast it receives counts toward the total.
        /// </summary>
        public class DownloadCompleteReciever : BroadcastReceiver
        {
            public override void OnReceive(Context context, Intent intent)
            {
                try
                {
                    if (intent != null)
                    {
                        // Uses the static instance; if no manager has been constructed this
                        // throws, and the catch then cancels downloads from preferences instead.
                        updatePackageManager.downloadCount++;

                        // Equality triggers once: with 3 entries in activeDownloads, the third
                        // broadcast unregisters the receiver and starts the work.
                        if (updatePackageManager.activeDownloads.Count == updatePackageManager.downloadCount)
                        {
                            context.UnregisterReceiver(this);
                            // Steps 3 to 5 run off the broadcast thread, and exceptions there
                            // never reach this catch, so each step handles its own.
                            new Java.Lang.Thread(new Java.Lang.Runnable(() => {

                                // Skips the work if the update flag has been cleared in the
                                // meantime, for instance by an earlier failure.
                                if (AppPreferencesData.IsUpdateInProgress)
                                {
                                    updatePackageManager.downloadCount = 0;
                                    // isStepFailed is reset here and set by
                                    // OnUpdatePackageFailedException, so a failing step stops the
                                    // later ones; Step 4 never unzips after Step 3 fails to move
                                    // files.
                                    updatePackageManager.isStepFailed = false;
                                    updatePackageManager.Step3MoveLpkFilesFromDownloadsToTempDir();
                                    if (!updatePackageManager.isStepFailed)
                                        updatePackageManager.Step4UnzipLpkFilesAndDeleteLpksAfterUnzip();
                                    if (!updatePackageManager.isStepFailed)
                                        updatePackageManager.Step5MoveManifestAndContentFilesFromTempDirToInternalDir();
                                }
                               

                            })).Start();
                        }
                    }
                }
                catch (System.Exception e)
                {
                    // Clears the flag and cancels downloads: with an instance from
                    // activeDownloads, without one from the IDs saved in preferences by Step 2.
                    AppPreferencesData.IsUpdateInProgress = false;
                    if (updatePackageManager != null)
                    {
                        updatePackageManager.DeleteEnqueuedList();

                    }
                    else
                        RemoveFailedPackagesFromDownloads(context);
                }

            }

            /// <summary>
            /// Reads the comma-joined IDs saved by Step 2, so "12,15" yields two removals.
            /// DownloadManager.Remove cancels each download and deletes its file, and the
            /// preference is then cleared so the IDs are not removed again.
            /// </summary>
            private void RemoveFailedPackagesFromDownloads(Context context)
            {
                string activeDownloadsString = PrefUtils.GetString("ActiveDownloads");

                if (activeDownloadsString != null && activeDownloadsString.Length > 0)
                {
                    string[] activeDownloadIds = null;
                    if (activeDownloadsString.Contains(","))
                    {
                        activeDownloadIds = activeDownloadsString.Split(',');
                    }
                    else
                    {
                        activeDownloadIds = new string[] { activeDownloadsString };
                    }
                    DownloadManager downloadManager = (DownloadManager)context.GetSystemService(Context.DownloadService);

                    foreach (var id in activeDownloadIds)
                    {
                        downloadManager.Remove(long.Parse(id));
                    }
                    PrefUtils.SaveString("ActiveDownloads", null);
                }
            }
        }

        /// <summary>
        /// Set only by StartUpdatingPackages; whether it is null changes how
        /// OnUpdatePackageFailedException treats the in-progress flag.
        /// </summary>
        private IUpdatePackageListener callback;
        private string packageServerAddress;
        private Context context;
        /// <summary>
        /// Replaced by Step 3 with the packages actually moved to temp; Step 5 compares its count
        /// with activeDownloads.
        /// </summary>
        private List<PackageInfoWithType> successfulDownloads = new List<PackageInfoWithType>();
        private FileManager manager;
        private UpdatePackageExecuter updatePackageHelper;
        /// <summary>
        /// Maps download ID to package and is replaced by Step 2; the receiver's completion count
        /// and both cancel paths read it.
        /// </summary>
        private Dictionary<long, PackageInfoWithType> activeDownloads = new Dictionary<long, PackageInfoWithType>();
        private bool isStepFailed;

		public UpdatePackageManager(Context context, string packageServerAddress)
        {
            this.context = context;
            this.packageServerAddress = packageServerAddress;
            // The last constructed instance wins, so the receiver then works on this object's
            // state.
            updatePackageManager = this;
            downloadCount = 0;
            manager = new FileManager(context);
            updatePackageHelper = new UpdatePackageExecuter(manager, packageServerAddress);

        }



        /// <summary>
        /// Passing false also deletes the temporary dictionary and .chk files after the check; the
        /// result is returned unchanged.
        /// </summary>
        public int CheckForUpdate()
        {
            return Step1CheckForUpdates(false);
        }

        /// <summary>
        /// The nested receiver reads only this field to reach a manager.
        /// </summary>
        private static UpdatePackageManager updatePackageManager;

        #region callback

        /// <summary>
        /// Sets the flag before checking, so the later steps see it. Only a result of 3 sends the
        /// "toast" start broadcast and enqueues downloads; any other result clears the flag and
        /// reports failure without a notification.
        /// </summary>
        public void StartUpdatingPackages(IUpdatePackageListener callback)
        {
            AppPreferencesData.IsUpdateInProgress = true;
            this.callback = callback;

            try
            {
                int updateAvailable = Step1CheckForUpdates(true);
                if (updateAvailable == 3)
                {
                    Intent intent = new Intent("PACKAGE_UPDATE_STARTED");
                    intent.PutExtra("extra", "toast");
                    context.SendBroadcast(intent);
                    Step2DownloadLpkFiles();
                }
                else
                {
                    AppPreferencesData.IsUpdateInProgress = false;
                    callback?.OnPackageUpdateFailed();
                }
            }
            catch (System.Exception Exception)
            {
                // The shared handler shows a notification; when a callback is set, it leaves
                // IsUpdateInProgress for the callback to handle.
                OnUpdatePackageFailedException();
            }
            



        }
        #endregion 
        
        private int Step1CheckForUpdates(bool isUpdatePackages)
        {
            int isUpdateAvailable = updatePackageHelper.IsUpdatePackagesAvailable();
            if (!isUpdatePackages)
            {
                // Only the check-only path deletes these files; during an update they are kept.
                DeleteTempDictionaryNdDictionaryCheckFiles();
            }
            return isUpdateAvailable;
        }

        private void Step2DownloadLpkFiles()
        {
            try
            {
                List<PackageInfoClass> newPackagesLanrovelEngg = updatePackageHelper.CheckDictionariesForChanges(PackageType.LANROVEL_ENGINEERING_PACKAGE);
                List<PackageInfoClass> newPackagesHelp = updatePackageHelper.CheckDictionariesForChanges(PackageType.HELP);

                // Joins the external files path, a separator and the activity's external files
                // path into one string, then deletes that location if it exists and external
                // storage is mounted.
                Java.IO.File currentDirrr = new Java.IO.File(string.Concat(context.GetExternalFilesDir((string)null).ToString() + Java.IO.File.Separator, NativeAppUtility.ActivityContext.GetExternalFilesDir((string)null).AbsolutePath));

                string state = Android.OS.Environment.ExternalStorageState;
                
                if (currentDirrr.Exists() && state.Equals(Android.OS.Environment.MediaMounted))
                    manager.DeleteFileOrDirectory(currentDirrr);

                List<PackageInfoWithType> newPackages =
                   GetPackageInfoWithType(newPackagesLanrovelEngg, newPackagesHelp);

                if (newPackages.Count > 0)
                {
                    // Reset before enqueuing, so completions are counted from zero against the new
                    // activeDownloads.
                    downloadCount = 0;
                   
                    activeDownloads = updatePackageHelper.DownloadPackagesFromUpdateServer(context, newPackages);

                    StringBuffer sb = new StringBuffer();
                    foreach (var i in activeDownloads)
                    {
                        // Keys are joined with a trailing comma, so 12 and 15 give "12,15,". The
                        // last comma is dropped below, and nothing is saved for an empty map,
                        // where Length() - 1 would be -1.
                        sb.Append(i.Key).Append(',');
                    }

                    if (activeDownloads.Count > 0)
                    {
                        sb.DeleteCharAt(sb.Length() - 1);
                        PrefUtils.SaveString("ActiveDownloads", sb.ToString());
                    }
                }
                else
                {
                    // No changed packages: the flag is cleared, but no callback or notification
                    // fires.
                    AppPreferencesData.IsUpdateInProgress = false;
                }
            }
            catch (System.Exception Exception)
            {
                
                OnUpdatePackageFailedException();
            }
        }

        private void Step3MoveLpkFilesFromDownloadsToTempDir()
        {
            try
            {
                // Replaces the list, so only packages moved in this run count as successful.
                successfulDownloads = updatePackageHelper.MoveLpkFilesFromDownloadsToTempDir(context, activeDownloads);
            }
            catch (System.Exception Exception)
            {
                DeleteEnqueuedList();
                OnUpdatePackageFailedException();
            }
        }

        private void Step4UnzipLpkFilesAndDeleteLpksAfterUnzip()
        {
            
            try
            {
                // Both unzips run before the lpk folders are deleted; if either unzip throws,
                // those folders stay in temp and the downloads are cancelled.
                updatePackageHelper.UnzipLPKFilesFromTemporary(PackageType.LANROVEL_ENGINEERING_PACKAGE);
                updatePackageHelper.UnzipLPKFilesFromTemporary(PackageType.HELP);

                updatePackageHelper.DeleteDirectory(PackageType.LANROVEL_ENGINEERING_PACKAGE, DirType.TEMPORARY, "lpk");
                updatePackageHelper.DeleteDirectory(PackageType.HELP, DirType.TEMPORARY, "lpk");
            }
            catch (System.Exception Exception)
            {
                DeleteEnqueuedList();
                OnUpdatePackageFailedException();

            }

        }

        private void Step5MoveManifestAndContentFilesFromTempDirToInternalDir()
        {
            try
            {
                // All copies run before the dictionaries are built, and any exception skips the
                // rest and goes to the outer catch.
                updatePackageHelper.CopyDirectory(PackageType.LANROVEL_ENGINEERING_PACKAGE, DirType.TEMPORARY, DirType.INTERNAL, "manifest");
                updatePackageHelper.CopyDirectory(PackageType.LANROVEL_ENGINEERING_PACKAGE, DirType.TEMPORARY, DirType.INTERNAL, "ldp");
                updatePackageHelper.CopyDirectory(PackageType.LANROVEL_ENGINEERING_PACKAGE, DirType.TEMPORARY, DirType.INTERNAL, "manifest", "LanrovelPackages");
                updatePackageHelper.CopyDirectory(PackageType.LANROVEL_ENGINEERING_PACKAGE, DirType.TEMPORARY, DirType.INTERNAL, "ldp", "LanrovelPackages");
                updatePackageHelper.CopyDirectory(PackageType.HELP, DirType.TEMPORARY, DirType.INTERNAL, "manifest");
                updatePackageHelper.CopyDirectory(PackageType.HELP, DirType.TEMPORARY, DirType.INTERNAL, "xml");
                updatePackageHelper.CopyDirectory(PackageType.HELP, DirType.TEMPORARY, DirType.INTERNAL, "manifest", "ErrorHints");
                updatePackageHelper.CopyDirectory(PackageType.HELP, DirType.TEMPORARY, DirType.INTERNAL, "xml", "ErrorHints");
                updatePackageHelper.CopyDirectory(PackageType.HELP, DirType.TEMPORARY, DirType.INTERNAL, "manifest", string.Empty);
                updatePackageHelper.CopyDirectory(PackageType.HELP, DirType.TEMPORARY, DirType.INTERNAL, "xml", string.Empty);


                // Built from successfulDownloads, so packages that never reached temp are left
                // out.
                updatePackageHelper.BuildPackageDictionary(PackageType.LANROVEL_ENGINEERING_PACKAGE, successfulDownloads);
                updatePackageHelper.BuildPackageDictionary(PackageType.HELP, successfulDownloads);

                bool isCheckFileCopied = true;
                // Check files are copied only when every enqueued download was moved. With 3
                // enqueued and 2 moved they are skipped, yet isCheckFileCopied stays true and the
                // success notification lists the 2.
                if (activeDownloads.Count == successfulDownloads.Count)
                {
                    try
                    {
                        updatePackageHelper.CopyFile(PackageType.LANROVEL_ENGINEERING_PACKAGE, DirType.TEMPORARY, DirType.INTERNAL, "app.packages.dictionary.chk");
                        updatePackageHelper.CopyFile(PackageType.HELP, DirType.TEMPORARY, DirType.INTERNAL, "app.packages.dictionary.chk");
                    }
                    catch (System.Exception Exception)
                    {
                        isCheckFileCopied = false;
                        OnUpdatePackageFailedException();
                        AppPreferencesData.IsUpdateInProgress = false;
                    }
                }

                // Temp content folders are removed whether or not the check files were copied.
                updatePackageHelper.DeleteDirectory(PackageType.LANROVEL_ENGINEERING_PACKAGE, DirType.TEMPORARY, "manifest");
                updatePackageHelper.DeleteDirectory(PackageType.LANROVEL_ENGINEERING_PACKAGE, DirType.TEMPORARY, "ldp");
                updatePackageHelper.DeleteDirectory(PackageType.HELP, DirType.TEMPORARY, "manifest");
                updatePackageHelper.DeleteDirectory(PackageType.HELP, DirType.TEMPORARY, "xml");

                DeleteTempDictionaryNdDictionaryCheckFiles();

                List<string> updatedPackages = new List<string>();
                // One name per moved package, taken from PackageInfo.Description.Name, for the
                // notification.
                foreach (PackageInfoWithType packageInfoWithType in successfulDownloads)
                {
                    updatedPackages.Add(packageInfoWithType.PackageInfo.Description.Name);
                }

               
                if (isCheckFileCopied)
                {
                    ApplicationUtility.IsPackageUpdateComplete = true;
                    ShowNotificationWithSuccessfulDownloads(updatedPackages);
                }

                // Success is reported only if the flag is still set; the inner failure handler
                // above clears it, so the callback is then skipped.
                if (callback != null && AppPreferencesData.IsUpdateInProgress)
                {
                    // Uses the same action as the start broadcast; only its "dialog" extra tells
                    // them apart.
                    Intent intent = new Intent("PACKAGE_UPDATE_STARTED");
                    intent.PutExtra("extra", "dialog");
                    context.SendBroadcast(intent);
                    callback?.OnPackageUpdateFinished();
                }
               
            }
            catch (System.Exception e)
            {
                // An earlier failure in this step skips the temp cleanup above, then cancels
                // downloads and reports.
                DeleteEnqueuedList();
                OnUpdatePackageFailedException();

            }
        }

        /// <summary>
        /// Removes the temp dictionary and its .chk for both package types; called on the
        /// check-only path, after Step 5 and on every failure.
        /// </summary>
        private void DeleteTempDictionaryNdDictionaryCheckFiles()
        {
            updatePackageHelper.DeleteFileIfExist(PackageType.LANROVEL_ENGINEERING_PACKAGE, DirType.TEMPORARY, "app.packages.dictionary.chk");
            updatePackageHelper.DeleteFileIfExist(PackageType.LANROVEL_ENGINEERING_PACKAGE, DirType.TEMPORARY, "app.packages.dictionary");
            updatePackageHelper.DeleteFileIfExist(PackageType.HELP, DirType.TEMPORARY, "app.packages.dictionary.chk");
            updatePackageHelper.DeleteFileIfExist(PackageType.HELP, DirType.TEMPORARY, "app.packages.dictionary");
        }

    

        /// <summary>
        /// Tags each entry with its type, engineering packages first and then help, keeping each
        /// list's order.
        /// </summary>
        private List<PackageInfoWithType> GetPackageInfoWithType(List<PackageInfoClass> newPackagesLanrovelEngg, List<PackageInfoClass> newPackagesHelp)
        {
            List<PackageInfoWithType> newPackages = new List<PackageInfoWithType>();

            foreach (PackageInfoClass packageInfoWithType in newPackagesLanrovelEngg)
            {
                PackageInfoWithType tempPackageInfoWithType = new PackageInfoWithType(packageInfoWithType, PackageType.LANROVEL_ENGINEERING_PACKAGE);
                newPackages.Add(tempPackageInfoWithType);
            }

            foreach (PackageInfoClass packageInfoWithType in newPackagesHelp)
            {
                PackageInfoWithType tempPackageInfoWithType = new PackageInfoWithType(packageInfoWithType, PackageType.HELP);
                newPackages.Add(tempPackageInfoWithType);
            }

            return newPackages;

        }

        private void ShowUpdateFailedNotification()
        {
            if (context != null)
            {
                string title = global::SmartKeyPad.LocalisedString.TXT_TITLE_SMART_KEYPAD;
                string content = global::SmartKeyPad.LocalisedString.ERROR_TXT_UPDATE_FAILED;
                NotificationMaker notify = new NotificationMaker(context, title, content, true);
                notify.Show();
            }
        }

        /// <summary>
        /// Text is the count plus a localised suffix, e.g. "2 " + TXT_PACKAGES_UPDATED; the names
        /// list is passed only when it is non-empty.
        /// </summary>
        private void ShowNotificationWithSuccessfulDownloads(List<string> packages)
        {
            if (context != null)
            {
                string title = global::SmartKeyPad.LocalisedString.TXT_TITLE_SMART_KEYPAD;
                string content = packages.Count.ToString() + " " + global::SmartKeyPad.LocalisedString.TXT_PACKAGES_UPDATED;
                NotificationMaker notify = null;
                if (packages.Count > 0)
                {
                    notify = new NotificationMaker(context, title, content, packages, true);
                }
                else
                {
                    notify = new NotificationMaker(context, title, content, true);
                }
                notify.Show();
            }
        }

        /// <summary>
        /// Counts completion broadcasts for the receiver; reset by Step 2 and before Steps 3 to 5.
        /// </summary>
        int downloadCount = 0;
        /// <summary>
        /// DownloadManager.Remove cancels each entry in activeDownloads and deletes its downloaded
        /// file, partial or complete.
        /// </summary>
        private void DeleteEnqueuedList()
        {
            DownloadManager downloadManager = (DownloadManager)context.GetSystemService(Context.DownloadService);
            foreach (KeyValuePair<long, PackageInfoWithType> entry in activeDownloads)
            {
                downloadManager.Remove(entry.Key);
            }
        }

        private void OnUpdatePackageFailedException()
        {
            // Read on the receiver's worker thread to skip the later steps.
            isStepFailed = true;
            DeleteTempDictionaryNdDictionaryCheckFiles();
            ShowUpdateFailedNotification();
			// With a callback, IsUpdateInProgress is left unchanged here; without one, it is
			// cleared.
			if (callback != null)
            {
                callback?.OnPackageUpdateFailed();
            }
            else
            {
                AppPreferencesData.IsUpdateInProgress = false;
            }
        }
    }

}
