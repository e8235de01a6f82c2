/*
 * Flips a bool in both directions; anything that is not a true bool counts as false, so true gives
 * false while null or a non-bool gives true.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    /// <summary>
    /// Gives the opposite of a bool, both ways.
    /// </summary>
    public class InverseBooleanConverter : IValueConverter
    {
        #region IValueConverter implementation
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool boolValue && boolValue);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ConvertBack follows the same rule, so a two-way binding writes back the opposite.
            return !(value is bool boolValue && boolValue);
        }
        #endregion
    }
}
