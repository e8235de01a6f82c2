/*
 * Shows a loading indicator until a DriveDiscoveryViewModel, built with this page's Navigation, is
 * bound as the binding context, then reveals the main layout. On iOS it also applies platform
 * padding, and reapplies it whenever the page's size changes. The navigation bar is hidden, the
 * connect button scrolls back to the top of the content, and the hardware back button opens a
 * yes/no alert instead of leaving the page.
 */
using Plugin.Messaging;
using SmartKeyPad.UI;
using SmartKeyPad.Util;
using SmartKeyPad.Utility;
using SmartKeyPad.ViewModel;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    public partial class DriveDiscoveryPage : ContentPage
    {
        private const int ANIMATION_TIMEOUT = 400;
        private bool isSearchingIsInProgress;
        DriveDiscoveryViewModel viewModel;


        public DriveDiscoveryPage()
        {
            InitializeComponent();

            // The padding is read from ApplicationUtility.PaddingMargin here and again on every
            // SizeChanged, so a resize or rotation picks up the current value.
            if (Device.RuntimePlatform == "iOS")
            {
                this.Padding = ApplicationUtility.PaddingMargin;
                this.SizeChanged += sizeChanged;
            }

            // The main layout stays hidden and the loading indicator shown until the view model is
            // bound.
            layoutMain.IsVisible = false;
            Loading.IsVisible = true;

            if (Device.RuntimePlatform == "iOS")
            {
                // On iOS the view model is created in a queued main-thread callback that runs
                // after the constructor returns, so the loading state can appear first; other
                // platforms bind at once.
                Device.BeginInvokeOnMainThread(() =>
                {
                    viewModel = new DriveDiscoveryViewModel(Navigation);
                    BindingContext = viewModel;
                    layoutMain.IsVisible = true;
                    Loading.IsVisible = false;
                });
            }
            else
            {
                viewModel = new DriveDiscoveryViewModel(Navigation);
                BindingContext = viewModel;
                layoutMain.IsVisible = true;
                Loading.IsVisible = false;
            }
            NavigationPage.SetHasNavigationBar(this, false);
        }
        readonly ReadOnlyCollection<string> DRIVE_SEARCH_IMAGE_LIST = new ReadOnlyCollection<string>
                                                                            (new List<string>
                                                                            { "ic_wlan_0.png", "ic_wlan_1.png",
                                                                              "ic_wlan_2.png", "ic_wlan_3.png"});

        static bool stopAnimation = true;
        int imageIndex = 1;

        private void ConnectButton_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Jumps to the start of MainStackLayout with no animation.
                await MainScrollView?.ScrollToAsync(MainStackLayout, ScrollToPosition.Start, false);
            });
        }


        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                CommonUtility.OnAlertYesNoClicked(null, null);
            });
            // Returning true tells Xamarin.Forms the back press is handled, so the page is not
            // popped.
            return true;
        }
        private void sizeChanged(object sender, EventArgs e)
        {
            this.Padding = ApplicationUtility.PaddingMargin;
        }
    }
}
