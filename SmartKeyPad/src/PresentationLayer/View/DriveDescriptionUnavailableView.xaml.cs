using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.PresentationLayer.View
{
    /// <summary>
    /// Shown on the connect page when the app holds no description for the drive of a parameter-set file.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DriveDescriptionUnavailableView : ContentView
    {
        public DriveDescriptionUnavailableView()
        {
            InitializeComponent();
        }
    }
}
