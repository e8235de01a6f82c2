/*
 * Runs a multi-step commissioning wizard: a container view model shows the current step's view in
 * ContainedView and drives the Back and Next/Close buttons' text, enablement and colour. The
 * constructor loads step 0 from the commissioning sequencer. Other components switch the buttons
 * on and off by sending "Enable/Disable Next/Back" messages through MessagingCenter, and Dispose
 * removes those subscriptions. Three nested ICommand classes take the container itself as their
 * parameter. The two Next commands run the current step's NextCommand on a worker thread, search
 * forward for the next position that yields a step, and apply it on the main thread; the Back
 * command searches backward the same way. Position and stepInfo are the state these commands
 * share, and a loading dialog covers each transition.
 */
using Acr.UserDialogs;
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Model;
using SmartKeyPad.Service;
using SmartKeyPad.Util;
using SmartKeyPad.Utility;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SmartKeyPad.ViewModel
{
    class BasicCommissioningContainerViewModel : SmartKeyPadPollingBaseModel
    {
        /// <summary>
        /// Starts at 9. The constructor writes 7 straight into this field when the connected
        /// drive's product type contains "IOFW67", so that change raises no property notification.
        /// </summary>
        private byte count = 9;
        public byte Count
        {
            get
            {
                return count;
            }
            set
            {
                ChangeAndNotify(ref count, value);
            }
        }

        /// <summary>
        /// Index of the step on screen. Both Next and Back start their search from this value, and
        /// they set it to the found step's Position on the main thread.
        /// </summary>
        private byte position;
        public byte Position
        {
            get
            {
                return position;
            }
            set
            {
                ChangeAndNotify(ref position, value);
            }
        }
        private INavigation navigation;
        private ContentView containedView;
        /// <summary>
        /// Host whose Content is replaced by each step's contentView. That content then gets the
        /// step's viewModel as its BindingContext.
        /// </summary>
        public ContentView ContainedView
        {
            get
            {
                return containedView;
            }
            set
            {
                ChangeAndNotify(ref containedView, value);
            }
        }
        private string headerLabelTxt;
        public string HeaderLabelTXT
        {
            get
            {
                return headerLabelTxt;
            }
            set
            {
                ChangeAndNotify(ref headerLabelTxt, value);
            }
        }
        private string backBtnTxt = LocalisedString.TXT_BACK_BUTTON;
        public string BackButtonText
        {
            get
            {
                return backBtnTxt;
            }
            set
            {
                ChangeAndNotify(ref backBtnTxt, value);
            }
        }
        private string nextCloseBtnTxt = LocalisedString.TXT_NEXT_BUTTON;
        public string NextCloseButtonText
        {
            get
            {
                return nextCloseBtnTxt;
            }
            set
            {
                ChangeAndNotify(ref nextCloseBtnTxt, value);
            }
        }
        private bool isBackButtonEnabled;
        public bool IsBackButtonEnabled
        {
            get
            {
                return isBackButtonEnabled;
            }
            // Besides storing the flag, the setter picks the colour that
            // DynamicBackBackgroundColor exposes. This keeps the button's look in step with its
            // enabled state.
            set
            {
                ChangeAndNotify(ref isBackButtonEnabled, value);
                // An enabled button gets the dark shade and a disabled one gets "Gray".
                if (value)
                {
                    DynamicBackBackgroundColor = "#2d2d2d";
                }
                else
                {
                    DynamicBackBackgroundColor = "Gray";
                }
            }
        }

        private string dynamicbackButton;

        /// <summary>
        /// Colour string for the Back button's background. In this class it is written only by the
        /// IsBackButtonEnabled setter.
        /// </summary>
        public string DynamicBackBackgroundColor
        {
            get
            {
                return dynamicbackButton;
            }
            set
            {
                ChangeAndNotify(ref dynamicbackButton, value);
            }
        }

        /// <summary>
        /// Colour string for the Next/Close button, backed by dynamicButton below. In this class it
        /// is written only by the IsNextButtonEnabled setter.
        /// </summary>
        public string DynamicNextBackgroundColor
        {
            get
            {
                return dynamicButton;
            }
            set
            {
                ChangeAndNotify(ref dynamicButton, value);
            }
        }

        private string dynamicButton;
        private bool isNextButtonEnabled;
        public bool IsNextButtonEnabled
        {
            get
            {
                return isNextButtonEnabled;
            }
            // Uses the same enabled/disabled colour mapping as the Back button. Any exception
            // thrown while setting the colour is caught and discarded.
            set
            {
                ChangeAndNotify(ref isNextButtonEnabled, value);
                try
                {
                    if (value)
                    {
                        DynamicNextBackgroundColor = "#2d2d2d";
                    }
                    else
                    {
                        DynamicNextBackgroundColor = "Gray";
                    }
                }
                catch (Exception e)
                { }
            }
        }
        /// <summary>
        /// Both visibility flags default to true, and nothing in this class changes them.
        /// </summary>
        private bool backButtonVisibility = true;
        public bool BackButtonVisibility
        {
            get
            {
                return backButtonVisibility;
            }
            set
            {
                ChangeAndNotify(ref backButtonVisibility, value);
            }
        }
        private bool nextCloseButtonVisibility = true;
        public bool NextCloseButtonVisibility
        {
            get
            {
                return nextCloseButtonVisibility;
            }
            set
            {
                ChangeAndNotify(ref nextCloseButtonVisibility, value);
            }
        }

        /// <summary>
        /// These are settable and are not assigned in the constructor. The nested command classes
        /// below expect the container view model itself as their CommandParameter.
        /// </summary>
        public ICommand NextCommand { get; set; }
        public ICommand BackCommand { get; set; }
        public ICommand MenuCommand { get; set; }

        public ICommand AppearingCommand { get; }
        public ICommand DisappearingCommand { get; }
        /// <summary>
        /// Returns the instance itself so a binding can pass the view model as CommandParameter.
        /// Each nested command's Execute casts that parameter back to this type.
        /// </summary>
        public BasicCommissioningContainerViewModel BasicCommissioningContainerViewModelInstance
        {
            get
            {
                return this;
            }
        }
        /// <summary>
        /// The step currently displayed, as returned by GetView. Next compares its Position with
        /// TotalSteps - 1 to choose between closing and advancing. Both commands replace it on a
        /// worker thread before the main-thread update runs.
        /// </summary>
        i500CommissioningSequencer.CurrentStepInfo stepInfo;
        /// <summary>
        /// Static, so it is shared by every instance. Both Next commands set it to true when
        /// pressed on the final step, and it is never reset here.
        /// </summary>
        public static bool IsCloseButtonPressed = false;

        byte noOfTaps = 0;

        /// <summary>
        /// Supplies step views by position and the TotalSteps count. The nested commands reach it
        /// through this private field, and the online Next and Back commands subscribe to its
        /// OnProgressFinished event.
        /// </summary>
        ICommissioningServiceProvider commissioningSequencer;

        private IProgressDialog progress;


        public BasicCommissioningContainerViewModel(INavigation navigation, ICommissioningServiceProvider commissioningSequencer)
        {
            // All setup runs inside this try, and any exception is caught and dropped. If an early
            // call throws, the later assignments and subscriptions in the block are skipped, but
            // the object is still constructed.
            try
            {
                this.commissioningSequencer = commissioningSequencer;
                ContainedView = new ContentView();
                // Position 0 is the first step. The result is held in a local that shadows the
                // field and is then copied into the field.
                i500CommissioningSequencer.CurrentStepInfo stepInfo = this.commissioningSequencer.GetView(0);
                this.stepInfo = stepInfo;
                // Reads the product type through the shared drive service's ConnectedDrive. The
                // step count is lowered only for drives whose product type contains this text.
                if (DriveService.DriveServiceInstance.ConnectedDrive.ProductType.Contains("IOFW67"))
                {
                    count = 7;
                }
                // The view is shown only when a step with a view model comes back. Back is
                // disabled because this is the first step, and Next is enabled.
                if (stepInfo != null && stepInfo.viewModel != null)
                {
                    ContainedView.Content = stepInfo.contentView;
                    ContainedView.Content.BindingContext = stepInfo.viewModel;
                    IsBackButtonEnabled = false;
                    IsNextButtonEnabled = true;
                    HeaderLabelTXT = stepInfo.currentStepTitle;
                }
                this.navigation = navigation;

                // Both commands point at handlers with empty bodies, so page appearing and
                // disappearing trigger no work here.
                AppearingCommand = new Command(OnAppearing);
                DisappearingCommand = new Command(OnDisappearing);

                // Each sender type and message pair flips exactly one flag. This lets the
                // sequencer lock Next or Back while a step is busy and unlock it afterwards. The
                // subscriptions are keyed to this instance, so Dispose must run to remove them.
                MessagingCenter.Subscribe<i500CommissioningSequencer>(this, "Disable Next", (sender) =>
                {
                    IsNextButtonEnabled = false;
                });
                MessagingCenter.Subscribe<i500CommissioningSequencer>(this, "Enable Next", (sender) =>
                {
                    IsNextButtonEnabled = true;
                });
                MessagingCenter.Subscribe<i500CommissioningSequencer>(this, "Disable Back", (sender) =>
                {
                    IsBackButtonEnabled = false;
                });
                MessagingCenter.Subscribe<i500CommissioningSequencer>(this, "Enable Back", (sender) =>
                {
                    IsBackButtonEnabled = true;
                });

                // The load-default and stop-load-default commands can toggle only Next. The save
                // command further down can toggle both buttons.
                MessagingCenter.Subscribe<StopLoadDefaultSettingCommand>(this, "Disable Next", (sender) =>
                {
                    IsNextButtonEnabled = false;
                });
                MessagingCenter.Subscribe<StopLoadDefaultSettingCommand>(this, "Enable Next", (sender) =>
                {
                    IsNextButtonEnabled = true;
                });
                MessagingCenter.Subscribe<LoadDefaultSettingCommand>(this, "Disable Next", (sender) =>
                {
                    IsNextButtonEnabled = false;
                });
                MessagingCenter.Subscribe<LoadDefaultSettingCommand>(this, "Enable Next", (sender) =>
                {
                    IsNextButtonEnabled = true;
                });
                MessagingCenter.Subscribe<SaveButtonCommand>(this, "Disable Next", (sender) =>
                {
                    IsNextButtonEnabled = false;
                });
                MessagingCenter.Subscribe<SaveButtonCommand>(this, "Enable Next", (sender) =>
                {
                    IsNextButtonEnabled = true;
                });
                MessagingCenter.Subscribe<SaveButtonCommand>(this, "Disable Back", (sender) =>
                {
                    IsBackButtonEnabled = false;
                });
                MessagingCenter.Subscribe<SaveButtonCommand>(this, "Enable Back", (sender) =>
                {
                    IsBackButtonEnabled = true;
                });

                #region Subscribe for Offline Commissioning
                // The offline sequencer sends the same four messages as the online one, so both
                // sequencer kinds drive these buttons in the same way.
                MessagingCenter.Subscribe<i500OfflineCommissioningSequencer>(this, "Disable Next", (sender) =>
                {
                    IsNextButtonEnabled = false;
                });
                MessagingCenter.Subscribe<i500OfflineCommissioningSequencer>(this, "Enable Next", (sender) =>
                {
                    IsNextButtonEnabled = true;
                });
                MessagingCenter.Subscribe<i500OfflineCommissioningSequencer>(this, "Disable Back", (sender) =>
                {
                    IsBackButtonEnabled = false;
                });
                MessagingCenter.Subscribe<i500OfflineCommissioningSequencer>(this, "Enable Back", (sender) =>
                {
                    IsBackButtonEnabled = true;
                });
                #endregion
            }
#pragma warning disable CS0168 // Variable is declared but never used
            catch (Exception ex)
#pragma warning restore CS0168 // Variable is declared but never used
            {

            }
        }

        /// <summary>
        /// Target of AppearingCommand. Its body is empty.
        /// </summary>
        private void OnAppearing()
        {
        }

        /// <summary>
        /// Target of DisappearingCommand. Its body is empty.
        /// </summary>
        private void OnDisappearing()
        {
        }

        /// <summary>
        /// Next command for the offline flow. It differs from BasicCommissioningNextCommand in two
        /// ways. On the last step it also saves parameters into an existing GDC file when that
        /// option is selected. It also closes its own loading dialog once the next step is applied,
        /// instead of waiting for the sequencer's OnProgressFinished event.
        /// </summary>
        public class BasicCommissioningOfflineNextCommand : ICommand
        {
            public event EventHandler CanExecuteChanged;
            private IProgressDialog progress;
            public BasicCommissioningOfflineNextCommand()
            {

            }
            /// <summary>
            /// Always true, and CanExecuteChanged is never raised. Whether the button can be
            /// pressed is governed by IsNextButtonEnabled instead.
            /// </summary>
            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                // The parameter must be the container view model, as exposed by
                // BasicCommissioningContainerViewModelInstance. Back is turned off before the
                // transition begins, so it stays off while the step changes.
                BasicCommissioningContainerViewModel basicCommissioningContainer = parameter as BasicCommissioningContainerViewModel;
                basicCommissioningContainer.IsBackButtonEnabled = false;
                OnNextButtonTap(basicCommissioningContainer);

            }

            private void OnNextButtonTap(BasicCommissioningContainerViewModel basicCommissioningContainer)
            {
                try
                {
                    // The last step is the one whose Position equals TotalSteps - 1; for example,
                    // with 9 steps that is Position 8. Pressing Next there acts as Close and sends
                    // "Close Commissioning" with this command as the sender.
                    if (basicCommissioningContainer.stepInfo.Position == (basicCommissioningContainer.commissioningSequencer.TotalSteps - 1))
                    {
                        IsCloseButtonPressed = true;
                        MessagingCenter.Send(this, "Close Commissioning");
                        // The GDC save runs after the close message has been sent.
                        if (ApplicationUtility.IsGDCFileOptionSelected)
                        {
                            TransferService.TransferServiceSharedInstance.SaveParametersinExistingGDCFile();
                        }

                    }
                    else
                    {

                        // The dialog is created and shown on the calling thread before the worker
                        // starts. It is stored in a field so the main-thread callback can dispose
                        // of it later.
                        progress = UserDialogs.Instance.Loading(LocalisedString.TXT_PROGRESS_BAR, null, null, true, MaskType.Gradient);
                        progress.Show();

                        // Next stays off while the step changes, so a second tap does not start
                        // another transition.
                        basicCommissioningContainer.IsNextButtonEnabled = false;

                        // The current step's NextCommand runs on a thread-pool thread,
                        // synchronously inside this task, before the search for the following step
                        // begins.
                        Task.Run(() =>
                        {
                            if (basicCommissioningContainer.stepInfo != null && basicCommissioningContainer.stepInfo.NextCommand != null)
                            {
                                basicCommissioningContainer.stepInfo.NextCommand.Execute(null);
                            }
                            // Searches forward because GetView returns null for a position that
                            // has no step. For example, from Position 2, if GetView(3) is null and
                            // GetView(4) returns a step, the wizard moves to 4. The loop ends only
                            // when a step is returned, and the byte counter wraps past 255.
                            byte currentPosition = basicCommissioningContainer.Position;
                            i500CommissioningSequencer.CurrentStepInfo nextstepInfo = null;
                            while (nextstepInfo == null)
                            {
                                currentPosition++;
                                nextstepInfo = basicCommissioningContainer.commissioningSequencer.GetView(currentPosition);
                            }
                            // stepInfo is replaced here on the worker thread, before the UI update
                            // below has run.
                            basicCommissioningContainer.stepInfo = nextstepInfo;
                            // Changing view content and bound properties must happen on the main
                            // thread.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                if (nextstepInfo != null)
                                {
                                    basicCommissioningContainer.ContainedView.Content = nextstepInfo.contentView;
                                    if (nextstepInfo.viewModel != null)
                                    {
                                        basicCommissioningContainer.ContainedView.Content.BindingContext = nextstepInfo.viewModel;
                                    }
                                    // Sets the buttons for each kind of step. FIRST hides nothing
                                    // but disables Back. LAST changes the button text to Close.
                                    // Any other kind, such as HOLD, only enables Back and leaves
                                    // Next in the disabled state set before the task started.
                                    switch (nextstepInfo.currentStep)
                                    {
                                        case i500CommissioningSequencer.IsTransitionEnable.FIRST:
                                            basicCommissioningContainer.IsBackButtonEnabled = false;
                                            basicCommissioningContainer.IsNextButtonEnabled = true;
                                            basicCommissioningContainer.NextCloseButtonText = LocalisedString.TXT_NEXT_BUTTON;
                                            break;
                                        case i500CommissioningSequencer.IsTransitionEnable.MIDDLE:
                                            basicCommissioningContainer.IsBackButtonEnabled = true;
                                            basicCommissioningContainer.IsNextButtonEnabled = true;
                                            basicCommissioningContainer.NextCloseButtonText = LocalisedString.TXT_NEXT_BUTTON;
                                            break;
                                        case i500CommissioningSequencer.IsTransitionEnable.LAST:
                                            basicCommissioningContainer.IsBackButtonEnabled = true;
                                            basicCommissioningContainer.IsNextButtonEnabled = true;
                                            basicCommissioningContainer.NextCloseButtonText = LocalisedString.TXT_CLOSE_BUTTON;
                                            break;
                                        default:
                                            basicCommissioningContainer.IsBackButtonEnabled = true;
                                            break;
                                    }
                                    basicCommissioningContainer.HeaderLabelTXT = nextstepInfo.currentStepTitle;
                                    // Storing the new position makes the next search start from
                                    // this step.
                                    basicCommissioningContainer.Position = nextstepInfo.Position;
                                    // Re-enables Next for every kind except HOLD and LAST. LAST
                                    // already enabled Next in its case, so in effect only a HOLD
                                    // step keeps Next off until an "Enable Next" message arrives.
                                    if (nextstepInfo.currentStep != i500CommissioningSequencer.IsTransitionEnable.HOLD && nextstepInfo.currentStep != i500CommissioningSequencer.IsTransitionEnable.LAST)
                                    {
                                        basicCommissioningContainer.IsNextButtonEnabled = true;

                                    }
                                }

                                // The offline command closes the loading dialog as soon as the new
                                // step is on screen.
                                progress?.Dispose();
                            });
                        }).ContinueWith(t =>
                        {
                            // This continuation runs only when the worker task threw. It logs the
                            // innermost exception, closes the dialog and re-enables Next. Back is
                            // enabled unless the current stepInfo is a FIRST step.
                            CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, t.Exception.GetBaseException().Message);
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                progress?.Dispose();
                                basicCommissioningContainer.IsNextButtonEnabled = true;
                                basicCommissioningContainer.IsBackButtonEnabled = basicCommissioningContainer.stepInfo?.currentStep != i500CommissioningSequencer.IsTransitionEnable.FIRST;
                            });
                        }, TaskContinuationOptions.OnlyOnFaulted);
                    }

                }
                catch (Exception e)
                {
                    // Catches exceptions raised synchronously before or while starting the task,
                    // such as from the last-step test or the dialog call. Exceptions from the
                    // worker go to the continuation above.
                    CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
                }
            }
        }

        /// <summary>
        /// Next command for the online flow. It advances through steps the same way as the offline
        /// command, but it performs no GDC save on close. Its loading dialog is closed when the
        /// sequencer raises OnProgressFinished or when the worker faults, not when the next view is
        /// applied.
        /// </summary>
        public class BasicCommissioningNextCommand : ICommand
        {
            public event EventHandler CanExecuteChanged;
            private IProgressDialog progress;

            /// <summary>
            /// Kept so DisposeProgressDialog can reach the sequencer and unsubscribe itself.
            /// </summary>
            private BasicCommissioningContainerViewModel basicCommissioningContainer;
            public BasicCommissioningNextCommand()
            {

            }
            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                BasicCommissioningContainerViewModel basicCommissioningContainer = parameter as BasicCommissioningContainerViewModel;
                this.basicCommissioningContainer = basicCommissioningContainer;
                basicCommissioningContainer.IsBackButtonEnabled = false;

                // The handler is attached on every Execute, before the transition starts.
                // DisposeProgressDialog removes it again whenever it runs.
                basicCommissioningContainer.commissioningSequencer.OnProgressFinished += DisposeProgressDialog;
                OnNextButtonTap(basicCommissioningContainer);

            }

            private void OnNextButtonTap(BasicCommissioningContainerViewModel basicCommissioningContainer)
            {
                try
                {
                    // Uses the same last-step test as the offline command. Here the close only
                    // sets the static flag and sends the message.
                    if (basicCommissioningContainer.stepInfo.Position == (basicCommissioningContainer.commissioningSequencer.TotalSteps - 1))
                    {
                        IsCloseButtonPressed = true;
                        MessagingCenter.Send(this, "Close Commissioning");

                    }
                    else
                    {

                        // The dialog stays open after the step is shown, until the sequencer
                        // signals OnProgressFinished.
                        progress = UserDialogs.Instance.Loading(LocalisedString.TXT_PROGRESS_BAR, null, null, true, MaskType.Gradient);
                        progress.Show();

                        basicCommissioningContainer.IsNextButtonEnabled = false;

                        // Runs the current step's NextCommand and then the forward search, exactly
                        // as the offline command does.
                        Task.Run(() =>
                        {
                            if (basicCommissioningContainer.stepInfo != null && basicCommissioningContainer.stepInfo.NextCommand != null)
                            {
                                basicCommissioningContainer.stepInfo.NextCommand.Execute(null);
                            }
                            byte currentPosition = basicCommissioningContainer.Position;
                            i500CommissioningSequencer.CurrentStepInfo nextstepInfo = null;
                            while (nextstepInfo == null)
                            {
                                currentPosition++;
                                nextstepInfo = basicCommissioningContainer.commissioningSequencer.GetView(currentPosition);
                            }
                            basicCommissioningContainer.stepInfo = nextstepInfo;
                            // Unlike the offline command, this main-thread update does not touch
                            // the dialog. Closing it is left to the OnProgressFinished handler.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                if (nextstepInfo != null)
                                {
                                    basicCommissioningContainer.ContainedView.Content = nextstepInfo.contentView;
                                    if (nextstepInfo.viewModel != null)
                                    {
                                        basicCommissioningContainer.ContainedView.Content.BindingContext = nextstepInfo.viewModel;
                                    }
                                    switch (nextstepInfo.currentStep)
                                    {
                                        case i500CommissioningSequencer.IsTransitionEnable.FIRST:
                                            basicCommissioningContainer.IsBackButtonEnabled = false;
                                            basicCommissioningContainer.IsNextButtonEnabled = true;
                                            basicCommissioningContainer.NextCloseButtonText = LocalisedString.TXT_NEXT_BUTTON;
                                            break;
                                        case i500CommissioningSequencer.IsTransitionEnable.MIDDLE:
                                            basicCommissioningContainer.IsBackButtonEnabled = true;
                                            basicCommissioningContainer.IsNextButtonEnabled = true;
                                            basicCommissioningContainer.NextCloseButtonText = LocalisedString.TXT_NEXT_BUTTON;
                                            break;
                                        case i500CommissioningSequencer.IsTransitionEnable.LAST:
                                            basicCommissioningContainer.IsBackButtonEnabled = true;
                                            basicCommissioningContainer.IsNextButtonEnabled = true;
                                            basicCommissioningContainer.NextCloseButtonText = LocalisedString.TXT_CLOSE_BUTTON;
                                            break;
                                        default:
                                            basicCommissioningContainer.IsBackButtonEnabled = true;
                                            break;
                                    }
                                    basicCommissioningContainer.HeaderLabelTXT = nextstepInfo.currentStepTitle;
                                    basicCommissioningContainer.Position = nextstepInfo.Position;
                                    if (nextstepInfo.currentStep != i500CommissioningSequencer.IsTransitionEnable.HOLD && nextstepInfo.currentStep != i500CommissioningSequencer.IsTransitionEnable.LAST)
                                    {
                                        basicCommissioningContainer.IsNextButtonEnabled = true;

                                    }
                                }
                            });
                        }).ContinueWith(t =>
                        {
                            CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, t.Exception.GetBaseException().Message);
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                // On a fault the handler is called directly. This closes the
                                // dialog and also detaches the OnProgressFinished subscription.
                                DisposeProgressDialog(this, EventArgs.Empty);
                                basicCommissioningContainer.IsNextButtonEnabled = true;
                                basicCommissioningContainer.IsBackButtonEnabled = basicCommissioningContainer.stepInfo?.currentStep != i500CommissioningSequencer.IsTransitionEnable.FIRST;
                            });
                        }, TaskContinuationOptions.OnlyOnFaulted);
                    }

                }
                catch (Exception e)
                {
                    CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
                }
            }

            /// <summary>
            /// Can be called from the sequencer's event on an unknown thread or from the fault path
            /// on the main thread. The lock on the command instance makes disposing the dialog and
            /// unsubscribing happen together, one caller at a time.
            /// </summary>
            private void DisposeProgressDialog(object sender, EventArgs e)
            {
                lock (this)
                {
                    progress?.Dispose();
                    basicCommissioningContainer.commissioningSequencer.OnProgressFinished -= DisposeProgressDialog;
                }
            }
        }

        /// <summary>
        /// Back command. It walks positions downward until GetView returns a step, then shows that
        /// step. Unlike Next, it does not run the current step's NextCommand first.
        /// </summary>
        public class BasicCommissioningBackCommand : ICommand
        {
            public event EventHandler CanExecuteChanged;
            private IProgressDialog progress;
            private BasicCommissioningContainerViewModel basicCommissioningContainer;
            public BasicCommissioningBackCommand()
            {

            }
            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                BasicCommissioningContainerViewModel basicCommissioningContainer = parameter as BasicCommissioningContainerViewModel;
                // Next is disabled here and Back is disabled in OnBackButtonTap, so both buttons
                // are off during the transition.
                basicCommissioningContainer.IsNextButtonEnabled = false;
                this.basicCommissioningContainer = basicCommissioningContainer;
                basicCommissioningContainer.commissioningSequencer.OnProgressFinished += DisposeProgressDialog;

                OnBackButtonTap(basicCommissioningContainer);
            }

            private void OnBackButtonTap(BasicCommissioningContainerViewModel basicCommissioningContainer)
            {
                // This path has no try/catch and no fault continuation. The dialog is closed only
                // by DisposeProgressDialog when the sequencer raises OnProgressFinished.
                progress = UserDialogs.Instance.Loading(LocalisedString.TXT_PROGRESS_BAR, null, null, true, MaskType.Gradient);
                progress.Show();

                basicCommissioningContainer.IsBackButtonEnabled = false;

                Task.Run(() =>
                {
                    // Each pass lowers the position by one for values 1 to 8. Any other value, 0
                    // included, is left unchanged, so GetView is asked for the same position
                    // again. For example, from Position 5, if GetView(4) is null and GetView(3)
                    // returns a step, the wizard moves to 3.
                    byte currentPosition = basicCommissioningContainer.Position;
                    i500CommissioningSequencer.CurrentStepInfo prevCommissioningView = null;
                    while (prevCommissioningView == null)
                    {
                        switch (currentPosition)
                        {
                            case 8:
                                currentPosition = 7;
                                break;
                            case 7:
                                currentPosition = 6;
                                break;
                            case 6:
                                currentPosition = 5;
                                break;
                            case 5:
                                currentPosition = 4;
                                break;
                            case 4:
                                currentPosition = 3;
                                break;
                            case 3:
                                currentPosition = 2;
                                break;
                            case 2:
                                currentPosition = 1;
                                break;
                            case 1:
                                currentPosition = 0;
                                break;
                            default:
                                break;
                        }
                        prevCommissioningView = basicCommissioningContainer.commissioningSequencer.GetView(currentPosition);
                    }
                    // stepInfo is replaced on the worker thread before the main-thread update. The
                    // nested callback below reads this field rather than the local variable.
                    basicCommissioningContainer.stepInfo = prevCommissioningView;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (prevCommissioningView != null)
                        {
                            basicCommissioningContainer.ContainedView.Content = prevCommissioningView.contentView;
                            // The binding context is applied in a later main-thread pass, after
                            // the content swap. It is taken from stepInfo, and only a log entry is
                            // written when the step has no view model.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                if (basicCommissioningContainer.stepInfo.viewModel != null)
                                {
                                    basicCommissioningContainer.ContainedView.Content.BindingContext = basicCommissioningContainer.stepInfo.viewModel;
                                }
                                else
                                {
                                    CommonUtility.PrintLog("Info", "viewModel is null");
                                }
                            });
                            // There is no default case, so a kind not listed keeps the button text
                            // as it was. HOLD only resets the text, so Next stays disabled from
                            // Execute until an "Enable Next" message arrives.
                            switch (prevCommissioningView.currentStep)
                            {
                                case i500CommissioningSequencer.IsTransitionEnable.FIRST:
                                    basicCommissioningContainer.IsBackButtonEnabled = false;
                                    basicCommissioningContainer.IsNextButtonEnabled = true;
                                    basicCommissioningContainer.NextCloseButtonText = LocalisedString.TXT_NEXT_BUTTON;
                                    break;
                                case i500CommissioningSequencer.IsTransitionEnable.MIDDLE:
                                    basicCommissioningContainer.IsBackButtonEnabled = true;
                                    basicCommissioningContainer.IsNextButtonEnabled = true;
                                    basicCommissioningContainer.NextCloseButtonText = LocalisedString.TXT_NEXT_BUTTON;
                                    break;
                                case i500CommissioningSequencer.IsTransitionEnable.LAST:
                                    basicCommissioningContainer.IsBackButtonEnabled = true;
                                    basicCommissioningContainer.IsNextButtonEnabled = true;
                                    basicCommissioningContainer.NextCloseButtonText = LocalisedString.TXT_CLOSE_BUTTON;
                                    break;
                                case i500CommissioningSequencer.IsTransitionEnable.HOLD:
                                    basicCommissioningContainer.NextCloseButtonText = LocalisedString.TXT_NEXT_BUTTON;
                                    break;
                            }

                            basicCommissioningContainer.HeaderLabelTXT = prevCommissioningView.currentStepTitle;
                            basicCommissioningContainer.Position = prevCommissioningView.Position;
                            // Back is re-enabled for every step except FIRST, including HOLD steps
                            // and any kinds the switch does not list.
                            if (prevCommissioningView.currentStep != i500CommissioningSequencer.IsTransitionEnable.FIRST)
                            {
                                basicCommissioningContainer.IsBackButtonEnabled = true;
                            }
                        }
                    });
                });
            }

            /// <summary>
            /// Works the same way as the Next command's handler. The lock on this command pairs
            /// closing the dialog with detaching it from the sequencer's event.
            /// </summary>
            private void DisposeProgressDialog(object sender, EventArgs e)
            {
                lock (this)
                {
                    progress?.Dispose();
                    basicCommissioningContainer.commissioningSequencer.OnProgressFinished -= DisposeProgressDialog;
                }
            }
        }

        /// <summary>
        /// Only forwards to the base implementation. The message subscriptions are removed in the
        /// parameterless Dispose instead.
        /// </summary>
        public override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Removes all sixteen sender and message subscriptions made in the constructor, so later
        /// messages no longer change this instance's buttons.
        /// </summary>
        public override void Dispose()
        {
            MessagingCenter.Unsubscribe<i500CommissioningSequencer>(this, "Disable Next");
            MessagingCenter.Unsubscribe<i500CommissioningSequencer>(this, "Enable Next");
            MessagingCenter.Unsubscribe<i500CommissioningSequencer>(this, "Disable Back");
            MessagingCenter.Unsubscribe<i500CommissioningSequencer>(this, "Enable Back");
            MessagingCenter.Unsubscribe<i500OfflineCommissioningSequencer>(this, "Disable Next");
            MessagingCenter.Unsubscribe<i500OfflineCommissioningSequencer>(this, "Enable Next");
            MessagingCenter.Unsubscribe<i500OfflineCommissioningSequencer>(this, "Disable Back");
            MessagingCenter.Unsubscribe<i500OfflineCommissioningSequencer>(this, "Enable Back");
            MessagingCenter.Unsubscribe<SaveButtonCommand>(this, "Disable Next");
            MessagingCenter.Unsubscribe<SaveButtonCommand>(this, "Enable Next");
            MessagingCenter.Unsubscribe<SaveButtonCommand>(this, "Disable Back");
            MessagingCenter.Unsubscribe<SaveButtonCommand>(this, "Enable Back");
            MessagingCenter.Unsubscribe<LoadDefaultSettingCommand>(this, "Disable Next");
            MessagingCenter.Unsubscribe<LoadDefaultSettingCommand>(this, "Enable Next");
            MessagingCenter.Unsubscribe<StopLoadDefaultSettingCommand>(this, "Disable Next");
            MessagingCenter.Unsubscribe<StopLoadDefaultSettingCommand>(this, "Enable Next");
        }

    }

}
