/*
 * Code-behind for a Xamarin.Forms view whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.PresentationLayer.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommissioningSetpointSourceView : ContentView
    {
        public CommissioningSetpointSourceView()
        {
            // Loads the controls declared in the XAML; without this call the view shows nothing.
            InitializeComponent();
        }
    }
}
