/*
 * Shows a device's monitoring counters and operating times on a carousel page, with each value
 * paired with a title string. The constructor registers with MessagingCenter for
 * "UPDATE_DIAGNOSIS_PAGE" messages that DriveService sends with a MonitoringCounterModel payload.
 * The handler passes each payload to the private model property, whose setter copies every value
 * and title onto a bindable string property. Until the first message arrives, every string stays
 * empty. Dispose removes the registration, and the public subscribe and unsubscribe methods let
 * the owner stop and restart updates; both must use the same message key and type arguments to
 * pair up.
 */
namespace SmartKeyPad.ViewModel
{
    using SmartKeyPad.Service;
    using System;
    using Xamarin.Forms;
    using SmartKeyPad.Model;
    using SmartKeyPad.Util;

    public class MonitoringCounterViewModel : CarouselViewModelBase
    {
        private INavigation navigation;
        /// <summary>
        /// This setter is the only place where an incoming model reaches the view. It stores the
        /// model, then pushes each of its twenty-two values through the matching public setter so
        /// that ChangeAndNotify can update bound controls. It dereferences the value without a null
        /// check; the handler below, its only caller here, passes a value only after a type test
        /// that rejects null. The copies are a snapshot, so later changes to the same model object
        /// are not seen until it is assigned again.
        /// </summary>
        private MonitoringCounterModel MonitoringCounterModel
        {
            get => monitoringCounterModel;
            set
            {
                monitoringCounterModel = value;
                this.OperationTime = monitoringCounterModel.OperationTime;
                this.OperationTimePowerUnit = monitoringCounterModel.OperationTimePowerUnit;
                this.OperationTimeControlUnit = monitoringCounterModel.OperationTimeControlUnit;
                this.OperationTimePowerUnitTitle = monitoringCounterModel.OperationTimePowerUnitTitle;
                this.OperationTimeControlUnitTitle = monitoringCounterModel.OperationTimeControlUnitTitle;
                this.OperationTimeTitle = monitoringCounterModel.OperationTimeTitle;
                this.OperationTimeFanTitle = monitoringCounterModel.OperationTimeFanTitle;
                this.OperationTimeFan = monitoringCounterModel.OperationTimeFan;
                this.MainSwitchingCyclesTitle = monitoringCounterModel.MainSwitchingCyclesTitle;
                this.RelaySwitchingCyclesTitle = monitoringCounterModel.RelaySwitchingCyclesTitle;
                this.ShortCircuitCounterTitle = monitoringCounterModel.ShortCircuitCounterTitle;
                this.EarthFaultCounterTitle = monitoringCounterModel.EarthFaultCounterTitle;
                this.ClampActiveTitle = monitoringCounterModel.ClampActiveTitle;
                this.MotorValueTitle = monitoringCounterModel.MotorValueTitle;
                this.GeneratorValueTitle = monitoringCounterModel.GeneratorValueTitle;
                this.MainSwitchingCycles = monitoringCounterModel.MainSwitchingCycles;
                this.RelaySwitchingCycles = monitoringCounterModel.RelaySwitchingCycles;
                this.ShortCircuitCounter = monitoringCounterModel.ShortCircuitCounter;
                this.EarthFaultCounter = monitoringCounterModel.EarthFaultCounter;
                this.ClampActive = monitoringCounterModel.ClampActive;
                this.MotorValue = monitoringCounterModel.MotorValue;
                this.GeneratorValue = monitoringCounterModel.GeneratorValue;
            }
        }

        /// <summary>
        /// Subscribing here means updates flow from the moment the view model exists; the
        /// navigation reference is only stored.
        /// </summary>
        public MonitoringCounterViewModel(INavigation navigation)
        {
            this.navigation = navigation;
            SubscribeMonitoringCounterDataListener();
        }

        #region Properties
        /// <summary>
        /// Every text backing field starts as an empty string rather than null, so bound labels
        /// show blank text until the first model arrives.
        /// </summary>
        private string generatorValue = string.Empty;
        public string GeneratorValue
        {
            get => generatorValue;
            set => ChangeAndNotify(ref generatorValue, value);
        }

        private string motorValue = string.Empty;
        public string MotorValue
        {
            get => motorValue;
            set => ChangeAndNotify(ref motorValue, value);
        }

        private string clampActive = string.Empty;
        public string ClampActive
        {
            get => clampActive;
            set => ChangeAndNotify(ref clampActive, value);
        }

        private string earthFaultCounter = string.Empty;
        public string EarthFaultCounter
        {
            get => earthFaultCounter;
            set => ChangeAndNotify(ref earthFaultCounter, value);
        }

        private string shortCircuitCounter = string.Empty;
        public string ShortCircuitCounter
        {
            get => shortCircuitCounter;
            set => ChangeAndNotify(ref shortCircuitCounter, value);
        }

        private string relaySwitchingCycles = string.Empty;
        public string RelaySwitchingCycles
        {
            get => relaySwitchingCycles;
            set => ChangeAndNotify(ref relaySwitchingCycles, value);
        }

        private string mainSwitchingCycles = string.Empty;
        public string MainSwitchingCycles
        {
            get => mainSwitchingCycles;
            set => ChangeAndNotify(ref mainSwitchingCycles, value);
        }

        private string operationTime = string.Empty;
        public string OperationTime
        {
            get => operationTime;
            set => ChangeAndNotify(ref operationTime, value);
        }

        /// <summary>
        /// The title fields hold the captions shown next to each value; they arrive inside the same
        /// message payload as the values, so captions and values always change together.
        /// </summary>
        private string generatorValueTitle = string.Empty;
        public string GeneratorValueTitle
        {
            get => generatorValueTitle;
            set => ChangeAndNotify(ref generatorValueTitle, value);
        }

        private string motorValueTitle = string.Empty;
        public string MotorValueTitle
        {
            get => motorValueTitle;
            set => ChangeAndNotify(ref motorValueTitle, value);
        }

        private string clampActiveTitle = string.Empty;
        public string ClampActiveTitle
        {
            get => clampActiveTitle;
            set => ChangeAndNotify(ref clampActiveTitle, value);
        }

        private string earthFaultCounterTitle = string.Empty;
        public string EarthFaultCounterTitle
        {
            get => earthFaultCounterTitle;
            set => ChangeAndNotify(ref earthFaultCounterTitle, value);
        }

        private string shortCircuitCounterTitle = string.Empty;
        public string ShortCircuitCounterTitle
        {
            get => shortCircuitCounterTitle;
            set => ChangeAndNotify(ref shortCircuitCounterTitle, value);
        }

        private string relaySwitchingCyclesTitle = string.Empty;
        public string RelaySwitchingCyclesTitle
        {
            get => relaySwitchingCyclesTitle;
            set => ChangeAndNotify(ref relaySwitchingCyclesTitle, value);
        }

        private string mainSwitchingCyclesTitle = string.Empty;
        public string MainSwitchingCyclesTitle
        {
            get => mainSwitchingCyclesTitle;
            set => ChangeAndNotify(ref mainSwitchingCyclesTitle, value);
        }

        private string operationTimeFan = string.Empty;
        public string OperationTimeFan
        {
            get => operationTimeFan;
            set => ChangeAndNotify(ref operationTimeFan, value);
        }

        private string operationTimeFanTitle = string.Empty;
        public string OperationTimeFanTitle
        {
            get => operationTimeFanTitle;
            set => ChangeAndNotify(ref operationTimeFanTitle, value);
        }

        private string operationTimeTitle = string.Empty;
        public string OperationTimeTitle
        {
            get => operationTimeTitle;
            set => ChangeAndNotify(ref operationTimeTitle, value);
        }

        private string operationTimeControlUnitTitle = string.Empty;
        public string OperationTimeControlUnitTitle
        {
            get => operationTimeControlUnitTitle;
            set => ChangeAndNotify(ref operationTimeControlUnitTitle, value);
        }

        private string operationTimePowerUnitTitle = string.Empty;
        public string OperationTimePowerUnitTitle
        {
            get => operationTimePowerUnitTitle;
            set => ChangeAndNotify(ref operationTimePowerUnitTitle, value);
        }

        private string operationTimePowerUnit = string.Empty;
        public string OperationTimePowerUnit
        {
            get => operationTimePowerUnit;
            set => ChangeAndNotify(ref operationTimePowerUnit, value);
        }

        private string operationTimeControlUnit = string.Empty;
        public string OperationTimeControlUnit
        {
            get => operationTimeControlUnit;
            set => ChangeAndNotify(ref operationTimeControlUnit, value);
        }

        /// <summary>
        /// Both visibility flags start true and nothing in this class changes them, so any hiding
        /// happens through their public setters from other code.
        /// </summary>
        private bool isRelaySwitchingCyclesVisible = true;
        public bool IsRelaySwitchingCyclesVisible
        {
            get => isRelaySwitchingCyclesVisible;
            set => ChangeAndNotify(ref isRelaySwitchingCyclesVisible, value);
        }

        private bool isOutputEnergyVisible = true;
        public bool IsOutputEnergyVisible
        {
            get => isOutputEnergyVisible;
            set => ChangeAndNotify(ref isOutputEnergyVisible, value);
        }

        /// <summary>
        /// These overrides report this page as the MonitoringCounter carousel view and tie it to
        /// the MonitorCounter polling type.
        /// </summary>
        public override CarouselViewType CarouselViewType => CarouselViewType.MonitoringCounter;

        public override PollingType PollingType => PollingType.MonitorCounter;

        /// <summary>
        /// Backing field for the private model property; it stays null until the first valid
        /// message is handled.
        /// </summary>
        MonitoringCounterModel monitoringCounterModel;

        #endregion

        /// <summary>
        /// Unsubscribes the monitoring counter data listener.
        /// </summary>
        public void UnsubscribeMonitoringCounterDataListener()
        {
            // Failures are logged with the method name instead of thrown, so Dispose, which calls
            // this, does not raise an exception from here.
            try
            {
                // The subscriber, sender type, payload type and message key must match the
                // Subscribe call below for the registration to be removed.
                MessagingCenter.Unsubscribe<DriveService, MonitoringCounterModel>(this, "UPDATE_DIAGNOSIS_PAGE");
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message, "UnsubscribeMonitoringCounterDataListener");
            }
        }

        /// <summary>
        /// Subscribes the monitoring counter data listener.
        /// </summary>
        public void SubscribeMonitoringCounterDataListener()
        {
            try
            {
                // The type arguments restrict delivery to messages sent by DriveService with a
                // MonitoringCounterModel payload under this exact key; the handler accepts object,
                // which the delegate allows.
                MessagingCenter.Subscribe<DriveService, MonitoringCounterModel>(this, "UPDATE_DIAGNOSIS_PAGE", OnUpdateMonitoringCounterPage);
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message, "SubscribeMonitoringCounterDataListener");
            }
        }

        /// <summary>
        /// Disposes the current instance
        /// </summary>
        public override void Dispose()
        {
            // Disposal only removes the message registration, so the handler stops receiving
            // updates after this call.
            UnsubscribeMonitoringCounterDataListener();
        }

        // update the diagnosis records if any change is triggered
        void OnUpdateMonitoringCounterPage(DriveService sender, object value)
        {
            // The type test rejects null and any other payload, leaving the current values
            // unchanged in that case.
            if (value is MonitoringCounterModel)
            {
                MonitoringCounterModel = (MonitoringCounterModel)value;
            }
        }
    }
}
