using System;
using System.Globalization;
using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    /// <summary>
    /// Splits the last update stamp, stored as "dddd, MMMM d, yyyy HH:mm:ss" in the invariant
    /// culture, into its date (parameter "date") or time (parameter "time") shown in the current
    /// culture. A value that is no such stamp, such as "Unknown", is shown as the date, with no time.
    /// </summary>
    public class UpdateDateTimeFormatConvertor : IValueConverter
    {
        #region IValueConverter implementation
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool isTime = "time".Equals(parameter as string, StringComparison.OrdinalIgnoreCase);
            if (!DateTime.TryParseExact(value as string, AppConstants.TIME_FORMAT_dddd_MMMM_d_yyyy_HH_mm_ss, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime lastUpdate))
            {
                return isTime ? string.Empty : value;
            }
            return isTime ? lastUpdate.ToString("T", CultureInfo.CurrentCulture) : lastUpdate.ToString(AppConstants.TIME_FORMAT_dddd_MMMM_d_yyyy, CultureInfo.CurrentCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
