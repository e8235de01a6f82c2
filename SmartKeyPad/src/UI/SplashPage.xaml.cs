/*
 * Splash screen page built from compiled XAML, padded by the shared utility value only on iOS.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SmartKeyPad.Utility;

namespace SmartKeyPad.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SplashPage : ContentPage
    {
        public SplashPage()
        {
            InitializeComponent();
			// Other platforms keep the default padding.
			if(Device.RuntimePlatform == Device.iOS)
            {
				this.Padding = ApplicationUtility.PaddingMargin;
            }
        }
    }
}
