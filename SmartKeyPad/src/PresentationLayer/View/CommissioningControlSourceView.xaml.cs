using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.PresentationLayer.View
{
    /// <summary>
    /// The control source step of the basic commissioning wizard.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommissioningControlSourceView : ContentView
    {
        public CommissioningControlSourceView()
        {
            InitializeComponent();
        }
    }
}
