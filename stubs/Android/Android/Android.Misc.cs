// Stand-in for the small Mono.Android types the app calls: permission names, framework resource
// ids, settings actions, text input types, Base64 and display metrics.
using System;
using System.Text;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string AccessWifiState = "android.permission.ACCESS_WIFI_STATE";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }

    /// <summary>
    /// Ids of the framework's own resources.
    /// </summary>
    public static class Resource
    {
        public static class Color
        {
            public const int Transparent = 0x0106000d;
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionWifiSettings = "android.settings.WIFI_SETTINGS";
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        ClassNumber = 0x2,
        NumberFlagSigned = 0x1000,
        NumberFlagDecimal = 0x2000
    }

    public class TextChangedEventArgs : EventArgs
    {
    }
}

namespace Android.Util
{
    [Flags]
    public enum Base64Flags
    {
        Default = 0
    }

    public static class Base64
    {
        /// <summary>
        /// As Android's default: lines of 76 characters, each ended by "\n".
        /// </summary>
        public static string EncodeToString(byte[] input, Base64Flags flags)
        {
            string encoded = Convert.ToBase64String(input);
            var lines = new StringBuilder();
            for (int start = 0; start < encoded.Length; start += 76)
            {
                lines.Append(encoded, start, Math.Min(76, encoded.Length - start)).Append('\n');
            }
            return lines.ToString();
        }
    }

    /// <summary>
    /// The screen of the stand-in phone: 1080 x 1920 pixels at density 3 (360 x 640).
    /// </summary>
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density
        {
            get
            {
                return 3f;
            }
        }
    }
}
