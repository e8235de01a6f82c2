/*
 * Code-behind for a Xamarin.Forms ContentView whose XAML layout is compiled at build time.
 */
using SmartKeyPad.PresentationLayer.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.PresentationLayer.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WifiConnectionView : ContentView
	{
		public WifiConnectionView()
		{
			// Creates the XAML-declared controls, so code using them must run after this call.
			InitializeComponent();
		}
	}
}
