/*
 * Code-behind for a Xamarin.Forms content view whose layout comes from its compiled XAML.
 */
using SmartKeyPad.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.PresentationLayer.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DriveListView : ContentView
    {
        public DriveListView()
        {
            // Builds the elements declared in the XAML; named children stay null until this runs.
            InitializeComponent();
        }
    }
}
