/*
 * Code-behind for a page that edits one Setting: it creates a view model from the page's
 * Navigation and the setting, binds to it and hides the navigation bar. When the data field loses
 * focus, the view model returns to edit mode with writing turned off.
 */
using System.Runtime.CompilerServices;
using SmartKeyPad.Model;
using SmartKeyPad.Utility;
using SmartKeyPad.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsEditDetails : ContentPage
    {
        SettingsEditDetailsViewModel viewModel;
        Setting settings;
        public SettingsEditDetails(Setting setting)
        {
            InitializeComponent();

            // Only iOS gets the shared padding; other platforms keep the default.
            if (Device.RuntimePlatform == Device.iOS)
            {
                Padding = ApplicationUtility.PaddingMargin;
            }
            viewModel = new SettingsEditDetailsViewModel(Navigation, setting);
            BindingContext = viewModel;
            settings = setting;

            NavigationPage.SetHasNavigationBar(this, false);
        }

        private void TxtData_OnUnfocused(object sender, FocusEventArgs e)
        {
            if (viewModel != null)
            {
                // Both flags are set together, so losing focus always ends writing and re-enables
                // editing.
                viewModel.IsEdit = true;
                viewModel.IsWrite = false;
            }
        }
    }
}
