/*
 * Forwards raw touch events from the native button to a LongPressedButton's OnPressed and
 * OnReleased methods, so the element learns when a touch begins and when it ends.
 */
using Android.Content;
using Android.Views;
using SmartKeyPad.Droid.Renderers;
using SmartKeyPad.UI;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using WButton = Xamarin.Forms.Button;

[assembly: ExportRenderer(typeof(LongPressedButton), typeof(LongPressedButtonRenderer))]
namespace SmartKeyPad.Droid.Renderers
{
    public class LongPressedButtonRenderer : ButtonRenderer
    {
        public LongPressedButtonRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<WButton> e)
        {
            base.OnElementChanged(e);

            // The handler below captures this element, so events go to the element present when
            // the renderer was attached.
            var customButton = e.NewElement as LongPressedButton;
            // Down is forwarded as a press; Up and Cancel are forwarded as a release.
            Control.Touch += (object sender, Android.Views.View.TouchEventArgs args) =>
            {
                // Move events between down and up are not forwarded.
                if (args.Event.Action == MotionEventActions.Down)
                {
                    customButton.OnPressed();
                }

                else if (args.Event.Action == MotionEventActions.Up || args.Event.Action == MotionEventActions.Cancel)
                {
                    customButton.OnReleased();
                }
            };
        }
    }
}
