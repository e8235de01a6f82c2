/*
 * Replaces the renderer for every Xamarin.Forms RadioButton and, once the native control exists,
 * tints its button graphic black.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Widget;
using SmartKeyPad.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Android.Graphics.Color;
using RadioButton = Xamarin.Forms.RadioButton;

[assembly: ExportRenderer(typeof(RadioButton), typeof(RadioBtnRenderer))]
namespace SmartKeyPad.Droid.Renderers
{
    public class RadioBtnRenderer : RadioButtonRenderer
    {
        public RadioBtnRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<RadioButton> e)
        {
            base.OnElementChanged(e);
            if (Control != null)
            {
                // ValueOf builds a list with one color for every state, so checked and unchecked
                // buttons both show black.
                Control.ButtonTintList = ColorStateList.ValueOf(Color.Black);
            }
        }  
    }
}
