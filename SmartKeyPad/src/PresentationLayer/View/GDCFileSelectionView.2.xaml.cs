/*
 * Constructs a content view whose layout comes entirely from its compiled XAML markup.
 */
using System.Runtime.CompilerServices;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.PresentationLayer.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GDCFileSelectionView : ContentView
    {
		public GDCFileSelectionView()
		{
			// Builds the XAML-declared element tree; named elements stay null until this runs.
			this.InitializeComponent();
		}
    }
}
