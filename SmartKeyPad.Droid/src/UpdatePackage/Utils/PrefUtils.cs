using Android.Content;

namespace SmartKeyPad.Droid.UpdatePackage.Utils
{
    /// <summary>
    /// The app's default shared preferences, which the package updater keeps its state in.
    /// </summary>
    public static class PrefUtils
    {
        private static ISharedPreferences Preferences
        {
            get
            {
                Context context = Android.App.Application.Context;
                return context.GetSharedPreferences(context.PackageName + "_preferences", FileCreationMode.Private);
            }
        }

        /// <summary>
        /// Returns null when the key was never saved.
        /// </summary>
        public static string GetString(string key)
        {
            return Preferences.GetString(key, null);
        }

        public static bool GetBoolean(string key, bool defaultValue)
        {
            return Preferences.GetBoolean(key, defaultValue);
        }

        /// <summary>
        /// Returns 0 when the key was never saved.
        /// </summary>
        public static int GetInteger(string key)
        {
            return Preferences.GetInt(key, 0);
        }

        /// <summary>
        /// Saving null removes the key.
        /// </summary>
        public static void SaveString(string key, string value)
        {
            Preferences.Edit().PutString(key, value).Apply();
        }

        public static void SaveBoolean(string key, bool value)
        {
            Preferences.Edit().PutBoolean(key, value).Apply();
        }

        public static void SaveInteger(string key, int value)
        {
            Preferences.Edit().PutInt(key, value).Apply();
        }
    }
}
