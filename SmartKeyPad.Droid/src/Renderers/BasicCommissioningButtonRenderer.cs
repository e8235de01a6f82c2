using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using SmartKeyPad.Droid.Renderers;
using SmartKeyPad.UI;
using SmartKeyPad.Util;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AndroidColor = Android.Graphics.Color;
using Button = Xamarin.Forms.Button;
using Context = Android.Content.Context;

// Exported for the commissioning buttons it is named and styled for; Xamarin.Forms.Button keeps
// FlatButtonRenderer, since one type with two renderers gets whichever the registrar reads last.
[assembly: ExportRenderer(typeof(BasicCommissioningButton), typeof(BasicCommissioningButtonRenderer))]
namespace SmartKeyPad.Droid.Renderers
{
    /// <summary>  
    ///   
    /// 1) Class <c> BasicCommissioningButtonRenderer</c>  
    /// is subclass of the Button renderer class
    /// for setting base commissioning button styles. 
    /// </summary> 
    public class BasicCommissioningButtonRenderer : ButtonRenderer
    {
        /// <summary>
        /// Forces white button text for every Xamarin.Forms Button it renders.
        /// </summary>
        public BasicCommissioningButtonRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);
            // Control can be null here, so the colour is set only once the native view exists.
            if (Control != null)
            {
                ((TextView)Control).SetTextColor(AndroidColor.White);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Enabling or disabling a button resets its text colour, so white is applied again
            // after each change.
            if (e.PropertyName == VisualElement.IsEnabledProperty.PropertyName)
            {
                ((TextView)Control).SetTextColor(AndroidColor.White);
            }
        }
    }
}
