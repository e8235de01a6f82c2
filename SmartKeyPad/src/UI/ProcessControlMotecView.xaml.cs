/*
 * Builds a Xamarin.Forms view from compiled XAML, binds it to the given process control view
 * model, and marks the process controller diagnosis tab as current.
 */
using SmartKeyPad.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProcessControlMotecView : DiagnosisBaseView
    {
        public ProcessControlMotecView(ProcessControlViewModel viewModel)
        {
            InitializeComponent();

            BindingContext = viewModel;

            CurrentDiagnosisTabPage = DiagnosisTabPages.ProcessController;
        }
    }
}
