/*
 * Builds a Xamarin.Forms page whose controls bind to a ParameterBitFieldListViewModel, adding
 * padding on iOS and hiding the navigation bar.
 */
using SmartKeyPad.Model;
using SmartKeyPad.Utility;
using SmartKeyPad.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParameterBitFieldListPage : ContentPage
    {
        private ParameterBitFieldListViewModel viewModel;

        public ParameterBitFieldListPage(object dataModel)
        {
            InitializeComponent();

            
            if (Device.RuntimePlatform == Device.iOS )
            {
                Padding = ApplicationUtility.PaddingMargin;
            }
            NavigationPage.SetHasNavigationBar(this, false);

            // Any other object type, or null, creates no view model, so the binding context below
            // is null and bindings show nothing.
            if (dataModel is ParameterBitFieldListModel listModel) {                                 
                // Set ViewModel
                viewModel = new ParameterBitFieldListViewModel(Navigation, listModel);
            }


            // Set Binding Context
            BindingContext = viewModel;
        }
    }
}
