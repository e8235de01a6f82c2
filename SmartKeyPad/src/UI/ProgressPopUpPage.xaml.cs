using SmartKeyPad.ViewModel;
using SmartKeyPad.Util;
using SmartKeyPad.Utility;
using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    public partial class ProgressPopUpPage : ContentPage
    {
        private ProgressPopUpViewModel viewModel;

        /// <summary>
        /// This constructor creates no view model and does not load the XAML.
        /// </summary>
        public ProgressPopUpPage()
        {
        }

        /// <summary>
        /// Constructor of ProgressPopUp
        /// </summary>
        /// <param name="popupInfoLabel"></param>
        /// <param name="requestData"></param>
        /// <param name="type"></param>
        public ProgressPopUpPage(string popupInfoLabel, object requestData, GDCOperationType type)
        {
            try
            {
                InitializeComponent();

                // Checking if the platform is iOS and setting padding accordingly
                if (Device.RuntimePlatform == "iOS")
                {
                    Padding = ApplicationUtility.PaddingMargin;

                }
                // Navigation is passed in so the view model can dismiss this page itself. If
                // construction throws, the exception is only logged and BindingContext stays null,
                // so every binding shows empty.
                viewModel = new ProgressPopUpViewModel(Navigation, popupInfoLabel, requestData, type);
                BindingContext = viewModel;
            }
            catch (System.Exception exception)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, exception.Message);
            }
        }

        /// <summary>
        /// To disable Android back feature
        /// </summary>
        /// <returns></returns>
        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so Android's hardware back button
            // never closes this page; the user can leave only through the tappable status label's
            // cancel command.
            return true;
        }
    }
}
