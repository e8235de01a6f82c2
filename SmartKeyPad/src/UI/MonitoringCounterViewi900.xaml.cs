/*
 * Builds a compiled XAML diagnosis view, sets the view model passed in as its binding context, and
 * sets its current diagnosis tab to the monitor counter.
 */
using SmartKeyPad.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MonitoringCounterViewi900 : DiagnosisBaseView
    {
        public MonitoringCounterViewi900(MonitoringCounteri900ViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = viewModel;
            CurrentDiagnosisTabPage = DiagnosisTabPages.MonitorCounter;
        }
    }
}
