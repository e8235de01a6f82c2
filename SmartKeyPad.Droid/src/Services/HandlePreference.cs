/*
 * Maps two update settings onto PrefUtils keys and reads or writes storage on each access, with no
 * cached copy, so a value set here is what later readers such as the background worker see.
 */
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Droid.Services;
using SmartKeyPad.Droid.UpdatePackage.Utils;
using SmartKeyPad.ViewModel;
using Xamarin.Forms;

[assembly: Dependency(typeof(HandlePreference))]
namespace SmartKeyPad.Droid.Services
{
    /// <summary>
    /// The package server and update mode that the Android package updater uses, kept in the
    /// shared preferences.
    /// </summary>
    public class HandlePreference : IHandlePreference
    {
        public string PackageServerAddress
        {
            get
            {
                // Null when no server address was ever saved.
                return PrefUtils.GetString("UsedPackageServer");
            }
            set
            {
                PrefUtils.SaveString("UsedPackageServer", value);
            }
        }

        public UpdateOfPackage UpdatePackageType
        {
            get
            {
                // The mode is stored as its int value, so a mode never saved reads back as the
                // enum value numbered zero.
                return (UpdateOfPackage)PrefUtils.GetInteger("UpdatePackageType");
            }
            set
            {
                PrefUtils.SaveInteger("UpdatePackageType", (int)value);
            }
        }
    }
}
