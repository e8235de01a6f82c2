/*
 * Chooses a drive picture by substring tests on the lowercased product name, in a fixed order
 * where the first match wins.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    /// <summary>
    /// Picture of a drive from its product name (ProductTypeCheck), such as "i510", "i550 protec"
    /// or "i950". Names of no known family give the unknown device picture.
    /// </summary>
    public class DriveIconConverter : IValueConverter
    {
        #region IValueConverter implementation
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-string value becomes an empty name, which matches no test and gives
            // the unknown picture.
            string productName = (value as string)?.ToLowerInvariant() ?? string.Empty;
            // Order matters: "i550 protec" also contains "i5", so the protec and motec tests come
            // first, and "i510" contains "i5" too, so "i51" is tested before it.
            if (productName.Contains("protec"))
            {
                return IconImageConstants.ICON_DRIVE_TYPE_500_PROTEC;
            }
            if (productName.Contains("motec"))
            {
                return IconImageConstants.ICON_DRIVE_TYPE_500_MOTEC;
            }
            if (productName.Contains("i51"))
            {
                return IconImageConstants.ICON_DRIVE_TYPE_510;
            }
            if (productName.Contains("i5"))
            {
                return IconImageConstants.ICON_DRIVE_TYPE_550;
            }
            if (productName.Contains("i9"))
            {
                return IconImageConstants.ICON_DRIVE_TYPE_900;
            }
            return IconImageConstants.ICON_DRIVE_TYPE_UNKNOWN;
        }

        /// <summary>
        /// One-way only: a picture cannot be turned back into a product name.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
