/*
 * Hosts the Xamarin.Forms application object. It chooses the first page, reacts to network, drive
 * and package-update messages, and keeps the transfer file lists current. OnStart subscribes the
 * handlers through MessagingCenter. A lost network or drive connection ends in a disconnect from
 * the drive, a burger-menu update message and navigation back to a discovery or manual-IP page.
 * Several handlers reset navigation by popping modal pages and replacing the root of the burger
 * menu's Detail stack. The static transfer-list helpers load the local and downloaded GDC file
 * lists into ApplicationUtility and then broadcast APPLICATION_RESUMED.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Common;
using SmartKeyPad.Communication;
using SmartKeyPad.Model;
using SmartKeyPad.Service;
using SmartKeyPad.UI;
using SmartKeyPad.Util;
using SmartKeyPad.Utility;
using SmartKeyPad.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad
{
    public partial class App : Application
    {
        Color origContentBgColor;
        Color origPageBgColor;

        private CancellationTokenSource tokenSource;

        /// <summary>
        /// Set when the app switches to the transfer screen, either from GetStartedPage or at
        /// launch when storage permission is missing. OnNetworkConnectivityTypeChanges uses it to
        /// skip exactly one network-type event and then clears it.
        /// </summary>
        private bool ignoreHandleNetworkChange;

        public DriveModel currentDriveinfo;
        IProgressDialog progress;

        public static bool IsSlept { get; internal set; }

        #region <<Private Helper Methods>>

        /// <summary>
        /// Shows GetStartedPage until the user turns the info page off. Otherwise it wraps the
        /// burger menu in a NavigationPage, which relies on the constructor having built
        /// BurgerMenuMasterPage in that same case.
        /// </summary>
        private void ShowConnectPage()
        {
            if (!AppPreferencesData.DontShowInfoPage)
            {
                MainPage = new NavigationPage(new GetStartedPage());
            }
            else
            {
                MainPage = new NavigationPage(BurgerMenuMasterPage);
            }
        }

        private void ShowSplashPage()
        {
            MainPage = new SplashPage();
        }

        /// <summary>
        /// This event will be raised when there is a change in Network data type.
        /// </summary>
        private async void OnNetworkConnectivityTypeChanges(NetworkUtility obj)
        {
            // The flag works once: it is cleared here, so only the first event after a
            // transfer-screen switch is ignored, and that event also skips the
            // HandleNetworkChanges call below.
            if (ignoreHandleNetworkChange)
            {
                ignoreHandleNetworkChange = false;
                return;
            }

            UpdatePackageModel getUpdatePackageResponse = null;
            bool isUpdateDone = false;

            //Get the last update status
            string APviewBundle = AppPreferencesData.UpdatePackageModel;
            // The stored update state is an XML-serialised UpdatePackageModel. An empty preference
            // leaves isUpdateDone false, so a missing record counts as an unfinished update.
            if (!string.IsNullOrEmpty(APviewBundle))
            {
                getUpdatePackageResponse = XMLParserService.DeserializeObject<UpdatePackageModel>(APviewBundle);
                if (getUpdatePackageResponse != null)
                {
                    isUpdateDone = getUpdatePackageResponse.IsPackageUpdateCompleted;
                }
            }

            if (!isUpdateDone)
            {
                // A lost route to the host matters only while an automatic package update is
                // running. In that case the progress popup is removed and the update error is
                // shown before the network reset below.
                if (UpdateOfPackagesModel.IsPackageUpdating && AppPreferencesData.UpdateOfPackages == UpdateOfPackage.Automatically)
                {
                    bool isReachable = await NetworkUtility.SharedInstance.IsHostReachable();
                    //Unable to ping host.
                    if (!isReachable)
                    {
                        await DependencyService.Get<IViewService>().RemoveProgressPopUp(MainPage.Navigation, true);
                        UpdateOfPackagesModel.DisplayMessage(LocalisedString.ERROR_INTERNET_UNAVAILABLE_PAKAGE_UPDATE);
                    }
                }
            }

            // Every type change that gets this far resets the drive connection and navigation, but
            // without the connection-lost alert.
            HandleNetworkChanges(false);
        }

        /// <summary>
        /// This event will be raised whenever the internet connectivity state changes.
        /// Whenever network is changed notify to Drive service .
        /// </summary>
        private async void OnNetworkConnectivityChanges(NetworkUtility arg1, bool isConnected)
        {
            // Reads the same stored update state as the type-change handler; the reset chosen
            // below depends on that state, the update preference and the new connection state.
            UpdatePackageModel getUpdatePackageResponse = null;
            bool isUpdateDone = false;

            //Get the last update status
            string APviewBundle = AppPreferencesData.UpdatePackageModel;
            if (!string.IsNullOrEmpty(APviewBundle))
            {
                getUpdatePackageResponse = XMLParserService.DeserializeObject<UpdatePackageModel>(APviewBundle);
                if (getUpdatePackageResponse != null)
                {
                    isUpdateDone = getUpdatePackageResponse.IsPackageUpdateCompleted;
                }
            }

            if (!isUpdateDone)
            {
                if (UpdateOfPackagesModel.IsPackageUpdating && AppPreferencesData.UpdateOfPackages == UpdateOfPackage.Automatically)
                {
                    bool isReachable = await NetworkUtility.SharedInstance.IsHostReachable();
                    //Unable to ping host.
                    if (!isReachable)
                    {
                        await DependencyService.Get<IViewService>().RemoveProgressPopUp(MainPage.Navigation, true);
                        UpdateOfPackagesModel.DisplayMessage(LocalisedString.ERROR_TXT_INTERNET_UNAVAILABLE_PAKAGE_UPDATE);
                    }
                }
            }


            // With an unfinished update under the Wi-Fi-only preference, every connectivity change
            // resets quietly, even a reconnect. Otherwise only a disconnect resets, and it shows
            // the alert. Example: isUpdateDone true with isConnected false calls
            // HandleNetworkChanges(true); with isConnected true nothing is reset.
            if (!isUpdateDone && AppPreferencesData.UpdateOfPackages == UpdateOfPackage.AutomaticallyOnlyViaWiFi)
            {
                HandleNetworkChanges(false);
            }
            else
            {
                if (!isConnected)
                {
                    HandleNetworkChanges(true);
                }
            }
        }

        /// <summary>
        /// Handles a technology-application change on the drive. It keeps a loading dialog up while
        /// blocking the calling thread, disconnects, marks the menu as disconnected, and rebuilds
        /// the Detail stack with a DriveDiscoveryPage as its only page.
        /// </summary>
        private void OnTechnologyApplicationChanged(DriveService obj)
        {
            Type pageToBeNavigaited;

            try
            {
                IProgressDialog progress = null;
                progress = UserDialogs.Instance.Loading(LocalisedString.TXT_TA_CHANGE_WARNING, null, null, true, MaskType.Gradient);
                progress.Show();
                // Waits synchronously for 13 seconds with the dialog shown before disconnecting.
                // The two later 2-second waits give the menu message and the queued navigation
                // time to run before the dialog is hidden.
                Task.Delay(13000).Wait();

                DriveService.DriveServiceInstance.DisconnectFromDrive(true);
                ApplicationUtility.IsSimulationInProgress = false;

                BurgerMenuUpdateNotifier updateMenu = new BurgerMenuUpdateNotifier();
                updateMenu.isConnected = false;
                updateMenu.deviceType = DeviceType.i900;
                pageToBeNavigaited = typeof(DriveDiscoveryPage);
                // The notifier sent as UPDATED_CONNECTED_DEVICE reports no connection and the i900
                // device type.
                MessagingCenter.Send<App, BurgerMenuUpdateNotifier>(this, "UPDATED_CONNECTED_DEVICE", updateMenu);

                Task.Delay(2000).Wait();
                // Navigation has to run on the main thread, so it is queued here; this method
                // carries on with its next delay without waiting for it.
                Device.BeginInvokeOnMainThread(async () =>
                {

                    // Modals are cleared from the Detail page first and then from MainPage. Each
                    // loop re-reads the count and repeats until no modal is left, so
                    // PopToRootAsync below works on the plain page stacks.
                    while (GetCurrentPage()?.Navigation.ModalStack.Count > 0)
                    {
                        GetCurrentPage()?.Navigation.PopModalAsync();
                    }

                    while (MainPage?.Navigation.ModalStack.Count > 0)
                    {
                        MainPage?.Navigation.PopModalAsync();
                    }

                    await MainPage.Navigation.PopToRootAsync(false);

                    // Replaces the Detail root. The new discovery page is inserted before the
                    // current first page, and popping to root then removes every page above it,
                    // leaving the new page alone on the stack.
                    var previousPage = BurgerMenuMasterPage.Detail.Navigation.NavigationStack[0];
                    var navigationPage = DependencyService.Get<IViewService>().CreateNavigationPage(pageToBeNavigaited, Color.FromHex("#dddddd"), Color.FromHex("#33b5e5"));
                    BurgerMenuMasterPage.Detail.Navigation.InsertPageBefore(navigationPage.RootPage, previousPage);
                    await BurgerMenuMasterPage.Detail.Navigation.PopToRootAsync(false);
                });
                Task.Delay(2000).Wait();
                progress.Hide();
                if (pageToBeNavigaited == typeof(DriveDiscoveryPage))
                {
                    // True here asks for the drive list to be refreshed. The drive-connectivity
                    // handler sends the same message after setting false.
                    DriveService.DriveServiceInstance.ShouldRefreshDriveList = true;
                    MessagingCenter.Send<object>(pageToBeNavigaited, "REFRESH_DRIVE_DISCOVERY");
                }
            }
            catch (Exception ex)
            {
                // Failures on this thread are logged and not rethrown.
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// Handles a lost drive connection reported by CommunicationService. It uses the same
        /// disconnect and Detail-root reset as the technology-application handler, with shorter
        /// waits of 0.5 s and 3.5 s. It also pops the current page to root and does not wait before
        /// hiding the dialog.
        /// </summary>
        private void OnDriveConnectivityChanges(CommunicationService obj)
        {

            Type pageToBeNavigaited;

            try
            {
                IProgressDialog progress = null;
                progress = UserDialogs.Instance.Loading(LocalisedString.TXT_DRIVE_DISCONNECTED, null, null, true, MaskType.Gradient);
                progress.Show();
                Task.Delay(500).Wait();

                DriveService.DriveServiceInstance.DisconnectFromDrive(true);
                ApplicationUtility.IsSimulationInProgress = false;

                BurgerMenuUpdateNotifier updateMenu = new BurgerMenuUpdateNotifier();
                updateMenu.isConnected = false;
                updateMenu.deviceType = DeviceType.i900;
                pageToBeNavigaited = typeof(DriveDiscoveryPage);
                MessagingCenter.Send<App, BurgerMenuUpdateNotifier>(this, "UPDATED_CONNECTED_DEVICE", updateMenu);

                Task.Delay(3500).Wait();
                Device.BeginInvokeOnMainThread(async () =>
                {

                    while (GetCurrentPage()?.Navigation.ModalStack.Count > 0)
                    {
                        GetCurrentPage()?.Navigation.PopModalAsync();
                    }

                    while (MainPage?.Navigation.ModalStack.Count > 0)
                    {
                        MainPage?.Navigation.PopModalAsync();
                    }

                    // If GetCurrentPage returns null, there is no current page to pop, and only
                    // MainPage is popped to its root below.
                    await (GetCurrentPage()?.Navigation.PopToRootAsync(false) ?? Task.CompletedTask);
                    // MainPage is popped to root after the Detail page, so both stacks are unwound
                    // before the Detail root is replaced.
                    await MainPage.Navigation.PopToRootAsync(false);

                    var previousPage = BurgerMenuMasterPage.Detail.Navigation.NavigationStack[0];
                    var navigationPage = DependencyService.Get<IViewService>().CreateNavigationPage(pageToBeNavigaited, Color.FromHex("#dddddd"), Color.FromHex("#33b5e5"));
                    BurgerMenuMasterPage.Detail.Navigation.InsertPageBefore(navigationPage.RootPage, previousPage);
                    await BurgerMenuMasterPage.Detail.Navigation.PopToRootAsync(false);
                });

                if (pageToBeNavigaited == typeof(DriveDiscoveryPage))
                {
                    // False is set here, unlike the true set after a technology-application
                    // change. The refresh message goes out before the dialog is hidden.
                    DriveService.DriveServiceInstance.ShouldRefreshDriveList = false;
                    MessagingCenter.Send<object>(pageToBeNavigaited, "REFRESH_DRIVE_DISCOVERY");
                }
                progress.Hide();
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// Central reset after network trouble. Unless a simulation or the GDC file option is
        /// active, it closes progress popups, clears discovered drives, optionally alerts, unwinds
        /// navigation, disconnects, and points the burger menu at the page used for reconnecting.
        /// shouldDisplayAlert is true only for a disconnect reported to
        /// OnNetworkConnectivityChanges.
        /// </summary>
        private async void HandleNetworkChanges(bool shouldDisplayAlert)
        {
            try
            {
                // Proceed further only when there is no drive simulation in-progress.
                if (!ApplicationUtility.IsSimulationInProgress && !ApplicationUtility.IsGDCFileOptionSelected)
                {
                    GetCurrentPage();
                    // Announces that parameter upload or download has ended, using false as the
                    // sender.
                    MessagingCenter.Send<Object>(false, "UPLOAD_DOWNLOAD_PARAMETER_COMPLETED");

                    await DependencyService.Get<IViewService>().RemoveProgressPopUp(MainPage.Navigation, true);

                    if (DriveService.DriveServiceInstance.DiscoveredDriveList != null)
                    {
                        DriveService.DriveServiceInstance.DiscoveredDriveList.Clear();
                    }

                    if (shouldDisplayAlert)
                    {
                        await MainPage.DisplayAlert("", LocalisedString.TXT_WIFI_CONNECTION_DISTURBED + System.Environment.NewLine + LocalisedString.TXT_REDUCE_DISTANCE_TO_DEVICE + System.Environment.NewLine
                          + LocalisedString.TXT_CHECK_POWER_SUPPLY, LocalisedString.TXT_OK);
                        // After the user dismisses the alert the list is also set to null, whereas
                        // the silent path keeps the emptied list.
                        DriveService.DriveServiceInstance.DiscoveredDriveList = null;
                    }
                    //Check whether the setting screen is in modal.
                    if (MainPage.Navigation.ModalStack.Count > 0 && (MainPage.Navigation.ModalStack[0] as NavigationPage).CurrentPage is SettingPage)
                    {
                        // When the first modal is a NavigationPage showing SettingPage, only
                        // MainPage is popped to root. The else branch instead pops the Detail
                        // page's modals and then both stacks.
                        await MainPage.Navigation.PopToRootAsync(false);
                    }
                    else
                    {
                        //Pop all Model pages, For ex:removing Getting Started Page 
                        while (GetCurrentPage()?.Navigation.ModalStack.Count > 0)
                        {
                            // Pops the topmost modal (index count - 1) and awaits each pop.
                            // GetCurrentPage is read again on every pass because the current page
                            // can change after a pop.
                            var ct = GetCurrentPage().Navigation.ModalStack.Count;
                            await GetCurrentPage().Navigation.ModalStack[ct - 1].Navigation.PopModalAsync();
                        }

                        //Pop All page to root
                        GetCurrentPage()?.Navigation.PopToRootAsync(false);
                        await MainPage.Navigation.PopToRootAsync(false);
                    }

                    //Disconnect from Drive
                    DriveService.DriveServiceInstance.DisconnectFromDrive(true);
                    ApplicationUtility.IsSimulationInProgress = false;

                    BurgerMenuUpdateNotifier updateMenu = new BurgerMenuUpdateNotifier();
                    updateMenu.isConnected = false;
                    // Unlike the two drive handlers, this reset reports the i500 device type to
                    // the burger menu.
                    updateMenu.deviceType = DeviceType.i500;
                    MessagingCenter.Send<Object, bool>(true, "BURGER_MENU_ITEM_CLICKED", false);
                    MessagingCenter.Send<App, BurgerMenuUpdateNotifier>(this, "UPDATED_CONNECTED_DEVICE", updateMenu);

                    // ManualIPConnectPage is chosen only when manual IP entry is preferred and
                    // Wi-Fi is available; otherwise discovery is shown. The chosen type is sent
                    // both as a menu selection and as the refresh message.
                    Type pageToBeNavigaited = AppPreferencesData.ShowManualIPInputPage && NetworkUtility.SharedInstance.IsWifiAvailable() ? typeof(ManualIPConnectPage) : typeof(DriveDiscoveryPage);
                    MessagingCenter.Send<Object, bool>(pageToBeNavigaited, "BURGER_MENU_ITEM_CLICKED", false);
                    MessagingCenter.Send<Object>(pageToBeNavigaited, "REFRESH_DRIVE_DISCOVERY");
                }

                // The block above sets IsSimulationInProgress to false, so this branch runs when
                // that block was skipped for a simulation. It only asks discovery to refresh, with
                // no disconnect.
                if (ApplicationUtility.IsSimulationInProgress)
                {
                    MessagingCenter.Send<Object>(typeof(DriveDiscoveryPage), "REFRESH_DRIVE_DISCOVERY");
                }


            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// Returns the page shown in the burger menu's Detail stack. It returns null when MainPage
        /// is not a NavigationPage whose current page has exactly the BurgerMenuMasterPage type (a
        /// subclass does not match), or when Detail is not a NavigationPage with a current page. A
        /// Detail page that is not a ContentPage makes the cast throw, which is logged and also
        /// yields null.
        /// </summary>
        private ContentPage GetCurrentPage()
        {
            ContentPage contentPage = null;
            try
            {
                if (MainPage != null && MainPage is NavigationPage && (MainPage as NavigationPage).CurrentPage != null &&
                    typeof(BurgerMenuMasterPage).Equals((MainPage as NavigationPage).CurrentPage.GetType()))
                {
                    var burgerMenuMasterPage = (MainPage as NavigationPage).CurrentPage as BurgerMenuMasterPage;
                    if (burgerMenuMasterPage != null && burgerMenuMasterPage.Detail != null &&
                        burgerMenuMasterPage.Detail is NavigationPage && (burgerMenuMasterPage.Detail as NavigationPage).CurrentPage != null)
                    {
                        contentPage = (ContentPage)(burgerMenuMasterPage.Detail as NavigationPage).CurrentPage;
                    }
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }

            return contentPage;
        }

        #endregion

        /// <summary>
        /// Marks the stored update record as completed and starts an update when the last one is at
        /// least 24 hours old. It then schedules a repeating update. OnStart calls it only on iOS.
        /// </summary>
        public void CheckUpdatePackage()
        {
            UpdatePackageModel getUpdatePackageResponse = null;

            //Update the flag to true for marking last updation is not reponsed, the flag value may change based on last update
            string APviewBundle = AppPreferencesData.UpdatePackageModel;
            if (!string.IsNullOrEmpty(APviewBundle))
            {
                getUpdatePackageResponse = XMLParserService.DeserializeObject<UpdatePackageModel>(APviewBundle);
                if (getUpdatePackageResponse != null)
                {
                    // The network handlers read this flag; while it is true they skip their
                    // update-error path. The record is written back before the age check below
                    // reads it again.
                    getUpdatePackageResponse.IsPackageUpdateCompleted = true;
                }
            }
            APviewBundle = XMLParserService.SerializeObject<UpdatePackageModel>(getUpdatePackageResponse);
            AppPreferencesData.UpdatePackageModel = APviewBundle;

            //Update the package if there was no update in the last 24 hours
            bool isUpdateNeeded = true;
            if (!string.IsNullOrEmpty(APviewBundle))
            {
                getUpdatePackageResponse = XMLParserService.DeserializeObject<UpdatePackageModel>(APviewBundle);
                if (getUpdatePackageResponse != null && !string.IsNullOrWhiteSpace(getUpdatePackageResponse.LastUpdatedTime))
                {
                    DateTime lastUpdatedDate;
                    // The format is the full day name, full month name, day, year and 24-hour time
                    // in the invariant culture. If parsing fails, lastUpdatedDate stays
                    // DateTime.MinValue, so the difference is far above 24 hours and an update
                    // runs.
                    DateTime.TryParseExact(getUpdatePackageResponse.LastUpdatedTime, "dddd, MMMM d, yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out lastUpdatedDate);
                    // Example: a last update 10 hours ago gives 10 < 24, so no update starts now;
                    // one 30 hours ago gives true, and UpdateNow(false) runs.
                    isUpdateNeeded = (DateTime.Now - lastUpdatedDate).TotalHours >= 24;
                }
            }
            if (isUpdateNeeded)
            {
                UpdateOfPackagesModel.UpdateNow(false);
            }

            //After every 24 hours
            Device.StartTimer(TimeSpan.FromHours(24), () =>
            {
                // Returning true keeps the timer firing every 24 hours whether or not the
                // immediate update ran. Each call of CheckUpdatePackage starts another such timer.
                UpdateOfPackagesModel.UpdateNow(false);
                return true;
            });
        }

        /// <summary>
        /// Clears the in-progress flag that the network handlers check. On success it reloads the
        /// offline drive list into DriveService.
        /// </summary>
        private void OnPackageUpdateCompleted(PackageManagerService sender, bool isPackageUpdateCompleted)
        {
            UpdateOfPackagesModel.IsPackageUpdating = false;
            if (isPackageUpdateCompleted)
            {
                List<OfflineDriveDetails> offlineDriveDetailsList = OfflineDriveDetails.GetOfflineDriveList();
                DriveService.DriveServiceInstance.OfflineDrivesDetails = offlineDriveDetailsList;
            }
        }

        #region <<Lifecycle Events>>
        protected override void OnStart()
        {
            // Handling of Network connection status changed event, subscribed events will be triggered whenever any change in Network status is detected by NetworkUtility class
            // and will react accordingly to the event. 
            MessagingCenter.Subscribe<NetworkUtility, bool>(this, "NETWORK_CONNECTIVITY_CHANGED", OnNetworkConnectivityChanges);
            // MessagingCenter matches each subscription on both the sender type and the message
            // string, so these handlers fire only for the service types named here.
            MessagingCenter.Subscribe<DriveService>(this, "TECHNOLOGY_APPLICATION_CHANGED", OnTechnologyApplicationChanged);
            MessagingCenter.Subscribe<NetworkUtility>(this, "NETWORK_CONNECTIVITY_TYPE_CHANGED", OnNetworkConnectivityTypeChanges);
            MessagingCenter.Subscribe<PackageManagerService, bool>(this, "PACKAGE_UPDATE_COMPLETED", OnPackageUpdateCompleted);
            MessagingCenter.Subscribe<CommunicationService>(this, "CONNECTIVITY_CHANGED", OnDriveConnectivityChanges);

            // Shared defaults: the parameter default visible item count is set to 16, and manual
            // IP is treated as the last selected option.
            ApplicationUtility.ParameterDefaultVisibleItemCount = 16;
            ApplicationUtility.IsLastSelectedManualIP = true;

            //Created the folder structure
            DependencyService.Get<IFileHandlerService>().CreateFileStructure();

            //load the offline drives
            List<OfflineDriveDetails> offlineDriveDetailsList = OfflineDriveDetails.GetOfflineDriveList();

            // Only on iOS are the offline drives handed to DriveService here, with the same list
            // object used for both the offline and the simulated drives, and the package update
            // check started.
            if (Device.RuntimePlatform == "iOS")
            {
                DriveService.DriveServiceInstance.OfflineDrivesDetails = offlineDriveDetailsList;
                DriveService.DriveServiceInstance.SimulatedDrivesDetails = offlineDriveDetailsList;
                CheckUpdatePackage();
            }

            // The transfer lists load on the main thread, while the first-run package dictionary
            // is created on a background thread. IsFirstTimeRun is cleared only after creation
            // returns, so an exception there leaves it set for the next start.
            Device.BeginInvokeOnMainThread(() =>
            {
                RefreshTransferList();
            });
            Task.Run(() =>
            {
                if (AppPreferencesData.IsFirstTimeRun)
                {
                    DependencyService.Get<IFileHandlerService>().CreateAppPackageDictionary();
                    AppPreferencesData.IsFirstTimeRun = false;
                }
            });
        }

        /// <summary>
        /// Loads the local and downloaded GDC file lists from TransferService into
        /// ApplicationUtility while holding LoadTransferListLock. Errors are written to the
        /// console, and any list not yet assigned keeps its earlier value.
        /// </summary>
        private static void LoadTransferList()
        {
            try
            {
                lock (LoadTransferListLock)
                {
                    ApplicationUtility.LocalFileList = TransferService.TransferServiceSharedInstance.GetGDCFileListForDrive(FileStorageType.Local);
                    ApplicationUtility.DownloadedFileList = TransferService.TransferServiceSharedInstance.GetGDCFileListForDrive(FileStorageType.Download);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception " + ex.Message);
            }
        }

        /// <summary>
        /// Only broadcasts the sleep message with the App as sender; no state is changed here.
        /// </summary>
        protected override void OnSleep()
        {
            // Handle when your app sleeps
            MessagingCenter.Send<Object>(this, "OnSleep Called");
        }


        /// <summary>
        /// On resume the transfer list is reset first. On iOS a file handed over from outside is
        /// then imported into download storage, and finally the lists are reloaded on a background
        /// thread.
        /// </summary>
        protected override void OnResume()
        {
            // Handle when your app resumes
            MessagingCenter.Send<Object>(this, "OnResume Called");
            TransferService.TransferServiceSharedInstance.ResetTransferList();
            if (Device.RuntimePlatform == "iOS")
            {
                ReadWriteExternalFileToAppMemory();
            }
            Task.Run(() =>
            {
                RefreshTransferList();
            });
        }

        #endregion

        #region <<Public Methods>>
        /// <summary>
        /// ShowTransferScreen opens the app directly on the transfer screen. The view service is
        /// registered before any page is built because CreateNavigationPage is resolved through it.
        /// The burger menu, with a DriveDiscoveryPage as its Detail, is built only when the
        /// transfer screen is requested or the info page is turned off.
        /// </summary>
        public App(bool ShowTransferScreen = false)
        {
            InitializeComponent();
            MessagingCenter.Subscribe<Object>(this, "Show Transfer screen", NavigateToTransferScreen);

            CommonUtility.PrintLog(AppConstants.LOG_INFORMATION, "Application Launched.");

            DependencyService.Register<IViewService, ViewCreator>();

            // INFO: If it is not the first time then proceed with BurgerMenu
            if (ShowTransferScreen || AppPreferencesData.DontShowInfoPage)
            {
                BurgerMenuMasterPage = new BurgerMenuMasterPage();

                Type pageToBeNavigaited = typeof(DriveDiscoveryPage);
                BurgerMenuMasterPage.Detail = DependencyService.Get<IViewService>().CreateNavigationPage(pageToBeNavigaited, Color.FromHex("#dddddd"), Color.FromHex("#33b5e5"));
            }

            if (ShowTransferScreen)
            {
                DisplayTransferScreen();
            }
            else
            {
                ShowConnectPage();
            }
        }

        /// <summary>
        /// Handles the "Show Transfer screen" message. From GetStartedPage it switches to the
        /// burger menu and sets the flag so that the next network-type event does not reset
        /// navigation. Otherwise it pops the Detail page's modals, topmost first. In both cases it
        /// then asks for the transfer screen.
        /// </summary>
        private void NavigateToTransferScreen(object obj)
        {
            try
            {
                // Check whether we are currently on GetStartedPage and navigate to transfer screen accordingly
                if ((MainPage as NavigationPage).CurrentPage.GetType() == typeof(GetStartedPage))
                {
                    MainPage = new NavigationPage(BurgerMenuMasterPage);
                    ignoreHandleNetworkChange = true;
                }
                else if (GetCurrentPage()?.Navigation.ModalStack.Count > 0)
                {
                    while (GetCurrentPage()?.Navigation.ModalStack.Count > 0)
                    {
                        var ct = GetCurrentPage().Navigation.ModalStack.Count;
                        GetCurrentPage().Navigation.ModalStack[ct - 1].Navigation.PopModalAsync();
                    }
                }
                MessagingCenter.Send<Object>(this, "SET_TRANSFER_SCREEN");
            }
            catch (Exception e)
            {
                Console.WriteLine("exception in opening GDC file: " + e.Message);
            }
        }

        /// <summary>
        /// Launch path for the transfer screen. When storage permission is missing, the next
        /// network-type event is ignored, so it does not immediately reset the transfer screen.
        /// </summary>
        private void DisplayTransferScreen()
        {
            if (!DependencyService.Get<IPlatformApiDetails>().IsStoragePermissionsGranted())
            {
                ignoreHandleNetworkChange = true;
            }
            MainPage = new NavigationPage(BurgerMenuMasterPage);
            MessagingCenter.Send<Object>(this, "SET_TRANSFER_SCREEN");
        }


        /// <summary>
        /// Imports the file whose path and name are stored in ApplicationUtility into download
        /// storage, under the name returned by CheckAndGetFileName. It then clears both values, so
        /// a later resume does not import the file again.
        /// </summary>
        public static void ReadWriteExternalFileToAppMemory()
        {
            // Getting the External file data.
            try
            {
                bool result = false;
                if (!string.IsNullOrEmpty(ApplicationUtility.SourceFilePath) && !string.IsNullOrEmpty(ApplicationUtility.SourceFileName))
                {
                    TransferService transferServiceRef = TransferService.TransferServiceSharedInstance;
                    string currentFileName = transferServiceRef.CheckAndGetFileName(FileStorageType.Download, ApplicationUtility.SourceFileName);
                    string[] externalFileResponse = transferServiceRef.ReadExternalFileData(ApplicationUtility.SourceFilePath).Split('\n');
                    if (externalFileResponse != null)
                    {
                        // The lines are parsed twice, once with true for the header and once with
                        // false for the parameter sets. The header is copied into the full model
                        // as a new GDCFileHeader before writing. A null full model is passed to
                        // the writer as it is.
                        GDCFileModel externalFileHeader = GDCFileService.GDCFileServiceSharedInstance.parseExternalGDCFileData(true, externalFileResponse);
                        GDCFileModel gdcFileModel = GDCFileService.GDCFileServiceSharedInstance.parseExternalGDCFileData(false, externalFileResponse);

                        if (gdcFileModel != null)
                        {
                            gdcFileModel.FileHeader = new GDCFileHeader(externalFileHeader.FileHeader);
                        }
                        result = GDCFileService.GDCFileServiceSharedInstance.WriteHeaderAndParameterSetEntries(currentFileName, gdcFileModel, FileStorageType.Download);
                    }
                    // The write result is sent as the sender of the message; it stays false if
                    // nothing was written.
                    MessagingCenter.Send<Object>(result, "EXTERNAL_FILE_WRITTEN");
                    ApplicationUtility.SourceFilePath = string.Empty;
                    ApplicationUtility.SourceFileName = string.Empty;
                    // Only the downloaded list is refreshed, because the file went to download
                    // storage.
                    RefreshScopedStorageList(false, true);
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// Serialises reloads under the obj lock, which is taken before LoadTransferListLock, and
        /// announces APPLICATION_RESUMED after the lists load. It is called on the main thread from
        /// OnStart and on a background thread from OnResume.
        /// </summary>
        public static void RefreshTransferList()
        {
            lock (obj)
            {
                LoadTransferList();
                MessagingCenter.Send<Object>(true, "APPLICATION_RESUMED");
            }
        }

        /// <summary>
        /// Rebuilds one or both lists on the calling thread, then assigns them to
        /// ApplicationUtility on the main thread. A list whose flag is false keeps its current
        /// value, and its empty temporary collection is never assigned.
        /// </summary>
        public static void RefreshScopedStorageList(bool shouldUpdateLocalList, bool shouldUpdateDownloadedList)
        {
            // Local Variables
            ObservableCollection<TransferUIModel> localTempList = new ObservableCollection<TransferUIModel>();
            ObservableCollection<TransferUIModel> downloadedTempList = new ObservableCollection<TransferUIModel>();

            if (shouldUpdateLocalList)
            {
                // Each list is reset in TransferService before it is read again, so the reload
                // starts from an empty list.
                TransferService.TransferServiceSharedInstance.ResetLocalList();
                localTempList = TransferService.TransferServiceSharedInstance.GetGDCFileListForDrive(FileStorageType.Local);
            }

            if (shouldUpdateDownloadedList)
            {
                TransferService.TransferServiceSharedInstance.ResetDownloadedList();
                downloadedTempList = TransferService.TransferServiceSharedInstance.GetGDCFileListForDrive(FileStorageType.Download);
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                if (shouldUpdateLocalList)
                {
                    ApplicationUtility.LocalFileList = localTempList;
                }

                if (shouldUpdateDownloadedList)
                {
                    ApplicationUtility.DownloadedFileList = downloadedTempList;
                }
                MessagingCenter.Send<Object>(true, "APPLICATION_RESUMED");
            });
        }
        #endregion
    }
}
