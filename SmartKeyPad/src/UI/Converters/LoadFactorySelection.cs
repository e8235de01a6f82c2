using System;
using System.Globalization;
using SmartKeyPad.ViewModel;
using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    /// <summary>
    /// Checks the radio button of the load factory settings reset while it is the current reset option, and
    /// makes it the current option when the button is checked.
    /// </summary>
    public class LoadFactorySelection : IValueConverter
    {
        #region IValueConverter implementation
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is ResetDeviceViewModel.ResetOptions option && option == ResetDeviceViewModel.ResetOptions.LoadFactory;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool isChecked && isChecked ? (object)ResetDeviceViewModel.ResetOptions.LoadFactory : Binding.DoNothing;
        }
        #endregion
    }
}
