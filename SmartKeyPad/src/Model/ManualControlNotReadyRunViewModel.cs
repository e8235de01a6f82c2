using System;
using System.Windows.Input;
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Service;
using Xamarin.Forms;

namespace SmartKeyPad.Model
{
    /// <summary>
    /// Shows which ready-to-run conditions failed, from a model filled by
    /// ManualControlViewModel.CheckReadyToRun, and offers an error reset.
    /// </summary>
    public class ManualControlNotReadyRunViewModel : SmartKeyPadBaseModel
    {
        public ManualControlNotReadyRunViewModel(INavigation navigation, ManualControlModel.ManualControlCheckReadyToRunModel checkReadyToRunModel)
        {
            this.navigation = navigation;
            CommandResetError = new Command(onCommandResetError);
            BackCommand = new Command(OnBack);
            // Each model flag is true when its condition is met, so negating it makes each
            // property true exactly when that condition blocks running and should be shown.
            this.NotManualMode = (!checkReadyToRunModel._notManualMode);
            this.NotReady = (!checkReadyToRunModel._notReady);
            this.FaultActive = (!checkReadyToRunModel._faultActive);
            this.NoVoltage = (!checkReadyToRunModel._noVoltage);
            this.QuickStop = (!checkReadyToRunModel._quickStop);
            this.StoActive = (!checkReadyToRunModel._stoActive);
        }
        #region Check Not Ready To Run Property
        /// <summary>
        /// For Ready To Run - Property for Drive not ready state
        /// </summary>
        public bool NotReady { get { return notReady; } set { ChangeAndNotify(ref notReady, value); } }

        /// <summary>
        /// For Ready To Run - Property for Drive target mode is manual mode.
        /// </summary>
        public bool NotManualMode { get { return notManualMode; } set { ChangeAndNotify(ref notManualMode, value); } }

        /// <summary>
        /// For Ready To Run - Sub Object has faulty condition
        /// </summary>
        public bool FaultActive { get { return faultActive; } set { ChangeAndNotify(ref faultActive, value); } }

        /// <summary>
        /// For Ready To Run - Sub Object had voltage
        /// </summary>
        public bool NoVoltage { get { return noVoltage; } set { ChangeAndNotify(ref noVoltage, value); } }

        /// <summary>
        /// For Ready To Run - Sub Object is not stopped by quick stop
        /// </summary>
        public bool QuickStop { get { return quickStop; } set { ChangeAndNotify(ref quickStop, value); } }

        /// <summary>
        /// For Ready To Run - Drive in not safe torque off state
        /// </summary>
        public bool StoActive { get { return stoActive; } set { ChangeAndNotify(ref stoActive, value); } }
        #endregion
        #region interface implimentation
        /// <summary>
        /// Gets or sets the Command Reset Error.
        /// </summary>
        public ICommand CommandResetError { get { return commandResetError; } set { ChangeAndNotify(ref commandResetError, value); } }

        /// <summary>
        /// Called when [command reset error].
        /// </summary>
        /// <param name="sender">The sender.</param>
        private async void onCommandResetError(object sender)
        {
            // The reset is fire-and-forget from an async void handler, so an exception thrown by
            // ResetError is not caught here.
            await DependencyService.Get<IDeviceManager>().ResetError();
        }


        /// <summary>
        /// Gets the Back Command.
        /// </summary>
        public ICommand BackCommand { get; }

        /// <summary>
        /// Invoked when Clicked Back Button.
        /// </summary>
        private void OnBack()
        {
            // The returned task is not awaited, so the command returns before the modal pop
            // finishes.
            this.navigation.PopModalAsync();
        }

        #endregion

        #region IDisposable Support
        private INavigation navigation;
        private ICommand commandResetError;
        private bool notReady;
        private bool notManualMode;
        private bool faultActive;
        private bool noVoltage;
        private bool quickStop;
        private bool stoActive;

        /// <summary>
        /// when dispose the object, release all the used resources.
        /// </summary>
        public override void Dispose()
        {
            // Nothing to release: this view model subscribes to no messages and starts no tasks.
            return;
        }
        #endregion
    }
}
