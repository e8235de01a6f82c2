/*
 * Loads a connected drive's diagnosis causes (disable, quick stop and stop) for a modal page and
 * exposes each as bindable text plus a visibility flag. It also offers commands to reset errors,
 * enable the controller and close the page. When the page appears, GetDiagnosisCauseData
 * subscribes to a MessagingCenter message from DriveService, then starts the request on a
 * background task. The handler copies the received model into the properties and unsubscribes, so
 * one request is answered by one update. Subscribing must come before the request starts, or a
 * quick reply could be sent before anyone listens.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Model;
using SmartKeyPad.Service;
using SmartKeyPad.Util;
using Xamarin.Forms;

namespace SmartKeyPad.ViewModel
{
    /// <summary>
    /// View model for diagnosis cause.
    /// </summary>
    public class DiagnosisCauseViewModel : SmartKeyPadBaseModel
    {
        public DiagnosisCauseViewModel(INavigation navigation)
        {
            this.navigation = navigation;
            // Starts with an empty model because the IsVisibleStopCause getter reads from this
            // object, so it has something to read before any data arrives.
            diagnosisCauseModel = new DiagnosisCauseModel();

            // Fires when Diagnosis cause is displayed.
            AppearingCommand = new Command(OnAppearing);
            // Called when pop up reset error is tapped.
            CommandResetError = new Command(onCommandResetError);
            // Called when pop up Enable controller is tapped.
            CommandEnableController = new Command(onCommandEnableController);
            // Back to previous page
            BackCommand = new Command(OnBack);
        }

        private ICommand commandResetError;
        private ICommand commandEnableController;
        string causeOfDisable = string.Empty;
        string causeOfQuickStop = string.Empty;
        string causeOfStop = string.Empty;
        DiagnosisCauseModel diagnosisCauseModel;
        bool isVisibleDisableCause;
        bool isVisibleQuickStopCause;
        bool isVisibleStopCause;
        /// <summary>
        /// Used only by OnBack to close the modal page.
        /// </summary>
        readonly INavigation navigation;
        private async void onCommandResetError(object sender)
        {
            // The device manager is fetched from DependencyService on each tap rather than kept in
            // a field.
            IDeviceManager deviceManager = DependencyService.Get<IDeviceManager>();
            await deviceManager.ResetError();
        }
        ///<summary>
        /// Enables the controller of the connected drive.
        /// </summary>
        private async void onCommandEnableController(object sender)
        {
            await DriveService.DriveServiceInstance.EnableController();
        }

        private void OnBack()
        {
            // The pop is not awaited, so OnBack returns before the page has been removed.
            navigation.PopModalAsync();
        }
        private void OnDiagnosisCauseDataReceived(DriveService sender, DiagnosisCauseModel value)
        {
            diagnosisCauseModel = value;
            IsVisibleDisableCause = diagnosisCauseModel.IsVisibleDisableCause;
            CauseOfDisable = diagnosisCauseModel.CauseOfDisable;
            IsVisibleQuickStopCause = diagnosisCauseModel.IsVisibleQuickStopCause;
            CauseOfQuickStop = diagnosisCauseModel.CauseOfQuickStop;
            IsVisibleStopCause = diagnosisCauseModel.IsVisibleStopCause;
            CauseOfStop = diagnosisCauseModel.CauseOfStop;
            // After the first message this page stops listening, and later broadcasts are ignored
            // until GetDiagnosisCauseData subscribes again on the next appearing.
            MessagingCenter.Unsubscribe<DriveService, DiagnosisCauseModel>(this, AppConstants.EVENT_NOTIFIER_DIAGNOSIS_CAUSE_DATA_RECEIVED);
        }

        public ICommand AppearingCommand { get; }

        private void OnAppearing()
        {
            GetDiagnosisCauseData();
        }

        public ICommand CommandResetError
        {
            get => commandResetError;
            set => ChangeAndNotify(ref commandResetError, value, nameof(CommandResetError));
        }

        public ICommand CommandEnableController
        {
            get => commandEnableController;
            set => ChangeAndNotify(ref commandEnableController, value, nameof(CommandEnableController));
        }

        public ICommand BackCommand { get; }

        public bool IsVisibleDisableCause
        {
            get => isVisibleDisableCause;
            set => ChangeAndNotify(ref isVisibleDisableCause, value, nameof(IsVisibleDisableCause));
        }

        public string CauseOfDisable
        {
            get => causeOfDisable;
            set => ChangeAndNotify(ref causeOfDisable, value, nameof(CauseOfDisable));
        }

        public bool IsVisibleQuickStopCause
        {
            get => isVisibleQuickStopCause;
            set => ChangeAndNotify(ref isVisibleQuickStopCause, value, nameof(IsVisibleQuickStopCause));
        }

        public string CauseOfQuickStop
        {
            get => causeOfQuickStop;
            set => ChangeAndNotify(ref causeOfQuickStop, value, nameof(CauseOfQuickStop));
        }

        public bool IsVisibleStopCause
        {
            // Reads diagnosisCauseModel rather than isVisibleStopCause. The handler replaces the
            // model before calling this setter, so the getter already returns the new value when
            // the change is raised.
            get => diagnosisCauseModel.IsVisibleStopCause;
            set => ChangeAndNotify(ref isVisibleStopCause, value, nameof(IsVisibleStopCause));
        }

        public string CauseOfStop
        {
            get => causeOfStop;
            set => ChangeAndNotify(ref causeOfStop, value, nameof(CauseOfStop));
        }

        public void GetDiagnosisCauseData()
        {
            try
            {
                MessagingCenter.Subscribe<DriveService, DiagnosisCauseModel>(this, AppConstants.EVENT_NOTIFIER_DIAGNOSIS_CAUSE_DATA_RECEIVED, OnDiagnosisCauseDataReceived);
                // The task is not awaited. The catch below only sees exceptions from subscribing
                // or starting the task, not from the request itself.
                Task.Run(() => DriveService.DriveServiceInstance.GetDiagnosisCauseData());
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message, nameof(GetDiagnosisCauseData));
            }
        }
    }
}
