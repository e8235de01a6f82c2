using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    /// <summary>
    /// Width of the tab column given as parameter: a share of the row when the diagnosis views
    /// hold a view of that tab, none otherwise.
    /// </summary>
    public class ViewToWidthConverter : IValueConverter
    {
        #region IValueConverter implementation
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool isShown = value is IEnumerable<ContentView> views && parameter is DiagnosisTabPages tabPage
                && views.OfType<DiagnosisBaseView>().Any(view => view.CurrentDiagnosisTabPage == tabPage);
            return isShown ? GridLength.Star : new GridLength(0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
