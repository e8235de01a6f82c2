/*
 * Shows the diagnosis cause screen, bound to a view model that gets this page's navigation
 * service, with the navigation bar hidden.
 */
using SmartKeyPad.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DiagnosisCausePage : ContentPage
    {
        DiagnosisCauseViewModel viewModel;

        public DiagnosisCausePage()
        {
            InitializeComponent();
            // Only iOS gets the extra padding; other platforms keep the default.
            if (Device.RuntimePlatform == "iOS")
            {
                Padding = Utility.ApplicationUtility.PaddingMargin;
            }
            viewModel = new DiagnosisCauseViewModel(Navigation);
            BindingContext = viewModel;
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
