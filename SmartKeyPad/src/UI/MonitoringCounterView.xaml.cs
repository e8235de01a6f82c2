/*
 * Builds a compiled-XAML diagnosis page showing monitoring counters, bound to the view model
 * supplied by the caller.
 */
using SmartKeyPad.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MonitoringCounterView : DiagnosisBaseView
    {
        public MonitoringCounterView(MonitoringCounterViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = viewModel;
            // Tags this page as the monitor-counter diagnosis tab.
            CurrentDiagnosisTabPage = DiagnosisTabPages.MonitorCounter;
        }
    }
}
