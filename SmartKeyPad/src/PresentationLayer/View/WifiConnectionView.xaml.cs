/*
 * A reusable view whose layout is declared in its XAML markup, which the attribute compiles at
 * build time.
 */
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Plugin.Connectivity.Abstractions;
using Plugin.Connectivity;
using MvvmHelpers;
using SmartKeyPad.PresentationLayer;

namespace SmartKeyPad.PresentationLayer.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WifiConnectionView : ContentView
    {
        public WifiConnectionView()
        {
            // Builds the controls declared in the XAML; without this call the view would show
            // nothing.
            InitializeComponent();
        }
    }
}
