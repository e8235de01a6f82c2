using System;
using System.Globalization;
using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    /// <summary>
    /// Shows the calibration result icon once calibration is over. The bound IsCalibrationCompleted
    /// reads true until calibration completes, so the icon is visible when it reads false.
    /// </summary>
    public class CalibrationStatusIconVisibilityConverter : IValueConverter
    {
        #region IValueConverter implementation
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool isCalibrationRunning && isCalibrationRunning);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
