/*
 * Shows a trend page bound to the shared TrendViewModel instance, handing it the constructor data,
 * and lets the user toggle the embedded trend control's manual tray after confirming in an alert.
 */
using SmartKeyPad.ViewModel;
using Xamarin.Forms;
using SmartKeyPad.Utility;
using System;

namespace SmartKeyPad.UI
{
    public partial class DiagnosisTrendPage : ContentPage
    {
        TrendViewModel viewModel;

        public DiagnosisTrendPage(object data)
        {
            InitializeComponent();
            if (Device.RuntimePlatform == "iOS")
            {
                Padding = ApplicationUtility.PaddingMargin;
            }
            // The view model is a shared instance, so each new page rebinds it and overwrites its
            // Navigation with this page's.
            viewModel = TrendViewModel.SharedInstance;
            BindingContext = viewModel;
            viewModel.Navigation = Navigation;
            NavigationPage.SetHasNavigationBar(this, false);

            // Runs only after the binding context and Navigation are set on the shared view model.
            viewModel.SetData(data);
        }

        async void Handle_OnManualControlButtonTapped()
        {
            // A collapsed tray prompts a switch to local, an open one a switch to remote; on
            // confirm both call the same animation toggle.
            if(userCntrlTrend.IsManualTrayCollapsed)
            {
                // The control is hidden while the alert is open and shown again whatever the
                // answer.
                userCntrlTrend.IsVisible = false;
                var result = await DisplayAlert(string.Empty, LocalisedString.TXT_SWITCH_TO_LOCAL_CONFIRMATION
                                                            , LocalisedString.TXT_CONFIRM
                                                            , LocalisedString.TXT_CANCEL);
                userCntrlTrend.IsVisible = true;
                if (result)
                {
                    userCntrlTrend.AnimateManualControl();
                }
            }
            else
            {
                userCntrlTrend.IsVisible = false;
                var result = await DisplayAlert(string.Empty, LocalisedString.TXT_SWITCH_TO_REMOTE_CONFIRMATION
                                                            , LocalisedString.TXT_CONFIRM
                                                            , LocalisedString.TXT_CANCEL);
                userCntrlTrend.IsVisible = true;
                if (result)
                {
                    userCntrlTrend.AnimateManualControl();
                }
            }
        }

    }
}
