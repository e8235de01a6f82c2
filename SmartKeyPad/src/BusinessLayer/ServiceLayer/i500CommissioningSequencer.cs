/*
 * Drives a step-by-step commissioning wizard for a connected drive. GetView turns a position into
 * a CurrentStepInfo that holds a newly created view, a view model built by InstantiateDelegates, a
 * title, a transition kind and, for five steps, a Next command, most of which write the collected
 * values to the drive. Each view model receives two dictionaries keyed by property name:
 * PropertyHandlersDict holds getters and PropertySetHandlersDict holds setters. Their closures
 * read and write the static values of CommissioningServicei500, and each entry is added once and
 * reused on later visits. Drive reads are started asynchronously, and their callbacks fill the
 * view model and raise OnProgressFinished. Xamarin.Forms MessagingCenter messages such as "Enable
 * Next" and "Disable Back" control navigation, and choosing high speed accuracy as the motor
 * control mode inserts a motor calibration step before the starting and stopping step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using SmartKeyPad.Model;
using SmartKeyPad.Model.Parser;
using SmartKeyPad.PresentationLayer.View;
using SmartKeyPad.PresentationLayer.ViewModel;
using SmartKeyPad.Service;
using SmartKeyPad.UI;
using SmartKeyPad.Utility;
using SmartKeyPad.ViewModel;
using Xamarin.Forms;

namespace SmartKeyPad.BusinessLayer.ServiceLayer
{
    /// <summary>
    /// One instance holds the step table, both handler dictionaries and the calibration state.
    /// Handlers registered on the first visit to a step therefore stay in place for every later
    /// visit of the same instance.
    /// </summary>
    public class i500CommissioningSequencer : ICommissioningServiceProvider
    {
        /// <summary>
        /// GetView accepts positions from 0 up to and including this value. Position 9 passes that
        /// range check but has no entry, so it yields null. The calibration step, keyed 12, is
        /// above the range and is never reached by its own number.
        /// </summary>
        public byte TotalSteps
        {
            get
            {
                return totalSteps;
            }
        }

        private byte totalSteps = 9;

        /// <summary>
        /// Signals that a step's view model is ready. Steps 0, 8 and 12 read nothing, so they raise
        /// it right away. Steps 1 to 7 raise it from the callback of their main drive read, once
        /// the view model has been filled.
        /// </summary>
        public event EventHandler OnProgressFinished;

        /// <summary>
        /// Getters shared by every step, keyed by the view model property they supply, such as
        /// "MinfreqValue" or "StopMethodCurrentSelection". InstantiateDelegates adds a key only
        /// when it is absent, so each closure is created on the first visit to its step and reused
        /// afterwards. A closure over local variables therefore keeps the locals of that first
        /// visit for the life of the sequencer.
        /// </summary>
        public Dictionary<string, PropertyHandler<object>> PropertyHandlersDict = new Dictionary<string, PropertyHandler<object>>();
        /// <summary>
        /// Setters, keyed the same way except those of the starting and stopping step, which carry
        /// a "set_" prefix. Each setter stores the incoming value in CommissioningServicei500.
        /// Several of them also send "Enable Next" or "Disable Next", so moving on depends on a
        /// complete selection.
        /// </summary>
        public Dictionary<string, PropertySetHandler<Object>> PropertySetHandlersDict = new Dictionary<string, PropertySetHandler<object>>();

        /// <summary>
        /// Reset to 0 at the start of every GetView call and set to 5 only while the limits and
        /// times step is built. OnUpdateSingleAnalogValueParameter reads it to route edits on that
        /// step straight into limitsAndTimesViewModel instead of storing and re-sending them.
        /// </summary>
        private int currentCommissioningStepValue = 0;
        /// <summary>
        /// Kept so that the Next command of step 4 can dispose the starting and stopping view model
        /// when the step is left. It stays null until step 4 is first built.
        /// </summary>
        private CommissioningStartingStoppingViewModel currentCommissioningStartStopViewmodel;

        /// <summary>
        /// Maps a step number to the view type that GetView creates with Activator.CreateInstance
        /// on every visit. The keys match those of NewCommissioningSteps. Key 12 is the calibration
        /// step, which is shown between steps 3 and 4.
        /// </summary>
        private Dictionary<byte, Type> viewTypes = new Dictionary<byte, Type>()
        {
            { 0 , typeof(CommissioningLoadDefaultSettings)},
            { 1 , typeof(CommissioningMainsVoltage)},
            { 2 , typeof(CommissioningMotorParameters)},
            { 3 , typeof(CommissioningMotorControlModeView)},
            { 4 , typeof(CommissioningStartingStoppingView)},
            { 5 , typeof(CommissioningLimitsAndTimes)},
            { 6 , typeof(CommissioningControlSourceView)},
            { 7 , typeof(CommissioningSetpointSourceView)},
            { 8 , typeof(CommissioningEnd)},
            { 12 , typeof(CommissioningMotorCalibration)}
        };

        /// <summary>
        /// The most recently built calibration view model. The start command,
        /// DisplayNoteEnableDigitalInput1 and CalibrationStarted update its indicators and texts
        /// while a calibration runs.
        /// </summary>
        CommissioningMotorCalibrationViewModel calibrationVM;
        /// <summary>
        /// The most recently built limits and times view model. OnUpdateSingleMotorParameter writes
        /// edited values into it and ignores edits while it is still null.
        /// </summary>
        CommissioningLimitsAndTimesViewModel limitsAndTimesViewModel;

        /// <summary>
        /// Armed when the motor control mode is high speed accuracy, by either the getter or the
        /// setter registered for step 3. It is cleared when GetView hands out the calibration step,
        /// and also when the setter receives another mode.
        /// </summary>
        private bool isCalibrationNeeded = false;
        /// <summary>
        /// True only while the calibration step is the one GetView returned last. Every other
        /// successful branch of GetView clears it. While it is set, a request for position 2 is
        /// answered with step 3.
        /// </summary>
        private bool isCurrentViewForCalibration = false;
        /// <summary>
        /// The CalibrationResult received as the start command's parameter. It carries the
        /// cancellation source that the stop checks inspect and receives the success flag of the
        /// run.
        /// </summary>
        CalibrationResult result;
        /// <summary>
        /// Registers every close request under one handler. Any exception here is only written to
        /// the console, so a failure in PopulateDictionary leaves the instance without its step
        /// table.
        /// </summary>
        public i500CommissioningSequencer()
        {
            try
            {
                // Must come first: GetView and InstantiateDelegates index NewCommissioningSteps,
                // which stays null until this call has run.
                PopulateDictionary();
                // MessagingCenter matches subscriptions by sender type. The same "Close
                // Commissioning" message therefore needs its own subscription for each of the four
                // sender types that may send it.
                MessagingCenter.Subscribe<BasicCommissioningContainerPage>(this, "Close Commissioning", CloseFun);
                // Only the page subscription can pass its sender straight through. The other
                // senders are of unrelated types, so they call CloseFun with null, and CloseFun
                // ignores its argument anyway.
                MessagingCenter.Subscribe<BasicCommissioningContainerViewModel>(this, "Close Commissioning", (BasicCommissioningContainerViewModel obj) =>
                {
                    CloseFun(null);
                    
                });
                MessagingCenter.Subscribe<BasicCommissioningContainerViewModel.BasicCommissioningOfflineNextCommand>(this, "Close Commissioning", (BasicCommissioningContainerViewModel.BasicCommissioningOfflineNextCommand obj) =>
                {
                    CloseFun(null);

                });
                MessagingCenter.Subscribe<BasicCommissioningContainerViewModel.BasicCommissioningNextCommand>(this, "Close Commissioning", (BasicCommissioningContainerViewModel.BasicCommissioningNextCommand obj) =>
                {
                    CloseFun(null);

                });
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception occurred at i500Commissioning Sequencer() ctor :=>  {0}", ex.Message);
            }
        }

        /// <summary>
        /// Handles an allowed-value edit made on the current step by copying the drive's current
        /// value for the address into CommissioningServicei500.stringParameters. It then passes the
        /// address on to listeners of the sequencer.
        /// </summary>
        private void OnUpdateSingleAllowedValueParameter(ParameterAllowedValueListViewModel s, string address)
        {
            // The object returned for the address is disposed when the block ends. If no object is
            // found, stringParameters is left untouched, but the notification below is still sent.
            using (var obj = DriveService.DriveServiceInstance.GetIndexObjectSubObject(address, DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList))
            {
                if (obj != null)
                {
                    // The value is stored as text under its address key, so a later edit of the
                    // same address overwrites the earlier one. GetView clears the whole table
                    // before each step is built.
                    CommissioningServicei500.stringParameters[address] = obj.actualValue.ToString();
                }
            }
            // Sent with the sequencer as the sender type, so only subscribers registered for
            // i500CommissioningSequencer receive it. The handlers in this class listen for other
            // sender types and are not triggered again by their own message.
            MessagingCenter.Send<i500CommissioningSequencer, string>(this, "Commissioning Parameters notify", address);
        }

        /// <summary>
        /// Works like the allowed-value handler, except while step 5 is being shown. Its four
        /// values already live in CommissioningServicei500, so on that step the view model is
        /// refreshed directly.
        /// </summary>
        private void OnUpdateSingleAnalogValueParameter(ParameterSetAnalogValuePage s, string address)
        {
            if (currentCommissioningStepValue == 5)
            {
                // On step 5 the address goes to OnUpdateSingleMotorParameter. Nothing is stored in
                // stringParameters and no notify message is sent for that step.
                OnUpdateSingleMotorParameter(address);
            }
            else
            {
                using (var obj = DriveService.DriveServiceInstance.GetIndexObjectSubObject(address, DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList))
                {
                    if (obj != null)
                    {
                        CommissioningServicei500.stringParameters[address] = obj.actualValue.ToString();
                    }
                }
                MessagingCenter.Send<i500CommissioningSequencer, string>(this, "Commissioning Parameters notify", address);
            }
        }

        /// <summary>
        /// Every close request is forwarded as the "State" message, with this sequencer as sender.
        /// The argument is never read, so calls that pass null behave exactly like the page
        /// subscription.
        /// </summary>
        private async void CloseFun(BasicCommissioningContainerPage obj)
        {
            MessagingCenter.Send(this, "State");
        }


        /// <summary>
        /// Copies the matching CommissioningServicei500 value into limitsAndTimesViewModel for the
        /// four addresses of the limits and times step. For example, "2917:0", paired with
        /// AccelerationTime1 in getParameterGroupListItemObj, updates AccTimeValue. Any other
        /// address, or a view model not built yet, changes nothing.
        /// </summary>
        private void OnUpdateSingleMotorParameter(string val)
        {
            if (limitsAndTimesViewModel != null)
            {
                if (val == "2915:0")
                {
                    limitsAndTimesViewModel.MinfreqValue = CommissioningServicei500.ValueforMinimumFrequency;
                }
                else if (val == "2916:0")
                {
                    limitsAndTimesViewModel.MaxfreqValue = CommissioningServicei500.ValueforMaximumFrequency;
                }
                else if (val == "2917:0")
                {
                    limitsAndTimesViewModel.AccTimeValue = CommissioningServicei500.ValueforAccelerationTime;
                }
                else if (val == "2918:0")
                {
                    limitsAndTimesViewModel.DeceTimeValue = CommissioningServicei500.ValueforDecelerationTime;
                }
            }
        }

        /// <summary>
        /// Returns true once commissioning has been closed and false when the user cancels. When
        /// the close button flag is set, the flag is cleared and commissioning closes without
        /// asking. Otherwise closing needs a confirmed alert.
        /// </summary>
        public async Task<bool> Close()
        {
            // IsCloseButtonPressed is a static flag on BasicCommissioningContainerViewModel. It is
            // reset before closing, so the next call to Close asks the user again unless the flag
            // is set anew.
            if (BasicCommissioningContainerViewModel.IsCloseButtonPressed)
            {
                BasicCommissioningContainerViewModel.IsCloseButtonPressed = false;
                CommissioningServicei500.CloseCommissioning();
                return true;
            }

            // DisplayAlert returns a bool, and its ToString gives "True" or "False". The
            // case-insensitive comparison therefore holds exactly when the accept button, labelled
            // with the close text, was tapped.
            if ((await Application.Current.MainPage.DisplayAlert(LocalisedString.TXT_CLOSE_QUERY_BASIC_COMMISSIONING, LocalisedString.TXT_CLOSE_COMMISSIONING_WIZARD_WARNING, LocalisedString.TXT_CLOSE, LocalisedString.TXT_CANCEL)).ToString().Equals("true", StringComparison.OrdinalIgnoreCase))
            {
                CommissioningServicei500.CloseCommissioning();
                return true;
            }
            return false;
        }

        /// <summary>
        /// What GetView hands back for one step. The command, the title and the transition kind
        /// come from PopulateDictionary. contentView, viewModel and Position are overwritten on
        /// every visit.
        /// </summary>
        public class CurrentStepInfo
        {
            /// <summary>
            /// Executed when the step is left forward. It is null for steps 0, 2, 5, 8 and the
            /// calibration step.
            /// </summary>
            public ICommand NextCommand { get; set; }
            /// <summary>
            /// The position reported for the step. This is its key, except for the calibration
            /// step, which reports 3 instead of 12.
            /// </summary>
            public byte Position { get; set; }

            public IsTransitionEnable currentStep;
            public string currentStepTitle;
            /// <summary>
            /// Replaced by a newly created view on every GetView call for the step.
            /// InstantiateDelegates takes Navigation from it for steps 2, 5, 6 and 7.
            /// </summary>
            public ContentView contentView;
            /// <summary>
            /// The view model built by InstantiateDelegates. It is null when building failed or
            /// when the step has no case there.
            /// </summary>
            public SmartKeyPadBaseModel viewModel;
        }

        /// <summary>
        /// One control source choice: the label shown in the list, plus the image and text keys
        /// that describe its wiring. getControlSrcDetails builds these, and the control source
        /// setter reads only the label.
        /// </summary>
        public class ControlSourceData
        {
            public TemplateLabelText controlSrcItem;
            public Dictionary<string, string> ControlSourceDetailsDictionary;
        }
        /// <summary>
        /// One setpoint source choice with its detail texts. For the second, analog input entry it
        /// also holds the analog input 1 parameter list. getSetpointSrcDetails builds these.
        /// </summary>
        public class SetpointSourceData
        {
            public TemplateLabelText setpointSrcItem;
            public ObservableCollection<ParameterGroupListItem> setpointSrcParameterList;
            public Dictionary<string, string> SetpointSourceDetailsDictionary;
        }
        /// <summary>
        /// Pairs a parameter address such as "2915:0" with its display string from SettingsService.
        /// Returned by the four data getters of the limits and times step.
        /// </summary>
        public class LimitsAndTimesData
        {
            public string labelAddress;
            public string address;
        }

        /// <summary>
        /// Step table keyed by step number and filled once by PopulateDictionary. GetView writes
        /// the view, the view model and Position into these shared entries rather than into copies.
        /// </summary>
        private Dictionary<byte, CurrentStepInfo> NewCommissioningSteps;

        /// <summary>
        /// Builds the fixed part of each step. Steps 1, 3, 6 and 7 write to the drive on Next, and
        /// step 4 disposes its view model instead. Only step 0 gets a view here, and GetView
        /// replaces that view on its first visit anyway.
        /// </summary>
        private void PopulateDictionary()
        {
            NewCommissioningSteps = new Dictionary<byte, CurrentStepInfo>()
            {
                {
                    0, new CurrentStepInfo()
                    {
                        NextCommand = null,
                        contentView = new CommissioningLoadDefaultSettings(),
                        currentStepTitle = LocalisedString.TXT_LOAD_DEFAULT_SETTING,
                        currentStep = IsTransitionEnable.FIRST,
                    }
                },
                {
                    1, new CurrentStepInfo()
                    {
                        NextCommand = new Command(delegate () {
                            // Polling is set to None and the calling thread is blocked for 100 ms
                            // before WriteParametersToDrive runs. Diagnosis polling is turned off
                            // afterwards, and steps 3, 6 and 7 follow the same order.
                            DriveService.DriveServiceInstance.StartPollingForType(PollingType.None);
                            Task.Delay(100).Wait();
                            CommissioningServicei500.WriteParametersToDrive();
                            DriveService.DriveServiceInstance.ShouldPollForDiagnosisData = false;
                        }),
                        contentView = null,

                        currentStepTitle = LocalisedString.TXT_MAINS_VOLTAGE,
                        currentStep = IsTransitionEnable.MIDDLE,
                    }
                },
                {
                    2, new CurrentStepInfo()
                    {
                        NextCommand = null,
                        contentView = null,
                        currentStepTitle = LocalisedString.TXT_MOTOR_PARAMETERS,
                        currentStep = IsTransitionEnable.MIDDLE,
                    }
                },
                {
                    3, new CurrentStepInfo()
                    {
                        NextCommand = new Command(delegate () {
                            DriveService.DriveServiceInstance.StartPollingForType(PollingType.None);
                            Task.Delay(100).Wait();
                            // Motor control mode and oscillation damping are written before the
                            // general parameter write. The thread then blocks another 500 ms
                            // before diagnosis polling is turned off.
                            CommissioningServicei500.MotorControlModeWritetoDrive(); CommissioningServicei500.OscillationDamplingWriteToDrive(); CommissioningServicei500.WriteParametersToDrive();
                            Task.Delay(500).Wait();
                            DriveService.DriveServiceInstance.ShouldPollForDiagnosisData = false;
                        }),
                        contentView = null,

                        currentStepTitle = LocalisedString.TXT_MOTOR_CONTROL_MODE,
                        currentStep = IsTransitionEnable.HOLD,
                    }
                },
                {
                    4, new CurrentStepInfo()
                    {
                        NextCommand = new Command(delegate () {
                            // Disposes the starting and stopping view model when one has been
                            // built, then sends "Disable Next" with the sequencer as sender.
                            currentCommissioningStartStopViewmodel?.Dispose();

                            MessagingCenter.Send(this, "Disable Next");
                        }),
                        contentView = null,
                        currentStepTitle = LocalisedString.TXT_STARTING_STOPPING,
                        currentStep = IsTransitionEnable.HOLD,
                    }
                },
                {
                    5, new CurrentStepInfo()
                    {
                        NextCommand = null,
                        contentView = null,
                        currentStepTitle = LocalisedString.TXT_LIMITS_AND_TIMES,
                        currentStep = IsTransitionEnable.MIDDLE,
                    }
                },
                {
                    6, new CurrentStepInfo()
                    {
                        NextCommand = new Command(delegate () { 
                            DriveService.DriveServiceInstance.StartPollingForType(PollingType.None);
                            Task.Delay(100).Wait(); 
                            CommissioningServicei500.WriteParametersToDrive();
                            DriveService.DriveServiceInstance.ShouldPollForDiagnosisData = false;
                        }),
                        contentView = null,
                        currentStepTitle = LocalisedString.TXT_CONTROL_SOURCE,
                        currentStep = IsTransitionEnable.HOLD,
                    }
                },
                {
                    7, new CurrentStepInfo()
                    {
                        NextCommand = new Command(delegate () {
                            DriveService.DriveServiceInstance.StartPollingForType(PollingType.None);
                            Task.Delay(100).Wait();
                            // The setpoint source is written before the general parameter write,
                            // within the same stop-polling window as the other writing steps.
                            CommissioningServicei500.SetpointSourceWriteToDrive();
                            CommissioningServicei500.WriteParametersToDrive();
                            DriveService.DriveServiceInstance.ShouldPollForDiagnosisData = false;
                        }),
                        contentView = null,
                        currentStepTitle = LocalisedString.TXT_SETPOINT_SOURCE,
                        currentStep = IsTransitionEnable.HOLD,
                    }
                },
                {
                    8, new CurrentStepInfo()
                    {
                        NextCommand = null,
                        contentView = null,
                        currentStepTitle = LocalisedString.TXT_END_OF_COMMISSIONING,
                        currentStep = IsTransitionEnable.LAST,
                    }
                },
                {
                    12,new CurrentStepInfo()
                    {
                        NextCommand = null,
                        contentView = null,
                        currentStepTitle = "Motor Calibration",
                        currentStep = IsTransitionEnable.HOLD
                    }
                }
            };
        }

        /// <summary>
        /// Creates the view model for a step and registers the getters and setters it needs. It
        /// returns null for a step without a case, or when anything throws. GetView must store the
        /// step's view first: steps 2, 5, 6 and 7 take Navigation from it, and step 7 also casts it
        /// to CommissioningSetpointSourceView.
        /// </summary>
        private SmartKeyPadBaseModel InstantiateDelegates(byte step)
        {
            Console.WriteLine("InstantiateDelegates called.");
            try
            {
                // Drops both notify subscriptions of the previous step, so only those this step
                // adds below stay active. Steps 2, 5 and 7 take analog edits, and steps 6 and 7
                // take allowed-value edits.
                MessagingCenter.Unsubscribe<ParameterSetAnalogValuePage,string>(this, "Commissioning Parameters notify");
                MessagingCenter.Unsubscribe<ParameterAllowedValueListViewModel, string>(this, "Commissioning Parameters notify");
                switch (step)
                {
                    case 0:
                        {
                            Console.WriteLine("Load default settings instantiation");

                            CommissioningLoadDefaultSettingsViewModel loadDefaultsettingsVM = new CommissioningLoadDefaultSettingsViewModel();
                            //Commands
                            loadDefaultsettingsVM.PerformLoadDefaultSetting = new LoadDefaultSettingCommand();
                            loadDefaultsettingsVM.StopLoadDefaultSetting = new StopLoadDefaultSettingCommand();
                            // Nothing is read for this step, so progress is reported finished
                            // right after the two commands are attached.
                            OnProgressFinished?.Invoke(this, EventArgs.Empty);

                            return loadDefaultsettingsVM;
                        }

                    case 8:
                        {
                            Console.WriteLine("End of commissioning instantiation");
                            CommissioningEndViewModel endViewModel = new CommissioningEndViewModel();
                            // No read is needed here either, so progress finishes as soon as the
                            // save command is attached.
                            endViewModel.CommandSaveParameters = new SaveButtonCommand();
                            OnProgressFinished?.Invoke(this, EventArgs.Empty);
                            return endViewModel;
                        }

                    case 1:
                        {
                            Console.WriteLine("Mains voltage instantiation");
                            CommissioningMainsVoltageViewModel mainsVoltageViewModel = new CommissioningMainsVoltageViewModel();
                            // The read callback dispatches through Device.BeginInvokeOnMainThread
                            // before touching the view model. It fills the two-entry voltage list,
                            // sets the current selection, and only then passes on the setter
                            // dictionary and raises OnProgressFinished.
                            CommissioningServicei500.ReadMainsVoltage(() =>
                           {
                               Device.BeginInvokeOnMainThread(() =>
                               {
                                   var MainsVoltList = CommissioningServicei500.ListOfMainsVoltagei500();
                                   // Only the first two entries of ListOfMainsVoltagei500 are
                                   // shown, so that list needs at least two entries.
                                   mainsVoltageViewModel.MainsVoltageList = new ObservableCollection<TemplateBaseClass>() { new TemplateLabelText() { ItemLabelText = MainsVoltList[0], TemplateTypeValue = TypeOfTemplate.LabelTemplate }, new TemplateLabelText() { ItemLabelText = MainsVoltList[1], TemplateTypeValue = TypeOfTemplate.LabelTemplate } };
                                   mainsVoltageViewModel.CurrentMainVoltageSelected = new TemplateLabelText()
                                   {
                                       ItemLabelText = CommissioningServicei500.ValueforMainsVoltage,
                                       TemplateTypeValue = TypeOfTemplate.LabelTemplate
                                   };
                                   
                                   // The setter dictionary reaches this view model only here,
                                   // after the mains voltage read has finished.
                                   mainsVoltageViewModel.SetDictionaryForMainsVoltage(PropertySetHandlersDict);
                                   OnProgressFinished?.Invoke(this, EventArgs.Empty);
                               });
                           });

                            // Registered on the first visit only. Later visits reuse the same
                            // closure, which rebuilds the list from CommissioningServicei500 each
                            // time it is called.
                            if (!PropertyHandlersDict.ContainsKey("MainsVoltageList"))
                            {
                                PropertyHandler<object> MainsVoltageList = new PropertyHandler<object>(() =>
                                {
                                    // Each call builds a new collection from the same two entries
                                    // rather than returning the one assigned in the read callback.
                                    var MainsVoltList = CommissioningServicei500.ListOfMainsVoltagei500();
                                    ObservableCollection<TemplateBaseClass> mainsVoltageDetails = new ObservableCollection<TemplateBaseClass>() { new TemplateLabelText() { ItemLabelText = MainsVoltList[0], TemplateTypeValue = TypeOfTemplate.LabelTemplate }, new TemplateLabelText() { ItemLabelText = MainsVoltList[1], TemplateTypeValue = TypeOfTemplate.LabelTemplate } };
                                    return mainsVoltageDetails;
                                });
                                PropertyHandlersDict.Add("MainsVoltageList", MainsVoltageList);
                            }
                            if (!PropertyHandlersDict.ContainsKey("CurrentMainVoltageSelected"))
                            {
                                PropertyHandler<object> CurrentMainsVoltage = new PropertyHandler<object>(() =>
                                {
                                    var CurrentMainsVolt = CommissioningServicei500.ValueforMainsVoltage;
                                    TemplateLabelText mainsVoltageDetails = new TemplateLabelText() { ItemLabelText = CurrentMainsVolt, TemplateTypeValue = TypeOfTemplate.LabelTemplate };
                                    return mainsVoltageDetails;
                                });
                                PropertyHandlersDict.Add("CurrentMainVoltageSelected", CurrentMainsVoltage);
                            }

                            // The setter stores the value through an as cast, so any value that is
                            // not a string is stored as null.
                            if (!PropertySetHandlersDict.ContainsKey("CurrentMainVoltageSelected"))
                            {
                                PropertySetHandler<object> MainsVoltageDetails = new PropertySetHandler<object>((mainVoltDetails) =>
                                {
                                    CommissioningServicei500.ValueforMainsVoltage = (mainVoltDetails as string);
                                });
                                PropertySetHandlersDict.Add("CurrentMainVoltageSelected", MainsVoltageDetails);
                            }

                            // Getters are handed over synchronously, while the setters follow only
                            // in the read callback above.
                            mainsVoltageViewModel.SetDictionaryForMainsVoltage(PropertyHandlersDict);

                            Console.WriteLine("\n\n\n ---------------Successful MainsVoltage Delegate Instantiation------------\n\n\n");

                            return mainsVoltageViewModel;
                        }

                    case 2: //Motor Parameter
                        Console.WriteLine("Motor params instantiation");
                        // Analog edits on this step are handled by
                        // OnUpdateSingleAnalogValueParameter. currentCommissioningStepValue is 0
                        // here, so those edits are stored in stringParameters and re-sent rather
                        // than routed to the limits view model.
                        MessagingCenter.Subscribe<ParameterSetAnalogValuePage,string>(this, "Commissioning Parameters notify", OnUpdateSingleAnalogValueParameter);
                        // Uses the navigation of the view that GetView has just created for step
                        // 2.
                        CommissioningMotorParameterViewModel motorParameterViewModel = new CommissioningMotorParameterViewModel(NewCommissioningSteps[2].contentView.Navigation);
                        CommissioningServicei500.ReadMotorParameter(() =>
                       {
                           Device.BeginInvokeOnMainThread(() =>
                           {
                               // Runs on the main thread after ReadMotorParameter has finished.
                               // The getter registered below calls the same collection method
                               // again whenever it is asked.
                               motorParameterViewModel.MotorParameterList = CommissioningServicei500.MotorParameterListi500Collection();
                               OnProgressFinished?.Invoke(this, EventArgs.Empty);
                           });
                       });

                        if (!PropertyHandlersDict.ContainsKey("MotorParameterList"))
                        {
                            PropertyHandler<object> MotorParameterList = new PropertyHandler<object>(() =>
                            {
                                return CommissioningServicei500.MotorParameterListi500Collection();
                            });
                            PropertyHandlersDict.Add("MotorParameterList", MotorParameterList);
                        }

                        if (!PropertyHandlersDict.ContainsKey("SelectedMotorParameter"))
                        {
                            // SelectedMotorParameter always reads as null, so no entry of the list
                            // starts out selected.
                            PropertyHandler<object> MotorParameterValue = new PropertyHandler<object>(() =>
                            {
                                return null;
                            });
                            PropertyHandlersDict.Add("SelectedMotorParameter", MotorParameterValue);
                        }

                        motorParameterViewModel.SetDictionaryForMotorParameters(PropertyHandlersDict);

                        Console.WriteLine("\n\n\n ---------------Successful MotorParam Delegate Instantiation------------\n\n\n");

                        return motorParameterViewModel;

                    case 3: //Motor Control Mode
                        new CommissioningMotorControlModeView();
                        CommissioningMotorControlModeViewModel controlModeViewModel = new CommissioningMotorControlModeViewModel();
                        // The callback maps the stored texts back to the view model's choices.
                        // Pumps, fans and conveyors become Linear, high speed accuracy becomes
                        // SLVC, and anything else becomes None. A dynamics value other than
                        // medium, low or high, or a null one, shows as an empty label.
                        CommissioningServicei500.ReadMotorControlMode(() =>
                           {
                               Device.BeginInvokeOnMainThread(() =>
                               {
                                   CommissioningMotorControlModeViewModel.ControlModeOptions presentMotorControlMode = CommissioningMotorControlModeViewModel.ControlModeOptions.None;
                                   if (CommissioningServicei500.MotorControlMode == LocalisedString.TXT_PUMPS_FANS_CONVEYORS)
                                   {
                                       presentMotorControlMode = CommissioningMotorControlModeViewModel.ControlModeOptions.Linear;
                                   }
                                   else if (CommissioningServicei500.MotorControlMode == LocalisedString.TXT_HIGH_SPEED_ACCURACY)
                                   {
                                       presentMotorControlMode = CommissioningMotorControlModeViewModel.ControlModeOptions.SLVC;
                                   }
                                   controlModeViewModel.CurrentSelection = presentMotorControlMode;

                                   var DemandsOfDynamicsSelected = CommissioningServicei500.DemandsOfDynamics;
                                   var dynamicsSelected = string.Empty;
                                   if (DemandsOfDynamicsSelected != null)
                                   {
                                       if (DemandsOfDynamicsSelected.Equals(LocalisedString.TXT_MEDIUM))
                                       {
                                           dynamicsSelected = LocalisedString.TXT_MEDIUM;
                                       }
                                       else if (DemandsOfDynamicsSelected.Equals(LocalisedString.TXT_LOW))
                                       {
                                           dynamicsSelected = LocalisedString.TXT_LOW;
                                       }
                                       else if (DemandsOfDynamicsSelected.Equals(LocalisedString.TXT_HIGH))
                                       {
                                           dynamicsSelected = LocalisedString.TXT_HIGH;
                                       }
                                   }
                                   controlModeViewModel.ValueDemandsOnDynamics = new TemplateLabelText()
                                   {
                                       ItemLabelText = dynamicsSelected,
                                       TemplateTypeValue = TypeOfTemplate.LabelTemplate
                                   };
                                   controlModeViewModel.ImageHeavyLoadCheckboxValue = CommissioningServicei500.HeavyLoadStartUp;

                                   controlModeViewModel.SetDictionaryForMotorControlMode(PropertySetHandlersDict);
                                   OnProgressFinished?.Invoke(this, EventArgs.Empty);
                               });
                           });

                        // These locals are captured by the closures registered below, so the
                        // dynamics getter and the control mode setter share _dynamicsSelected. It
                        // only changes when the ValueDemandsOnDynamics getter runs, never in a
                        // setter.
                        string controlModeSelection = string.Empty;
                        string _dynamicsSelected = string.Empty;

                        if (!PropertyHandlersDict.ContainsKey("OnMotorControlModeSelection"))
                        {
                            // Returns a tag for the stored mode and updates navigation. High speed
                            // accuracy enables Next and arms calibration. No known mode disables
                            // Next and returns null. The linear case sends no message.
                            PropertyHandler<object> MotorControlModeFunc = new PropertyHandler<object>(() =>
                            {
                                if (CommissioningServicei500.MotorControlMode == LocalisedString.TXT_PUMPS_FANS_CONVEYORS)
                                {
                                    controlModeSelection = "LINEARselected";
                                    return controlModeSelection;
                                }
                                else if (CommissioningServicei500.MotorControlMode == LocalisedString.TXT_HIGH_SPEED_ACCURACY)
                                {
                                    controlModeSelection = "SLVCselected";
                                    // Each call of this getter while high speed accuracy is stored
                                    // arms calibration, even if the user changes nothing on the
                                    // step.
                                    MessagingCenter.Send(this, "Enable Next");
                                    isCalibrationNeeded = true;
                                    return controlModeSelection;
                                }
                                else
                                {
                                    MessagingCenter.Send(this, "Disable Next");
                                    return null;
                                }
                            });
                            PropertyHandlersDict.Add("OnMotorControlModeSelection", MotorControlModeFunc);
                        }

                        if (!PropertyHandlersDict.ContainsKey("ValueDemandsOnDynamics"))
                        {
                            // Rebuilds the label from DemandsOfDynamics and disables Next when the
                            // label is empty. _dynamicsSelected is overwritten only for a known
                            // value. For example, if Medium was seen once and the stored value
                            // later becomes null, the label still reads Medium.
                            PropertyHandler<object> DemandsOnDynamicsFunc = new PropertyHandler<object>(() =>
                            {
                                var DemandsOfDynamicsSelected = CommissioningServicei500.DemandsOfDynamics;
                                if (DemandsOfDynamicsSelected != null)
                                {
                                    if (DemandsOfDynamicsSelected.Equals(LocalisedString.TXT_MEDIUM))
                                    {
                                        _dynamicsSelected = LocalisedString.TXT_MEDIUM;
                                    }
                                    else if (DemandsOfDynamicsSelected.Equals(LocalisedString.TXT_LOW))
                                    {
                                        _dynamicsSelected = LocalisedString.TXT_LOW;
                                    }
                                    else if (DemandsOfDynamicsSelected.Equals(LocalisedString.TXT_HIGH))
                                    {
                                        _dynamicsSelected = LocalisedString.TXT_HIGH;
                                    }
                                }
                                TemplateLabelText getDemandsOfDynamicsSelection = new TemplateLabelText();
                                getDemandsOfDynamicsSelection.ItemLabelText = _dynamicsSelected;
                                getDemandsOfDynamicsSelection.TemplateTypeValue = TypeOfTemplate.LabelTemplate;
                                // An empty label disables Next. A non-empty one sends nothing and
                                // leaves Next as other handlers set it.
                                if(_dynamicsSelected.Equals(string.Empty))
                                {
                                    MessagingCenter.Send(this, "Disable Next");
                                }
                                return getDemandsOfDynamicsSelection;
                            });
                            PropertyHandlersDict.Add("ValueDemandsOnDynamics", DemandsOnDynamicsFunc);
                        }
                        if (!PropertyHandlersDict.ContainsKey("ImageHeavyLoadCheckboxValue"))
                        {
                            PropertyHandler<object> HeavyLoadCheckboxFunc = new PropertyHandler<object>(() =>
                            {
                                return CommissioningServicei500.HeavyLoadStartUp ? true : false;
                            });
                            PropertyHandlersDict.Add("ImageHeavyLoadCheckboxValue", HeavyLoadCheckboxFunc);
                        }

                        // Setter for controlModeSelection
                        if (!PropertySetHandlersDict.ContainsKey("OnMotorControlModeSelection"))
                        {
                            // Stores the chosen mode and decides Next from it. Pumps, fans and
                            // conveyors disables Next while _dynamicsSelected is empty, and every
                            // other case enables it. For example, picking that mode before the
                            // dynamics getter has produced a label sends "Disable Next", while
                            // picking it afterwards sends "Enable Next". The value must be a
                            // non-null string for the cast and the comparisons below.
                            PropertySetHandler<object> MotorControlModeFunc = new PropertySetHandler<object>((currentSelMotorControlMethod) =>
                           {
                               CommissioningServicei500.MotorControlMode = currentSelMotorControlMethod as string;
                               var value = (string)currentSelMotorControlMethod;
                               switch(value)
                               {
                                   // Compared ignoring case in the current culture. The linear
                                   // choice only blocks Next while no dynamics label is known.
                                   case string a when (a.Equals(LocalisedString.TXT_PUMPS_FANS_CONVEYORS, StringComparison.CurrentCultureIgnoreCase) && _dynamicsSelected.Equals(string.Empty)):
                                       MessagingCenter.Send(this, "Disable Next");
                                       break;
                                   case string a when (a.Equals(LocalisedString.TXT_HIGH_SPEED_ACCURACY, StringComparison.CurrentCultureIgnoreCase)):
                                       MessagingCenter.Send(this, "Enable Next");
                                       break;
                                   // Any other value, including the linear choice once a dynamics
                                   // label exists, enables Next.
                                   default:
                                       MessagingCenter.Send(this, "Enable Next");
                                       break;

                               }

                               // Calibration is armed only for high speed accuracy. Choosing any
                               // other mode afterwards disarms it, so the next forward request for
                               // position 4 goes straight to the starting and stopping step.
                               if ((currentSelMotorControlMethod as string).Equals(LocalisedString.TXT_HIGH_SPEED_ACCURACY, StringComparison.CurrentCultureIgnoreCase))
                               {
                                   isCalibrationNeeded = true;
                               }
                               else
                               {
                                   isCalibrationNeeded = false;
                               }
                               
                           });
                            PropertySetHandlersDict.Add("OnMotorControlModeSelection", MotorControlModeFunc);
                        }
                        if (!PropertySetHandlersDict.ContainsKey("ValueDemandsOnDynamics"))
                        {
                            // Stores the dynamics choice and enables Next for a non-empty value.
                            // An empty value leaves Next as it was rather than disabling it.
                            PropertySetHandler<object> DemandsOnDynamicsFunc = new PropertySetHandler<object>((currentStatusRadioButtonDynamics) =>
                            {
                                CommissioningServicei500.DemandsOfDynamics = currentStatusRadioButtonDynamics as string;
                                if (!(currentStatusRadioButtonDynamics as string).Equals(string.Empty))
                                {
                                    MessagingCenter.Send(this, "Enable Next");
                                }
                            });
                            PropertySetHandlersDict.Add("ValueDemandsOnDynamics", DemandsOnDynamicsFunc);
                        }
                        if (!PropertySetHandlersDict.ContainsKey("ImageHeavyLoadCheckboxValue"))
                        {
                            PropertySetHandler<object> HeavyLoadCheckboxFunc = new PropertySetHandler<object>((currentStatusCheckbox) =>
                           {
                               // Unboxes the checkbox state, so the value passed in must be a
                               // boolean.
                               CommissioningServicei500.HeavyLoadStartUp = (bool)currentStatusCheckbox;
                           });
                            PropertySetHandlersDict.Add("ImageHeavyLoadCheckboxValue", HeavyLoadCheckboxFunc);
                        }

                        controlModeViewModel.SetDictionaryForMotorControlMode(PropertyHandlersDict);

                        Console.WriteLine("\n\n\n ---------------Successful MCM Delegate Instantiation------------\n\n\n");

                        return controlModeViewModel;

                    case 12:
                        // A new view model is built on each visit and kept in calibrationVM for
                        // the calibration helpers below.
                        calibrationVM = new CommissioningMotorCalibrationViewModel();

                        if (!PropertyHandlersDict.ContainsKey("ArePreconditionsMet"))
                        {
                            PropertyHandler<object> PreconditionsMet = new PropertyHandler<object>(() =>
                            {
                                // Asks MotorCalibrationi500Service each time the view model reads
                                // the property, so the answer reflects the drive's state at that
                                // moment.
                                return MotorCalibrationi500Service.AreCalibrationPreconditionsMet();
                            });
                            PropertyHandlersDict.Add("ArePreconditionsMet", PreconditionsMet);
                        }

                        calibrationVM.SetDictionaryForPropertyHandlers(PropertyHandlersDict);

                        // Runs the calibration on the thread that executes the command. A
                        // requested stop makes ThrowIfCancellationRequested throw
                        // OperationCanceledException, which nothing here catches. That exception
                        // leaves the command without re-enabling Next and Back. A drive error
                        // raised as InvalidOperationException shows the failure state and
                        // re-enables both.
                        calibrationVM.CommandStartCalibration = new Command(delegate (object obj)
                        {
                            // Subscribed while the calibration runs, so the service's polling
                            // loops end on a stop request.
                            MotorCalibrationi500Service.IsCalibrationStopPressed += _IsCalibrationStopPressed;
                            try
                            {
                                // Navigation is locked for the whole run and is reopened only by
                                // the success or failure paths below.
                                MessagingCenter.Send(this, "Disable Next");
                                MessagingCenter.Send(this, "Disable Back");
                                // Saved in the field so that _IsCalibrationStopPressed and
                                // CalibrationStarted check the same cancellation source as this
                                // command. The parameter must be a CalibrationResult.
                                result = obj as CalibrationResult;
                                // In simulation no drive is touched. After a blocking 4000 ms
                                // wait, the result is marked successful unless a cancellation was
                                // requested in the meantime.
                                if (ApplicationUtility.IsSimulationInProgress)
                                {
                                    // Show Activity Indicator
                                    calibrationVM.ActivityIndicatorText = LocalisedString.TXT_CALIBRATION_IN_PROGRESS;
                                    calibrationVM.IsCalibrationStartBtnVisible = false;
                                    calibrationVM.ShowActivityIndicator = true;
                                    // The wait blocks the command's thread, so a stop requested
                                    // during it is seen only once the wait ends.
                                    Task.Delay(4000).Wait();
                                    if (result.calibrationCancellationToken.IsCancellationRequested)
                                    {
                                        result.calibrationCancellationToken.Token.ThrowIfCancellationRequested();
                                    }
                                    result.IsMotorCalibrationSuccessful = true;
                                    MessagingCenter.Send(this, "Enable Next");
                                    MessagingCenter.Send(this, "Enable Back");
                                }
                                else
                                {
                                    try
                                    {
                                        // The stages run strictly in order: StartCalibration,
                                        // DisplayNoteEnableDigitalInput1, CalibrationStarted,
                                        // CalibrationRunning, CalibrationPositiveConfirmation and
                                        // CalibrationComplete. A cancellation check sits between
                                        // each pair, so a stop takes effect at the next boundary.
                                        calibrationVM.IsCalibrationCompleted = false;

                                        calibrationVM.IsCalibrationStartBtnVisible = false;
                                        calibrationVM.ShowActivityIndicator = true;
                                        if (result.calibrationCancellationToken.IsCancellationRequested)
                                        {
                                            result.calibrationCancellationToken.Token.ThrowIfCancellationRequested();
                                        }
                                        // Any InvalidOperationException raised by this or a later
                                        // stage is caught below and shown as a calibration
                                        // failure.
                                        MotorCalibrationi500Service.StartCalibration();
                                        if (result.calibrationCancellationToken.IsCancellationRequested)
                                        {
                                            result.calibrationCancellationToken.Token.ThrowIfCancellationRequested();
                                        }

                                        // DisplayNoteEnableDigitalInput1 is async void and returns
                                        // at its first await. The check after it can therefore run
                                        // before the write to the drive has finished.
                                        DisplayNoteEnableDigitalInput1();

                                        if (result.calibrationCancellationToken.IsCancellationRequested)
                                        {
                                            result.calibrationCancellationToken.Token.ThrowIfCancellationRequested();
                                        }
                                        // CalibrationStarted stays in its polling loop until the
                                        // drive reports the expected values, a stop is requested,
                                        // or the error value appears.
                                        CalibrationStarted();
                                        if (result.calibrationCancellationToken.IsCancellationRequested)
                                        {
                                            result.calibrationCancellationToken.Token.ThrowIfCancellationRequested();
                                        }
                                        MotorCalibrationi500Service.CalibrationRunning();
                                        if (result.calibrationCancellationToken.IsCancellationRequested)
                                        {
                                            result.calibrationCancellationToken.Token.ThrowIfCancellationRequested();
                                        }
                                        MotorCalibrationi500Service.CalibrationPositiveConfirmation();
                                        if (result.calibrationCancellationToken.IsCancellationRequested)
                                        {
                                            result.calibrationCancellationToken.Token.ThrowIfCancellationRequested();
                                        }
                                        // CalibrationComplete decides the success flag. An
                                        // InvalidOperationException in an earlier stage skips this
                                        // line and leaves the flag as it was.
                                        result.IsMotorCalibrationSuccessful = MotorCalibrationi500Service.CalibrationComplete();
                                    }
                                    catch (InvalidOperationException)
                                    {
                                        // Shows the failure icon and text and hides the activity
                                        // indicator. Next and Back are then re-enabled below, just
                                        // as after a success.
                                        calibrationVM.IsCalibrationCompleted = true;
                                        calibrationVM.ShowActivityIndicator = false;
                                        calibrationVM.CalibrationStatusText = LocalisedString.TXT_CALIBRATION_FAILURE;
                                        calibrationVM.CalibrationStatusIcon = "ic_error_great.png";


                                    }
                                    // Reached after success and after an
                                    // InvalidOperationException, but not after a cancellation,
                                    // which leaves the command through the exception.
                                    MessagingCenter.Send(this, "Enable Next");
                                    MessagingCenter.Send(this, "Enable Back");
                                }
                            }
                            finally
                            {
                                // Detached whether the run succeeds, fails or is cancelled, so a
                                // later run starts with a single handler.
                                MotorCalibrationi500Service.IsCalibrationStopPressed -= _IsCalibrationStopPressed;
                            }
                        });

                        // Back becomes available again while Next stays off. In simulation only
                        // these two messages are sent.
                        calibrationVM.CommandStopCalibration = new Command(delegate (object obj)
                        {
                            MessagingCenter.Send(this, "Disable Next");
                            MessagingCenter.Send(this, "Enable Back");
                            if (!ApplicationUtility.IsSimulationInProgress)
                            {
                                // A write the drive refuses ends the stop, and the result stays
                                // unsuccessful.
                                try
                                {
                                    // The command parameter is passed on to the service as a
                                    // CalibrationResult.
                                    MotorCalibrationi500Service.StopMotorCalibration(obj as CalibrationResult);
                                }
                                catch (InvalidOperationException)
                                {
                                }
                            }
                        });


                        // The calibration step reads nothing when it opens, so progress is
                        // reported finished at once.
                        OnProgressFinished?.Invoke(this, EventArgs.Empty);

                        Console.WriteLine("\n\n\n ---------------Successful MotorCaliberation Delegate Instantiation------------\n\n\n");
                        return calibrationVM;

                    case 4: // Starting Stopping
                        // Stored in currentCommissioningStartStopViewmodel so that the Next
                        // command of step 4 can dispose it.
                        CommissioningStartingStoppingViewModel startStopViewModel = new CommissioningStartingStoppingViewModel();
                        currentCommissioningStartStopViewmodel = startStopViewModel;
                        // Next is enabled before the read starts and again when it ends. The
                        // current-selection getters below can still disable it while a value is
                        // null.
                        MessagingCenter.Send(this, "Enable Next");
                        CommissioningServicei500.ReadStartStop(() =>
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                MessagingCenter.Send(this, "Enable Next");
                                //Set SelectedItem for StartMethod RadioButton
                                var startMethodSelected = CommissioningServicei500.StartMethod;
                                TemplateLabelAndInfoText startMethodSelection = null;
                                // A null start method becomes an empty item with empty info text.
                                // A value other than normal or flying restart keeps its label but
                                // gets no info text.
                                if (startMethodSelected != null)
                                {
                                    startMethodSelection = new TemplateLabelAndInfoText()
                                    {
                                        ItemLabelText = startMethodSelected,
                                        TemplateTypeValue = TypeOfTemplate.LabelInfoTemplate
                                    };
                                    // Compared ignoring case in the current culture, so stored
                                    // text that differs only in case still gets its info text.
                                    if (startMethodSelected.Equals(LocalisedString.TXT_NORMAL, StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        startMethodSelection.ItemInfoText = LocalisedString.TXT_NORMAL_OPTION_INFO;
                                    }
                                    else if (startMethodSelected.Equals(LocalisedString.TXT_FLYING_RESTART, StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        startMethodSelection.ItemInfoText = LocalisedString.TXT_FLYING_RESTART_OPTION_INFO;
                                    }
                                }
                                else
                                {
                                    startMethodSelection = new TemplateLabelAndInfoText()
                                    {
                                        ItemLabelText = string.Empty,
                                        TemplateTypeValue = TypeOfTemplate.LabelInfoTemplate,
                                        ItemInfoText = string.Empty,
                                    };
                                }

                                // Set to false right before each of the three selection
                                // assignments below, not just once before all three.
                                startStopViewModel.userRadioButtonSelection = false;
                                startStopViewModel.StartMethodCurrentSelection = startMethodSelection;

                                //Set SelectedItem for StartAtPowerUp RadioButton
                                var startAtPowerupMethodSelected = CommissioningServicei500.StartMethod_At_PowerUp;
                                TemplateLabelAndInfoText startAtPowerupSelection = null;
                                if (startAtPowerupMethodSelected != null)
                                {
                                    startAtPowerupSelection = new TemplateLabelAndInfoText()
                                    {
                                        ItemLabelText = startAtPowerupMethodSelected,
                                        TemplateTypeValue = TypeOfTemplate.LabelInfoTemplate
                                    };
                                    if (startAtPowerupMethodSelected.Equals(LocalisedString.TXT_OFF, StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        startAtPowerupSelection.ItemInfoText = LocalisedString.TXT_OFF_OPTION_INFO;
                                    }
                                    else if (startAtPowerupMethodSelected.Equals(LocalisedString.TXT_ON, StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        startAtPowerupSelection.ItemInfoText = LocalisedString.TXT_ON_OPTION_INFO;
                                    }
                                }
                                else
                                {
                                    startAtPowerupSelection = new TemplateLabelAndInfoText()
                                    {
                                        ItemLabelText = string.Empty,
                                        TemplateTypeValue = TypeOfTemplate.LabelInfoTemplate,
                                        ItemInfoText = string.Empty,
                                    };
                                }

                                startStopViewModel.userRadioButtonSelection = false;
                                startStopViewModel.StartAtPowerUpCurrentSelection = startAtPowerupSelection;

                                //Set SelectedItem for StopMethod RadioButton
                                var stopMethodSelected = CommissioningServicei500.StopMethod;
                                // Stop method items also carry an image. Ramp stop and coast stop
                                // each get their own icon, and a null value leaves the image null.
                                TemplateLabelInfoTextAndImage stopModeSelection = null;
                                if (stopMethodSelected != null)
                                {
                                    stopModeSelection = new TemplateLabelInfoTextAndImage()
                                    {
                                        ItemLabelText = stopMethodSelected,
                                        TemplateTypeValue = TypeOfTemplate.LabelInfoImageTemplate
                                    };
                                    if (stopMethodSelected.Equals(LocalisedString.TXT_RAMP_STOP, StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        stopModeSelection.ItemInfoText = LocalisedString.TXT_RAMP_STOP_OPTION_INFO;
                                        stopModeSelection.ItemImage = "ic_ramp_stop_great.png";
                                    }
                                    else if (stopMethodSelected.Equals(LocalisedString.TXT_COAST_STOP, StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        stopModeSelection.ItemInfoText = LocalisedString.TXT_COAST_STOP_OPTION_INFO;
                                        stopModeSelection.ItemImage = "ic_coast_stop_great.png";
                                    }
                                }
                                else
                                {
                                    stopModeSelection = new TemplateLabelInfoTextAndImage()
                                    {
                                        ItemLabelText = string.Empty,
                                        TemplateTypeValue = TypeOfTemplate.LabelInfoImageTemplate,
                                        ItemImage = null,
                                        ItemInfoText = string.Empty,
                                    };
                                }

                                startStopViewModel.userRadioButtonSelection = false;
                                startStopViewModel.StopMethodCurrentSelection = stopModeSelection;

                                // The setter dictionary arrives only after the read. The getters
                                // are handed over synchronously at the end of this case.
                                startStopViewModel.SetDictionaryForPropertyHandlers(PropertySetHandlersDict);
                                OnProgressFinished?.Invoke(this, EventArgs.Empty);
                            });
                        });

                        // Getter function
                        if (!PropertyHandlersDict.ContainsKey("StartMethodData"))
                        {
                            // ListOfStartMethods is read as label and info pairs. Entries 0 and 1
                            // form the first option and entries 2 and 3 the second, so the list
                            // needs at least four entries.
                            PropertyHandler<object> StartMethodData = new PropertyHandler<object>(() =>
                            {
                                var startStop = CommissioningServicei500.ListOfStartMethods();
                                ObservableCollection<TemplateBaseClass> startMethodDetails = new ObservableCollection<TemplateBaseClass>() { new TemplateLabelAndInfoText() { ItemLabelText = startStop[0], ItemInfoText = startStop[1], TemplateTypeValue = TypeOfTemplate.LabelInfoTemplate }, new TemplateLabelAndInfoText() { ItemLabelText = startStop[2], ItemInfoText = startStop[3], TemplateTypeValue = TypeOfTemplate.LabelInfoTemplate } };
                                return startMethodDetails;
                            });
                            PropertyHandlersDict.Add("StartMethodData", StartMethodData);
                        }
                        if (!PropertyHandlersDict.ContainsKey("StartMethodCurrentSelection"))
                        {
                            // Same mapping as in the read callback, except that a null start
                            // method also sends "Disable Next".
                            PropertyHandler<object> StartMethodCurrentSelection = new PropertyHandler<object>(() =>
                           {
                               var startMethodSelected = CommissioningServicei500.StartMethod;
                               TemplateLabelAndInfoText startMethodObj = null;
                               if (startMethodSelected != null)
                               {
                                   startMethodObj = new TemplateLabelAndInfoText()
                                   {
                                       ItemLabelText = startMethodSelected,
                                       TemplateTypeValue = TypeOfTemplate.LabelInfoTemplate
                                   };
                                   if (startMethodSelected.Equals(LocalisedString.TXT_NORMAL, StringComparison.CurrentCultureIgnoreCase))
                                   {
                                       startMethodObj.ItemInfoText = LocalisedString.TXT_NORMAL_OPTION_INFO;
                                   }
                                   else if (startMethodSelected.Equals(LocalisedString.TXT_FLYING_RESTART, StringComparison.CurrentCultureIgnoreCase))
                                   {
                                       startMethodObj.ItemInfoText = LocalisedString.TXT_FLYING_RESTART_OPTION_INFO;
                                   }
                               }
                               else
                               {
                                   startMethodObj = new TemplateLabelAndInfoText()
                                   {
                                       ItemLabelText = string.Empty,
                                       TemplateTypeValue = TypeOfTemplate.LabelInfoTemplate,
                                       ItemInfoText = string.Empty,
                                   };

                                   MessagingCenter.Send(this, "Disable Next");

                               }
                               return startMethodObj;
                           });

                            PropertyHandlersDict.Add("StartMethodCurrentSelection", StartMethodCurrentSelection);
                        }
                        if (!PropertyHandlersDict.ContainsKey("StartAtPowerUpData"))
                        {
                            // Pairs entries 0 with 1 and 2 with 3 of ListOfStarPowerupMethods into
                            // the two options, as for the start methods.
                            PropertyHandler<object> StartAtPowerUpData = new PropertyHandler<object>(() =>
                           {
                               var startAtPower = CommissioningServicei500.ListOfStarPowerupMethods();
                               ObservableCollection<TemplateBaseClass> startAtPowerUpDetails = new ObservableCollection<TemplateBaseClass>() { new TemplateLabelAndInfoText() { ItemLabelText = startAtPower[0], ItemInfoText = startAtPower[1], TemplateTypeValue = TypeOfTemplate.LabelInfoTemplate }, new TemplateLabelAndInfoText() { ItemLabelText = startAtPower[2], ItemInfoText = startAtPower[3], TemplateTypeValue = TypeOfTemplate.LabelInfoTemplate } };
                               return startAtPowerUpDetails;
                           });
                            PropertyHandlersDict.Add("StartAtPowerUpData", StartAtPowerUpData);
                        }
                        if (!PropertyHandlersDict.ContainsKey("StartAtPowerUpCurrentSelection"))
                        {
                            // A null power-up setting disables Next, like the start method getter
                            // does.
                            PropertyHandler<object> StartAtPowerUpCurrentSelection = new PropertyHandler<object>(() =>
                           {
                               var startPowerupModeSelected = CommissioningServicei500.StartMethod_At_PowerUp;
                               TemplateLabelAndInfoText startPowerupMethodObj = null;
                               if (startPowerupModeSelected != null)
                               {
                                   startPowerupMethodObj = new TemplateLabelAndInfoText()
                                   {
                                       ItemLabelText = startPowerupModeSelected,
                                       TemplateTypeValue = TypeOfTemplate.LabelInfoTemplate
                                   };
                                   if (startPowerupModeSelected.Equals(LocalisedString.TXT_OFF, StringComparison.CurrentCultureIgnoreCase))
                                   {
                                       startPowerupMethodObj.ItemInfoText = LocalisedString.TXT_OFF_OPTION_INFO;
                                   }
                                   else if (startPowerupModeSelected.Equals(LocalisedString.TXT_ON, StringComparison.CurrentCultureIgnoreCase))
                                   {
                                       startPowerupMethodObj.ItemInfoText = LocalisedString.TXT_ON_OPTION_INFO;
                                   }
                               }
                               else
                               {
                                   startPowerupMethodObj = new TemplateLabelAndInfoText()
                                   {
                                       ItemLabelText = string.Empty,
                                       TemplateTypeValue = TypeOfTemplate.LabelInfoTemplate,
                                       ItemInfoText = string.Empty,
                                   };

                                   MessagingCenter.Send(this, "Disable Next");
                               }
                               return startPowerupMethodObj;
                           });

                            PropertyHandlersDict.Add("StartAtPowerUpCurrentSelection", StartAtPowerUpCurrentSelection);
                        }
                        if (!PropertyHandlersDict.ContainsKey("StopMethodData"))
                        {
                            // Pairs entries 0 with 1 and 2 with 3 of ListOfStopMethods, and adds
                            // the ramp and coast icons in that order.
                            PropertyHandler<object> StopMethodData = new PropertyHandler<object>(() =>
                            {
                                var stopMethod = CommissioningServicei500.ListOfStopMethods();
                                ObservableCollection<TemplateBaseClass> stopMethodObj = new ObservableCollection<TemplateBaseClass>() { new TemplateLabelInfoTextAndImage() { ItemLabelText = stopMethod[0], ItemInfoText = stopMethod[1], ItemImage = "ic_ramp_stop_great.png", TemplateTypeValue = TypeOfTemplate.LabelInfoImageTemplate }, new TemplateLabelInfoTextAndImage() { ItemLabelText = stopMethod[2], ItemInfoText = stopMethod[3], ItemImage = "ic_coast_stop_great.png", TemplateTypeValue = TypeOfTemplate.LabelInfoImageTemplate } };
                                return stopMethodObj;
                            });
                            PropertyHandlersDict.Add("StopMethodData", StopMethodData);
                        }
                        if (!PropertyHandlersDict.ContainsKey("StopMethodCurrentSelection"))
                        {
                            // A null stop method disables Next and yields an item without an
                            // image.
                            PropertyHandler<object> StopMethodCurrentSelection = new PropertyHandler<object>(() =>
                           {
                               var stopModeSelected = CommissioningServicei500.StopMethod;
                               TemplateLabelInfoTextAndImage stoppageMethodObj = null;
                               if (stopModeSelected != null)
                               {
                                   stoppageMethodObj = new TemplateLabelInfoTextAndImage()
                                   {
                                       ItemLabelText = stopModeSelected,
                                       TemplateTypeValue = TypeOfTemplate.LabelInfoImageTemplate
                                   };
                                   if (stopModeSelected.Equals(LocalisedString.TXT_RAMP_STOP, StringComparison.CurrentCultureIgnoreCase))
                                   {
                                       stoppageMethodObj.ItemInfoText = LocalisedString.TXT_RAMP_STOP_OPTION_INFO;
                                       stoppageMethodObj.ItemImage = "ic_ramp_stop_great.png";
                                   }
                                   else if (stopModeSelected.Equals(LocalisedString.TXT_COAST_STOP, StringComparison.CurrentCultureIgnoreCase))
                                   {
                                       stoppageMethodObj.ItemInfoText = LocalisedString.TXT_COAST_STOP_OPTION_INFO;
                                       stoppageMethodObj.ItemImage = "ic_coast_stop_great.png";
                                   }
                               }
                               else
                               {
                                   stoppageMethodObj = new TemplateLabelInfoTextAndImage()
                                   {
                                       ItemLabelText = string.Empty,
                                       TemplateTypeValue = TypeOfTemplate.LabelInfoImageTemplate,
                                       ItemImage = null,
                                       ItemInfoText = string.Empty,
                                   };

                                   MessagingCenter.Send(this, "Disable Next");
                               }
                               return stoppageMethodObj;
                           });
                            PropertyHandlersDict.Add("StopMethodCurrentSelection", StopMethodCurrentSelection);
                        }

                        // Setter function
                        if (!PropertySetHandlersDict.ContainsKey("set_StartMethodCurrentSelection"))
                        {
                            // Each of the three setters sets polling to None, awaits 100 ms
                            // without blocking, stores its value and turns diagnosis polling off.
                            // It then enables Next only when the other two selections are
                            // non-null. For example, choosing a start method while the stop method
                            // is still null sends nothing, and whichever of the three is set last
                            // sends "Enable Next".
                            PropertySetHandler<object> StartMethodCurrentSelection = new PropertySetHandler<object>(async (currentSelStartMethod) =>
                           {
                               DriveService.DriveServiceInstance.StartPollingForType(PollingType.None);
                               await Task.Delay(100);
                               CommissioningServicei500.StartMethod = currentSelStartMethod as string;
                               DriveService.DriveServiceInstance.ShouldPollForDiagnosisData = false;
                               if (CommissioningServicei500.StartMethod_At_PowerUp != null && CommissioningServicei500.StopMethod != null)
                               {
                                   MessagingCenter.Send(this, "Enable Next");
                               }
                           });
                            PropertySetHandlersDict.Add("set_StartMethodCurrentSelection", StartMethodCurrentSelection);
                        }
                        if (!PropertySetHandlersDict.ContainsKey("set_StartAtPowerUpCurrentSelection"))
                        {
                            PropertySetHandler<object> StartAtPowerUpCurrentSelection = new PropertySetHandler<object>(async (currentSelStartAtPowerupMethod) =>
                          {
                              DriveService.DriveServiceInstance.StartPollingForType(PollingType.None);
                              await Task.Delay(100);
                              CommissioningServicei500.StartMethod_At_PowerUp = currentSelStartAtPowerupMethod as string;
                              DriveService.DriveServiceInstance.ShouldPollForDiagnosisData = false;
                              if (CommissioningServicei500.StartMethod != null && CommissioningServicei500.StopMethod != null)
                              {
                                  MessagingCenter.Send(this, "Enable Next");
                              }
                          });
                            PropertySetHandlersDict.Add("set_StartAtPowerUpCurrentSelection", StartAtPowerUpCurrentSelection);
                        }
                        if (!PropertySetHandlersDict.ContainsKey("set_StopMethodCurrentSelection"))
                        {
                            PropertySetHandler<object> StopMethodCurrentSelection = new PropertySetHandler<object>(async (currentSelStopMethod) =>
                           {
                               DriveService.DriveServiceInstance.StartPollingForType(PollingType.None);
                               await Task.Delay(100);
                               CommissioningServicei500.StopMethod = currentSelStopMethod as string;
                               DriveService.DriveServiceInstance.ShouldPollForDiagnosisData = false;
                               if (CommissioningServicei500.StartMethod != null && CommissioningServicei500.StartMethod_At_PowerUp != null)
                               {
                                   MessagingCenter.Send(this, "Enable Next");
                               }
                           });
                            PropertySetHandlersDict.Add("set_StopMethodCurrentSelection", StopMethodCurrentSelection);
                        }

                        startStopViewModel.SetDictionaryForPropertyHandlers(PropertyHandlersDict);

                        Console.WriteLine("\n\n\n ---------------Successful START&STOP Delegate Instantiation------------\n\n\n");

                        return startStopViewModel;

                    case 5: // Limits and times
                        // Setting currentCommissioningStepValue to 5 makes
                        // OnUpdateSingleAnalogValueParameter call OnUpdateSingleMotorParameter for
                        // edits on this step.
                        MessagingCenter.Subscribe<ParameterSetAnalogValuePage, string>(this, "Commissioning Parameters notify", OnUpdateSingleAnalogValueParameter);
                        currentCommissioningStepValue = step;
                        limitsAndTimesViewModel = new CommissioningLimitsAndTimesViewModel();
                        // Maps the tapped button name to a parameter list item and opens that
                        // item's edit page. Any name other than the four limit and time buttons
                        // gives null, and nothing opens.
                        limitsAndTimesViewModel.EditImageCommand = new Command<string>( async (string parameter) =>
                        {
                            var buttonNameTapped = parameter;
                            var list = getParameterGroupListItemObj(buttonNameTapped);
                            if (list != null)
                            {
                                ParameterGroupViewModel parameterGroup = new ParameterGroupViewModel();
                                // The page opens on the navigation of the view stored for step 5,
                                // which GetView replaces on each visit.
                                await parameterGroup.ShowSelectedItemPage(NewCommissioningSteps[5].contentView.Navigation, list);
                            }

                        });
                        // This callback assigns to the view model directly, without
                        // Device.BeginInvokeOnMainThread. The stop method decides the picture and
                        // the deceleration field. Ramp stop gives the first image with
                        // deceleration shown, and any other stop method gives the second image
                        // with deceleration hidden.
                        CommissioningServicei500.ReadLimitsTimes(() =>
                        {
                            limitsAndTimesViewModel.MinfreqValue = CommissioningServicei500.ValueforMinimumFrequency;
                            limitsAndTimesViewModel.MaxfreqValue = CommissioningServicei500.ValueforMaximumFrequency;
                            limitsAndTimesViewModel.AccTimeValue = CommissioningServicei500.ValueforAccelerationTime;
                            // StopMethod is compared with exact string equality here, unlike the
                            // case-insensitive comparisons of step 4.
                            if (CommissioningServicei500.StopMethod.Equals(LocalisedString.TXT_RAMP_STOP))
                            {
                                limitsAndTimesViewModel.LimitsTimesImage = "ic_limit_and_time.png";
                            }
                            else
                            {
                                limitsAndTimesViewModel.LimitsTimesImage = "ic_limit_and_time_2.png";
                            }
                            if (CommissioningServicei500.StopMethod.Equals(LocalisedString.TXT_RAMP_STOP))
                            {
                                limitsAndTimesViewModel.DecelerationTimeVisibility = true;
                                limitsAndTimesViewModel.DeceTimeValue = CommissioningServicei500.ValueforDecelerationTime;
                            }
                            else
                            {
                                limitsAndTimesViewModel.DecelerationTimeVisibility = false;
                            }

                            OnProgressFinished?.Invoke(this, EventArgs.Empty);
                        });

                        // These getters return the stored text values, for example
                        // ValueforMinimumFrequency for MinfreqValue, so the view always reads
                        // whatever the last read or edit left there.
                        if (!PropertyHandlersDict.ContainsKey("MinfreqValue"))
                        {
                            PropertyHandler<object> MinimumFrequency = new PropertyHandler<object>(() =>
                           {
                               return CommissioningServicei500.ValueforMinimumFrequency;
                           });
                            PropertyHandlersDict.Add("MinfreqValue", MinimumFrequency);
                        }
                        if (!PropertyHandlersDict.ContainsKey("MaxfreqValue"))
                        {
                            PropertyHandler<object> MaximumFrequency = new PropertyHandler<object>(() =>
                           {
                               return CommissioningServicei500.ValueforMaximumFrequency;
                           });
                            PropertyHandlersDict.Add("MaxfreqValue", MaximumFrequency);
                        }
                        if (!PropertyHandlersDict.ContainsKey("AccTimeValue"))
                        {
                            PropertyHandler<object> Acceleration = new PropertyHandler<object>(() =>
                           {
                               return CommissioningServicei500.ValueforAccelerationTime;
                           });
                            PropertyHandlersDict.Add("AccTimeValue", Acceleration);
                        }
                        if (!PropertyHandlersDict.ContainsKey("DeceTimeValue"))
                        {
                            PropertyHandler<object> Deceleration = new PropertyHandler<object>(() =>
                           {
                               return CommissioningServicei500.ValueforDecelerationTime;
                           });
                            PropertyHandlersDict.Add("DeceTimeValue", Deceleration);
                        }
                        if (!PropertyHandlersDict.ContainsKey("LimitsTimesImage"))
                        {
                            PropertyHandler<object> LimitTime = new PropertyHandler<object>(() =>
                           {
                               // Makes the same image choice as the read callback, and returns
                               // null while no stop method is known.
                               var _stopMethod = CommissioningServicei500.StopMethod;
                               if (_stopMethod != null)
                               {
                                   if (_stopMethod.Equals(LocalisedString.TXT_RAMP_STOP))
                                   {
                                       return "ic_limit_and_time.png";
                                   }
                                   else
                                   {
                                       return "ic_limit_and_time_2.png";
                                   }
                               }
                               else
                               {
                                   return null;
                               }
                           });
                            PropertyHandlersDict.Add("LimitsTimesImage", LimitTime);
                        }
                        if (!PropertyHandlersDict.ContainsKey("DecelerationTimeVisibility"))
                        {
                            PropertyHandler<object> DeceTimeVisibility = new PropertyHandler<object>(() =>
                           {
                               // A stop method not read yet (null) hides the deceleration time.
                               return string.Equals(CommissioningServicei500.StopMethod, LocalisedString.TXT_RAMP_STOP) ? true : false;
                           });
                            PropertyHandlersDict.Add("DecelerationTimeVisibility", DeceTimeVisibility);
                        }
                        if (!PropertyHandlersDict.ContainsKey("Minfreqdata"))
                        {
                            // Each data getter pairs one address with its display string. The four
                            // addresses are the ones OnUpdateSingleMotorParameter and
                            // getParameterGroupListItemObj use.
                            PropertyHandler<object> MinfreqObj = new PropertyHandler<object>(() =>
                           {
                               return new LimitsAndTimesData()
                               {
                                   labelAddress = SettingsService.GetDisplayStringForAddress("2915:0"),
                                   address = "2915:0"
                               };
                           });
                            PropertyHandlersDict.Add("Minfreqdata", MinfreqObj);
                        }
                        if (!PropertyHandlersDict.ContainsKey("Maxfreqdata"))
                        {
                            PropertyHandler<object> MaxfreqObj = new PropertyHandler<object>(() =>
                           {
                               return new LimitsAndTimesData()
                               {
                                   labelAddress = SettingsService.GetDisplayStringForAddress("2916:0"),
                                   address = "2916:0"
                               };
                           });
                            PropertyHandlersDict.Add("Maxfreqdata", MaxfreqObj);
                        }
                        if (!PropertyHandlersDict.ContainsKey("AccTimedata"))
                        {
                            PropertyHandler<object> AccTimeObj = new PropertyHandler<object>(() =>
                            {
                                return new LimitsAndTimesData()
                                {
                                    labelAddress = SettingsService.GetDisplayStringForAddress("2917:0"),
                                    address = "2917:0"
                                };
                            });
                            PropertyHandlersDict.Add("AccTimedata", AccTimeObj);
                        }
                        if (!PropertyHandlersDict.ContainsKey("DeceTimedata"))
                        {
                            PropertyHandler<object> DeceTimeObj = new PropertyHandler<object>(() =>
                           {
                               return new LimitsAndTimesData()
                               {
                                   labelAddress = SettingsService.GetDisplayStringForAddress("2918:0"),
                                   address = "2918:0"
                               };
                           });
                            PropertyHandlersDict.Add("DeceTimedata", DeceTimeObj);
                        }
                        // Only getters are handed to this view model. Edits of its four values
                        // come back through OnUpdateSingleMotorParameter instead of setters.
                        limitsAndTimesViewModel.SetDictionaryLimitsAndTimes(PropertyHandlersDict);

                        Console.WriteLine("\n\n\n ---------------Successful LIMITS&TIMES Delegate Instantiation------------\n\n\n");

                        return limitsAndTimesViewModel;

                    case 6: // Control Source
                        // Allowed-value edits on this step are stored in stringParameters and
                        // re-sent by OnUpdateSingleAllowedValueParameter.
                        MessagingCenter.Subscribe<ParameterAllowedValueListViewModel, string>(this, "Commissioning Parameters notify", OnUpdateSingleAllowedValueParameter);
                        // Navigation comes from the view that GetView has just created for step 6.
                        CommissioningControlSourceViewModel controlSrcViewModel = new CommissioningControlSourceViewModel(NewCommissioningSteps[6].contentView.Navigation);
                        CommissioningServicei500.ReadControlSource(() =>
                        {
                            controlSrcViewModel.SelectedControlSource = new TemplateLabelText()
                            {
                                ItemLabelText = CommissioningServicei500.IdentifySetControlSource,
                                TemplateTypeValue = TypeOfTemplate.LabelTemplate
                            };
                            // A value equal to the reading text is shown unchanged. Any other
                            // value is turned into the drive's allowed-value text for "2634:2",
                            // and the relay value below uses "2634:1" instead.
                            string readDOF1 = CommissioningServicei500.ValueforDigitalOutputFunctions1;
                            if (readDOF1.Equals(LocalisedString.TXT_READING))
                            {
                                controlSrcViewModel.ParameterDigitalOutput1Value = readDOF1;
                            }
                            else
                            {
                                controlSrcViewModel.ParameterDigitalOutput1Value = GetAllowedValueText("2634:2", readDOF1);
                            }

                            string readDOF2 = CommissioningServicei500.ValueforDigitalOutputFunctions2;
                            if (readDOF2.Equals(LocalisedString.TXT_READING))
                            {
                                controlSrcViewModel.ParameterRelayValue = readDOF2;
                            }
                            else
                            {
                                controlSrcViewModel.ParameterRelayValue = GetAllowedValueText("2634:1", readDOF2);
                            }

                            controlSrcViewModel.SetDictionaryControlSource(PropertySetHandlersDict);
                            OnProgressFinished?.Invoke(this, EventArgs.Empty);
                        });

                        // New ControlSourceData objects are built on every call, so the object a
                        // setter later receives comes from the latest call.
                        if (!PropertyHandlersDict.ContainsKey("ControlSourceSelectionData"))
                        {
                            PropertyHandler<object> ControlSourceData = new PropertyHandler<object>(() =>
                           {
                               var details = getControlSrcDetails();
                               return details;
                           });
                            PropertyHandlersDict.Add("ControlSourceSelectionData", ControlSourceData);
                        }
                        if (!PropertyHandlersDict.ContainsKey("SelectedControlSource"))
                        {
                            PropertyHandler<object> ControlSourceSelectedValue = new PropertyHandler<object>(() =>
                           {
                               // An empty control source label disables Next until the setter
                               // below receives a non-empty one.
                               TemplateLabelText controlSrcSelectedItem = new TemplateLabelText()
                               {
                                   ItemLabelText = CommissioningServicei500.IdentifySetControlSource,
                                   TemplateTypeValue = TypeOfTemplate.LabelTemplate
                               };
                               if (controlSrcSelectedItem.ItemLabelText.Equals(string.Empty))
                               {
                                   MessagingCenter.Send(this, "Disable Next");
                               }
                               return controlSrcSelectedItem;
                           });
                            PropertyHandlersDict.Add("SelectedControlSource", ControlSourceSelectedValue);
                        }
                        if (!PropertyHandlersDict.ContainsKey("ParameterDigitalOutput1Value"))
                        {
                            PropertyHandler<object> ParamDigitalOutput1Value = new PropertyHandler<object>(() =>
                            {
                                // Mirrors the read callback: the reading text passes through
                                // unchanged, and any other value is looked up under "2634:2".
                                string readDOF1 = CommissioningServicei500.ValueforDigitalOutputFunctions1;
                                if (readDOF1.Equals(LocalisedString.TXT_READING))
                                {
                                    return readDOF1;
                                }
                                else
                                {
                                    return GetAllowedValueText("2634:2", readDOF1);
                                }

                            });
                            PropertyHandlersDict.Add("ParameterDigitalOutput1Value", ParamDigitalOutput1Value);
                        }
                        if (!PropertyHandlersDict.ContainsKey("ParameterRelayValue"))
                        {
                            PropertyHandler<object> DigitalOutput2Value = new PropertyHandler<object>(() =>
                            {
                                string readDOF2 = CommissioningServicei500.ValueforDigitalOutputFunctions2;
                                if (readDOF2.Equals(LocalisedString.TXT_READING))
                                {
                                    return readDOF2;
                                }
                                else
                                {
                                    return GetAllowedValueText("2634:1", readDOF2);
                                }
                            });
                            PropertyHandlersDict.Add("ParameterRelayValue", DigitalOutput2Value);
                        }
                        if (!PropertySetHandlersDict.ContainsKey("SelectedControlSource"))
                        {
                            // Expects a ControlSourceData and stores only its label. Next is
                            // enabled when that label is non-empty, so the value must carry a
                            // label for the comparison below.
                            PropertySetHandler<object> ControlSourceSelectedValue = new PropertySetHandler<object>((controlSrcDetails) =>
                            {
                                CommissioningServicei500.IdentifySetControlSource = (controlSrcDetails as ControlSourceData)?.controlSrcItem?.ItemLabelText;
                                if (!((controlSrcDetails as ControlSourceData)?.controlSrcItem?.ItemLabelText).Equals(string.Empty))
                                {
                                    MessagingCenter.Send(this, "Enable Next");
                                }
                            });
                            PropertySetHandlersDict.Add("SelectedControlSource", ControlSourceSelectedValue);
                        }
                        if (!PropertySetHandlersDict.ContainsKey("ParameterDigitalOutput1Value"))
                        {
                            PropertySetHandler<object> ParamDigitalOutput1Value = new PropertySetHandler<object>((currentStatusDigitalOutput1) =>
                            {
                                // Stores the digital output value as given. The getter converts it
                                // for display unless it equals the reading text.
                                CommissioningServicei500.ValueforDigitalOutputFunctions1 = currentStatusDigitalOutput1 as string;
                            });
                            PropertySetHandlersDict.Add("ParameterDigitalOutput1Value", ParamDigitalOutput1Value);

                        }
                        if (!PropertySetHandlersDict.ContainsKey("ParameterRelayValue"))
                        {
                            PropertySetHandler<object> DigitalOutput2Value = new PropertySetHandler<object>((currentStatusDigitalOutput2) =>
                            {
                                CommissioningServicei500.ValueforDigitalOutputFunctions2 = currentStatusDigitalOutput2 as string;
                            });
                            PropertySetHandlersDict.Add("ParameterRelayValue", DigitalOutput2Value);
                        }

                        controlSrcViewModel.SetDictionaryControlSource(PropertyHandlersDict);

                        Console.WriteLine("\n\n\n ---------------Successful ControlSource Delegate Instantiation------------\n\n\n");

                        return controlSrcViewModel;

                    case 7: // Setpoint Source
                        // Step 7 listens to both kinds of edits. GetView has reset
                        // currentCommissioningStepValue to 0, so analog edits are stored and
                        // re-sent rather than routed to the limits view model.
                        MessagingCenter.Subscribe<ParameterSetAnalogValuePage, string>(this, "Commissioning Parameters notify", OnUpdateSingleAnalogValueParameter);
                        MessagingCenter.Subscribe<ParameterAllowedValueListViewModel, string>(this, "Commissioning Parameters notify", OnUpdateSingleAllowedValueParameter);
                        CommissioningSetpointSourceViewModel setpointSrcViewModel = new CommissioningSetpointSourceViewModel(NewCommissioningSteps[7].contentView.Navigation);
                        CommissioningServicei500.ReadSetpointSource(() =>
                        {
                            ObservableCollection<TemplateBaseClass> values = new ObservableCollection<TemplateBaseClass>();

                            // Only the list items reach the view model here. The detail
                            // dictionaries and the parameter list stay in the SetpointSourceData
                            // objects that the getter returns.
                            foreach (SetpointSourceData setpointSrcDetails in getSetpointSrcDetails())
                            {
                                values.Add(setpointSrcDetails.setpointSrcItem);
                            }
                            setpointSrcViewModel.SetpointSourceSelectionData = values;

                            setpointSrcViewModel.SelectedSetpointSource = new TemplateLabelText()
                            {
                                ItemLabelText = CommissioningServicei500.IdentifySetPointSourceType,
                                TemplateTypeValue = TypeOfTemplate.LabelTemplate
                            };
                            // The additional setpoint checkbox takes the stored boolean as it is.
                            setpointSrcViewModel.AdditionalSetpointCheckboxValue = CommissioningServicei500.ValueForAdditionalSetPointSource;

                            setpointSrcViewModel.SetDictionarySetpointSource(PropertySetHandlersDict);
                            OnProgressFinished?.Invoke(this, EventArgs.Empty);
                        });

                        // Connects the view's expander handler to the view model's event. Step 7's
                        // view must be a CommissioningSetpointSourceView; otherwise the
                        // dereference throws, and the catch below returns null.
                        setpointSrcViewModel.OnExpanderControlTappedEvent += ((NewCommissioningSteps[7].contentView as CommissioningSetpointSourceView).AdditionalSetpointExpanderControl_Tapped);


                        if (!PropertyHandlersDict.ContainsKey("SetpointSourceSelectionData"))
                        {
                            PropertyHandler<object> SetpointSourceData = new PropertyHandler<object>(() =>
                           {
                               var details = getSetpointSrcDetails();
                               return details;
                           });
                            PropertyHandlersDict.Add("SetpointSourceSelectionData", SetpointSourceData);
                        }
                        if (!PropertyHandlersDict.ContainsKey("SelectedSetpointSource"))
                        {
                            // An empty setpoint source label disables Next, as for the control
                            // source.
                            PropertyHandler<object> SetpointSourceSelectedValue = new PropertyHandler<object>(() =>
                           {
                               TemplateLabelText selectedSetpointSrcItem = new TemplateLabelText()
                               {
                                   ItemLabelText = CommissioningServicei500.IdentifySetPointSourceType,
                                   TemplateTypeValue = TypeOfTemplate.LabelTemplate
                               };
                               if (selectedSetpointSrcItem.ItemLabelText.Equals(string.Empty))
                               {
                                   MessagingCenter.Send(this, "Disable Next");
                               }
                               return selectedSetpointSrcItem;
                           });
                            PropertyHandlersDict.Add("SelectedSetpointSource", SetpointSourceSelectedValue);
                        }
                        if (!PropertyHandlersDict.ContainsKey("AdditionalSetpointCheckboxValue"))
                        {
                            PropertyHandler<object> AdditionalSetpointCheckbox = new PropertyHandler<object>(() =>
                           {
                               return (object)CommissioningServicei500.ValueForAdditionalSetPointSource;
                           });
                            PropertyHandlersDict.Add("AdditionalSetpointCheckboxValue", AdditionalSetpointCheckbox);
                        }
                        if (!PropertySetHandlersDict.ContainsKey("SelectedSetpointSource"))
                        {
                            // Expects a SetpointSourceData, stores its label and enables Next for
                            // a non-empty label, like the control source setter.
                            PropertySetHandler<object> SetpointSourceSelectedValue = new PropertySetHandler<object>((setpointSrcDetails) =>
                           {
                               CommissioningServicei500.IdentifySetPointSourceType = (setpointSrcDetails as SetpointSourceData)?.setpointSrcItem?.ItemLabelText;
                               if (!((setpointSrcDetails as SetpointSourceData)?.setpointSrcItem?.ItemLabelText).Equals(string.Empty))
                               {
                                   MessagingCenter.Send(this, "Enable Next");
                               }
                           });
                            PropertySetHandlersDict.Add("SelectedSetpointSource", SetpointSourceSelectedValue);
                        }
                        if (!PropertySetHandlersDict.ContainsKey("AdditionalSetpointCheckboxValue"))
                        {
                            PropertySetHandler<object> AdditionalSetpointCheckbox = new PropertySetHandler<object>((currentStatusAdditionalCheckbox) =>
                            {
                                // Unboxes the checkbox state, so the value passed in must be a
                                // boolean.
                                CommissioningServicei500.ValueForAdditionalSetPointSource = (bool)currentStatusAdditionalCheckbox;
                            });
                            PropertySetHandlersDict.Add("AdditionalSetpointCheckboxValue", AdditionalSetpointCheckbox);
                        }

                        setpointSrcViewModel.SetDictionarySetpointSource(PropertyHandlersDict);

                        // Two further reads fill the analog input 1 list and the additional
                        // setpoint list. Neither raises OnProgressFinished, which comes only from
                        // ReadSetpointSource.
                        CommissioningServicei500.ReadAnalogSetpointSouce(() =>
                        {
                            setpointSrcViewModel.AnalogInput1ParameterList = CommissioningServicei500.AnalogInput1ParameterListi500Collection();
                        });

                        if (!PropertyHandlersDict.ContainsKey("AnalogInput1ParameterList"))
                        {
                            PropertyHandler<object> AnalogInput1ParameterList = new PropertyHandler<object>(() =>
                           {
                               return CommissioningServicei500.AnalogInput1ParameterListi500Collection();
                           });
                            PropertyHandlersDict.Add("AnalogInput1ParameterList", AnalogInput1ParameterList);

                        }
                        if (!PropertyHandlersDict.ContainsKey("SelectedAI1Parameter"))
                        {
                            // Neither parameter list starts with a selection, because both
                            // selection getters return null.
                            PropertyHandler<object> SelectedAI1ParamValue = new PropertyHandler<object>(() =>
                           {
                               return null;
                           });
                            PropertyHandlersDict.Add("SelectedAI1Parameter", SelectedAI1ParamValue);
                        }
                        // The analog input 1 getters are handed over right after its read is
                        // started, without waiting for it to complete.
                        setpointSrcViewModel.SetDictionaryForAnalogInput1Parameters(PropertyHandlersDict);

                        CommissioningServicei500.ReadAdditionalFreqSetpointSouce(() =>
                        {
                            setpointSrcViewModel.AdditionalSetpointParameterList = CommissioningServicei500.AdditionalSetpointParameterListi500Collection();
                        });
                        if (!PropertyHandlersDict.ContainsKey("AdditionalSetpointParameterList"))
                        {
                            PropertyHandler<object> AdditionalSetpointParameterList = new PropertyHandler<object>(() =>
                           {
                               return CommissioningServicei500.AdditionalSetpointParameterListi500Collection();
                           });
                            PropertyHandlersDict.Add("AdditionalSetpointParameterList", AdditionalSetpointParameterList);

                        }
                        if (!PropertyHandlersDict.ContainsKey("SelectedAdditionalSetpointParameter"))
                        {
                            PropertyHandler<object> SelectedAdditionalSetpointParameterValue = new PropertyHandler<object>(() =>
                           {
                               return null;
                           });
                            PropertyHandlersDict.Add("SelectedAdditionalSetpointParameter", SelectedAdditionalSetpointParameterValue);
                        }

                        setpointSrcViewModel.SetDictionaryForAdditionalSetpointParameters(PropertyHandlersDict);

                        Console.WriteLine("\n\n\n ---------------Successful SetpointSource Delegate Instantiation------------\n\n\n");

                        return setpointSrcViewModel;

                    // Position 9, and any other key without a case, gives no view model.
                    default:
                        return null;
                }
            }
            catch (Exception e)
            {
                // Any failure, such as a step whose view is absent or a read that throws
                // synchronously, is logged and becomes a null view model. GetView still stores
                // that null in the step entry.
                Console.WriteLine("Exception @ Instantiation in Delegate " + e.Message);
                return null;
            }

        }

        /// <summary>
        /// Returns the step to show for a position. It returns null when the position is above
        /// TotalSteps or has no entry, when the mains voltage step cannot be used, or when anything
        /// throws. Every successful branch creates a new view and stores it before calling
        /// InstantiateDelegates. It then stores the view model, calls ClearList and sets
        /// isCurrentViewForCalibration.
        /// </summary>
        public CurrentStepInfo GetView(byte position)
        {
            byte posiValue = position;
            // Cleared on every call, so that only building step 5 sets it again.
            currentCommissioningStepValue = 0;
            try
            {
                Console.WriteLine("GetView() called");

                if (posiValue <= TotalSteps)
                {
                    // stringParameters, which the notify handlers of this class fill, is emptied
                    // before any step in range is built.
                    CommissioningServicei500.stringParameters?.Clear();
                    if (posiValue == 1)
                    {
                        // The mains voltage step yields null in simulation, and also when
                        // IsMainsVoltageSelectionPossible returns false.
                        if (!ApplicationUtility.IsSimulationInProgress && CommissioningServicei500.IsMainsVoltageSelectionPossible())
                        {
                            if (NewCommissioningSteps.ContainsKey(posiValue) && viewTypes.ContainsKey(posiValue))
                            {

                                // Creates the view through its parameterless constructor. The as
                                // cast leaves null for a type that is not a ContentView.
                                var View = Activator.CreateInstance(viewTypes[posiValue]);
                                NewCommissioningSteps[posiValue].contentView = View as ContentView;
                                var viewModel = InstantiateDelegates(posiValue);
                                NewCommissioningSteps[posiValue].viewModel = viewModel;
                                CommissioningServicei500.ClearList();
                                NewCommissioningSteps[posiValue].Position = posiValue;
                                isCurrentViewForCalibration = false;
                                return NewCommissioningSteps[posiValue];

                            }
                        }
                        else
                        {
                            isCurrentViewForCalibration = false;
                            return null;
                        }
                    }
                    else
                    {
                        // A request for position 4 while calibration is armed returns the
                        // calibration step, reported at position 3. isCalibrationNeeded is
                        // cleared, so the next request for 4 reaches the starting and stopping
                        // step. For example, after choosing high speed accuracy, requests for 3, 4
                        // and 4 return steps 3, 12 and 4.
                        if(posiValue==4 && isCalibrationNeeded)
                        {
                            var calibrationView = Activator.CreateInstance(viewTypes[12]);
                            NewCommissioningSteps[12].contentView = calibrationView as ContentView;
                            NewCommissioningSteps[12].Position = 3;
                            var viewModelCalibration = InstantiateDelegates(12);
                            NewCommissioningSteps[12].viewModel = viewModelCalibration;
                            CommissioningServicei500.ClearList();
                            isCalibrationNeeded = false;
                            isCurrentViewForCalibration = true;
                            return NewCommissioningSteps[12];
                        }
                        else if(posiValue==2 && isCurrentViewForCalibration)
                        {
                            var View = Activator.CreateInstance(viewTypes[3]);
                            NewCommissioningSteps[3].contentView = View as ContentView;
                            NewCommissioningSteps[3].Position = 3;
                            var viewModel = InstantiateDelegates(3);
                            NewCommissioningSteps[3].viewModel = viewModel;
                            CommissioningServicei500.ClearList();
                            isCurrentViewForCalibration = false;
                            return NewCommissioningSteps[3];
                        }
                    }
                    // The general case: step 0, steps 2 to 8, and step 4 when no calibration is
                    // armed.
                    if (NewCommissioningSteps.ContainsKey(posiValue) && viewTypes.ContainsKey(posiValue))
                    {

                        var View = Activator.CreateInstance(viewTypes[posiValue]);
                        NewCommissioningSteps[posiValue].contentView = View as ContentView;
                        NewCommissioningSteps[posiValue].Position = posiValue;
                        var viewModel = InstantiateDelegates(posiValue);
                        NewCommissioningSteps[posiValue].viewModel = viewModel;
                        CommissioningServicei500.ClearList();
                        isCurrentViewForCalibration = false;
                        return NewCommissioningSteps[posiValue];

                    }
                }

            }
            catch (Exception e)
            {
                // Logs the whole exception and falls through to the null return.
                Console.WriteLine(e);

            }
            return null;
        }

        /// <summary>
        /// Maps the four edit button names of the limits and times view to list items for their
        /// parameters. Any other name gives null.
        /// </summary>
        private ParameterGroupListItem getParameterGroupListItemObj(string buttonNameTapped)
        {
            ParameterGroupListItem selectedListItem = null;
            switch (buttonNameTapped)
            {
                case "MinimumFrequencyButton":
                    // Each button gets its address in two forms: "2915:0" for lookups and
                    // "0x2915:000" as the shown label address, plus a fixed parameter name.
                    selectedListItem = SetValuesOfParameters("2915:0", "0x2915:000", "Minimum frequency");
                    break;

                case "MaximumFrequencyButton":
                    selectedListItem = SetValuesOfParameters("2916:0", "0x2916:000", "Maximum frequency");
                    break;

                case "AccelerationTime1Button":
                    selectedListItem = SetValuesOfParameters("2917:0", "0x2917:000", "AccelerationTime1");
                    break;

                case "DecelerationTime1Button":
                    selectedListItem = SetValuesOfParameters("2918:0", "0x2918:000", "DecelerationTime1");
                    break;
            }
            return selectedListItem;
        }

        /// <summary>
        /// Builds an editable linear-value item for the parameter edit page. The sub name is a
        /// single space, and the shown value comes from getLabelParamValue.
        /// </summary>
        private ParameterGroupListItem SetValuesOfParameters(string address,string labelAddress, string labelParameterName)
        {
            return new ParameterGroupListItem()
            {
                Address = address,
                EditType = ParameterEditType.Editable,
                ImageName = "ic_select_edit.png",
                IsEditable = true,
                LabelAddress = labelAddress,
                LabelParameterName = labelParameterName,
                LabelParameterSubName = " ",
                LabelParameterValue = getLabelParamValue(),
                ParameterType = ParameterTypes.LinearValue
            };
        }
        /// <summary>
        /// Returns "100.0" for every parameter, whatever the drive holds.
        /// </summary>
        private string getLabelParamValue()
        {
            return "100.0";
        }
        /// <summary>
        /// Finds the drive object for the address in the connected drive's description, and returns
        /// what its GetSelectedText gives for val.
        /// </summary>
        private string GetAllowedValueText(string address, string val)
        {
            return DriveService.DriveServiceInstance.GetIndexObjectSubObject(address, DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList).GetSelectedText(val, true);
        }

        /// <summary>
        /// Builds the four control source choices from the first four entries of
        /// ListOfControlSourcei500, in that order. Each choice gets its own image and text keys, so
        /// the list needs at least four entries.
        /// </summary>
        ObservableCollection<ControlSourceData> getControlSrcDetails()
        {
            var controlSrc = CommissioningServicei500.ListOfControlSourcei500();

            ObservableCollection<ControlSourceData> controlSrcBtnTxt = new ObservableCollection<ControlSourceData>() { new ControlSourceData() { controlSrcItem = new TemplateLabelText() { ItemLabelText = controlSrc[0], TemplateTypeValue = TypeOfTemplate.LabelTemplate }, ControlSourceDetailsDictionary = new Dictionary<string, string>() { { "KeypadControlStartImage", "ic_keypad_start.png" }, { "KeypadControlRotationImage", "ic_keypad_rotation.png" }, { "KeypadControlStopImage", "ic_keypad_stop.png" }, { "KeypadControlSelectionText", LocalisedString.TXT_KEYPAD_START+", "+ LocalisedString.TXT_KEYPAD_STOP + ", "+ LocalisedString.TXT_KEYPAD_ROTATION_DIRECTION } } }
                                                                                                           , new ControlSourceData() { controlSrcItem = new TemplateLabelText() { ItemLabelText = controlSrc[1], TemplateTypeValue = TypeOfTemplate.LabelTemplate }, ControlSourceDetailsDictionary = new Dictionary<string, string>() { { "OneSignalControlImage", "ic_i500_one_signal.png" }, { "OneSignalDI1Text", LocalisedString.TXT_ONE_SIGNAL_DI1 }, { "OneSignalDI2Text", LocalisedString.TXT_ONE_SIGNAL_DI2 }, { "OneSignalDI3Text", LocalisedString.TXT_ONE_SIGNAL_DI3 } } }
                                                                                                           , new ControlSourceData() { controlSrcItem = new TemplateLabelText() { ItemLabelText = controlSrc[2], TemplateTypeValue = TypeOfTemplate.LabelTemplate }, ControlSourceDetailsDictionary = new Dictionary<string, string>() { { "TwoWireControlImage", "ic_i500_two_wire.png" }, { "TwoWireDI2Text", LocalisedString.TXT_TWO_WIRE_DI2 }, { "TwoWireDI3Text", LocalisedString.TXT_TWO_WIRE_DI3 } } }
                                                                                                           , new ControlSourceData() { controlSrcItem = new TemplateLabelText() { ItemLabelText = controlSrc[3], TemplateTypeValue = TypeOfTemplate.LabelTemplate }, ControlSourceDetailsDictionary = new Dictionary<string, string>() { { "ThreeWireControlImage", "ic_i500_three_wire.png" }, { "ThreeWireDI1Text", LocalisedString.TXT_THREE_WIRE_DI1 }, { "ThreeWireDI2Text", LocalisedString.TXT_THREE_WIRE_DI2 }, { "ThreeWireDI3Text", LocalisedString.TXT_THREE_WIRE_DI3 } } }
            };
            return controlSrcBtnTxt;
        }

        /// <summary>
        /// Builds two setpoint source choices from the first two entries of
        /// ListOfSetpointSourcei500. The first has an empty dictionary and no list. The second
        /// carries the analog input 1 parameter list and the maximum frequency cut at its first
        /// space, so "50.0 Hz" gives "50.0".
        /// </summary>
        ObservableCollection<SetpointSourceData> getSetpointSrcDetails()
        {
            var setpointSrc = CommissioningServicei500.ListOfSetpointSourcei500();

            ObservableCollection<SetpointSourceData> setpointSrcBtnTxt = new ObservableCollection<SetpointSourceData>() { new SetpointSourceData() { setpointSrcItem = new TemplateLabelText() { ItemLabelText = setpointSrc[0], TemplateTypeValue = TypeOfTemplate.LabelTemplate }, SetpointSourceDetailsDictionary = new Dictionary<string, string>() { }, setpointSrcParameterList = null }
                                                                                                             , new SetpointSourceData() { setpointSrcItem = new TemplateLabelText() { ItemLabelText = setpointSrc[1], TemplateTypeValue = TypeOfTemplate.LabelTemplate }, SetpointSourceDetailsDictionary = new Dictionary<string, string>() { { "MaximumFrequencyOfInverterImage", "ic_i500_ai1.png" }, { "MaximumFrequencyOfInverterText", LocalisedString.TXT_MAXIMUM_FREQUENCY_OF_INVERTER },
                                                                                                                                                                                                                                                           { "MaximumFrequencyOfInverterValue", CommissioningServicei500.ValueforMaximumFrequency.Split(new char[]{' '})[0] }}, setpointSrcParameterList = CommissioningServicei500.AnalogInput1ParameterListi500Collection() }
            };

            return setpointSrcBtnTxt;
        }

        void onCalibrationStart(Object obj)
        {
        }


        /// <summary>
        /// If the drive has an object at "2822:31", writes 1 to it and then blocks for 1 s.
        /// Otherwise it shows the note in the calibration view for 1 s and restores the activity
        /// indicator. Because the method is async void, an exception raised after the await does
        /// not reach the start command's try block.
        /// </summary>
        private async void DisplayNoteEnableDigitalInput1()
        {
            var driveDescription = DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription;
            if (DriveService.DriveServiceInstance.GetIndexObjectSubObject("2822:31", driveDescription.IndexObjectList) != null)
            {
                string address = "2822";
                string groupIndex = "31";
                int value = 1;
                await DriveCommunicationService.SharedInstance.ReadWriteSingleParameter<bool>(GCIRequestType.WriteParameter, address, groupIndex, value.ToString(), GCIParameterDataType.NONE, "", false);
                Task.Delay(1000).Wait();
            }
            else
            {
                // Without that object, the start button and indicator are hidden while the note
                // shows, then the indicator returns. This branch has no await and runs entirely on
                // the caller's thread.
                calibrationVM.IsCalibrationCompleted = false;
                calibrationVM.IsCalibrationStartBtnVisible = false;
                calibrationVM.ShowActivityIndicator = false;
                calibrationVM.ShowNoteToEnableDigitalInput1 = true;
                Task.Delay(1000).Wait();
                calibrationVM.ShowNoteToEnableDigitalInput1 = false;
                calibrationVM.ShowActivityIndicator = true;
            }

        }

        /// <summary>
        /// Polls the drive until "2822:4", "2823:1" and "2823:2" read 1, 4 and 8. Each pass first
        /// checks for a stop request. A value of 4 in "2823:2" ends the wait with
        /// InvalidOperationException, which the start command shows as a failure. For example,
        /// readings 0, 4, 8 loop again, 1, 4, 8 end the wait, and 1, 4, 4 throw. There is no pause
        /// between passes.
        /// </summary>
        private void CalibrationStarted()
        {
            // Show Activity Indicator
            calibrationVM.ActivityIndicatorText = LocalisedString.TXT_CALIBRATION_IN_PROGRESS;
            Int32 motorCalibrationStatus, motorBrake, motorStatus;
            do
            {
                _IsCalibrationStopPressed();
                String Word2 = DriveService.DriveServiceInstance.ReadValueOfParameter<string>("2822:4");
                // Convert.ToInt32 gives 0 for a null string and throws FormatException for text
                // that is not a number. The start command's handler only catches
                // InvalidOperationException, so that exception is not handled there.
                Int32 Word1_LowerByteContolWord = Convert.ToInt32(DriveService.DriveServiceInstance.ReadValueOfParameter<string>("2823:1"));
                Int32 Word1_UpperByteStatusWord = Convert.ToInt32(DriveService.DriveServiceInstance.ReadValueOfParameter<string>("2823:2"));

                motorStatus = Word1_UpperByteStatusWord;
                // 1 << 2 is 4, and the check runs on each fresh reading before the exit condition
                // is tested.
                if (motorStatus == (1 << 2))
                {
                    throw new InvalidOperationException("Error generated in drive");
                }

                // Assigned after the error check, so the exit test always uses values from the
                // current pass.
                motorCalibrationStatus = Convert.ToInt32(Word2);
                motorBrake = Word1_LowerByteContolWord;
                motorStatus = Word1_UpperByteStatusWord;
            }
            while (!(motorCalibrationStatus == 1 && motorBrake == 4 && motorStatus == 8));

        }

        /// <summary>
        /// Throws OperationCanceledException once a stop has been requested on the current result.
        /// It is called on every polling pass and is also attached to
        /// MotorCalibrationi500Service.IsCalibrationStopPressed during a run. It reads the result
        /// field that the start command sets.
        /// </summary>
        private void _IsCalibrationStopPressed()
        {
            if (result.calibrationCancellationToken.IsCancellationRequested)
            {
                result.calibrationCancellationToken.Token.ThrowIfCancellationRequested();
            }
        }

        /// <summary>
        /// Transition kind given to each step in PopulateDictionary: FIRST for step 0 and LAST for
        /// step 8. MIDDLE goes to steps 1, 2 and 5, and HOLD to steps 3, 4, 6 and 7 and to the
        /// calibration step.
        /// </summary>
        public enum IsTransitionEnable
        {
            FIRST,
            LAST,
            MIDDLE,
            HOLD
        }
    }
}
