/*
 * Builds the commissioning end view, sizes its save activity indicator frame from the main page
 * width, and binds the view to a new view model.
 */
using SmartKeyPad.PresentationLayer.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.PresentationLayer.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommissioningEnd : ContentView
    {
        private CommissioningEndViewModel viewModel;
        public CommissioningEnd()
        {
            InitializeComponent();
            // Main page width is read once here, so the frame does not resize if the page changes
            // later.
            SaveActivityIndicatorframe.WidthRequest = Application.Current.MainPage.Width * 0.53; 
            viewModel = new CommissioningEndViewModel();
            this.BindingContext = viewModel;
        }
    }
}
