/*
 * Backs the modal page that edits one text setting such as a service phone number, mail address,
 * mail sender name, mail callback number or package server address. The constructor loads a
 * SettingsEditDetailsModel for the given Setting, mirrors its label text, title and edit/write
 * flags, and picks the keyboard and placeholder from the setting's label. The edit icon switches
 * the page into write mode, and Accept stores the entered text into the AppPreferencesData member
 * chosen by the title, sends UPDATE_SETTINGS_PAGE so the settings list rebuilds, and closes the
 * modal.
 */
using System.Windows.Input;
using SmartKeyPad.Common;
using SmartKeyPad.Model;
using Xamarin.Forms;

namespace SmartKeyPad.ViewModel
{
    public class SettingsEditDetailsViewModel : SmartKeyPadBaseModel
    {
        private Xamarin.Forms.INavigation navigation;

        private Keyboard keyboardType;

        /// <summary>
        /// True until a save goes through, so repeated Accept taps write, broadcast and pop at most
        /// once for the branches that clear it.
        /// </summary>
        private bool isFirst;

        private SettingsEditDetailsModel settingsEditDetailsModel;

        public SettingsEditDetailsModel SettingsEditDetailsModel
        {
            get
            {
                return this.settingsEditDetailsModel;
            }

            set
            {               
                // Copies the model's values at assignment time; later changes inside the model are
                // not mirrored until the property is assigned again.
                this.settingsEditDetailsModel = value;
                this.LabelText = this.settingsEditDetailsModel.LabelText;
                this.Title = this.settingsEditDetailsModel.Title;
                this.IsEdit = this.settingsEditDetailsModel.IsEdit;
                this.IsWrite = this.settingsEditDetailsModel.IsWrite;
            }
        }

        private bool isWrite;

        public bool IsWrite
        {
            get
            {
                return this.isWrite;
            }

            set
            {
                this.ChangeAndNotify(ref this.isWrite, value);
                this.isWrite = value;                
            }
        }

        private bool isEdit;

        public bool IsEdit
        {
            get
            {
                return this.isEdit;
            }

            set
            {
                this.ChangeAndNotify(ref this.isEdit, value);
                this.isEdit = value;
            }
        }

        private string title;

        public string Title
        {
            get
            {
                return this.title;
            }

            set
            {
                this.ChangeAndNotify(ref this.title, value);
                this.title = value;
            }
        }

        private string labelText;

        public string LabelText
        {
            get
            {
                return this.labelText;
            }

            set
            {
                this.ChangeAndNotify(ref this.labelText, value);
                this.labelText = value;
            }
        }

        /// <summary>
        /// Starts empty and is set in the constructor by SetPlaceHodlerText.
        /// </summary>
        private string placeholderText = string.Empty;
        public string PlaceHolderText
        {
            get
            {
                return this.placeholderText;
            }
            set
            {
                this.ChangeAndNotify(ref this.placeholderText, value);
            }
        }

        private ICommand commandAcceptButtonClicked;

        public ICommand CommandAcceptButtonClicked
        {
            get
            {
                return this.commandAcceptButtonClicked;
            }
            set
            {
                if (this.commandAcceptButtonClicked != value)
                {
                    this.ChangeAndNotify(ref this.commandAcceptButtonClicked, value);
                    this.commandAcceptButtonClicked = value;
                }
            }
        }

        private ICommand editImageTapCommand;

        public ICommand EditImageTapCommand
        {
            get
            {
                return this.editImageTapCommand;
            }
            set
            {
                if (this.editImageTapCommand != value)
                {
                    this.ChangeAndNotify(ref this.editImageTapCommand, value);
                    this.editImageTapCommand = value;
                }
            }
        }

        public ICommand BackCommand { get; }

        public Keyboard KeyboardType
        {
            get
            {
                return this.keyboardType;
            }
            set
            {
                this.ChangeAndNotify(ref this.keyboardType, value);
            }
        }

        public SettingsEditDetailsViewModel(Xamarin.Forms.INavigation navigation, Setting setting)
        {
            this.navigation = navigation;
            this.SettingsEditDetailsModel = new SettingsEditDetailsModel(setting);
            this.SettingsEditDetailsModel.SetData();
            // Reassigning the same instance after SetData runs the setter again so the copied
            // label, title and flags hold the loaded data rather than the values before SetData.
            this.SettingsEditDetailsModel = settingsEditDetailsModel;
            this.CommandAcceptButtonClicked = new Command(OnCommandAcceptButtonClicked);
            this.EditImageTapCommand = new Command(OnEditImageTapCommand);
            this.BackCommand = new Command(OnBack);
            // Both helpers read setting.LabelText, so a null Setting or label throws here.
            SetKeyboard(setting);
            SetPlaceHodlerText(setting);
            this.isFirst = true;
        }

    
        private void OnBack()
        {
            navigation.PopModalAsync();
        }

        private void SetKeyboard(Setting setting)
        {
            // Labels outside these five leave KeyboardType at its default value.
            if (setting.LabelText.Equals(LocalisedString.TXT_SERVICE_PHONE_NUM) || setting.LabelText.Equals(LocalisedString.TXT_SERVICE_MAIL_CALLBACK_NUMBER))
            {
                KeyboardType = Keyboard.Telephone;
            }
            else if (setting.LabelText.Equals(LocalisedString.TXT_SERVICE_MAIL_ADD) || setting.LabelText.Equals(LocalisedString.TXT_SERVICE_MAIL_SENDER_NAME))
            {
                KeyboardType = Keyboard.Email;
            }
            else if (setting.LabelText.Equals(LocalisedString.TXT_PACKAGE_SERVER_ADD))
            {
                KeyboardType = Keyboard.Url;
            }
        }

        private void SetPlaceHodlerText(Setting setting)
        {
            // Only the callback number and sender name have default texts to show as placeholders;
            // every other field gets an empty placeholder.
            if (setting.LabelText.Equals(LocalisedString.TXT_SERVICE_MAIL_CALLBACK_NUMBER))
            {
                this.PlaceHolderText = LocalisedString.TXT_MAIL_CALLBACK_NUM_DEFAULT;
            }
            else if (setting.LabelText.Equals(LocalisedString.TXT_SERVICE_MAIL_SENDER_NAME))
            {
                this.PlaceHolderText = LocalisedString.TXT_MAIL_SENDERNAME_DEFAULT;
            }
            else
            {
                this.PlaceHolderText = string.Empty;
            }
        }

        private void OnEditImageTapCommand(object sender)
        {
            // Title is matched against fixed entries of AppConstants.SettingsLabelList: entry 4 is
            // paired with the callback-number default and entry 3 with the sender-name default. If
            // the field still holds that default text it is blanked, so the user types into an
            // empty field instead of editing the default.
            if (this.title.Equals(AppConstants.SettingsLabelList[4]))
            {
                if (this.LabelText == LocalisedString.TXT_MAIL_CALLBACK_NUM_DEFAULT)
                {
                    this.LabelText = string.Empty;
                }
            }
            else if (this.title.Equals(AppConstants.SettingsLabelList[3]))
            {
                if (this.LabelText == LocalisedString.TXT_MAIL_SENDERNAME_DEFAULT)
                {
                    this.LabelText = string.Empty;
                }
            }

            // Whatever the title, the tap ends in the same flag state: IsEdit false and IsWrite
            // true.
            this.IsEdit = false;
            this.IsWrite = true;
        }

        private void OnCommandAcceptButtonClicked(object sender)
        {
            if (!this.isFirst)
            {
                return;
            }

            // A non-empty value is saved under the preference chosen by the title; for example a
            // title equal to entry 2 stores LabelText in ServiceMailAddress, and any title
            // matching none of entries 1 to 4 is treated as the package server address.
            if (!string.IsNullOrEmpty(LabelText))
            {
                this.isFirst = false;
                if (this.title.Equals(AppConstants.SettingsLabelList[1]))
                {
                    AppPreferencesData.ServicePhoneNumber = LabelText;
                }
                else if (this.title.Equals(AppConstants.SettingsLabelList[2]))
                {
                    AppPreferencesData.ServiceMailAddress = LabelText;
                }
                else if (this.title.Equals(AppConstants.SettingsLabelList[3]))
                {
                    AppPreferencesData.ServiceMailSenderName = LabelText;
                }
                else if (this.title.Equals(AppConstants.SettingsLabelList[4]))
                {
                    AppPreferencesData.ServiceMailCallbackNumber = LabelText;
                }
                else
                {
                    AppPreferencesData.PackageServerAddress = this.labelText;
                    // The package server address is also pushed to the platform preference handler
                    // when one is registered, as ResetData does on reset.
                    if (DependencyService.Get<SmartKeyPad.BusinessLayer.ServiceLayer.IHandlePreference>() != null)
                        DependencyService.Get<SmartKeyPad.BusinessLayer.ServiceLayer.IHandlePreference>().PackageServerAddress = this.labelText;
                }
                // The message goes out before PopModalAsync so the settings list's handler runs
                // while it is still subscribed.
                MessagingCenter.Send(this, "UPDATE_SETTINGS_PAGE");
                navigation.PopModalAsync();
            }
            else
            {
                // An empty value removes the stored key from Application.Current.Properties only
                // for entries 4 and 3, then refreshes the list and closes; entries 1, 2 and 5 do
                // nothing and the page stays open.
                if (this.title.Equals(AppConstants.SettingsLabelList[4]))
                {
                    this.isFirst = false;
                    if (Application.Current.Properties.ContainsKey("SERVICE_MAIL_CALLBACK_NUMBER"))
                    {
                        Application.Current.Properties.Remove("SERVICE_MAIL_CALLBACK_NUMBER");
                    }
                    MessagingCenter.Send(this, "UPDATE_SETTINGS_PAGE");
                    navigation.PopModalAsync();
                }
                else if (this.title.Equals(AppConstants.SettingsLabelList[3]))
                {
                    if (Application.Current.Properties.ContainsKey("SERVICE_MAIL_SENDER_NAME"))
                    {
                        Application.Current.Properties.Remove("SERVICE_MAIL_SENDER_NAME");
                    }
                    MessagingCenter.Send(this, "UPDATE_SETTINGS_PAGE");
                    navigation.PopModalAsync();
                }
                else if (this.title.Equals(AppConstants.SettingsLabelList[1]))
                {
                }
                else if (this.title.Equals(AppConstants.SettingsLabelList[2]))
                {
                }
                else if (this.title.Equals(AppConstants.SettingsLabelList[5]))
                {
                }
                else
                {
                    // Any other title with an empty value drops back into write mode by assigning
                    // the backing fields.
                    this.isEdit = false;
                    this.isWrite = true;
                }
            }
            

        }
    }
}
