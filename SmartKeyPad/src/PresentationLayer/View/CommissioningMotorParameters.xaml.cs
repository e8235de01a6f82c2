/*
 * A Xamarin.Forms content view whose layout comes from its XAML, compiled ahead of time by the
 * attribute below.
 */
using SmartKeyPad.PresentationLayer.ViewModel;
using SmartKeyPad.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.PresentationLayer.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommissioningMotorParameters : ContentView
    {
        private CommissioningMotorParameterViewModel viewModel;

        public CommissioningMotorParameters()
        {
            // Builds the XAML-declared elements; named controls exist only after this call.
            InitializeComponent();
        }
    }
}
