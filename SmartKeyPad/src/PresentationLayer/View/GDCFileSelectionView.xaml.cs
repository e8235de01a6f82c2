/*
 * Xamarin.Forms view that applies a shared padding on iOS and fades each list cell in over one
 * second as it appears.
 */
using System;
using SmartKeyPad.UI;
using SmartKeyPad.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.PresentationLayer.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GDCFileSelectionView : ContentView
    {
        public GDCFileSelectionView()
        {
            this.InitializeComponent();
            // Only the "iOS" platform string triggers this; other platforms keep the padding set
            // by InitializeComponent.
            if (Device.RuntimePlatform == "iOS")
            {
                Padding = ApplicationUtility.PaddingMargin;
            }

        }

        async void OnLocalAdditionalListAppearing(object sender, EventArgs args)
        {
            var c = (ViewCell)sender;
            if (c != null)
            {
                // Resetting opacity to 0 first makes FadeTo animate from hidden to fully visible
                // over 1000 milliseconds.
                c.View.Opacity = 0;
                await c.View.FadeTo(1, 1000);
            }
        }

        async void OnDownloadAdditionalListAppearing(object sender, EventArgs args)
        {
            var c = (ViewCell)sender;
            if (c != null)
            {
                // Same fade-in as the local list's cells.
                c.View.Opacity = 0;
                await c.View.FadeTo(1, 1000);
            }
        }
    }
}
