/*
 * Drives the final commissioning screen, where one save tap asks a command supplied from outside
 * to store the parameters, then switches the screen to a success or failure state. The constructor
 * wires SaveCommand to OnSaveButtonTap. The owner must assign CommandSaveParameters, which
 * receives a Result object and reports its outcome by setting IsSaveParametersSuccessful. The tap
 * handler runs that command on a thread-pool task, then hides the save text and button, clears the
 * activity indicator and picks the message and status image from the flag. Every bindable property
 * raises change notification through ChangeAndNotify from the base model.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmHelpers;
using SmartKeyPad.UI;
using Xamarin.Forms;

namespace SmartKeyPad.PresentationLayer.ViewModel
{
    public class CommissioningEndViewModel : Model.SmartKeyPadBaseModel
    {
        private string commissioningCompleteStatus = string.Empty;
        private string endOfCommissioningInfoText = string.Empty;
        private bool saveButtonVisibility = true;
        private bool showActivityIndicator;
        private bool isSaveTextVisible = true;
        /// <summary>
        /// Starts as the success image so the screen shows it before any save; OnSaveButtonTap
        /// later sets the success or error image once the save finishes.
        /// </summary>
        private string commissioningEndStatusImage = "ic_successful_great.png";
        /// <summary>
        /// IsSaveButtonEnabled, OnlineLabelVisibility and SaveButtonColor keep these initial values
        /// unless something outside this class sets them; nothing in this class writes them after
        /// construction.
        /// </summary>
        private bool isSaveButtonEnabled = true;
        private bool isOnlineLabelVisible = false;
        private string saveButtonColor = "#2d2d2d";

        /// <summary>
        /// Bound to the save button; the constructor points it at OnSaveButtonTap.
        /// </summary>
        public ICommand SaveCommand { get; set; }

        /// <summary>
        /// Supplied by the owner to do the actual save; it is executed with a Result argument and
        /// must set IsSaveParametersSuccessful to true on success, since the flag otherwise stays
        /// false.
        /// </summary>
        public ICommand CommandSaveParameters { get; set; }

        /// <summary>
        /// Constructor of CommissioningEndViewModel
        /// </summary>
        public CommissioningEndViewModel()
        {
            // The info text starts as the completion status message and is later replaced by the
            // save success or failure message.
            EndOfCommissioningInfoText = LocalisedString.TXT_COMMISSIONING_COMPLETION_STATUS;
            SaveCommand = new Command(OnSaveButtonTap);

        }
        /// <summary>
        /// Property to set the CommissioningCompletionStatusTXT
        /// </summary>
        public string CommissioningCompletionStatusTXT
        {
            get
            {
                return commissioningCompleteStatus;
            }

            set
            {
                ChangeAndNotify(ref commissioningCompleteStatus, value);
            }
        }
        /// <summary>
        /// Property to set the EndOfCommissioningInfoText
        /// </summary>
        public string EndOfCommissioningInfoText
        {
            get
            {
                return endOfCommissioningInfoText;
            }

            set
            {
                ChangeAndNotify(ref endOfCommissioningInfoText, value);
            }
        }
        /// <summary>
        /// Property to set the IsSaveTextVisible
        /// </summary>
        public bool IsSaveTextVisible
        {
            get
            {
                return isSaveTextVisible;
            }

            set
            {
                ChangeAndNotify(ref isSaveTextVisible, value);
            }
        }
        /// <summary>
        /// Property to set the SaveButtonVisibility
        /// </summary>
        public bool SaveButtonVisibility
        {
            get
            {
                return saveButtonVisibility;
            }

            set
            {
                ChangeAndNotify(ref saveButtonVisibility, value);
            }
        }
        /// <summary>
        /// Property to set the ShowActivityIndicator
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
        /// Property to set the CommissioningEndStatusImage
        /// </summary>
        public string CommissioningEndStatusImage
        {
            get
            {
                return commissioningEndStatusImage;
            }
            set
            {
                ChangeAndNotify(ref commissioningEndStatusImage, value);
            }
        }

        /// <summary>
        /// Property to set the IsSaveButtonEnabled
        /// </summary>
        public bool IsSaveButtonEnabled
        {
            get
            {
                return isSaveButtonEnabled;
            }
            set
            {
                ChangeAndNotify(ref isSaveButtonEnabled, value);
            }
        }

        /// <summary>
        /// Property to set the OnlineLabelVisibility
        /// </summary>
        public bool OnlineLabelVisibility
        {
            get
            {
                return isOnlineLabelVisible;
            }
            set
            {
                ChangeAndNotify(ref isOnlineLabelVisible, value);
            }
        }
        /// <summary>
        /// Property to set the SaveButtonColor
        /// </summary>
        public string SaveButtonColor
        {
            get
            {
                return saveButtonColor;
            }
            set
            {
                ChangeAndNotify(ref saveButtonColor, value);
            }
        }
        /// <summary>
        /// Handles the tap of click of button to save commissioning values
        /// </summary>
        /// <param name="obj"></param>
        private async void OnSaveButtonTap(object obj)
        {
            ShowActivityIndicator = true;
            // A fresh Result starts with IsSaveParametersSuccessful false, so the outcome is
            // failure unless the command sets it.
            Result result = new Result();

            // The save runs on a thread-pool task that is not awaited, so the tap handler returns
            // at once while the activity indicator stays on until the task clears it.
            _ = Task.Run(async () =>
              {
                  // With no save command assigned, the flag stays false and the screen shows the
                  // failure message.
                  if (CommandSaveParameters != null)
                  {
                      try
                      {
                          CommandSaveParameters.Execute(result);
                      }
                      catch (System.Exception)
                      {
                          // Any exception from the command is reported as a failed save instead of
                          // escaping the task.
                          result.IsSaveParametersSuccessful = false;
                      }
                  }
                  ShowActivityIndicator = false;

                  

                  // The save text and the save button are hidden whatever the outcome, so this
                  // screen offers no second save.
                  IsSaveTextVisible = false;
                  SaveButtonVisibility = false;

                  // Example: if the command sets the flag to true, the success text and image are
                  // shown; if it threw, the catch left the flag false and the error text and image
                  // are used.
                  if (result.IsSaveParametersSuccessful)
                  {
                      EndOfCommissioningInfoText = LocalisedString.TXT_PARAMETERS_SAVE_SUCCESSFUL;
                      CommissioningEndStatusImage = "ic_successful_great.png";
                  }
                  else
                  {
                      EndOfCommissioningInfoText = LocalisedString.TXT_PARAMETERS_SAVE_FAILURE;
                      CommissioningEndStatusImage = "ic_error_great.png";
                  }

              });
        }

        /// <summary>
        /// Holder shared with CommandSaveParameters so the command can hand back its outcome.
        /// </summary>
        public class Result
        {
            public bool IsSaveParametersSuccessful { get; set; }
        }
    }
}
