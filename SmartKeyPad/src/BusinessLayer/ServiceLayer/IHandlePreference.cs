using SmartKeyPad.ViewModel;

namespace SmartKeyPad.BusinessLayer.ServiceLayer
{
    /// <summary>
    /// The platform's copy of the update settings, used by its background updater.
    /// </summary>
    public interface IHandlePreference
    {
        string PackageServerAddress { get; set; }

        UpdateOfPackage UpdatePackageType { get; set; }
    }
}
