/*
 * Runs the drive discovery page as a state machine. The view model owns a ContainedView, and
 * nested IDriveConnectionState classes swap its Content. Each state's constructor builds a child
 * view and view model and rebinds the shared Connect, Next, Back, Refresh or optical tracking
 * commands; its Initialize then sets the page flags, button text and header. OnAppearing picks the
 * first state from Wi-Fi availability and DriveService's discovered and connected drives, and
 * later changes come from button taps or NETWORK_CONNECTIVITY_TYPE_WIFI messages. The GDC file
 * chosen on the file list is kept in static fields, read through GDCFile and StorageType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmHelpers;
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Model;
using SmartKeyPad.PresentationLayer.View;
using SmartKeyPad.PresentationLayer.ViewModel;
using SmartKeyPad.Service;
using SmartKeyPad.Util;
using static SmartKeyPad.PresentationLayer.ViewModel.WifiConnectionViewModel;
using Xamarin.Forms;
using SmartKeyPad.Utility;
using Acr.UserDialogs;
using System.Collections.ObjectModel;
namespace SmartKeyPad.ViewModel
{
    /// <summary>
    /// Nested states change this view model's private fields, such as driveConnectionState,
    /// progress and shouldShowDeviceList, directly, since nested classes can reach the outer
    /// class's private members. ButtonConnectText, IsConnectButton and IsSelectGDCFile are what the
    /// states use to tell each other which step the page is on.
    /// </summary>
    public class DriveDiscoveryViewModel : SmartKeyPadBaseModel
    {
        private bool isDriveListVisible;
        /// <summary>
        /// Static, so every instance of this view model shares it. In this file only
        /// GDCFilesListedState.OnNextButtonTap writes it, with the result of the awaited file read,
        /// even when that result is null. GDCDriveFoundState and the GDCFile property read it back.
        /// </summary>
        private static GDCFileModel gdcFileModel;
        /// <summary>
        /// Static like gdcFileModel, and set right after each file read to Local or Download,
        /// whether or not the read returned a model.
        /// </summary>
        private static FileStorageType storageType;
        /// <summary>
        /// Default icon name. Most states clear it to an empty string, and DriveFoundState sets the
        /// same name again once it has listed at least one drive.
        /// </summary>
        private string opticalTrackingIcon = "ic_optical_tracking.png";
        private bool isIconVisible;
        private string connectionPageHeader;
        private string buttonConnectText;
        private bool isSelectGDCFile;

        private ICommand commandOpticalTrackingButtonClicked;
        private ICommand commandConnectButtonClicked;
        private string dynamicButton;
        /// <summary>
        /// Starts as the localised Back text, exposed through BackButtonText.
        /// </summary>
        private string backBtnTxt = LocalisedString.TXT_BACK_BUTTON;
        private string dynamicbackButton;
        /// <summary>
        /// Starts as the localised Next text, exposed through NextCloseButtonText.
        /// </summary>
        private string nextCloseBtnTxt = LocalisedString.TXT_NEXT_BUTTON;
       
        private bool isBackButtonEnabled;
        private bool isNextButtonEnabled;
        /// <summary>
        /// Host view whose Content each state replaces. It is created in the constructor because
        /// every state constructor writes ContainedView.Content, so a null host would throw there.
        /// </summary>
        private ContentView containedView;
        /// <summary>
        /// Starts true. The Wi-Fi states do not change it, and GDCDriveFoundState and
        /// DriveFoundState set it true when they show results.
        /// </summary>
        private bool isRefreshEnabled = true;
        /// <summary>
        /// Loading dialog shared across states. One step shows it and a later step or state
        /// disposes it. For example, GDCFilesListedState.OnNextButtonTap shows it, and
        /// GDCDriveFoundState.Initialize or GDCDriveNotFoundState.Initialize closes it after the
        /// file has been read.
        /// </summary>
        private IProgressDialog progress;
        private WifiConnectionViewModel wifiConnectionViewModel;
        /// <summary>
        /// Current state. It is null until OnAppearing creates one, and OnAppearing builds a state
        /// only while it is null. That is why both OnRefresh handlers and OnBackButtonTap set it to
        /// null before choosing a new state.
        /// </summary>
        private IDriveConnectionState driveConnectionState;
        /// <summary>
        /// DiscoveryStartedState sets it true and WifiDisconnectedState sets it false.
        /// DriveFoundState lists drives only when this is true or a drive is already connected, and
        /// Wi-Fi is up in either case.
        /// </summary>
        private bool shouldShowDeviceList;


        /// <summary>
        /// Four search images in a fixed order. The constructor shows the entry at imageIndex, and
        /// with imageIndex at its default of 0 that is the first one.
        /// </summary>
        private readonly ReadOnlyCollection<string> driveSearchImageList = new ReadOnlyCollection<string>(new List<string>
            {
              "ic_wlan_0.png",
              "ic_wlan_1.png",
              "ic_wlan_2.png",
              "ic_wlan_3.png",
            });
        /// <summary>
        /// Backing field for NextCommand. GDCFilesListedState points it at its own OnNextButtonTap.
        /// </summary>
        private ICommand commandNextButtonClicked;


        /// <summary>
        /// Backing field for BackCommand. GDCFilesListedState points it at its own OnBackButtonTap.
        /// </summary>
        private ICommand commandBackButtonClicked;

        /// <summary>
        /// Backing field for RefreshCommand. GDCDriveFoundState and DriveFoundState each point it
        /// at their own OnRefresh.
        /// </summary>
        private ICommand refreshClicked;

        /// <summary>
        /// Only DriveFoundState assigns this, to its OnCommandOpticalTracking handler.
        /// </summary>
        public ICommand CommandOpticalTracking
        {
            get => commandOpticalTrackingButtonClicked;
            set => ChangeAndNotify(ref commandOpticalTrackingButtonClicked, value); 
        }

        /// <summary>
        /// Every state constructor except GDCFilesListedState and DriveDiscoveryStartedState
        /// replaces this with its own handler. While discovery runs, the previous state's handler
        /// stays bound and the button is disabled instead.
        /// </summary>
        public ICommand CommandConnectButtonClicked
        {
            get => commandConnectButtonClicked;
            set => ChangeAndNotify(ref commandConnectButtonClicked, value);
        }

        /// <summary>
        /// Created once in the constructor and bound to OnAppearing. The page's appearing event
        /// drives state selection through it.
        /// </summary>
        public ICommand AppearingCommand { get; }

        /// <summary>
        /// Created once in the constructor. It stops a running discovery when the page disappears.
        /// </summary>
        public ICommand DisappearingCommand { get; }

        /// <summary>
        /// Created once in the constructor. It toggles ApplicationUtility.IsPresented through
        /// OnMenuCommand.
        /// </summary>
        public ICommand MenuCommand { get; }

        public ICommand RefreshCommand { get => refreshClicked;
            set => ChangeAndNotify(ref refreshClicked, value);
        }

        public ICommand NextCommand
        {
            get => commandNextButtonClicked;
            set => ChangeAndNotify(ref commandNextButtonClicked, value);
        }

        public ICommand BackCommand
        {
            get => commandBackButtonClicked;
            set => ChangeAndNotify(ref commandBackButtonClicked, value);
        }

        private bool hideWarning;
        /// <summary>
        /// True in the connected, file list and found states. WifiDisconnectedState and
        /// DriveNotFoundState set it false so the warning shows.
        /// </summary>
        public bool HideWarning
        {
            get => hideWarning;
            set => ChangeAndNotify(ref hideWarning, value);
        }

        public string OpticalTrackingIcon
        {
            get => opticalTrackingIcon;
            set => ChangeAndNotify(ref opticalTrackingIcon, value);
        }

        /// <summary>
        /// Read-only view of the static gdcFileModel. It is null until a file has been read through
        /// the file list.
        /// </summary>
        public static GDCFileModel GDCFile
        {
            get => gdcFileModel;
        }

        /// <summary>
        /// Read-only view of the static storageType. Its value is meaningful only after a file
        /// read.
        /// </summary>
        public static FileStorageType StorageType
        {
            get => storageType;
        }

        /// <summary>
        /// Only DriveFoundState sets this true, when its rebuilt list is non-empty. Every other
        /// state sets it false or leaves it unchanged.
        /// </summary>
        public bool IsDriveListVisible
        {
            get => isDriveListVisible;
            set => ChangeAndNotify(ref isDriveListVisible, value);
        }

        public bool IsIconVisible
        {
            get => isIconVisible;
            set => ChangeAndNotify(ref isIconVisible, value);
        }

        public bool IsRefreshEnabled
        {
            get => isRefreshEnabled;

            set => ChangeAndNotify(ref isRefreshEnabled, value);
        }

        private bool isButtonConnectEnabled;
        /// <summary>
        /// States turn this off as soon as a Connect tap is handled. Only some branches turn it
        /// back on, such as the discovery branch of the Wi-Fi states or a later state's Initialize.
        /// </summary>
        public bool IsButtonConnectEnabled
        {
            get => isButtonConnectEnabled;

            set => ChangeAndNotify(ref isButtonConnectEnabled, value);
        }

        /// <summary>
        /// Page header. States set it to null or to localised text.
        /// GDCFilesListedState.OnNextButtonTap compares the backing field with TXT_FOUND_DEVICES to
        /// decide whether to read the file.
        /// </summary>
        public string ConnectionPageHeader
        {
            get => connectionPageHeader;

            set => ChangeAndNotify(ref connectionPageHeader, value);
        }

        /// <summary>
        /// Also marks the current step. Connect handlers compare it with TXT_NEXT_BUTTON,
        /// TXT_TITLE_CONNECT, TXT_OK and TXT_BACK_BUTTON to choose a branch, so changing the text a
        /// state assigns changes what the button does.
        /// </summary>
        public string ButtonConnectText
        {
            get => buttonConnectText;

            set => ChangeAndNotify(ref buttonConnectText, value);
        }

        /// <summary>
        /// True shows the Connect button. States set it false together with IsSelectGDCFile true
        /// while the GDC file list is shown.
        /// </summary>
        private bool isConnectButton = true;

        private bool isRefreshVisible;
        /// <summary>
        /// Starts false. Only GDCDriveFoundState and DriveFoundState set it true, when they have a
        /// result to refresh.
        /// </summary>
        public bool IsRefreshVisible
        {
            get => isRefreshVisible;

            set => ChangeAndNotify(ref isRefreshVisible, value);
        }

        private string imageSource;
        public string ImageSource
        {
            get
            {
                return imageSource;
            }
            set => ChangeAndNotify(ref imageSource, value);
        }

        /// <summary>
        /// Never written in this file, so it stays 0 and the constructor picks the first image.
        /// </summary>
        private int imageIndex;
        public ContentView ContainedView
        {
            get
            {
                return containedView;
            }
            set => ChangeAndNotify(ref containedView, value);
        }

        /// <summary>
        /// Navigation passed to the constructor and stored as is. Nothing in this file uses it
        /// after that.
        /// </summary>
        public INavigation Navigation { get; }

        public string BackButtonText
        {
            get => backBtnTxt;
            set => ChangeAndNotify(ref backBtnTxt, value);
        }

        public string NextCloseButtonText
        {
            get => nextCloseBtnTxt;
            set => ChangeAndNotify(ref nextCloseBtnTxt, value);
        }

        /// <summary>
        /// The setter also sets DynamicBackBackgroundColor, so a colour bound to that property
        /// follows the enabled flag. The colour stays null until this setter first runs.
        /// </summary>
        public bool IsBackButtonEnabled
        {
            get => isBackButtonEnabled;
            set
            {
                ChangeAndNotify(ref isBackButtonEnabled, value);
                // Enabled uses the hex colour string, and disabled uses the named colour Gray.
                if(value)
                    DynamicBackBackgroundColor = "#2d2d2d";
                else
                    DynamicBackBackgroundColor = "Gray";
            }
        }

        /// <summary>
        /// Colour string written only by the IsBackButtonEnabled setter.
        /// </summary>
        public string DynamicBackBackgroundColor
        {
            get => dynamicbackButton;

            set => ChangeAndNotify(ref dynamicbackButton, value);
        }

        /// <summary>
        /// Colour string written only by the IsNextButtonEnabled setter.
        /// </summary>
        public string DynamicNextBackgroundColor
        {
            get => dynamicButton;

            set => ChangeAndNotify(ref dynamicButton, value);
        }

        /// <summary>
        /// Works like IsBackButtonEnabled, but any exception from setting the colour is caught and
        /// dropped. The enabled flag itself is already stored by then.
        /// </summary>
        public bool IsNextButtonEnabled
        {
            get => isNextButtonEnabled;
            set
            {
                ChangeAndNotify(ref isNextButtonEnabled, value);
                try
                {
                    if (value)
                    {
                        DynamicNextBackgroundColor = "#2d2d2d";
                    }
                    else
                        DynamicNextBackgroundColor = "Gray";
                }
                catch (Exception)
                {
                }

            }
        }

        /// <summary>
        /// Paired with IsSelectGDCFile: the GDC branches set this false and that true, and most
        /// other states set the reverse.
        /// </summary>
        public bool IsConnectButton { get=> isConnectButton;
            set => ChangeAndNotify(ref isConnectButton, value);
        }

        public bool IsSelectGDCFile
        {
            get => isSelectGDCFile;
            set => ChangeAndNotify(ref isSelectGDCFile, value);
        }

        /// <summary>
        /// Because this nested enum has the same name, an unqualified WiFiState inside this class
        /// means this one. The states therefore write WifiConnectionViewModel.WiFiState to reach
        /// the enum imported by the using static directive.
        /// </summary>
        public enum WiFiState { wifiOn, wifiOff }

        /// <summary>
        /// Only wires the page commands, the first search image, one messaging subscription and an
        /// empty host view. No state exists until OnAppearing runs.
        /// </summary>
        public DriveDiscoveryViewModel(INavigation navigation)
        {
            Navigation = navigation;
            AppearingCommand = new Command(OnAppearing);
            DisappearingCommand = new Command(OnDisappearing);
            MenuCommand = new Command(OnMenuCommand);
            ImageSource = driveSearchImageList[imageIndex];
            
            // When DriveService sends this message, RefreshDriveDiscovery arms a listener for
            // REFRESH_DRIVE_DISCOVERY. Dispose removes this subscription.
            MessagingCenter.Subscribe<DriveService>(this, "EVENT_NOTIFIER_SUBSCRIBE_REFRESH_DRIVE_DISCOVERY_PAGE", RefreshDriveDiscovery);
            // This must be set before any state is built, since every state constructor writes
            // into its Content.
            ContainedView = new Xamarin.Forms.ContentView();
        }

        /// <summary>
        /// This is a two-step subscription. A DriveService notification only subscribes
        /// RefreshDriveDiscoveryPage, and that handler removes its own subscription once it
        /// receives a Type payload.
        /// </summary>
        private void RefreshDriveDiscovery(object obj)
        {
            MessagingCenter.Subscribe<object>(this, "REFRESH_DRIVE_DISCOVERY", RefreshDriveDiscoveryPage);
        }

        /// <summary>
        /// Builds an initial state only when driveConnectionState is null, so appearing again keeps
        /// the current state. Examples: three discovered drives with a connected drive gives
        /// DriveFoundState; a non-empty list with no connected drive, or a null or empty list,
        /// gives WifiConnectedState when Wi-Fi is up and WifiDisconnectedState otherwise.
        /// </summary>
        private void OnAppearing()
        {
            try
            {
                // Each time the page appears, DriveService's diagnosis polling flag is cleared.
                DriveService.DriveServiceInstance.ShouldPollForDiagnosisData = false;

                // On the first launch, or when DriveService asks for a refresh, clearing
                // ConnectedDrive makes the branch below choose a Wi-Fi state instead of
                // DriveFoundState, even when drives are listed.
                if (ApplicationUtility.IsLaunchedFirstTime || DriveService.DriveServiceInstance.ShouldRefreshDriveList)
                {
                    DriveService.DriveServiceInstance.ShouldRefreshDriveList = false;
                    DriveService.DriveServiceInstance.ConnectedDrive = null;
                }

               
                    // This path needs no current state and at least one discovered drive. A null
                    // list or a zero count falls to the next branch.
                    if (driveConnectionState == null && DriveService.DriveServiceInstance.DiscoveredDriveList != null && DriveService.DriveServiceInstance.DiscoveredDriveList.Count != 0)
                    {


                        // A list of drives without a connected drive still leads to a Wi-Fi state,
                        // so the user starts from the search options rather than the old list.
                        if (DriveService.DriveServiceInstance.ConnectedDrive == null)
                        {
                            if (NetworkUtility.SharedInstance.IsWifiAvailable())
                            {
                                driveConnectionState = new WifiConnectedState(this);
                                driveConnectionState.Initialize();
                            }
                            else
                            {
                                driveConnectionState = new WifiDisconnectedState(this);
                                driveConnectionState.Initialize();
                            }
                        }
                        else
                        {
                            // DriveFoundState's constructor also disposes the previous state and
                            // stores itself in driveConnectionState. This assignment stores the
                            // same object again.
                            driveConnectionState = new DriveFoundState(this);

                            driveConnectionState.Initialize();
                        }
                    }
                    else if (driveConnectionState == null)
                    {
                        // With no discovered drives, only Wi-Fi availability decides between the
                        // two search states.
                        if (NetworkUtility.SharedInstance.IsWifiAvailable())
                        {
                            driveConnectionState = new WifiConnectedState(this);
                            driveConnectionState.Initialize();
                        }
                        else
                        {
                            driveConnectionState = new WifiDisconnectedState(this);
                            driveConnectionState.Initialize();
                        }
                    }


                
                // Every state built above clears IsLaunchedFirstTime in its Initialize. So on a
                // first launch this test already passes whenever a state was created in this call,
                // and IsGDCFileOptionSelected alone decides whether the transfer lists load.
                if (!ApplicationUtility.IsLaunchedFirstTime )
                {
                    if (ApplicationUtility.IsGDCFileOptionSelected)
                        LoadTransferList();
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged. Any state or flags set before the exception stay as
                // they are.
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
        }



        /// <summary>
        /// Leaves driveConnectionState untouched, so the next OnAppearing shows the same state
        /// rather than rebuilding it.
        /// </summary>
        private void OnDisappearing()
        {
            if (DriveService.DriveServiceInstance.IsDriveDiscoveryInProgress)
            {
                DriveService.DriveServiceInstance.StopDriveDiscovery();
            }
        }

        /// <summary>
        /// When the menu is already presented, IsPresented is first set to false and then to true
        /// again, so it always goes through false before ending true. IsMenuClicked is set in
        /// between.
        /// </summary>
        private void OnMenuCommand()
        {
            if (ApplicationUtility.IsPresented)
            {
                ApplicationUtility.IsPresented = false;
            }
            ApplicationUtility.IsMenuClicked = true;

            ApplicationUtility.IsPresented = true;
        }

        /// <summary>
        /// Acts only on a Type payload. The view service must map that type to
        /// ViewType.DriveDiscovery for OnAppearing to run. Any Type payload removes the
        /// subscription, and any other payload leaves it in place.
        /// </summary>
        private void RefreshDriveDiscoveryPage(object obj)
        {
            if (obj is Type viewType)
            {
                if (DependencyService.Get<IViewService>().GetViewType(viewType) == ViewType.DriveDiscovery)
                {

                    // OnAppearing rebuilds a state only if driveConnectionState is null. Otherwise
                    // this reruns just its flag resets and the transfer list load.
                    OnAppearing();

                }
                MessagingCenter.Unsubscribe<object>(this, "REFRESH_DRIVE_DISCOVERY");


            }
        }

        /// <summary>
        /// Returns the first entry whose DescriptionInformation.PDBID equals pdbid. It returns null
        /// for a null or empty list, when nothing matches, or when the search throws, for example
        /// on an entry whose DescriptionInformation is null; in that case the error is logged with
        /// the pdbid in front.
        /// </summary>
        private OfflineDriveDetails getOfflineDriveDetailsForGDCFiles(List<OfflineDriveDetails> OfflineDrivesDetails, string pdbid)
        {
            OfflineDriveDetails offlineDriveDetails = null;
            try
            {
                if (OfflineDrivesDetails != null && OfflineDrivesDetails.Count > 0)
                {
                    offlineDriveDetails = OfflineDrivesDetails.Find(obj => obj.DescriptionInformation.PDBID.Equals(pdbid));
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, pdbid + " " + ex.Message);
            }
            return offlineDriveDetails;
        }

        /// <summary>
        /// Fills the two ApplicationUtility lists that GDCFilesListedState.Initialize later binds
        /// to its local and downloaded file views.
        /// </summary>
        private void LoadTransferList()
        {
            ApplicationUtility.LocalFileList = TransferService.TransferServiceSharedInstance.GetGDCFileListForDrive(FileStorageType.Local);
            ApplicationUtility.DownloadedFileList = TransferService.TransferServiceSharedInstance.GetGDCFileListForDrive(FileStorageType.Download);
        }

        /// <summary>
        /// MessagingCenter matches subscriptions by subscriber object. The states subscribe to
        /// NETWORK_CONNECTIVITY_TYPE_WIFI with themselves as subscriber, so their subscriptions are
        /// removed by their own handlers or dispose methods, not by this call.
        /// </summary>
        public override void Dispose()
        {
            MessagingCenter.Unsubscribe<NetworkUtility, bool>(this, "NETWORK_CONNECTIVITY_TYPE_WIFI");
            MessagingCenter.Unsubscribe<DriveService>(this, "EVENT_NOTIFIER_SUBSCRIBE_REFRESH_DRIVE_DISCOVERY_PAGE");
        }


        //Wifi connected state

        public class WifiConnectedState : IDriveConnectionState
        {
            private DriveDiscoveryViewModel driveDiscoveryViewModel;
            private WifiConnectionViewModel wifiConnectionViewModel;
            /// <summary>
            /// Each visit builds a new WifiConnectionViewModel and view, so the search selection
            /// shown comes from Initialize and DriveService.LastSearchSelection, not from an
            /// earlier instance.
            /// </summary>
            public WifiConnectedState(DriveDiscoveryViewModel driveDiscoveryViewModel)
            {
                this.driveDiscoveryViewModel = driveDiscoveryViewModel;
                wifiConnectionViewModel = new WifiConnectionViewModel(this.driveDiscoveryViewModel);
                this.driveDiscoveryViewModel.ContainedView.Content = new WifiConnectionView();
                this.driveDiscoveryViewModel.ContainedView.Content.BindingContext = wifiConnectionViewModel;
                // From here on, the page's Connect button runs this state's handler.
                this.driveDiscoveryViewModel.CommandConnectButtonClicked = new Command(OnCommandConnectButtonClicked); 
            }

           /// <summary>
           /// Called from the DriveNotFoundState and DriveFoundState constructors on the state they
           /// replace. It has nothing to release here.
           /// </summary>
           public void dispose()
            {
                
            }

            /// <summary>
            /// Puts the page into its search layout with Wi-Fi on: Automatic and IP address search
            /// enabled at full opacity, no header, warning hidden, button text Next. It then
            /// subscribes to Wi-Fi changes and restores the last search choice.
            /// </summary>
            public void Initialize()
            {
                driveDiscoveryViewModel.IsButtonConnectEnabled = true;
                driveDiscoveryViewModel.OpticalTrackingIcon = string.Empty;
                // The top margin of the Wi-Fi label is 25 on Android and 60 on iOS. Other
                // platforms keep the view model's own margin.
                if (Device.RuntimePlatform.Equals(Device.Android))
                    wifiConnectionViewModel.WifiLabelMargin = new Thickness(20, 25, 0, 0);
                else if (Device.RuntimePlatform.Equals(Device.iOS))
                    wifiConnectionViewModel.WifiLabelMargin = new Thickness(20, 60, 0, 0);
                wifiConnectionViewModel.IsErrorLabelVisible = false;
                wifiConnectionViewModel.ShowSearchOptions = true;
                driveDiscoveryViewModel.IsConnectButton = true;
                driveDiscoveryViewModel.IsSelectGDCFile = false;
                driveDiscoveryViewModel.IsDriveListVisible = false;
                driveDiscoveryViewModel.IsIconVisible = false;
                driveDiscoveryViewModel .IsRefreshVisible = false;
                driveDiscoveryViewModel.HideWarning = true;
                driveDiscoveryViewModel.ButtonConnectText = LocalisedString.TXT_NEXT_BUTTON;
                wifiConnectionViewModel.IsAutomaticSearchEnable = true;
                wifiConnectionViewModel.IsIPAddressSearchEnable = true;
                wifiConnectionViewModel.SetOpacityofSearchOptions = 1;
                wifiConnectionViewModel.WifiStatus = WifiConnectionViewModel.WiFiState.wifiOn;
                driveDiscoveryViewModel.ConnectionPageHeader = null;
                wifiConnectionViewModel.FurtherInformationVisibility = false;
                // Double quotes around the access point name become spaces and are trimmed, so a
                // name reported as "Lab" in quotes shows as Lab.
                wifiConnectionViewModel.CurrentSSIDName = DependencyService.Get<IWifiSettings>().GetCurrentAccessPointName().Replace('"',' ').Trim();
                // Subscribes with this state as the subscriber, so only this instance's handlers
                // can remove the subscription.
                MessagingCenter.Subscribe<NetworkUtility, bool>(this, "NETWORK_CONNECTIVITY_TYPE_WIFI", OnNetworkConnectivityChanges);
                // With no saved choice, Automatic is selected. This literal is the text
                // SearchOptions.Automatic.ToString() gives. Otherwise the saved text, such as
                // IPaddress or GDCFile, is selected again.
                if (DriveService.DriveServiceInstance.LastSearchSelection == null)
                {
                    wifiConnectionViewModel.OnSelectCommand("Automatic");
                
                }
                else
                    wifiConnectionViewModel.OnSelectCommand(DriveService.DriveServiceInstance.LastSearchSelection);
                driveDiscoveryViewModel.OpticalTrackingIcon = string.Empty;
                // Clearing both IP address collections means a later discovery starts from empty
                // lists.
                DriveService.DriveServiceInstance.ResponseIPAddresses.Clear();
                DriveService.DriveServiceInstance.IPAddressesInQueue.Clear();

                // IsLaunchedFirstTime is cleared once any of these states has initialised, which
                // OnAppearing relies on afterwards.
                if (ApplicationUtility.IsLaunchedFirstTime)
                {
                    ApplicationUtility.IsLaunchedFirstTime = false;
                }


            }


            /// <summary>
            /// Wi-Fi coming up only refreshes the network name. Wi-Fi going down unsubscribes
            /// first, so this instance gets no further messages, and then moves to
            /// WifiDisconnectedState.
            /// </summary>
            private void OnNetworkConnectivityChanges(NetworkUtility sender, bool IsWifiAvailable)
            {
                if (IsWifiAvailable)
                    wifiConnectionViewModel.CurrentSSIDName = DependencyService.Get<IWifiSettings>().GetCurrentAccessPointName().Replace('"', ' ').Trim();

                if (!IsWifiAvailable)
                {
                    MessagingCenter.Unsubscribe<NetworkUtility, bool>(this, "NETWORK_CONNECTIVITY_TYPE_WIFI");

                    driveDiscoveryViewModel.IsRefreshVisible = false;
                    driveDiscoveryViewModel.driveConnectionState = new WifiDisconnectedState(driveDiscoveryViewModel);
                    driveDiscoveryViewModel.driveConnectionState.Initialize();
                   
                }
            }

            /// <summary>
            /// This state's Next tap has three branches. Automatic or IP address search starts
            /// discovery; GDCFile goes to the file list; Simulation goes to the background branch.
            /// The Wi-Fi subscription is removed first because each branch leaves this state or
            /// hands control to another page.
            /// </summary>
            public void OnCommandConnectButtonClicked(object sender)
            {
                MessagingCenter.Unsubscribe<NetworkUtility, bool>(this, "NETWORK_CONNECTIVITY_TYPE_WIFI");
                // The button is disabled at once. Only the discovery branch enables it again.
                driveDiscoveryViewModel.IsButtonConnectEnabled = false;
                // In this state the text is Next, so this branch runs for any choice other than
                // Simulation and GDCFile, which means Automatic or IPaddress.
                if (driveDiscoveryViewModel.ButtonConnectText != LocalisedString.TXT_TITLE_CONNECT && wifiConnectionViewModel.CurrentSearchSelection != SearchOptions.Simulation && wifiConnectionViewModel.CurrentSearchSelection != SearchOptions.GDCFile)
                {
                    driveDiscoveryViewModel.IsButtonConnectEnabled = true;
                    driveDiscoveryViewModel.OpticalTrackingIcon = string.Empty;
                    if (wifiConnectionViewModel.CurrentSearchSelection == SearchOptions.IPaddress)
                    {
                        // IPaddress is saved so the next search layout selects it again. Any other
                        // choice clears the saved value, which makes the next layout fall back to
                        // Automatic.
                        DriveService.DriveServiceInstance.LastSearchSelection = wifiConnectionViewModel.CurrentSearchSelection.ToString();
                        DriveService.DriveServiceInstance.IsManualIPSearch = true;
                    }
                    else
                    {
                        DriveService.DriveServiceInstance.IsManualIPSearch = false;
                        DriveService.DriveServiceInstance.LastSearchSelection = null;
                    }
                    // DriveDiscoveryStartedState does not rebind the Connect command, and the
                    // button is disabled while discovery runs.
                    driveDiscoveryViewModel.driveConnectionState = new DriveDiscoveryStartedState(driveDiscoveryViewModel);
                    driveDiscoveryViewModel.driveConnectionState.Initialize();
                }
                else if (wifiConnectionViewModel.CurrentSearchSelection == SearchOptions.GDCFile && !(driveDiscoveryViewModel.ButtonConnectText == LocalisedString.TXT_OK) || driveDiscoveryViewModel.ButtonConnectText == LocalisedString.TXT_BACK_BUTTON)
                {
                    // The && binds tighter than ||, so this branch runs for GDCFile with any text
                    // except OK, or for any choice when the text is Back. Next is enabled here,
                    // but GDCFilesListedState.Initialize sets it false again.
                    driveDiscoveryViewModel.IsConnectButton = false;
                    driveDiscoveryViewModel.IsSelectGDCFile = true;
                    driveDiscoveryViewModel.IsBackButtonEnabled = true;
                    driveDiscoveryViewModel.IsNextButtonEnabled = true;
                    driveDiscoveryViewModel.driveConnectionState = new GDCFilesListedState(driveDiscoveryViewModel);
                    driveDiscoveryViewModel.driveConnectionState.Initialize();
                    // Saves GDCFile. WifiDisconnectedState reads this back to reselect the file
                    // option when Wi-Fi goes down.
                    DriveService.DriveServiceInstance.LastSearchSelection = wifiConnectionViewModel.CurrentSearchSelection.ToString();
                }
                else
                {
                    // The loading dialog is created and shown on the calling thread before the
                    // background work starts, and each path inside the task disposes it.
                    driveDiscoveryViewModel.progress = UserDialogs.Instance.Loading(LocalisedString.TXT_PROGRESS_BAR, null, null, true, MaskType.Gradient);
                    driveDiscoveryViewModel.progress.Show();

                    // The work runs on a pool thread. Exceptions inside it are only logged.
                    Task.Run(async () =>
                    {
                        try
                        {
                            if (wifiConnectionViewModel.CurrentSearchSelection == SearchOptions.Simulation)
                            {
                               // The Simulation steps run in order: load the simulated drive list,
                               // connect to the simulated drive, then send the menu and
                               // SIMULATION_CLICKED messages.
                               DriveService.DriveServiceInstance.LoadDriveListForAndroid(ConnectType.Simulated);

                                DriveService.DriveServiceInstance.ConnectToSimulatedDrive();
                                // The sender is the boxed value true and the argument is false.
                                // GDCDriveFoundState sends the same argument, and a real drive
                                // connection sends true.
                                MessagingCenter.Send<object, bool>(true, "BURGER_MENU_ITEM_CLICKED", false);
                                MessagingCenter.Send(this, "SIMULATION_CLICKED");
                                driveDiscoveryViewModel.progress.Dispose();
                                // This literal matches SearchOptions.Simulation.ToString(), which
                                // the other states store for the same case.
                                DriveService.DriveServiceInstance.LastSearchSelection = "Simulation";
                            }
                            else
                                driveDiscoveryViewModel.progress.Dispose();

                        }
                        catch (Exception ex)
                        {
                            CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                        }
                    });
                }
            }
        }
    

        //Wifi disconnected state

        public class WifiDisconnectedState : IDriveConnectionState
        {
            private DriveDiscoveryViewModel driveDiscoveryViewModel;
            private WifiConnectionViewModel wifiConnectionViewModel;
            /// <summary>
            /// Builds the same Wi-Fi view pair as WifiConnectedState, but Initialize below
            /// configures it for Wi-Fi off.
            /// </summary>
            public WifiDisconnectedState(DriveDiscoveryViewModel driveDiscoveryViewModel)
            {
                this.driveDiscoveryViewModel = driveDiscoveryViewModel;
                wifiConnectionViewModel = new WifiConnectionViewModel(this.driveDiscoveryViewModel);
                this.driveDiscoveryViewModel.ContainedView.Content = new WifiConnectionView();
                this.driveDiscoveryViewModel.ContainedView.Content.BindingContext = wifiConnectionViewModel;
                this.driveDiscoveryViewModel.CommandConnectButtonClicked = new Command(OnCommandConnectButtonClicked);
            }

            public void dispose()
            {
            }

            /// <summary>
            /// With Wi-Fi off, Automatic and IP address search are disabled and dimmed to 0.5
            /// opacity, the header reports Wi-Fi unavailable, the error label and warning show, and
            /// the network label shows the generic Wi-Fi text.
            /// </summary>
            public void Initialize()
            {
                driveDiscoveryViewModel.IsButtonConnectEnabled = true;
                // Uses one margin on every platform, unlike the platform split in
                // WifiConnectedState.
                wifiConnectionViewModel.WifiLabelMargin = new Thickness(20, 25, 0, 0);
                driveDiscoveryViewModel.OpticalTrackingIcon = string.Empty;
                driveDiscoveryViewModel.HideWarning = false;
                wifiConnectionViewModel.IsErrorLabelVisible = true;
                wifiConnectionViewModel.ShowSearchOptions = true;
                driveDiscoveryViewModel.IsDriveListVisible = false;
                // Clearing this means a later DriveFoundState lists drives only when a drive is
                // connected.
                driveDiscoveryViewModel.shouldShowDeviceList = false;
                driveDiscoveryViewModel.IsConnectButton = true;
                driveDiscoveryViewModel.IsSelectGDCFile = false;
                driveDiscoveryViewModel.IsRefreshVisible = false;
                driveDiscoveryViewModel.IsIconVisible = true;
                driveDiscoveryViewModel.ButtonConnectText = LocalisedString.TXT_NEXT_BUTTON;
                wifiConnectionViewModel.IsAutomaticSearchEnable = false;
                wifiConnectionViewModel.IsIPAddressSearchEnable = false;
                wifiConnectionViewModel.SetOpacityofSearchOptions = 0.5;
                wifiConnectionViewModel.WifiStatus = WifiConnectionViewModel.WiFiState.wifiOff;
                driveDiscoveryViewModel.ConnectionPageHeader = LocalisedString.TXT_WIFI_UNAVAILABLE_OR_OFF;
                wifiConnectionViewModel.FurtherInformationVisibility = false;
                wifiConnectionViewModel.CurrentSSIDName = LocalisedString.TXT_WIFI;
                driveDiscoveryViewModel.OpticalTrackingIcon = string.Empty;
                MessagingCenter.Subscribe<NetworkUtility, bool>(this, "NETWORK_CONNECTIVITY_TYPE_WIFI", OnNetworkConnectivityChanges);
                // The comparison ignores case. A saved GDCFile choice is kept; anything else,
                // including a saved IPaddress or no saved value, selects Simulation, since the
                // Wi-Fi search options are disabled here.
                if (DriveService.DriveServiceInstance.LastSearchSelection != null && DriveService.DriveServiceInstance.LastSearchSelection.Equals("GDCFile", StringComparison.CurrentCultureIgnoreCase))
                    wifiConnectionViewModel.OnSelectCommand(DriveService.DriveServiceInstance.LastSearchSelection);
                else
                    wifiConnectionViewModel.OnSelectCommand("Simulation");
                DriveService.DriveServiceInstance.ResponseIPAddresses.Clear();
                DriveService.DriveServiceInstance.IPAddressesInQueue.Clear();

                if (ApplicationUtility.IsLaunchedFirstTime)
                {
                    ApplicationUtility.IsLaunchedFirstTime = false;
                }
            }

            /// <summary>
            /// Only Wi-Fi coming back matters here. The handler unsubscribes and switches to
            /// WifiConnectedState, which subscribes again with the new state as subscriber.
            /// </summary>
            private void OnNetworkConnectivityChanges(NetworkUtility sender, bool IsWifiAvailable)
            {
                if (IsWifiAvailable)
                {
                    MessagingCenter.Unsubscribe<NetworkUtility, bool>(this, "NETWORK_CONNECTIVITY_TYPE_WIFI");
                    driveDiscoveryViewModel.IsRefreshVisible = false;
                    driveDiscoveryViewModel.driveConnectionState = new WifiConnectedState(driveDiscoveryViewModel);
                    driveDiscoveryViewModel.driveConnectionState.Initialize();
                    

                }
            }
            /// <summary>
            /// There is no discovery branch because Wi-Fi is off: a tap either opens the file list
            /// or runs the Simulation background branch.
            /// </summary>
            public void OnCommandConnectButtonClicked(object sender)
            {
                MessagingCenter.Unsubscribe<NetworkUtility, bool>(this, "NETWORK_CONNECTIVITY_TYPE_WIFI");
                driveDiscoveryViewModel.IsButtonConnectEnabled = false;
                // The && binds tighter than ||. This branch runs for GDCFile with any text but OK,
                // or for any choice when the text is Back.
                if (wifiConnectionViewModel.CurrentSearchSelection == SearchOptions.GDCFile && !(driveDiscoveryViewModel.ButtonConnectText == LocalisedString.TXT_OK) || driveDiscoveryViewModel.ButtonConnectText == LocalisedString.TXT_BACK_BUTTON)
                {
                    driveDiscoveryViewModel.IsConnectButton = false;
                    driveDiscoveryViewModel.IsSelectGDCFile = true;
                    driveDiscoveryViewModel.IsBackButtonEnabled = true;
                    driveDiscoveryViewModel.IsNextButtonEnabled = true;
                    // Every way into the outer branch has text other than OK, so this test holds
                    // whenever it is reached.
                    if ( !(driveDiscoveryViewModel.ButtonConnectText == LocalisedString.TXT_OK) || driveDiscoveryViewModel.ButtonConnectText == LocalisedString.TXT_BACK_BUTTON)
                    {
                        driveDiscoveryViewModel.driveConnectionState = new GDCFilesListedState(driveDiscoveryViewModel);
                        driveDiscoveryViewModel.driveConnectionState.Initialize();
                    }

                    DriveService.DriveServiceInstance.LastSearchSelection = wifiConnectionViewModel.CurrentSearchSelection.ToString();
                }

                else
                {
                    // Reached for Simulation, and for GDCFile when the text is OK. Only Simulation
                    // does anything beyond closing the dialog.
                    driveDiscoveryViewModel.progress = UserDialogs.Instance.Loading(LocalisedString.TXT_PROGRESS_BAR, null, null, true, MaskType.Gradient);
                    driveDiscoveryViewModel.progress.Show();

                    Task.Run(async () =>
                    {
                        try
                        {
                            if (wifiConnectionViewModel.CurrentSearchSelection == SearchOptions.Simulation)
                            {
                                DriveService.DriveServiceInstance.LoadDriveListForAndroid(ConnectType.Simulated);
                                DriveService.DriveServiceInstance.ConnectToSimulatedDrive();
                                MessagingCenter.Send<object, bool>(true, "BURGER_MENU_ITEM_CLICKED", false);
                                MessagingCenter.Send(this, "SIMULATION_CLICKED");
                                driveDiscoveryViewModel.progress.Dispose();
                                // SearchOptions.Simulation.ToString() gives the same Simulation
                                // text that WifiConnectedState stores as a literal.
                                DriveService.DriveServiceInstance.LastSearchSelection = wifiConnectionViewModel.CurrentSearchSelection.ToString();
                            }
                            else
                                driveDiscoveryViewModel.progress.Dispose();
                        }
                        catch (Exception ex)
                        {
                            CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Entered from GDCDriveFoundState when the file's PdbId has no offline drive details, or
        /// when the product name contains neither i5 nor i9.
        /// </summary>
        public class GDCDriveNotFoundState : IDriveConnectionState
        {
            private DriveDiscoveryViewModel driveDiscoveryViewModel;

            public GDCDriveNotFoundState(DriveDiscoveryViewModel driveDiscoveryViewModel)
            {
                this.driveDiscoveryViewModel = driveDiscoveryViewModel;

                // The view swap is posted to the main thread because this constructor can run on
                // the pool thread of OnNextButtonTap. The new Content appears after the
                // constructor returns, while the Connect rebinding below takes effect at once. The
                // view binds to the page view model itself.
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.driveDiscoveryViewModel.ContainedView.Content = new DriveDescriptionUnavailableView();
                    this.driveDiscoveryViewModel.ContainedView.Content.BindingContext = this.driveDiscoveryViewModel;
                });
                this.driveDiscoveryViewModel.CommandConnectButtonClicked = new Command(OnCommandConnectButtonClicked);
            }

            public void dispose()
            {
            }

            /// <summary>
            /// This path assumes progress holds the dialog shown by OnNextButtonTap, which it
            /// disposes first. Setting the text to Back makes the next Connect tap return to the
            /// file list.
            /// </summary>
            public void Initialize()
            {
                driveDiscoveryViewModel.progress.Dispose();
                driveDiscoveryViewModel.IsButtonConnectEnabled = true;
                driveDiscoveryViewModel.OpticalTrackingIcon = string.Empty;
                driveDiscoveryViewModel.ConnectionPageHeader = null;
                driveDiscoveryViewModel.ButtonConnectText = LocalisedString.TXT_BACK_BUTTON;
                DriveService.DriveServiceInstance.ResponseIPAddresses.Clear();
                DriveService.DriveServiceInstance.IPAddressesInQueue.Clear();
                if (ApplicationUtility.IsLaunchedFirstTime)
                {
                    ApplicationUtility.IsLaunchedFirstTime = false;
                }
            }

            /// <summary>
            /// After Initialize the text is Back, so a tap builds the file list. The new state is
            /// not stored in driveConnectionState, which keeps pointing at this instance.
            /// </summary>
            public void OnCommandConnectButtonClicked(object sender)
            {
                if (!(driveDiscoveryViewModel.ButtonConnectText == LocalisedString.TXT_OK) || driveDiscoveryViewModel.ButtonConnectText == LocalisedString.TXT_BACK_BUTTON)
                {
                    driveDiscoveryViewModel.IsConnectButton = false;
                    driveDiscoveryViewModel.IsSelectGDCFile = true;
                    driveDiscoveryViewModel.IsBackButtonEnabled = true;
                    driveDiscoveryViewModel.IsNextButtonEnabled = true;
                    GDCFilesListedState gdcFilesListedState = new GDCFilesListedState(driveDiscoveryViewModel);
                    gdcFilesListedState.Initialize();
                }
            }
        }

        /// <summary>
        /// Shows the local and downloaded GDC files. It binds Next and Back instead of Connect, and
        /// the caller hides the Connect button through IsConnectButton.
        /// </summary>
        public class GDCFilesListedState : IDriveConnectionState
        {
            private DriveDiscoveryViewModel driveDiscoveryViewModel;
           private GDCFileSelectionViewModel fileSelectionViewModel;

            /// <summary>
            /// The file selection view model gets the page view model so it can work with the same
            /// page.
            /// </summary>
            public GDCFilesListedState(DriveDiscoveryViewModel driveDiscoveryViewModel)
            {
                this.driveDiscoveryViewModel = driveDiscoveryViewModel;
                fileSelectionViewModel = new GDCFileSelectionViewModel(this.driveDiscoveryViewModel);
                this.driveDiscoveryViewModel.ContainedView.Content = new GDCFileSelectionView();
                this.driveDiscoveryViewModel.ContainedView.Content.BindingContext = fileSelectionViewModel;
                this.driveDiscoveryViewModel.NextCommand = new Command(OnNextButtonTap);
                this.driveDiscoveryViewModel.BackCommand = new Command(OnBackButtonTap);
            }

            public void dispose()
            {
            }

            /// <summary>
            /// Binds the lists that LoadTransferList stored in ApplicationUtility. Both lists must
            /// be non-null, since their Count is read here. The prompt says no files when both
            /// counts are 0, and asks for a selection otherwise.
            /// </summary>
            public void Initialize()
            {
                driveDiscoveryViewModel.OpticalTrackingIcon = string.Empty;
                driveDiscoveryViewModel.ConnectionPageHeader = null;
                driveDiscoveryViewModel.HideWarning = true;
                driveDiscoveryViewModel.IsDriveListVisible = false;

                driveDiscoveryViewModel.IsIconVisible = false;
                driveDiscoveryViewModel.IsRefreshVisible = false;
                // The breadcrumb labels are fixed text, not localised strings.
                fileSelectionViewModel.LocalGDCFilePath = "SmartKeypad > Local";
                fileSelectionViewModel.LocalFileList = ApplicationUtility.LocalFileList;
                fileSelectionViewModel.DownloadedGDCFilePath = "SmartKeypad > Downloaded";
                fileSelectionViewModel.DownloadedFileList = ApplicationUtility.DownloadedFileList;
                // Next starts disabled here, overriding the true that the caller set before
                // calling Initialize.
                driveDiscoveryViewModel.IsNextButtonEnabled = false;
                if (fileSelectionViewModel.LocalFileList.Count == 0 && fileSelectionViewModel.DownloadedFileList.Count == 0)
                {
                    fileSelectionViewModel.SelectGDCFileText = LocalisedString.TXT_NO_GDCFile;
                }
                else
                {
                    fileSelectionViewModel.SelectGDCFileText = LocalisedString.TXT_PLEASE_SELECT_GDC_FILE;
                }
                fileSelectionViewModel.OnListSizeChanged();
                // The text OK marks the file list as the current step. The Wi-Fi state handlers
                // check for it to avoid reopening the list.
                driveDiscoveryViewModel.ButtonConnectText = LocalisedString.TXT_OK;
                DriveService.DriveServiceInstance.ResponseIPAddresses.Clear();
                DriveService.DriveServiceInstance.IPAddressesInQueue.Clear();
                if (ApplicationUtility.IsLaunchedFirstTime)
                {
                    ApplicationUtility.IsLaunchedFirstTime = false;
                }
            }

            /// <summary>
            /// Reads the selected file in the background and moves to GDCDriveFoundState when the
            /// file identifies a product. A selected local file takes precedence over a downloaded
            /// one when both are set.
            /// </summary>
            private void OnNextButtonTap(object sender)
            {
                try
                {
                    // Next is disabled at once. Within this method only the background catch
                    // enables it again, so it stays disabled when no file is selected, when the
                    // read returns null or when identification fails.
                    driveDiscoveryViewModel.IsNextButtonEnabled = false;
                    if (fileSelectionViewModel.SelectedLocalFile != null || fileSelectionViewModel.SelectedDownloadedFile != null)
                    {
                        driveDiscoveryViewModel.progress = UserDialogs.Instance.Loading(LocalisedString.TXT_PROGRESS_BAR, null, null, true, MaskType.Gradient);
                        driveDiscoveryViewModel.progress.Show();

                        Task.Run(async () =>
                        {
                            try
                            {
                            // When the page header already equals TXT_FOUND_DEVICES, the read is
                            // skipped entirely.
                            if (driveDiscoveryViewModel.connectionPageHeader != LocalisedString.TXT_FOUND_DEVICES)
                            {
                                if (fileSelectionViewModel.SelectedLocalFile != null)
                                {
                                    fileSelectionViewModel.SelectedLocalFile.Expanded = false;
                                    // .gdc is appended when the name lacks it anywhere, so Unit3
                                    // becomes Unit3.gdc, while Unit3.gdc and Unit3.gdc.old stay
                                    // unchanged. A null or empty name is passed through as is.
                                    string fileName = fileSelectionViewModel.SelectedLocalFile.FileName;
                                    if (!string.IsNullOrEmpty(fileName) && (!fileName.Contains(".gdc")))
                                        fileName = fileName + ".gdc";
                                    // The flag is true only while the awaited read runs, and both
                                    // this path and the catch below reset it.
                                    ApplicationUtility.IsGDCFileOptionSelected = true;
                                    gdcFileModel = await TransferService.TransferServiceSharedInstance.readStoredGDCParameterSet(FileStorageType.Local, fileName, fileSelectionViewModel.SelectedLocalFile.FileDate);
                                    ApplicationUtility.IsGDCFileOptionSelected = false;
                                    storageType = FileStorageType.Local;
                                    if (gdcFileModel != null)
                                    {
                                        // The file must contain key 2001:0. Product names
                                        // containing i9 must also contain key 2013:1.
                                        // GDCDriveFoundState reads both keys with the dictionary
                                        // indexer, so this check keeps those lookups from
                                        // throwing.
                                        var isIdentified = gdcFileModel.FileParameterDictionary.ContainsKey("2001:0");

                                        if (gdcFileModel.FileHeader.Name.Contains("i9") && isIdentified)
                                            isIdentified = gdcFileModel.FileParameterDictionary.ContainsKey("2013:1");

                                        if (isIdentified)
                                        {
                                            // Before leaving the list, the previously selected row
                                            // is un-highlighted and collapsed, and the list size
                                            // is recalculated.
                                            if (fileSelectionViewModel.previousItem != null)
                                            {
                                                fileSelectionViewModel.previousItem.SelectedFileTintColor = Color.Transparent;
                                                fileSelectionViewModel.previousItem.Expanded = false;
                                                fileSelectionViewModel.OnListSizeChanged();
                                            }

                                            // GDCDriveFoundState.Initialize disposes the dialog
                                            // itself, either on success or through
                                            // GDCDriveNotFoundState.
                                            driveDiscoveryViewModel.driveConnectionState = new GDCDriveFoundState(driveDiscoveryViewModel);
                                            driveDiscoveryViewModel.driveConnectionState.Initialize();
                                            driveDiscoveryViewModel.IsButtonConnectEnabled = true;
                                            driveDiscoveryViewModel.IsConnectButton = true;
                                            driveDiscoveryViewModel.IsSelectGDCFile = false;
                                        }
                                        else
                                        {
                                            // An unidentified file closes the dialog and leaves
                                            // the list shown.
                                            driveDiscoveryViewModel.progress.Dispose();

                                        }
                                    }
                                    else
                                    {
                                        driveDiscoveryViewModel.progress.Dispose();

                                    }


                                }
                                else if (fileSelectionViewModel.SelectedDownloadedFile != null)
                                {
                                    // Same steps as the local branch, but it reads from download
                                    // storage and records FileStorageType.Download.
                                    fileSelectionViewModel.SelectedDownloadedFile.Expanded = false;
                                    string fileName = fileSelectionViewModel.SelectedDownloadedFile.FileName;
                                    if (!string.IsNullOrEmpty(fileName) && (!fileName.Contains(".gdc")))
                                        fileName = fileName + ".gdc";
                                    ApplicationUtility.IsGDCFileOptionSelected = true;
                                    gdcFileModel = await TransferService.TransferServiceSharedInstance.readStoredGDCParameterSet(FileStorageType.Download, fileName, fileSelectionViewModel.SelectedDownloadedFile.FileDate);
                                    ApplicationUtility.IsGDCFileOptionSelected = false;
                                    storageType = FileStorageType.Download;
                                    if (gdcFileModel != null)
                                    {
                                        var isIdentified = gdcFileModel.FileParameterDictionary.ContainsKey("2001:0");

                                        if (gdcFileModel.FileHeader.Name.Contains("i9") && isIdentified)
                                            isIdentified = gdcFileModel.FileParameterDictionary.ContainsKey("2013:1");

                                        if (isIdentified)
                                        {
                                            if (fileSelectionViewModel.previousItem != null)
                                            {
                                                fileSelectionViewModel.previousItem.SelectedFileTintColor = Color.Transparent;
                                                fileSelectionViewModel.previousItem.Expanded = false;
                                                fileSelectionViewModel.OnListSizeChanged();
                                            }


                                            driveDiscoveryViewModel.driveConnectionState = new GDCDriveFoundState(driveDiscoveryViewModel);
                                            driveDiscoveryViewModel.driveConnectionState.Initialize();
                                            driveDiscoveryViewModel.IsButtonConnectEnabled = true;
                                            driveDiscoveryViewModel.IsConnectButton = true;
                                            driveDiscoveryViewModel.IsSelectGDCFile = false;
                                        }
                                        else
                                        {
                                            driveDiscoveryViewModel.progress.Dispose();
                                        }

                                    }
                                    else
                                    {
                                        driveDiscoveryViewModel.progress.Dispose();
                                    }

                                }
                            }
                            }
                            catch (Exception ex)
                            {
                                // Any failure inside the task resets the read flag, enables Next
                                // again and closes the dialog.
                                ApplicationUtility.IsGDCFileOptionSelected = false;
                                driveDiscoveryViewModel.IsNextButtonEnabled = true;
                                driveDiscoveryViewModel.progress.Dispose();
                                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                            }
                        });
                    }
                }
                catch(Exception ex)
                {
                    // Catches failures raised before the task starts. Failures inside the task are
                    // handled by its own catch.
                    driveDiscoveryViewModel.progress.Dispose();
                    CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                }
              

            }

            /// <summary>
            /// Clears the row highlight, then picks the Wi-Fi state by current availability, the
            /// same choice OnAppearing makes when no drives are listed.
            /// </summary>
            private void OnBackButtonTap(object sender)
            {
                try
                {
                    if (fileSelectionViewModel.previousItem != null)
                    {
                        fileSelectionViewModel.previousItem.SelectedFileTintColor = Color.Transparent;
                        fileSelectionViewModel.previousItem.Expanded = false;
                        fileSelectionViewModel.OnListSizeChanged();
                    }
                    // Clearing the field first means that if a state constructor throws, the field
                    // stays null and the next OnAppearing builds a state again.
                    driveDiscoveryViewModel.driveConnectionState = null;
                    if (NetworkUtility.SharedInstance.IsWifiAvailable())
                    {
                        driveDiscoveryViewModel.driveConnectionState = new WifiConnectedState(driveDiscoveryViewModel);
                        driveDiscoveryViewModel.driveConnectionState.Initialize();
                    }
                    else
                    {
                        driveDiscoveryViewModel.driveConnectionState = new WifiDisconnectedState(driveDiscoveryViewModel);
                        driveDiscoveryViewModel.driveConnectionState.Initialize();
                    }
                }
                catch (Exception ex)
                {
                    CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                }
                
            }
        }

        public class GDCDriveFoundState : IDriveConnectionState
        {
            private DriveDiscoveryViewModel driveDiscoveryViewModel;
            private GDCDriveFoundViewModel gdcViewModel;

            /// <summary>
            /// The child view model is created at once, but the view swap is posted to the main
            /// thread. The Connect and Refresh commands are rebound immediately.
            /// </summary>
            public GDCDriveFoundState(DriveDiscoveryViewModel driveDiscoveryViewModel)
            {
                this.driveDiscoveryViewModel = driveDiscoveryViewModel;
                gdcViewModel = new GDCDriveFoundViewModel(this.driveDiscoveryViewModel);
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.driveDiscoveryViewModel.ContainedView.Content = new GDCDriveFoundView();
                    this.driveDiscoveryViewModel.ContainedView.Content.BindingContext = gdcViewModel;
                });
                this.driveDiscoveryViewModel.CommandConnectButtonClicked = new Command(OnCommandConnectButtonClicked);
                this.driveDiscoveryViewModel.RefreshCommand = new Command(OnRefresh);
            }

            public void dispose()
            {
            }

            /// <summary>
            /// Turns the static gdcFileModel into a single drive entry. When gdcFileModel is null,
            /// only the flags, the IP lists and the launch flag are reset.
            /// </summary>
            public void Initialize()
            {
                driveDiscoveryViewModel.IsButtonConnectEnabled = true;
                driveDiscoveryViewModel.OpticalTrackingIcon = string.Empty;
                driveDiscoveryViewModel.HideWarning = true;
                driveDiscoveryViewModel.IsConnectButton = true;
                driveDiscoveryViewModel.IsSelectGDCFile = false;
                if (DriveDiscoveryViewModel.gdcFileModel != null)
                {
                    // The list is loaded with ConnectType.GDCFile before OfflineDrivesDetails is
                    // searched by the file header's PdbId.
                    DriveService.DriveServiceInstance.LoadDriveListForAndroid(ConnectType.GDCFile);
                    OfflineDriveDetails offlineDriveDetails = driveDiscoveryViewModel.getOfflineDriveDetailsForGDCFiles(DriveService.DriveServiceInstance.OfflineDrivesDetails, DriveDiscoveryViewModel.gdcFileModel.FileHeader.PdbId);
                    if (offlineDriveDetails != null)
                    {
                        driveDiscoveryViewModel.IsRefreshEnabled = true;
                        driveDiscoveryViewModel.IsRefreshVisible = true;
                        driveDiscoveryViewModel.IsDriveListVisible = false;
                        driveDiscoveryViewModel.IsIconVisible = false;
                        gdcViewModel.IsGDCFileSelected = true;
                        // Key 2001:0 is present, as checked before this state was built. An empty
                        // value falls back to the file name: Unit3.gdc gives Unit3, and a.b.gdc
                        // gives a, since only the text before the first dot is kept.
                        string deviceName = DriveDiscoveryViewModel.gdcFileModel.FileParameterDictionary["2001:0"].EntryValue;
                        if (deviceName.Equals(string.Empty))
                        {
                            if (DriveDiscoveryViewModel.gdcFileModel.FileHeader.FileName.Contains(".gdc"))
                            {
                                deviceName = DriveDiscoveryViewModel.gdcFileModel.FileHeader.FileName;
                                deviceName = deviceName.Split(new char[] { '.' })[0];
                            }
                            else
                                deviceName = DriveDiscoveryViewModel.gdcFileModel.FileHeader.FileName;
                        }

                        // Only product names containing "i5" or "i9" add an entry; any other name
                        // leaves the list empty, and the page then shows the description unavailable view.
                        if (DriveDiscoveryViewModel.gdcFileModel.FileHeader.Name.Contains("i5"))
                        {
                            // The i5 entry leaves ActiveTA unset. Because i5 is tested first, a
                            // name containing both i5 and i9 gets the i500 entry.
                            gdcViewModel.DiscoveredDriveList.Add(new DriveModel
                            {
                                OfflineDriveDetails = offlineDriveDetails,
                                Name = deviceName,
                               ProductType = offlineDriveDetails.Identity.lanrovelSoftwareIdentification.encodedType,
                            DeviceDescriptionMatched = true,
                            DeviceVersion = offlineDriveDetails.Identity.lanrovelSoftwareIdentification.version,
                            DeviceType = DeviceType.i500,
                            ProductName = DriveDiscoveryViewModel.gdcFileModel.FileHeader.Name,
                            GDCFileName = DriveDiscoveryViewModel.gdcFileModel.FileHeader.FileName,
                            DescriptionFileName = DriveDiscoveryViewModel.gdcFileModel.FileHeader.PdbName,
                            ErrorHintProductStr = AppConstants.ERROR_HINT_PRODUCT_STR_i5xx
                            });
                        }
                        else if (DriveDiscoveryViewModel.gdcFileModel.FileHeader.Name.Contains("i9"))
                        {
                            gdcViewModel.DiscoveredDriveList.Add(new DriveModel
                            {
                                OfflineDriveDetails = offlineDriveDetails,
                                Name = deviceName,
                                ProductType = offlineDriveDetails.Identity.lanrovelSoftwareIdentification.encodedType,
                                DeviceDescriptionMatched = true,
                                DeviceVersion = offlineDriveDetails.Identity.lanrovelSoftwareIdentification.version,
                                DeviceType = DeviceType.i900,
                                ActiveTA = DriveDiscoveryViewModel.gdcFileModel.FileParameterDictionary["2013:1"].EntryValue,
                                ProductName = DriveDiscoveryViewModel.gdcFileModel.FileHeader.Name,
                                GDCFileName = DriveDiscoveryViewModel.gdcFileModel.FileHeader.FileName,
                                DescriptionFileName = DriveDiscoveryViewModel.gdcFileModel.FileHeader.PdbName,
                                ErrorHintProductStr = AppConstants.ERROR_HINT_PRODUCT_STR_i9xx
                            });
                        }
                        // The return skips the IP clearing and launch flag reset below, but
                        // GDCDriveNotFoundState.Initialize does both.
                        if (gdcViewModel.DiscoveredDriveList.Count == 0)
                        {
                            driveDiscoveryViewModel.driveConnectionState = new GDCDriveNotFoundState(driveDiscoveryViewModel);
                            driveDiscoveryViewModel.driveConnectionState.Initialize();
                            return;
                        }
                        // The text OK, a SelectedDrive and the header TXT_FOUND_DEVICES on
                        // gdcViewModel are the three conditions the Connect handler below checks.
                        driveDiscoveryViewModel.ButtonConnectText = LocalisedString.TXT_OK;
                        gdcViewModel.SelectedDrive = gdcViewModel.DiscoveredDriveList[0];
                        // Closes the dialog opened by OnNextButtonTap now that the entry is shown.
                        driveDiscoveryViewModel.progress.Dispose();
                        gdcViewModel.ConnectionPageHeader = LocalisedString.TXT_FOUND_DEVICES;
                    }
                    else
                    {
                        // The file's PdbId matched no offline drive details, so the page shows the
                        // description unavailable view.
                        driveDiscoveryViewModel.driveConnectionState = new GDCDriveNotFoundState(driveDiscoveryViewModel);
                        driveDiscoveryViewModel.driveConnectionState.Initialize();
                    }
                }
                DriveService.DriveServiceInstance.ResponseIPAddresses.Clear();
                DriveService.DriveServiceInstance.IPAddressesInQueue.Clear();
                if (ApplicationUtility.IsLaunchedFirstTime)
                {
                    ApplicationUtility.IsLaunchedFirstTime = false;
                }
            }


            /// <summary>
            /// Shows the dialog and disables the button, then connects in the background only when
            /// all three markers set by Initialize are present. Otherwise it just closes the
            /// dialog. The button is not enabled again in this method.
            /// </summary>
            public void OnCommandConnectButtonClicked(object sender)
            {
                
                driveDiscoveryViewModel.progress = UserDialogs.Instance.Loading(LocalisedString.TXT_PROGRESS_BAR, null, null, true, MaskType.Gradient);
                driveDiscoveryViewModel.progress.Show();
                driveDiscoveryViewModel.IsButtonConnectEnabled = false;

                Task.Run(async () =>
                {
                    try
                    {
                        if (gdcViewModel.SelectedDrive != null && driveDiscoveryViewModel.ButtonConnectText == LocalisedString.TXT_OK && gdcViewModel.ConnectionPageHeader == LocalisedString.TXT_FOUND_DEVICES)
                        {
                            driveDiscoveryViewModel.IsRefreshEnabled = false;
                            // Refresh is disabled before connecting, and the static gdcFileModel
                            // is passed along with the selected entry.
                            DriveService.DriveServiceInstance.ConnectToDriveViaGDCFile(gdcViewModel.SelectedDrive, gdcFileModel);
                            driveDiscoveryViewModel.progress.Dispose();
                            MessagingCenter.Send<object, bool>(true, "BURGER_MENU_ITEM_CLICKED", false);
                        }
                        else 
                            driveDiscoveryViewModel.progress.Dispose();
                    }
                    catch (Exception ex)
                    {
                        CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                    }
                });
            }

            /// <summary>
            /// With driveConnectionState and DiscoveredDriveList both null, OnAppearing takes its
            /// no-drives branch and builds a Wi-Fi search state, so refresh returns to search
            /// rather than re-reading the file.
            /// </summary>
            private void OnRefresh()
            {
                driveDiscoveryViewModel.driveConnectionState = null;
                DriveService.DriveServiceInstance.DiscoveredDriveList = null;
                driveDiscoveryViewModel.OnAppearing();
            }
        }


        /// <summary>
        /// Shown while discovery runs: the Connect button is disabled and not rebound. Within this
        /// file it leaves this state only through its Wi-Fi loss handler.
        /// </summary>
        public class DriveDiscoveryStartedState : IDriveConnectionState
        {
            private DriveDiscoveryViewModel driveDiscoveryViewModel;
            private DriveDiscoveryStartedViewModel driveDiscoveryStartedViewModel;

            public DriveDiscoveryStartedState(DriveDiscoveryViewModel driveDiscoveryViewModel)
            {
                this.driveDiscoveryViewModel = driveDiscoveryViewModel;
                driveDiscoveryStartedViewModel = new DriveDiscoveryStartedViewModel(this.driveDiscoveryViewModel);
                this.driveDiscoveryViewModel.ContainedView.Content = new DriveDiscoveryStartedView();
                this.driveDiscoveryViewModel.ContainedView.Content.BindingContext = driveDiscoveryStartedViewModel;
            }

            /// <summary>
            /// This is the only state dispose with a body. The DriveNotFoundState and
            /// DriveFoundState constructors call it on the state they replace, which removes this
            /// instance's Wi-Fi subscription.
            /// </summary>
            public void dispose()
            {
                MessagingCenter.Unsubscribe<NetworkUtility, bool>(this, "NETWORK_CONNECTIVITY_TYPE_WIFI");
            }

            /// <summary>
            /// In order, it subscribes to Wi-Fi changes, queues the search animation on the main
            /// thread, starts discovery and then clears IsSimulationInProgress.
            /// </summary>
            public void Initialize()
            {
                driveDiscoveryViewModel.IsIconVisible = false;

                driveDiscoveryViewModel.ConnectionPageHeader = null;
                // Lets a later DriveFoundState list the drives found by this search.
                driveDiscoveryViewModel.shouldShowDeviceList = true;
                driveDiscoveryViewModel.IsButtonConnectEnabled = false;
                driveDiscoveryViewModel.IsConnectButton = false;
                MessagingCenter.Subscribe<NetworkUtility, bool>(this, "NETWORK_CONNECTIVITY_TYPE_WIFI", OnNetworkConnectivityChanges);
                Device.BeginInvokeOnMainThread(driveDiscoveryStartedViewModel.StartSearchAnimation);

                DiscoverDrives();
                ApplicationUtility.IsSimulationInProgress = false;
            }

            /// <summary>
            /// Disconnects any current drive, with argument true, before starting discovery. A
            /// failure is only logged, and the page stays in this state.
            /// </summary>
            public void DiscoverDrives()
            {
                try
                {
                    driveDiscoveryViewModel.OpticalTrackingIcon = string.Empty;

                    DriveService.DriveServiceInstance.DisconnectFromDrive(true);

                    DriveService.DriveServiceInstance.StartDriveDiscovery();
                }
                catch (Exception ex)
                {
                    CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                }

            }

            /// <summary>
            /// On Wi-Fi loss, an IP address search is cancelled through DriveService's TokenSource
            /// and any other search is stopped. The IPaddress literal matches
            /// SearchOptions.IPaddress.ToString(), the value stored when a manual IP search began.
            /// </summary>
            private void OnNetworkConnectivityChanges(NetworkUtility sender, bool IsWifiAvailable)
            {
                if (!IsWifiAvailable)
                {
                    MessagingCenter.Unsubscribe<NetworkUtility, bool>(this, "NETWORK_CONNECTIVITY_TYPE_WIFI");
                    driveDiscoveryViewModel.IsRefreshVisible = false;
                    if(DriveService.DriveServiceInstance.LastSearchSelection == "IPaddress")
                        DriveService.DriveServiceInstance.TokenSource.Cancel();
                    else
                        DriveService.DriveServiceInstance.StopDriveDiscovery();
                    driveDiscoveryViewModel.driveConnectionState = new WifiDisconnectedState(driveDiscoveryViewModel);
                    driveDiscoveryViewModel.driveConnectionState.Initialize();
                }
            }
        }

        /// <summary>
        /// Search layout shown after a search finds no named drives. It matches WifiConnectedState
        /// except that it shows the no-devices header, the error label, further information and the
        /// warning.
        /// </summary>
        public class DriveNotFoundState : IDriveConnectionState
        {
            private DriveDiscoveryViewModel driveDiscoveryViewModel;
            private WifiConnectionViewModel wifiConnectionViewModel;
            /// <summary>
            /// Unlike the Wi-Fi states, this constructor disposes the previous state and registers
            /// itself as driveConnectionState. When it replaces DriveDiscoveryStartedState, that
            /// dispose removes the discovery state's Wi-Fi subscription.
            /// </summary>
            public DriveNotFoundState(DriveDiscoveryViewModel driveDiscoveryViewModel)
            {
                this.driveDiscoveryViewModel = driveDiscoveryViewModel;
                this.driveDiscoveryViewModel.driveConnectionState?.dispose();
                this.driveDiscoveryViewModel.driveConnectionState = this;
                wifiConnectionViewModel = new WifiConnectionViewModel(this.driveDiscoveryViewModel);
                this.driveDiscoveryViewModel.ContainedView.Content = new WifiConnectionView();
                this.driveDiscoveryViewModel.ContainedView.Content.BindingContext = wifiConnectionViewModel;
                this.driveDiscoveryViewModel.CommandConnectButtonClicked = new Command(OnCommandConnectButtonClicked);
            }

            public void dispose()
            {

            }

            /// <summary>
            /// The Automatic and IP address options stay enabled at full opacity because Wi-Fi is
            /// on. The header carries TXT_NO_DEVICES_FOUND.
            /// </summary>
            public void Initialize()
            {
                driveDiscoveryViewModel.IsButtonConnectEnabled = true;
                driveDiscoveryViewModel.OpticalTrackingIcon = string.Empty;
                wifiConnectionViewModel.WifiLabelMargin = new Thickness(20, 25, 0, 0);
                wifiConnectionViewModel.IsErrorLabelVisible = true;
                driveDiscoveryViewModel.IsDriveListVisible = false;
                wifiConnectionViewModel.ShowSearchOptions = true;
                driveDiscoveryViewModel.IsConnectButton = true;
                driveDiscoveryViewModel.IsSelectGDCFile = false;
                driveDiscoveryViewModel.HideWarning = false;
                driveDiscoveryViewModel.IsIconVisible = true;
                wifiConnectionViewModel.IsAutomaticSearchEnable = true;
                wifiConnectionViewModel.IsIPAddressSearchEnable = true;
                wifiConnectionViewModel.SetOpacityofSearchOptions = 1;
                wifiConnectionViewModel.WifiStatus = WifiConnectionViewModel.WiFiState.wifiOn;
                driveDiscoveryViewModel.ButtonConnectText = LocalisedString.TXT_NEXT_BUTTON;
                driveDiscoveryViewModel.IsRefreshVisible = false;
                driveDiscoveryViewModel.OpticalTrackingIcon = string.Empty;
                driveDiscoveryViewModel.ConnectionPageHeader = LocalisedString.TXT_NO_DEVICES_FOUND;
                wifiConnectionViewModel.FurtherInformationVisibility = true;
                MessagingCenter.Subscribe<NetworkUtility, bool>(this, "NETWORK_CONNECTIVITY_TYPE_WIFI", OnNetworkConnectivityChanges);
                wifiConnectionViewModel.CurrentSSIDName = DependencyService.Get<IWifiSettings>().GetCurrentAccessPointName().Replace('"', ' ').Trim();
                // SearchOptions.Automatic.ToString() gives the same Automatic text
                // WifiConnectedState passes as a literal.
                if(DriveService.DriveServiceInstance.LastSearchSelection == null)
                    wifiConnectionViewModel.OnSelectCommand(SearchOptions.Automatic.ToString());
                else
                    wifiConnectionViewModel.OnSelectCommand(DriveService.DriveServiceInstance.LastSearchSelection);
                DriveService.DriveServiceInstance.ResponseIPAddresses.Clear();
                DriveService.DriveServiceInstance.IPAddressesInQueue.Clear();
                if (ApplicationUtility.IsLaunchedFirstTime)
                {
                    ApplicationUtility.IsLaunchedFirstTime = false;
                }


            }
            /// <summary>
            /// Behaves like WifiConnectedState's handler: Wi-Fi up refreshes the network name, and
            /// Wi-Fi down unsubscribes and moves to WifiDisconnectedState.
            /// </summary>
            private void OnNetworkConnectivityChanges(NetworkUtility sender, bool IsWifiAvailable)
            {
                if (IsWifiAvailable)
                    wifiConnectionViewModel.CurrentSSIDName = DependencyService.Get<IWifiSettings>().GetCurrentAccessPointName().Replace('"', ' ').Trim();

                if (!IsWifiAvailable)
                {
                    MessagingCenter.Unsubscribe<NetworkUtility, bool>(this, "NETWORK_CONNECTIVITY_TYPE_WIFI");
                    driveDiscoveryViewModel.IsRefreshVisible = false;
                    driveDiscoveryViewModel.driveConnectionState = new WifiDisconnectedState(driveDiscoveryViewModel);
                    driveDiscoveryViewModel.driveConnectionState.Initialize();

                }
            }
            /// <summary>
            /// Same three branches as WifiConnectedState's handler, with the text Next in this
            /// state. The discovery branch also hides the icon.
            /// </summary>
            public void OnCommandConnectButtonClicked(object sender)
            {
                MessagingCenter.Unsubscribe<NetworkUtility, bool>(this, "NETWORK_CONNECTIVITY_TYPE_WIFI");
                driveDiscoveryViewModel.IsButtonConnectEnabled = false;
                driveDiscoveryViewModel.IsButtonConnectEnabled = false;
                // Runs for Automatic or IPaddress, which starts a new discovery.
                if (driveDiscoveryViewModel.ButtonConnectText != LocalisedString.TXT_TITLE_CONNECT && wifiConnectionViewModel.CurrentSearchSelection != SearchOptions.Simulation && wifiConnectionViewModel.CurrentSearchSelection != SearchOptions.GDCFile)
                {
                    driveDiscoveryViewModel.IsIconVisible = false;
                    driveDiscoveryViewModel.IsButtonConnectEnabled = true;
                    driveDiscoveryViewModel.OpticalTrackingIcon = string.Empty;
                    if (wifiConnectionViewModel.CurrentSearchSelection == SearchOptions.IPaddress)
                    {
                        DriveService.DriveServiceInstance.IsManualIPSearch = true;
                        DriveService.DriveServiceInstance.LastSearchSelection = wifiConnectionViewModel.CurrentSearchSelection.ToString();
                    }
                    else
                    {
                        DriveService.DriveServiceInstance.IsManualIPSearch = false;
                        DriveService.DriveServiceInstance.LastSearchSelection = null;
                    }
                    driveDiscoveryViewModel.driveConnectionState = new DriveDiscoveryStartedState(driveDiscoveryViewModel);
                    driveDiscoveryViewModel.driveConnectionState.Initialize();
                }
                else if (wifiConnectionViewModel.CurrentSearchSelection == SearchOptions.GDCFile && !(driveDiscoveryViewModel.ButtonConnectText == LocalisedString.TXT_OK) || driveDiscoveryViewModel.ButtonConnectText == LocalisedString.TXT_BACK_BUTTON)
                {
                    // The && binds tighter than ||, so this runs for GDCFile without the text OK,
                    // or whenever the text is Back.
                    driveDiscoveryViewModel.IsConnectButton = false;
                    driveDiscoveryViewModel.IsSelectGDCFile = true;
                    driveDiscoveryViewModel.IsBackButtonEnabled = true;
                    driveDiscoveryViewModel.IsNextButtonEnabled = true;
                    DriveService.DriveServiceInstance.LastSearchSelection = wifiConnectionViewModel.CurrentSearchSelection.ToString();
                    driveDiscoveryViewModel.driveConnectionState = new GDCFilesListedState(driveDiscoveryViewModel);
                    driveDiscoveryViewModel.driveConnectionState.Initialize();
                }
                else
                {
                    driveDiscoveryViewModel.progress = UserDialogs.Instance.Loading(LocalisedString.TXT_PROGRESS_BAR, null, null, true, MaskType.Gradient);
                    driveDiscoveryViewModel.progress.Show();

                    Task.Run(async () =>
                    {
                        try
                        {
                            if (wifiConnectionViewModel.CurrentSearchSelection == SearchOptions.Simulation)
                            {
                                DriveService.DriveServiceInstance.LoadDriveListForAndroid(ConnectType.Simulated);
                                DriveService.DriveServiceInstance.ConnectToSimulatedDrive();
                                MessagingCenter.Send<object, bool>(true, "BURGER_MENU_ITEM_CLICKED", false);
                                MessagingCenter.Send(this, "SIMULATION_CLICKED");

                                driveDiscoveryViewModel.progress.Dispose();
                                // When Wi-Fi is down, the static
                                // WifiConnectionViewModel.lastSearchSelection is cleared, which is
                                // a different field from DriveService's. Otherwise Simulation is
                                // saved in DriveService.
                                if (!NetworkUtility.SharedInstance.IsWifiAvailable())
                                    WifiConnectionViewModel.lastSearchSelection = null;
                                else
                                    DriveService.DriveServiceInstance.LastSearchSelection = wifiConnectionViewModel.CurrentSearchSelection.ToString();
                            }
                            else
                                driveDiscoveryViewModel.progress.Dispose();
                        }
                        catch (Exception ex)
                        {
                            CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                        }
                    });
                }

            }
        }

        /// <summary>
        /// Lists the drives DriveService discovered, one per IP address, and lets the user connect,
        /// flash optical tracking or refresh.
        /// </summary>
        public class DriveFoundState : IDriveConnectionState
        {
            private DriveDiscoveryViewModel driveDiscoveryViewModel;
            private DriveListViewModel driveListViewModel;

            /// <summary>
            /// Disposes the state it replaces and registers itself, then binds the list view and
            /// the Connect, optical tracking and Refresh commands to this instance.
            /// </summary>
            public DriveFoundState(DriveDiscoveryViewModel driveDiscoveryViewModel)
            {
                this.driveDiscoveryViewModel = driveDiscoveryViewModel;
                this.driveDiscoveryViewModel.driveConnectionState?.dispose();
                this.driveDiscoveryViewModel.driveConnectionState = this;
                driveListViewModel = new DriveListViewModel(this.driveDiscoveryViewModel);
                this.driveDiscoveryViewModel.ContainedView.Content = new DriveListView();
                this.driveDiscoveryViewModel.ContainedView.Content.BindingContext = driveListViewModel;
                this.driveDiscoveryViewModel.CommandConnectButtonClicked = new Command(OnCommandConnectButtonClicked);
                this.driveDiscoveryViewModel.CommandOpticalTracking = new Command(OnCommandOpticalTracking);
                this.driveDiscoveryViewModel.RefreshCommand = new Command(OnRefresh);
            }

            public void dispose()
            {
            }

            /// <summary>
            /// Rebuilds the list from scratch each time, since the old entries are cleared first.
            /// It shows the list when at least one named drive remains and moves to
            /// DriveNotFoundState when none do.
            /// </summary>
            public void Initialize()
            {
                driveDiscoveryViewModel.IsButtonConnectEnabled = true;
                driveDiscoveryViewModel.ButtonConnectText = LocalisedString.TXT_TITLE_CONNECT;
                driveDiscoveryViewModel.OpticalTrackingIcon = string.Empty;
                driveListViewModel.DiscoveredDriveList.Clear();
                driveDiscoveryViewModel.HideWarning = true;
                // Must be non-null when the condition below holds, since GroupBy runs on it.
                // OnAppearing builds this state only for a non-empty list.
                var groupedList = DriveService.DriveServiceInstance.DiscoveredDriveList;
                MessagingCenter.Subscribe<NetworkUtility, bool>(this, "NETWORK_CONNECTIVITY_TYPE_WIFI", OnNetworkConnectivityChanges);

                // Wi-Fi must be up, and either this page started the discovery or a drive is
                // connected. Otherwise nothing is listed and no other state is chosen.
                if ((driveDiscoveryViewModel.shouldShowDeviceList && NetworkUtility.SharedInstance.IsWifiAvailable()) ||  ((DriveService.DriveServiceInstance.ConnectedDrive != null) && NetworkUtility.SharedInstance.IsWifiAvailable()))
                {
                    // Keeps the first drive for each IpAddress. If two entries share one address
                    // and a third has another, only the first of the pair and the third are kept.
                    foreach (var driveModel in  groupedList.GroupBy(drive => drive.IpAddress).Select(d=> d.First()).ToList())
                    {
                        // Entries named TXT_UNKNOWN_DEVICE are left out of the list, though they
                        // still take part in the selection checks below.
                        if (!driveModel.Name.Equals(LocalisedString.TXT_UNKNOWN_DEVICE))
                        {
                            driveListViewModel.DiscoveredDriveList.Add(new DriveModel
                            {
                                OfflineDriveDetails = driveModel.OfflineDriveDetails,
                                Name = driveModel.Name,
                                IpAddress = driveModel.IpAddress,
                                ProductType = driveModel.ProductType,
                                DeviceDescriptionMatched = driveModel.DeviceDescriptionMatched,
                                DeviceVersion = driveModel.DeviceVersion,
                                DeviceType = driveModel.DeviceType,
                                ActiveTA = driveModel.ActiveTA,
                                ProductName = driveModel.ProductName,
                                ProductTypeCheck = driveModel.ProductTypeCheck,
                                OpticalTrackingAddress = driveModel.OpticalTrackingAddress,
                                OpticalTrackingSubAddress = driveModel.OpticalTrackingSubAddress,
                                OpticalTrackingWriteValue = driveModel.OpticalTrackingWriteValue,
                                ErrorHintProductStr = driveModel.ErrorHintProductStr
                            });
                        }
                        // Selection order: a drive matching the connected drive's address wins;
                        // otherwise the first named drive is taken when nothing is selected yet.
                        // For drives P then a connected Q, P is selected first and Q replaces it.
                        if (DriveService.DriveServiceInstance.ConnectedDrive != null && DriveService.DriveServiceInstance.ConnectedDrive.IpAddress != null && DriveService.DriveServiceInstance.ConnectedDrive.IpAddress.Equals(driveModel.IpAddress))
                        {
                            // Count minus 1 is the entry added in this pass when the current drive
                            // was named.
                            driveListViewModel.SelectedDrive = driveListViewModel.DiscoveredDriveList[driveListViewModel.DiscoveredDriveList.Count-1];
                            driveListViewModel.HandleDriveSelection();
                        }
                        else if (driveListViewModel.SelectedDrive == null)
                        {
                            if (!driveModel.Name.Equals(LocalisedString.TXT_UNKNOWN_DEVICE))
                            {
                                driveListViewModel.SelectedDrive = driveListViewModel.DiscoveredDriveList[driveListViewModel.DiscoveredDriveList.Count - 1];
                                driveListViewModel.HandleDriveSelection();

                            }

                        }
                        else if(driveListViewModel.SelectedDrive.IpAddress.Equals(driveModel.IpAddress) && !driveModel.Name.Equals(LocalisedString.TXT_UNKNOWN_DEVICE))
                        {
                            driveListViewModel.SelectedDrive = driveListViewModel.DiscoveredDriveList[driveListViewModel.DiscoveredDriveList.Count - 1];
                            driveListViewModel.HandleDriveSelection();
                        }
                       
                    }

                    // The header goes on driveListViewModel, not on the page view model.
                    if (driveListViewModel.DiscoveredDriveList.Count != 0)
                    {
                        driveDiscoveryViewModel.IsRefreshEnabled = true;
                        driveDiscoveryViewModel.IsConnectButton = true;
                        driveDiscoveryViewModel.IsSelectGDCFile = false;
                        driveDiscoveryViewModel.IsRefreshVisible = true;
                        // Same icon name as the field's default, which the other states clear.
                        driveDiscoveryViewModel.OpticalTrackingIcon = "ic_optical_tracking.png";
                        driveListViewModel.IsDriveListVisible = true;
                        driveDiscoveryViewModel.IsDriveListVisible = true;
                        driveDiscoveryViewModel.IsIconVisible = false;
                        driveListViewModel.ConnectionPageHeader = LocalisedString.TXT_FOUND_DEVICES;
                    }
                    else
                    {
                        // DriveNotFoundState's constructor already stores itself in
                        // driveConnectionState, so this assignment repeats it.
                        driveDiscoveryViewModel.driveConnectionState = new DriveNotFoundState(driveDiscoveryViewModel);
                        driveDiscoveryViewModel.driveConnectionState.Initialize();
                    }
                }
                DriveService.DriveServiceInstance.ResponseIPAddresses.Clear();
                DriveService.DriveServiceInstance.IPAddressesInQueue.Clear();
                if (ApplicationUtility.IsLaunchedFirstTime)
                {
                    ApplicationUtility.IsLaunchedFirstTime = false;
                }
            }
            /// <summary>
            /// A connectivity message that reports Wi‑Fi as down moves the page to the
            /// disconnected state; one that reports Wi‑Fi as up is ignored.
            /// </summary>
            private void OnNetworkConnectivityChanges(NetworkUtility sender, bool IsWifiAvailable)
            {
                if (IsWifiAvailable)
                    return;
                // Unsubscribing before switching means this instance handles no further
                // connectivity messages.
                MessagingCenter.Unsubscribe<NetworkUtility, bool>(this, "NETWORK_CONNECTIVITY_TYPE_WIFI");
                driveDiscoveryViewModel.IsRefreshVisible = false;
                driveDiscoveryViewModel.driveConnectionState = new WifiDisconnectedState(driveDiscoveryViewModel);
                driveDiscoveryViewModel.driveConnectionState.Initialize();

            }
            /// <summary>
            /// Disables refresh and the button, and shows the dialog. If SelectedDrive has the
            /// connected drive's address, compared ignoring case, it only announces the connected
            /// device. Otherwise it connects in the background. SelectedDrive must be non-null for
            /// that comparison whenever a drive is connected.
            /// </summary>
            public void OnCommandConnectButtonClicked(object sender)
            {
                MessagingCenter.Unsubscribe<NetworkUtility, bool>(this, "NETWORK_CONNECTIVITY_TYPE_WIFI");
                driveDiscoveryViewModel.IsRefreshEnabled = false;
                driveDiscoveryViewModel.IsButtonConnectEnabled = false;
                driveDiscoveryViewModel.progress = UserDialogs.Instance.Loading(LocalisedString.TXT_PROGRESS_BAR, null, null, true, MaskType.Gradient);
                driveDiscoveryViewModel.progress.Show();

                if ((DriveService.DriveServiceInstance.ConnectedDrive != null) && DriveService.DriveServiceInstance.ConnectedDrive.IpAddress.Equals(driveListViewModel.SelectedDrive.IpAddress , StringComparison.CurrentCultureIgnoreCase))
                {
                    // The menu is told a device is connected, using the type of the already
                    // connected drive.
                    BurgerMenuUpdateNotifier burgerMenuUpdateNotifier = new BurgerMenuUpdateNotifier();
                    burgerMenuUpdateNotifier.isConnected = true;
                    burgerMenuUpdateNotifier.deviceType = DriveService.DriveServiceInstance.ConnectedDrive.DeviceType;
                    MessagingCenter.Send(this, "UPDATED_CONNECTED_DEVICE", burgerMenuUpdateNotifier);
                    driveDiscoveryViewModel.progress.Dispose();
                }
                else
                {
                    Task.Run(async () =>
                    {
                        try
                        {
                            // Initialize set the text to TXT_TITLE_CONNECT, so this holds unless
                            // another state has changed the text since.
                            if (driveListViewModel.SelectedDrive != null && driveDiscoveryViewModel.ButtonConnectText == LocalisedString.TXT_TITLE_CONNECT)
                            {
                                driveDiscoveryViewModel.IsRefreshEnabled = false;
                                // The drive list is loaded with ConnectType.Connected before a new
                                // DriveModel, built from SelectedDrive, is passed to
                                // ConnectToDrive.
                                DriveService.DriveServiceInstance.LoadDriveListForAndroid(ConnectType.Connected);
                                await DriveService.DriveServiceInstance.ConnectToDrive(new DriveModel(driveListViewModel.SelectedDrive));
                                // Sends true as the argument here, where the simulated and GDC
                                // file paths send false.
                                MessagingCenter.Send<object, bool>(true, "BURGER_MENU_ITEM_CLICKED", true);
                                driveDiscoveryViewModel.progress.Dispose();
                            }
                            else
                            {
                                driveDiscoveryViewModel.progress.Dispose();
                            }
                        }
                        catch (Exception ex)
                        {
                            CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                        }
                    });
                }
               
            }

            /// <summary>
            /// Writes the selected drive's optical tracking value as an unsigned 8-bit parameter.
            /// When a drive is connected, polling is set to PollingType.None first and the
            /// diagnosis flag is cleared afterwards. When no drive is connected, the drive is
            /// disconnected with false afterwards.
            /// </summary>
            private async void OnCommandOpticalTracking(object sender)
            {

                if (driveListViewModel.SelectedDrive != null)
                {
                    bool isConnected = DriveService.DriveServiceInstance.ConnectedDrive != null;

                    if (isConnected)
                    {
                        DependencyService.Get<IDeviceManager>().StartPollingForType(PollingType.None);
                    }

                    // Address and sub-address are sent as strings, and the write value as its
                    // decimal string.
                    string optTrackingAddress = driveListViewModel.SelectedDrive.OpticalTrackingAddress.ToString();
                    string optTrackingSubAddress = driveListViewModel.SelectedDrive.OpticalTrackingSubAddress.ToString();
                    int optTrackingWriteValue = driveListViewModel.SelectedDrive.OpticalTrackingWriteValue;

                    await DriveCommunicationService.SharedInstance.ReadWriteSingleParameter<bool>(GCIRequestType.WriteParameter, 
                        optTrackingAddress, optTrackingSubAddress, optTrackingWriteValue.ToString(), GCIParameterDataType.UNSIGNED_8, driveListViewModel.SelectedDrive.IpAddress, true);
                    
                    if (isConnected)
                    {
                        DriveService.DriveServiceInstance.ShouldPollForDiagnosisData = false;
                    }
                    else
                    {
                        DriveService.DriveServiceInstance.DisconnectFromDrive(false);
                    }
                }
            }

            /// <summary>
            /// Forgets the connected drive and tells the menu it is disconnected with type i500.
            /// With the state and DiscoveredDriveList set to null, OnAppearing then builds a Wi-Fi
            /// search state.
            /// </summary>
            private void OnRefresh()
            {
                MessagingCenter.Unsubscribe<NetworkUtility, bool>(this, "NETWORK_CONNECTIVITY_TYPE_WIFI");
                DriveService.DriveServiceInstance.ConnectedDrive = null;
                BurgerMenuUpdateNotifier burgerMenuUpdateNotifier = new BurgerMenuUpdateNotifier();
                burgerMenuUpdateNotifier.isConnected = false;
                burgerMenuUpdateNotifier.deviceType = DeviceType.i500;
                MessagingCenter.Send(this, "UPDATED_CONNECTED_DEVICE", burgerMenuUpdateNotifier);
                driveDiscoveryViewModel.driveConnectionState = null;
                DriveService.DriveServiceInstance.DiscoveredDriveList = null;
                driveDiscoveryViewModel.OnAppearing();
            }
        }
    }
}
