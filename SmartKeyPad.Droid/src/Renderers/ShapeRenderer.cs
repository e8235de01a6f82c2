/*
 * Hosts a ShapeView element in a native Shape view. The Shape is created on the first element
 * attach, given the display density and the context, and linked back to the element through its
 * ShapeView property.
 */
using Android.Content;
using SmartKeyPad.Droid.Renderers;
using SmartKeyPad.UI;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Runtime;

[assembly: ExportRenderer(typeof(ShapeView), typeof(ShapeRenderer))]

namespace SmartKeyPad.Droid.Renderers
{
    /// <summary>
    /// Preserve stops the linker from removing this type.
    /// </summary>
    [Preserve]
    public class ShapeRenderer : ViewRenderer<ShapeView, Shape>
    {
        public ShapeRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<ShapeView> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement != null || Element == null)
                return;

            SetNativeControl(new Shape(Resources.DisplayMetrics.Density, Context)
            {
                ShapeView = Element
            });

        }
    }
}
