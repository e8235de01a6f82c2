using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.PresentationLayer.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DriveDiscoveryStartedView : ContentView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DriveDiscoveryStartedView"/> class.
        /// </summary>
        public DriveDiscoveryStartedView()
        {
            // The images' opacities and panel visibility bind to the BindingContext inherited from
            // the parent.
            InitializeComponent();
        }
    }
}
