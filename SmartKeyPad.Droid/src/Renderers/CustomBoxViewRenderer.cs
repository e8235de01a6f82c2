/*
 * Renders CustomBoxView with the stock box renderer, wrapping attach, property changes and
 * disposal in try/catch blocks. An exception thrown by the base renderer is written to the console
 * and is not passed on to the caller.
 */
using Android.Content;
using Android.Views;
using SmartKeyPad.Droid.Renderers;
using SmartKeyPad.UI;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using BoxView = Xamarin.Forms.BoxView;

[assembly: ExportRenderer(typeof(CustomBoxView), typeof(CustomBoxViewRenderer))]
namespace SmartKeyPad.Droid.Renderers
{
    public class CustomBoxViewRenderer : BoxRenderer
    {
        public CustomBoxViewRenderer(Context context) : base(context)
        {
        }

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

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                base.OnElementPropertyChanged(sender, e);
            }
            catch (Exception ex)
            {
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// Catching here lets a failed base disposal end quietly instead of propagating out of
        /// Dispose.
        /// </summary>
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
