using System;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Net;
using Android.Views;

using AndroidX.Work;
using Java.Lang;
using Java.Util.Concurrent;

using SmartKeyPad;
using SmartKeyPad.Common;
using SmartKeyPad.Droid;
using SmartKeyPad.Droid.Utils;
using static SmartKeyPad.Service.GDCFileService;
using SmartKeyPad.Droid.Services;
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.ViewModel;
using SmartKeyPad.Util;
using SmartKeyPad.UI;
using Class = Java.Lang.Class;
using Console = System.Console;
using Exception = System.Exception;

using SmartKeyPad.Model;
using Xamarin.Essentials;
using Android.Widget;
using SmartKeyPad.Droid.UpdatePackage.UpdatePackageWorker;

using SmartKeyPad.Droid.UpdatePackage.Utils;
using SmartKeyPad.Service;
using Acr.UserDialogs;
using SmartKeyPad.Utility;

namespace SmartKeyPad.Droid
{
    //Launch Mode - SingleTask used to create single instance of the activity
    [Activity(Label = "SmartKeyPad.Droid", Icon = "@drawable/ic_launcher_smart_keypad_small", Theme = "@style/MyTheme", LaunchMode = LaunchMode.SingleTask, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// Set only by the permission-result path; the task runs the same legacy migration as
        /// OnResume, and both take the lock on this activity so only one migration runs at a time.
        /// </summary>
        private Task migrationTaskOnRequestPermissions;

        /// <summary>
        /// Assigned in OnCreate before LoadApplication, so shared code reading Instance during app
        /// start sees this activity; with SingleTask launch mode there is one instance to point at.
        /// </summary>
        private static MainActivity instance;

        /// <summary>
        /// Registered in OnResume and unregistered in OnPause, so it only gets package-update
        /// broadcasts while the activity is in the foreground.
        /// </summary>
        UpdateReceiver updateReceiver = new UpdateReceiver();
        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static MainActivity Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        ///   This method is an override of the OnCreate Method of the Activity class. 
        ///   This method also check the event and reads the selected file from the file explorer and save internal storage of the application
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            // The tab and toolbar layouts must be set before base.OnCreate, because the Forms
            // activity inflates them during its own creation.
            base.OnCreate(bundle);
            Xamarin.Forms.Forms.Init(this, bundle);
            Platform.Init(this, bundle);

            AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironmentOnUnhandledExceptionRaiser;

            AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;

            //Call method to Register callback of DFU
            WifiSettings.RegisterMethod();

            instance = this;
            UserDialogs.Init(this);

            // Must be set before MoveGDCfiletoScopedStorage, which builds the Imported path from
            // ActivityContext.
            NativeAppUtility.ActivityContext = this;
            if (Intent.Data != null)
            {
                // The file is imported before the Forms app is created, so App(true) can show the
                // file that was just imported. The folders and the file service's base paths come
                // from CreateFileStructure, which App.OnStart runs only after this, so it runs here
                // first.
                Xamarin.Forms.DependencyService.Get<IFileHandlerService>().CreateFileStructure();
                MoveGDCfiletoScopedStorage(Intent.Data);
                LoadApplication(new App(true));
                InitializeComponents();
            }
            if (Intent.Data == null)
            {
                LoadApplication(new App(false));
                InitializeComponents();

            }

        }

        private void InitializeComponents()
        {
            var platformApi = Xamarin.Forms.DependencyService.Get<IPlatformApiDetails>();
            platformApi.RequestPhonePermissions();

            if ((int)Build.VERSION.SdkInt >= 21)
            {
                if ((int)Build.VERSION.SdkInt >= 30)
                {
                    Window.SetDecorFitsSystemWindows(true); // true is default setting
                }
                else
                {
                    Window.DecorView.SystemUiVisibility = StatusBarVisibility.Visible;
                }
                FieldInfo field;

                // Get the _statusBarHeight value by retriving the FormsAppCompatActivity value.
                field = typeof(Xamarin.Forms.Platform.Android.FormsAppCompatActivity).GetField("_statusBarHeight", BindingFlags.NonPublic | BindingFlags.Instance);

                // Set the height of the status bar to Zero
                if (field != null) { field.SetValue(this, 0); }
                Window.SetStatusBarColor(new Color(0, 0, 0, 255));
            }

            // Cleared on every launch so shared code treats the package update as pending until
            // the update service reports otherwise.
            ApplicationUtility.IsPackageUpdateComplete = false;
            StartUpdatePackageService();

        }

        /// <summary>
        /// This method is an override of the OnDestroy Method of the Activity  class
        /// This would stop the communication established with the drive so that no memory leak happens
        /// </summary>
        protected override void OnDestroy()
        {
            Xamarin.Forms.MessagingCenter.Send<object>(this, "Stop the communication with drive");
            base.OnDestroy();
        }

        protected override void OnPause()
        {
            base.OnPause();
            // UnRegister BroadCast receivers
            UnregisterReceiver(updateReceiver);
        }
        protected override void OnStop()
        {
            Xamarin.Forms.MessagingCenter.Send<object>(this, "OnStop Called");
            base.OnStop();
        }
        //Handles the APK Thread unhandled exception related to IO Connection once drive is disconnected
        private static void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs)
        {
            if (unhandledExceptionEventArgs.ExceptionObject != null)
            {
                // Only the message, inner exception and stack trace are logged; the exception is
                // not marked handled here.
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ((Exception)unhandledExceptionEventArgs.ExceptionObject).Message + " "
                                                    + ((Exception)unhandledExceptionEventArgs.ExceptionObject)?.InnerException);
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ((Exception)unhandledExceptionEventArgs.ExceptionObject).StackTrace);
                // Breaks only when a debugger is attached; otherwise the call has no effect.
                Debugger.Break();
            }
        }
        //Handles the APK UI Thread unhandled exception related to IO Connection once drive is disconnected
        private static void AndroidEnvironmentOnUnhandledExceptionRaiser(object sender, RaiseThrowableEventArgs raiseThrowableEventArgs)
        {

            if (raiseThrowableEventArgs.Exception != null)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, raiseThrowableEventArgs.Exception.Message + " "
                                                          + raiseThrowableEventArgs.Exception?.InnerException);
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, raiseThrowableEventArgs.Exception.StackTrace);
                Debugger.Break();
            }

        }

        //This method reads the selected file from the file explorer, saves data in MemoryStream and saves the file in external scope storage  
        private bool MoveGDCfiletoScopedStorage(Android.Net.Uri uri)
        {
            bool isFileGenerated = false;
            Stream stream = null;
            MemoryStream mStream = null;
            StreamReader sr = null;

            try
            {
                // The existence check runs on the original display name before any data is read;
                // UpdatedFileName differs from CurrentFileName only when a same-named file already
                // sits in Imported.
                string CurrentFileName = getFileName(uri);
                string UpdatedFileName = CheckIfFileExists(CurrentFileName);

                stream = ContentResolver.OpenInputStream(uri);
                mStream = new MemoryStream();
                // The content stream is copied into memory so it can be read both as text lines
                // and as raw bytes for the direct-copy branch.
                stream.CopyTo(mStream);
                var Directory = System.IO.Path.Combine(NativeAppUtility.ActivityContext.GetExternalFilesDir(null).AbsolutePath, "Imported");

                //Reset the streamreader position to 0 - or starting position
                mStream.Seek(0, SeekOrigin.Begin);
                List<string> arryOfLines = new List<string>();

                sr = new StreamReader(mStream);
                while (!sr.EndOfStream)
                {
                    arryOfLines.Add(sr.ReadLine());
                }
                string[] allLines = arryOfLines.ToArray();


                // Parse The updated GDC file to avoid Parameter Set version mistmatch.
                GDCFileModel FileModel = GDCFileServiceSharedInstance.parseExternalGDCFileData(true, allLines);
                GDCFileModel fileModel = GDCFileServiceSharedInstance.parseExternalGDCFileData(false, allLines);

                if (fileModel != null)
                {
                  fileModel.FileHeader = new GDCFileHeader(FileModel.FileHeader);
                }

                // When the name clashes, the dialog is shown and this method returns at once. The
                // write happens later in a button callback, and both callbacks close over
                // fileModel, which stays valid after this method's finally block.
                if (!CurrentFileName.Equals(UpdatedFileName))
                {
                    isFileGenerated = true;
                    AlertDialog alert = new AlertDialog.Builder(this).Create();
                    alert.SetCanceledOnTouchOutside(false);
                    alert.SetTitle(string.Empty);
                    alert.SetMessage(LocalisedString.TXT_PARAMETER_SET_OVERWRITE_PERMISSION);
                    alert.SetButton(LocalisedString.TXT_YES_CAMEL_CASE, (c, ev) =>
                    {
                        // Handle functionality of Rewrite existing file.
                        if (GDCFileServiceSharedInstance.DeleteGDCFile(FileStorageType.Download, CurrentFileName))
                        {
                            GDCFileServiceSharedInstance.WriteHeaderAndParameterSetEntries(CurrentFileName, fileModel, FileStorageType.Download);
                        }

                        App.RefreshScopedStorageList(false,true);
                    });

                    alert.SetButton2(LocalisedString.TXT_NO_CAMEL_CASE, (c, ev) =>
                    {
                        // Handle functionality of rename the current file with updated name.
                        CurrentFileName = UpdatedFileName;

                        GDCFileServiceSharedInstance.WriteHeaderAndParameterSetEntries(CurrentFileName, fileModel, FileStorageType.Download);
                        App.RefreshScopedStorageList(false, true);

                    });
                    alert.Show();
                }
                else if (!CurrentFileName.Equals(FileModel.FileHeader.FileName))
                {
                    GDCFileServiceSharedInstance.WriteHeaderAndParameterSetEntries(CurrentFileName, fileModel, FileStorageType.Download);
                }
                else
                {
                    // Writing the Bytes of selected file to the directory "Imported" in External Scoped Storage.
                    File.WriteAllBytes(System.IO.Path.Combine(Directory, CurrentFileName), mStream.ToArray());
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);

            }
            finally {
                
                if (sr != null) sr.Close();
            
                if (stream != null) stream.Close();
            
                if (mStream != null) mStream.Close();

                stream?.Dispose();
                mStream?.Dispose();
            }

            return isFileGenerated;
        }

        /// <summary>
        ///  Checks the file name in external scoped storages, if the file already exists in the location it checks for the file general
        /// </summary>
        /// <returns>value of the file name to save</returns>
        /// <param name="filename">Current File name</param>
        private string CheckIfFileExists(string filename)
        {
            string fileName = string.Empty;

            try
            {
                var Directory = System.IO.Path.Combine(NativeAppUtility.ActivityContext.GetExternalFilesDir(null).AbsolutePath, "Imported");
                // Returns the name unchanged when it is not in Imported yet. Directory.GetFiles
                // never returns null, so that part of the condition is always true.
                if (File.Exists(System.IO.Path.Combine(Directory,filename)) && System.IO.Directory.GetFiles(Directory) != null)
                {
                    // The replacement removes every ".gdc" in the name, not only the extension.
                    string filenameWithoutextension = filename.Contains(".gdc") ? filename.Replace(".gdc", string.Empty) : filename;

                    // Collects the first run of digits left after removing the base name from each
                    // sibling file. For base "set" with files "set(1)" and "set(3)", the list is
                    // {1, 3}.
                    var list = from file in System.IO.Directory.GetFiles(Directory)
                               select new
                               {
                                   fileInList = System.IO.Path.GetFileNameWithoutExtension(file)
                               }
                         into c
                               where c.fileInList.StartsWith(filenameWithoutextension)
                               && Regex.Match(c.fileInList.Replace(filenameWithoutextension, ""), "\\d+").Success
                               select Convert.ToInt32(Regex.Match(c.fileInList.Replace(filenameWithoutextension, ""), "\\d+").Value);

                    int index = 1;
                    // Chooses the lowest positive number not yet used, trying up to count + 1.
                    // With {1, 3} the loop stops at 2; with {1, 2} it reaches 3. The query is run
                    // again on every check.
                    for (; index <= list.ToList().Count; index++) { if (!list.Contains(index)) break; }
                    fileName = filenameWithoutextension + "(" + index + ")";
                   
                }
                else
                {
                    return filename;
                }


            }
            catch(Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }

            return fileName + ".gdc";
            
        }

        /// <summary>
        /// This method would be called whenever a new Intent is given by the OS to the screen.
        /// Whenever a .gdc file is selected or an intent is given by any other programs to open it in an app. 
        /// This method would be called.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            // This is reached when OpenGDCActivity forwards another file while this SingleTask
            // activity is already running; the file is imported, then the transfer screen is
            // requested.
            MoveGDCfiletoScopedStorage(intent.Data);

            // Send message to the P/S view model for the ui screen updation
            Xamarin.Forms.MessagingCenter.Send<object>(this, "Show Transfer screen");

        }

        //Method to get the file names from the file extension while performing save, copy and rename operation 
        private string getFileName(Android.Net.Uri uri)
        {
            string res = null;

            // For content URIs the name comes from the provider's display-name column. "." and
            // ".." are rejected so the name cannot point outside the Imported folder.
            if (uri.Scheme.ToString() == "content")
            {
                ICursor cursor = ContentResolver.Query(uri, null, null, null, null);
                try
                {

                    if (cursor != null)
                    {
                        int nameIndex = cursor.GetColumnIndex("_display_name");
                        // The cursor is assumed to hold at least one row; if it has none,
                        // GetString throws and the finally block still closes the cursor.
                        cursor.MoveToFirst();

                        res = System.IO.Path.GetFileName(cursor.GetString(nameIndex));
                        if (res == "." || res == "..")
                        {
                            res = null;
                        }
                    }
                }
                finally
                {
                    cursor?.Close();
                }
            }
            // Falls back to the last segment of the URI path when no display name was available.
            // In this branch "." and ".." become an empty string, not null.
            if (res == null)
            {
                res = uri.Path;
                int cut = res.LastIndexOf('/');
                if (cut != -1)
                {
                    res = res.Substring(cut + 1);
                }
                res = System.IO.Path.GetFileName(res);
                if (res == "." || res == "..")
                {
                    res = string.Empty;
                }
            }

            return res;
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Add Broadcast receiver each time when the app resumes.
            RegisterReceiver(updateReceiver, new IntentFilter("PACKAGE_UPDATE_STARTED"));

            // Methos to perform migration of existing data
            _ = Task.Run(() =>
            {
                try
                {
                    if (NativeAppUtility.ActivityContext.CheckSelfPermission(Android.Manifest.Permission.WriteExternalStorage) == Permission.Granted)
                    {
                        lock (this)
                        {
                            if (!Common.AppPreferencesData.IsLegacyDataMigrated)
                            {
                                //Moving GDCFolder data from ExternalApppDirectory to ScopedStorage
                                var isLegacyFilesMoved = HandleLegacyStorage.MoveLegacyFilesToScopedStorage();
                                var isLegacyZipFilesMoved = HandleLegacyStorage.MoveDownloadedFilesToScopedStorage();
                                App.RefreshScopedStorageList(isLegacyFilesMoved, isLegacyZipFilesMoved);

                                // The flag is set only when both moves succeed, so a partial
                                // migration is tried again on the next resume or permission grant.
                                if (isLegacyFilesMoved && isLegacyZipFilesMoved)
                                {
                                    Common.AppPreferencesData.IsLegacyDataMigrated = true;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                }
            });

        }
        /// <summary>
        /// Method to start update package service using Work manger and other OS Job Scheduler.
        /// </summary>
        private void StartUpdatePackageService()
        {
            AppPreferencesData.LastUpdate = PrefUtils.GetString("LastPackageUpdateDateTime");

            var isFirstTimeAppOpened = PrefUtils.GetBoolean("IsFirstTimeAppOpened", true);
            var isWorkMangerImplementation = PrefUtils.GetBoolean("IsWorkManagerImplementation", true);
            // Runs only once: both preferences default to true and are set to false at the end, so
            // later launches leave the scheduled work alone.
            if (isFirstTimeAppOpened && isWorkMangerImplementation)
            {
                AppPreferencesData.LastUpdate = "Unknown";
                PrefUtils.SaveString("LastPackageUpdateDateTime", "Unknown");

                var devicePreference = Xamarin.Forms.DependencyService.Get<IHandlePreference>();
                // Store default URL and Update type
                devicePreference.PackageServerAddress = "https://packages.example";
                devicePreference.UpdatePackageType = UpdateOfPackage.LANROVEL_URL;

                int systemMediaSelected = PrefUtils.GetInteger("UsedUpdateType");

                if (systemMediaSelected == 0)  // All Network option
                {
                    var constraints = new AndroidX.Work.Constraints.Builder()
                                   .SetRequiredNetworkType(AndroidX.Work.NetworkType.Connected)
                                   .SetRequiresBatteryNotLow(true)
                                   .SetRequiresStorageNotLow(true)
                                   .Build();
                    // The work repeats every 64,800,000 ms, which is 18 hours. The Keep policy
                    // leaves any already-enqueued "PackageUpdatePeriodic" work unchanged.
                    var workRequest = new PeriodicWorkRequest.Builder(typeof(UpdatePackageWorker),
                    64800000L, TimeUnit.Milliseconds)
                    .AddTag("PeriodicPackageUpdate")
                    .SetConstraints(constraints)
                    .Build();
                    WorkManager.GetInstance(this).EnqueueUniquePeriodicWork("PackageUpdatePeriodic", ExistingPeriodicWorkPolicy.Keep, workRequest);
                }
                else if (systemMediaSelected == 1)  // Wifi only
                {
                    // Unmetered restricts the work to non-metered networks such as Wi-Fi.
                    var constraints = new AndroidX.Work.Constraints.Builder()
                                 .SetRequiredNetworkType(AndroidX.Work.NetworkType.Unmetered)
                                 .SetRequiresBatteryNotLow(true)
                                 .SetRequiresStorageNotLow(true)
                                 .Build();
                    var workRequest = new PeriodicWorkRequest.Builder(typeof(UpdatePackageWorker),
                    64800000L, TimeUnit.Milliseconds)
                    .AddTag("PeriodicPackageUpdate")
                    .SetConstraints(constraints)
                    .Build();
                    WorkManager.GetInstance(this).EnqueueUniquePeriodicWork("PackageUpdatePeriodic", ExistingPeriodicWorkPolicy.Keep, workRequest);

                }
                else if (systemMediaSelected == 2)        // Mobile data only 
                {
                    // The mobile-data option only requires some network connection and drops the
                    // battery and storage limits.
                    var constraints = new AndroidX.Work.Constraints.Builder()
                                   .SetRequiredNetworkType(AndroidX.Work.NetworkType.Connected)
                                   .Build();
                    var workRequest = new PeriodicWorkRequest.Builder(typeof(UpdatePackageWorker),
                     64800000L, TimeUnit.Milliseconds)
                    .AddTag("PeriodicPackageUpdate")
                    .SetConstraints(constraints)
                    .Build();
                    WorkManager.GetInstance(this).EnqueueUniquePeriodicWork("PackageUpdatePeriodic", ExistingPeriodicWorkPolicy.Keep, workRequest);
                }

                // The flags are cleared even if UsedUpdateType matched none of 0, 1 or 2, in which
                // case no work is ever scheduled.
                PrefUtils.SaveBoolean("IsFirstTimeAppOpened", false);
                PrefUtils.SaveBoolean("IsWorkManagerImplementation", false);

            }
        }
        /// <summary>
        /// Method to register for request permission result
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            if (requestCode == (int)EPermission.ReadWriteStorage || requestCode == (int)EPermission.RequestCameraPermissionCode)
            {
                ApplicationUtility.ShowRationale = ShouldShowRequestPermissionRationale(Android.Manifest.Permission.WriteExternalStorage);
                // The migration starts only when exactly four results come back and the first is
                // granted; the code relies on the request asking for four permissions with write
                // storage first.
                if (grantResults.Length == 4 && grantResults[0] == Permission.Granted)
                {
                  
                        // Method to perform migration of existing data
                        migrationTaskOnRequestPermissions = Task.Run(() =>
                        {
                            try
                            {
                                if (NativeAppUtility.ActivityContext.CheckSelfPermission(Android.Manifest.Permission.WriteExternalStorage) == Permission.Granted)
                                {
                                    lock (this)
                                    {
                                        if (!Common.AppPreferencesData.IsLegacyDataMigrated)
                                        {
                                        //Moving GDCFolder data from ExternalApppDirectory to ScopedStorage
                                        var isLegacyFilesMoved = HandleLegacyStorage.MoveLegacyFilesToScopedStorage();
                                        var isLegacyZipFilesMoved = HandleLegacyStorage.MoveDownloadedFilesToScopedStorage();
                                        App.RefreshScopedStorageList(isLegacyFilesMoved, isLegacyZipFilesMoved);

                                        if (isLegacyFilesMoved && isLegacyZipFilesMoved)
                                            {
                                                Common.AppPreferencesData.IsLegacyDataMigrated = true;
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                            }
                        });
                    
                }

            }

        }

        //Provition to send toast and popup message from update package failure and success.
        [BroadcastReceiver(Enabled = true)] //Enable Broadcast receiver
        public class UpdateReceiver : BroadcastReceiver
        {
            public override void OnReceive(Context context, Intent intent)
            {
                // The "extra" string picks the feedback: "toast" shows a short in-progress notice,
                // and "dialog" shows a completion alert on the Forms main thread.
                var extra = intent.GetStringExtra("extra");
                if (extra == "toast")
                {
                    Toast.MakeText(context, LocalisedString.TXT_UPDATE_PACKAGE_IN_PROGRESS_AUTO, ToastLength.Long).Show();
                }
                else if (extra == "dialog")
                {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        UserDialogs.Instance.Alert(new AlertConfig
                        {
                            Message = LocalisedString.TXT_PACKAGES_UPDATED,
                            OkText = LocalisedString.TXT_OK,
                            OnAction = () =>
                            {

                            }
                        });
                    });
                }
            }
        }
    }
}
