using System;
using System.Collections.Generic;
using System.Windows.Input;
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.UI;
using Xamarin.Forms;
using System.Threading;
using System.Threading.Tasks;
using SmartKeyPad.Model;

namespace SmartKeyPad.PresentationLayer.ViewModel
{
    /// <summary>
    /// View model for motor calibration. It polls preconditions until start is tapped, animates
    /// while waiting, and runs or stops the calibration.
    /// </summary>
    class CommissioningMotorCalibrationViewModel : SmartKeyPadBaseModel
    {
        private Dictionary<string, Utility.PropertyHandler<object>> propHandlerDictionary;
        private string calibrationStatusText = LocalisedString.TXT_MOTOR_IS_ENERGIZED;
        private bool isCalibrationStartBtnVisible = true;
        private bool showNoteToEnableDigitalInput1 = false;
        private string calibrationStatusIcon;
        private bool isCalibrationCompleted = false;
        private bool arePreconditionsMet = false;
        private string activityIndicatorText = LocalisedString.TXT_WAIT_FOR_START_OF_CALIBRATION;
        private bool showActivityIndicator = false;
        private string currentAnimationImage = "ConditionCheckDone";
        private string dynamicBackgroundColor;

        /// <summary>
        /// Set once start is tapped or the view model is disposed, and never reset; it ends both the
        /// precondition polling loop and the animation loop.
        /// </summary>
        private bool isStartTapped;

        private Task task1;

        public ICommand CommandButtonStartClicked { get; set; }
        public ICommand CommandStartCalibration { get; set; }
        public ICommand CommandButtonStopClicked { get; set; }
        public ICommand CommandStopCalibration { get; set; }

        /// <summary>
        /// CancellationTokenSource of the calibration task
        /// </summary>
        public CancellationTokenSource calibrationCancellationToken;

        /// <summary>
        /// Constructor
        /// </summary>
        public CommissioningMotorCalibrationViewModel()
        {
            CommandButtonStartClicked = new Command(OnButtonStartTap);
            CommandButtonStopClicked = new Command(OnButtonStopTap);
            // The animation loop starts as soon as the view model is built.
            Device.BeginInvokeOnMainThread(() => StartAnimation());
        }

        /// <summary>
        /// Message for drive status as defined in the requirement
        /// </summary>
        public string CalibrationStatusText
        {
            get
            {
                return calibrationStatusText;
            }
            set
            {
                ChangeAndNotify(ref calibrationStatusText, value);
            }
        }

        /// <summary>
        /// Text to be displayed near the activity indicator
        /// </summary>
        public string ActivityIndicatorText
        {
            get
            {
                return activityIndicatorText;
            }
            set
            {
                ChangeAndNotify(ref activityIndicatorText, value);
            }
        }

        /// <summary>
        /// Current image to rotate clockwise.
        /// </summary>
        public string CurrentAnimationImage
        {
            get
            {
                return currentAnimationImage;
            }
            set
            {
                ChangeAndNotify(ref currentAnimationImage, value);
            }
        }

        /// <summary>
        /// Boolean indicating whether to show note about enabling DI1
        /// </summary>
        public bool ShowNoteToEnableDigitalInput1
        {
            get
            {
                return showNoteToEnableDigitalInput1;
            }
            set
            {
                ChangeAndNotify(ref showNoteToEnableDigitalInput1, value);
            }
        }

        /// <summary>
        ///  Property to Set calibration status Icon.
        /// </summary>
        public string CalibrationStatusIcon
        {
            get
            {
                return calibrationStatusIcon;
            }
            set
            {
                ChangeAndNotify(ref calibrationStatusIcon, value);
            }
        }

        /// <summary>
        /// Indicate if calibration is complete
        /// </summary>
        public bool IsCalibrationCompleted
        {
            get
            {
                // The getter returns the inverse of the stored flag, so bindings see true until
                // calibration completes.
                return !isCalibrationCompleted;
            }
            set
            {
                ChangeAndNotify(ref isCalibrationCompleted, value);

            }
        }

        /// <summary>
        /// Dynamically set the background color of the button
        /// </summary>
        public string DynamicBackgroundColor
        {
            get
            {
                return dynamicBackgroundColor;
            }
            set
            {
                ChangeAndNotify(ref dynamicBackgroundColor, value);
            }
        }

        /// <summary>
        /// Indicate Calibration Start Button visibility
        /// </summary>
        public bool IsCalibrationStartBtnVisible
        {
            get
            {
                return isCalibrationStartBtnVisible;
            }
            set
            {
                ChangeAndNotify(ref isCalibrationStartBtnVisible, value);
            }
        }

        /// <summary>
        /// Check for same conditions - let i500 handle them
        /// </summary>
        /// <returns>false</returns>
        public bool ArePreconditionsMet
        {
            // Each read of this getter starts a new polling task, so repeated reads leave several
            // loops polling at once.
            get
            {
                //No need to check for same conditions - let i500 handle them
                if (Utility.ApplicationUtility.IsSimulationInProgress)
                {
                    // In simulation the preconditions are treated as met without asking the
                    // handler.
                    ArePreconditionsMet = true;
                    IsCalibrationStartBtnVisible = true;
                    return false;
                }

                // Task to call PerformOperationAfterCheckingPreconditions
                _ = Task.Run(async () =>
                 {
                     // Condition is added to check until start button is tapped.
                     bool result = false;
                     while (!isStartTapped)
                     {
                         // Throws if the handler for ArePreconditionsMet is unset or returns a
                         // non-bool.
                         result = (bool)propHandlerDictionary["ArePreconditionsMet"]();

                         ArePreconditionsMet = result;
                         //Added delay to execute to our of main thread
                         await Task.Delay(500);
                     }
                 });
                // Like IsCalibrationCompleted, this returns the inverse of the stored flag;
                // IsStartEnabled gives the plain value.
                return !arePreconditionsMet;
            }
            set
            {
                // Despite its name, this flag is true when the value changes, and IsStartEnabled
                // is then notified.
                bool isStartButtonStatusSame = false;

                if (value != arePreconditionsMet)
                {
                    isStartButtonStatusSame = true;
                }


                ChangeAndNotify(ref arePreconditionsMet, value);

                if (isStartButtonStatusSame)
                {
                    // IsStartEnabled has no backing field of its own, so it must be notified by
                    // hand.
                    NotifyPropertyChanged("IsStartEnabled");
                }

                if (arePreconditionsMet)
                {
                    DynamicBackgroundColor = "#2d2d2d";
                }
                else
                {
                    DynamicBackgroundColor = "Gray";

                }

            }
        }

        /// <summary>
        /// Property to make Start button ready to click or not.
        /// </summary>
        public bool IsStartEnabled
        {
            get
            {
                return arePreconditionsMet;
            }
        }

        /// <summary>
        /// Show activity indicator, if waiting for service response, like checking same conditions.
        /// This happens in a specific scenario when calibration is complete and started again.
        /// </summary>
        public bool ShowActivityIndicator
        {
            get
            {
                return showActivityIndicator;
            }
            set
            {
                ChangeAndNotify(ref showActivityIndicator, value);
            }
        }

        /// <summary>
        /// Create and return dictionary of property handlers. It takes nature of the property handler
        /// dictionary as per Model status.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="propHandlerDictionary"></param>
        public void SetDictionaryForPropertyHandlers<T>(Dictionary<string, Utility.PropertyHandler<T>> propHandlerDictionary)
        {
            this.propHandlerDictionary = propHandlerDictionary as Dictionary<string, Utility.PropertyHandler<object>>;
        }

        /// <summary>
        /// Handles the tap of click of button
        /// </summary>
        /// <param name="obj"></param>
        private async void OnButtonStartTap(object obj)
        {
            // A new token source is made on each tap; the stop handler reads whichever is current.
            calibrationCancellationToken = new CancellationTokenSource();
            CalibrationResult result = new CalibrationResult();
            task1 = Task.Run(async () =>
            {
                //Parsing the Cancellation token and passing result structure.
                result.calibrationCancellationToken = calibrationCancellationToken;
                if (CommandStartCalibration != null)
                {
                    CommandStartCalibration.Execute(result);
                }
                // The indicator is lowered even if the command finished because of cancellation.
                ShowActivityIndicator = false;

                if (result.IsMotorCalibrationSuccessful)
                {
                    CalibrationStatusText = LocalisedString.TXT_CALIBRATION_SUCCESSFUL;
                    CalibrationStatusIcon = "ic_successful_great.png";
                }
                else
                {
                    CalibrationStatusText = LocalisedString.TXT_CALIBRATION_FAILURE;
                    CalibrationStatusIcon = "ic_error_great.png";
                }
                IsCalibrationCompleted = true;

            },calibrationCancellationToken.Token);

            // Set after the task is queued, so the polling and animation loops stop on their next
            // pass.
            isStartTapped = true;
        }

        /// <summary>
        /// Handles the tap of click of button
        /// </summary>
        /// <param name="obj"></param>
        private async void OnButtonStopTap(object obj)
        {
            try
            {
                // In simulation the stop result is set directly, and the general cancel path below
                // is skipped because the token has already been cleared.
                if (Utility.ApplicationUtility.IsSimulationInProgress)
                {
                    if (calibrationCancellationToken != null)
                    {
                        calibrationCancellationToken.Cancel();
                    }
                    calibrationCancellationToken = null;

                    if (CommandStopCalibration != null)
                    {
                        CommandStopCalibration.Execute(null);
                    }
                    IsCalibrationCompleted = true;
                    ShowActivityIndicator = false;
                    CalibrationStatusText = LocalisedString.TXT_CALIBRATION_FAILURE;
                    CalibrationStatusIcon = "ic_error_great.png";
                }
                if (calibrationCancellationToken != null)
                {
                    calibrationCancellationToken.Cancel();
                    // Awaiting a cancelled task throws, so the catch block builds the stop result.
                    await task1;
                    calibrationCancellationToken = null;
                }
            }
            catch (Exception ex)
            {
                CalibrationResult result = new CalibrationResult();
                // The stop command gets no token; success is read from whatever the command sets
                // on result.
                result.calibrationCancellationToken = null;
                if (CommandStopCalibration != null)
                {
                    CommandStopCalibration.Execute(result);
                }
                IsCalibrationCompleted = true;
                ShowActivityIndicator = false;
                if (result.IsMotorCalibrationSuccessful)
                {
                    CalibrationStatusText = LocalisedString.TXT_CALIBRATION_SUCCESSFUL;
                    CalibrationStatusIcon = "ic_successful_great.png";
                }
                else
                {
                    CalibrationStatusText = LocalisedString.TXT_CALIBRATION_FAILURE;
                    CalibrationStatusIcon = "ic_error_great.png";
                }
            }
        }

        /// <summary>
        /// This method is used to animate the displayed image to simulate rotation.
        /// Currently this animation is hardcoded to use 4 images in 'Resource'.
        /// 'imageIndex' denotes index of the image which is rotated
        /// </summary>
        private void StartAnimation()
        {
            // imageIndex cycles 0 to 3; the check below resets it at 4.
            int imageIndex = 0;
            _ = Task.Run(async () =>
              {

                  while (!isStartTapped)

                  {
                      // The rotation runs only while preconditions are unmet; once they are met,
                      // ConditionCheckDone is shown.
                      if (IsStartEnabled == false)
                      {
                          if (imageIndex == 4)
                          {
                              imageIndex = 0;
                          }
                          switch (imageIndex)
                          {
                              case 0:
                                  CurrentAnimationImage = "RotationImage1";
                                  break;
                              case 1:
                                  CurrentAnimationImage = "RotationImage2";
                                  break;
                              case 2:
                                  CurrentAnimationImage = "RotationImage3";
                                  break;
                              case 3:
                                  CurrentAnimationImage = "RotationImage4";
                                  break;
                          }
                          imageIndex++;
                      }

                      if (IsStartEnabled == true)
                      {
                          CurrentAnimationImage = "ConditionCheckDone";
                      }

                      // Each frame lasts 500 ms, so one full four-image turn takes about two
                      // seconds.
                      await Task.Delay(500);
                  }
              }
              );

        }

        /// <summary>
        /// Dispose the view model.
        /// </summary>
        public override void Dispose()
        {
            isStartTapped = true;
            calibrationCancellationToken?.Dispose();
            base.Dispose();
        }
    }
}
