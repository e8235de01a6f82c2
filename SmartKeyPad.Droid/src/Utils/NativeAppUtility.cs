using Android.Content;

namespace SmartKeyPad.Droid.Utils
{
    /// <summary>
    /// Holds the running activity for the services that need an Android context.
    /// </summary>
    public static class NativeAppUtility
    {
        /// <summary>
        /// Set by MainActivity.OnCreate before the app is loaded.
        /// </summary>
        public static Context ActivityContext { get; set; }
    }
}
