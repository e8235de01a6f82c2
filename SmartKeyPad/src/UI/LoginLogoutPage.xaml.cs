/*
 * Xamarin.Forms page that creates a LoginLogoutViewModel with this page's Navigation, binds it as
 * BindingContext, hides the navigation bar and, on iOS, applies shared padding. On Android the
 * constructor calls the window service's SetSoftInputModel with true and OnDisappearing calls it
 * with false, so the setting holds only while the page is shown.
 */
using System.Diagnostics;
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Utility;
using SmartKeyPad.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginLogoutPage : ContentPage
    {
        #region Constants
        private const string REGEX_TO_CHECK_NUMERIC_ONLY_TEXT = "[^0-9]";
        #endregion Constants
        #region Attributes
        private LoginLogoutViewModel viewModel;
        #endregion Attributes
        #region Constructors
        public LoginLogoutPage()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.iOS)
            {
                //  Fix an issue on iPhone X and XS Max when landscape (to avoid hiding left icons: like Back icon)
                Padding = ApplicationUtility.PaddingMargin;
            }

            // The view model receives this page's Navigation object rather than reaching for it
            // elsewhere.
            viewModel = new LoginLogoutViewModel(Navigation);
            
            // XAML bindings on this page resolve against the view model from here on.
            BindingContext = viewModel;

            NavigationPage.SetHasNavigationBar(this, false);

            if (Device.RuntimePlatform == Device.Android)
            {
                Debug.WriteLine("LoginLogoutPage : Init ApplicationUtility.WIDTH_ORIGIN={0} and ApplicationUtility.HEIGHT_ORIGIN={1}", ApplicationUtility.WIDTH_ORIGIN, ApplicationUtility.HEIGHT_ORIGIN);
                // This true pairs with the false in OnDisappearing, and both sit behind the same
                // Android check so the calls stay matched.
                DependencyService.Get<IWindowService>().SetSoftInputModel(true);
            }

        }
        #endregion Constructors
        #region Methods

        /// <summary>
        /// Runs when the page leaves the screen and undoes the constructor's Android soft-input
        /// setting.
        /// </summary>
        protected override void OnDisappearing()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                Debug.WriteLine("LoginLogoutPage : OnDisappearing");
                DependencyService.Get<IWindowService>().SetSoftInputModel(false);
            }
        }
        #endregion Methods
    }
}
