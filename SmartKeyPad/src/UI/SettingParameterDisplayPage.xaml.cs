/*
 * Code-behind that gives the page a view model and copies the bound item of whichever radio button
 * becomes checked into that view model's selected value.
 */
using SmartKeyPad.Model;
using SmartKeyPad.Utility;
using SmartKeyPad.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.UI
{
    public partial class SettingParameterDisplayPage : ContentPage
    {
        private SettingParameterDisplayViewModel viewModel;

        public SettingParameterDisplayPage()
        {
            InitializeComponent();
            if (Device.RuntimePlatform == Device.iOS)
            {
                Padding = ApplicationUtility.PaddingMargin;
            }
            // The view model gets this page's Navigation and is kept in a field so the radio
            // button handler can update it.
            this.viewModel = new SettingParameterDisplayViewModel(Navigation);
            this.BindingContext = viewModel;
            NavigationPage.SetHasNavigationBar(this, false);
        }

        private void RadioButton_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // CheckedChanged also fires for the button being unchecked, so only the newly checked
            // one changes the selection.
            if (((RadioButton)sender).IsChecked)
            {
                SettingParameterDisplay settingParameterDisplay = (((RadioButton)sender).BindingContext as SettingParameterDisplay);
                // Assigns only when the item differs from the current selection.
                if (settingParameterDisplay != viewModel.SelectedParameterValue)
                {
                    viewModel.SelectedParameterValue = settingParameterDisplay;
                }
            }
        }
    }
}
