/*
 * Converts between an integer counted in tenths and its decimal value, e.g. 25 shows as 2.5 and
 * 2.5 converts back to 25.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SmartKeyPad
{
    public class IntToDecimalConverter : IValueConverter
    {
        #region IValueConvert implementation
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (int)value * 0.1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                double result = (double)value * 10;

                int idoubleAsLong;
                // Convert.ToInt32 rounds instead of truncating, so a product like 24.999999 still
                // yields 25.
                idoubleAsLong = System.Convert.ToInt32(result);

                return idoubleAsLong;
            }
            else
                return 0;
        }
        #endregion
    }
}
