/*
 * Renders CustomLabel with the stock label renderer. Attaching to the window and disposal run
 * inside try/catch, so exceptions from the base renderer are written to the console and swallowed.
 */
using Android.Content;
using SmartKeyPad.Droid.Renderers;
using SmartKeyPad.UI;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomLabel), typeof(CustomLabelRenderer))]
namespace SmartKeyPad.Droid.Renderers
{
    public class CustomLabelRenderer : LabelRenderer
    {
        public CustomLabelRenderer(Context context) : base(context)
        {
        }
        /// <summary>
        /// Only attach and dispose are wrapped here; property changes go straight to the base
        /// renderer.
        /// </summary>
        protected override void OnAttachedToWindow()
        {
            try
            {
                base.OnAttachedToWindow();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                base.Dispose(disposing);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
    }
}
