/*
 * Turns the arguments of an ItemAppearing or ItemDisappearing event into the item itself, one way
 * only, for use as the Converter of EventToCommandBehavior.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    /// <summary>
    /// Gives the list item of an ItemAppearing or ItemDisappearing event.
    /// </summary>
    public class ItemVisibilityEventArgsToSelectedItemConverter : IValueConverter
    {
        #region IValueConverter implementation
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other argument type, or null, gives null.
            return (value as ItemVisibilityEventArgs)?.Item;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
