using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Common;
using SmartKeyPad.Communication;
using SmartKeyPad.Model;
using SmartKeyPad.Service;
using SmartKeyPad.UpdatePackageModels;
using SmartKeyPad.Util;
using Xamarin.Forms;

namespace SmartKeyPad.ViewModel
{
    /// <summary>
    /// ViewModel for the Update of packages page.
    /// This ViewModel is an observable so its properties notify the UI when their
    /// values are changed.
    /// </summary>
    public class UpdateOfPackagesViewModel : SmartKeyPadBaseModel, IDisposable, ICheckForUpdateListener
    {
        /// <summary>
        /// The navigation handler.
        /// </summary>
        private INavigation navigation;

        /// <summary>
        /// The interface that registers listeners that will received updates on the
        /// progress of a particular operation.
        /// </summary>
        private IProgressDialog progress;

        /// <summary>
        /// The status if the page is opened by landing page.
        /// </summary>
        private bool isFirst;

        /// <summary>
        /// The model that handles all the logic to update of packages.
        /// </summary>
        private UpdateOfPackagesModel updateOfPackagesModel;

        /// <summary>
        /// The collection of update of packages option.
        /// </summary>
        private ObservableCollection<UpdateOfPackages> updateOfPackages;

        /// <summary>
        /// The Command that handles the accept button clicked event.
        /// </summary>
        private ICommand commandAcceptButtonClicked;

        /// <summary>
        /// The Command that handles the UpdateNow button clicked event.
        /// </summary>
        private ICommand commandUpdateNowButtonClicked;

        /// <summary>
        /// Selected item.
        /// </summary>
        private UpdateOfPackages selectedPackage;

        /// <summary>
        /// The selected item index.
        /// </summary>
        private int itemSelected = -1;

        /// <summary>
        /// The last update value.
        /// </summary>
        private string labelLastUpdateValue = string.Empty;

        /// <summary>
        /// The last update date.
        /// </summary>
        private string labelLastUpdateDate = string.Empty;

        /// <summary>
        /// The last update time.
        /// </summary>
        private string labelLastUpdateTime = string.Empty;

        /// <summary>
        /// The last update label.
        /// </summary>
        private string labelLastUpdate = string.Empty;

        /// <summary>
        /// The opacity of the update page controls.
        /// </summary>
        private double opacityUpdatePage = 1f;

        /// <summary>
        /// The status if the update page controls are enabled.
        /// </summary>
        private bool enableUpdatePage = true;

        /// <summary>
        /// The page title.
        /// </summary>
        private string title = string.Empty;

        /// <summary>
        /// Initializes a new instance of the UpdateOfPackagesViewModel class.
        /// </summary>
        public UpdateOfPackagesViewModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the UpdateOfPackagesViewModel class.
        /// </summary>
        /// <param name="navigation">Navigation.</param>
        /// <param name="setting">Setting.</param>
        public UpdateOfPackagesViewModel(INavigation navigation, Setting setting)
        {
            this.navigation = navigation;
            // The setter copies title, list, enable state and labels from the model straight away.
            // These copies are taken before SetData runs on the next line.
            UpdateOfPackagesModel = new UpdateOfPackagesModel(navigation, setting);
            UpdateOfPackagesModel.SetData();
            // Assigning the same model again runs the setter a second time, so the view model
            // picks up the values SetData filled in.
            UpdateOfPackagesModel = updateOfPackagesModel;
            CommandAcceptButtonClicked = new Command(OnCommandAcceptButtonClicked);
            CommandUpdateNowButtonClicked = new Command(OnCommandUpdateNowButtonClicked);
            // Dispose removes only this subscription. The iOS PACKAGE_UPDATE_COMPLETED
            // subscription is removed in the accept handler.
            MessagingCenter.Subscribe<object>(this, "APPLICATION_RESUMED", OnAppResumed);
            BackCommand = new Command(OnBack);
            DisappearingCommand = new Command(OnDisappearing);

            if (Device.RuntimePlatform == "iOS")
            {
                MessagingCenter.Subscribe<PackageManagerService, bool>(this, "PACKAGE_UPDATE_COMPLETED", OnPackageUpdateCompleted);
            }

            // Lets the accept handler run only once, so a double tap cannot save preferences or
            // pop the page twice.
            isFirst = true;
        }

        /// <summary>
        /// Gets or sets the UpdateOfPackagesModel.
        /// </summary>
        /// <value>The UpdateOfPackagesModel.</value>
        public UpdateOfPackagesModel UpdateOfPackagesModel
        {
            get
            {
                return updateOfPackagesModel;
            }

            set
            {
                updateOfPackagesModel = value;
                Title = updateOfPackagesModel.Title;
                UpdateOfPackages = updateOfPackagesModel.UpdateOfPackages;
                EnableUpdatePage = updateOfPackagesModel.EnableUpdatePage;
                LabelLastUpdate = updateOfPackagesModel.LabelLastUpdate;
                LabelLastUpdateValue = updateOfPackagesModel.LabelLastUpdateValue;
            }
        }

        /// <summary>
        /// Gets or sets the last update value.
        /// </summary>
        /// <value>The last update value.</value>
        public string LabelLastUpdateValue
        {
            get
            {
                return labelLastUpdateValue;
            }

            set
            {
                ChangeAndNotify(ref labelLastUpdateValue, value);
                // Date and time are both copied from the same combined value string, so all three
                // labels always match.
                LabelLastUpdateDate = LabelLastUpdateValue;
                LabelLastUpdateTime = LabelLastUpdateValue;
            }
        }

        /// <summary>
        /// Gets or sets the last update date.
        /// </summary>
        /// <value>The last update date.</value>
        public string LabelLastUpdateDate
        {
            get
            {
                return labelLastUpdateDate;
            }

            set
            {
                ChangeAndNotify(ref labelLastUpdateDate, value);
            }
        }

        /// <summary>
        /// Gets or sets the last update time.
        /// </summary>
        /// <value>The last update time.</value>
        public string LabelLastUpdateTime
        {
            get
            {
                return labelLastUpdateTime;
            }

            set
            {
                ChangeAndNotify(ref labelLastUpdateTime, value);
            }
        }

        /// <summary>
        /// Gets or sets the last update label.
        /// </summary>
        /// <value>The last update label.</value>
        public string LabelLastUpdate
        {
            get
            {
                return labelLastUpdate;
            }

            set
            {
                ChangeAndNotify(ref labelLastUpdate, value);
            }
        }

        /// <summary>
        /// Gets or sets the opacity of the update page controls.
        /// </summary>
        /// <value>The opacity of the update page controls.</value>
        public double OpacityUpdatePage
        {
            get
            {
                return opacityUpdatePage;
            }

            set
            {
                ChangeAndNotify(ref opacityUpdatePage, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="SmartKeyPad.Model.UpdateOfPackagesModel"/> enable update page.
        /// </summary>
        /// <value><c>true</c> if enable update page; otherwise, <c>false</c>.</value>
        public bool EnableUpdatePage
        {
            get
            {
                return enableUpdatePage;
            }

            set
            {
                ChangeAndNotify(ref enableUpdatePage, value);
                // Disabled controls are shown at half opacity. The opacity follows
                // EnableUpdatePage and is not meant to be set on its own.
                OpacityUpdatePage = enableUpdatePage ? 1 : 0.5f;
            }
        }

        /// <summary>
        /// Gets or sets a collection of UpdateOfPackages.
        /// </summary>
        /// <value>The update of packages.</value>
        public ObservableCollection<UpdateOfPackages> UpdateOfPackages
        {
            get
            {
                return updateOfPackages;
            }

            set
            {
                ChangeAndNotify(ref updateOfPackages, value);
            }
        }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title
        {
            get
            {
                return title;
            }

            set
            {
                ChangeAndNotify(ref title, value);
            }
        }

        /// <summary>
        /// Gets or sets the command accept button clicked.
        /// </summary>
        /// <value>The command accept button clicked.</value>
        public ICommand CommandAcceptButtonClicked
        {
            get
            {
                return commandAcceptButtonClicked;
            }

            set
            {
                ChangeAndNotify(ref commandAcceptButtonClicked, value);
            }
        }

        /// <summary>
        /// Gets or sets the command update now button clicked.
        /// </summary>
        /// <value>The command update now button clicked.</value>
        public ICommand CommandUpdateNowButtonClicked
        {
            get
            {
                return commandUpdateNowButtonClicked;
            }

            set
            {
                ChangeAndNotify(ref commandUpdateNowButtonClicked, value);
            }
        }

        public ICommand BackCommand { get; }

        public ICommand DisappearingCommand { get; }

        /// <summary>
        /// Gets or sets the selected package.
        /// </summary>
        /// <value>The selected package.</value>
        public UpdateOfPackages SelectedPackage
        {
            get
            {
                return selectedPackage;
            }

            set
            {
                ChangeAndNotify(ref selectedPackage, value);
                // Clearing the selection (null) leaves the check marks untouched.
                if (selectedPackage != null)
                {
                    SelectItem();
                }
            }
        }

        //***********************************************************************
        // Gets or sets IsEnabled
        //***********************************************************************
        public bool IsEnabled { get; private set; }

        /// <summary>
        /// Called when app resumed.
        /// </summary>
        /// <param name="value">Value.</param>
        private void OnAppResumed(object value)
        {
            // Setting null first forces a change notification, so the bound labels refresh on
            // resume even when the stored value has not changed.
            LabelLastUpdateValue = null;
            LabelLastUpdateValue = updateOfPackagesModel.LabelLastUpdateValue;
        }

        /// <summary>
        /// Called when back button clicked.
        /// </summary>
        private void OnBack()
        {
            navigation.PopModalAsync();
        }

         /// <summary>
         /// Releases the subscriptions when the page disappears.
         /// </summary>
        private void OnDisappearing()
        {
            Dispose();
        }

        /// <summary>
        /// Called when command accept button clicked.
        /// </summary>
        /// <param name="sender">Sender.</param>
        private void OnCommandAcceptButtonClicked(object sender)
        {
            if (!isFirst)
            {
                return;
            }

            isFirst = false;

            // itemSelected stays -1 until the user picks an item. Without a pick, the saved
            // preference is left unchanged.
            if (-1 < itemSelected)
            {
                AppPreferencesData.UpdateOfPackages = (UpdateOfPackage)UpdateOfPackagesModel.LastItemSelected;
            }

            if (Device.RuntimePlatform == "Android")
            {
                // On Android the value comes from LastItemSelected even when nothing was picked in
                // this visit, and it is passed to the platform preference handler.
                DependencyService.Get<IHandlePreference>().UpdatePackageType = (UpdateOfPackage)UpdateOfPackagesModel.LastItemSelected;
            }

            if (Device.RuntimePlatform == "iOS")
            {
                // The OR holds for every value other than Manually. Choosing any mode but Manually
                // cancels a running update and removes its progress pop-up.
                if (AppPreferencesData.UpdateOfPackages == UpdateOfPackage.NotificationOnly ||
                    AppPreferencesData.UpdateOfPackages != UpdateOfPackage.Manually)
                {
                    MessagingCenter.Send(new HTTPCommunicationService(), "PACKAGE_UPDATE_COMPLETED", "UPDATE_CANCEL_CLICKED");
                    DependencyService.Get<IViewService>().RemoveProgressPopUp(navigation, false);
                }

                // iOS no longer needs completion messages once the page closes.
                MessagingCenter.Unsubscribe<PackageManagerService, bool>(this, "PACKAGE_UPDATE_COMPLETED");
            }
            MessagingCenter.Send(this, "UPDATE_SETTINGS_PAGE");
            navigation.PopModalAsync();
        }

        /// <summary>
        /// Called when command update now button clicked.
        /// </summary>
        /// <param name="sender">Sender.</param>
        private void OnCommandUpdateNowButtonClicked(object sender)
        {
            // On iOS the model runs the update itself. On Android a platform service first checks
            // for updates and reports back through OnUpdateCheck.
            switch (Device.RuntimePlatform)
            {
                case "iOS":
                    UpdateOfPackagesModel.UpdateNow(true);
                    break;
                case "Android":
                    ShowLoadingDialog();
                    DependencyService.Get<IUpdateNowListener>().CheckForUpdate(this);
                    break;
            }
        }
        //*******************************************************************************
        // Receive the notification of Package update completed from PackageManager
        // service
        //*******************************************************************************
        private void OnPackageUpdateCompleted(PackageManagerService sender, bool isPackageUpdateCompleted)
        {
            UpdateOfPackagesModel.IsPackageUpdating = false;
            DependencyService.Get<IViewService>().RemoveProgressPopUp(navigation, false);
            UpdateOfPackagesModel.IsPopUpPresent = false;

            LabelLastUpdateValue = AppPreferencesData.LastUpdate;
            // The fallback reads the same preference again, so the label ends up as
            // AppPreferencesData.LastUpdate either way.
            LabelLastUpdateValue = string.IsNullOrEmpty(LabelLastUpdateValue) ? AppPreferencesData.LastUpdate : LabelLastUpdateValue;
        }

        /// <summary>
        /// Updates the values of selected package options.
        /// </summary>
        public void SelectItem()
        {
            try
            {
                if (SelectedPackage != null)
                {
                    // IndexOf gives -1 if the item is not in the model's list, and the indexer
                    // below then throws. That exception is caught and logged.
                    itemSelected = UpdateOfPackagesModel.UpdateOfPackages.IndexOf(SelectedPackage);

                    if (UpdateOfPackagesModel.LastItemSelected != itemSelected)
                    {
                        // For the first pick, LastItemSelected is -1, so the new index stands in
                        // for it. The line below then clears a valid entry instead of indexing at
                        // -1.
                        UpdateOfPackagesModel.LastItemSelected = UpdateOfPackagesModel.LastItemSelected == -1 ? itemSelected : UpdateOfPackagesModel.LastItemSelected;
                        UpdateOfPackagesModel.UpdateOfPackages[UpdateOfPackagesModel.LastItemSelected].IsSelected = false;
                        UpdateOfPackagesModel.UpdateOfPackages[itemSelected].IsSelected = true;
                        UpdateOfPackagesModel.LastItemSelected = itemSelected;
                    }
                }
            }
            catch (Exception ex)
            {
                //Handle general exception
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// Updates the check.
        /// </summary>
        /// <param name="checkResult">Check result.</param>
        public void OnUpdateCheck(int checkResult)
        {
            // The loading dialog is closed before any result alert, so the two never overlap.
            DisposeProgressDialog();
            // While the app is asleep no dialog is shown, but IsEnabled is still restored so the
            // controls do not stay locked.
            if (!App.IsSlept)
            {
                switch (checkResult)
                {
                    // Result codes: 1 means no internet, 2 means already up to date, 3 means an
                    // update is available and starts at once, and ServerLocked means the server is
                    // being packaged. Any other value only closes the dialog.
                    case 1:
                        
                        Device.BeginInvokeOnMainThread(() => {
                            UserDialogs.Instance.Alert(new AlertConfig
                            {
                                Message = LocalisedString.ERROR_TXT_INTERNET_UNAVAILABLE_PAKAGE_UPDATE,
                                OkText = LocalisedString.TXT_OK,
                                OnAction = () => {
                                    IsEnabled = true;
                                }
                            });
                        });                        
                        break;
                    case 2:
                    case CheckResult.ServerLocked:
                        Device.BeginInvokeOnMainThread(() => {
                            UserDialogs.Instance.Alert(new AlertConfig
                            {
                                Message = checkResult == CheckResult.ServerLocked ? LocalisedString.ERROR_TXT_PACKAGE_UPDATE_LOCKED : LocalisedString.TXT_PACKAGES_UP_TO_DATE,
                                OkText = LocalisedString.TXT_OK,
                                OnAction = () => {
                                    IsEnabled = true;
                                }
                            });
                        });                        
                        break;
                    case 3:
                        DependencyService.Get<IUpdateNowListener>().UpdateNow(this, checkResult);
                        break;
                }
            }
            else
            {
                IsEnabled = true;
            }
        }

        /// <summary>
        /// Updates the package.
        /// </summary>
        /// <param name="checkResult">Check result.</param>
        public void OnUpdatePackageFinished(int checkResult)
        {
            UpdateOfPackagesModel.IsPackageUpdating = false;
            LabelLastUpdateValue = AppPreferencesData.LastUpdate;
            LabelLastUpdateValue = string.IsNullOrEmpty(LabelLastUpdateValue) ? AppPreferencesData.LastUpdate : LabelLastUpdateValue;

            // A code of 3 means packages changed, so the offline drive list is reloaded from
            // storage.
            if (checkResult == 3)
            {
                var drivesDetails = OfflineDriveDetails.GetOfflineDriveList();
                DriveService.DriveServiceInstance.OfflineDrivesDetails = drivesDetails;
            }
        }

        public void OnUpdatePackageFailed()
        {
            DisposeProgressDialog();
        }

        /// <summary>
        /// Disposes the instance of ProgressDialog.
        /// </summary>
        private void DisposeProgressDialog()
        {
            // The field is not cleared after Dispose, so a later call disposes the same dialog
            // again.
            if (progress != null)
            {
                progress.Dispose();
            }
        }

        /// <summary>
        /// Shows the confirmation dialog.
        /// </summary>
        private async Task ShowConfirmationDialog(string message, int checkResult)
        {
            var confirmConfig = new ConfirmConfig
            {
                Message = message,
                CancelText = LocalisedString.TXT_CANCEL,
                OkText = LocalisedString.TXT_YES_CAMEL_CASE
            };

            var response = await UserDialogs.Instance.ConfirmAsync(confirmConfig);

            if (response)
            {
                DependencyService.Get<IUpdateNowListener>().UpdateNow(this, checkResult);
            }

            IsEnabled = true;
        }

        /// <summary>
        /// Shows the loading dialog.
        /// </summary>
        private void ShowLoadingDialog()
        {
            progress = UserDialogs.Instance.Loading(LocalisedString.TXT_CHECKING_UPDATE);
            progress.Show();
        }
        public void Dispose()
        {
            MessagingCenter.Unsubscribe<object>(this, "APPLICATION_RESUMED");
        }
    }
}
