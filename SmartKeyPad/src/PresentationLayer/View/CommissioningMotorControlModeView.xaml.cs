using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.PresentationLayer.View
{
    /// <summary>
    /// The motor control mode step of the basic commissioning wizard.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommissioningMotorControlModeView : ContentView
    {
        public CommissioningMotorControlModeView()
        {
            InitializeComponent();
        }
    }
}
