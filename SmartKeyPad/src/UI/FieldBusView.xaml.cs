/*
 * Builds the compiled XAML for the field bus diagnosis page, binds it to the supplied view model,
 * and sets the current diagnosis tab to FieldBus.
 */
using SmartKeyPad.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FieldBusView : DiagnosisBaseView
    {
        public FieldBusView(FieldBusViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = viewModel;

            this.CurrentDiagnosisTabPage = DiagnosisTabPages.FieldBus;
        }
    }
}
