namespace SmartKeyPad.BusinessLayer.ServiceLayer
{
    /// <summary>
    /// The phone's Wi-Fi: the current access point and its settings page.
    /// </summary>
    public interface IWifiSettings
    {
        event AccessPointEventDelegate accessPointIdentified;

        void GetControlOnWifiSettings();

        string GetCurrentAccessPointName();
    }
}
