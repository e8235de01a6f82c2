/*
 * Runs the manual control screen. The constructor builds the XAML view, then creates a
 * ManualControlViewModel over this page's Navigation and binds it, so the later handlers depend on
 * viewModel being set there. The back press goes to CommonUtility.OnAlertYesNoClicked instead of
 * leaving the page, and START is passed to the view model.
 */
using SmartKeyPad.Model;
using SmartKeyPad.Utility;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SmartKeyPad.Util;

namespace SmartKeyPad.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManualControlPage : ContentPage
    {
        #region Private Properties
        // view model holder
        private ManualControlViewModel viewModel { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Standard Constructor for IOS and Windows.
        /// </summary>
        public ManualControlPage()
        {
            InitializeComponent();
            // Only iOS gets the shared padding; other platforms keep the XAML layout unchanged.
            if (Device.RuntimePlatform == Device.iOS)
            {
                Padding = ApplicationUtility.PaddingMargin;
            }
            viewModel = new ManualControlViewModel(Navigation);
            BindingContext = viewModel;
            NavigationPage.SetHasNavigationBar(this, false);
        }
        #endregion

        #region OnBackButtonPressed Method

        /// <summary>
        /// Calling native page back button.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // The call is queued on the main thread, and returning true stops the platform's
            // default back navigation.
            Device.BeginInvokeOnMainThread(() =>
            {
                CommonUtility.OnAlertYesNoClicked(null, null);
            });
            return true;
        }
        #endregion

        #region START button clicked- Button_Clicked method
        /// <summary>
        /// Button_Clicked Method - START
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event</param>
        void Button_Clicked(object sender, EventArgs e)
        {
            viewModel.ShowManualControl();
        }
        #endregion
    }
}
