using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    /// <summary>
    /// Position in the diagnosis views of the view of the tab given as parameter, or null when
    /// that tab is not shown.
    /// </summary>
    public class ViewToIndexConverter : IValueConverter
    {
        #region IValueConverter implementation
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IList<ContentView> views && parameter is DiagnosisTabPages tabPage)
            {
                for (int index = 0; index < views.Count; index++)
                {
                    if (views[index] is DiagnosisBaseView view && view.CurrentDiagnosisTabPage == tabPage)
                    {
                        return index;
                    }
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
