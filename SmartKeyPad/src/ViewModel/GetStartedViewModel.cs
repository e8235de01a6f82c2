/*
 * Backs the first-start information page by exposing localized label texts and two commands.
 * Constructing it with a page and navigation loads every text once through InitUI and resets the
 * "don't show info page" preference to off. The option icon command toggles ImageResetPin, whose
 * setter writes the same value into AppPreferencesData.DontShowInfoPage. The start command
 * replaces the application's main page with a burger-menu layout whose detail starts at the drive
 * discovery page.
 */
using SmartKeyPad.Common;
using SmartKeyPad.Model;
using SmartKeyPad.UI;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SmartKeyPad.ViewModel
{
    public class GetStartedViewModel : SmartKeyPadBaseModel
    {
        #region Filed Members
        private INavigation navigation;
        private GetStartedPage thisPage;

        private ICommand commandButtonInfoPageStartClicked;
        private ICommand optionIconClicked;

        /// <summary>
        /// Backing state for the "don't show again" check image; every change made through the
        /// property is mirrored into the stored preference.
        /// </summary>
        private bool imageResetPin;
        
        private string keypadFunctionalityText;

        private string textSerialNo1;
        private string textValueNo1;
        private string textSerialNo2;
        private string textValueNo2;
        private string textSerialNo3;
        private string textValueNo3;
        private string textDashboard;
        private string textHistory;
        private string textFieldbus;
        private string textIO;
        private string textProcessController;
        private string textMonitoringCounter;
        private string textAdditionalFunctionality;
        private string textParameter;
        private string textTransferOfParametersets;
        private string textContact;
        private string textEtc;
        private string textDontShowAgain;

        private string buttonInfoPageStart;
        private string viewTitle;
        #endregion

        #region Constructors
        /// <summary>
        /// Leaves the commands, navigation and all texts null, because InitUI is not run; only the
        /// two-argument constructor prepares the page.
        /// </summary>
        public GetStartedViewModel()
        {
        }

        public GetStartedViewModel(GetStartedPage thisObj, INavigation navigation)
        {
            this.navigation = navigation;
            this.thisPage = thisObj;

            // The start command is stored in its field directly, so it raises no change
            // notification. The option command is assigned through its property setter, which
            // calls ChangeAndNotify.
            this.commandButtonInfoPageStartClicked = new Command(onCommandButtonInfoPageStartClicked);
            this.OptionIconClicked = new Command(onOptionIconClicked);

            InitUI();
        }
        #endregion

        #region Properties
        public ICommand CommandButtonInfoPageStartClicked
        {
            get
            {
                return this.commandButtonInfoPageStartClicked;
            }
            set
            {
                // The equality check skips ChangeAndNotify when the same command instance is
                // assigned again.
                if (this.commandButtonInfoPageStartClicked != value)
                {
                    ChangeAndNotify(ref commandButtonInfoPageStartClicked, value, nameof(CommandButtonInfoPageStartClicked));
                }
            }
        }

        public ICommand OptionIconClicked
        {
            get
            {
                return optionIconClicked;
            }
            set
            {
                if (this.optionIconClicked != value)
                {
                    ChangeAndNotify(ref this.optionIconClicked, value, "OptionIconClicked");
                }
            }
        }

        public bool ImageResetPin
        {
            get
            {
                return imageResetPin;
            }
            set
            {
                // The preference is written after the field changes, so DontShowInfoPage always
                // matches the new flag: true sets it and false clears it.
                ChangeAndNotify(ref imageResetPin, value, "ImageResetPin");

                if (ImageResetPin)
                {
                    AppPreferencesData.DontShowInfoPage = true;
                }
                else
                {
                    AppPreferencesData.DontShowInfoPage = false;
                }
            }
        }

        /// <summary>
        /// The text properties below have getters only. Their values are filled once in InitUI by
        /// writing the backing fields, so no change notification is raised, and a later change to a
        /// field would not reach a bound view.
        /// </summary>
        public string KeypadFunctionalityText
        {
            get
            {
                return keypadFunctionalityText;
            }
        }

        public string TextSerialNo1
        {
            get
            {
                return textSerialNo1;
            }
        }

        public string TextValueNo1
        {
            get
            {
                return textValueNo1;
            }
        }

        public string TextSerialNo2
        {
            get
            {
                return textSerialNo2;
            }
        }

        public string TextValueNo2
        {
            get
            {
                return textValueNo2;
            }
        }

        public string TextSerialNo3
        {
            get
            {
                return textSerialNo3;
            }
        }

        public string TextValueNo3
        {
            get
            {
                return textValueNo3;
            }
        }

        public string TextDashboard
        {
            get
            {
                return textDashboard;
            }
        }

        public string TextHistory
        {
            get
            {
                return textHistory;
            }
        }

        public string TextFieldbus
        {
            get
            {
                return textFieldbus;
            }
        }

        public string TextIO
        {
            get
            {
                return textIO;
            }
        }

        public string TextProcessController
        {
            get
            {
                return textProcessController;
            }
        }

        public string TextMonitoringCounter
        {
            get
            {
                return textMonitoringCounter;
            }
        }

        public string TextAdditionalFunctionality
        {
            get
            {
                return textAdditionalFunctionality;
            }
        }

        public string TextParameter
        {
            get
            {
                return textParameter;
            }
        }

        public string TextTransferOfParametersets
        {
            get
            {
                return textTransferOfParametersets;
            }
        }

        public string TextContact
        {
            get
            {
                return textContact;
            }
        }

        public string TextEtc
        {
            get
            {
                return textEtc;
            }
        }
        public string TextDontShowAgain
        {
            get
            {
                return textDontShowAgain;
            }
        }

        public string ButtonInfoPageStart
        {
            get
            {
                return buttonInfoPageStart;
            }
        }

        public string ViewTitle
        {
            get
            {
                return viewTitle;
            }
        }
        #endregion

        #region Private Method
        private void InitUI()
        {
            // Each label gets its string from LocalisedString. This runs from the constructor, so
            // the texts are in place as soon as the object exists.
            viewTitle = LocalisedString.TXT_TITLE_SMART_KEYPAD;
            buttonInfoPageStart = LocalisedString.TXT_START;
            keypadFunctionalityText = LocalisedString.TXT_KEYPAD_FUNCTIONALITY;
            textSerialNo1 = LocalisedString.TXT_SR_NO_1;
            textValueNo1 = LocalisedString.TXT_SWITCH_ON_WLAN;
            textSerialNo2 = LocalisedString.TXT_SR_NO_2;
            textValueNo2 = LocalisedString.TXT_START_SMARTKEYPAD_APP;
            textSerialNo3 = LocalisedString.TXT_SR_NO_3;
            textValueNo3 = LocalisedString.TXT_SELECT_ONE_FROM_FOUND_DEVICES;
            textDashboard = LocalisedString.TXT_DASHBOARD;
            textHistory = LocalisedString.TXT_HISTORY;
            textFieldbus = LocalisedString.TXT_FIELDBUS;
            textIO = LocalisedString.TXT_IO;
            textProcessController = LocalisedString.TXT_PROCESS_CONTROLLER;
            textMonitoringCounter = LocalisedString.TXT_MONITORING_COUNTER;
            textAdditionalFunctionality = LocalisedString.TXT_ADDITIONAL_FUNCTIONS;
            textParameter = LocalisedString.TXT_PARAMETER_LIST;
            textTransferOfParametersets = LocalisedString.TXT_TRANSFER_OF_PARAMETERSETS;
            textContact = LocalisedString.TXT_CONTACT_TO_LANROVEL;
            textEtc = LocalisedString.TXT_ETC;            
            textDontShowAgain = LocalisedString.TXT_DO_NOT_SHOW_AGAIN;

            // Each time the page is built, the preference is reset to false and the check flag is
            // cleared through its field, without a notification. The page therefore starts
            // unchecked even if "don't show again" was chosen before.
            AppPreferencesData.DontShowInfoPage = false;
            imageResetPin = false;
        }

        private void onOptionIconClicked(object sender)
        {
            // Flips the flag through the property, so its setter already updates the preference,
            // and the block after it writes the same value again. Example: from false, the flag
            // becomes true and DontShowInfoPage is set to true.
            if (!ImageResetPin)
            {
                ImageResetPin = true;
            }
            else
            {
                ImageResetPin = false;
            }

            if (ImageResetPin)
            {
                AppPreferencesData.DontShowInfoPage = true;
            }
            else
            {
                AppPreferencesData.DontShowInfoPage = false;
            }
        }

        private void onCommandButtonInfoPageStartClicked(object sender)
        {
            // A new burger menu page replaces the one held in App.BurgerMenuMasterPage. Its Detail
            // becomes a navigation page that the registered IViewService builds for
            // DriveDiscoveryPage, with two colours passed as hex strings.
            App.BurgerMenuMasterPage = new BurgerMenuMasterPage();
            var newNavigation = DependencyService.Get<BusinessLayer.ServiceLayer.IViewService>().CreateNavigationPage(typeof(DriveDiscoveryPage), Color.FromHex("#dddddd"), Color.FromHex("#33b5e5"));

            App.BurgerMenuMasterPage.Detail = newNavigation;
            // Setting MainPage swaps the whole root of the app, so the info page and its
            // navigation stack are left behind and cannot be reached with back navigation.
            Application.Current.MainPage = new NavigationPage(App.BurgerMenuMasterPage);
        }
        #endregion
    }
}
