/*
 * Builds a page bound to a view model made from the passed check-ready-to-run model, adding
 * iOS-only padding and hiding the navigation bar.
 */
using SmartKeyPad.Model;
using SmartKeyPad.Utility;
using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    public partial class ManualControlNotReadyRun : ContentPage
    {
        ManualControlNotReadyRunViewModel viewModel;

        public ManualControlNotReadyRun(object dataModel)
        {
            InitializeComponent();

            if (Device.RuntimePlatform == "iOS")
            {
                this.Padding = ApplicationUtility.PaddingMargin;
            }

            ManualControlModel.ManualControlCheckReadyToRunModel homingModel = dataModel as ManualControlModel.ManualControlCheckReadyToRunModel;

            // When dataModel is null or of another type, the `as` cast yields null, so no view
            // model is created and the page binds to null.
            if (homingModel != null)
                viewModel = new ManualControlNotReadyRunViewModel(Navigation, homingModel);

            BindingContext = viewModel;

            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
