using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.PresentationLayer.View
{
    /// <summary>
    /// The mains voltage step of the basic commissioning wizard.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommissioningMainsVoltage : ContentView
    {
        public CommissioningMainsVoltage()
        {
            InitializeComponent();
        }
    }
}
