using System;
using System.Windows.Input;
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Model;
using SmartKeyPad.Model.Parser;
using SmartKeyPad.Service;
using SmartKeyPad.Util;
using Xamarin.Forms;

namespace SmartKeyPad.ViewModel
{
    /// <summary>
    /// View model of the DiagnosisLogbookCause view.
    /// </summary>
    public class DiagnosisLogbookCauseViewModel : SmartKeyPadBaseModel
    {
        /// <summary>
        /// Data is expected as a two-item list of strings: the failure code, then its display text.
        /// Any other shape leaves the title empty and the hint lookup uses an empty code.
        /// </summary>
        public DiagnosisLogbookCauseViewModel(INavigation navigation, object data)
        {
            this.navigation = navigation;
            
            string failureCode = string.Empty; // Holds the failureCode actual value as string.

            // Without a connected drive neither the title nor the hints are filled.
            if (DriveService.DriveServiceInstance.ConnectedDrive != null)
            {
                if (data is System.Collections.Generic.List<object> diagnosisList && diagnosisList.Count == 2 && diagnosisList[0] is string && diagnosisList[1] is string)
                {
                    failureCode = diagnosisList[0] as string;

                    // To check whether the failureCode belongs to Error or Warning list.
                    if (failureCode.StartsWith("Err"))
                    {
                        // To get the error or warning object which matches the failureCode exactly.
                        var errors = DriveService.DriveServiceInstance.GetErrorObjectFromRID(failureCode, DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.ErrorList);
                        // Gets the error text and add it as a prefix to HEX Code.
                        // Example: Analog Input Overload
                        // (0xE118)
                        if (errors != null)
                        {
                            string errorText = (string)diagnosisList[1];
                            // The title shows only the part after the first dot, for example
                            // "Err.57624" gives "57624"; the hints are looked up by the whole code.
                            string eventNumber = failureCode;
                            if (eventNumber.Contains("."))
                            {
                                int countLastDot = eventNumber.IndexOf(".");
                                eventNumber = eventNumber.Substring(countLastDot + 1, eventNumber.Length - countLastDot - 1);
                            }
                            // The code must be decimal digits by now; int.Parse throws on anything
                            // else, for example 57624 becomes "0xE118".
                            PageTitle = string.Format("{0} (0x{1})", errorText, int.Parse(eventNumber).ToString("X"));
                        }
                    }
                    else
                    {
                        // To get the error or warning object which matches the failureCode exactly.
                        var errors = DriveService.DriveServiceInstance.GetErrorObject(failureCode, DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.ErrorList);
                        // Gets the error or warning text and add it as a prefix to HEX Code.
                        // Example: ERR_003: Analog input overload
                        // (0xE118)
                        if (errors != null)
                        {
                            string errorText = errors.text;
                            // Drops the prefix up to the first colon and the single character
                            // after it, for example "ERR_003: Analog input overload" becomes
                            // "Analog input overload".
                            if (errorText.Contains(":"))
                            {
                                int countDoubleColon = errorText.IndexOf(":");
                                errorText = errorText.Substring(countDoubleColon + 2, errorText.Length - countDoubleColon - 2).Trim();
                            }
                            // Throws if the failure code is not a decimal number; nothing here
                            // catches it.
                            PageTitle = string.Format("{0} (0x{1})", errorText, int.Parse(failureCode).ToString("X"));
                        }
                    }
                }
            }

            // Gets the Cause ,Remedies and Response from the Xml using the failureCode.
            getErrorStrings(failureCode);
            // The reset button is always shown, whether or not a matching error was found.
            IsResetButtonVisible = true;

            // Called when pop up reset error is tapped.
            CommandResetError = new Command(onCommandResetError);
            // Back to previous page
            BackCommand = new Command(OnBack);
        }

        private ICommand commandResetError;
        string cause = string.Empty;
        string remedies = string.Empty;
        string response = string.Empty;
        string pageTitle = string.Empty;
        readonly INavigation navigation;

        public ICommand BackCommand { get; }

        public ICommand CommandResetError
        {
            get => commandResetError;
            set => ChangeAndNotify(ref commandResetError, value, nameof(CommandResetError));
        }

        public string Cause
        {
            get => cause;
            set => ChangeAndNotify(ref cause, value, nameof(Cause));
        }

        public string Remedies
        {
            get => remedies;
            set => ChangeAndNotify(ref remedies, value, nameof(Remedies));
        }

        public string Response
        {
            get => response;
            set => ChangeAndNotify(ref response, value, nameof(Response));
        }

        public string PageTitle
        {
            get => pageTitle;
            set => ChangeAndNotify(ref pageTitle, value, nameof(PageTitle));
        }

        private bool isResetButtonVisible;

        public bool IsResetButtonVisible
        {
            get => isResetButtonVisible;
            set => ChangeAndNotify(ref isResetButtonVisible, value, nameof(IsResetButtonVisible));
        }

        private void OnBack()
        {
            navigation.PopModalAsync();
        }

        /// <summary>
        /// Get the texts from the xml using the failureCode.
        /// </summary>
        /// <param name="failureCode"> Matching failureCode of the error or warning</param>
        private void getErrorStrings(string failureCode)
        {
            try
            {
                if (DriveService.DriveServiceInstance.ConnectedDrive != null)
                {
                    var errorHintModel = PackageManagerService.SharedInstance.GetErrorHints(DriveService.DriveServiceInstance.ConnectedDrive.ProductType);
                    // Each level can be missing; any gap leaves Cause, Remedies and Response
                    // empty.
                    if (errorHintModel != null && errorHintModel.ErrorHints != null && errorHintModel.ErrorHints.ErrorHintList != null && errorHintModel.ErrorHints.ErrorHintList.Count > 0)
                    {
                        // Reads the error or warning that matches the failureCode.
                        var error = errorHintModel.ErrorHints.ErrorHintList.Find(errorHint => errorHint.ErrorNumber.Equals(failureCode));
                        if (error != null)
                        {
                            // To get the Cause.
                            var hint = error.HintList.Find(errorStr => errorStr.Type.Equals(AppConstants.CAUSE_TEXT));
                            // Each text is set only if its hint exists; otherwise the property
                            // keeps its empty default.
                            if (hint != null)
                            {
                                Cause = hint.Text;
                            }

                            // To get the Remedies.
                            hint = error.HintList.Find(errorStr => errorStr.Type.Equals(AppConstants.REMEDIES_TEXT));
                            if (hint != null)
                            {
                                Remedies = hint.Text;
                            }

                            // To get the Response.
                            hint = error.HintList.Find(errorStr => errorStr.Type.Equals(AppConstants.RESPONSE_TEXT));
                            if (hint != null)
                            {
                                Response = hint.Text;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message, nameof(getErrorStrings));
            }
        }

        /// <summary>
        /// Async void: an error from ResetError is not caught here.
        /// </summary>
        private async void onCommandResetError(object sender)
        {
            IDeviceManager deviceManager = DependencyService.Get<IDeviceManager>();
            await deviceManager.ResetError();
        }
    }
}
