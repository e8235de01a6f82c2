/*
 * Runs a modal page where the user types a numeric code of up to four digits and presses a button
 * to write it to the connected drive. The entry setter filters input through GetValidValue. The
 * button handler writes the code through WriteValueToDevice, which stores the outcome in
 * isValueWritten for the handler to read once the await finishes. The handler compares the drive's
 * write-protection state before and after the write and records an unchanged state as a failed
 * attempt in a stored preference. Once that count reaches 10, the button only closes the page.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using SmartKeyPad.Common;
using SmartKeyPad.Model;
using static SmartKeyPad.Service.DriveService;
using SmartKeyPad.Util;
using Xamarin.Forms;
using System.Text.RegularExpressions;

namespace SmartKeyPad.ViewModel
{
    public class LoginLogoutViewModel : SmartKeyPadBaseModel
    {
        #region Properties
        private INavigation navigation;
        private LoginLogoutModel loginLogoutModel;
        private ICommand commandButtonLoginLogoutClicked;
        private string entryTextValue;
        /// <summary>
        /// Set by WriteValueToDevice from the drive's write result and read by the button handler.
        /// If the write throws, it keeps its previous value.
        /// </summary>
        private bool isValueWritten;
        private bool isWrite;

        /// <summary>
        /// Starts true in the navigation constructor and is cleared by the first press that has a
        /// non-empty entry, so every later press on this instance is ignored.
        /// </summary>
        private bool isFirst;
        private string viewTitle;
        private string labelWriteAccess;
        private string buttonLoginLogoutAccept;
        #endregion

        #region Public Methods
        /// <summary>
        /// Leaves navigation, the commands and the label texts unset; only the INavigation
        /// constructor wires the page up.
        /// </summary>
        public LoginLogoutViewModel()
        {
        }
        public LoginLogoutViewModel(INavigation navigation)
        {
            //Entity binding
            this.navigation = navigation;
            commandButtonLoginLogoutClicked = new Command(OnCommandButtonLoginLogoutClicked);
            BackCommand = new Command(OnBack);
            AppearingCommand = new Command(OnAppearing);
            loginLogoutModel = new LoginLogoutModel();
            // SetData must run before the title, label and button texts are copied from the model
            // into the bindable properties below.
            loginLogoutModel.SetData();
            ViewTitle = loginLogoutModel.ViewTitle;
            LabelWriteAccess = loginLogoutModel.LabelWriteAccess;
            ButtonLoginLogoutAccept = loginLogoutModel.ButtonLoginLogoutAccept;
            isFirst = true;
        }

        public ICommand BackCommand { get; }
        public ICommand AppearingCommand { get; }
        public string EntryTextValue
        {
            get
            {
                return entryTextValue;
            }
            set
            {
                // The filtered result is kept only when the raw new value is null or at most four
                // characters long. For example, with "12" stored, "12a" keeps "12" and "12345" is
                // dropped, leaving "12".
                var result = GetValidValue(entryTextValue, value);
                if ((value != null && value.Length <= 4) || value == null)
                {
                    entryTextValue = result;
                }
                // The change is announced even when the value was rejected, so the view re-reads
                // the stored text and discards the rejected input.
                NotifyPropertyChanged("EntryTextValue");
            }
        }

        public string ViewTitle
        {
            get { return this.viewTitle; }
            set
            {
                if (this.viewTitle != value)
                {
                    this.ChangeAndNotify(ref this.viewTitle, value);
                }
            }
        }

        public string LabelWriteAccess
        {
            get { return this.labelWriteAccess; }
            set
            {
                if (this.labelWriteAccess != value)
                {
                    this.ChangeAndNotify(ref this.labelWriteAccess, value);
                }
            }
        }

        public string ButtonLoginLogoutAccept
        {
            get { return this.buttonLoginLogoutAccept; }
            set
            {
                if (this.buttonLoginLogoutAccept != value)
                {
                    this.ChangeAndNotify(ref this.buttonLoginLogoutAccept, value);
                }
            }
        }

        public ICommand CommandButtonLoginLogoutClicked
        {
            get { return this.commandButtonLoginLogoutClicked; }
            set
            {
                if (this.commandButtonLoginLogoutClicked != value)
                {
                    this.ChangeAndNotify(ref this.commandButtonLoginLogoutClicked, value);
                }
            }
        }
        public bool IsWrite
        {
            get
            {
                return this.isWrite;
            }
            set
            {
                this.ChangeAndNotify(ref this.isWrite, value);
            }
        }
        #endregion

        #region Private Methods
        private void OnBack()
        {
            navigation.PopModalAsync();
        }
        private void OnAppearing()
        {
            // Re-enables write mode every time the page appears.
            IsWrite = true;
        }
        /// <summary>
        /// Returns the new value when it is blank or contains only digits. Otherwise it returns the
        /// old value, or "" when the old value is blank. For example, old "7" and new "7x" give
        /// "7", and old null and new "x" give "".
        /// </summary>
        string GetValidValue(string oldValue, string newValue)
        {
            var value = newValue;
            if (!string.IsNullOrWhiteSpace(newValue) && Regex.IsMatch(newValue, @"[^0-9]"))
            {
                value = !string.IsNullOrWhiteSpace(oldValue) ? oldValue : "";
            }
            return value;
        }

        private async void OnCommandButtonLoginLogoutClicked(object sender)
        {
            // A null or empty entry does nothing and leaves isFirst set, so the user can still
            // type a code and press again.
            if (!string.IsNullOrEmpty(EntryTextValue) && isFirst)
            {
                isFirst = false;
                bool isIncorrect = false;
                try
                {
                    int incorrectCount = AppPreferencesData.LoginLogoutAttemptCount;
                    var currWriteProtection = DriveServiceInstance.ConnectedDrive.WriteProtectionState;

                    // At exactly 10 recorded attempts no write is made and the page simply closes.
                    // Any other count lets the write go ahead.
                    if (!incorrectCount.ToString().Equals("10"))
                        isIncorrect = true;
                    else
                        isIncorrect = false;

                    if (isIncorrect)
                    {
                        // The write is awaited so the protection state read next, and
                        // isValueWritten, reflect the state after the write completes.
                        await WriteValueToDevice(EntryTextValue);
                        var newWriteaccessProtection = DriveServiceInstance.ReadAccessProtectionFromConnectedDrive();

                        // An unchanged protection state after the write counts as a failed
                        // attempt. A changed state leaves the stored count as it is.
                        if (currWriteProtection == newWriteaccessProtection)
                        {
                            if (int.TryParse(incorrectCount.ToString(), out int invalidAttemptCount))
                            {
                                if (invalidAttemptCount >= 0 && invalidAttemptCount <= 9)
                                {
                                    // Entering "0" stores the count back without adding to it. Any
                                    // other code moves it up by one, for example from 3 to 4, and
                                    // a count of 9 becomes 10 and blocks later writes.
                                    if (!entryTextValue.Equals("0"))
                                    {
                                        invalidAttemptCount++;
                                    }
                                    AppPreferencesData.LoginLogoutAttemptCount = invalidAttemptCount;
                                }
                            }
                        }

                        // The cached protection state on the drive object is refreshed from the
                        // device only when the write reported success.
                        if (DriveServiceInstance.ConnectedDrive != null && isValueWritten)
                        {
                            DriveServiceInstance.ConnectedDrive.WriteProtectionState = DriveServiceInstance.ReadAccessProtectionFromConnectedDrive();
                        }
                        navigation.PopModalAsync();

                    }
                    else
                    {
                        navigation.PopModalAsync();
                    }

                }
                catch (Exception exception)
                {
                    // An exception from the drive or preferences is logged and the page is not
                    // closed.
                    CommonUtility.PrintLog(ischeck: AppConstants.LOG_EXCEPTION, str: exception.Message);
                }
            }
        }
        public async Task WriteValueToDevice(string writeText)
        {
            try
            {
                // Writes the text to the drive parameter "203F:0" and awaits the boolean result.
                var writeResult = await DriveServiceInstance.WriteParameterValue("203F:" + 0.ToString(), writeText);
                isValueWritten = writeResult;
            }
            catch (Exception exception)
            {
                 CommonUtility.PrintLog(ischeck: AppConstants.LOG_EXCEPTION, str: exception.Message);

            }
        }

        #endregion
    }

}
