/*
 * Xamarin.Forms diagnosis page whose compiled XAML binds to the supplied view model and which
 * marks itself as the field bus tab.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FieldBusViewi900 : DiagnosisBaseView
    {
        public FieldBusViewi900(ViewModel.Fieldbusi900ViewModel viewModel)
        {
            InitializeComponent();
            // Bindings declared in the XAML resolve against this view model.
            this.BindingContext = viewModel;
            this.CurrentDiagnosisTabPage = DiagnosisTabPages.FieldBus;
        }
    }
}
