/*
 * Shows a Xamarin.Forms view for loading default commissioning settings, sizing its activity
 * indicator frame from the main page and binding to a new view model.
 */
using SmartKeyPad.PresentationLayer.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.PresentationLayer.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommissioningLoadDefaultSettings : ContentView
    {
        CommissioningLoadDefaultSettingsViewModel viewModel;
        public CommissioningLoadDefaultSettings()
        {
            // Must run first, because it creates ActivityIndicatorFrame, which the next line uses.
            InitializeComponent();
            // The frame takes 57% of the main page's width, so a 400-wide page gives 228. This
            // needs Application.Current.MainPage to be set already.
            ActivityIndicatorFrame.WidthRequest = Application.Current.MainPage.Width * 0.57;
            viewModel = new CommissioningLoadDefaultSettingsViewModel();
            this.BindingContext = viewModel;
        }
    }
}
