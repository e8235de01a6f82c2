/*
 * Builds the text of a read-only credits page from the connected drive. It looks up two
 * sub-objects in the drive's index object list and takes their read values for a real drive, or
 * their default values during simulation. It joins those values with localised strings to form the
 * Cause, Remedies and Response texts. With no connected drive every text stays empty and only the
 * back command is set up.
 */
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Model;
using SmartKeyPad.Model.Parser;
using SmartKeyPad.Service;
using SmartKeyPad.Utility;
using SmartKeyPad.ViewModel;
using System;
using System.IO.IsolatedStorage;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SmartKeyPad.ViewModel
{
    class ApplicationCreditsViewModel : SmartKeyPadBaseModel
    {
        INavigation navigation;
        /// <summary>
        /// Starting as empty strings means the page shows blank text rather than null when no drive
        /// is connected.
        /// </summary>
        string cause = string.Empty;
        string remedies = string.Empty;
        string response = string.Empty;
        string pageTitle = string.Empty;
        bool isResetButtonVisible;
        public ICommand BackCommand { get; }

        public ApplicationCreditsViewModel(INavigation navigation)
        {
            this.navigation = navigation;
            // When this is null the title and texts stay empty and IsResetButtonVisible keeps its
            // default of false.
            if (DriveService.DriveServiceInstance.ConnectedDrive != null)
            {
                IndexObjectList idxObjectList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;
                // Either lookup can return null if the key is not in the list; the
                // null-conditional reads below handle that.
                LxdObject LxdObj1 = DriveService.DriveServiceInstance.GetIndexObjectSubObject("2012:2", idxObjectList);
                LxdObject LxdObj2 = DriveService.DriveServiceInstance.GetIndexObjectSubObject("2013:2", idxObjectList);
                string LxdObj1Value = "";
                string LxdObj2Value = string.Empty;
                // The shared simulation flag decides the source: values actually read from the
                // drive, or the defaults from its description.
                if (!ApplicationUtility.IsSimulationInProgress) // drive clicked
                {
                    // A missing sub-object or a value not read yet gives null, which concatenates
                    // as empty text in Cause.
                    LxdObj1Value = LxdObj1?.actualValue?.ToString();
                    LxdObj2Value = LxdObj2?.actualValue?.ToString();
                }
                else
                {
                    // During simulation nothing has been read from the drive, so the default's
                    // attrValue is shown; as above, a missing object gives null.
                    LxdObj1Value = LxdObj1?.defaultValue?.attrValue;
                    LxdObj2Value = LxdObj2?.defaultValue?.attrValue;
                }
                this.PageTitle = LocalisedString.TXT_APPLICATION_CREDIT;
                // Cause has three lines, with each value added after its label. For example, if
                // the first value is "5" and the second is null, line two ends in "5" and line
                // three holds only the third label.
                Cause = LocalisedString.TXT_CREDIT_CAUSE1 + Environment.NewLine + LocalisedString.TXT_CREDIT_CAUSE2 + LxdObj1Value + Environment.NewLine + LocalisedString.TXT_CREDIT_CAUSE3 + LxdObj2Value;
                Remedies = LocalisedString.TXT_CREDIT_REMEDY;
                Response = LocalisedString.TXT_CREDIT_RESPONSE1 + Environment.NewLine + LocalisedString.TXT_CREDIT_RESPONSE2 + Environment.NewLine + LocalisedString.TXT_CREDIT_RESPONSE3;
                IsResetButtonVisible = false;
            }
            // Set outside the drive check so that back still works on an empty page.
            BackCommand = new Command(OnBack);
        }

        public string Cause
        {
            get => cause;
            set
            {
                ChangeAndNotify(ref cause, value);
            }
        }
        public string Remedies
        { 
            get=> remedies;
            set
            {
                ChangeAndNotify(ref remedies, value);
            }
        }
        public string Response
        { 
            get=> response;
            set
            {
                ChangeAndNotify(ref response, value);
            }
        }
        public string PageTitle
        {
            get=> pageTitle;
            set
            {
                ChangeAndNotify(ref pageTitle, value);
            }
        }

        public bool IsResetButtonVisible
        {
            get=> isResetButtonVisible;
            set
            {
                ChangeAndNotify(ref isResetButtonVisible, value);
            }
        }

        private void OnBack()
        {
            // The pop is not awaited, so the command returns before the modal has closed.
            navigation.PopModalAsync();
        }

    }
}
