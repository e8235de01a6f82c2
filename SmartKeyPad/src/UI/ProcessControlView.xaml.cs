/*
 * Builds the compiled XAML page, binds it to the given process-control view model and tags it as
 * the process-controller diagnosis tab.
 */
using SmartKeyPad.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProcessControlView : DiagnosisBaseView
    {
        //---------------------------------------------------------
        //Constructor
        public ProcessControlView(ProcessControlViewModel viewModel)
        {
            InitializeComponent();
            // Set after InitializeComponent, so the XAML bindings resolve against this view model.
            BindingContext = viewModel;
            CurrentDiagnosisTabPage = DiagnosisTabPages.ProcessController;
        }
    }
}
