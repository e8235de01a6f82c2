/*
 * Builds a XAML page that wraps a ready-to-take-control check model and the page's navigation in a
 * view model and binds to it, with iOS padding and no navigation bar.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManualControlNotReadyTakeControl : ContentPage
    {
        private Model.ManualControlNotReadyTakeControlViewModel viewModel;
        public ManualControlNotReadyTakeControl(object dataModel)
        {
			InitializeComponent ();
            if (Device.RuntimePlatform == "iOS")
                this.Padding = Utility.ApplicationUtility.PaddingMargin;
            // The as cast yields null for any other type or for null input, so viewModel then
            // stays null and the page binds to null.
            var data = dataModel as Model.ManualControlModel.ManualControlCheckReadyToTakeControlModel;
            if (data != null)
            {
                viewModel = new Model.ManualControlNotReadyTakeControlViewModel(this.Navigation, data);
            }
            this.BindingContext = viewModel;
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
