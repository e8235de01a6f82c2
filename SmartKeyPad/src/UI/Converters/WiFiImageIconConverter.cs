/*
 * Maps the view model's Wi-Fi state to an icon constant for a one-way binding.
 */
using System;
using System.Globalization;
using SmartKeyPad.PresentationLayer.ViewModel;
using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    /// <summary>
    /// Wi-Fi picture: full signal while Wi-Fi is on, no signal while it is off.
    /// </summary>
    public class WiFiImageIconConverter : IValueConverter
    {
        #region IValueConverter implementation
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only wifiOn gives ICON_WLAN_3; every other value, including null or another state,
            // gives ICON_WLAN_0.
            return value is WifiConnectionViewModel.WiFiState state && state == WifiConnectionViewModel.WiFiState.wifiOn
                ? IconImageConstants.ICON_WLAN_3 : IconImageConstants.ICON_WLAN_0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Writing back is not supported, so the binding must be one-way.
            throw new NotSupportedException();
        }
        #endregion
    }
}
