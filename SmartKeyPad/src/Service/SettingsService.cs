/*
 * Turns a parameter address of the form index:subIndex into its display text, according to the
 * display mode stored in preferences.
 */
using System;
using SmartKeyPad.Common;
using SmartKeyPad.Util;
using SmartKeyPad.ViewModel;
using Xamarin.Forms;

namespace SmartKeyPad.Service
{
    public class SettingsService
    {
        const string toString3DigitFormat = "000";
        const string str_All = "All";

        /// <summary>
        /// Private, so the class is used only through its static method.
        /// </summary>
        private SettingsService()
        {
        }

        /// <summary>
        /// Returns empty when the address lacks exactly one colon, the mode is neither case, no
        /// mapping is found, or an exception was logged.
        /// </summary>
        public static string GetDisplayStringForAddress(string address)
        {
            string displayString = string.Empty;
            try
            {
                string[] splitAddress = address.Split(':');
                if (splitAddress.Length == 2)
                {
                    var parameterDisplay = AppPreferencesData.ParameterDisplay;
                    switch (parameterDisplay)
                    {
                        case ParameterDisplay.DisplayCode:
                            // The first entry in list order with the same index and either the
                            // same sub-index or All is used.
                            var objectList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.ParameterAddressMappingList.orderNumber.objectList.Find(obj => obj.index.Equals(splitAddress[0]) && (obj.subIndex.Equals(splitAddress[1]) || obj.subIndex.Equals(str_All)));
                            if (objectList != null)
                            {
                                // An All entry covers every sub-index, so the sub-index is
                                // appended: mapping P1 with 2000:5 gives P1:5.
                                if (objectList.subIndex.Equals(str_All))
                                {
                                    displayString = objectList.mapping + ":" + splitAddress[1];
                                }
                                else
                                {
                                    displayString = objectList.mapping;
                                }
                            }
                            break;
                        case ParameterDisplay.Index:
                            // For example, 2000:5 becomes 0x2000:005. A non-numeric sub-index
                            // throws and is logged.
                            displayString = "0x" + splitAddress[0] + ":" + Convert.ToInt32(splitAddress[1]).ToString(toString3DigitFormat);
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message, "GetDisplayStringForAddress");
            }
            return displayString;
        }
    }
}
