/*
 * Drives a manual-control screen for a connected drive. The constructor reads a mode parameter,
 * finds the matching set-point parameter and its slider limits, starts polling and subscribes to
 * diagnosis and precondition messages. Each diagnosis snapshot is copied into three gauge property
 * groups and appended to a static 40-entry trend buffer that is also forwarded to TrendViewModel.
 * User actions (appear, drag, reverse, start, stop) read or write drive parameters through the
 * DriveService singleton. The slider holds a raw magnitude with the sign kept in IsNegative, and
 * display strings are that value times the subindex display factor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using SmartKeyPad.Service;
using SmartKeyPad.ViewModel;
using Xamarin.Forms;
using System.Collections;
using Xamarin.CommunityToolkit.UI.Views;
using System.Timers;
using System.Globalization;
using static SmartKeyPad.Service.DriveService;
using SmartKeyPad.Model.Parser;
using SmartKeyPad.Util;
using SmartKeyPad.BusinessLayer.ServiceLayer;

namespace SmartKeyPad.Model
{
    /// <summary>
    /// Binds one manual-control page: three gauges, a trend graph and a signed set-point slider.
    /// Setup happens only when a navigation object is supplied. With null navigation there is no
    /// set-point parameter, no subscriptions and no polling.
    /// </summary>
    public class ManualControlMainViewModel : SmartKeyPadBaseModel, IDisposable
    {
        #region Variables
        private INavigation navigation;
        private bool selectionMainVisible;
        private bool selectionSecondVisible;
        private bool selectionThirdVisible;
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
        private bool isUpdated;
        /// <summary>
        /// Static, so every instance shares it. It is also the lock object used by TrendListStack
        /// and ManageTrendStack, and ManageTrendStack keeps it at no more than MAX_TEND_VAL_COUNT
        /// entries.
        /// </summary>
        private static Queue<TrendModel> trendQueue = new Queue<TrendModel>();
        /// <summary>
        /// Trend capacity. Once 40 entries are queued, each new sample drops the oldest, and the
        /// TrendListStack setter prefills exactly this many zero samples.
        /// </summary>
        private const int MAX_TEND_VAL_COUNT = 40;
        private const string MIN_GRAPH_LIMIT = "-10s";
        /// <summary>
        /// SetData copies this into XMaxLabel as the right-hand x-axis label.
        /// </summary>
        private const string MAX_GRAPH_LIMIT = "t [s]";
        /// <summary>
        /// Mode read from parameter 282B:4 in the constructor. It selects subindex 6, 7 or 8 of
        /// object 2602 and decides whether limits come from 2915:0/2916:0 (mode 0) or from the
        /// subindex limits (modes 1 and 2). It also gives two decimal places in mode 1 and one in
        /// every other mode.
        /// </summary>
        int val282B_4;
        /// <summary>
        /// Created lazily on the first diagnosis update, so a gauge tap before any data arrives has
        /// no command to run.
        /// </summary>
        private ICommand speedoMeterViewTapCommand;
        /// <summary>
        /// Set-point object resolved in the constructor. Its AttrIndex and the subindex's
        /// attrSubIndex form the "index:subindex" key that is read and written. Both stay null when
        /// the mode is not 0 to 2 or a lookup fails, and then OnAppearing, OnDragCompleted and
        /// OnReverse do nothing.
        /// </summary>
        private IndexObject indexObject;
        private IndexSubObject indexSubObject;
        /// <summary>
        /// Slider value in raw drive units, held as a magnitude while the sign lives in IsNegative.
        /// Display strings are this value times GetFactorForDisplay.
        /// </summary>
        private double progressBarValue;
        private string progressBarValueString;
        private int minProgressBarValue;
        private string minProgressBarValueString;
        private int maxProgressBarValue;
        private string maxProgressBarValueString;
        private string unitValueString;
        /// <summary>
        /// Counter written to 2602:10 by Increment; OnStart resets it to 0.
        /// </summary>
        private int incrementValue;
        private string graphHeader = string.Empty;
        /// <summary>
        /// Starting graph styling. The constructor calls SetData right away, which overwrites text
        /// size and stroke size with 45 and 6.
        /// </summary>
        private int textSize = 30;
        private int graphStrokeSize = 1;
        private string graphStrokeColorHex = "#33b5e5";
        private int xyStrokeSize = 5;
        /// <summary>
        /// Which gauge feeds the trend graph. The constructor and gauge taps change it through
        /// SetData.
        /// </summary>
        private TrendValueEnum currentTrendValue = TrendValueEnum.TREND_VALUE_SPEEDOMETER_MAIN;
        private string xMinLabel = string.Empty;
        private string xMaxLabel = string.Empty;
        #endregion
        #region Constructor
        /// <summary>
        /// Steps run in this order: read the mode, resolve the set-point and its limits, select the
        /// main gauge, reset the trend buffer to zeros, then subscribe and start polling. This way
        /// the first diagnosis update lands on a filled buffer with the limits already set. For a
        /// mode other than 0 to 2, only the set-point part is skipped.
        /// </summary>
        public ManualControlMainViewModel(INavigation navigation)
        {
            this.navigation = navigation;
            AppearingCommand = new Command(OnAppearing);
            DisappearingCommand = new Command(OnDisappearing);
            BackCommand = new Command(OnBack);
            DragCompletedCommand = new Command(OnDragCompleted);
            StartCommand = new Command(OnStart);
            StopCommand = new Command(OnStop);
            ReverseCommand = new Command(OnReverse);
            if (this.navigation != null)
            {
                // int.TryParse leaves val282B_4 at 0 when the reading does not parse, which
                // selects the first case below.
                int.TryParse(DriveService.DriveServiceInstance.ReadValueOfParameter<string>("282B:4"), out val282B_4);
                switch (val282B_4)
                {
                    case 0: // rpm
                        var indexList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;
                        indexObject = DriveService.DriveServiceInstance.GetIndexObject("2602", indexList);
                        if (indexObject != null)
                        {

                            // The subindex is looked up in the array form of the object first, and
                            // in the record form only if that gives null. Each mode repeats this
                            // pattern.
                            indexSubObject = DriveService.DriveServiceInstance.GetIndexSubObject("6", indexObject.SubIndexObjectArray);
                            if (indexSubObject == null)
                            {
                                indexSubObject = DriveService.DriveServiceInstance.GetIndexSubObject("6", indexObject.SubIndexObjectRecord);
                            }
                            if (indexSubObject != null)
                            {
                                // Mode 0 takes its bar limits from two separate drive parameters
                                // rather than from the subindex limits.
                                SetValuesForProgressBar(true);
                            }
                        }
                        break;
                    case 1: // men/min
                        indexList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;
                        indexObject = DriveService.DriveServiceInstance.GetIndexObject("2602", indexList);
                        if (indexObject != null)
                        {

                            indexSubObject = DriveService.DriveServiceInstance.GetIndexSubObject("7", indexObject.SubIndexObjectArray);
                            if (indexSubObject == null)
                            {
                                indexSubObject = DriveService.DriveServiceInstance.GetIndexSubObject("7", indexObject.SubIndexObjectRecord);
                            }
                            if (indexSubObject != null)
                            {
                                // Modes 1 and 2 both use the subindex limits. They differ in which
                                // subindex is used and in the number of decimal places shown.
                                SetValuesForProgressBar(false);
                            }
                        }
                        break;
                    case 2: // m/s
                        indexList = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;
                        indexObject = DriveService.DriveServiceInstance.GetIndexObject("2602", indexList);
                        if (indexObject != null)
                        {

                            indexSubObject = DriveService.DriveServiceInstance.GetIndexSubObject("8", indexObject.SubIndexObjectArray);
                            if (indexSubObject == null)
                            {
                                indexSubObject = DriveService.DriveServiceInstance.GetIndexSubObject("8", indexObject.SubIndexObjectRecord);
                            }
                            if (indexSubObject != null)
                            {
                                SetValuesForProgressBar(false);
                            }
                        }
                        break;
                }
                SelectionMainVisible = true;
                // SetData accepts only a two-element list of a TrendValueEnum and a string. This
                // selects the main gauge for the trend graph with an empty title.
                List<object> tempData = new List<object>()
                {
                    this.currentTrendValue,
                    string.Empty
                };
                SetData(tempData);
                // Assigning null clears the shared trend queue and refills it with 40 zero
                // samples. Because the queue is static, this also resets what other instances see.
                TrendListStack = null;
                // Start in the positive direction until OnAppearing reads the actual sign from the
                // drive.
                this.IsNegative = false;
                SubscribeDiagnosisDataListener();
                DependencyService.Get<IDeviceManager>().StartPollingForType(PollingType.ManualControl);

                // When this message arrives the page is popped; see OnManualControlSwitchOff.
                MessagingCenter.Subscribe<object>(this, "OnSleep Called", OnManualControlSwitchOff);

            }

        }
        #endregion
        #region Events
        /// <summary>
        /// Raised at the start of OnReverse, before the direction changes.
        /// </summary>
        public event NotifyEvent unfocusEvent;
        #endregion
        #region Properties
        /// <summary>
        /// Latest snapshot received from DriveService. The Update*Speedometer methods read from it,
        /// so they must run only after OnUpdateDiagnosisSummaryPage has stored it.
        /// </summary>
        private ManualControlMainModel ManualControlMainModel { get; set; }
        public ICommand AppearingCommand { get; }
        public ICommand DisappearingCommand { get; }
        public ICommand BackCommand { get; }
        public ICommand DragCompletedCommand { get; }
        public ICommand StartCommand { get; }
        public ICommand StopCommand { get; }
        public ICommand ReverseCommand { get; }
        /// <summary>
        /// After a gauge tap exactly one of the three selection flags is true for a known canvas
        /// name. The constructor starts with the main one.
        /// </summary>
        public bool SelectionMainVisible
        {
            get
            {
                return this.selectionMainVisible;
            }
            set
            {
                ChangeAndNotify(ref this.selectionMainVisible, value);
            }
        }
        public bool SelectionSecondVisible
        {
            get
            {
                return this.selectionSecondVisible;
            }
            set
            {
                ChangeAndNotify(ref this.selectionSecondVisible, value);
            }
        }
        public bool SelectionThirdVisible
        {
            get
            {
                return this.selectionThirdVisible;
            }
            set
            {
                ChangeAndNotify(ref this.selectionThirdVisible, value);
            }
        }
        /// <summary>
        /// Filled by UpdateMainSpeedometer from the stored snapshot. The Second and Third groups
        /// below follow the same pattern.
        /// </summary>
        public float SpeedoMeterMainValue
        {
            get
            {
                return this.speedometerMainValue;
            }
            set
            {
                ChangeAndNotify(ref this.speedometerMainValue, value);
            }
        }

        /// <summary>
        /// Preformatted text taken from the snapshot's SpeedoMeterMainValueStr; it is not formatted
        /// in this class.
        /// </summary>
        public string SpeedoMeterMainValueString
        {
            get
            {
                return this.speedometerMainValueString;
            }
            set
            {
                ChangeAndNotify(ref this.speedometerMainValueString, value);
            }
        }
        public string SpeedoMeterMainUnit
        {
            get
            {
                return this.speedometerMainUnit;
            }
            set
            {
                ChangeAndNotify(ref this.speedometerMainUnit, value);
            }
        }
        public float SpeedoMeterMainValueMin
        {
            get
            {
                return speedometerMainValueMin;
            }
            set
            {
                ChangeAndNotify(ref this.speedometerMainValueMin, value);
            }
        }
        public float SpeedoMeterMainValueMax
        {
            get
            {
                return speedometerMainValueMax;
            }
            set
            {
                ChangeAndNotify(ref this.speedometerMainValueMax, value);
            }
        }

        /// <summary>
        /// Filled by UpdateSecondSpeedometer, and chosen as trend source by tapping
        /// canvasSpeedometerSecond.
        /// </summary>
        public float SpeedoMeterSecondValue
        {
            get
            {
                return this.speedometerSecondValue;
            }
            set
            {
                ChangeAndNotify(ref this.speedometerSecondValue, value);
            }
        }

        public string SpeedoMeterSecondValueString
        {
            get
            {
                return this.speedometerSecondValueString;
            }
            set
            {
                ChangeAndNotify(ref this.speedometerSecondValueString, value);
            }
        }
        public string SpeedoMeterSecondUnit
        {
            get
            {
                return this.speedometerSecondUnit;
            }
            set
            {
                ChangeAndNotify(ref this.speedometerSecondUnit, value);
            }
        }
        public float SpeedoMeterSecondValueMin
        {
            get
            {
                return speedometerSecondValueMin;
            }
            set
            {
                ChangeAndNotify(ref this.speedometerSecondValueMin, value);
            }
        }
        public float SpeedoMeterSecondValueMax
        {
            get
            {
                return speedometerSecondValueMax;
            }
            set
            {
                ChangeAndNotify(ref this.speedometerSecondValueMax, value);
            }
        }
        /// <summary>
        /// Filled by UpdateThirdSpeedometer, and chosen as trend source by tapping
        /// canvasSpeedometerThird.
        /// </summary>
        public float SpeedoMeterThirdValue
        {
            get
            {
                return this.speedometerThirdValue;
            }
            set
            {
                ChangeAndNotify(ref this.speedometerThirdValue, value);
            }
        }

        public string SpeedoMeterThirdValueString
        {
            get
            {
                return this.speedometerThirdValueString;
            }
            set
            {
                ChangeAndNotify(ref this.speedometerThirdValueString, value);
            }
        }
        public string SpeedoMeterThirdUnit
        {
            get
            {
                return this.speedometerThirdUnit;
            }
            set
            {
                ChangeAndNotify(ref this.speedometerThirdUnit, value);
            }
        }
        public float SpeedoMeterThirdValueMin
        {
            get
            {
                return speedometerThirdValueMin;
            }
            set
            {
                ChangeAndNotify(ref this.speedometerThirdValueMin, value);
            }
        }
        public float SpeedoMeterThirdValueMax
        {
            get
            {
                return speedometerThirdValueMax;
            }
            set
            {
                ChangeAndNotify(ref this.speedometerThirdValueMax, value);
            }
        }
        /// <summary>
        /// Null until the first diagnosis update; see OnUpdateDiagnosisSummaryPage.
        /// </summary>
        public ICommand SpeedoMeterViewTapCommand
        {
            get { return speedoMeterViewTapCommand; }
            set { ChangeAndNotify(ref speedoMeterViewTapCommand, value); }
        }

        public string GraphHeader
        {
            get
            {
                return graphHeader;
            }
            set
            {
                ChangeAndNotify(ref graphHeader, value);
            }
        }

        public int TextSize
        {
            get
            {
                return textSize;
            }
            set
            {
                ChangeAndNotify(ref textSize, value);
            }
        }

        public int GraphStrokeSize
        {
            get
            {
                return graphStrokeSize;
            }
            set
            {
                ChangeAndNotify(ref graphStrokeSize, value);
            }
        }

        public string GraphStrokeColorHex
        {
            get
            {
                return graphStrokeColorHex;
            }
            set
            {
                ChangeAndNotify(ref graphStrokeColorHex, value);
            }
        }

        public int XYStrokeSize
        {
            get
            {
                return xyStrokeSize;
            }
            set
            {
                ChangeAndNotify(ref xyStrokeSize, value);
            }
        }

        public TrendValueEnum CurrentTrendValue
        {
            get
            {
                return currentTrendValue;
            }
            set
            {
                ChangeAndNotify(ref currentTrendValue, value);
            }
        }

        public string XMinLabel
        {
            get
            {
                return xMinLabel;
            }
            set
            {
                ChangeAndNotify(ref xMinLabel, value);
            }
        }

        public string XMaxLabel
        {
            get
            {
                return xMaxLabel;
            }
            set
            {
                ChangeAndNotify(ref xMaxLabel, value);
            }
        }

        /// <summary>
        /// Set to false at the start of each diagnosis update and back to true on the main thread
        /// once all three gauges are copied. A binding can use it to tell a finished refresh from
        /// one in progress.
        /// </summary>
        public bool IsUpdated
        {
            get
            {
                return isUpdated;
            }
            set
            {
                ChangeAndNotify(ref this.isUpdated, value);
            }
        }

        /// <summary>
        /// Static view of the shared trend queue, guarded by a lock on the queue itself.
        /// </summary>
        public static TrendModel[] TrendListStack
        {
            get
            {
                lock (trendQueue)
                {
                    if (trendQueue != null)
                    {
                        Array.Reverse(trendQueue.ToArray());
                        // Returns a fresh array in queue order, oldest sample first, so callers
                        // cannot change the queue through it.
                        return trendQueue.ToArray();
                    }
                    return null;
                }
            }
            set
            {
                lock (trendQueue)
                {
                    // Only null has an effect; a non-null array is ignored. The 40 entries are one
                    // shared TrendModel instance with all three values at 0.
                    if (value == null)
                    {
                        trendQueue.Clear();
                        TrendModel model = new TrendModel()
                        {
                            SpeedoMeterMainValue = 0.0f,
                            SpeedoMeterSecondValue = 0.0f,
                            SpeedoMeterThirdValue = 0.0f
                        };
                        for (int count = 0; count < MAX_TEND_VAL_COUNT; count++)
                        {
                            trendQueue.Enqueue(model);
                        }
                    }
                }
            }
        }

        public double ProgressBarValue
        {
            get
            {
                return this.progressBarValue;
            }
            set
            {
                this.ChangeAndNotify(ref this.progressBarValue, value);
            }
        }
        /// <summary>
        /// Direction flag: when true, the written set-point is the negated slider value. It is set
        /// from the sign read in OnAppearing and toggled by OnReverse.
        /// </summary>
        public bool IsNegative { get; set; }

        public bool IsSliderMoved { get; set; }

        /// <summary>
        /// Mode read once in the constructor; the view can read it but not change it.
        /// </summary>
        public int Val282B_4
        {
            get
            {
                return this.val282B_4;
            }
        }

        public string ProgressBarValueString
        {
            get
            {
                return this.progressBarValueString;
            }
            set
            {
                this.ChangeAndNotify(ref this.progressBarValueString, value);
            }
        }

        public string UnitValueString
        {
            get
            {
                return this.unitValueString;
            }
            set
            {
                this.ChangeAndNotify(ref this.unitValueString, value);
            }
        }

        /// <summary>
        /// Bar limits are in raw drive units, while the matching strings are in display units.
        /// SetValuesForProgressBar sets both together.
        /// </summary>
        public int MinProgressBarValue
        {
            get
            {
                return this.minProgressBarValue;
            }
            set
            {
                this.ChangeAndNotify(ref this.minProgressBarValue, value);
            }
        }
        public string MinProgressBarValueString
        {
            get
            {
                return this.minProgressBarValueString;
            }
            set
            {
                this.ChangeAndNotify(ref this.minProgressBarValueString, value);
            }
        }

        public int MaxProgressBarValue
        {
            get
            {
                return this.maxProgressBarValue;
            }
            set
            {
                this.ChangeAndNotify(ref this.maxProgressBarValue, value);
            }
        }

        public string MaxProgressBarValueString
        {
            get
            {
                return this.maxProgressBarValueString;
            }
            set
            {
                this.ChangeAndNotify(ref this.maxProgressBarValueString, value);
            }
        }

        #endregion
        #region ICommand Handler

        /// <summary>
        /// Handles the sleep message. It pops the modal page without awaiting and then
        /// unsubscribes, so a later message does not pop again.
        /// </summary>
        private void OnManualControlSwitchOff(object obj)
        {
            this.navigation.PopModalAsync();
            MessagingCenter.Unsubscribe<object>(this, "OnSleep Called");
        }

        /// <summary>
        /// Reads the current set-point from the drive and splits it into magnitude and sign.
        /// Example with factor 0.1 in mode 0: a raw reading of -150 gives IsNegative true,
        /// ProgressBarValue 150 and display text -15.0, using the current culture's separator. A
        /// reading that fails to parse counts as 0 and positive. The work runs on a worker thread,
        /// so these properties are set off the UI thread.
        /// </summary>
        void OnAppearing()
        {
            Task.Run(() =>
            {
                if (indexObject != null && indexSubObject != null)
                {
                    var parameter = indexObject.AttrIndex.ToString() + ":" + indexSubObject.attrSubIndex.ToString();
                    double.TryParse(DriveService.DriveServiceInstance.ReadValueOfParameter<string>(parameter), out double newValue);
                    this.IsNegative = newValue < 0;

                    if (IsNegative)
                    {
                        newValue = -newValue;
                    }
                    this.ProgressBarValue = newValue;
                    if (indexSubObject != null)
                    {
                        this.UnitValueString = indexSubObject.GetUnit();
                        double factor = indexSubObject.GetFactorForDisplay();
                        double bitVal = this.ProgressBarValue * factor;
                        if (this.IsNegative)
                        {
                            bitVal = Math.Abs(bitVal) * -1;
                        }
                        // Mode 1 shows two decimals and every other mode shows one.
                        // OnDragCompleted and OnReverse use the same rule.
                        if (val282B_4 == 1)
                        {
                            this.ProgressBarValueString = bitVal.ToString("F2", CultureInfo.CurrentCulture);
                        }
                        else
                        {
                            this.ProgressBarValueString = bitVal.ToString("F1", CultureInfo.CurrentCulture);
                        }
                    }
                }
            });
        }
        /// <summary>
        /// Stops the drive first by writing 0 to 2602:5 through OnStop, then drops the diagnosis
        /// and sleep subscriptions and turns off diagnosis polling. OnStop is async void, so its
        /// write is not awaited before the unsubscribing runs.
        /// </summary>
        void OnDisappearing()
        {
            Task.Run(() =>
           {
               this.OnStop();
               UnsubscribeDiagnosisDataListener();
               MessagingCenter.Unsubscribe<object>(this, "OnSleep Called");
               DriveService.DriveServiceInstance.ShouldPollForDiagnosisData = false;
           });
        }
        /// <summary>
        /// Pops the page without awaiting the navigation task.
        /// </summary>
        void OnBack()
        {
            this.navigation.PopModalAsync();
        }
        #endregion

        #region Overrride
        /// <summary>
        /// Removes only the diagnosis and precondition listeners. The sleep subscription and
        /// polling are handled in OnDisappearing and OnManualControlSwitchOff.
        /// </summary>
        public override void Dispose()
        {
            UnsubscribeDiagnosisDataListener();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Errors while unsubscribing are logged and swallowed, so callers such as Dispose never
        /// see them.
        /// </summary>
        public void UnsubscribeDiagnosisDataListener()
        {
            try
            {
                MessagingCenter.Unsubscribe<DriveService, ManualControlMainModel>(this, "UPDATE_DIAGNOSIS_PAGE");
                MessagingCenter.Unsubscribe<DriveService, string>(this, "PRECONDITIONS FAILURE");
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// Diagnosis snapshots go to OnUpdateDiagnosisSummaryPage and precondition failure codes go
        /// to OnPreconditionFailure. Errors are logged, not thrown.
        /// </summary>
        public void SubscribeDiagnosisDataListener()
        {
            try
            {
                MessagingCenter.Subscribe<DriveService, ManualControlMainModel>(this, "UPDATE_DIAGNOSIS_PAGE", OnUpdateDiagnosisSummaryPage);
                MessagingCenter.Subscribe<DriveService, string>(this, "PRECONDITIONS FAILURE", OnPreconditionFailure);


            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// Maps a failure code to a dialog view, created on the main thread. Any other code is
        /// ignored.
        /// </summary>
        private void OnPreconditionFailure(DriveService arg1, string failureType)
        {
            switch (failureType)
            {
                case "NotReadyToRun":
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {                            
                            DependencyService.Get<IController>().CreateView(ViewType.ManualControlNotReadyRun, navigation);
                        });
                    }
                    break;
                case "NotReadyToTakeControl":
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            DependencyService.Get<IController>().CreateView(ViewType.ManualControlNotReadyTakeControl, navigation);
                        });
                    }
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Runs for each diagnosis message: clears IsUpdated, makes sure the tap command exists,
        /// and then, if the payload is a ManualControlMainModel, stores it, appends its gauge data
        /// to the trend buffer and refreshes the gauges. A payload of any other type leaves
        /// IsUpdated false.
        /// </summary>
        private void OnUpdateDiagnosisSummaryPage(DriveService sender, object value)
        {
            IsUpdated = false;
            if (SpeedoMeterViewTapCommand == null)
            {
                SpeedoMeterViewTapCommand = new Command(OnSpeedoMeterViewTapCommand);
            }
            if (value is ManualControlMainModel)
            {
                ManualControlMainModel = (ManualControlMainModel)value;
                // The trend entry copies value, limits, unit and format for all three gauges, so
                // the trend view can draw whichever gauge is selected.
                ManageTrendStack(new TrendModel()
                {
                    SpeedoMeterMainValue = ManualControlMainModel.SpeedoMeterMainValue,
                    SpeedoMeterMainValueMin = ManualControlMainModel.SpeedoMeterMainValueMin,
                    SpeedoMeterMainValueMax = ManualControlMainModel.SpeedoMeterMainValueMax,
                    SpeedoMeterMainUnit = ManualControlMainModel.SpeedoMeterMainUnit,
                    SpeedoMeterMainFormat = ManualControlMainModel.SpeedoMeterMainFormat,

                    SpeedoMeterSecondValue = ManualControlMainModel.SpeedoMeterSecondValue,
                    SpeedoMeterSecondValueMin = ManualControlMainModel.SpeedoMeterSecondValueMin,
                    SpeedoMeterSecondValueMax = ManualControlMainModel.SpeedoMeterSecondValueMax,
                    SpeedoMeterSecondUnit = ManualControlMainModel.SpeedoMeterSecondUnit,
                    SpeedoMeterSecondFormat = ManualControlMainModel.SpeedoMeterSecondFormat,

                    SpeedoMeterThirdValue = ManualControlMainModel.SpeedoMeterThirdValue,
                    SpeedoMeterThirdValueMin = ManualControlMainModel.SpeedoMeterThirdValueMin,
                    SpeedoMeterThirdValueMax = ManualControlMainModel.SpeedoMeterThirdValueMax,
                    SpeedoMeterThirdUnit = ManualControlMainModel.SpeedoMeterThirdUnit,
                    SpeedoMeterThirdFormat = ManualControlMainModel.SpeedoMeterThirdFormat
                });

                OnUpdateSummeryPage();
            }
        }

        /// <summary>
        /// Gauge properties are set on the calling thread. Only the IsUpdated flag is posted to the
        /// main thread, after all three copies.
        /// </summary>
        private void OnUpdateSummeryPage()
        {
            this.UpdateMainSpeedometer();
            this.UpdateSecondSpeedometer();
            this.UpdateThirdSpeedometer();
            Device.BeginInvokeOnMainThread(() =>
            {
                IsUpdated = true;
            });
        }

        /// <summary>
        /// Copies value, limits, string and unit of the main gauge from the stored snapshot, and
        /// assumes ManualControlMainModel is already set.
        /// </summary>
        private void UpdateMainSpeedometer()
        {
            SpeedoMeterMainValue = ManualControlMainModel.SpeedoMeterMainValue;
            SpeedoMeterMainValueMin = ManualControlMainModel.SpeedoMeterMainValueMin;
            SpeedoMeterMainValueMax = ManualControlMainModel.SpeedoMeterMainValueMax;
            SpeedoMeterMainValueString = ManualControlMainModel.SpeedoMeterMainValueStr;
            SpeedoMeterMainUnit = ManualControlMainModel.SpeedoMeterMainUnit;
        }

        private void UpdateSecondSpeedometer()
        {
            SpeedoMeterSecondValue = ManualControlMainModel.SpeedoMeterSecondValue;
            SpeedoMeterSecondValueMax = ManualControlMainModel.SpeedoMeterSecondValueMax;
            SpeedoMeterSecondValueMin = ManualControlMainModel.SpeedoMeterSecondValueMin;
            SpeedoMeterSecondValueString = ManualControlMainModel.SpeedoMeterSecondValueStr;
            SpeedoMeterSecondUnit = ManualControlMainModel.SpeedoMeterSecondUnit;
        }

        private void UpdateThirdSpeedometer()
        {
            SpeedoMeterThirdValue = ManualControlMainModel.SpeedoMeterThirdValue;
            SpeedoMeterThirdValueMin = ManualControlMainModel.SpeedoMeterThirdValueMin;
            SpeedoMeterThirdValueMax = ManualControlMainModel.SpeedoMeterThirdValueMax;
            SpeedoMeterThirdValueString = ManualControlMainModel.SpeedoMeterThirdValueStr;
            SpeedoMeterThirdUnit = ManualControlMainModel.SpeedoMeterThirdUnit;
        }

        /// <summary>
        /// The parameter is the name of the tapped canvas. All three selection markers are hidden
        /// first and then the tapped one is shown; an unknown name leaves all of them hidden and
        /// keeps the main gauge as trend source. The trend buffer is then reset to 40 zeros so the
        /// graph restarts for the new gauge.
        /// </summary>
        private void OnSpeedoMeterViewTapCommand(object sender)
        {

            if (sender != null && sender is string)
            {
                TrendValueEnum trendValue = TrendValueEnum.TREND_VALUE_SPEEDOMETER_MAIN;
                var title = string.Empty;
                SelectionMainVisible = false;
                SelectionSecondVisible = false;
                SelectionThirdVisible = false;
                switch (sender as string)
                {
                    case "canvasSpeedometerSecond":
                        trendValue = TrendValueEnum.TREND_VALUE_SPEEDOMETER_SECOND;
                        SelectionSecondVisible = true;
                        break;
                    case "canvasSpeedometerMain":
                        trendValue = TrendValueEnum.TREND_VALUE_SPEEDOMETER_MAIN;
                        SelectionMainVisible = true;
                        break;
                    case "canvasSpeedometerThird":
                        trendValue = TrendValueEnum.TREND_VALUE_SPEEDOMETER_THIRD;
                        SelectionThirdVisible = true;
                        break;
                }

                if (navigation != null)
                {
                    List<object> tempData = new List<object>()
                    {
                        trendValue,
                        title
                    };
                    SetData(tempData);
                    TrendListStack = null;
                }
            }
        }
        #endregion

        #region Private  Methods
        /// <summary>
        /// Accepts only a list of exactly two items, a TrendValueEnum and a string; anything else
        /// changes nothing. The string is type-checked but not stored. On success it sets the trend
        /// source and fixed styling: text 45, stroke 6, axis stroke 5, an empty left label and t
        /// [s] on the right.
        /// </summary>
        public void SetData(object data)
        {
            if (data != null)
            {
                List<object> listObject = data as List<object>;
                if (listObject != null && listObject.Count == 2 && listObject[0] is TrendValueEnum && listObject[1] is string)
                {
                    CurrentTrendValue = (TrendValueEnum)listObject[0];
                    TextSize = 45;
                    GraphStrokeSize = 6;
                    GraphStrokeColorHex = "#33b5e5";
                    XYStrokeSize = 5;
                    XMinLabel = string.Empty;
                    XMaxLabel = MAX_GRAPH_LIMIT;
                }
            }

        }

        /// <summary>
        /// Appends a sample and drops the oldest when 40 are already queued. Because the buffer is
        /// prefilled to 40, it stays at exactly 40. The sample is also forwarded to
        /// TrendViewModel.SharedInstance while the lock is held, and exceptions are logged and
        /// swallowed.
        /// </summary>
        public void ManageTrendStack(TrendModel model)
        {
            try
            {
                lock (trendQueue)
                {
                    if (trendQueue != null)
                    {
                        if (trendQueue.Count == MAX_TEND_VAL_COUNT)
                        {
                            //first dequeue
                            trendQueue.Dequeue();
                        }

                        //then enqueue
                        trendQueue.Enqueue(model);
                        TrendViewModel.SharedInstance.ManageTrendStack(model);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }
        }

        /// <summary>
        /// Sends UPDATE_TREND_PAGE through MessagingCenter with this instance as sender.
        /// </summary>
        private void OnTrendDataUpdated()
        {
            MessagingCenter.Send(this, "UPDATE_TREND_PAGE");
        }

        /// <summary>
        /// Sets the bar limits and their display strings. When forFrequency is true (mode 0) it
        /// reads raw limits from 2915:0 and 2916:0; when false it derives them from the subindex
        /// limits. It dereferences indexSubObject, which the constructor checks before calling.
        /// </summary>
        private void SetValuesForProgressBar(bool forFrequency)
        {
            if (!forFrequency)
            {
                var factor = indexSubObject.GetFactorForDisplay();
                double.TryParse(this.indexSubObject.limits.attrLowLimit.ToString().Replace('.', ','), out double val);
                // The minimum is fixed at 0 whatever the low limit parses to, so
                // MinProgressBarValue becomes 0 and the text 0.00 or 0.0.
                val = 0;
                if (val282B_4 == 1)
                {
                    this.MinProgressBarValueString = val.ToString("F2", CultureInfo.CurrentCulture);
                }
                else
                {
                    this.MinProgressBarValueString = val.ToString("F1", CultureInfo.CurrentCulture);
                }
                var valForInt = val / factor;
                int.TryParse(valForInt.ToString(), out int intVal);
                this.MinProgressBarValue = intVal;

                var value = String.Empty;
                // The high limit text gets a comma separator in German cultures and a point
                // otherwise, then it is parsed with the current culture. Example in an English
                // culture with factor 0.01: a limit of 1.5 shows 1.50 in mode 1 and sets
                // MaxProgressBarValue to round(1.5 / 0.01) = 150.
                if (CultureInfo.CurrentCulture.Name.StartsWith("de", StringComparison.CurrentCultureIgnoreCase))
                {
                    value = this.indexSubObject.limits.attrHighLimit.ToString().Replace('.', ',');
                }
                else
                {
                    value = this.indexSubObject.limits.attrHighLimit.ToString().Replace(',', '.');
                }
                double.TryParse(value, out double val1);
                if (val282B_4 == 1)
                {
                    this.MaxProgressBarValueString = val1.ToString("F2", CultureInfo.CurrentCulture);
                }
                else
                {
                    this.MaxProgressBarValueString = val1.ToString("F1", CultureInfo.CurrentCulture);
                }
                var valForInt1 = val1 / factor;
                // Converts the display limit back to the nearest raw unit. Math.Round's default
                // sends midpoints to the even integer.
                int intVal1 = (int)Math.Round(valForInt1);
                this.MaxProgressBarValue = intVal1;
            }
            else
            {
                var factor = indexSubObject.GetFactorForDisplay();
                // Raw limits are used as read. Example with factor 0.1: a reading of 3000 gives
                // MaxProgressBarValue 3000 and text 300.0. A reading that is not an integer gives
                // a bar limit of 0, while the text still comes from the double parse.
                var parameter = "2915:0";
                var tempVal = DriveService.DriveServiceInstance.ReadValueOfParameter<string>(parameter);
                int.TryParse(tempVal, out int lowVal);
                this.MinProgressBarValue = lowVal;
                double.TryParse(tempVal, out double temp);
                temp *= factor;
                this.MinProgressBarValueString = temp.ToString("F1", CultureInfo.CurrentCulture);

                parameter = "2916:0";
                tempVal = DriveService.DriveServiceInstance.ReadValueOfParameter<string>(parameter);
                int.TryParse(tempVal, out int highVal);
                this.MaxProgressBarValue = highVal;
                double.TryParse(tempVal, out double temp2);
                temp2 *= factor;
                this.MaxProgressBarValueString = temp2.ToString("F1", CultureInfo.CurrentCulture);
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Writes the slider position as the new set-point once a drag ends. Example:
        /// ProgressBarValue 42.6 with IsNegative true writes -43, and with factor 0.1 in mode 0
        /// shows -4.3 (42.6 times 0.1 is 4.26, then negated and given one decimal).
        /// </summary>
        private async void OnDragCompleted()
        {
            if (indexObject == null || indexSubObject == null)
            {
                return;
            }
            var parameter = indexObject.AttrIndex.ToString() + ":" + indexSubObject.attrSubIndex.ToString();
            var newVal = Math.Round(this.ProgressBarValue);
            // The rounded double's text is parsed back to an int. Math.Round's default turns 2.5
            // into 2, and a value outside the int range fails to parse, leaving 0.
            int.TryParse(newVal.ToString(), out int newValue);
            if (this.IsNegative)
            {
                newValue = -newValue;
            }
            // The write runs on a worker thread and is not awaited. The display string below is
            // updated before the drive answers, and write errors do not reach this method.
            Task.Run(async () =>
            {
                await DriveService.DriveServiceInstance.WriteParameterValue(parameter, newValue);
            });
            if (indexSubObject != null)
            {
                double factor = indexSubObject.GetFactorForDisplay();
                // The display uses the unrounded slider value, so it can differ slightly from the
                // integer that was written.
                double bitVal = this.ProgressBarValue * factor;
                if (this.IsNegative)
                {
                    bitVal = Math.Abs(bitVal) * -1;
                }
                if (val282B_4 == 1)
                {
                    this.ProgressBarValueString = bitVal.ToString("F2", CultureInfo.CurrentCulture);
                }
                else
                {
                    this.ProgressBarValueString = bitVal.ToString("F1", CultureInfo.CurrentCulture);
                }
            }
        }

        /// <summary>
        /// Writes 1 to 2602:5 and then 50 to 2602:4, each awaited in turn, then resets the
        /// Increment counter.
        /// </summary>
        private async void OnStart()
        {
            var parameter = "2602:5";
            await DriveService.DriveServiceInstance.WriteParameterValue(parameter, 1);

            parameter = "2602:4";
            await DriveService.DriveServiceInstance.WriteParameterValue(parameter, 50);
            incrementValue = 0;
        }

        /// <summary>
        /// Writes 0 to 2602:5. OnDisappearing also calls this.
        /// </summary>
        private async void OnStop()
        {
            var parameter = "2602:5";
            await DriveService.DriveServiceInstance.WriteParameterValue(parameter, 0);
        }

        /// <summary>
        /// Each call raises the counter by one before writing it, so the first write after OnStart
        /// sends 1.
        /// </summary>
        private async void Increment()
        {
            incrementValue += 1;
            var parameter = "2602:10";
            await DriveService.DriveServiceInstance.WriteParameterValue(parameter, incrementValue);
        }

        /// <summary>
        /// Flips the direction and writes the current magnitude with the new sign. Example:
        /// ProgressBarValue 20 with IsNegative false becomes IsNegative true and writes -20. Only
        /// the sign and the display string change; the slider magnitude stays the same.
        /// </summary>
        private async void OnReverse()
        {
            // Raised before the guard, so listeners are notified even when no set-point is
            // available.
            unfocusEvent?.Invoke();
            // Without both index objects there is no set-point to write.
            if (indexObject == null || indexSubObject == null)
            {
                return;
            }
            this.IsNegative = !IsNegative;
            var parameter = indexObject.AttrIndex.ToString() + ":" + indexSubObject.attrSubIndex.ToString();
            var newVal = Math.Round(this.ProgressBarValue);
            int.TryParse(newVal.ToString(), out int newValue);
            if (this.IsNegative)
            {
                newValue = -newValue;
            }
            this.ProgressBarValue = this.ProgressBarValue;
            // Same unawaited worker-thread write as in OnDragCompleted, so the display string
            // updates without waiting for the drive.
            Task.Run(async () =>
            {
                await DriveService.DriveServiceInstance.WriteParameterValue(parameter, newValue);
            });

            if (indexSubObject != null)
            {
                double factor = indexSubObject.GetFactorForDisplay();
                double bitVal = this.ProgressBarValue * factor;
                if (this.IsNegative)
                {
                    bitVal = Math.Abs(bitVal) * -1;
                }
                if (val282B_4 == 1)
                {
                    this.ProgressBarValueString = bitVal.ToString("F2", CultureInfo.CurrentCulture);
                }
                else
                {
                    this.ProgressBarValueString = bitVal.ToString("F1", CultureInfo.CurrentCulture);
                }
            }

        }
        #endregion
    }
}
