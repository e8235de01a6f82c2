/*
 * Holds at most one Wi-Fi lock at a time in an instance field and passes reachability checks on to
 * NetworkUtils.
 */
using System.Threading.Tasks;
using Android.Content;
using Android.Net.Wifi;
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Droid.Services;
using SmartKeyPad.Droid.UpdatePackage.Utils;
using Xamarin.Forms;

[assembly: Dependency(typeof(NetworkUtilityService))]
namespace SmartKeyPad.Droid.Services
{
    /// <summary>
    /// Keeps the Wi-Fi awake while a drive is connected, and checks the package server.
    /// </summary>
    public class NetworkUtilityService : INetworkUtility
    {
        private WifiManager.WifiLock wifiLock;

        public void AcquireWifiLock()
        {
            // A second acquire while a lock is held does nothing, so one release undoes any number
            // of acquires.
            if (wifiLock == null)
            {
                var wifiManager = (WifiManager)Android.App.Application.Context.GetSystemService(Context.WifiService);
                // FullHighPerf asks the radio to stay at full performance; the tag names the lock
                // in system diagnostics.
                wifiLock = wifiManager.CreateWifiLock(WifiMode.FullHighPerf, "SmartKeyPad");
                wifiLock.Acquire();
            }
        }

        public void ReleaseWifiLock()
        {
            wifiLock?.Release();
            // Clearing the field lets the next acquire create a fresh lock; releasing with no lock
            // held does nothing.
            wifiLock = null;
        }

        public Task<bool> IsRemoteHostReachable(string url)
        {
            return NetworkUtils.IsWebsiteReachable(url);
        }
    }
}
