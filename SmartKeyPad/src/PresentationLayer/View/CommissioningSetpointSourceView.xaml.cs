/*
 * Fills the setpoint-source view's additional-setpoint text with localised preset lines and
 * scrolls the page to its end shortly after the expander is tapped.
 */
using System;
using System.Threading.Tasks;
using SmartKeyPad.UI;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.PresentationLayer.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommissioningSetpointSourceView : ContentView
    {
        public CommissioningSetpointSourceView()
        {
            InitializeComponent();

            // Entries are separated by <br> tags, which break lines only if the label renders its
            // text as HTML.
            AdditionalSetpoint.Text = LocalisedString.TXT_DEPENDING_ON_PREVIOUS_SETTING + "<br>"
            + LocalisedString.TXT_PRESET_1 + "<br>" + LocalisedString.TXT_PRESET_2 + "<br>" + LocalisedString.TXT_PRESET_3;
        }

        public void AdditionalSetpointExpanderControl_Tapped(object sender, EventArgs e)
        {
            // Delayed Auto-Scroll to the end of the page is necessary because the expander animation takes some time
            _ = Task.Run(() =>
            {
                // The 25 ms wait blocks a thread-pool thread, not the UI thread.
                Task.Delay(25).Wait();
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Scrolls to the end of MainStackLayout without animation.
                    await MainScrollView?.ScrollToAsync(MainStackLayout, ScrollToPosition.End, false);
                });
            });
        }
    }
}
