using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Service;
using System.Windows.Input;
using Xamarin.Forms;

namespace SmartKeyPad.Model
{
    /// <summary>
    /// Shows why control could not be taken, from a model filled by
    /// ManualControlViewModel.CheckReadyToTakeControl, and offers to inhibit the controller.
    /// </summary>
    internal class ManualControlNotReadyTakeControlViewModel : SmartKeyPadBaseModel
    {
        public ManualControlNotReadyTakeControlViewModel(INavigation navigation, ManualControlModel.ManualControlCheckReadyToTakeControlModel readyToTakeControlDataModel)
        {
            this.navigation = navigation;
            CommandInhibitController = new Command(onCommandInhibitController);
            BackCommand = new Command(OnBack);
            // The model flags are true when a condition is met; negating them makes each property
            // true only for a condition that blocks taking control.
            this.FullControl = (!readyToTakeControlDataModel._fullControl);
            this.NotInhibited = (!readyToTakeControlDataModel._notInhibited);
        }
        #region Check Ready To Take Control Property
        /// <summary>
        /// Property for Full Access State
        /// </summary>
        public bool FullControl { get { return fullControl; } set { ChangeAndNotify(ref fullControl, value); } }

        /// <summary>
        /// Property fir InControl Release
        /// </summary>
        public bool NotInhibited { get { return notInhibited; } set { ChangeAndNotify(ref notInhibited, value); } }
        #endregion

        #region interface implimentation
        /// <summary>
        /// Gets or sets the Command Inhibit Controller.
        /// </summary>
        public ICommand CommandInhibitController { get { return commandInhibitController; } set { ChangeAndNotify(ref commandInhibitController, value); } }

        /// <summary>
        /// Called when [command inhibit controller].
        /// </summary>
        /// <param name="sender">The sender.</param>
        private async void onCommandInhibitController(object sender)
        {
            // InhibitController - Streamline the Process to inhibit the Controller 
            await DriveCommunicationService.SharedInstance.ReadWriteSingleParameter<bool>(GCIRequestType.WriteParameter, "2822", 1.ToString(), 0.ToString(), GCIParameterDataType.NONE, "", false);
        }

        /// <summary>
        /// Gets the Back Command.
        /// </summary>
        public ICommand BackCommand { get; }

        /// <summary>
        /// Invoked when clicked Back Button.
        /// </summary>
        private void OnBack()
        {
            // PopModalAsync is not awaited, so navigation completes after this method has
            // returned.
            this.navigation.PopModalAsync();
        }

        #endregion
        #region IDisposable Support
        private INavigation navigation;
        private ICommand commandInhibitController;
        private bool fullControl;
        private bool notInhibited;

        /// <summary>
        /// when dispose the object, release all the used resources.
        /// </summary>
        public override void Dispose()
        {
            // Nothing to release: no subscriptions or background work are held here.
            return;
        }
        #endregion
    }
}
