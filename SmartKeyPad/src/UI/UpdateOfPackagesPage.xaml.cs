/*
 * Shows package update choices as radio buttons bound to a view model, which is built with the
 * page's navigation and the given setting. When a button becomes checked, its bound package
 * becomes the view model's selected package.
 */
using SmartKeyPad.Model;
using SmartKeyPad.ViewModel;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdateOfPackagesPage : ContentPage
    {

        UpdateOfPackagesViewModel viewModel;
        public UpdateOfPackagesPage()
        {

        }

        public UpdateOfPackagesPage(Setting setting)
        {
            InitializeComponent();

            // Only iOS gets the shared padding; other platforms keep the default.
            if (Device.RuntimePlatform == "iOS")
            {
                this.Padding = Utility.ApplicationUtility.PaddingMargin;
            }

            viewModel = new UpdateOfPackagesViewModel(this.Navigation, setting);
            this.BindingContext = viewModel;
            NavigationPage.SetHasNavigationBar(this, false);
        }


        private void RadioButton_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // CheckedChanged also fires on the button being unchecked, so only the newly checked
            // one sets the selection.
            if (((RadioButton)sender).IsChecked)
            {
                Model.UpdateOfPackages updateOfPackages = ((RadioButton)sender).BindingContext as Model.UpdateOfPackages;
                // Skips assigning when the package is already selected.
                if (updateOfPackages != viewModel.SelectedPackage)
                    viewModel.SelectedPackage = updateOfPackages;
            }
        }

    }
}
