/*
 * Android renderer for the SettingEditEntry control that gives the native edit text a rounded
 * background and hooks its focus and text-change events. Text changes read the bound
 * SettingsEditDetailsViewModel and cap the length for telephone and email keyboards. Losing focus
 * sets the view model's IsWrite off and IsEdit on.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Java.Lang;
using SmartKeyPad.Droid;
using SmartKeyPad.UI;
using SmartKeyPad.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Boolean = Java.Lang.Boolean;
using Exception = System.Exception;


[assembly: ExportRenderer(typeof(SettingEditEntry), typeof(SettingEditEntryRenderer))]
namespace SmartKeyPad.Droid
{
    public class SettingEditEntryRenderer : EntryRenderer
    {
        /// <summary>
        /// Kept as object and cast back at each use; it is null when the new element is not a
        /// SettingEditEntry.
        /// </summary>
        private object viewControl;
        public SettingEditEntryRenderer(Context context) : base(context)
        {
        }        
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            // Handlers are attached only when a native view exists.
            if (Control != null)
            {
                Control.SetBackgroundResource(Resource.Drawable.rounded_corner_fill_edit);
                Control.FocusChange +=
                    new System.EventHandler<Android.Views.View.FocusChangeEventArgs>(Control_FocusChange);
                viewControl = e.NewElement as SettingEditEntry;

                 Control.TextChanged += ControlOnTextChanged;
            }
        }

        private void ControlOnTextChanged(object sender, Android.Text.TextChangedEventArgs textChangedEventArgs)
        {
            var txt = Control.Text;
            int Maxlength = 0;

            var vm = (viewControl as SettingEditEntry)?.BindingContext as SettingsEditDetailsViewModel;

            // Other keyboard types, or a missing view model, leave the text unchecked.
            if (vm != null && (vm.KeyboardType == Keyboard.Telephone || vm.KeyboardType == Keyboard.Email))
            {
                if (vm.KeyboardType == Keyboard.Telephone)
                {
                    Maxlength = 25;
                }
                else if (vm.KeyboardType == Keyboard.Email)
                {
                    Maxlength = 35;
                }

                // Only the last character is removed per pass, so pasting 30 digits under the 25
                // cap leaves 29; setting Text raises TextChanged again, and each pass trims one
                // more until 25 remain.
                if (txt.Length > Maxlength)
                {
                    // Replacing the text moves the caret, so the next line puts it back at the
                    // end.
                    Control.Text = txt.Remove(txt.Length - 1);
                    ((EditText) Control).SetSelection(Control.Text.Length);
                }
            }
        }

        private void Control_FocusChange(object sender, Android.Views.View.FocusChangeEventArgs e)
        {
            if (e.HasFocus)
            {
                ((EditText)Control).SetSelection(Control.Text.Length);
            }
            else
            {
                // This local shadows the field of the same name.
                var viewControl = this.viewControl as SettingEditEntry;
                if(viewControl?.BindingContext is SettingsEditDetailsViewModel viewModel)
                {
                    viewModel.IsWrite = false;
                    viewModel.IsEdit = true;
                }
            }
        }
    }
}
