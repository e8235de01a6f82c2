using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.PresentationLayer.View
{
    /// <summary>
    /// The limits and ramp times step of the basic commissioning wizard.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommissioningLimitsAndTimes : ContentView
    {
        public CommissioningLimitsAndTimes()
        {
            InitializeComponent();
        }
    }
}
