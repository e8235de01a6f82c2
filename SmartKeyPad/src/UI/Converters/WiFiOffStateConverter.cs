using System;
using System.Globalization;
using SmartKeyPad.PresentationLayer.ViewModel;
using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    /// <summary>
    /// True while Wi-Fi is off; shows the parts standing in for the current network.
    /// </summary>
    public class WiFiOffStateConverter : IValueConverter
    {
        #region IValueConverter implementation
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is WifiConnectionViewModel.WiFiState state && state == WifiConnectionViewModel.WiFiState.wifiOff;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
