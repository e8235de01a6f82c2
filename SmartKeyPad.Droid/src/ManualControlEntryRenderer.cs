/*
 * Renders Xamarin.Forms entries on Android with centred text and a transparent background, then
 * changes focus behaviour based on the view model the entry is bound to. An IPv4 view model
 * selects all text on focus, and a linear-value view model that is not enabled for editing cannot
 * take focus. A ManualControlEntry not marked as a float parameter gets a signed whole-number
 * keyboard with a Done action.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Droid;
using SmartKeyPad.UI;
using SmartKeyPad.ViewModel;
using Xamarin.Forms.Platform.Android;

namespace SmartKeyPad.Droid
{
    public class ManualControlEntryRenderer : EntryRenderer
    {
        public ManualControlEntryRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Entry> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                Control.Gravity = GravityFlags.Center;

                Control?.SetBackgroundColor(Android.Graphics.Color.Transparent);

                // The binding context is read once, when the element changes, so later changes to
                // it or to IsEnabledForEditing are not reapplied here.
                if (e.NewElement?.BindingContext != null)
                {
                    var bindingContext = e.NewElement.BindingContext;
                    if (bindingContext is ParameterSetIPv4ViewModel)
                    {
                        Control.SetSelectAllOnFocus(true);
                    }
                    else if (bindingContext is ParameterSetLinearValueViewModel)
                    {
                        if (!(bindingContext as ParameterSetLinearValueViewModel).IsEnabledForEditing)
                        {
                            Control.Focusable = false;
                        }
                    }
                }

                var customEntry = e.NewElement as ManualControlEntry;
                // A plain Entry or a float parameter keeps its default input type; the signed flag
                // allows a minus sign but no decimal point.
                if (customEntry != null && !customEntry.IsFloatParameter)
                {
                    Control.InputType = global::Android.Text.InputTypes.ClassNumber | global::Android.Text.InputTypes.NumberFlagSigned;
                    Control.ImeOptions = ImeAction.Done | ImeAction.ImeFlagNoFullscreen | ImeAction.ImeFlagNoExtractUi;
                }
            }

        }
    }
}
