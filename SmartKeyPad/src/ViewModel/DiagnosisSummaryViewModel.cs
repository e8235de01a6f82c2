/*
 * Receives diagnosis summary updates that DriveService publishes through Xamarin.Forms
 * MessagingCenter under the key "UPDATE_DIAGNOSIS_PAGE", and spreads each DiagnosisSummeryModel
 * across bindable properties for the summary carousel page. The constructor subscribes right away,
 * and Dispose unsubscribes, so an instance keeps receiving updates until it is disposed. For each
 * model message, the private model setter copies the text and icon fields first. If the topmost
 * modal page is a DiagnosisTrend view, a trend snapshot is then pushed. After that the three
 * gauges are copied, and IsUpdated is raised on the main thread. Tap commands open detail views
 * through the IController service registered for DiagnosisPage. A static tap flag tells the
 * disappearing handler whether to keep or reset the drive's speedometer state.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Model;
using SmartKeyPad.Model.Parser;
using SmartKeyPad.Service;
using SmartKeyPad.UI;
using SmartKeyPad.Utility;
using SmartKeyPad.Util;
using Xamarin.Forms;

namespace SmartKeyPad.ViewModel
{
    /// <summary>
    /// DiagnosisSummeryViewModel is viewmodel for diagnosis
    /// </summary>
    public class DiagnosisSummaryViewModel : CarouselViewModelBase
    {
        #region Private
        /// <summary>
        /// Used both to inspect the modal stack when an update arrives and to open detail views.
        /// Every handler that navigates checks it for null first, so a null navigation silently
        /// disables navigation and trend snapshots.
        /// </summary>
        private INavigation navigation;
        /// <summary>
        /// Latest model received from DriveService. It stays null until the first update message,
        /// which is why the three navigation commands check it for null before reading any of its
        /// fields.
        /// </summary>
        private DiagnosisSummeryModel diagnosisSummeryModel;
        /// <summary>
        /// Not created in the constructor but lazily on the first update message, so views bound to
        /// it see null until data has arrived at least once.
        /// </summary>
        private ICommand speedoMeterViewTapCommand;
        private string safetyStatusIcon = string.Empty;
        private string arrowRightIconOne = string.Empty;
        private string arrowRightIconTwo = string.Empty;
        private string safetyStatus = string.Empty;
        private string i2xtValueIcon = string.Empty;
        private string i2xtValue = string.Empty;
        private string ixtValue = string.Empty;
        private string ixtValueIcon = string.Empty;
        private string failureReasonIcon = string.Empty;
        private ICommand commandReadyToSwitch;
        private ICommand commandFailureReason;
        private ICommand commandApplicationCredits;
        private string deviceState = string.Empty;
        /// <summary>
        /// Starts as LED_HIDE and is then overwritten by the model's DeviceStateLED on every
        /// update.
        /// </summary>
        private LED deviceStateLED = LED.LED_HIDE;
        private string failureReason = string.Empty;
        private float speedometerMainValue;
        private string speedometerMainValueString;
        private string speedometerMainUnit;
        private float speedometerMainValueMin;
        private float speedometerMainValueMax;
        private float speedometerSecondValue;
        private string speedometerSecondValueString;
        private string speedometerSecondUnit;
        private float speedometerSecondValueMin;
        private float speedometerSecondValueMax;
        private float speedometerThirdValue;
        private string speedometerThirdValueString;
        private string speedometerThirdUnit;
        private float speedometerThirdValueMin;
        private float speedometerThirdValueMax;
        private string controlOrApplicationTitle = string.Empty;
        private string setpointOrStateTitle = string.Empty;
        private string controlOrApplicationInfo = string.Empty;
        private string setPointOrStateInfo = string.Empty;
        private ManualControlModel manualControlModel;
        private bool isManualTrayVisible;
        /// <summary>
        /// Toggled false at the start of each update and true after all gauges are copied, so it
        /// changes on every message and can serve as a refresh trigger.
        /// </summary>
        private bool isUpdated;
        private string arrowRightIconThree = string.Empty;
        private string creditsStatusIcon = string.Empty;
        private bool isSafetyVisible;
        private bool isApplicationCreditVisible;
        private string i2xtText = string.Empty;
        private string productTypeCheck;
        /// <summary>
        /// Static, so it is shared by every instance of this view model. The gauge tap handler sets
        /// it to true. OnDissappearing reads it and clears it to decide whether the drive's
        /// speedometer state survives the page disappearing.
        /// </summary>
        public static bool isSpeedometerViewTapped;
        #endregion

        /// <summary>
        /// DiagnosisSummaryViewModel constructor
        /// </summary>
        /// <param name="navigation">navigation</param>
        public DiagnosisSummaryViewModel(INavigation navigation)
        {
            // The navigation may be null. The update handler and the commands all test for that
            // before touching it.
            this.navigation = navigation;
            // Starts hidden. Nothing else in this class changes this value.
            IsManualTrayVisible = false;
            this.diagnosisSummeryModel = null;
            // These three commands are ready at construction. SpeedoMeterViewTapCommand is the
            // exception: it only appears once the first update message is handled.
            CommandReadyToSwitch = new Command(OnCommandReadyToSwitch);
            CommandFailureReason = new Command(OnCommandFailureReason);
            CommandApplicationCredits = new Command(OnApplicationCredits);
            // Binds the shared ManualControlModel singleton rather than a private copy, so every
            // view model that uses that instance sees the same state.
            this.ManualControlModel = ManualControlModel.ManualControlSharedInstace;
            // CommandPageDissappear is a public field, not a property, so this assignment raises
            // no change notification. A view must read it after construction for it to be seen.
            this.CommandPageDissappear = new Command(this.OnDissappearing);
            // A fixed label set once. Update messages never change it.
            I2xtText = "I²xt";
            // Subscribing here means updates can arrive as soon as construction finishes. The
            // subscription lasts until UnsubscribeDiagnosisDataListener runs, which Dispose does.
            this.SubscribeDiagnosisDataListener();
        }


        #region Public

        /// <summary>
        /// Fixed identity of this view model within the carousel, exposed through the base-class
        /// property.
        /// </summary>
        public override CarouselViewType CarouselViewType
        {
            get
            {
                // Always DiagnosisSummary, whatever data has been received.
                return CarouselViewType.DiagnosisSummary;
            }
        }

        public override PollingType PollingType
        {
            get
            {
                // Always reports the Summary polling type for this page.
                return PollingType.Summary;
            }
        }
        /// <summary>
        /// Is Safety Visible
        /// </summary>
        public bool IsSafetyVisible
        {
            // Never set directly by the update code. The model setter derives it: it is true when
            // SafetyStatus is non-empty.
            get
            {
                return isSafetyVisible;
            }
            set
            {
                this.ChangeAndNotify(ref isSafetyVisible, value, nameof(IsSafetyVisible));
            }
        }
        /// <summary>
        /// Is Application Credit Visible
        /// </summary>
        public bool IsApplicationCreditVisible
        {
            get
            {
                // Derived in the model setter. It is true when either ArrowRightIconThree or
                // CreditsStatusIcon is non-empty.
                return isApplicationCreditVisible;
            }
            set
            {
                this.ChangeAndNotify(ref isApplicationCreditVisible, value, nameof(IsApplicationCreditVisible));
            }
        }

        /// <summary>
        /// Safety Status Icon
        /// </summary>
        public string SafetyStatusIcon
        {
            get
            {
                // Copied from the model on each update, without transformation.
                return safetyStatusIcon;
            }
            set
            {
                this.ChangeAndNotify(ref safetyStatusIcon, value, nameof(SafetyStatusIcon));
            }
        }

        /// <summary>
        /// Credits Status Icon
        /// </summary>
        public string CreditsStatusIcon
        {
            get
            {
                // One of the two values that decide IsApplicationCreditVisible.
                return creditsStatusIcon;
            }
            set
            {
                this.ChangeAndNotify(ref creditsStatusIcon, value, nameof(CreditsStatusIcon));
            }
        }

        /// <summary>
        /// Arrow Right Icon One
        /// </summary>
        public string ArrowRightIconOne
        {
            get
            {
                // A non-empty value here is one of the preconditions for OnCommandReadyToSwitch to
                // open the cause view. An empty value makes that tap do nothing.
                return arrowRightIconOne;
            }
            set
            {
                this.ChangeAndNotify(ref arrowRightIconOne, value, nameof(ArrowRightIconOne));
            }
        }

        /// <summary>
        /// Arrow Right Icon Two
        /// </summary>
        public string ArrowRightIconTwo
        {
            get
            {
                // A non-empty value here is required before OnCommandFailureReason navigates. An
                // empty value makes the failure row inert.
                return arrowRightIconTwo;
            }
            set
            {
                this.ChangeAndNotify(ref arrowRightIconTwo, value, nameof(ArrowRightIconTwo));
            }
        }

        /// <summary>
        /// Arrow Right Icon Three
        /// </summary>
        public string ArrowRightIconThree
        {
            get
            {
                // The only icon checked by OnApplicationCredits. If it is empty, the credits
                // command does nothing, even when IsApplicationCreditVisible is true because
                // CreditsStatusIcon is set.
                return arrowRightIconThree;
            }
            set
            {
                this.ChangeAndNotify(ref arrowRightIconThree, value, nameof(ArrowRightIconThree));
            }
        }

        /// <summary>
        /// Safety Status
        /// </summary>
        public string SafetyStatus
        {
            get
            {
                // Its emptiness alone decides IsSafetyVisible. For example, "" gives false and any
                // other text gives true.
                return safetyStatus;
            }
            set
            {
                this.ChangeAndNotify(ref safetyStatus, value, nameof(SafetyStatus));
            }
        }

        /// <summary>
        /// I2Xt Value Icon
        /// </summary>
        public string I2xtValueIcon
        {
            get
            {
                return i2xtValueIcon;
            }
            set
            {
                this.ChangeAndNotify(ref i2xtValueIcon, value, nameof(I2xtValueIcon));
            }
        }

        /// <summary>
        /// I2Xt Value
        /// </summary>
        public string I2xtValue
        {
            get
            {
                // Displayed as the model supplies it. The trend snapshot separately parses this
                // model string by stripping a percent sign.
                return i2xtValue;
            }
            set
            {
                this.ChangeAndNotify(ref i2xtValue, value, nameof(I2xtValue));
            }
        }

        /// <summary>
        /// Ixt Value
        /// </summary>
        public string IxtValue
        {
            get
            {
                // The display string for ixt. The trend path turns the model's copy into a float
                // only when it contains "%".
                return ixtValue;
            }
            set
            {
                this.ChangeAndNotify(ref ixtValue, value, nameof(IxtValue));
            }
        }

        /// <summary>
        /// Ixt Value Icon
        /// </summary>
        public string IxtValueIcon
        {
            get
            {
                return ixtValueIcon;
            }
            set
            {
                this.ChangeAndNotify(ref ixtValueIcon, value, nameof(IxtValueIcon));
            }
        }
        /// <summary>
        /// Failure reason Icon
        /// </summary>
        public string FailureReasonIcon
        {
            get
            {
                return failureReasonIcon;
            }
            set
            {
                this.ChangeAndNotify(ref failureReasonIcon, value, nameof(FailureReasonIcon));
            }
        }

        /// <summary>
        ///  State
        /// </summary>
        public string DeviceState
        {
            get
            {
                // Must be non-empty on the model for OnCommandReadyToSwitch to navigate.
                return deviceState;
            }
            set
            {
                this.ChangeAndNotify(ref deviceState, value, nameof(DeviceState));
            }
        }

        /// <summary>
        /// Device State LED
        /// </summary>
        public LED DeviceStateLED
        {
            get
            {
                return deviceStateLED;
            }
            set
            {
                this.ChangeAndNotify(ref deviceStateLED, value, nameof(DeviceStateLED));
            }
        }

        /// <summary>
        /// Control Application Title
        /// </summary>
        public string ControlOrApplicationTitle
        {
            get
            {
                return controlOrApplicationTitle;
            }
            set
            {
                this.ChangeAndNotify(ref controlOrApplicationTitle, value, nameof(ControlOrApplicationTitle));
            }
        }
        /// <summary>
        /// Control Application Value
        /// </summary>
        public string ControlOrApplicationInfo
        {
            get
            {
                return controlOrApplicationInfo;
            }
            set
            {
                this.ChangeAndNotify(ref controlOrApplicationInfo, value, nameof(ControlOrApplicationInfo));
            }
        }
        /// <summary>
        /// Setpoint Title
        /// </summary>
        public string SetpointOrStateTitle
        {
            get
            {
                return setpointOrStateTitle;
            }
            set
            {
                this.ChangeAndNotify(ref setpointOrStateTitle, value, nameof(SetpointOrStateTitle));
            }
        }
        /// <summary>
        /// Setpoint Value
        /// </summary>
        public string SetPointOrStateInfo
        {
            get
            {
                return setPointOrStateInfo;
            }
            set
            {
                this.ChangeAndNotify(ref setPointOrStateInfo, value, nameof(SetPointOrStateInfo));
            }
        }

        /// <summary>
        /// FailureReason is used for display in UI
        /// </summary>
        public string FailureReason
        {
            // Must be non-empty on the model, together with a matching error hint, before the
            // failure reason view opens.
            get
            {
                return failureReason;
            }
            set
            {
                this.ChangeAndNotify(ref failureReason, value, nameof(FailureReason));
            }
        }

        /// <summary>
        /// Command to Speedo Meter Tap
        /// </summary>
        public ICommand SpeedoMeterViewTapCommand
        {
            get
            {
                return speedoMeterViewTapCommand;
            }
            set
            {
                this.ChangeAndNotify(ref speedoMeterViewTapCommand, value, nameof(SpeedoMeterViewTapCommand));
            }
        }

        /// <summary>
        /// Ready to switch on/off command
        /// </summary>
        public ICommand CommandReadyToSwitch
        {
            // Set once in the constructor. The setter exists so a view could replace it with a
            // notification.
            get { return commandReadyToSwitch; }
            set { this.ChangeAndNotify(ref commandReadyToSwitch, value, nameof(CommandReadyToSwitch)); }
        }
        /// <summary>
        /// Failure reason command
        /// </summary>
        public ICommand CommandFailureReason
        {
            get { return commandFailureReason; }
            set { this.ChangeAndNotify(ref commandFailureReason, value, nameof(CommandFailureReason)); }
        }

        /// <summary>
        /// Command to open used application credits
        /// </summary>
        public ICommand CommandApplicationCredits
        {
            get
            {
                return commandApplicationCredits;
            }
            set
            {
                this.ChangeAndNotify(ref commandApplicationCredits, value, nameof(CommandApplicationCredits));
            }
        }

        /// <summary>
        /// IsManualTrayVisible is used to get and set manual tray visibility
        /// </summary>
        public bool IsManualTrayVisible
        {
            // Initialised to false in the constructor. Like every setter here, it passes the
            // backing field by reference together with the property name to ChangeAndNotify.
            get { return isManualTrayVisible; }
            set { this.ChangeAndNotify(ref isManualTrayVisible, value, nameof(IsManualTrayVisible)); }
        }

        /// <summary>
        /// Speedo Meter MAin Value
        /// </summary>
        public float SpeedoMeterMainValue
        {
            get
            {
                // Copied from the model in UpdateMainSpeedometer after the text fields. Min and
                // max come from the same message, so all three describe one reading.
                return speedometerMainValue;
            }
            set
            {
                this.ChangeAndNotify(ref speedometerMainValue, value, nameof(SpeedoMeterMainValue));
            }
        }

        /// <summary>
        /// Speedo Meter MAin Value String
        /// </summary>
        public string SpeedoMeterMainValueString
        {
            get
            {
                // Taken from the model's separate SpeedoMeterMainValueStr, not formatted from the
                // float here, so the text and the needle value can differ in precision.
                return speedometerMainValueString;
            }
            set
            {
                this.ChangeAndNotify(ref speedometerMainValueString, value, nameof(SpeedoMeterMainValueString));
            }
        }

        /// <summary>
        /// Speedo Meter MAin Unit
        /// </summary>
        public string SpeedoMeterMainUnit
        {
            get
            {
                return speedometerMainUnit;
            }
            set
            {
                this.ChangeAndNotify(ref speedometerMainUnit, value, nameof(SpeedoMeterMainUnit));
            }
        }

        /// <summary>
        /// Speedo Meter MAin Min Value
        /// </summary>
        public float SpeedoMeterMainValueMin
        {
            get
            {
                return speedometerMainValueMin;
            }
            set
            {
                this.ChangeAndNotify(ref speedometerMainValueMin, value, nameof(SpeedoMeterMainValueMin));
            }
        }

        /// <summary>
        /// Speedo Meter MAin Max Value
        /// </summary>
        public float SpeedoMeterMainValueMax
        {
            get
            {
                return speedometerMainValueMax;
            }
            set
            {
                this.ChangeAndNotify(ref speedometerMainValueMax, value, nameof(SpeedoMeterMainValueMax));
            }
        }

        /// <summary>
        /// SpeedoMeter Second Value
        /// </summary>
        public float SpeedoMeterSecondValue
        {
            get
            {
                // Filled by UpdateSecondSpeedometer on every model message, along with its string,
                // unit and limits.
                return speedometerSecondValue;
            }
            set
            {
                this.ChangeAndNotify(ref speedometerSecondValue, value, nameof(SpeedoMeterSecondValue));
            }
        }

        /// <summary>
        /// SpeedoMeter Second Value String
        /// </summary>
        public string SpeedoMeterSecondValueString
        {
            get
            {
                return speedometerSecondValueString;
            }
            set
            {
                this.ChangeAndNotify(ref speedometerSecondValueString, value, nameof(SpeedoMeterSecondValueString));
            }
        }

        /// <summary>
        /// SpeedoMeter Second Unit
        /// </summary>
        public string SpeedoMeterSecondUnit
        {
            get
            {
                return speedometerSecondUnit;
            }
            set
            {
                this.ChangeAndNotify(ref speedometerSecondUnit, value, nameof(SpeedoMeterSecondUnit));
            }
        }

        /// <summary>
        /// SpeedoMeter Second Min Value
        /// </summary>
        public float SpeedoMeterSecondValueMin
        {
            get
            {
                return speedometerSecondValueMin;
            }
            set
            {
                this.ChangeAndNotify(ref speedometerSecondValueMin, value, nameof(SpeedoMeterSecondValueMin));
            }
        }

        /// <summary>
        /// SpeedoMeter Second Max Value
        /// </summary>
        public float SpeedoMeterSecondValueMax
        {
            get
            {
                return speedometerSecondValueMax;
            }
            set
            {
                this.ChangeAndNotify(ref speedometerSecondValueMax, value, nameof(SpeedoMeterSecondValueMax));
            }
        }

        /// <summary>
        /// SpeedoMeter Third Value
        /// </summary>
        public float SpeedoMeterThirdValue
        {
            get
            {
                // Filled by UpdateThirdSpeedometer, which runs last among the three gauge updates.
                return speedometerThirdValue;
            }
            set
            {
                this.ChangeAndNotify(ref speedometerThirdValue, value, nameof(SpeedoMeterThirdValue));
            }
        }

        /// <summary>
        /// SpeedoMeter Third Value String
        /// </summary>
        public string SpeedoMeterThirdValueString
        {
            get
            {
                return speedometerThirdValueString;
            }
            set
            {
                this.ChangeAndNotify(ref speedometerThirdValueString, value, nameof(SpeedoMeterThirdValueString));
            }
        }

        /// <summary>
        ///SpeedoMeter Third Unit
        /// </summary>
        public string SpeedoMeterThirdUnit
        {
            get
            {
                return speedometerThirdUnit;
            }
            set
            {
                this.ChangeAndNotify(ref speedometerThirdUnit, value, nameof(SpeedoMeterThirdUnit));
            }
        }

        /// <summary>
        /// SpeedoMeter Third Min Value
        /// </summary>
        public float SpeedoMeterThirdValueMin
        {
            get
            {
                return speedometerThirdValueMin;
            }
            set
            {
                this.ChangeAndNotify(ref speedometerThirdValueMin, value, nameof(SpeedoMeterThirdValueMin));
            }
        }

        /// <summary>
        /// SpeedoMeter Third Max Value
        /// </summary>
        public float SpeedoMeterThirdValueMax
        {
            get
            {
                return speedometerThirdValueMax;
            }
            set
            {
                this.ChangeAndNotify(ref speedometerThirdValueMax, value, nameof(SpeedoMeterThirdValueMax));
            }
        }

        /// <summary>
        /// ManualControlModel is used to get and set manual control model
        /// </summary>
        public ManualControlModel ManualControlModel
        {
            // Points at the shared singleton assigned in the constructor.
            get { return manualControlModel; }
            // A string literal is used here instead of nameof. It yields the same name, so
            // renaming the property would require editing this text too.
            set { this.ChangeAndNotify(ref manualControlModel, value, "ManualControlModel"); }
        }

        /// <summary>
        /// I2Xt Text
        /// </summary>
        public string I2xtText
        {
            get
            {
                return i2xtText;
            }
            set
            {
                this.ChangeAndNotify(ref i2xtText, value, nameof(I2xtText));
            }
        }

        /// <summary>
        /// To notify data is Updated or not
        /// </summary>
        public bool IsUpdated
        {
            get
            {
                // A false-to-true pulse per message. The true half is posted to the main thread in
                // OnUpdateSummeryPage.
                return isUpdated;
            }
            set
            {
                this.ChangeAndNotify(ref isUpdated, value, nameof(IsUpdated));
            }
        }

        /// <summary>
        /// Product Type Check of the connected drive
        /// </summary>
        public string ProductTypeCheck
        {
            get
            {
                // Comes from DriveService's connected drive, not from the model, even though it is
                // refreshed inside the model setter.
                return productTypeCheck;
            }

            set
            {
                this.ChangeAndNotify(ref productTypeCheck, value, nameof(ProductTypeCheck));
            }
        }

        /// <summary>
        /// Command to Page Dissappearing
        /// </summary>
        public ICommand CommandPageDissappear;

        /// <summary>
        /// Must use the same sender type, argument type and message key as
        /// SubscribeDiagnosisDataListener, or the subscription is not removed. Any exception is
        /// only logged with its message, so callers never see a failure.
        /// </summary>
        public void UnsubscribeDiagnosisDataListener()
        {
            try
            {
                Xamarin.Forms.MessagingCenter.Unsubscribe<SmartKeyPad.Service.DriveService, SmartKeyPad.Model.DiagnosisSummeryModel>(this, "UPDATE_DIAGNOSIS_PAGE");
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// Public, so a caller that unsubscribed can resume updates. The handler takes object
        /// rather than DiagnosisSummeryModel, which the method-group conversion accepts through
        /// parameter contravariance. That is why the handler checks the payload type itself.
        /// </summary>
        public void SubscribeDiagnosisDataListener()
        {
            try
            {
                Xamarin.Forms.MessagingCenter.Subscribe<SmartKeyPad.Service.DriveService, SmartKeyPad.Model.DiagnosisSummeryModel>(this, "UPDATE_DIAGNOSIS_PAGE", OnUpdateDiagnosisSummaryPage);
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed. If subscribing fails, the page simply never
                // receives updates.
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
        }

        #endregion Public

        #region Private

        /// <summary>
        /// Model object for the current viewmodel.
        /// </summary>
        private DiagnosisSummeryModel DiagnosisSummeryModel
        {
            get
            {
                // Private. Only OnUpdateDiagnosisSummaryPage assigns it, always with a value
                // already checked to be a DiagnosisSummeryModel.
                return diagnosisSummeryModel;
            }
            set
            {
                // The field is stored before the copies below, because the command handlers read
                // the field, not the bindable properties, when deciding whether to navigate.
                this.diagnosisSummeryModel = value;

                // Each line pushes one model field into a notifying property. The order only
                // affects the order of change notifications, not the resulting values.
                this.DeviceState = this.diagnosisSummeryModel.DeviceState;
                this.DeviceStateLED = this.diagnosisSummeryModel.DeviceStateLED;
                this.ControlOrApplicationTitle = this.diagnosisSummeryModel.ControlOrApplicationTitle;
                this.ControlOrApplicationInfo = this.diagnosisSummeryModel.ControlOrApplicationInfo;
                this.SetpointOrStateTitle = this.diagnosisSummeryModel.SetPointOrStateTitle;
                this.SetPointOrStateInfo = this.diagnosisSummeryModel.SetPointOrStateInfo;
                this.FailureReason = this.diagnosisSummeryModel.FailureReason;
                this.FailureReasonIcon = this.diagnosisSummeryModel.FailureReasonIcon;
                // Read from the connected drive at update time, so it follows whichever drive
                // DriveService currently reports.
                this.ProductTypeCheck = DriveService.DriveServiceInstance.ConnectedDrive.ProductTypeCheck;
                this.IxtValue = diagnosisSummeryModel.IxtValue;
                this.I2xtValue = diagnosisSummeryModel.I2xtValue;
                this.I2xtValueIcon = diagnosisSummeryModel.I2xtValueIcon;
                this.SafetyStatus = diagnosisSummeryModel.SafetyStatus;
                this.SafetyStatusIcon = diagnosisSummeryModel.SafetyStatusIcon;
                this.CreditsStatusIcon = diagnosisSummeryModel.CreditsStatusIcon;
                this.ArrowRightIconOne = diagnosisSummeryModel.ArrowRightIconOne;
                this.ArrowRightIconTwo = diagnosisSummeryModel.ArrowRightIconTwo;
                this.ArrowRightIconThree = diagnosisSummeryModel.ArrowRightIconThree;
                // The check uses the property just assigned above. It must therefore come after
                // the SafetyStatus copy, or it would test the previous message's value.
                if (string.IsNullOrEmpty(this.SafetyStatus))
                {
                    IsSafetyVisible = false;
                }
                else
                {
                    IsSafetyVisible = true;
                }
                // Both icons are checked. For example, an empty ArrowRightIconThree with a
                // non-empty CreditsStatusIcon still shows the credits row, and only both empty
                // hides it.
                if (string.IsNullOrEmpty(this.ArrowRightIconThree) && string.IsNullOrEmpty(this.CreditsStatusIcon))
                {
                    IsApplicationCreditVisible = false;
                }
                else
                {
                    IsApplicationCreditVisible = true;
                }
            }
        }

        /// <summary>
        /// Event handler invoked upon receiving the drive service object.
        /// </summary>
        /// <param name="sender">drive service object</param>
        /// <param name="value">the diagnosis summary value</param>
        private void OnUpdateDiagnosisSummaryPage(DriveService sender, object value)
        {
            // Reset first, so that the true set at the end of OnUpdateSummeryPage is a change from
            // false on every message.
            IsUpdated = false;
            // The gauge tap command is created on the first message of any payload type and then
            // reused.
            if (SpeedoMeterViewTapCommand == null)
            {
                SpeedoMeterViewTapCommand = new Command(this.OnSpeedoMeterViewTapCommand);
            }

            // Payloads that are not a DiagnosisSummeryModel are ignored apart from the two steps
            // above.
            if (value is DiagnosisSummeryModel)
            {
                // Goes through the private setter, so all text, icon and visibility properties are
                // refreshed before the trend check and the gauge copy.
                this.DiagnosisSummeryModel = (DiagnosisSummeryModel)value;
                // The topmost modal page is the last element of ModalStack. The null and count
                // checks keep an empty or missing stack from being indexed.
                if (this.navigation != null && this.navigation.ModalStack != null && this.navigation.ModalStack.Count > 0)
                {
                    // The snapshot below is built only when that topmost modal page is reported as
                    // a DiagnosisTrend view, so trend data accumulates only while a trend view is
                    // showing.
                    if (DependencyService.Get<IController>().GetViewType(this.navigation.ModalStack[this.navigation.ModalStack.Count - 1]) == ViewType.DiagnosisTrend)
                    {
                        // Builds one trend sample from this message: each gauge's value, min, max,
                        // unit and format, plus ixt and I2xt as percentages. The ixt strings are
                        // parsed after removing "%". For example, "42.5%" becomes "42.5" and then
                        // 42.5f, while a string without "%" such as "--" is replaced by "0.0" and
                        // gives 0. Their units are fixed to "%", and their limits come from the
                        // model.
                        TrendViewModel.SharedInstance.ManageTrendStack(new TrendModel
                        {
                            SpeedoMeterMainValue = this.DiagnosisSummeryModel.SpeedoMeterMainValue,
                            SpeedoMeterMainValueMin = this.DiagnosisSummeryModel.SpeedoMeterMainValueMin,
                            SpeedoMeterMainValueMax = this.DiagnosisSummeryModel.SpeedoMeterMainValueMax,
                            SpeedoMeterMainUnit = this.DiagnosisSummeryModel.SpeedoMeterMainUnit,
                            SpeedoMeterMainFormat = this.DiagnosisSummeryModel.SpeedoMeterMainFormat,
                            SpeedoMeterSecondValue = this.DiagnosisSummeryModel.SpeedoMeterSecondValue,
                            SpeedoMeterSecondValueMin = this.DiagnosisSummeryModel.SpeedoMeterSecondValueMin,
                            SpeedoMeterSecondValueMax = this.DiagnosisSummeryModel.SpeedoMeterSecondValueMax,
                            SpeedoMeterSecondUnit = this.DiagnosisSummeryModel.SpeedoMeterSecondUnit,
                            SpeedoMeterSecondFormat = this.DiagnosisSummeryModel.SpeedoMeterSecondFormat,
                            SpeedoMeterThirdValue = this.DiagnosisSummeryModel.SpeedoMeterThirdValue,
                            SpeedoMeterThirdValueMin = this.DiagnosisSummeryModel.SpeedoMeterThirdValueMin,
                            SpeedoMeterThirdValueMax = this.DiagnosisSummeryModel.SpeedoMeterThirdValueMax,
                            SpeedoMeterThirdUnit = this.DiagnosisSummeryModel.SpeedoMeterThirdUnit,
                            SpeedoMeterThirdFormat = this.DiagnosisSummeryModel.SpeedoMeterThirdFormat,
                            IxtValue = float.Parse(this.DiagnosisSummeryModel.IxtValue.Contains("%")? this.DiagnosisSummeryModel.IxtValue.Replace("%", string.Empty) : "0.0"),
                            IxtValueMin = this.DiagnosisSummeryModel.IxtValueMin,
                            IxtValueMax = this.DiagnosisSummeryModel.IxtValueMax,
                            IxtUnit = "%",
                            I2xtValue = float.Parse(this.DiagnosisSummeryModel.I2xtValue.Contains("%") ? this.DiagnosisSummeryModel.I2xtValue.Replace("%", string.Empty) : "0.0"),
                           I2xtValueMin = this.DiagnosisSummeryModel.I2xtValueMin,
                           I2xtValueMax = this.DiagnosisSummeryModel.I2xtValueMax,
                           I2xtUnit = "%",
                        });
                    }
                }
                // Runs after the optional trend push, so gauge properties are updated only once
                // the snapshot has been taken from the same model.
                OnUpdateSummeryPage();
            }
        }

        /// <summary>
        /// To update Summery Page
        /// </summary>
        private void OnUpdateSummeryPage()
        {
            // Main, second and third gauges are copied in turn from the model stored by the
            // setter.
            this.UpdateMainSpeedometer();
            this.UpdateSecondSpeedometer();
            this.UpdateThirdSpeedometer();
            // Only this flag is marshalled to the main thread through
            // Device.BeginInvokeOnMainThread. The other properties are set on whichever thread
            // delivered the message.
            Device.BeginInvokeOnMainThread(() =>
            {
                IsUpdated = true;
            });

        }
        /// <summary>
        /// To update Speedo Meter Main Value
        /// </summary>
        private void UpdateMainSpeedometer()
        {
            // Value, limits, text and unit come from one model, so the main gauge shows a
            // consistent reading.
            this.SpeedoMeterMainValue = this.DiagnosisSummeryModel.SpeedoMeterMainValue;
            this.SpeedoMeterMainValueMin = this.DiagnosisSummeryModel.SpeedoMeterMainValueMin;
            this.SpeedoMeterMainValueMax = this.DiagnosisSummeryModel.SpeedoMeterMainValueMax;
            this.SpeedoMeterMainValueString = this.DiagnosisSummeryModel.SpeedoMeterMainValueStr;
            this.SpeedoMeterMainUnit = this.DiagnosisSummeryModel.SpeedoMeterMainUnit;
        }

        /// <summary>
        /// To update Speedo Meter Second Value
        /// </summary>
        private void UpdateSecondSpeedometer()
        {
            // Same copy as for the main gauge, with max assigned before min. Since each is a
            // separate property, the order does not change the result.
            this.SpeedoMeterSecondValue = this.DiagnosisSummeryModel.SpeedoMeterSecondValue;
            this.SpeedoMeterSecondValueMax = this.DiagnosisSummeryModel.SpeedoMeterSecondValueMax;
            this.SpeedoMeterSecondValueMin = this.DiagnosisSummeryModel.SpeedoMeterSecondValueMin;
            this.SpeedoMeterSecondValueString = this.DiagnosisSummeryModel.SpeedoMeterSecondValueStr;
            this.SpeedoMeterSecondUnit = this.DiagnosisSummeryModel.SpeedoMeterSecondUnit;
        }

        /// <summary>
        /// To update Speedo Meter Third Value
        /// </summary>
        private void UpdateThirdSpeedometer()
        {
            // The third gauge mirrors the other two, using the model's Third fields.
            this.SpeedoMeterThirdValue = this.DiagnosisSummeryModel.SpeedoMeterThirdValue;
            this.SpeedoMeterThirdValueMin = this.DiagnosisSummeryModel.SpeedoMeterThirdValueMin;
            this.SpeedoMeterThirdValueMax = this.DiagnosisSummeryModel.SpeedoMeterThirdValueMax;
            this.SpeedoMeterThirdValueString = this.DiagnosisSummeryModel.SpeedoMeterThirdValueStr;
            this.SpeedoMeterThirdUnit = this.DiagnosisSummeryModel.SpeedoMeterThirdUnit;
        }

        /// <summary>
        /// To handle Speedo MeterView Tap Command
        /// </summary>
        /// <param name="sender"></param>
        private async void OnSpeedoMeterViewTapCommand(object sender)
        {
            // Set before the sender check, so any tap marks the flag, even one whose parameter is
            // not a known element name.
            isSpeedometerViewTapped = true;
            // The command parameter is expected to be a string naming the tapped element.
            // Non-string parameters open nothing, but the flag stays set.
            if (sender != null && sender is string)
            {
                // These defaults apply when the name matches no case. An unknown string opens the
                // main gauge trend with an empty title.
                TrendValueEnum type = TrendValueEnum.TREND_VALUE_SPEEDOMETER_MAIN;
                string title = string.Empty;
                // Maps the element name to a trend type and takes the title from the stored model.
                // For example, "IxtValuePanel" gives TREND_VALUE_IXT_PANEL with the model's
                // IxtValueTitle.
                switch (sender as string)
                {
                    case "canvasSpeedometerSecond":
                        type = TrendValueEnum.TREND_VALUE_SPEEDOMETER_SECOND;
                        title = this.diagnosisSummeryModel.SpeedoMeterSecondTitle;
                        break;
                    case "canvasSpeedometerMain":
                        type = TrendValueEnum.TREND_VALUE_SPEEDOMETER_MAIN;
                        title = this.diagnosisSummeryModel.SpeedoMeterMainTitle;
                        break;
                    case "canvasSpeedometerThird":
                        type = TrendValueEnum.TREND_VALUE_SPEEDOMETER_THIRD;
                        title = this.diagnosisSummeryModel.SpeedoMeterThirdTitle;
                        break;
                    case "IxtValuePanel":
                        type = TrendValueEnum.TREND_VALUE_IXT_PANEL;
                        title = this.diagnosisSummeryModel.IxtValueTitle;
                        break;
                    case "I2xtValuePanel":
                        type = TrendValueEnum.TREND_VALUE_I2XT_PANEL;
                        title = this.diagnosisSummeryModel.I2xtValueTitle;
                        break;
                }

                // Without navigation nothing opens, yet isSpeedometerViewTapped remains true until
                // the next disappearance clears it.
                if (this.navigation != null)
                {
                    // The trend view receives a positional list: the trend type first, then the
                    // title.
                    List<object> parameter = new List<object> { type, title };
                    // Opens the trend view through the DiagnosisPage service. This is the
                    // navigation that OnDissappearing treats as not resetting speedometer state.
                    await DependencyService.Get<IController>().Services[typeof(DiagnosisPage)].CreateView(ViewType.DiagnosisTrend, this.navigation, parameter);
                }
            }
        }

        /// <summary>
        /// To Update Polling Status
        /// </summary>
        private void UpdatePollingStatus()
        {

            // Diagnosis polling is switched off only when ApplicationUtility.IsPresented is false.
            // Otherwise the polling flag is left as it was.
            if (ApplicationUtility.IsPresented == false)
            {
                DriveService.DriveServiceInstance.ShouldPollForDiagnosisData = false;
            }
        }

        /// <summary>
        /// MVVM command to switch on or off the  READY TO SWITCH ON command on drive
        /// </summary>
        /// <param name="sender">target</param>
        private async void OnCommandReadyToSwitch(object sender)
        {
            // All four conditions must hold: a received model, a non-empty DeviceState, a
            // non-empty first arrow icon, and navigation. For example, a model with DeviceState
            // set but ArrowRightIconOne empty makes this tap a no-op.
            if (this.diagnosisSummeryModel != null
                 && !string.IsNullOrEmpty(this.diagnosisSummeryModel.DeviceState)
                 && !string.IsNullOrEmpty(this.diagnosisSummeryModel.ArrowRightIconOne) && this.navigation != null)
            {             
                // Polling status is updated before the cause view is created, so the flag is
                // already settled when that view opens.
                UpdatePollingStatus();
                await DependencyService.Get<IController>().Services[typeof(DiagnosisPage)].CreateView(ViewType.DiagnosisCause, this.navigation, null);
            }
        }

        /// <summary>
        /// MVVM command to show Failure reason 
        /// </summary>
        private async void OnCommandFailureReason(object sender)
        {
            // Error hints are looked up by the connected drive's ProductType, not from the model,
            // so they depend on the drive DriveService reports at tap time.
            ErrorHint hints;
            hints = PackageManagerService.SharedInstance.GetErrorHints(DriveService.DriveServiceInstance.ConnectedDrive.ProductType);
            Model.Parser.Error errorHint = null;
            if (hints != null && this.diagnosisSummeryModel != null)
            {
                // List.Find returns the first hint whose ErrorNumber equals the model's
                // FailureCode, or null when none matches.
                errorHint = hints.ErrorHints.ErrorHintList.Find(
                delegate(Model.Parser.Error error)
                {
                    return error.ErrorNumber.Equals(this.diagnosisSummeryModel.FailureCode);
                });
            }

            // The matched hint is used only as a gate. Without a hint for the current FailureCode,
            // the logbook cause view never opens, even when a failure reason is displayed.
            if (this.diagnosisSummeryModel != null
                 && errorHint != null
                 && !string.IsNullOrEmpty(this.diagnosisSummeryModel.FailureReason)
                 && !string.IsNullOrEmpty(this.diagnosisSummeryModel.ArrowRightIconTwo) && this.navigation != null)
            {
                UpdatePollingStatus();
                // The logbook cause view receives the failure code first and the reason text
                // second.
                List<object> parameter = new List<object> { this.diagnosisSummeryModel.FailureCode, this.diagnosisSummeryModel.FailureReason };
                await DependencyService.Get<IController>().Services[typeof(DiagnosisPage)].CreateView(ViewType.DiagnosisLogbookCause, this.navigation, parameter);
            }
        }

        /// <summary>
        /// MVVM command to show used application credits
        /// </summary>
        private async void OnApplicationCredits(object sender)
        {
            // Unlike the row's visibility, which also considers CreditsStatusIcon, navigation here
            // depends only on ArrowRightIconThree being non-empty.
            if (this.diagnosisSummeryModel != null
                 && !string.IsNullOrEmpty(this.diagnosisSummeryModel.ArrowRightIconThree) 
                 && this.navigation != null)
            {
                // Polling is handled the same way as in the other two commands before the credits
                // view opens.
                UpdatePollingStatus();
                await DependencyService.Get<IController>().Services[typeof(DiagnosisPage)].CreateView(ViewType.ApplicationCredits, this.navigation, null);
            }
        }

        /// <summary>
        /// To handle view Disappare i.e. ViewDisappearing
        /// </summary>
        private void OnDissappearing()
        {
            // When the disappearance was caused by a gauge tap opening a trend view, the
            // speedometer state is kept and the flag is cleared for next time. Any other
            // disappearance, including the cause, failure and credits navigations, asks
            // DriveService to reset speedometer state.
            if (!isSpeedometerViewTapped)
            {
                DriveService.DriveServiceInstance.ResetSpeedometerState();
            }
            else
            {
                isSpeedometerViewTapped = false;
            }
        }

        /// <summary>
        /// Only removes the MessagingCenter subscription. It does not call the base implementation
        /// or release anything else.
        /// </summary>
        public override void Dispose()
        {
            this.UnsubscribeDiagnosisDataListener();
        }
        #endregion
    }
}
