using System;
using System.Globalization;
using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    /// <summary>
    /// Width of a tab column: a share of the row while the status is true, none otherwise.
    /// </summary>
    public class StatusToVisibilityConverter : IValueConverter
    {
        #region IValueConverter implementation
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool isVisible && isVisible ? GridLength.Star : new GridLength(0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
