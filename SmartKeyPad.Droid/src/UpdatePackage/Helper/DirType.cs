/*
 * Two directory kinds: TEMPORARY with value 0 and INTERNAL with value 1.
 */
namespace SmartKeyPad.Droid.UpdatePackage.Helper
{
    using global::Android.App;
    using global::Android.Content;
    using global::Android.Content.PM;
    using global::Android.OS;

    public enum DirType
    {
        TEMPORARY = 0,
        INTERNAL = 1
    };
}
