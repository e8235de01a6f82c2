/*
 * Backs the package-update settings screen and starts update checks. SetData fills the four-entry
 * update-mode list from constants and marks the stored mode as selected. UpdateNow uses the stored
 * mode, the network state and whether the last update finished to decide when to call
 * UpdatePackageNow. UpdatePackageNow checks the package server, then either hands off to
 * PackageManagerService or removes the progress pop-up. navigation, IsPopUpPresent and
 * IsPackageUpdating are static and shared by every instance and static method, so the two-argument
 * constructor must have run for pop-ups to be shown.
 */
using System;
using System.Collections.ObjectModel;
using SmartKeyPad.Common;
using SmartKeyPad.Service;
using SmartKeyPad.Util;
using SmartKeyPad.Utility;
using SmartKeyPad.ViewModel;
using Xamarin.Forms;

namespace SmartKeyPad.Model
{
    /// <summary>
    /// Holds the UpdateOfPackages
    /// </summary>
    public class UpdateOfPackagesModel
    {
        /// <summary>
        /// The source of Title in SetData. It is null after the parameterless constructor, in which
        /// case SetData throws at Title and logs the error before any list is built.
        /// </summary>
        private Setting setting;

        /// <summary>
        /// Static, so the navigation from the most recently constructed instance is used by every
        /// later static call.
        /// </summary>
        private static INavigation navigation;

        /// <summary>
        /// Set true when this class shows the progress pop-up and false when it removes it here.
        /// UpdateNow reads it to avoid showing a second pop-up.
        /// </summary>
        public static bool IsPopUpPresent;

        #region Private Variables

        /// <summary>
        /// Holds the LastItemSelected
        /// </summary>
        private int lastItemSelected = -1;
        #endregion

        #region Constructors

        public UpdateOfPackagesModel()
        {
        }

        /// <summary>
        /// Assigns the shared static navigation, so constructing any instance changes where the
        /// pop-ups of all static calls appear.
        /// </summary>
        public UpdateOfPackagesModel(INavigation nav, Setting setting)
        {
            navigation = nav;
            this.setting = setting;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the UpdateOfPackages
        /// </summary>
        public ObservableCollection<UpdateOfPackages> UpdateOfPackages
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Title
        /// </summary>
        public string Title
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the LabelLastUpdateValue
        /// </summary>
        public string LabelLastUpdateValue
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the LabelLastUpdate
        /// </summary>
        public string LabelLastUpdate
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the LastItemSelected
        /// </summary>
        public int LastItemSelected
        {
            get { return this.lastItemSelected; }
            set { this.lastItemSelected = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether EnableUpdatePage
        /// </summary>
        public bool EnableUpdatePage
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the OpacityUpdatePage
        /// </summary>
        public double OpacityUpdatePage
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Package is currently updating.
        /// </summary>
        public static bool IsPackageUpdating { get; set; }
        #endregion

        #region Methods

        public void SetData()
        {
            try
            {
                var listData = AppConstants.SettingsUpdateOfPackagesList;
                this.Title = setting.LabelText;
                this.EnableUpdatePage = true;
                this.OpacityUpdatePage = 1;
                this.LabelLastUpdate = AppConstants.SettingsLabelList[7];
                // The stored update mode cast to int is used as a list position. It is read before
                // the list is built and applied after.
                this.LastItemSelected = (int)AppPreferencesData.UpdateOfPackages;
                this.LabelLastUpdateValue = AppPreferencesData.LastUpdate;
                this.UpdateOfPackages = new ObservableCollection<UpdateOfPackages>();
                // Entries are added in listData order, so positions 0 to 3 line up with the int
                // position used below.
                this.UpdateOfPackages.Add(new UpdateOfPackages()
                {
                    LabelList = listData[0],
                    IsSelected = false
                });
                this.UpdateOfPackages.Add(new UpdateOfPackages()
                {
                    LabelList = listData[1],
                    IsSelected = false
                });
                this.UpdateOfPackages.Add(new UpdateOfPackages()
                {
                    LabelList = listData[2],
                    IsSelected = false
                });
                this.UpdateOfPackages.Add(new UpdateOfPackages()
                {
                    LabelList = listData[3],
                    IsSelected = false
                });

                // A value of -1 means nothing is selected. A value of 4 or more throws, is caught
                // and logged, and leaves all four entries unselected.
                if (this.LastItemSelected > -1)
                {
                    this.UpdateOfPackages[this.LastItemSelected].IsSelected = true;
                }
            }
            catch (Exception exception)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, exception.Message, "SetData");
            }
        }

        /// <summary>
        /// To Updates now.
        /// </summary>
        /// <param name="isUpdateNowClicked">A value indicating whether IsUpdateNowClicked</param>
        public static async void UpdateNow(bool isUpdateNowClicked)
        {
            // The method is async void, so callers cannot await it. Exceptions raised inside this
            // try are logged rather than thrown.
            try
            {

                UpdatePackageModel updatePackageModel = null;
                // Defaults to true, so when no package model is saved, the last update is treated
                // as finished.
                bool isUpdatCompleted = true;
                bool isError = false;
                UpdateOfPackage updateOfPackageChoosen = AppPreferencesData.UpdateOfPackages;
                string serializedPackageModel = AppPreferencesData.UpdatePackageModel;

                if (!string.IsNullOrEmpty(serializedPackageModel))
                {
                    updatePackageModel = XMLParserService.DeserializeObject<UpdatePackageModel>(serializedPackageModel);
                    if (updatePackageModel != null)
                    {
                        // A saved model whose update is still incomplete sets this to false. That
                        // blocks both the manual and the automatic paths from starting a new
                        // check, though the manual path may still show the progress pop-up.
                        isUpdatCompleted = updatePackageModel.IsPackageUpdateCompleted;
                    }
                }

                // Manual path: check connectivity, show the progress pop-up, confirm that the
                // update server answers, then start the check.
                if (isUpdateNowClicked)
                {
                    bool isProgressPopUpAlreadyDisplayed = false;
                    // Network Unavailable. 
                    if (!NetworkUtility.SharedInstance.IsInternateAvailable())
                    {
                        UpdateOfPackagesModel.DisplayMessage(LocalisedString.ERROR_TXT_WIFI_UNAVAILABLE_PAKAGE_UPDATE);
                        isError = true;
                    }//// For pop-up for "Check For Updates" communication 
                    else if (navigation != null && !isError)
                    {
                        ApplicationUtility.IsUpdatePackageCancelTapped = false;
                        IsPopUpPresent = true;
                        // The server root for the engineering package type. It is tested for
                        // reachability after the pop-up is up.
                        string aBaseUrl = GetBaseURL(UpdatePackageModels.PackageType.LANROVEL_ENGINEERING);
                        // Displaying PopUp.
                        await DependencyService.Get<BusinessLayer.ServiceLayer.IViewService>().ShowProgressPopUp(
                                                                                                                  navigation,
                                                                                                                  LocalisedString.TXT_CHECKING_UPDATE,
                                                                                                                  null,
                                                                                                                  GDCOperationType.OPERATION_UPDATE_PACKAGES);
                        // Recorded so that the progress pop-up is not shown a second time on this
                        // path.
                        isProgressPopUpAlreadyDisplayed = true;

                        bool isHostReachable = await DependencyService.Get<BusinessLayer.ServiceLayer.INetworkUtility>().IsRemoteHostReachable(aBaseUrl);
                        // If the host is unreachable, the pop-up is removed, IsPopUpPresent is
                        // cleared and an alert is shown; isError then stops the update from
                        // starting.
                        if (isHostReachable == false)
                        {
                            // Removing Popup.
                            await DependencyService.Get<BusinessLayer.ServiceLayer.IViewService>().RemoveProgressPopUp(navigation, false);
                            IsPopUpPresent = false;
                            UpdateOfPackagesModel.DisplayMessage(LocalisedString.ERROR_TXT_INTERNET_UNAVAILABLE_PAKAGE_UPDATE);
                            isError = true;
                        }
                    }

                    if (navigation != null && isError == false && IsPopUpPresent == false && isProgressPopUpAlreadyDisplayed == false)
                    {
                        await DependencyService.Get<BusinessLayer.ServiceLayer.IViewService>().ShowProgressPopUp(
                                                                                                                  navigation,
                                                                                                                  LocalisedString.TXT_CHECKING_UPDATE,
                                                                                                                  null,
                                                                                                                  GDCOperationType.OPERATION_UPDATE_PACKAGES);
                        // Used to hold the close progress pop up once the package update cancel tapped                                                      
                        ApplicationUtility.IsUpdatePackageCancelTapped = false;
                        IsPopUpPresent = true;
                    }

                    // With navigation null and the network up, no pop-up is shown, but the check
                    // still starts.
                    if (isUpdatCompleted && !isError) // No pending update.
                    {
                        // UpdatePackageNow is async void, so this call returns at its first
                        // pending await, and UpdateNow ends without waiting for the check.
                        UpdatePackageNow(false);
                    }
                }
                else
                {
                    // Automatic path: it acts only when the last update finished, and the stored
                    // mode chooses what happens.
                    if (isUpdatCompleted)
                    {
                        switch (updateOfPackageChoosen)
                        {
                            case UpdateOfPackage.Manually:
                                ////nothing to do
                                break;
                            case UpdateOfPackage.AutomaticallyOnlyViaWiFi:
                                // Internet, Wi-Fi and a reachable host must all hold; otherwise
                                // nothing happens and no message is shown.
                                if (NetworkUtility.SharedInstance.IsInternateAvailable()
                                    && NetworkUtility.SharedInstance.IsWifiAvailable()
                                    && await NetworkUtility.SharedInstance.IsHostReachable())
                                {
                                    UpdatePackageNow(false);
                                }

                                break;
                            case UpdateOfPackage.AutomaticallyAnyConnection:
                                UpdatePackageNow(false);
                                break;
                            case UpdateOfPackage.NotificationOnly:
                                // This is the only case that passes true for shouldDisplayDialog;
                                // the automatic modes pass false.
                                UpdatePackageNow(true);
                                break;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, exception.Message, "UpdateNow");
            }
        }

        /// <summary>
        /// Updates the package now.
        /// </summary>
        /// <param name="shouldDisplayDialog">A value indicating whether ShouldDisplayDialog</param>
        private static async void UpdatePackageNow(bool shouldDisplayDialog)
        {
            // Make sure no one else is using. BCZ as of now GDC and Update Package are only one requesting.
            LanrovelServerCommunicationService.SharedInstance.ServerRequestType = ServerRequestType.REQUEST_TYPE_NONE;

            // If the server is reachable, IsPackageUpdating goes true and the check is handed off.
            // If not, the progress pop-up is removed and IsPopUpPresent is cleared.
            bool isReachable = await NetworkUtility.SharedInstance.IsLanrovelPackageServerReachable();

            if (isReachable)
            {
                // Used to Display update progression pop up.
                IsPackageUpdating = true;
                // This branch leaves the progress pop-up and IsPopUpPresent as they are.
                PackageManagerService.SharedInstance.CheckIsPackageUpdateIsAvailable(shouldDisplayDialog);
            }
            else
            {
                // Removing Popup.
                await DependencyService.Get<BusinessLayer.ServiceLayer.IViewService>().RemoveProgressPopUp(navigation, false);

                // Used to hold the close progress pop up once the package update cancel tapped
                ApplicationUtility.IsUpdatePackageCancelTapped = true;
                // This is also reached from the automatic path, where this class showed no pop-up;
                // RemoveProgressPopUp is called in either case.
                IsPopUpPresent = false;
            }
        }

        /// <summary>
        /// Gets the Base URL.
        /// </summary>
        /// <param name="packageType">Packages are the PackageType</param>
        /// <returns>Gets Base url</returns>
        private static string GetBaseURL(UpdatePackageModels.PackageType packageType)
        {
            // Any package type other than the two listed returns null.
            string returnValue = null;
            switch (packageType)
            {
                case UpdatePackageModels.PackageType.LANROVEL_ENGINEERING:
                    // Appends a fixed path for each type to the stored server address; the result
                    // always ends with a slash.
                    returnValue = AppPreferencesData.PackageServerAddress + @"/updates/LanrovelEngineering/";
                    break;
                case UpdatePackageModels.PackageType.HELP:
                    returnValue = AppPreferencesData.PackageServerAddress + @"/updates/Help/";
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Displays the Message.
        /// </summary>
        /// <param name="message">Holds the String</param>
        public static void DisplayMessage(String message)
        {
            // When the navigation stack is empty, nothing is shown. Otherwise the alert goes on
            // the topmost page at index Count - 1; for example, with three pages the index is 2.
            if (Application.Current.MainPage.Navigation.NavigationStack.Count > 0)
            {
                int lastCount = Application.Current.MainPage.Navigation.NavigationStack.Count - 1;
                // The alert has no title and one localised OK button. The returned task is not
                // awaited, so this method returns before the user dismisses the alert.
                Application.Current.MainPage.Navigation.NavigationStack[lastCount].DisplayAlert(null, message, LocalisedString.TXT_OK);
            }
        }

        #endregion
    }
}
