/*
 * Builds a Xamarin.Forms content page whose bindings resolve against a ResetDeviceViewModel that
 * is given this page's Navigation, and hides the navigation bar.
 */
namespace SmartKeyPad.UI
{
    using SmartKeyPad.Utility;
    using SmartKeyPad.ViewModel;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResetDevicePage : ContentPage
    {
        #region Class variables
        private ResetDeviceViewModel viewModel;
        #endregion

        #region Constructor
        public ResetDevicePage()
        {
            InitializeComponent();

            // Only iOS gets the shared padding from ApplicationUtility, and other platforms keep
            // the page's default padding.
            if (Device.RuntimePlatform == Device.iOS)
            {
                Padding = ApplicationUtility.PaddingMargin;
            }

            this.viewModel = new ResetDeviceViewModel(Navigation);
            BindingContext = this.viewModel;
            NavigationPage.SetHasNavigationBar(this, false);
        }
        #endregion
    }
}
