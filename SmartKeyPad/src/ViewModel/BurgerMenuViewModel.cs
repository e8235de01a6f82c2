/*
 * Drives the burger menu of the master-detail page: it builds the menu entries, keeps one entry
 * selected and highlighted, and turns the icon buttons (phone, mail, settings, controller
 * enable/inhibit, login/logout, reset) into calls, mails, parameter writes and page openings.
 * Nearly all state changes arrive through MessagingCenter. The navigation constructor subscribes
 * to connection, drive description, simulation and screen messages, and each handler rewrites the
 * list, the button flags or the HTML drive text. Assigning SelectedBurgerMenu is the central step,
 * because its setter recolours the entries and broadcasts the chosen page type. Handlers therefore
 * pick entries by index and depend on the list order that addBurgerMenuOptions and
 * RemoveBurgerMenuOptions produce.
 */
using Acr.UserDialogs;
using Plugin.Connectivity;
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Common;
using SmartKeyPad.Model;
using SmartKeyPad.Model.Parser;
using SmartKeyPad.PresentationLayer.ViewModel;
using SmartKeyPad.Service;
using SmartKeyPad.UI;
using SmartKeyPad.Util;
using SmartKeyPad.Utility;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SmartKeyPad.ViewModel
{
    /// <summary>
    /// Defines burger menu view model to display the burger menu
    /// </summary>
    public class BurgerMenuViewModel : SmartKeyPadBaseModel
    {
        #region Declaration

        /// <summary>
        /// Store navigation data
        /// </summary>
        INavigation navigation;

        /// <summary>
        /// Hold drive discovery page type
        /// </summary>
        Type driveDiscovery;

        /// <summary>
        /// Store selected burger menu
        /// </summary>
        BurgerMenuModel selectedBurgerMenu;

        /// <summary>
        /// Collection view of models
        /// </summary>
        ObservableCollection<BurgerMenuModel> burgerMenuList;

        /// <summary>
        /// Store the burger menu img tap command
        /// </summary>
        ICommand burgerMenuImageTapCommand;
        #endregion

        #region Private Fields

        /// <summary>
        /// Show phone image constant
        /// </summary>
        private string imagePhoneSource = string.Empty;
        /// <summary>
        /// Holds the HTML text built by ShowDriveDetails. RemoveBurgerMenuOptions empties it on
        /// disconnect, so details of a previous drive are not left on screen.
        /// </summary>
        private string driveDescription = string.Empty;
        private string driveImage = string.Empty;

        /// <summary>
        /// Show mail image constant
        /// </summary>
        private string imageMailSource = string.Empty;

        /// <summary>
        /// Show enable controller image constant
        /// </summary>
        private string imageEnableControllerSource = string.Empty;

        /// <summary>
        /// Show inhibit controller image constant
        /// </summary>
        private string imageInhibitControllerSource = string.Empty;

        /// <summary>
        /// Show login logout image constant
        /// </summary>
        private string imageLoginLogoutSource = string.Empty;

        /// <summary>
        /// Show reset image constant
        /// </summary>
        private string imageResetSource = string.Empty;

        /// <summary>
        /// Show setting image constant
        /// </summary>
        private string imageSettingSource = string.Empty;

        /// <summary>
        /// Show enable controller opacity value
        /// </summary>
        private double enableControllerOpacity = 0.5d;

        /// <summary>
        /// Show inhibit controller opacity value
        /// </summary>
        private double inhibitControllerOpacity = 0.5d;

        /// <summary>
        /// Show login logout opacity value
        /// </summary>
        private double loginLogoutOpacity = 0.5d;

        /// <summary>
        /// Show reset opacity value
        /// </summary>
        private double resetOpacity = 0.5d;
        /// <summary>
        /// Starts true. The phone icon sets it to false before dialing, and MakeCall sets it back
        /// after the launcher returns, so a second tap cannot start another call while the first is
        /// opening.
        /// </summary>
        private bool phoneEnabled = true;
        #endregion

        #region Private Members

        /// <summary>
        /// Property to hold if connected
        /// </summary>
        private bool isConnected;

        /// <summary>
        /// Holds a reference to the current view type (default: manual ip connect)
        /// </summary>
        private ViewType currentPageType = ViewType.ManualIPConnect;

        /// <summary>
        /// Property to hold text type
        /// </summary>
        private TextType textType;

        /// <summary>
        /// Property to hold enable controller enability
        /// </summary>
        private bool enableControllerEnability;

        /// <summary>
        /// Property to hold enable controller visibility
        /// </summary>
        private bool enableControllerVisibility;

        /// <summary>
        /// Property to hold inhibit controller enability
        /// </summary>
        private bool inhibitControllerEnability;

        /// <summary>
        /// Property to hold inhibit controller visibility
        /// </summary>
        private bool inhibitControllerVisibility;

        /// <summary>
        /// Property to hold login logout enability
        /// </summary>
        private bool loginLogoutEnability;

        /// <summary>
        /// Property to hold login logout visibility
        /// </summary>
        private bool loginLogoutVisibility;

        /// <summary>
        /// Property to hold reset enability
        /// </summary>
        private bool resetEnability;

        /// <summary>
        /// Property to hold reset visibility
        /// </summary>
        private bool resetVisibility;

        /// <summary>
        /// Const to remove a page (with that index) from a master detail setup
        /// </summary>
        private const int removePageAtIndex = 1;

        /// <summary>
        /// Const hold total number of pages in master detail
        /// </summary>
        private const int totalPages = 4;

        /// <summary>
        /// Property to hold if selection is different from current selection
        /// </summary>
        private bool isTapOnDiffItem;

        /// <summary>
        /// Holds the height of the burger menu's list view
        /// </summary>
        private int burgerMenuHeight = 180;

        /// <summary>
        /// Manual connect page type
        /// </summary>
        private Type manualConnect;

        /// <summary>
        /// Indicates whether basic commissioning close button is cancelled
        /// </summary>
        private bool isBasicCommissioningCloseCancelled;

        /// <summary>
        /// Product name text taken from the connected drive model, or from the offline details in
        /// simulation. It is emptied on disconnect and becomes null in simulation when there are no
        /// offline details.
        /// </summary>
        string productTypeCheck;

        /// <summary>
        /// Lock used while refreshing the burger menu on connection changes
        /// </summary>
        private static object lockObject = new object();

        #endregion

        #region Private Methods

        /// <summary>
        /// Method to add burger menu options
        /// </summary>
        private void addBurgerMenuOptions()
        {
            // Created here when the parameterless constructor left the list null. Otherwise the
            // same collection instance is reused, so bound views receive the Clear and Add calls
            // as collection changes.
            if (burgerMenuList == null)
            {
                burgerMenuList = new ObservableCollection<BurgerMenuModel>();
            }

            // Clearing first means every connection message rebuilds the connected menu from
            // scratch instead of appending duplicate entries.
            burgerMenuList.Clear();

            // Connect is always index 0 of the rebuilt menu and is coloured blue here. Its target
            // is the drive discovery page, which InitBurgerMenuData must have resolved before this
            // runs.
            burgerMenuList.Add(new BurgerMenuModel()
            {
                Title = LocalisedString.TXT_TITLE_CONNECT,
                IconSource = "ic_connect.png",
                SelectedIconSource = "ic_connect2.png",
                NormalIconSource = "ic_connect.png",
                TargetType = GetDefaultConnectTargetType(),
                TextColor = (Color)Application.Current.Resources["BlueColor"],
                TintColor = (Color)Application.Current.Resources["BlueColor"]
            });

            // Diagnosis is always index 1 of the connected menu. The connection handler,
            // SetDiagnosisOnClosingWizard, SetTransferScreen and the settings path all select
            // burgerMenuList[1] on that basis.
            burgerMenuList.Add(new BurgerMenuModel()
            {
                Title = LocalisedString.TXT_TITLE_DIAGNOSIS,
                IconSource = "ic_diagnostic.png",
                SelectedIconSource = "ic_diagnostic2.png",
                NormalIconSource = "ic_diagnostic.png",
                TargetType = DependencyService.Get<IViewService>().GetPageType(ViewType.Diagnosis),
                TextColor = (Color)Application.Current.Resources["DarkGreyColor"],
                TintColor = Color.Transparent
            });

            // Basic commissioning is only offered for i500 drives, where it sits at index 2, the
            // index SetBasicCommissioningEntry selects directly. For other drives, Parameter list
            // moves up to index 2.
            if (DriveService.DriveServiceInstance.ConnectedDrive.DeviceType == DeviceType.i500)
            {
                burgerMenuList.Add(new BurgerMenuModel()
                {
                    Title = LocalisedString.TXT_TITLE_BASICCOMMISSIONING,
                    IconSource = "ic_wizard.png",
                    SelectedIconSource = "ic_wizard2.png",
                    NormalIconSource = "ic_wizard.png",
                    TargetType = DependencyService.Get<IViewService>().GetPageType(ViewType.BasicCommissioning),
                    TextColor = (Color)Application.Current.Resources["DarkGreyColor"],
                    TintColor = Color.Transparent
                });
            }

            // Parameter list is added for every connected drive, including GDC file mode.
            burgerMenuList.Add(new BurgerMenuModel()
            {
                Title = LocalisedString.TXT_TITLE_PARAMETER_LIST,
                IconSource = "ic_parameter_list.png",
                SelectedIconSource = "ic_parameter_list2.png",
                NormalIconSource = "ic_parameter_list.png",
                TargetType = DependencyService.Get<IViewService>().GetPageType(ViewType.ParameterList),
                TextColor = (Color)Application.Current.Resources["DarkGreyColor"],
                TintColor = Color.Transparent
            });


            // In GDC file mode the menu stops after Parameter list, giving three entries, or four
            // with Basic commissioning.
            if (!ApplicationUtility.IsGDCFileOptionSelected)
            {
                burgerMenuList.Add(new BurgerMenuModel()
                {
                    Title = LocalisedString.TXT_TITLE_TRANSFER,
                    IconSource = "ic_read_write_parameterset.png",
                    SelectedIconSource = "ic_read_write_parameterset2.png",
                    NormalIconSource = "ic_read_write_parameterset.png",
                    TargetType = DependencyService.Get<IViewService>().GetPageType(ViewType.Transfer),
                    TextColor = (Color)Application.Current.Resources["DarkGreyColor"],
                    TintColor = Color.Transparent
                });

                // Manual control is never offered when the product type contains "IOFW6".
                // Otherwise it depends on the drive description lookups below.
                if (!DriveService.DriveServiceInstance.ConnectedDrive.ProductType.Contains("IOFW6"))
                {
                    //check for available analog channel/interface, if none found then hide Manual control menu in burger menu
                    IndexObjectList indexObjects = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;
                    // If the index object is missing, no Manual control entry is added. Nothing is
                    // thrown for that case.
                    IndexObject indexObject = DriveService.DriveServiceInstance.GetIndexObject("2602", indexObjects);
                    if (indexObject != null)
                    {
                        // The sub-object is searched among the array-style sub-objects first, and
                        // only if that fails among the record-style ones. Either layout of the
                        // description can therefore enable the entry.
                        IndexSubObject indexSubObject = DriveService.DriveServiceInstance.GetIndexSubObject("5", indexObject.SubIndexObjectArray);
                        if (indexSubObject == null)
                        {
                            indexSubObject = DriveService.DriveServiceInstance.GetIndexSubObject("5", indexObject.SubIndexObjectRecord);
                        }
                        if (indexSubObject != null)
                        {
                            burgerMenuList.Add(new BurgerMenuModel()
                            {
                                Title = LocalisedString.TXT_MANUAL_CONTROL,
                                IconSource = "ic_manual.png",
                                SelectedIconSource = "ic_manual2.png",
                                NormalIconSource = "ic_manual.png",
                                TargetType = DependencyService.Get<IViewService>().GetPageType(ViewType.ManualControl),
                                TextColor = (Color)Application.Current.Resources["DarkGreyColor"],
                                TintColor = Color.Transparent
                            });
                        }
                    }
                }
            }

            // Height is 45 per row: 3 entries give 135, 5 give 225 and 6 give 270, while 4 entries
            // and any other count fall to 180. For example, a connected i500 outside GDC mode with
            // the sub-object present lists Connect, Diagnosis, Basic commissioning, Parameter
            // list, Transfer and Manual control, which is 6 rows and 270.
            if (BurgerMenuList.Count == 5)
            {
                BurgerMenuListHeight = 225;
            }
            else if (BurgerMenuList.Count == 6)
            {
                BurgerMenuListHeight = 270;
            }
            else if (BurgerMenuList.Count == 3)
            {
                BurgerMenuListHeight = 135;
            }
            else
            {
                BurgerMenuListHeight = 180;
            }

            BurgerMenuList = burgerMenuList;
        }

        /// <summary>
        /// Method to get default connect target type
        /// </summary>
        private Type GetDefaultConnectTargetType()
        {
            // The Connect entry always targets drive discovery, whatever connect page was last
            // reported. IsConnectType treats both connect pages as the same entry.
            return driveDiscovery;
        }

        /// <summary>
        /// Method to check is the target type is connect type?
        /// </summary>
        /// <param name="targetType"> Contains current page type</param>
        private bool IsConnectType(Type targetType)
        {
            // Lets UpdateBurgerMenuItemClicked recognise either connect page as the Connect entry,
            // so selecting it always broadcasts the default connect target.
            return targetType == manualConnect || targetType == driveDiscovery;
        }

        /// <summary>
        /// Method to remove burger menu options
        /// </summary>
        private void RemoveBurgerMenuOptions()
        {
            // Runs on disconnect. The drive text and product name are cleared before the list is
            // trimmed.
            DriveDescription = string.Empty;
            ProductTypeCheck = string.Empty;
            var transferButtonVisible = false;
            // A null or empty list is left untouched, so Transfer is only re-added to a menu that
            // already has entries.
            if (burgerMenuList != null && burgerMenuList.Count > 0)
            {
                //remove diagnosis and other page
                foreach (var item in burgerMenuList)
                {
                    // The menu built in GDC file mode has no Transfer entry. This scan detects
                    // that case before trimming.
                    if (item.Title == LocalisedString.TXT_TITLE_TRANSFER)
                    {
                        transferButtonVisible = true;
                        break;
                    }
                }
                // Transfer is appended at the end, and the trim below keeps only Connect and
                // Transfer. Every built menu starts with Connect, so the result is Connect at
                // index 0 and Transfer at index 1. SetTransferScreen recognises this two-entry
                // layout.
                if (!transferButtonVisible)
                {
                    burgerMenuList.Add(new BurgerMenuModel()
                    {
                        Title = LocalisedString.TXT_TITLE_TRANSFER,
                        IconSource = "ic_read_write_parameterset.png", SelectedIconSource = "ic_read_write_parameterset2.png",
                        NormalIconSource = "ic_read_write_parameterset.png",
                        TargetType = DependencyService.Get<IViewService>().GetPageType(ViewType.Transfer), 
                        TextColor = (Color)Application.Current.Resources["DarkGreyColor"],
                        TintColor = Color.Transparent
                    });
                }
                // An exception thrown while trimming is caught here, and the method returns with
                // the list as far as trimming got.
                try
                {
                    int i = 0;
                    int count = burgerMenuList.Count;
                    // RemoveAt(i) shifts the next entry into slot i, so i only advances past kept
                    // entries while count shrinks with each removal. Example: [Connect, Diagnosis,
                    // Parameter list, Transfer] keeps Connect (i=1), removes Diagnosis and then
                    // Parameter list at index 1 (count 2), keeps Transfer (i=2), and stops with
                    // two entries.
                    while (i != count)
                    {
                        if (burgerMenuList[i].Title == LocalisedString.TXT_TITLE_CONNECT || burgerMenuList[i].Title == LocalisedString.TXT_TITLE_TRANSFER)
                        {
                            i++;
                        }
                        else
                        {
                            burgerMenuList.RemoveAt(i);
                            count = count - 1;
                        }
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Method to initialize burgermenu data
        /// </summary>
        private void InitBurgerMenuData()
        {
            // Resets the phone button state every time the menu is initialised.
            PhoneEnabled = true;
            // Both connect page types are resolved before any entry is built, because
            // GetDefaultConnectTargetType and IsConnectType read these fields.
            manualConnect = DependencyService.Get<IViewService>().GetPageType(ViewType.ManualIPConnect);
            driveDiscovery = DependencyService.Get<IViewService>().GetPageType(ViewType.DriveDiscovery);
            // The initial, disconnected menu has exactly two entries, Connect and Transfer.
            // SetTransferScreen recognises this layout by a count of 2.
            burgerMenuList = new ObservableCollection<BurgerMenuModel>();

            // Unlike in addBurgerMenuOptions, the starting Connect entry shows its selected icon,
            // because Connect is the active entry while nothing is connected.
            burgerMenuList.Add(new BurgerMenuModel()
            {
                Title = LocalisedString.TXT_TITLE_CONNECT,
                IconSource = "ic_connect2.png",
                SelectedIconSource = "ic_connect2.png",
                NormalIconSource = "ic_connect.png",
                TargetType = GetDefaultConnectTargetType(),
                TextColor = (Color)Application.Current.Resources["BlueColor"],
                TintColor = (Color)Application.Current.Resources["BlueColor"]
            });

            burgerMenuList.Add(new BurgerMenuModel()
            {
                Title = LocalisedString.TXT_TITLE_TRANSFER,
                IconSource = "ic_read_write_parameterset.png",
                SelectedIconSource = "ic_read_write_parameterset2.png",
                NormalIconSource = "ic_read_write_parameterset.png",
                TargetType = DependencyService.Get<IViewService>().GetPageType(ViewType.Transfer),
                TextColor = (Color)Application.Current.Resources["DarkGreyColor"],
                TintColor = Color.Transparent
            });

            //Subscribe message for updating connect button based on drive connection status - Batch 7 US#590
            MessagingCenter.Subscribe<DriveService, BurgerMenuUpdateNotifier>(this, "UPDATED_CONNECTED_DEVICE", (sender, args) =>
            {
                // MessagingCenter delivers a message only to subscriptions registered for the
                // sender's declared type. The same "UPDATED_CONNECTED_DEVICE" handler is therefore
                // registered once per publishing class, and each registration forwards to
                // OnUpdatedConnectedDevice.
                OnUpdatedConnectedDevice(sender, args);
            });

            MessagingCenter.Subscribe<App, BurgerMenuUpdateNotifier>(this, "UPDATED_CONNECTED_DEVICE", (sender, args) =>
            {
                // The application class also publishes connection updates, and they are handled
                // the same way.
                OnUpdatedConnectedDevice(sender, args);
            });

            MessagingCenter.Subscribe<DriveDiscoveryViewModel, BurgerMenuUpdateNotifier>(this, "UPDATED_CONNECTED_DEVICE", (sender, args) =>
            {
                OnUpdatedConnectedDevice(sender, args);
            });

            MessagingCenter.Subscribe<DriveDiscoveryViewModel.DriveFoundState, BurgerMenuUpdateNotifier>(this, "UPDATED_CONNECTED_DEVICE", (sender, args) =>
            {
                // The nested state classes of DriveDiscoveryViewModel publish as their own types,
                // so each needs its own registration.
                OnUpdatedConnectedDevice(sender, args);
            });

            MessagingCenter.Subscribe<DriveDiscoveryViewModel.GDCDriveFoundState, BurgerMenuUpdateNotifier>(this, "UPDATED_CONNECTED_DEVICE", (sender, args) =>
            {
                OnUpdatedConnectedDevice(sender, args);
            });

            MessagingCenter.Subscribe<DriveDiscoveryViewModel.WifiConnectedState, BurgerMenuUpdateNotifier>(this, "UPDATED_CONNECTED_DEVICE", (sender, args) =>
            {
                OnUpdatedConnectedDevice(sender, args);
            });

            MessagingCenter.Subscribe<DriveDiscoveryViewModel.WifiDisconnectedState, BurgerMenuUpdateNotifier>(this, "UPDATED_CONNECTED_DEVICE", (sender, args) =>
            {
                OnUpdatedConnectedDevice(sender, args);
            });

            MessagingCenter.Subscribe<DriveDiscoveryViewModel.DriveNotFoundState, BurgerMenuUpdateNotifier>(this, "UPDATED_CONNECTED_DEVICE", (sender, args) =>
            {
                OnUpdatedConnectedDevice(sender, args);
            });

            MessagingCenter.Subscribe<DriveDiscoveryStartedViewModel, BurgerMenuUpdateNotifier>(this, "UPDATED_CONNECTED_DEVICE", (sender, args) =>
            {
                OnUpdatedConnectedDevice(sender, args);
            });

            MessagingCenter.Subscribe<DriveModel>(this, "UPDATE_DRIVE_DESCRIPTION", (sender) =>
            {
                // Drive description updates arrive with a drive model as sender, but the handler
                // reads the connected drive from DriveService instead.
                OnUpdatedDriveDescription(sender);
            });

            MessagingCenter.Subscribe<DriveDiscoveryViewModel>(this, "SIMULATION_CLICKED", (sender) =>
            {
                // Simulation can be started from the discovery view model or from three of its
                // state classes. All four registrations route to OnSimulationClicked.
                OnSimulationClicked(sender);
            });

            MessagingCenter.Subscribe<DriveDiscoveryViewModel.WifiConnectedState>(this, "SIMULATION_CLICKED", (sender) =>
            {
                OnSimulationClicked(sender);
            });

            MessagingCenter.Subscribe<DriveDiscoveryViewModel.WifiDisconnectedState>(this, "SIMULATION_CLICKED", (sender) =>
            {
                OnSimulationClicked(sender);
            });

            MessagingCenter.Subscribe<DriveDiscoveryViewModel.DriveNotFoundState>(this, "SIMULATION_CLICKED", (sender) =>
            {
                OnSimulationClicked(sender);
            });

            MessagingCenter.Subscribe<ManualIPConnectViewModel, ViewType>(this, "CONNECT_VIEW_TYPE_CHANGED", (sender, viewType) =>
            {
                // Records the view type sent with each "CONNECT_VIEW_TYPE_CHANGED" message. The
                // manual IP view model and discovery publishers each need their own registration.
                OnManualIpOrDriveDiscoveryPageSelection(sender, viewType);
            });

            MessagingCenter.Subscribe<DriveDiscoveryViewModel, ViewType>(this, "CONNECT_VIEW_TYPE_CHANGED", (sender, viewType) =>
            {
                OnManualIpOrDriveDiscoveryPageSelection(sender, viewType);
            });

            MessagingCenter.Subscribe<DriveDiscoveryViewModel.WifiConnectedState, ViewType>(this, "CONNECT_VIEW_TYPE_CHANGED", (sender, viewType) =>
            {
                OnManualIpOrDriveDiscoveryPageSelection(sender, viewType);
            });

            MessagingCenter.Subscribe<DriveDiscoveryViewModel.WifiDisconnectedState, ViewType>(this, "CONNECT_VIEW_TYPE_CHANGED", (sender, viewType) =>
            {
                OnManualIpOrDriveDiscoveryPageSelection(sender, viewType);
            });
        }

        /// <summary>
        /// Method to receive refresh burgermenu notification
        /// </summary>
        /// <param name="sender">contains sender</param>
        /// <param name="viewType">contains view type</param>
        private void OnManualIpOrDriveDiscoveryPageSelection(object sender, ViewType viewType)
        {
            // The Connect entry's target does not depend on this value, because
            // GetDefaultConnectTargetType returns the drive discovery page.
            currentPageType = viewType;
        }

        /// <summary>
        /// Method to bind drive description in burgermenu when simulation is clicked
        /// </summary>
        /// <param name="sender">contains sender</param>
        private void OnSimulationClicked(object sender)
        {
            // Disables the enable and inhibit controller buttons, dims them to half opacity and
            // hides them. The isConnected field is cleared directly, so no change notification is
            // raised for IsConnected.
            EnableControllerEnability = false;
            InhibitControllerEnability = false;
            EnableControllerOpacity = 0.5;
            InhibitControllerOpacity = 0.5;
            isConnected = false;
            EnableControllerVisibility = false;
            InhibitControllerVisibility = false;

            // The list always gets eight entries, so ShowDriveDetails uses its eight-entry layout.
            // With offline details, the first two entries carry the offline-devices label and the
            // product name and the other six are empty. Without offline details, all eight are
            // empty.
            List<string> driveInfo = new List<string>();
            OfflineDriveDetails offlineDriveDetails = DriveService.DriveServiceInstance.ConnectedDrive.OfflineDriveDetails;
            if (offlineDriveDetails != null)
            {
                driveInfo.Add(LocalisedString.TXT_OFFLINE_DEVICES);
                driveInfo.Add(offlineDriveDetails.Identity.productName.text);
                driveInfo.Add(string.Empty);
                driveInfo.Add(string.Empty);
                driveInfo.Add(string.Empty);
                driveInfo.Add(string.Empty);
                driveInfo.Add(string.Empty);
                driveInfo.Add(string.Empty);
            }
            else
            {
                driveInfo.Add(string.Empty);
                driveInfo.Add(string.Empty);
                driveInfo.Add(string.Empty);
                driveInfo.Add(string.Empty);
                driveInfo.Add(string.Empty);
                driveInfo.Add(string.Empty);
                driveInfo.Add(string.Empty);
                driveInfo.Add(string.Empty);
            }
            // Overrides the connected drive's product type, which addBurgerMenuOptions and the
            // login check read later. The enum name does not contain "IOFW6", so a later menu
            // build still evaluates the Manual control condition.
            DriveService.DriveServiceInstance.ConnectedDrive.ProductType = DriveType.IOFW50AW31.ToString(); //In simulation ProductType should be IO-FW50A W31
            // The null-conditional makes ProductTypeCheck null, rather than throwing, when there
            // are no offline details.
            ProductTypeCheck = offlineDriveDetails?.Identity.productName.text;
            ShowDriveDetails(driveInfo);
        }

        /// <summary>
        /// Method to bind drive description in burgermenu when drive description is updated
        /// </summary>
        /// <param name="sender">contains sender</param>
        private void OnUpdatedDriveDescription(DriveModel sender)
        {
            // The sender argument is not read. The current connected drive is taken from
            // DriveService.
            var driveModel = DriveService.DriveServiceInstance.ConnectedDrive;
            try
            {
                // Live drive branch. It is skipped while simulating, which leaves the text from
                // OnSimulationClicked in place, and skipped in GDC file mode, which has its own
                // branch.
                if (driveModel.DriveDescription != null && !ApplicationUtility.IsSimulationInProgress && !ApplicationUtility.IsGDCFileOptionSelected)
                {
                    List<string> driveInfo = new List<string>();
                    driveInfo = DriveService.DriveServiceInstance.GetDriveInfo(driveModel);
                    ProductTypeCheck = driveModel.ProductTypeCheck; //To check when product type is a i700 not an i550 
                    ShowDriveDetails(driveInfo);
                }
                else if (driveModel.DriveDescription != null && ApplicationUtility.IsGDCFileOptionSelected)
                {
                    // The description file name and GDC file name are appended after the drive
                    // info, so they raise the count that selects the ShowDriveDetails layout. If
                    // GetGDCFileDriveInfo returns seven entries, the list grows to nine and both
                    // file names end up in the bold block.
                    List<string> driveInfo = new List<string>();
                    driveInfo = DriveService.DriveServiceInstance.GetGDCFileDriveInfo(driveModel);
                    ProductTypeCheck = driveModel.ProductTypeCheck; //To check when product type is a i700 not an i550 
                    driveInfo.Add(driveModel.DescriptionFileName);
                    driveInfo.Add(driveModel.GDCFileName);
                    ShowDriveDetails(driveInfo);
                }
            }
            catch (Exception ex)
            {
                // On failure the error is logged with the method name, and the drive text stays as
                // it was.
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "OnUpdatedDriveDescription");
            }
        }

        /// <summary>
        /// Method to show drive details when drive is connected/ handshake established/ simulation
        /// </summary>
        /// <param name="driveInfo">reference of string</param>
        private void ShowDriveDetails(List<string> driveInfo)
        {
            //Product name by default is IO-FW50A W31 in simulation mode
            if (driveInfo.Count == 8)
            {
                // The layout is chosen by entry count. Entry 1 appears twice, once under the first
                // heading and once as its own line, and all parts are joined with <br> for the
                // HTML text type set in the constructor. With eight entries, entry 7 ends the text
                // as a plain line.
                DriveDescription = driveInfo[0] + "<br>" + driveInfo[1] + "<br>" + "<br>" +
                    LocalisedString.TXT_DRIVE_DESCRIPTION_MSG_1 + "<br>" + driveInfo[1] + "<br>" + LocalisedString.TXT_DRIVE_DESCRIPTION_MSG_2 + driveInfo[2] + "<br>" +
                    LocalisedString.TXT_DRIVE_DESCRIPTION_MSG_3 + driveInfo[3] + "<br>" + LocalisedString.TXT_DRIVE_DESCRIPTION_MSG_4 + driveInfo[4] + "<br>" + "<br>" +
                    LocalisedString.TXT_DRIVE_DESCRIPTION_MSG_5 + "<br>" + LocalisedString.TXT_DRIVE_DESCRIPTION_MSG_2 + driveInfo[5] + "<br>" +
                    LocalisedString.TXT_DRIVE_DESCRIPTION_MSG_4 + driveInfo[6] + "<br>" + driveInfo[7];
            }
            else if (driveInfo.Count == 9)
            {
                // Nine entries use the same body as eight, followed by a blank line and entries 7
                // and 8 in bold.
                DriveDescription = driveInfo[0] + "<br>" + driveInfo[1] + "<br>" +
                    "<br>" + LocalisedString.TXT_DRIVE_DESCRIPTION_MSG_1 + "<br>" + driveInfo[1] + "<br>" +
                    LocalisedString.TXT_DRIVE_DESCRIPTION_MSG_2 + driveInfo[2] + "<br>" + LocalisedString.TXT_DRIVE_DESCRIPTION_MSG_3 + driveInfo[3] + "<br>" +
                    LocalisedString.TXT_DRIVE_DESCRIPTION_MSG_4 + driveInfo[4] + "<br>" + "<br>" + LocalisedString.TXT_DRIVE_DESCRIPTION_MSG_5 + "<br>" +
                    LocalisedString.TXT_DRIVE_DESCRIPTION_MSG_2 + driveInfo[5] + "<br>" + LocalisedString.TXT_DRIVE_DESCRIPTION_MSG_4 + driveInfo[6] +
                   "<br>" + "<br>" + "<b>" + driveInfo[7] + "<br>" + driveInfo[8] + "</b>";
            }
            else if (driveInfo.Count == 7)
            {
                // Seven entries drop the second heading block and show entries 5 and 6 in bold
                // after a blank line.
                DriveDescription = driveInfo[0] + "<br>" + driveInfo[1] + "<br>" + "<br>" +
                    LocalisedString.TXT_DRIVE_DESCRIPTION_MSG_1 + "<br>" + driveInfo[1] + "<br>" + LocalisedString.TXT_DRIVE_DESCRIPTION_MSG_2 + driveInfo[2] + "<br>" +
                    LocalisedString.TXT_DRIVE_DESCRIPTION_MSG_3 + driveInfo[3] + "<br>" + LocalisedString.TXT_DRIVE_DESCRIPTION_MSG_4 + driveInfo[4] + "<br>" +
                    "<br>" + "<b>" + driveInfo[5] + "<br>" + driveInfo[6] + "</b>";
            }
            else if (driveInfo.Count == 6)
            {
                // Six entries show the first block followed by entry 5 as a plain line. Any count
                // other than six to nine leaves DriveDescription unchanged.
                DriveDescription = driveInfo[0] + "<br>" + driveInfo[1] + "<br>" + "<br>" +
                    LocalisedString.TXT_DRIVE_DESCRIPTION_MSG_1 + "<br>" + driveInfo[1] + "<br>" + LocalisedString.TXT_DRIVE_DESCRIPTION_MSG_2 + driveInfo[2] + "<br>" +
                    LocalisedString.TXT_DRIVE_DESCRIPTION_MSG_3 + driveInfo[3] + "<br>" + LocalisedString.TXT_DRIVE_DESCRIPTION_MSG_4 + driveInfo[4] + "<br>" +
                    driveInfo[5];
            }
        }

        /// <summary>
        /// Called from OnUpdatedDriveDescription method to update burgermenu tabs on drive handshake/simulation
        /// </summary>
        /// <param name="sender">Contains sender class which triggers the event</param>
        /// <param name="data">Contains IsConnected and DeviceType</param>
        private void OnUpdatedConnectedDevice<T>(T sender, BurgerMenuUpdateNotifier data)
        {
            // The update is posted to the UI thread because it changes bound properties and the
            // list. The lock object is static and shared by all instances, so two refreshes never
            // run their bodies at the same time.
            Device.BeginInvokeOnMainThread(() =>
            {
                lock (lockObject)
                {
                    //if condition is used to refresh burgermenu items when connected to a drive or cancel the connection - Batch 7 US#590 
                    if (data.isConnected && !ApplicationUtility.IsSimulationInProgress && !ApplicationUtility.IsGDCFileOptionSelected)
                    {
                        // Live connection: the controller buttons are shown and enabled, the menu
                        // is rebuilt, and Diagnosis (index 1) is selected. Through the
                        // SelectedBurgerMenu setter, that selection highlights Diagnosis and
                        // broadcasts its page type.
                        IsConnected = true;
                        EnableControllerVisibility = true;
                        InhibitControllerVisibility = true;
                        EnableControllerEnability = true;
                        InhibitControllerEnability = true;
                        EnableControllerOpacity = 1;
                        InhibitControllerOpacity = 1;
                        addBurgerMenuOptions();
                        SelectedBurgerMenu = burgerMenuList[1];

                        // i900 drives get neither the login/logout button nor the reset button.
                        if (data.deviceType == DeviceType.i900)
                        {
                            LoginLogoutEnability = false;
                            ResetEnability = false;
                            LoginLogoutVisibility = false;
                            ResetVisibility = false;
                            LoginLogoutOpacity = 0.5;
                            ResetOpacity = 0.5;
                        }
                        else
                        {
                            // Looks up "203F:0" in the drive description. The null-conditional
                            // passes null when the drive has no description, and the result
                            // decides the login button below.
                            var logonParameter = DriveService.DriveServiceInstance.GetIndexObjectSubObject("203F:0", DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription?.IndexObjectList);
                            // For product types containing "IOFW6", the login button appears only
                            // if that lookup found something. Every other non-i900 product gets
                            // it.
                            if (DriveService.DriveServiceInstance.ConnectedDrive.ProductType.Contains("IOFW6") && logonParameter == null)
                            {
                                LoginLogoutEnability = false;
                                LoginLogoutVisibility = false;
                                LoginLogoutOpacity = 0.5;
                            }
                            else
                            {
                                LoginLogoutEnability = true;
                                LoginLogoutVisibility = true;
                                LoginLogoutOpacity = 1;
                            }

                            // Reset is shown and enabled for every non-i900 live drive.
                            ResetEnability = true;
                            ResetVisibility = true;
                            ResetOpacity = 1;
                        }
                    }
                    else if (data.isConnected && ApplicationUtility.IsSimulationInProgress)
                    {
                        // Simulation treats the controller buttons and the menu the same as a live
                        // connection. Login and reset are hidden and disabled, but their opacity
                        // is set to 1, not 0.5.
                        IsConnected = true;
                        EnableControllerVisibility = true;
                        InhibitControllerVisibility = true;
                        EnableControllerEnability = true;
                        InhibitControllerEnability = true;
                        EnableControllerOpacity = 1;
                        InhibitControllerOpacity = 1;
                        addBurgerMenuOptions();
                        SelectedBurgerMenu = burgerMenuList[1];

                        LoginLogoutEnability = false;
                        ResetEnability = false;
                        LoginLogoutVisibility = false;
                        ResetVisibility = false;
                        LoginLogoutOpacity = 1;
                        ResetOpacity = 1;
                    }
                    else if (data.isConnected && ApplicationUtility.IsGDCFileOptionSelected)
                    {
                        // GDC file mode keeps the controller buttons hidden but enabled.
                        // addBurgerMenuOptions builds the shorter GDC menu, which has no Transfer
                        // or Manual control entry.
                        IsConnected = true;
                        EnableControllerVisibility = false;
                        InhibitControllerVisibility = false;
                        EnableControllerEnability = true;
                        InhibitControllerEnability = true;
                        EnableControllerOpacity = 1;
                        InhibitControllerOpacity = 1;
                        addBurgerMenuOptions();
                        SelectedBurgerMenu = burgerMenuList[1];

                        LoginLogoutEnability = false;
                        ResetEnability = false;
                        LoginLogoutVisibility = false;
                        ResetVisibility = false;
                        LoginLogoutOpacity = 1;
                        ResetOpacity = 1;
                    }
                    else
                    {
                        // Disconnect or cancel: the menu shrinks to Connect and Transfer, and
                        // Connect (index 0) is selected. The controller buttons are hidden but
                        // left enabled at full opacity. Login and reset are hidden without
                        // changing their enabled flags.
                        IsConnected = false;
                        EnableControllerVisibility = false;
                        InhibitControllerVisibility = false;
                        EnableControllerEnability = true;
                        InhibitControllerEnability = true;
                        EnableControllerOpacity = 1;
                        InhibitControllerOpacity = 1;
                        RemoveBurgerMenuOptions();
                        LoginLogoutVisibility = false;
                        ResetVisibility = false;
                        SelectedBurgerMenu = burgerMenuList[0];
                    }
                }
            });
        }

        /// <summary>
        /// Method to on burger image tap
        /// </summary>
        private async void OnBurgerMenuImageTapCommand(object sender)
        {
            // A list-entry tap arrives as ItemTappedEventArgs, while icon taps pass the icon name
            // as a string.
            if (sender is ItemTappedEventArgs)
            {
                // If the tap did not change the selection, the setter never set isTapOnDiffItem,
                // so tapping the already selected entry just closes the menu. A tap that did
                // change the selection only clears the flag here.
                if (!isTapOnDiffItem)
                {
                    ApplicationUtility.IsPresented = false;
                }
                else
                {
                    isTapOnDiffItem = false;
                }
            }
            else if (navigation != null)
            {
                var lineBreak = "<br/>";
                string str = string.Empty;
                var iconName = ((string)sender);

                // The detail page type is read once and reused by the cleanup below and by the
                // settings and login branches.
                var currentDetailPageType = DependencyService.Get<IViewService>().GetViewType(App.BurgerMenuMasterPage.Detail);
                // Any icon except login/logout disposes the parameter list view model while it is
                // the detail page. Login/logout leaves the parameter list, and its polling, in
                // place.
                if (currentDetailPageType == ViewType.ParameterList &&
                    !iconName.Equals("imgLoginLogout"))
                {
                    var viewModel = DependencyService.Get<IViewService>().GetDetailPageViewModel<ParameterListGroupViewModel>(currentDetailPageType);
                    viewModel?.Dispose();
                }

                if (iconName.Equals("imgPhone"))
                {
                    //allow only one call at a time till the phone call is opened
                    PhoneEnabled = false;
                    // MakeCall is async void and is not awaited, so the menu closes straight away
                    // while the dialer opens. MakeCall itself sets PhoneEnabled back to true.
                    MakeCall();
                    ApplicationUtility.IsPresented = false;
                }
                else if (iconName.Equals("imgMail"))
                {
                    // Diagnosis polling is stopped before any mail is composed, on both the
                    // attachment path and the plain path.
                    DriveService.DriveServiceInstance.ShouldPollForDiagnosisData = false;
                    if (!TryToSendEmailWithAttachment())
                    {
                        // Plain support mail. The body uses the stored sender name and callback
                        // number, each trimmed unless it still equals its default text.
                        String serviceMailAddress = AppPreferencesData.ServiceMailAddress;
                        String serviceMailSenderName = string.Empty;
                        String serviceMailCallbackNum = string.Empty;

                        if (AppPreferencesData.ServiceMailSenderName != LocalisedString.TXT_MAIL_SENDERNAME_DEFAULT)
                        {
                            serviceMailSenderName = AppPreferencesData.ServiceMailSenderName.Trim();
                        }
                        else
                        {
                            serviceMailSenderName = LocalisedString.TXT_MAIL_SENDERNAME_DEFAULT;
                        }

                        if (AppPreferencesData.ServiceMailCallbackNumber != LocalisedString.TXT_MAIL_CALLBACK_NUM_DEFAULT)
                        {
                            serviceMailCallbackNum = AppPreferencesData.ServiceMailCallbackNumber.Trim();
                        }
                        else
                        {
                            serviceMailCallbackNum = LocalisedString.TXT_MAIL_CALLBACK_NUM_DEFAULT;
                        }

                        // Paragraphs are separated with <br/> for HTML rendering plus AppendLine.
                        // For example, a sender name of " Service Team " ends the body with
                        // TXT_MAIL_3, "<br/>", "Service Team<br/>" and then the callback number.
                        StringBuilder mailStr = new StringBuilder();
                        mailStr.Append(LocalisedString.TXT_MAIL_1 + lineBreak + lineBreak);
                        mailStr.AppendLine();
                        mailStr.Append(LocalisedString.TXT_MAIL_2 + lineBreak + lineBreak);
                        mailStr.AppendLine();
                        mailStr.Append(LocalisedString.TXT_MAIL_3 + lineBreak);
                        mailStr.Append(serviceMailSenderName + lineBreak);
                        mailStr.Append(serviceMailCallbackNum);

                        str = mailStr.ToString();
                        EmailComposerUtility.SendEmail(serviceMailAddress, LocalisedString.TXT_SUPPORT_LANROVEL, str, "");
                    }
                    // The menu closes whether the attachment message or the plain mail was used.
                    ApplicationUtility.IsPresented = false;

                }

                else if (iconName.Equals("imgEnableController"))
                {
                    // Enable and inhibit write "1" and "0" to the same parameter and subindex. The
                    // awaited result is discarded, and the menu stays open.
                    await DriveCommunicationService.SharedInstance.ReadWriteSingleParameter<bool>(GCIRequestType.WriteParameter, "2822", "1",
                    "1", GCIParameterDataType.NONE, System.String.Empty, false);
                }
                else if (iconName.Equals("imgInhibitController"))
                {
                    await DriveCommunicationService.SharedInstance.ReadWriteSingleParameter<bool>(GCIRequestType.WriteParameter, 
                    "2822", "1",
                    "0", GCIParameterDataType.NONE, System.String.Empty, false);
                }
                else if (iconName.Equals("imgSetting"))
                {
                    // When Basic commissioning is the detail page, its container service is asked
                    // to close first. A false result aborts opening the settings.
                    if (currentDetailPageType == ViewType.BasicCommissioning && DependencyService.Get<IController>().Services.ContainsKey(typeof(BasicCommissioningContainerPage)))
                    {
                        var isClosed = await DependencyService.Get<IController>().Services[typeof(BasicCommissioningContainerPage)].CloseService();
                        if (!isClosed)
                        {
                            return;
                        }
                        //to make searchview item dollar rendering application controller text visible again after popup settings
                        BasicCommissioningContainerViewModel.IsCloseButtonPressed = true;
                        // Selecting Diagnosis moves the highlight and the broadcast page type away
                        // from Basic commissioning before the settings open.
                        SelectedBurgerMenu = burgerMenuList[1];
                    }
                    DriveService.DriveServiceInstance.ShouldPollForDiagnosisData = false;
                    await DependencyService.Get<IViewService>().CreateView(ViewType.Setting, navigation);
                    ApplicationUtility.IsPresented = false;
                }
                else if (iconName.Equals("imgLoginLogout"))
                {
                    //Diagnosis polling should be stopped for login page, if param list login is clicked it should not be stopped
                    if (currentDetailPageType != ViewType.ParameterList)
                    {
                        DriveService.DriveServiceInstance.ShouldPollForDiagnosisData = false;
                    }
                    // Login/logout and reset are opened through the controller service registered
                    // for BurgerMenuPage, not through the view service used for the settings.
                    await DependencyService.Get<IController>().Services[typeof(BurgerMenuPage)].CreateView(ViewType.LoginLogout, navigation);
                    ApplicationUtility.IsPresented = false;
                }
                else if (iconName.Equals("imgReset"))
                {
                    DriveService.DriveServiceInstance.ShouldPollForDiagnosisData = false;
                    await DependencyService.Get<IController>().Services[typeof(BurgerMenuPage)].CreateView(ViewType.ResetDevice, navigation);
                    ApplicationUtility.IsPresented = false;
                }
            }
        }

        /// <summary>
        /// Method to open default phone app based on platform
        /// </summary>
        private async void MakeCall()
        {
            // Builds the dial string from the stored service number. A leading '+' is kept once,
            // the number is URI-escaped, any further '+' is dropped, and copying stops at the
            // first '#'.
            string phoneNumber = AppPreferencesData.ServicePhoneNumber;
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder("");

            // Plus symbol is valid and will be ignored when Phone number is URL encoded.
            if (!String.IsNullOrWhiteSpace(phoneNumber) && phoneNumber[0] == '+')
            {
                stringBuilder.Append('+');
            }

            // Example: "+1 555 0100" first puts "+" in the builder, escapes to "+1%20555%200100",
            // and the loop skips the '+', yielding "+1%20555%200100".
            string encodedPhoneNumber = Uri.EscapeUriString(phoneNumber);

            for (int i = 0; i < encodedPhoneNumber.Length; i++)
            {
                char currentCharacter = encodedPhoneNumber[i];

                if (Object.Equals(currentCharacter, '#'))
                {
                    break;
                }

                else if (!Object.Equals(currentCharacter, '+'))
                {
                    stringBuilder.Append(currentCharacter);
                }
            }

            // iOS uses the telprompt scheme and other platforms use tel. The bool returned by
            // TryOpenAsync is ignored.
            if (Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
            {
                await Launcher.TryOpenAsync($"telprompt:{stringBuilder}");
            }
            else
            {
                await Launcher.TryOpenAsync($"tel:{stringBuilder}");
            }
            // Re-enables the phone button after the launch attempt, whether or not a dialer
            // opened.
            PhoneEnabled = true;
        }

        /// <summary>
        /// Send Email with Files(phase2)
        /// </summary>
        /// <returns></returns>
        private bool TryToSendEmailWithAttachment()
        {
            // Returns true only when the burger menu master is the main page, Transfer is the
            // detail page, and its view model has a local or downloaded file selected.
            var isMailSent = false;

            if (App.Current != null)
            {
                if (DependencyService.Get<IViewService>().GetViewType(App.Current.MainPage) == ViewType.BurgerMenuMaster)
                {
                    var currentDetailPageType = DependencyService.Get<IViewService>().GetViewType(App.BurgerMenuMasterPage.Detail);

                    if (currentDetailPageType == ViewType.Transfer)
                    {
                        var viewModel = DependencyService.Get<IViewService>().GetDetailPageViewModel<TransferViewModel>(currentDetailPageType);
                        if (viewModel != null)
                        {
                            if (viewModel.SelectedLocalFile != null || viewModel.SelectedDownloadedFile != null)
                            {
                                // The attachment mail is left to the handlers of
                                // "SEND_ATTACHMENT_MAIL". True means that message was sent, not
                                // that a mail went out.
                                MessagingCenter.Send<BurgerMenuViewModel>(this, "SEND_ATTACHMENT_MAIL");
                                isMailSent = true;
                            }
                        }
                    }
                }
            }
            return isMailSent;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Method to perform the required action when Transfer screen visibility value is sent from transfer view
        /// </summary>
        /// <param name="obj">Contains Transfer screen visibility value</param>
        private void SetTransferScreen(object obj)
        {
            // In GDC file mode with more than two entries there is no Transfer entry, so the
            // selection is left unchanged.
            try
            {
                // A count of 2 means the disconnected menu, where Transfer is index 1.
                if (burgerMenuList.Count == 2)
                {
                    SelectedBurgerMenu = burgerMenuList[1];
                }
                else if (!ApplicationUtility.IsGDCFileOptionSelected)
                {
                    // In the connected menu, the Transfer item's position depends on whether Basic
                    // commissioning is present, so it is found by its title.
                    foreach (var item in burgerMenuList)
                    {
                        if (item.Title == LocalisedString.TXT_TITLE_TRANSFER)
                        {
                            SelectedBurgerMenu = item;
                            break;
                        }
                    }
                }

                //refresh sd card files on cancel from transfer page - Batch 7 US#579/579
                App.RefreshScopedStorageList(false, true);
            }
            catch (Exception ex)
            {
                // Failures are only written to the console.
                System.Console.WriteLine("exception:" + ex.Message);
            }
        }

        /// <summary>
        /// Method to perform the required action when Basic commisioning entry is done
        /// </summary>
        private void SetBasicCommissioningEntry(object obj)
        {
            try
            {
                // Does nothing until some entry has been selected.
                if (selectedBurgerMenu != null)
                {
                    foreach (var selected in burgerMenuList)
                    {
                        // Recolours the list directly. Basic commissioning is highlighted using
                        // the SelectedIconSource of the currently selected entry, and every other
                        // entry is reset to its normal look.
                        if (selected.Title.Equals(LocalisedString.TXT_TITLE_BASICCOMMISSIONING))
                        {
                            selected.TextColor = (Color)Application.Current.Resources["BlueColor"];
                            selected.TintColor = (Color)Application.Current.Resources["BlueColor"];
                            selected.IconSource = selectedBurgerMenu.SelectedIconSource;
                        }
                        else
                        {
                            selected.TextColor = (Color)Application.Current.Resources["DarkGreyColor"];
                            selected.TintColor = Color.Transparent;
                            selected.IconSource = selected.NormalIconSource;
                        }
                    }
                    // The flag makes the SelectedBurgerMenu setter skip
                    // UpdateBurgerMenuItemClicked for the next reported change, so no click
                    // message is sent. If the setter reports no change, the flag is not cleared
                    // and suppresses the next change instead.
                    isBasicCommissioningCloseCancelled = true;
                    // Index 2 holds Basic commissioning in the menu built for an i500 drive.
                    SelectedBurgerMenu = burgerMenuList[2];
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "SetBasicCommissioningEntry");
            }
        }

        /// <summary>
        /// Method to update burger menu item click - Batch 7 US#590 
        /// </summary>
        public void UpdateBurgerMenuItemClicked()
        {
            try
            {
                // Entries are matched by title, so every entry with the selected title is
                // highlighted and each match sends its own click message.
                if (selectedBurgerMenu != null)
                {
                    foreach (var selected in burgerMenuList)
                    {
                        if (selected.Title.Equals(selectedBurgerMenu.Title))
                        {
                            selected.TextColor = (Color)Application.Current.Resources["BlueColor"];
                            selected.TintColor = (Color)Application.Current.Resources["BlueColor"];
                            selected.IconSource = selectedBurgerMenu.SelectedIconSource;
                            // Either connect page is replaced by the default connect target before
                            // broadcasting.
                            Type targetType = selectedBurgerMenu.TargetType;
                            if (IsConnectType(selectedBurgerMenu.TargetType))
                            {
                                targetType = GetDefaultConnectTargetType();
                            }
                            // The page type travels as the message sender, with IsConnected as the
                            // argument.
                            MessagingCenter.Send<object, bool>(targetType, "BURGER_MENU_ITEM_CLICKED", IsConnected);
                        }
                        else
                        {
                            selected.TextColor = (Color)Application.Current.Resources["DarkGreyColor"];
                            selected.TintColor = Color.Transparent;
                            selected.IconSource = selected.NormalIconSource;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "UpdateBurgerMenuItemClicked");
            }
        }

        /// <summary>
        /// Method to set diagnosis on wizard close
        /// </summary>
        public void SetDiagnosisOnClosingWizard(i500CommissioningSequencer obj)
        {
            // Selects Diagnosis (index 1) when the commissioning sequencer posts "State". The obj
            // argument is not used.
            SelectedBurgerMenu = burgerMenuList[1];
        }

        /// <summary>
        /// Method to reset selected menu
        /// </summary>
        public void ResetSeletcedMenu()
        {
            try
            {
                // Writes the field and bypasses the setter, so no notification, highlight or click
                // message happens. The next assignment then starts from null.
                selectedBurgerMenu = null;
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message, "ResetSeletcedMenu");
            }
        }
        #endregion

        #region Bindable Property

        /// <summary>
        /// Get-Set method for write text
        /// </summary>
        public TextType TextType
        {
            get
            {
                return textType;
            }

            set
            {
                ChangeAndNotify(ref textType, value);
            }
        }

        /// <summary>
        /// Get-Set method for connect burger image
        /// </summary>
        public ObservableCollection<BurgerMenuModel> BurgerMenuList
        {
            get
            {
                return burgerMenuList;
            }
            set
            {
                // addBurgerMenuOptions assigns through this setter after rebuilding. The other
                // methods change the collection in place.
                ChangeAndNotify(ref burgerMenuList, value);
            }
        }

        /// <summary>
        /// Get-Set method to Selected burger menu
        /// </summary>
        public BurgerMenuModel SelectedBurgerMenu
        {
            get
            {
                return selectedBurgerMenu;
            }
            set
            {
                // A reported change marks the tap as a different item for the tap handler. It then
                // highlights and broadcasts through UpdateBurgerMenuItemClicked, unless
                // SetBasicCommissioningEntry set its skip flag, which is consumed here.
                if (ChangeAndNotify(ref selectedBurgerMenu, value))
                {
                    //this is to ensure burger menu is closed if the tab selected is same as trying to click on burger menu icon
                    isTapOnDiffItem = true;
                    if (!isBasicCommissioningCloseCancelled)
                    {
                        UpdateBurgerMenuItemClicked();
                    }
                    isBasicCommissioningCloseCancelled = false;
                }
            }
        }

        /// <summary>
        /// Gets or sets the burger menu tap command
        /// </summary>
        public ICommand BurgerMenuImageTapCommand
        {
            get
            {
                return burgerMenuImageTapCommand;
            }
            set
            {
                ChangeAndNotify(ref burgerMenuImageTapCommand, value);
            }
        }
        /// <summary>
        /// Icon file name bound to the phone button. It is set once in the navigation constructor.
        /// </summary>
        public string ImagePhoneSource
        {
            get
            {
                return imagePhoneSource;
            }
            set
            {
                ChangeAndNotify(ref imagePhoneSource, value);
            }
        }
        /// <summary>
        /// HTML drive details, written by ShowDriveDetails and cleared on disconnect. They are
        /// shown with the Html text type.
        /// </summary>
        public string DriveDescription
        {
            get
            {
                return driveDescription;
            }
            set
            {
                ChangeAndNotify(ref driveDescription, value);
            }
        }
        /// <summary>
        /// Check whether if the drive is i7xx 
        /// </summary>
        public string ProductTypeCheck
        {
            get
            {
                return productTypeCheck;
            }
            set
            {
                ChangeAndNotify(ref productTypeCheck, value);
            }
        }
        /// <summary>
        /// Show mail image source
        /// </summary>
        public string ImageMailSource
        {
            get
            {
                return imageMailSource;
            }
            set
            {
                ChangeAndNotify(ref imageMailSource, value);
            }
        }

        /// <summary>
        /// Show enable controller image source
        /// </summary>
        public string ImageEnableControllerSource
        {
            get
            {
                return imageEnableControllerSource;
            }
            set
            {
                ChangeAndNotify(ref imageEnableControllerSource, value);
            }
        }

        /// <summary>
        /// Show inhibit controller image source
        /// </summary>
        public string ImageInhibitControllerSource
        {
            get
            {
                return imageInhibitControllerSource;
            }
            set
            {
                ChangeAndNotify(ref imageInhibitControllerSource, value);
            }
        }

        /// <summary>
        /// Show login logout image source
        /// </summary>
        public string ImageLoginLogoutSource
        {
            get
            {
                return imageLoginLogoutSource;
            }
            set
            {
                ChangeAndNotify(ref imageLoginLogoutSource, value);
            }
        }

        /// <summary>
        /// Show reset image source
        /// </summary>
        public string ImageResetSource
        {
            get
            {
                return imageResetSource;
            }
            set
            {
                ChangeAndNotify(ref imageResetSource, value);
            }
        }

        /// <summary>
        /// Show setting image source
        /// </summary>
        public string ImageSettingSource
        {
            get
            {
                return imageSettingSource;
            }
            set
            {
                ChangeAndNotify(ref imageSettingSource, value);
            }
        }

        /// <summary>
        /// Gets or sets a boolean to check if connected
        /// </summary>
        public bool IsConnected
        {
            // Set by the connection handler, and sent with every click message from
            // UpdateBurgerMenuItemClicked. OnSimulationClicked writes the field directly, so that
            // change raises no notification.
            get
            {
                return isConnected;
            }
            set
            {
                ChangeAndNotify(ref isConnected, value);
            }
        }


        /// <summary>
        /// Bound enabled state of the phone button. See MakeCall for when it goes false and returns
        /// to true.
        /// </summary>
        public bool PhoneEnabled
        {
            get
            {
                return phoneEnabled;
            }
            set
            {
                ChangeAndNotify(ref phoneEnabled, value);
            }
        }
        /// <summary>
        /// Show enable controller enability
        /// </summary>
        public bool EnableControllerEnability
        {
            get
            {
                return enableControllerEnability;
            }
            set
            {
                ChangeAndNotify(ref enableControllerEnability, value);
            }
        }

        /// <summary>
        /// Show enable controller visibility
        /// </summary>
        public bool EnableControllerVisibility
        {
            get
            {
                return enableControllerVisibility;
            }
            set
            {
                ChangeAndNotify(ref enableControllerVisibility, value);
            }
        }

        /// <summary>
        /// Show enable controller opacity value
        /// </summary>
        public double EnableControllerOpacity
        {
            get
            {
                return enableControllerOpacity;
            }
            set
            {
                ChangeAndNotify(ref enableControllerOpacity, value);
            }
        }

        /// <summary>
        /// Show inhibit controller enability
        /// </summary>
        public bool InhibitControllerEnability
        {
            get
            {
                return inhibitControllerEnability;
            }
            set
            {
                ChangeAndNotify(ref inhibitControllerEnability, value);
            }
        }

        /// <summary> 
        /// Show inhibit controller visibility
        /// </summary>
        public bool InhibitControllerVisibility
        {
            get
            {
                return inhibitControllerVisibility;
            }
            set
            {
                ChangeAndNotify(ref inhibitControllerVisibility, value);
            }
        }

        /// <summary>
        /// Show inhibit controller opacity value
        /// </summary>
        public double InhibitControllerOpacity
        {
            get
            {
                return inhibitControllerOpacity;
            }
            set
            {
                ChangeAndNotify(ref inhibitControllerOpacity, value);
            }
        }

        /// <summary>
        /// Show login logout enability
        /// </summary>
        public bool LoginLogoutEnability
        {
            get
            {
                return loginLogoutEnability;
            }
            set
            {
                ChangeAndNotify(ref loginLogoutEnability, value);
            }
        }

        /// <summary>
        /// Show login logout visibility
        /// </summary>
        public bool LoginLogoutVisibility
        {
            get
            {
                return loginLogoutVisibility;
            }
            set
            {
                ChangeAndNotify(ref loginLogoutVisibility, value);
            }
        }

        /// <summary>
        /// Show login logout opacity value
        /// </summary>
        public double LoginLogoutOpacity
        {
            get
            {
                return loginLogoutOpacity;
            }
            set
            {
                ChangeAndNotify(ref loginLogoutOpacity, value);
            }
        }

        /// <summary>
        /// Show reset enability
        /// </summary>
        public bool ResetEnability
        {
            get
            {
                return resetEnability;
            }
            set
            {
                ChangeAndNotify(ref resetEnability, value);
            }
        }

        /// <summary>
        /// Show reset visibility
        /// </summary>
        public bool ResetVisibility
        {
            get
            {
                return resetVisibility;
            }
            set
            {
                ChangeAndNotify(ref resetVisibility, value);
            }
        }

        /// <summary>
        /// Show reset opacity value
        /// </summary>
        public double ResetOpacity
        {
            get
            {
                return resetOpacity;
            }
            set
            {
                ChangeAndNotify(ref resetOpacity, value);
            }
        }

        /// <summary>
        /// BurgerMenuListHeight property used for displaying burger menu based on number of options
        /// </summary>
        public int BurgerMenuListHeight
        {
            get
            {
                // Backed by burgerMenuHeight, which starts at 180, the height of four rows at 45
                // each.
                return burgerMenuHeight;
            }
            set
            {
                ChangeAndNotify(ref burgerMenuHeight, value);
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public BurgerMenuViewModel()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public BurgerMenuViewModel(INavigation navigation)
        {
            this.navigation = navigation;
            // Builds the two-entry menu and registers the connection, description, simulation and
            // connect-view subscriptions.
            InitBurgerMenuData();

            // Command wraps the async void handler, so Execute returns as soon as the handler
            // reaches its first await.
            burgerMenuImageTapCommand = new Command(OnBurgerMenuImageTapCommand);

            ImagePhoneSource = "ic_phone.png";
            ImageMailSource = "ic_mail.png";
            ImageSettingSource = "ic_setting.png";
            ImageEnableControllerSource = "ic_enable_controller.png";
            ImageInhibitControllerSource = "ic_inhibit_controller.png";
            ImageLoginLogoutSource = "ic_login_logout.png";
            ImageResetSource = "ic_reset.png";
            // The Html text type matches the <br> and <b> markup that ShowDriveDetails builds.
            TextType = TextType.Html;

            // These subscriptions exist only with this constructor. The parameterless one
            // registers nothing and leaves the list, the command and the navigation null.
            MessagingCenter.Subscribe<object>(this, "SET_TRANSFER_SCREEN", (obj) =>
            {
                SetTransferScreen(obj);
            });
            MessagingCenter.Subscribe<i500CommissioningSequencer>(this, "State", (obj) =>
            {
                // A "State" message from the commissioning sequencer moves the selection to
                // Diagnosis.
                SetDiagnosisOnClosingWizard(obj);
            });
            MessagingCenter.Subscribe<BurgerMenuMasterViewModel>(this, "Set Basic Commissioning Entry", (obj) =>
            {
                // The sender is ignored and null is passed, because SetBasicCommissioningEntry
                // works only from the current list and selection.
                SetBasicCommissioningEntry(null);
            });
        }

        #endregion
    }
}
