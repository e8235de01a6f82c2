/*
 * Renders Xamarin.Forms entries for analog parameter values with centred text and a transparent
 * background. It then changes focus behaviour based on the bound view model: an IPv4 model selects
 * all text on focus, and a linear-value model that is not enabled for editing cannot take focus. A
 * ParameterAnalogValueEntry not marked as a float parameter gets a numeric keyboard with a Done
 * action.
 */
using Android.Content;
using Android.Widget;
using SmartKeyPad.Common;
using SmartKeyPad.UI;
using SmartKeyPad.ViewModel;
using Xamarin.Forms.Platform.Android;

namespace SmartKeyPad.Droid
{
    public class ParameterAnalogValueEntryRenderer : EntryRenderer
    {
        public ParameterAnalogValueEntryRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Entry> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                Control.Gravity = Android.Views.GravityFlags.Center;

                // Setting a flat colour replaces the EditText's default background drawable,
                // including its underline.
                Control?.SetBackgroundColor(Android.Graphics.Color.Transparent);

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

                var customEntry = e.NewElement as ParameterAnalogValueEntry;
                if (customEntry != null && !customEntry.IsFloatParameter)
                {
                    // The decimal flag with the number class allows a decimal point but no minus
                    // sign, unlike the signed whole-number input in ManualControlEntryRenderer.
                    Control.InputType = global::Android.Text.InputTypes.NumberFlagDecimal | global::Android.Text.InputTypes.ClassNumber;
                    // The no-fullscreen and no-extract-UI flags stop the keyboard from opening a
                    // full-screen editing view, for example in landscape.
                    Control.ImeOptions = Android.Views.InputMethods.ImeAction.Done | Android.Views.InputMethods.ImeAction.ImeFlagNoFullscreen | Android.Views.InputMethods.ImeAction.ImeFlagNoExtractUi;
                }
            }

        }
    }
}
