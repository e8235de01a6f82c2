/*
 * Decides whether the keypad may open the manual-control screen for the connected drive. On
 * construction it starts keep-alive polling and subscribes to the "OnStop Called" message.
 * ShowManualControl then runs two gates in order. Each gate reads a block of drive parameters,
 * derives flags into a shared check model and, when it fails, opens a not-ready view with that
 * model through the NotReadyToTakeControl or NotReadyToRun setter. Only when both gates pass is
 * the ManualControlMain view created, and the stop handler waits for the background write started
 * on appearing before unsubscribing.
 */
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Model.Parser;
using SmartKeyPad.Service;
using SmartKeyPad.Util;
using SmartKeyPad.Utility;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SmartKeyPad.Model
{
    /// <summary>
    /// Holds one check model per gate; the same two instances are refilled on every check and
    /// handed to the not-ready view models, which show each flag negated.
    /// </summary>
    public class ManualControlViewModel : SmartKeyPadBaseModel
    {
        /// <summary>
        /// Polling and the message subscription start here, not when the view appears; Dispose or
        /// the stop message removes the subscription, but nothing in this class stops the polling.
        /// </summary>
        public ManualControlViewModel(INavigation navigation)
        {
            this.navigation = navigation;
            checkReadyToRunModel = new ManualControlModel.ManualControlCheckReadyToRunModel();
            checkReadyToTakeControlModel = new ManualControlModel.ManualControlCheckReadyToTakeControlModel();

            MenuCommand = new Command(OnMenuCommand);
            AppearingCommand = new Command(OnAppearing);
            // To use polling timer to keep the communication always ongoing
            DependencyService.Get<IDeviceManager>().StartPollingForType(PollingType.KeepAlive);

            // To Hear the Event OnStop to wait for the pending write task and stop listening.
            MessagingCenter.Subscribe<Object>(this, "OnStop Called", OnStopCalled);
        }

        /// <summary>
        /// Called when [stop called].
        /// </summary>
        /// <param name="obj">The object.</param>
        private void OnStopCalled(Object obj)
        {
            // Only a write that is still running is waited for; a finished task, or a null one
            // before the view has appeared, is left as is.
            if (task1 != null && (!task1.IsCompleted))
            {
                // Wait blocks the calling thread until the background write of 0 to 2602:3
                // finishes, so stop handling does not return while that write is in flight.
                task1.Wait(); 
                task1.Dispose();
                task1 = null;
            }
            // Unsubscribing inside the handler means later "OnStop Called" messages no longer
            // reach this instance.
            MessagingCenter.Unsubscribe<Object>(this, "OnStop Called");
        }

        /// <summary>
        /// Shows the manual control screen.
        /// </summary>
        public async void ShowManualControl()
        {
            // CheckReadyToTakeControl is async void and not awaited. On a failing gate,
            // NotReadyToTakeControl becomes true before the call returns. On the passing path it
            // is set to false only after the 2602:3 write completes, which can be after this test
            // runs, and then the flag's earlier value is read (false on a new instance).
            CheckReadyToTakeControl(); //This method only checks whether the Host assume the FULL CONTROL at that time

            if (!NotReadyToTakeControl)
            {
                CheckReadyToRun(); //This method check whether the Drive is Manual Mode and other inner conditions
                // CheckReadyToRun is synchronous, so NotReadyToRun is already current here, and a
                // failing condition has already opened the not-ready-to-run view through its
                // setter.
                if (!NotReadyToRun)
                {
                    // The main view receives no data model.
                    await DependencyService.Get<IController>().CreateView(ViewType.ManualControlMain, navigation, null);
                }
            }
        }

        /// <summary>
        /// Checks the ready to take control.
        /// </summary>
        private async void CheckReadyToTakeControl()
        {
            // Both values are fetched in one block request, addressed as index:subindex text.
            string[] parameterIndices = new string[] { "282B:1", "6041:0" };
            IndexObjectList indexObjectList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;

            // Wait blocks until the block read finishes; the actualValue reads below expect it to
            // be done.
            DriveService.DriveServiceInstance.readBlockofParameter(indexObjectList, parameterIndices).Wait();

            LxdObject lxdObject282B = DriveService.DriveServiceInstance.GetIndexObjectSubObject("282B:1", indexObjectList);
            LxdObject lxdObject6041 = DriveService.DriveServiceInstance.GetIndexObjectSubObject("6041:0", indexObjectList);

            // Convert.ToInt32 takes the boxed actualValue; a null value converts to 0.
            int value282B = Convert.ToInt32(lxdObject282B.actualValue);
            int value6041 = Convert.ToInt32(lxdObject6041.actualValue);

            // Only the lowest three bits are kept, e.g. 0x8037 & 7 = 7 and 0x8033 & 7 = 3.
            value6041 = value6041 & 7;

            // _fullControl is false exactly when 282B:1 reads 8, and _notInhibited is false
            // exactly when those three bits are all set; either false flag fails the gate.
            checkReadyToTakeControlModel._fullControl = (value282B != 8);
            checkReadyToTakeControlModel._notInhibited = (value6041 != 7);

            if (!checkReadyToTakeControlModel._fullControl || !checkReadyToTakeControlModel._notInhibited)
            {
                NotReadyToTakeControl = true;
            }
            else
            {
                // On the passing path the value 2 is written to 2602:3 before the flag is cleared;
                // OnAppearing writes 0 to the same parameter.
                await DriveService.DriveServiceInstance.WriteParameterValue("2602:3", 2);
                NotReadyToTakeControl = false;
            }
        }

        /// <summary>
        /// Checks the ready to run.
        /// </summary>
        private void CheckReadyToRun()
        {
            // 6041:0 is read again together with 282B:1 and 282A:5 rather than reusing the first
            // gate's values.
            string[] parameterIndices = new string[] { "282B:1", "282A:5", "6041:0" };
            IndexObjectList indexObjectList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;

            DriveService.DriveServiceInstance.readBlockofParameter(indexObjectList, parameterIndices).Wait();

            LxdObject lxdObject282B = DriveService.DriveServiceInstance.GetIndexObjectSubObject("282B:1", indexObjectList);
            LxdObject lxdObject282A = DriveService.DriveServiceInstance.GetIndexObjectSubObject("282A:5", indexObjectList);
            LxdObject lxdObject6041 = DriveService.DriveServiceInstance.GetIndexObjectSubObject("6041:0", indexObjectList);

            int value282B = Convert.ToInt32(lxdObject282B.actualValue);
            int value282A = Convert.ToInt32(lxdObject282A.actualValue);
            int value6041 = Convert.ToInt32(lxdObject6041.actualValue);

            // Each mask isolates one bit, so each result is either 0 or the mask itself, which is
            // why the comparisons below test against 0, 16, 32 and 32768.
            int faultActive = value6041 & 8;
            int noVoltage = value6041 & 16;
            int quickStop = value6041 & 32;
            int stoActive = value6041 & 32768;

            // All six flags must be true to run: 282B:1 equal to 9, 282A:5 equal to 4, bit 8 of
            // 6041:0 clear and bits 16, 32 and 32768 set. For example 6041:0 = 0x8037 (32768 + 55)
            // has bit 8 clear and the other three set, so only the two other parameters decide.
            checkReadyToRunModel._notManualMode = (value282B == 9);
            checkReadyToRunModel._notReady = (value282A == 4);
            checkReadyToRunModel._faultActive = (faultActive == 0);
            checkReadyToRunModel._noVoltage = (noVoltage == 16);
            checkReadyToRunModel._quickStop = (quickStop == 32);
            checkReadyToRunModel._stoActive = (stoActive == 32768);

            if (!checkReadyToRunModel._notManualMode || !checkReadyToRunModel._notReady || !checkReadyToRunModel._faultActive || !checkReadyToRunModel._noVoltage || !checkReadyToRunModel._quickStop || !checkReadyToRunModel._stoActive)
            {
                NotReadyToRun = true;
            }
            else
            {
                NotReadyToRun = false;
            }
        }

        /// <summary>
        /// Gets or sets the not ready to take control.
        /// </summary>
        private bool NotReadyToTakeControl
        {
            get { return notReadyToTakeControl; }
            set
            {
                notReadyToTakeControl = value;
                // The field is stored first, then a true value opens the not-ready view on every
                // such assignment; the task returned by CreateView is not awaited.
                if (value)
                {
                    DependencyService.Get<IController>().CreateView(ViewType.ManualControlNotReadyTakeControl, navigation, checkReadyToTakeControlModel);
                }
            }
        }

        /// <summary>
        /// Gets or sets the not ready to run.
        /// </summary>
        private bool NotReadyToRun
        {
            get { return notReadyToRun; }
            set
            {
                notReadyToRun = value;
                if (value)
                {
                    // Receives checkReadyToRunModel as filled by the latest CheckReadyToRun, so
                    // the view shows the six flags of that read.
                    DependencyService.Get<IController>().CreateView(ViewType.ManualControlNotReadyRun, navigation, checkReadyToRunModel);
                }
            }
        }

        /// <summary>
        /// Stops listening for the OnStop event when the view model is disposed.
        /// </summary>
        public override void Dispose()
        {
            // Removes the same subscription as OnStopCalled, so whichever runs first ends message
            // delivery to this instance.
            MessagingCenter.Unsubscribe<Object>(this, "OnStop Called");
        }

        #region member declaration
        private INavigation navigation;

        public ICommand MenuCommand { get; }
        public ICommand AppearingCommand { get; }
        #endregion

        #region Private Implementation
        /// <summary>
        /// Called when [menu command].
        /// </summary>
        private void OnMenuCommand()
        {
            // IsPresented is forced through false before being set to true, so it changes value
            // even when the menu is already presented; IsMenuClicked is set between the two
            // assignments.
            if (ApplicationUtility.IsPresented)
            {
                ApplicationUtility.IsPresented = false;
            }
            ApplicationUtility.IsMenuClicked = true;
            ApplicationUtility.IsPresented = true;
        }

        /// <summary>
        /// Writes 0 to parameter 2602:3 in the background when the view appears.
        /// </summary>
        private async void OnAppearing()
        {
            // The write runs on the thread pool and task1 keeps its handle; a second appearing
            // replaces task1, so OnStopCalled waits only for the latest write.
            task1 = Task.Run(async () =>
            {
                await DriveService.DriveServiceInstance.WriteParameterValue("2602:3", 0);
            });
        }
        
        /// <summary>
        /// To Assign and save the changes: NotReadyToRun, NotReadyToTakeControl, checkReadyToTakeControlModel, checkReadyToRunModel
        /// </summary>
        ManualControlModel.ManualControlCheckReadyToRunModel checkReadyToRunModel;
        ManualControlModel.ManualControlCheckReadyToTakeControlModel checkReadyToTakeControlModel;
        /// <summary>
        /// Backing fields of the two gate properties; their setters open views, so assign through
        /// the properties when the view should open.
        /// </summary>
        private bool notReadyToTakeControl;
        private bool notReadyToRun;
        private Task task1;
        #endregion
    }
}
