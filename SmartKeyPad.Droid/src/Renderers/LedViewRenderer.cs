/*
 * Shows an LED lamp for LedView. When the element's Color property changes, the renderer reads the
 * LED state from the bound model and sets the color and visibility of the view linked to the
 * native Shape to match.
 */
using Android.Content;
using SmartKeyPad.Droid.Renderers;
using SmartKeyPad.Model;
using SmartKeyPad.UI;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(LedView), typeof(LedViewRenderer))]

namespace SmartKeyPad.Droid.Renderers
{
    public class LedViewRenderer : ShapeRenderer
    {
        public LedViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var ledView = sender as LedView;
            if (e.PropertyName == BoxView.ColorProperty.PropertyName)
            {
                // A binding context other than the three model types keeps NONE, which hides the
                // lamp.
                var led = LED.NONE;
                if (ledView?.BindingContext != null)
                {
                    if (ledView.BindingContext is IOModel)
                    {
                        led = (ledView.BindingContext as IOModel).IoLED;
                    }
                    else if (ledView.BindingContext is FieldBusModel)
                    {
                        led = (ledView.BindingContext as FieldBusModel).FieldBusLED;
                    }
                    else if (ledView.BindingContext is ProcessControlSubModel)
                    {
                        led = (ledView.BindingContext as ProcessControlSubModel).ProcessControlInfoLED;
                    }

                    Control.ShapeView.IsVisible = true;
                    // Control.ShapeView is the element itself, set in ShapeRenderer. Assigning
                    // Color here raises another Color change and re-enters this handler; that pass
                    // assigns the same color, and an unchanged value raises no further change.
                    switch (led)
                    {
                        case LED.NONE:
                            // NONE hides the lamp; every other state shows it again (above).
                            Control.ShapeView.IsVisible = false;
                            break;

                        case LED.RED:
                            // Each lit state maps to one fixed color. An LED value without a case
                            // keeps its current color and stays visible.
                            Control.ShapeView.Color = Color.FromHex("#D60000");
                            break;

                        case LED.ORANGE:
                            Control.ShapeView.Color = Color.FromHex("#FFFF01");
                            break;

                        case LED.GREEN:
                            Control.ShapeView.Color = Color.FromHex("#01C853");
                            break;

                        case LED.GRAY:
                            Control.ShapeView.Color = Color.FromHex("#C8C8C8");
                            break;

                        default:
                            break;
                    }
                }
            }
        }
    }
}
