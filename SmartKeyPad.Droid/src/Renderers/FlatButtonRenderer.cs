/*
 * Registers FlatButtonRenderer as the Android renderer for Xamarin.Forms Button. It adds no
 * behaviour to the stock ButtonRenderer, so Button elements look and act as they do under it.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using SmartKeyPad.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AndroidColor = Android.Graphics.Color;
using AndroidOrientation = Android.Widget.Orientation;
using Button = Xamarin.Forms.Button;

[assembly: ExportRenderer(typeof(Button), typeof(FlatButtonRenderer))]
namespace SmartKeyPad.Droid.Renderers
{
    public class FlatButtonRenderer : ButtonRenderer
    {
        /// <summary>
        /// Draws exactly like the base renderer.
        /// </summary>
        public FlatButtonRenderer(Context context) : base(context)
        {
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
        }
    }
}
