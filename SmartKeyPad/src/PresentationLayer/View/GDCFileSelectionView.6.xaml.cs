namespace SmartKeyPad.PresentationLayer.View
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GDCFileSelectionView : ContentView
    {

    }
}
