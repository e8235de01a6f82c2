using System;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Acr.UserDialogs;
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Model.Parser;
using SmartKeyPad.Service;
using Xamarin.Forms;

namespace SmartKeyPad.Util
{
    /// <summary>
    /// Logging, the byte conversions of the drive protocol (little-endian, as the drive sends its
    /// values), the description's localised texts and the app's exit question.
    /// </summary>
    public static class CommonUtility
    {
        #region Logging

        /// <summary>
        /// Hands a log line to the platform's logger, with the calling method, file and line.
        /// </summary>
        public static void PrintLog(string ischeck, string str, string methodName = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0)
        {
            try
            {
                DependencyService.Get<ILoggerService>()?.Write(ischeck, str, methodName, filePath, lineNumber);
            }
            catch (Exception)
            {
                // Logging never throws into the caller.
            }
        }

        #endregion

        #region Byte conversions

        /// <summary>
        /// The first integerType / 8 bytes of data as an unsigned number, little-endian unless
        /// isBigEndian.
        /// </summary>
        public static string ByteArrayToUnSignedIntString(byte[] data, bool isBigEndian, int integerType)
        {
            byte[] value = takeBytes(data, integerType / 8, isBigEndian);
            return BitConverter.ToUInt64(value, 0).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The first integerType / 8 bytes of data as a signed little-endian number.
        /// </summary>
        public static string ByteArrayToSignedIntString(byte[] data, int integerType)
        {
            byte[] value = takeBytes(data, integerType / 8, false);
            long number = BitConverter.ToInt64(value, 0);
            int unusedBits = 64 - integerType;
            return ((number << unusedBits) >> unusedBits).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The first four bytes of data as a little-endian float.
        /// </summary>
        public static string ByteArrayToFloatString(byte[] data)
        {
            return BitConverter.ToSingle(takeBytes(data, 4, false), 0).ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The low integerType / 8 bytes of value, little-endian.
        /// </summary>
        public static byte[] IntegerToByteArray(int value, int integerType)
        {
            return BitConverter.GetBytes(value).Take(integerType / 8).ToArray();
        }

        /// <summary>
        /// The eight bytes of value, little-endian.
        /// </summary>
        public static byte[] LongToByteArray(long value)
        {
            return BitConverter.GetBytes(value);
        }

        /// <summary>
        /// The four bytes of value, little-endian.
        /// </summary>
        public static byte[] FloatToByteArray(float value)
        {
            return BitConverter.GetBytes(value);
        }

        /// <summary>
        /// The bytes as upper-case hex pairs separated by spaces, e.g. "20 01".
        /// </summary>
        public static string GetHexStringFromByteArray(byte[] data)
        {
            return BitConverter.ToString(data).Replace("-", AppConstants.SPACE);
        }

        /// <summary>
        /// Bytes from hex text; spaces and a "0x" prefix are left out.
        /// </summary>
        public static byte[] GetByteArrayFromHexString(string hex)
        {
            hex = hex.Replace(AppConstants.SPACE, string.Empty);
            if (hex.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                hex = hex.Substring(2);
            }
            if (hex.Length % 2 != 0)
            {
                hex = "0" + hex;
            }
            return Convert.FromHexString(hex);
        }

        /// <summary>
        /// A parameter index from its big-endian bytes, as the description writes it: upper-case
        /// hex without leading zeros.
        /// </summary>
        public static string GetHexAddressFromByteArray(byte[] data)
        {
            string hex = GetHexStringFromByteArray(data).Replace(AppConstants.SPACE, string.Empty).TrimStart('0');
            return hex.Length == 0 ? "0" : hex;
        }

        private static byte[] takeBytes(byte[] data, int count, bool isBigEndian)
        {
            byte[] value = new byte[8];
            int length = Math.Min(count, data.Length);
            Array.Copy(data, 0, value, 0, length);
            if (isBigEndian)
            {
                Array.Reverse(value, 0, length);
            }
            return value;
        }

        #endregion

        #region Texts

        /// <summary>
        /// The connected drive's localised text for a RID of its description, or the description's
        /// own text when its string table has none.
        /// </summary>
        public static string GetLocalisedStringForRID(string rid, string innerValue)
        {
            StringTable strings = DriveService.DriveServiceInstance.ConnectedDrive?.DriveDescription?.LocaleStrings;
            LocaleEntry entry = strings?.entryObjectList?.FirstOrDefault(e => e.AttrRid == rid);
            return string.IsNullOrEmpty(entry?.InnerValue) ? innerValue : entry.InnerValue;
        }

        /// <summary>
        /// The decimal separator of the current culture.
        /// </summary>
        public static char GetDecimalCharForCurrentCulture()
        {
            return CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
        }

        /// <summary>
        /// The decimal separator the current culture does not accept.
        /// </summary>
        public static char GetUnacceptedDecimalCharForCurrentCulture()
        {
            return GetDecimalCharForCurrentCulture() == ',' ? '.' : ',';
        }

        /// <summary>
        /// A pattern that matches any character a number in the current culture may not hold.
        /// </summary>
        public static string GetValidCharsForCurrentCulture()
        {
            return "[^0-9\\-" + Regex.Escape(GetDecimalCharForCurrentCulture().ToString()) + "]";
        }

        #endregion

        /// <summary>
        /// Asks whether to leave the app (back pressed on a top page) and closes it on yes.
        /// </summary>
        public static async void OnAlertYesNoClicked(object sender, EventArgs e)
        {
            if (await UserDialogs.Instance.ConfirmAsync(LocalisedString.TXT_ExitNote, string.Empty, LocalisedString.TXT_YES_CAMEL_CASE, LocalisedString.TXT_NO_CAMEL_CASE))
            {
                DependencyService.Get<IPlatformFunctions>()?.CloseApp();
            }
        }
    }
}
