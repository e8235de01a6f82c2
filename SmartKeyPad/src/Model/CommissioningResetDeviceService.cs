/*
 * Resets the connected drive to its defaults by writing parameters and polling them through
 * DriveService and DriveCommunicationService. LoadDefaultSetting clears the recorded error, writes
 * 0 to 2822:1, starts the load on 2022:1 and polls it, then writes 1 back to 2822:1 only if no
 * error was recorded. FunctionSave later writes 1 to 2022:3 and polls that entry the same way. All
 * steps share static fields, so only one sequence runs at a time. In the polls, a read of 0 means
 * finished, other values up to 2 mean keep polling, and anything above 2 is an error.
 */
using Plugin.Messaging;
using SkiaSharp.Views.Forms;
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Service;
using SmartKeyPad.ViewModel;
using System;
using Xamarin.Forms;
using SmartKeyPad.Util;

namespace SmartKeyPad.Model
{
    /// <summary>
    /// Writes device values related to Reset device Commissioning Step
    /// </summary>
    public static class CommissioningResetDeviceService
    {
        /// <summary>
        /// Shared static state: once resetErrorEnum leaves None, EnableController and FunctionSave
        /// skip their writes, until the next load of the default settings starts or a save ends.
        /// </summary>
        static ResetDeviceViewModel.ResetError resetErrorEnum = ResetDeviceViewModel.ResetError.None;
        /// <summary>
        /// Exception messages from the polling loops are appended here without a separator, and
        /// nothing in this class clears it, so messages from earlier runs stay until a caller
        /// assigns the property.
        /// </summary>
        static string errorMessage = null;
        /// <summary>
        /// Each write step assigns these shared fields before calling WriteValueForParameter, and
        /// the polling loops then read the same values back, so the order of assignments within a
        /// method matters.
        /// </summary>
        static string paramAddress;
        static string paramSubAddress;
        /// <summary>
        /// Set true by StartLoadDefaultSetting just before polling and cleared on error;
        /// StopLoadDefaultSetting can only clear it, so otherwise it returns the value the last
        /// start left.
        /// </summary>
        static bool isLoadDefaultSettingSuccessful = false;
        static bool isSaveSuccessful = false;
        static int writeValue;
        static DriveModel device = DriveService.DriveServiceInstance.ConnectedDrive;

        /// <summary>
        /// Error Message
        /// </summary>
        public static string ErrorMessage { get => errorMessage; set => errorMessage = value; }

        /// <summary>
        /// Function to load factory settings
        /// </summary>
        /// <returns></returns>
        public static bool LoadDefaultSetting()
        {
            // Clearing the error first lets EnableController and a later FunctionSave run even if
            // a previous sequence failed.
            resetErrorEnum = ResetDeviceViewModel.ResetError.None;
            InhibitController();
            StartLoadDefaultSetting();
            // EnableController checks resetErrorEnum, so it must come after
            // StartLoadDefaultSetting to see whether the load failed.
            EnableController();

            return isLoadDefaultSettingSuccessful;
        }

        /// <summary>
        /// Function to Save
        /// </summary>
        /// <returns></returns>
        public static bool FunctionSave()
        {

            // Saving only runs when no earlier step recorded an error; otherwise it reports failure.
            isSaveSuccessful = false;
            if (resetErrorEnum == ResetDeviceViewModel.ResetError.None)
            {
                paramAddress = 2022.ToString();
                paramSubAddress = 3.ToString();
                writeValue = 1;
                WriteValueForParameter(paramAddress, paramSubAddress, writeValue, ResetDeviceViewModel.ResetError.SaveParameterSet);
                bool isErrorOccured = false;
                // Starting at 1 forces at least one read; the loop ends on a read of 0, a read
                // above 2, or an exception.
                int readValue = 1;
                while (readValue != 0)
                {
                    try
                    {
                        readValue = System.Convert.ToInt32(DriveService.DriveServiceInstance.ReadValueOfParameter<string>(paramAddress + ":" + paramSubAddress));
                        // Example: reads of 1, 2 and then 0 finish the save successfully, while a
                        // read of 3 stops the loop at once and records SaveParameterSet.
                        if (readValue > 2)
                        {
                            isErrorOccured = true;
                            resetErrorEnum = ResetDeviceViewModel.ResetError.SaveParameterSet;
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                        isErrorOccured = true;
                        ErrorMessage += ex.Message;
                        resetErrorEnum = ResetDeviceViewModel.ResetError.SaveParameterSet;
                        break;
                    }
                }
                if (!isErrorOccured)
                {
                    isSaveSuccessful = true;
                }

            }
            // The save is the last step, so an error it met or skipped for does not hold back
            // the next commissioning's save.
            resetErrorEnum = ResetDeviceViewModel.ResetError.None;
            return isSaveSuccessful;
        }

        /// <summary>
        /// Function to Stop Load Default Setting
        /// </summary>
        /// <returns></returns>
        public static bool StopLoadDefaultSetting()
        {
            paramAddress = 2022.ToString();
            paramSubAddress = 1.ToString();
            writeValue = 0;
            WriteValueForParameter(paramAddress, paramSubAddress, writeValue, ResetDeviceViewModel.ResetError.LoadFactorySetting);
            // Reads the entry back once, without polling; 0, 3, 4 and 5 clear the success flag,
            // and any other value leaves whatever StartLoadDefaultSetting last stored.
            int value = Convert.ToInt32(DriveService.DriveServiceInstance.ReadValueOfParameter<string>(paramAddress + ":" + paramSubAddress));
            switch (value)
            {
                case 0:
                case 3:
                case 4:
                case 5:
                    isLoadDefaultSettingSuccessful = false;
                    break;
            }

            return isLoadDefaultSettingSuccessful;
        }

        /// <summary>
        /// Function to InhibitController
        /// </summary>
        public static void InhibitController()
        {
            // Uses locals instead of the shared static fields, so inhibiting does not overwrite
            // paramAddress, paramSubAddress or writeValue.
            string paramAddressVal = 2822.ToString();
            string paramSubAddressVal = 1.ToString();
            int writeValueVal = 0;
            WriteValueForParameter(paramAddressVal, paramSubAddressVal, writeValueVal, ResetDeviceViewModel.ResetError.InhibitController);
        }


        /// <summary>
        /// Function to Start LoadDefaultSetting
        /// </summary>
        /// <returns></returns>
        public static bool StartLoadDefaultSetting()
        {
            // A null read counts as 0, while a non-numeric string makes int.Parse throw, and
            // nothing in this method catches that.
            var var = DriveService.DriveServiceInstance.ReadValueOfParameter<string>(2024.ToString() + ":" + 1.ToString());
            int withoutAppParamValue = 0;
            if (var != null)
                withoutAppParamValue = int.Parse(var);

            // Only when the drive reports IsWithoutCommuParamExist and 2024:1 reads 1 is that
            // entry first written back to 0 before the load starts.
            if (DriveService.DriveServiceInstance.IsWithoutCommuParamExist && withoutAppParamValue == 1)
            {
                paramAddress = 2024.ToString();
                paramSubAddress = 1.ToString();
                writeValue = 0;
                WriteValueForParameter(paramAddress, paramSubAddress, writeValue, ResetDeviceViewModel.ResetError.LoadFactorySetting);
            }

            paramAddress = 2022.ToString();
            paramSubAddress = 1.ToString();
            writeValue = 1;
            WriteValueForParameter(paramAddress, paramSubAddress, writeValue, ResetDeviceViewModel.ResetError.LoadFactorySetting);
            isLoadDefaultSettingSuccessful = true;
            int readValue = 1;
            while (readValue != 0)
            {
                try
                {
                    readValue = System.Convert.ToInt32(DriveService.DriveServiceInstance.ReadValueOfParameter<string>(paramAddress + ":" + paramSubAddress));
                    // Instead of breaking out, the error path sets readValue to 0 so that the
                    // while condition ends the loop.
                    if (readValue > 2)
                    {
                        resetErrorEnum = ResetDeviceViewModel.ResetError.LoadFactorySetting;
                        readValue = 0;
                        isLoadDefaultSettingSuccessful = false;
                    }
                }
                catch (Exception ex)
                {
                    CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                    ErrorMessage += ex.Message;
                    resetErrorEnum = ResetDeviceViewModel.ResetError.LoadFactorySetting;
                    readValue = 0;
                    isLoadDefaultSettingSuccessful = false;
                }
            }
            return isLoadDefaultSettingSuccessful;
        }

        /// <summary>
        /// Function to EnableController
        /// </summary>
        public static void EnableController()
        {
            // Any error recorded since LoadDefaultSetting cleared the state skips writing 1 to
            // 2822:1, so the 0 written by InhibitController stays.
            if (resetErrorEnum == ResetDeviceViewModel.ResetError.None)
            {
                paramAddress = 2822.ToString();
                paramSubAddress = 1.ToString();
                writeValue = 1;
                WriteValueForParameter(paramAddress, paramSubAddress, writeValue, ResetDeviceViewModel.ResetError.EnableController);
            }
        }

        /// <summary>
        /// Function to Write Value For Parameter
        /// </summary>
        /// <param name="paramAddress"></param>
        /// <param name="paramSubAddress"></param>
        /// <param name="writeValue"></param>
        /// <param name="resetError"></param>
        static async void WriteValueForParameter(string paramAddress, string paramSubAddress, int writeValue, ResetDeviceViewModel.ResetError resetError)
        {
            // As an async void method, it returns to its caller at the first await that has not
            // completed, and callers cannot await it; failures are reported only through SetError.
            try
            {
                var isWriteFailed = await DriveCommunicationService.SharedInstance.ReadWriteSingleParameter<bool>(GCIRequestType.WriteParameter, paramAddress, paramSubAddress, writeValue.ToString(), GCIParameterDataType.NONE, "", false);
                // A true result from ReadWriteSingleParameter counts as a failed write; the
                // message joins a localised prefix with the step's enum name, such as
                // "EnableController".
                if (isWriteFailed)
                {
                    SetError(resetError, LocalisedString.ERROR_TXT_UNABLE_TO_WRITE + resetError.ToString());
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                SetError(resetError, ex.Message);
            }
        }

        /// <summary>
        /// Function To Update the error details of reset device
        /// </summary>
        /// <param name="resetError"></param>
        /// <param name="error"></param>
        static void SetError(ResetDeviceViewModel.ResetError resetError, string error = "")
        {
        }
    }
}
