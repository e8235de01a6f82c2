/*
 * Backs a modal page that edits a text or IPv4-address drive parameter. Assigning
 * ParameterSetTextModel copies the model's texts and picks a keyboard, and every InputText
 * assignment passes through GetValidValue, which can reject the new text and updates IsValid and
 * the info-text flag. AcceptCommand runs OnAccept, which goes through SetValueToDrive and
 * AcceptButtonClicked to CallSetValue. CallSetValue writes the trimmed text via the model and then
 * either closes the page or shows a failure alert. The isFirst flag blocks repeated accepts until
 * a rejection or failure path rearms it.
 */
using Acr.UserDialogs;
using SmartKeyPad.Model;
using SmartKeyPad.Model.Parser;
using SmartKeyPad.Service;
using SmartKeyPad.Util;
using SmartKeyPad.Utility;
using SocketLibrary;
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SmartKeyPad.ViewModel
{
    public class ParameterSetTextViewModel : SmartKeyPadBaseModel
    {
        private INavigation navigation;
        private ParameterSetTextModel parameterSetTextModel;
        /// <summary>
        /// Accept guard: true means an accept may start. OnAccept clears it and each rejection or
        /// failure path sets it back, while a successful write leaves it false as the page closes.
        /// </summary>
        private bool isFirst;
        private string buttonTitle;
        private string infoText;
        private bool isInfoTextVisible;
        private string palceholderText;
        private string inputText;
        private string labelHex;
        private string title;
        private bool isValid = true;
        private Keyboard keyBoardType;
        
        public ParameterSetTextModel ParameterSetTextModel
        {
            get => parameterSetTextModel;
            set
            {
                // Stored before the other assignments because the InputText setter reads ParamType
                // and ParameterAddress from this model.
                parameterSetTextModel = value;
                Title = parameterSetTextModel.Title;
                LabelHex = parameterSetTextModel.LabelHex;
                InputText = parameterSetTextModel.InputText;
                PalceholderText = parameterSetTextModel.PalceholderText;
                InfoText = parameterSetTextModel.InfoText;
                ButtonTitle = parameterSetTextModel.ButtonTitle;
                IsInfoTextVisible = parameterSetTextModel.IsInfoTextVisible;
                if (parameterSetTextModel.ParamType == ParameterTypes.IPv4Address)
                {
                    // IPv4 input uses the numeric keyboard on iOS and the telephone keyboard on
                    // other platforms.
                    KeyBoardType = Device.RuntimePlatform == "iOS" ? Keyboard.Numeric : Keyboard.Telephone;
                }
                else
                {
                    KeyBoardType = Keyboard.Default;
                }
            }
        }
        
        public string ButtonTitle
        {
            get { return buttonTitle; }
            set
            {
                ChangeAndNotify(ref buttonTitle, value, nameof(ButtonTitle));
            }
        }
        public string InfoText
        {
            get { return infoText; }
            set
            {
                ChangeAndNotify(ref infoText, value, nameof(InfoText));
            }
        }
        public bool IsInfoTextVisible { get => isInfoTextVisible;
            set
            {
                ChangeAndNotify(ref isInfoTextVisible, value, nameof(IsInfoTextVisible));
            }
        }
        public string PalceholderText
        {
            get { return palceholderText; }
            set
            {
                ChangeAndNotify(ref palceholderText, value, nameof(PalceholderText));
            }
        }

        public string InputText 
        { 
            get => inputText;
            set
            {
                // The stored text is whatever GetValidValue returns, which is the previous text
                // when the new one is rejected.
                ChangeAndNotify(ref inputText, GetValidValue(value), "InputText");
            }
        }

        public string LabelHex { get => labelHex;
            set
            {
                ChangeAndNotify(ref labelHex, value, nameof(LabelHex));
            }
        }
        public string Title
        {
            get { return title; }
            set
            {
                ChangeAndNotify(ref title, value, nameof(Title));
            }
        }
        public Keyboard KeyBoardType
        {
            get { return keyBoardType; }
            set
            {
                ChangeAndNotify(ref keyBoardType, value, nameof(KeyBoardType));
            }
        }
        public bool IsValid { get => isValid;
            set {
                ChangeAndNotify(ref isValid, value, nameof(IsValid));
            }
        }
        public ICommand BackCommand { get; }
        public ICommand AcceptCommand { get; }
        
        public ParameterSetTextViewModel(INavigation navigation, ParameterSetTextModel dataModel)
        {
            this.navigation = navigation;
            BackCommand = new Command(OnBack);
            AcceptCommand = new Command(OnAccept);
            ParameterSetTextModel = dataModel;
            // Set after the model is assigned, arming the first accept.
            isFirst = true;
        }
        public Task<bool> AcceptButtonClicked()
        {
            try
            {
                // CallSetValue is async, so exceptions inside it are carried by the returned task
                // and surface where it is awaited, not in this catch.
                return CallSetValue();
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
            return null;
        }
        private void OnBack()
        {
            navigation.PopModalAsync();
        }
        private void OnDisappearing()
        {

        }
        private async void OnAccept()
        {
            // Ignores taps while an accept is already running or has succeeded.
            if(!isFirst)
            {
                return;
            }
            isFirst = false;
            if (isValid)
            {
                await SetValueToDrive();
                // Runs after the write attempt whenever isValid held, whether or not the drive
                // accepted the value.
                if (ApplicationUtility.IsGDCFileOptionSelected)
                {
                    TransferService.TransferServiceSharedInstance.SaveParametersinExistingGDCFile();
                }
            }
            else
            {
                isFirst = true;
            }
        }
        private async Task SetValueToDrive()
        {
            // IPv4 values are rechecked in full; other values only need to fit AttrByteLength,
            // counted in characters of the untrimmed text.
            if(ParameterSetTextModel.ParamType == ParameterTypes.IPv4Address)
            {
                if (IsIPAddressValid(InputText))
                {
                    await AcceptButtonClicked();
                }
                else
                {
                    isFirst = true;
                }
            }
            else if(ParameterSetTextModel.AttrByteLength >= InputText.Length)
            {
                await AcceptButtonClicked();
            }
            else
            {
                isFirst = true;
            }
        }
        private bool IsIPAddressValid(string ipAddress)
        {
            var spearator = '.';
            // German cultures type the address with commas, e.g. "192,168,0,1".
            if(CultureInfo.CurrentCulture.Name.StartsWith("de", StringComparison.CurrentCultureIgnoreCase))
            {
                spearator = ',';
            }
            // Exactly four parts are required: with the dot separator, "10.0.1" gives three and
            // fails.
            if(ipAddress.Split(spearator).Length != 4)
            {
                return false;
            }
            ipAddress = ipAddress.Replace(',', '.');
            return SocketLibrary.Utility.IsIPValid(ipAddress);
        }
        private void OnUpdateSetTextValuePage(DriveService sender, ParameterSetTextModel value)
        {
            ParameterSetTextModel = value;
        }

        private async Task<bool> CallSetValue()
        {            
            // The trimmed text is written back into the model, which performs the drive write.
            ParameterSetTextModel.InputText = InputText.Trim();
            var isValueSave =  await ParameterSetTextModel.SetParameterValueToDrive();
            if (isValueSave == true)
            {
                ApplicationUtility.IsParameterChanged = true;
                await navigation.PopModalAsync();
            }
            else if(DriveService.DriveServiceInstance.ConnectedDrive == null)
            {
                // With no connected drive, two modal pages are popped without awaiting: this one
                // and the one beneath it.
                navigation.PopModalAsync();
                navigation.PopModalAsync();
            }
            else
            {
                // The alert runs on the main thread, and isFirst is rearmed only after the user
                // dismisses it, so no second accept can start while it is shown.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await UserDialogs.Instance.AlertAsync(LocalisedString.TXT_PARAMETER_SET_VALUE_FAILUAR, null, LocalisedString.TXT_OK_CAMEL_CASE);
                    isFirst = true;
                });
                
            }
            return isValueSave;
        }
        private string GetValidValue(string value)
        {
            var validValue = value;
            // Null, empty or whitespace-only text is returned unchanged and leaves IsValid and
            // IsInfoTextVisible as they were.
            if (!string.IsNullOrWhiteSpace(validValue))
            {
                // Matches any character other than the digits and the culture's separator.
                var numberRegex = "[^0-9.]";
                if (CultureInfo.CurrentCulture.Name.StartsWith("de", StringComparison.CurrentCultureIgnoreCase))
                {
                    numberRegex = "[^0-9,]";
                }
                if (ParameterSetTextModel.ParamType == ParameterTypes.IPv4Address)
                {
                    // Text with any other character is rejected by keeping the previous inputText;
                    // in an English culture, "192.168.a" leaves the old text in place.
                    if (Regex.IsMatch(value, numberRegex))
                    {
                        validValue = inputText;
                    }
                    IsValid = IsIPAddressValid(validValue);
                }
                else
                {
                    // Letters, digits, hyphen and underscore only; this decides whether the info
                    // text shows and does not reject input.
                    var stringRegex = "^[-a-zA-Z0-9_]+$";
                
                    if (!string.IsNullOrEmpty(ParameterSetTextModel.ParameterAddress) && ParameterSetTextModel.ParameterAddress.Equals("2381:4"))
                    {
                        //text must be validated, information popup must be shown when invalide char is entered
                        IsInfoTextVisible = !Regex.IsMatch(value, stringRegex);
                    }
                    else
                    {
                        IsInfoTextVisible = false;
                    }
                    // Valid when the character count does not exceed AttrByteLength; longer text
                    // is still stored, but OnAccept will not write it.
                    IsValid = ParameterSetTextModel.AttrByteLength >= value.Length;
                }
            }            
            return validValue;
        }
    }
}
