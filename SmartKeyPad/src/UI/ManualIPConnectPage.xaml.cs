/*
 * Sets up a Xamarin.Forms page bound to a ManualIPConnectViewModel that receives this page's
 * Navigation, and hides the navigation bar. On iOS it reapplies the shared padding on every
 * resize, and the hardware back button shows a yes/no alert instead of leaving.
 */
using System;
using SmartKeyPad.ViewModel;
using Xamarin.Forms;
using SmartKeyPad.Utility;
using SmartKeyPad.Util;
namespace SmartKeyPad.UI
{
    public partial class ManualIPConnectPage : ContentPage
    {
        ManualIPConnectViewModel viewModel;

        public ManualIPConnectPage()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.iOS)
            {
                Padding = ApplicationUtility.PaddingMargin;
                // Re-reading the shared padding on each resize applies any later change to it.
                SizeChanged += ManualIPConnectPage_SizeChanged;
            }

            viewModel = new ManualIPConnectViewModel(Navigation);
            BindingContext = viewModel;
            NavigationPage.SetHasNavigationBar(this, false);
        }

        private void ManualIPConnectPage_SizeChanged(object sender, EventArgs e)
        {
            Padding = ApplicationUtility.PaddingMargin;
        }

        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                CommonUtility.OnAlertYesNoClicked(null, null);
            });
            // True consumes the back press so the page is not popped.
            return true;
        }
    }
}
