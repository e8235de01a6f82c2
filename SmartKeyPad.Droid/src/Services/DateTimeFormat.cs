using System.Globalization;
using SmartKeyPad.Droid.Services;
using SmartKeyPad.Model;
using Xamarin.Forms;

[assembly: Dependency(typeof(DateTimeFormat))]
namespace SmartKeyPad.Droid.Services
{
    public class DateTimeFormat : IDateTimeFormat
    {
        /// <summary>
        /// Follows the phone's language, whose short time pattern uses "H" for a 24-hour clock.
        /// </summary>
        public bool Is24HourFormat()
        {
            return CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern.Contains("H");
        }
    }
}
