/*
 * Sets up the get-started screen: it loads the XAML layout, builds a view model from the page and
 * its navigation, and binds to it. On iOS it applies a shared padding now and again on each
 * appearance. Back presses are swallowed and handed to CommonUtility.OnAlertYesNoClicked instead.
 */
using System;
using SmartKeyPad.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SmartKeyPad.Util;
using SmartKeyPad.Utility;

namespace SmartKeyPad.UI
{
    // Logic for Get Started page
    public partial class GetStartedPage : ContentPage
    {
        private GetStartedViewModel viewModel;

        public GetStartedPage()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == "iOS")
            {
                this.Padding = ApplicationUtility.PaddingMargin;
                // Padding is reapplied on every appearance, not just once in the constructor.
                this.Appearing += GetStartedPage_Appearing;
            }

            viewModel = new GetStartedViewModel(this,Navigation);
            this.BindingContext = viewModel;
        }

        private void GetStartedPage_Appearing(object sender, EventArgs e)
        {
            this.Padding = ApplicationUtility.PaddingMargin;

        }

        // Show exit app confirmation popup
        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                CommonUtility.OnAlertYesNoClicked(null,null);
            });
            // Returning true marks the back press as handled, so Xamarin.Forms does not pop the
            // page; the queued call runs later on the main thread.
            return true;
        }
    }
}
