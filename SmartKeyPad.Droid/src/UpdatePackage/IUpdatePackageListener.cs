/*
 * Callbacks that report whether a package update finished or failed.
 */
namespace SmartKeyPad.Droid.UpdatePackage
{
    using global::Android.Content;

    public interface IUpdatePackageListener
    {
        void OnPackageUpdateFinished();

        void OnPackageUpdateFailed();

        
    }
}
