/*
 * Holds a bindable search selection among Automatic, IPaddress, Simulation and GDCFile, plus
 * bindable Wi-Fi state, SSID text, manual IP text, opacity, margin and visibility flags for a
 * view. Commands built in the constructor send taps to OnSelectCommand, which maps a string to the
 * selection, and to handlers that open the IPv4 or further-information views through IViewService
 * on the DriveDiscoveryViewModel's Navigation. The selection is also recorded by name in the
 * static lastSearchSelection, except Simulation when no Wi-Fi is available. The manual IP text is
 * loaded from AppPreferencesData at construction and reloaded whenever the "Update IPAddressText"
 * message arrives from ParameterSetIPv4Page.
 */
using System;
using System.Net.Sockets;
using System.Windows.Input;
using Acr.UserDialogs;
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Common;
using SmartKeyPad.Model;
using SmartKeyPad.Service;
using SmartKeyPad.UI;
using SmartKeyPad.Util;
using SmartKeyPad.ViewModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SmartKeyPad.PresentationLayer.ViewModel
{
    public class WifiConnectionViewModel : SmartKeyPad.Model.SmartKeyPadBaseModel
    {
        private SearchOptions currentSearchSelection;

        private string currentSSIDName = LocalisedString.TXT_WIFI;

        private WiFiState wifiStatus;

        private bool isAutomaticSearchEnable;

        private bool isIPAddressSearchEnable;

        private double setOpacityofSearchOptions;

        /// <summary>
        /// Static, so the last recorded choice is shared by every instance and survives replacing
        /// this view model; it holds an enum member name such as "IPaddress", not the enum value.
        /// </summary>
        public static string lastSearchSelection;

        private bool isFurtherInformationVisibility;

        /// <summary>
        /// The member names double as the command parameter strings matched in OnSelectCommand, so
        /// renaming one breaks that mapping.
        /// </summary>
        public enum SearchOptions
        {
            Automatic,
            IPaddress,
            Simulation,
            GDCFile
        }

        public enum WiFiState
        {
            wifiOn,
            wifiOff,
        }

        private string ipAddressText;
        private SmartKeyPad.ViewModel.DriveDiscoveryViewModel driveDiscoveryViewModel;
        private bool showSearchOptions;
        private bool isErrorLabelVisible;
        private Acr.UserDialogs.IProgressDialog progress;
        private string errorInfo = string.Empty;

        /// <summary>
        /// Thickness takes left, top, right and bottom, so the label sits 20 in from the left and
        /// 25 down from the top.
        /// </summary>
        private Thickness wifiLabelMargin = new Thickness(20, 25, 0, 0);

        public WifiConnectionViewModel(SmartKeyPad.ViewModel.DriveDiscoveryViewModel driveDiscoveryViewModel)
        {
            this.driveDiscoveryViewModel = driveDiscoveryViewModel;

            IPaddressEditCommand = new Command(OnIPaddressEditCommand);
            SelectCommand = new Command(OnSelectCommand);
            SettingsIconClickedCommand = new Command(OnSettingsIconClickedCommand);
            FurthurInfoIconClickedCommand = new Command(onFurthurInfoIconClickedCommand);

            // The preference is read once here; later changes reach this property only through the
            // message below.
            IPAddressText = AppPreferencesData.ManualIPAddress;

            // The subscriber is this instance, and only messages sent by a ParameterSetIPv4Page
            // with exactly this text trigger the reload.
            MessagingCenter.Subscribe<ParameterSetIPv4Page>(this, "Update IPAddressText", (obj) =>
            {
                IPAddressText = AppPreferencesData.ManualIPAddress;
            });
            // Two localised strings joined by two newlines, which leaves a blank line between the
            // paragraphs.
            this.ErrorInfo = LocalisedString.ERROR_TXT_OPTICALTRACKING_INFO_1 + System.Environment.NewLine + System.Environment.NewLine + LocalisedString.ERROR_TXT_OPTICALTRACKING_INFO_2;
        }


        public bool IsErrorLabelVisible
        {
            get
            {
                return isErrorLabelVisible;
            }
            set
            {
                ChangeAndNotify(ref isErrorLabelVisible, value);
            }
        }

        public string ErrorInfo
        {
            get
            {
                return errorInfo;
            }
            set
            {
                ChangeAndNotify(ref errorInfo, value);
            }
        }


   

        /// <summary>
        ///     bind wifi lable margin
        /// </summary>
        public Thickness WifiLabelMargin
        {
            get
            {
                return wifiLabelMargin;
            }
            set
            {
                ChangeAndNotify(ref wifiLabelMargin, value);
            }
        }

        public bool FurtherInformationVisibility
        {
            get
            {
                return isFurtherInformationVisibility;
            }
            set
            {
                ChangeAndNotify(ref isFurtherInformationVisibility, value);
            }
        }

        public ICommand FurthurInfoIconClickedCommand { get; }

        public bool ShowSearchOptions
        {
            get
            {
                return showSearchOptions;
            }
            set
            {
                ChangeAndNotify(ref showSearchOptions, value);
            }
        }

        public SearchOptions CurrentSearchSelection
        {
            get { return currentSearchSelection; }
            set
            {
                // The switch reads the backing field after ChangeAndNotify and runs even when the
                // same option is assigned again.
                ChangeAndNotify(ref currentSearchSelection, value);
                switch (currentSearchSelection)
                {
                    case SearchOptions.Automatic:
                        lastSearchSelection = nameof(SearchOptions.Automatic);
                        break;
                    case SearchOptions.IPaddress:
                        lastSearchSelection = nameof(SearchOptions.IPaddress);
                        break;
                    case SearchOptions.Simulation:
                        // Simulation is recorded only while IsWifiAvailable returns true;
                        // otherwise lastSearchSelection keeps its previous name even though the
                        // selection changed.
                        if (NetworkUtility.SharedInstance.IsWifiAvailable())
                        {
                            lastSearchSelection = nameof(SearchOptions.Simulation);
                        }
                        break;
                    case SearchOptions.GDCFile:
                        lastSearchSelection = nameof(SearchOptions.GDCFile);
                        break;
                }
            }
        }

        public WiFiState WifiStatus
        {
            get { return wifiStatus; }
            set { ChangeAndNotify(ref wifiStatus, value); }
        }

        public string IPAddressText
        {
            get { return ipAddressText; }
            set { ChangeAndNotify(ref ipAddressText, value); }
        }

        public string CurrentSSIDName
        {
            get { return currentSSIDName; }
            set { ChangeAndNotify(ref currentSSIDName, value); }
        }

        public bool IsAutomaticSearchEnable
        {
            get { return isAutomaticSearchEnable; }
            set { ChangeAndNotify(ref isAutomaticSearchEnable, value); }
        }

        public bool IsIPAddressSearchEnable
        {
            get { return isIPAddressSearchEnable; }
            set { ChangeAndNotify(ref isIPAddressSearchEnable, value); }
        }

        public double SetOpacityofSearchOptions
        {
            get { return setOpacityofSearchOptions; }
            set { ChangeAndNotify(ref setOpacityofSearchOptions, value); }
        }

        public ICommand IPaddressEditCommand { get; private set; }

        public ICommand SelectCommand { get; }

        public ICommand SettingsIconClickedCommand { get; }

        private async void OnIPaddressEditCommand(object sender)
        {
            // Editing the address also selects that option; lastSearchSelection is set here and
            // then set again by the setter that OnSelectCommand reaches.
            if (CurrentSearchSelection != SearchOptions.IPaddress)
            {
                lastSearchSelection = nameof(SearchOptions.IPaddress);
                // SearchOptions.IPaddress.ToString() yields "IPaddress", which matches the string
                // case in OnSelectCommand.
                OnSelectCommand(SearchOptions.IPaddress.ToString());
            }

            ParameterSetIPv4Model parameterSetIPv4Model1 = new ParameterSetIPv4Model();
            // The model is filled by SetManualIPDetails before the view is created, so the view
            // receives it already populated.
            parameterSetIPv4Model1.SetManualIPDetails();
            await DependencyService.Get<IViewService>().CreateView(ViewType.ParameterSetIPv4, this.driveDiscoveryViewModel.Navigation, parameterSetIPv4Model1);
        }

        public void OnSelectCommand(object sender)
        {
            // The cast throws for a non-string sender; a null or unmatched string falls through
            // every case and leaves the selection unchanged.
            switch ((string)sender)
            {
                case "Automatic":
                    CurrentSearchSelection = SearchOptions.Automatic;
                    break;
                case "IPaddress":
                    CurrentSearchSelection = SearchOptions.IPaddress;
                    break;
                case "Simulation":
                    CurrentSearchSelection = SearchOptions.Simulation;
                    break;
                case "GDCFile":
                    CurrentSearchSelection = SearchOptions.GDCFile;
                    break;
            }
        }

        private void OnSettingsIconClickedCommand(object sender)
        {
            // The work is done by whichever IWifiSettings implementation DependencyService
            // resolves for the platform.
            DependencyService.Get<IWifiSettings>().GetControlOnWifiSettings();
        }

        async void onFurthurInfoIconClickedCommand(object sender)
        {
            // No model is passed, so the FurtherInformation view is created with null.
            await DependencyService.Get<IViewService>().CreateView(ViewType.FurtherInformation, this.driveDiscoveryViewModel.Navigation, null);
        }
    }
}
