using SmartKeyPad.Service;
using SmartKeyPad.Util;
using SmartKeyPad.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BasicCommissioningContainerPage : ContentPage
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="BasicCommissioningContainerPage" /> class.
        /// </summary>
        public BasicCommissioningContainerPage()
        {
            try
            {
                InitializeComponent();

                // added to handle Inch keypad on iPhone X - This issue is observed in Android as well, hence updated to both platforms.
                // This code was previously placed each under each specific pages.
                // The keypad for inch is not displayed completely in iPhone X devices, hence added the below code
                if (Device.RuntimePlatform == "iOS")
                {
                    Padding = ApplicationUtility.PaddingMargin;
                }

                // The XAML draws its own header with the menu icon, so the navigation bar is
                // hidden.
                NavigationPage.SetHasNavigationBar(this, false);
            }
            catch (System.Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
        }

        #endregion
        #region Private/Public Methods

        /// <summary>
        /// Called when the back button of the device is pressed.
        /// </summary>
        /// <returns><c>true</c> if this instance is back button pressed; otherwise, <c>false</c>.</returns>
        protected override bool OnBackButtonPressed()
        {
            // The message is sent before the save below, with this page as sender, so subscribers
            // must register for this page type.
            MessagingCenter.Send(this, "Close Commissioning");
            if (ApplicationUtility.IsGDCFileOptionSelected)
            {
                // Save paramenters in GDC.
                TransferService.TransferServiceSharedInstance.SaveParametersinExistingGDCFile();
            }
            // Returning true consumes the back press, so the platform never pops this page itself;
            // closing is left to subscribers of the message above.
            return true;
        }

        #endregion
    }
}
