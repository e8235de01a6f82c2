/*
 * Drives a progress pop-up for a long operation chosen by a GDCOperationType. When the page
 * appears, the view model subscribes to the MessagingCenter progress, message and completion
 * messages for that type and resets the display to zero. For the types that need it, it then asks
 * the device manager, on a background task, to upload or download. Each progress message becomes a
 * fraction, a whole percentage and a status text, all set on the main thread for binding. When the
 * background work ends, it sends the stored completion payload, or false, as
 * UPLOAD_DOWNLOAD_PARAMETER_COMPLETED, and disappearing removes the type's subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Plugin.Messaging;
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Model;
using SmartKeyPad.Service;
using SmartKeyPad.Utility;
using Xamarin.Forms;

namespace SmartKeyPad.ViewModel
{
    public class ProgressPopUpViewModel : SmartKeyPadBaseModel
    {
        private const int PERCENTAGE_MULTIPLICATION_FACTOR = 100;

        string infoMessage = string.Empty;
        double progressValue;
        string progressPercentage = "0 %";
        string progressStatus = "0/0";
        TransferService service;
        GDCOperationType type;
        /// <summary>
        /// Holds what the operation works on, and its expected shape depends on type: a
        /// Dictionary&lt;string, object&gt; for upload-and-save and a List&lt;GDCFileParameter&gt;
        /// for download-to-inverter, whose Count also serves as the progress total.
        /// </summary>
        object requestData;
        /// <summary>
        /// Last non-bool payload from a completion message; a bool completion resets it to null,
        /// which OnAppearing then reports as false.
        /// </summary>
        object responseObject;
        INavigation navigation;
        
        public string InfoMessage { get { return infoMessage; } set { ChangeAndNotify(ref infoMessage, value); } }
        public double ProgressValue { get { return progressValue; } set { ChangeAndNotify(ref progressValue, value); } }
        public string ProgressPercentage { get { return progressPercentage; } set { ChangeAndNotify(ref progressPercentage, value); } }
        public string ProgressStatus { get { return progressStatus; } set { ChangeAndNotify(ref progressStatus, value); } }

        public ICommand AppearingCommand { get; }
        public ICommand DisappearingCommand { get; }
        public ICommand CancelCommand { get; }

        /// <summary>
        /// Only stores state and wires the commands; no subscription or transfer starts until
        /// AppearingCommand runs, so the view has to execute it for the pop-up to show any
        /// progress.
        /// </summary>
        public ProgressPopUpViewModel(INavigation navigation, string popupInfoLabel, object requestData, GDCOperationType type)
        {
            AppearingCommand = new Command(OnAppearing);
            DisappearingCommand = new Command(OnDisappearing);
            CancelCommand = new Command(OnCancel);
            InfoMessage = popupInfoLabel;
            this.requestData = requestData;
            this.type = type;
            this.navigation = navigation;
        }

        /// <summary>
        /// Listeners are subscribed before the device call so that progress sent during the
        /// transfer is not missed, and the zero-progress call shows 0 % before any message arrives.
        /// Only upload-and-save and download-to-inverter await work here; every other type returns
        /// as soon as its listeners are in place.
        /// </summary>
        private async Task StartUploadDownloadOperation()
        {
            SubscribeListener();
            OnParamUploadDownloadDataUpdated<ProgressPopUpViewModel>(this, 0);
            service = TransferService.TransferServiceSharedInstance;
            switch (type)
            {
                case GDCOperationType.OPERATION_UPLOAD_AND_SAVE:
                    // Completes when the device manager's upload task does; progress and the
                    // result arrive meanwhile through the TransferService messages subscribed
                    // above.
                    await DependencyService.Get<IDeviceManager>(DependencyFetchTarget.GlobalInstance).UploadParametersFromDevice(requestData as Dictionary<string, object>);
                    break;
                case GDCOperationType.OPERATION_DOWNALOAD_TO_INVERTER:
                    await DependencyService.Get<IDeviceManager>(DependencyFetchTarget.GlobalInstance).DownloadGDCFileIntoInverter(requestData as List<GDCFileParameter>);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Chooses the senders and message names that report on this type. MessagingCenter matches
        /// on sender type as well as name, so the same message name from another sender class is
        /// ignored. The three completion subscriptions differ only in payload type, so whichever
        /// payload TransferService sends is caught.
        /// </summary>
        private void SubscribeListener()
        {
            switch (type)
            {
                case GDCOperationType.OPERATION_UPLOAD_AND_SAVE:
                    MessagingCenter.Subscribe<TransferService, int>(this, "FILE_UPLOAD_DOWNLOAD_PROGRESS", OnParamUploadDownloadDataUpdated<TransferService>);
                    MessagingCenter.Subscribe<TransferService, Dictionary<string, object>>(this, "UI_UPLOAD_DOWNLOAD_PARAMETER_COMPLETED", OnUploadDownloadParamameterCompleted);
                    MessagingCenter.Subscribe<TransferService, List<string>>(this, "UI_UPLOAD_DOWNLOAD_PARAMETER_COMPLETED", OnUploadDownloadParamameterCompleted);
                    MessagingCenter.Subscribe<TransferService, bool>(this, "UI_UPLOAD_DOWNLOAD_PARAMETER_COMPLETED", OnUploadDownloadParamameterCompleted);
                    break;
                case GDCOperationType.OPERATION_DOWNALOAD_TO_INVERTER:
                    MessagingCenter.Subscribe<TransferService, int>(this, "FILE_UPLOAD_DOWNLOAD_PROGRESS", OnParamUploadDownloadDataUpdated<TransferService>);
                    MessagingCenter.Subscribe<TransferService, Dictionary<string, object>>(this, "UI_UPLOAD_DOWNLOAD_PARAMETER_COMPLETED", OnUploadDownloadParamameterCompleted);
                    MessagingCenter.Subscribe<TransferService, List<string>>(this, "UI_UPLOAD_DOWNLOAD_PARAMETER_COMPLETED", OnUploadDownloadParamameterCompleted);
                    MessagingCenter.Subscribe<TransferService, bool>(this, "UI_UPLOAD_DOWNLOAD_PARAMETER_COMPLETED", OnUploadDownloadParamameterCompleted);
                    break;
                case GDCOperationType.OPERATION_SAVE_PARAMETER:
                    MessagingCenter.Subscribe<TransferService, int>(this, "FILE_UPLOAD_DOWNLOAD_PROGRESS", OnParamUploadDownloadDataUpdated<TransferService>);
                    MessagingCenter.Subscribe<TransferService, string>(this, "FILE_UPLOAD_DOWNLOAD_PROGRESS_MESSAGE", OnParamUploadDownloadMessageUpdated<TransferService>);
                    // Saving takes progress from ParameterListGroupViewModel as well as
                    // TransferService, and message text from three sources.
                    MessagingCenter.Subscribe<ParameterListGroupViewModel, int>(this, "FILE_UPLOAD_DOWNLOAD_PROGRESS", OnParamUploadDownloadDataUpdated<ParameterListGroupViewModel>);
                    MessagingCenter.Subscribe<ParameterListGroupViewModel, string>(this, "FILE_UPLOAD_DOWNLOAD_PROGRESS_MESSAGE", OnParamUploadDownloadMessageUpdated<ParameterListGroupViewModel>);
                    MessagingCenter.Subscribe<LanrovelServerCommunicationService, string>(this, "FILE_UPLOAD_DOWNLOAD_PROGRESS_MESSAGE", OnParamUploadDownloadMessageUpdated<LanrovelServerCommunicationService>);
                    break;
                case GDCOperationType.OPERATION_UPDATE_PACKAGES:
                    // Package updates report progress under their own message name, routed through
                    // OnUpdatePackage.
                    MessagingCenter.Subscribe<LanrovelServerCommunicationService, int>(this, "FILE_UPDATE_PACKAGE", OnUpdatePackage);
                    MessagingCenter.Subscribe<LanrovelServerCommunicationService, string>(this, "FILE_UPLOAD_DOWNLOAD_PROGRESS_MESSAGE", OnParamUploadDownloadMessageUpdated<LanrovelServerCommunicationService>);
                    break;
                case GDCOperationType.OPERATION_RESET_DEVICE:
                    MessagingCenter.Subscribe<ResetDeviceViewModel, int>(this, "RESET_DEVICE_PROGRESS", OnParamUploadDownloadDataUpdated<ResetDeviceViewModel>);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Mirrors SubscribeListener case by case; an unsubscription removes only the handler with
        /// the same sender type, payload type and name, so each line must match a Subscribe above
        /// or that handler stays registered after the pop-up closes.
        /// </summary>
        private void UnsubscribeListener()
        {
            switch (type)
            {
                case GDCOperationType.OPERATION_UPLOAD_AND_SAVE:
                    MessagingCenter.Unsubscribe<TransferService, int>(this, "FILE_UPLOAD_DOWNLOAD_PROGRESS");
                    MessagingCenter.Unsubscribe<TransferService, Dictionary<string, object>>(this, "UI_UPLOAD_DOWNLOAD_PARAMETER_COMPLETED");
                    MessagingCenter.Unsubscribe<TransferService, List<string>>(this, "UI_UPLOAD_DOWNLOAD_PARAMETER_COMPLETED");
                    MessagingCenter.Unsubscribe<TransferService, bool>(this, "UI_UPLOAD_DOWNLOAD_PARAMETER_COMPLETED");
                    break;
                case GDCOperationType.OPERATION_DOWNALOAD_TO_INVERTER:
                    MessagingCenter.Unsubscribe<TransferService, int>(this, "FILE_UPLOAD_DOWNLOAD_PROGRESS");
                    MessagingCenter.Unsubscribe<TransferService, Dictionary<string, object>>(this, "UI_UPLOAD_DOWNLOAD_PARAMETER_COMPLETED");
                    MessagingCenter.Unsubscribe<TransferService, List<string>>(this, "UI_UPLOAD_DOWNLOAD_PARAMETER_COMPLETED");
                    MessagingCenter.Unsubscribe<TransferService, bool>(this, "UI_UPLOAD_DOWNLOAD_PARAMETER_COMPLETED");
                    break;
                case GDCOperationType.OPERATION_SAVE_PARAMETER:
                    MessagingCenter.Unsubscribe<TransferService, int>(this, "FILE_UPLOAD_DOWNLOAD_PROGRESS");
                    MessagingCenter.Unsubscribe<TransferService, string>(this, "FILE_UPLOAD_DOWNLOAD_PROGRESS_MESSAGE");
                    MessagingCenter.Unsubscribe<ParameterListGroupViewModel, int>(this, "FILE_UPLOAD_DOWNLOAD_PROGRESS");
                    MessagingCenter.Unsubscribe<ParameterListGroupViewModel, string>(this, "FILE_UPLOAD_DOWNLOAD_PROGRESS_MESSAGE");
                    MessagingCenter.Unsubscribe<LanrovelServerCommunicationService, string>(this, "FILE_UPLOAD_DOWNLOAD_PROGRESS_MESSAGE");
                    break;
                case GDCOperationType.OPERATION_UPDATE_PACKAGES:
                    MessagingCenter.Unsubscribe<LanrovelServerCommunicationService, int>(this, "FILE_UPDATE_PACKAGE");
                    MessagingCenter.Unsubscribe<LanrovelServerCommunicationService, string>(this, "FILE_UPLOAD_DOWNLOAD_PROGRESS_MESSAGE");
                    break;
                case GDCOperationType.OPERATION_RESET_DEVICE:
                    MessagingCenter.Unsubscribe<ResetDeviceViewModel, int>(this, "RESET_DEVICE_PROGRESS");
                    break;
                default:
                    break;
            }
        }

        private async void OnAppearing()
        {
            // The operation runs as a thread-pool task, so the device calls start off the UI
            // thread; the method resumes here only after that task completes.
            await Task.Run(async () =>
            {
                await StartUploadDownloadOperation();
            });

            // Drops only the TransferService subscriptions, so the upload and download types stop
            // hearing late progress or completion once the result is fixed; other senders stay
            // subscribed until OnDisappearing.
            MessagingCenter.Unsubscribe<TransferService, int>(this, "FILE_UPLOAD_DOWNLOAD_PROGRESS");
            MessagingCenter.Unsubscribe<TransferService, string>(this, "FILE_UPLOAD_DOWNLOAD_PROGRESS_MESSAGE");
            MessagingCenter.Unsubscribe<TransferService, Dictionary<string, object>>(this, "UI_UPLOAD_DOWNLOAD_PARAMETER_COMPLETED");
            MessagingCenter.Unsubscribe<TransferService, List<string>>(this, "UI_UPLOAD_DOWNLOAD_PARAMETER_COMPLETED");
            MessagingCenter.Unsubscribe<TransferService, bool>(this, "UI_UPLOAD_DOWNLOAD_PARAMETER_COMPLETED");

            // A missing payload, or one cleared by a bool completion, is reported as false, so
            // listeners always receive a value.
            if (responseObject == null)
            {
                responseObject = false;
            }
            // The payload is passed as the sender, so its type argument is object, and a
            // subscriber must register with object as the sender type to receive it.
            MessagingCenter.Send(responseObject, "UPLOAD_DOWNLOAD_PARAMETER_COMPLETED");
        }

        private void OnDisappearing()
        {
            UnsubscribeListener();
        }

        /// <summary>
        /// Generic so one method serves the dictionary, list and bool completion subscriptions. For
        /// example, a List&lt;string&gt; payload is kept, while true or false resets the stored
        /// result to null.
        /// </summary>
        private void OnUploadDownloadParamameterCompleted<T>(object sender, T response)
        {
            if (!(response is bool))
            {
                responseObject = response;
            }
            else
            {
                responseObject = null;
            }
        }

        private void OnParamUploadDownloadMessageUpdated<T>(T sender, string message)
        {
            // Blank or whitespace text becomes an empty label instead of null; the property is set
            // on the main thread because these messages can arrive from background work.
            Device.BeginInvokeOnMainThread(() => { InfoMessage = string.IsNullOrWhiteSpace(message) ? "" : message; });
        }

        /// <summary>
        /// Forwards the package-update count to the common progress handler, which ignores its
        /// sender argument.
        /// </summary>
        private void OnUpdatePackage(LanrovelServerCommunicationService sender, int completedParamData)
        {
            OnParamUploadDownloadDataUpdated<ProgressPopUpViewModel>(this, completedParamData);
        }

        /// <summary>
        /// Divides the completed count by a total that depends on type: the dictionary's count for
        /// upload-and-save, a fixed 2 for saving, the service's package count for updates, the
        /// reset view model's count for a reset, and the request list's count for anything else.
        /// With 3 of 8 done, ProgressValue is 0.375, the percentage 37.5 truncates to "37 %", and
        /// the status reads "3/8". A total of zero leaves every value at 0 instead of dividing by
        /// zero.
        /// </summary>
        private void OnParamUploadDownloadDataUpdated<T>(T sender, int completedParamData)
        {
            int totalCount = 0;
            switch (type)
            {
                case GDCOperationType.OPERATION_UPLOAD_AND_SAVE:
                    totalCount = (requestData as Dictionary<string, object>).Count;
                    break;
                case GDCOperationType.OPERATION_SAVE_PARAMETER:
                    totalCount = 2;
                    break;
                case GDCOperationType.OPERATION_UPDATE_PACKAGES:
                    totalCount = LanrovelServerCommunicationService.GetCountUpdatePackages();
                    break;
                case GDCOperationType.OPERATION_RESET_DEVICE:
                    totalCount = ResetDeviceViewModel.ResetCount;
                    break;
                default:
                    totalCount = (requestData as List<GDCFileParameter>).Count;
                    break;
            }

            double progressPecentage = 0;
            double progressValue = 0.0;
            if (totalCount > 0)
            {
                progressValue = completedParamData / (double)totalCount;
                progressPecentage = progressValue * PERCENTAGE_MULTIPLICATION_FACTOR;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                ProgressValue = progressValue;
                ProgressPercentage = ((int)progressPecentage).ToString() + " %";
                // Package updates show the localised cancel text in the status slot instead of a
                // count.
                ProgressStatus = (type == GDCOperationType.OPERATION_UPDATE_PACKAGES)? LocalisedString.TXT_CANCEL : completedParamData.ToString() + "/" + totalCount.ToString();
            });
        }

        /// <summary>
        /// Acts only for package updates, by setting the shared cancel flag and sending
        /// PACKAGE_UPDATE_COMPLETED with UPDATE_CANCEL_CLICKED; for every other type the button has
        /// no effect.
        /// </summary>
        private void OnCancel()
        {
            if (type == GDCOperationType.OPERATION_UPDATE_PACKAGES)
            {
                ApplicationUtility.IsUpdatePackageCancelTapped = true;
                MessagingCenter.Send<ProgressPopUpViewModel, string>(this, "PACKAGE_UPDATE_COMPLETED", "UPDATE_CANCEL_CLICKED");
            }
        }
    }
}
