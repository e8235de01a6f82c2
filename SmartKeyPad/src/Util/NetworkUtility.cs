using System;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using SmartKeyPad.Common;
using Xamarin.Forms;

namespace SmartKeyPad.Util
{
    /// <summary>
    /// The phone's network state, and whether the package server answers. Changes are sent as
    /// NETWORK_CONNECTIVITY_CHANGED (connected or not), NETWORK_CONNECTIVITY_TYPE_CHANGED and
    /// NETWORK_CONNECTIVITY_TYPE_WIFI (Wi-Fi available or not).
    /// </summary>
    public class NetworkUtility
    {
        private static readonly Lazy<NetworkUtility> sharedInstance = new Lazy<NetworkUtility>(() => new NetworkUtility());

        private NetworkUtility()
        {
            CrossConnectivity.Current.ConnectivityChanged += onConnectivityChanged;
            CrossConnectivity.Current.ConnectivityTypeChanged += onConnectivityTypeChanged;
        }

        public static NetworkUtility SharedInstance => sharedInstance.Value;

        public bool IsWifiAvailable()
        {
            return CrossConnectivity.Current.IsConnected && CrossConnectivity.Current.ConnectionTypes.Contains(ConnectionType.WiFi);
        }

        public bool IsInternateAvailable()
        {
            return CrossConnectivity.Current.IsConnected;
        }

        /// <summary>
        /// Whether the host of the package server set in Settings answers.
        /// </summary>
        public Task<bool> IsHostReachable()
        {
            return IsLanrovelPackageServerReachable();
        }

        /// <summary>
        /// Whether the package server set in Settings accepts a connection on its port.
        /// </summary>
        public async Task<bool> IsLanrovelPackageServerReachable()
        {
            if (!IsInternateAvailable() || !Uri.TryCreate(AppPreferencesData.PackageServerAddress, UriKind.Absolute, out Uri server))
            {
                return false;
            }
            return await CrossConnectivity.Current.IsRemoteReachable(server.Host, server.Port);
        }

        private void onConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            MessagingCenter.Send(this, AppConstants.EVENT_NOTIFIER_NETWORK_CONNECTIVITY_CHANGED, e.IsConnected);
        }

        private void onConnectivityTypeChanged(object sender, ConnectivityTypeChangedEventArgs e)
        {
            MessagingCenter.Send(this, AppConstants.EVENT_NOTIFIER_NETWORK_CONNECTIVITY_TYPE_CHANGED);
            MessagingCenter.Send(this, "NETWORK_CONNECTIVITY_TYPE_WIFI", IsWifiAvailable());
        }
    }
}
