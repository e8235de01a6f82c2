/*
 * Defines Xamarin.Forms Entry subclasses, a RadioButton subclass and bindable boolean flags, each
 * defaulting to false and binding two-way so a view model can set the flag and also read it back.
 * SettingEditEntry and LoginLogoutEntry hook a validator onto their IsWrite flag that asks the
 * entry for keyboard focus whenever true is assigned.
 */
using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    public class ParameterAnalogValueEntry : Entry
    {
        /// <summary>
        /// Holds only a flag; this class reads it nowhere itself.
        /// </summary>
        public bool IsFloatParameter
        {
            get { return (bool)GetValue(IsFloatParameterProperty); }
            set { SetValue(IsFloatParameterProperty, value); }
        }

        public static readonly BindableProperty IsFloatParameterProperty =
            BindableProperty.Create("IsFloatParameter",
                typeof(bool),
                typeof(ParameterAnalogValueEntry), false, BindingMode.TwoWay);
    }

    public class ManualControlEntry : Entry
    {
        public bool IsFloatParameter
        {
            get { return (bool)GetValue(IsFloatParameterProperty); }
            set { SetValue(IsFloatParameterProperty, value); }
        }

        public static readonly BindableProperty IsFloatParameterProperty =
            BindableProperty.Create("IsFloatParameter",
                typeof(bool),
                typeof(ParameterAnalogValueEntry), false, BindingMode.TwoWay);
    }

    public class SettingEditEntry : Entry
    {
        public bool IsWrite
        {
            get { return (bool)GetValue(IsWriteProperty); }
            set { SetValue(IsWriteProperty, value); }
        }

        public static readonly BindableProperty IsWriteProperty =
            BindableProperty.Create("IsWrite",
                typeof(bool),
                typeof(SettingEditEntry), false, BindingMode.TwoWay, validateValue: OnFocus);

        /// <summary>
        /// Runs inside SetValue before the new value is stored, so Focus is requested while IsWrite
        /// still holds its old value.
        /// </summary>
        private static bool OnFocus(BindableObject bindableObject, object newValue)
        {
            SettingEditEntry entry = (SettingEditEntry)bindableObject;
            if ((bool)newValue == true)
            {

                entry.Focus();
            }
            // Returning false would make SetValue reject the value with an ArgumentException, so
            // every value is accepted.
            return true;
        }
    }

    public class SearchEntry : Entry
    {
           
    }

    public class LoginLogoutEntry : Entry
    {
        public bool IsWrite
        {
            get { return (bool)GetValue(IsWriteProperty); }
            set { SetValue(IsWriteProperty, value); }
        }

        public static readonly BindableProperty IsWriteProperty =
            BindableProperty.Create("IsWrite",
                typeof(bool),
                typeof(LoginLogoutEntry), false, BindingMode.TwoWay, validateValue: OnFocus);

        /// <summary>
        /// Same validator as SettingEditEntry: focuses on true and accepts every value.
        /// </summary>
        private static bool OnFocus(BindableObject bindableObject, object newValue)
        {
            LoginLogoutEntry entry = (LoginLogoutEntry)bindableObject;
            if ((bool)newValue == true)
            {
                
                entry.Focus();
            }
            return true;
        }
    }

    /// <summary>
    /// Inside this namespace, an unqualified RadioButton resolves to this class rather than the
    /// framework type.
    /// </summary>
    public class RadioButton : Xamarin.Forms.RadioButton
    {
    }
}
