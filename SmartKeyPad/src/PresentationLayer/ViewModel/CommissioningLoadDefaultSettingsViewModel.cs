/*
 * Runs the load default settings step of commissioning: a tap starts a cancellable background job
 * through a command supplied from outside, and a stop tap cancels it. The parameterless
 * constructor sets the recommendation text and wires the start and stop button commands. The owner
 * supplies PerformLoadDefaultSetting, which receives a Result carrying the cancellation token
 * source and reports through IsLoadDefaultSettingSuccessful. The owner also supplies
 * StopLoadDefaultSetting, which runs when stopping throws. OnLoadDefaultSettingTap and
 * OnStopButtonTap share task1 and loadcancellationToken, so stop has effect only after a start has
 * created them.
 */
using System;
using System.Windows.Input;
using MvvmHelpers;
using SmartKeyPad.UI;
using Xamarin.Forms;
using SmartKeyPad.BusinessLayer.ServiceLayer;
using System.Threading;
using System.Threading.Tasks;

namespace SmartKeyPad.PresentationLayer.ViewModel
{
    public class CommissioningLoadDefaultSettingsViewModel : Model.SmartKeyPadBaseModel
    {
        private string statusImageForLDS;
        private string recommendLabelTxt = string.Empty;
        private bool ldsbuttonVisibility = true;
        private bool showActivityIndicator;
        private bool isStopButtonEnabled;
        private bool ldsimageVisibility;
        private bool isLoadingSuccessful;
        private bool isLoadButtonEnabled = true;
        private bool isOnlineLabelVisible = false;

        private string loadButtonColor = "#2d2d2d";

        /// <summary>
        /// Stored only by the navigation constructor; that constructor wires no commands and sets
        /// no recommendation text.
        /// </summary>
        private INavigation navigation;

        /// <summary>
        /// The running load job; OnStopButtonTap awaits it after cancelling, so the stop outcome
        /// follows the job's end.
        /// </summary>
        private Task task1;

        /// <summary>
        /// CancellationTokenSource of the load default settings task
        /// </summary>
        public CancellationTokenSource loadcancellationToken;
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
        /// Property to set the IsStopButtonEnabled
        /// </summary>
        public bool IsStopButtonEnabled
        {
            get
            {
                return isStopButtonEnabled;
            }
            set
            {
                ChangeAndNotify(ref isStopButtonEnabled, value);
            }
        }

        /// <summary>
        /// Property to set IsLoadButtonEnabled
        /// </summary>
        public bool IsLoadButtonEnabled
        {
            get
            {
                return isLoadButtonEnabled;
            }
            set
            {
                ChangeAndNotify(ref isLoadButtonEnabled, value);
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
        /// Property to set the LoadButtonColor
        /// </summary>
        public string LoadButtonColor
        {
            get
            {
                return loadButtonColor;
            }
            set
            {
                ChangeAndNotify(ref loadButtonColor, value);
            }
        }

        public ICommand CommandButtonInfoPageStartClicked { get; set; }

        /// <summary>
        /// Supplied by the owner to perform the load; it runs on a thread-pool thread and gets the
        /// Result with the token source attached.
        /// </summary>
        public ICommand PerformLoadDefaultSetting { get; set; }
        /// <summary>
        /// Supplied by the owner; executed with a null argument only when stopping the load throws.
        /// </summary>
        public ICommand StopLoadDefaultSetting { get; set; }

        public ICommand CommandButtonStopClicked { get; set; }
        /// <summary>
        /// To Set the Recommendation Label
        /// </summary>
        public string RecommendationLabelTXT
        {
            get
            {
                return recommendLabelTxt;
            }

            set
            {
                ChangeAndNotify(ref recommendLabelTxt, value);
            }
        }
        /// <summary>
        /// To Set the StatusImageForLDS
        /// </summary>
        public string StatusImageForLDS
        {
            get
            {
                return statusImageForLDS;
            }

            set
            {
                ChangeAndNotify(ref statusImageForLDS, value);
            }
        }
        /// <summary>
        /// To Set the LDSButtonVisibility
        /// </summary>
        public bool LDSButtonVisibility
        {
            get
            {
                return ldsbuttonVisibility;
            }

            set
            {
                ChangeAndNotify(ref ldsbuttonVisibility, value);
            }
        }

        /// <summary>
        /// A Constructor to get Navigation instance 
        /// </summary>
        /// <param name="navigation"></param>
        public CommissioningLoadDefaultSettingsViewModel(INavigation navigation)
        {
            this.navigation = navigation;
        }
        /// <summary>
        /// Constructor of CommissioningLoadDefaultSettingsViewModel
        /// </summary>
        public CommissioningLoadDefaultSettingsViewModel()
        {
            // Commands are wired only here, so a view model built with the navigation constructor
            // has null button commands.
            RecommendationLabelTXT = LocalisedString.TXT_RECOMMENDATION_LOAD_DEFAULT_SETTINGS;
            LDSButtonVisibility = true;
            IsStopButtonEnabled = true;
            CommandButtonInfoPageStartClicked = new Command(OnLoadDefaultSettingTap);
            CommandButtonStopClicked = new Command(OnStopButtonTap);
        }
        /// <summary>
        /// Handles the tap of click of button
        /// </summary>
        /// <param name="obj"></param>
        private async void OnLoadDefaultSettingTap(object obj)
        {
            try
            {
                // Disabling the load button first keeps a second tap from starting another job
                // while one runs.
                IsLoadButtonEnabled = false;
                ShowActivityIndicator = true;
                // A new source for each tap; the stop handler reads this field, so it always
                // targets the latest job.
                loadcancellationToken = new CancellationTokenSource();
                Result result = new Result();
                // Passing the token to Task.Run means a cancel before the job starts yields a
                // cancelled task, which the await below turns into the failure state.
                task1 = Task.Run(async () =>
                  {
                      //Parsing the Cancellation token and passing result structure.
                      result.loadcancellationToken = loadcancellationToken;
                      if (PerformLoadDefaultSetting != null)
                      {
                          // Runs synchronously inside the task, so the task ends only when the
                          // command returns.
                          PerformLoadDefaultSetting.Execute(result);
                      }
                      // UI updates are marshalled to the main thread because this code runs on a
                      // thread-pool thread.
                      Device.BeginInvokeOnMainThread(() =>
                      {
                      ShowActivityIndicator = false;

                      // Success hides the load button; failure shows it again and re-enables it so
                      // the user can retry.
                      if (result.IsLoadDefaultSettingSuccessful)
                      {
                          RecommendationLabelTXT = LocalisedString.TXT_LOAD_DEFAULT_SETTING_SUCCESSFUL;
                          LDSButtonVisibility = false;
                          StatusImageForLDS = "ic_successful_great.png";

                      }
                      else
                      {
                          RecommendationLabelTXT = LocalisedString.TXT_LOAD_DEFAULT_SETTING_NOT_SUCCESSFUL;
                          LDSButtonVisibility = true;
                          IsLoadButtonEnabled = true;
                          StatusImageForLDS = "ic_error_great.png";
                      }
                      });
                  },loadcancellationToken.Token);
                try
                {
                    // Awaiting here lets a cancelled or faulted job reach the catch below, which
                    // shows the failure state.
                    await task1;
                }
                catch (Exception)
                {
                    // Mirrors the failure branch inside the job, but runs on the tap handler's own
                    // context.
                    ShowActivityIndicator = false;
                    RecommendationLabelTXT = LocalisedString.TXT_LOAD_DEFAULT_SETTING_NOT_SUCCESSFUL;
                    LDSButtonVisibility = true;
                    IsLoadButtonEnabled = true;
                    StatusImageForLDS = "ic_error_great.png";
                }
                 
            }
            catch(Exception ex)
            {
               
            }
        }
        /// <summary>
        /// Handles the tap of click of Cancel button
        /// </summary>
        /// <param name="obj"></param>
        private async void OnStopButtonTap(object obj)
        {
            try
            {
                // Null before any start and after a stop that completed normally, in which case
                // the tap does nothing.
                if (loadcancellationToken != null)
               {
                    // Cancel only signals; the command must observe the token for a running job to
                    // stop early.
                    loadcancellationToken.Cancel();
                    // Wait for the LDS task to cancel,
                    await task1;
                    // Reached only when the job ended normally after the cancel; a cancelled or
                    // faulted job throws from the await instead and leaves the field set.
                    loadcancellationToken = null;
                }
                
            }
            catch(Exception ex)
            {
                // Lanch Stop Exception task
                // Let execute Async methd in stop command to stop i500 sequence
                if (StopLoadDefaultSetting != null)
                {
                    // When the await throws, the owner's stop command runs with a null argument
                    // before the failure state is shown.
                    StopLoadDefaultSetting.Execute(null);
                }
                ShowActivityIndicator = false;
                RecommendationLabelTXT = LocalisedString.TXT_LOAD_DEFAULT_SETTING_NOT_SUCCESSFUL;
                LDSButtonVisibility = true;
                IsLoadButtonEnabled = true;
                StatusImageForLDS = "ic_error_great.png";
            }
        }
    }
}
