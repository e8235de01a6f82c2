/*
 * Code-behind for the log book diagnosis page: it loads the compiled XAML, binds the view model
 * passed in by the caller, and sets the current diagnosis tab to LogBook.
 */
using SmartKeyPad.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogBookView : DiagnosisBaseView
    {
        public LogBookView(LogBookViewModel viewModel)
        {
            InitializeComponent();

            BindingContext = viewModel;
            CurrentDiagnosisTabPage = DiagnosisTabPages.LogBook;
        }
    }
}
