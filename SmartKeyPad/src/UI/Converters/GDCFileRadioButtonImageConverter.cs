using System;
using System.Globalization;
using SmartKeyPad.PresentationLayer.ViewModel;
using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    /// <summary>
    /// Checks the radio button of the GDC file search while it is the current search option, and
    /// makes it the current option when the button is checked.
    /// </summary>
    public class GDCFileRadioButtonImageConverter : IValueConverter
    {
        #region IValueConverter implementation
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is WifiConnectionViewModel.SearchOptions option && option == WifiConnectionViewModel.SearchOptions.GDCFile;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool isChecked && isChecked ? (object)WifiConnectionViewModel.SearchOptions.GDCFile : Binding.DoNothing;
        }
        #endregion
    }
}
