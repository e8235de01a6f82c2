using System;
using System.Globalization;
using SmartKeyPad.PresentationLayer.ViewModel;
using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    /// <summary>
    /// Checks the radio button of the simulation search while it is the current search option, and
    /// makes it the current option when the button is checked.
    /// </summary>
    public class SimulationRadioButtonImageConverter : IValueConverter
    {
        #region IValueConverter implementation
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is WifiConnectionViewModel.SearchOptions option && option == WifiConnectionViewModel.SearchOptions.Simulation;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool isChecked && isChecked ? (object)WifiConnectionViewModel.SearchOptions.Simulation : Binding.DoNothing;
        }
        #endregion
    }
}
