/*
 * Code-behind for the IO diagnosis page, which binds the given view model and marks the IO tab as
 * current.
 */
using Xamarin.Forms;
using SmartKeyPad.ViewModel;

namespace SmartKeyPad.UI
{
    public partial class IOView : DiagnosisBaseView
    {
        public IOView(IOViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = viewModel;

            CurrentDiagnosisTabPage = DiagnosisTabPages.IO;
        }
    }
}
