/*
 * Backs the connect page where the user chooses between a manually entered IP address and
 * automatic search before moving on to drive discovery. The choice is kept in
 * ApplicationUtility.IsLastSelectedManualIP and mirrored into DriveService.IsManualIPSearch and
 * two radio-button images by SetDefaultRadioOptionSelection. The constructor and OnAppearing both
 * rebuild this state from stored values. The edit command opens an IPv4 parameter view. The next
 * button replaces the whole detail navigation stack with a drive discovery page.
 */
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Common;
using SmartKeyPad.Model;
using static SmartKeyPad.Service.DriveService;
using SmartKeyPad.UI;
using SmartKeyPad.Utility;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SmartKeyPad.ViewModel
{
    public class ManualIPConnectViewModel : SmartKeyPadBaseModel
    {
        #region Fields

        private string buttonConnectText;
        private string ipAddressText;
        private string imageIPRadioButton;
        private string imageAutoRadioButton;
        private bool isManualIPRadioSelected;

        #endregion

        #region Properties
        public INavigation Navigation { get; }
        public ICommand CommandNextButtonClicked { get; private set; }

        public ICommand EditCommand { get; private set; }

        public ICommand AppearingCommand { get; }

        public ICommand DisappearingCommand { get; }
        public ICommand MenuCommand { get; }

        public ICommand RefreshCommand { get; }
        public ICommand SelectCommand { get; }

        /// <summary>
        /// Starts enabled; nothing in this class changes it.
        /// </summary>
        private bool isButtonConnectEnabled = true;

        public bool IsButtonConnectEnabled
        {
            get { return isButtonConnectEnabled; }
            set { this.ChangeAndNotify(ref this.isButtonConnectEnabled, value); }
        }
        public string ButtonConnectText
        {
            get { return this.buttonConnectText; }
            set { this.ChangeAndNotify(ref this.buttonConnectText, value); }
        }

        public string IPAddressText
        {
            get { return this.ipAddressText; }
            set { this.ChangeAndNotify(ref this.ipAddressText, value); }
        }

        public string ImageIPRadioButton
        {
            get { return this.imageIPRadioButton; }
            set { this.ChangeAndNotify(ref this.imageIPRadioButton, value); }
        }

        public string ImageAutoRadioButton
        {
            get { return this.imageAutoRadioButton; }
            set { this.ChangeAndNotify(ref this.imageAutoRadioButton, value); }
        }
        #endregion

        #region Constructor
        public ManualIPConnectViewModel(INavigation navigation)
        {
            Navigation = navigation;
            CommandNextButtonClicked = new Command(OnCommandNextButtonClicked);
            EditCommand = new Command(OnEditCommand);
            AppearingCommand = new Command(OnAppearing);
            DisappearingCommand = new Command(OnDisappearing);
            MenuCommand = new Command(OnMenuCommand);
            SelectCommand = new Command(OnSelectCommand);
            ButtonConnectText = LocalisedString.TXT_CONNECT_NEXT;
            IPAddressText = AppPreferencesData.ManualIPAddress;
            SetDefaultRadioOptionSelection(ApplicationUtility.IsLastSelectedManualIP);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Sets the two radio images as an opposite pair and keeps the drive service's
        /// manual-search flag in step with the selection. True selects the IP option and false
        /// selects auto search.
        /// </summary>
        private void SetDefaultRadioOptionSelection(bool isLastSelectedManualIP)
        {
            if (isLastSelectedManualIP)
            {
                ImageIPRadioButton = "ic_selection_on.png";
                ImageAutoRadioButton = "ic_selection_off.png";
                DriveServiceInstance.IsManualIPSearch = true;
            }
            else
            {
                ImageIPRadioButton = "ic_selection_off.png";
                ImageAutoRadioButton = "ic_selection_on.png";
                DriveServiceInstance.IsManualIPSearch = false;
            }
        }

        private void OnCommandNextButtonClicked(object sender)
        {
            // The message, the refresh flag and the page creation run off the UI thread. Only the
            // navigation stack changes are marshalled back to the main thread.
            Task.Run(() =>
            {
                // Announces that the connect view type is changing to drive discovery, and flags
                // the drive list for a fresh scan.
                MessagingCenter.Send<ManualIPConnectViewModel, ViewType>(this, "CONNECT_VIEW_TYPE_CHANGED", ViewType.DriveDiscovery);
                DriveServiceInstance.ShouldRefreshDriveList = true;
                // Takes the current bottom page of the detail stack before the new page is
                // created, so the new page can be inserted beneath it.
                Page root = App.BurgerMenuMasterPage.Detail.Navigation.NavigationStack[0];
                NavigationPage navigationPage = DependencyService.Get<IViewService>().CreateNavigationPage(typeof(DriveDiscoveryPage), Color.FromHex("#dddddd"), Color.FromHex("#33b5e5"));
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Inserting the new root below the old one and then popping to root without
                    // animation leaves the drive discovery page as the only page in the stack.
                    App.BurgerMenuMasterPage.Detail.Navigation.InsertPageBefore(navigationPage.RootPage, root);
                    await App.BurgerMenuMasterPage.Detail.Navigation.PopToRootAsync(false);
                });
                
            });
        }


        /// <summary>
        /// Editing the address also selects the manual IP option. The new ParameterSetIPv4Model is
        /// filled from the stored manual IP details before it is passed to the IPv4 view.
        /// </summary>
        private async void OnEditCommand(object sender)
        {
            ApplicationUtility.IsLastSelectedManualIP = true;
            SetDefaultRadioOptionSelection(ApplicationUtility.IsLastSelectedManualIP);
            ParameterSetIPv4Model parameterSetIPv4Model = new ParameterSetIPv4Model();
            parameterSetIPv4Model.SetManualIPDetails();

            await DependencyService.Get<IViewService>().CreateView(ViewType.ParameterSetIPv4, Navigation, parameterSetIPv4Model);
        }

        /// <summary>
        /// The command parameter must be the string "IPAddress" or "AutoSearch". Any other value,
        /// or a parameter that is not a string, leaves the selection unchanged.
        /// </summary>
        private void OnSelectCommand(object sender)
        {
            var value = sender as string;
            if (value != null)
            {
                if (value == "IPAddress")
                {
                    ApplicationUtility.IsLastSelectedManualIP = true;
                    SetDefaultRadioOptionSelection(ApplicationUtility.IsLastSelectedManualIP);
                    
                }
                else if (value == "AutoSearch")
                {
                    ApplicationUtility.IsLastSelectedManualIP = false;
                    SetDefaultRadioOptionSelection(ApplicationUtility.IsLastSelectedManualIP);
                }
            }
        }

        /// <summary>
        /// Re-reads the stored address and selection each time the page appears, so values changed
        /// while it was hidden are shown again.
        /// </summary>
        private void OnAppearing()
        {
            IPAddressText = AppPreferencesData.ManualIPAddress;
            SetDefaultRadioOptionSelection(ApplicationUtility.IsLastSelectedManualIP);
        }
        private void OnDisappearing()
        {
        }

        private void OnMenuCommand()
        {
            // Clearing IsPresented before setting it to true makes the value go through a change
            // even when the menu is already presented.
            if (ApplicationUtility.IsPresented)
            {
                ApplicationUtility.IsPresented = false;
            }
            ApplicationUtility.IsMenuClicked = true;
            ApplicationUtility.IsPresented = true;
        }
        
        /// <summary>
        /// Overrides the base Dispose with no cleanup, because this view model holds no
        /// subscriptions.
        /// </summary>
        public override void Dispose()
        {
        }
        #endregion
    }
}
