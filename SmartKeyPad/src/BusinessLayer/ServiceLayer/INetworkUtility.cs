using System.Threading.Tasks;

namespace SmartKeyPad.BusinessLayer.ServiceLayer
{
    /// <summary>
    /// The platform's network services: Wi-Fi lock and reachability of a host.
    /// </summary>
    public interface INetworkUtility
    {
        void AcquireWifiLock();

        void ReleaseWifiLock();

        Task<bool> IsRemoteHostReachable(string url);
    }
}
