/*
 * Sets up a settings page whose bindings resolve against a view model that is given this page's
 * navigation, with padding on iOS only and no navigation bar.
 */
using SmartKeyPad.ViewModel;
using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    public partial class SettingPage : ContentPage
    {
        SettingViewModel viewModel;
        public SettingPage()
        {
            InitializeComponent();

            if(Device.RuntimePlatform == Device.iOS)
            {
                this.Padding = Utility.ApplicationUtility.PaddingMargin;
            }

            viewModel = new SettingViewModel(Navigation);
            BindingContext = viewModel;

            // An empty title means pages pushed on top of this one show a back button without
            // text.
            NavigationPage.SetBackButtonTitle(this, "");
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
