// Stand-in for the Xam.Plugin.Connectivity library (not served by the package registry): the
// members the app's NetworkUtility calls, read from this machine's own network interfaces. An
// interface that is up (loopback included) stands for the phone's Wi-Fi.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    /// <summary>
    /// This stub declares only WiFi and Other, while the plugin's ConnectionType also has Cellular,
    /// Desktop, Wimax and Bluetooth.
    /// </summary>
    public enum ConnectionType
    {
        WiFi,
        Other
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }

    public class ConnectivityTypeChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }

        public IEnumerable<ConnectionType> ConnectionTypes { get; set; }
    }

    public interface IConnectivity
    {
        bool IsConnected { get; }

        IEnumerable<ConnectionType> ConnectionTypes { get; }

        Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000);

        event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        event EventHandler<ConnectivityTypeChangedEventArgs> ConnectivityTypeChanged;
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        private static readonly Lazy<IConnectivity> current = new Lazy<IConnectivity>(() => new MachineConnectivity());

        public static IConnectivity Current => current.Value;
    }

    internal class MachineConnectivity : IConnectivity
    {
        private bool wasConnected;

        public MachineConnectivity()
        {
            wasConnected = IsConnected;
            NetworkChange.NetworkAddressChanged += (sender, e) => onNetworkChanged();
            NetworkChange.NetworkAvailabilityChanged += (sender, e) => onNetworkChanged();
        }

        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        public event EventHandler<ConnectivityTypeChangedEventArgs> ConnectivityTypeChanged;

        public bool IsConnected => NetworkInterface.GetAllNetworkInterfaces().Any(isUp);

        /// <summary>
        /// Reports WiFi whenever any interface is up, loopback included, whereas the plugin reports
        /// the kind of link actually in use.
        /// </summary>
        public IEnumerable<ConnectionType> ConnectionTypes => IsConnected ? new[] { ConnectionType.WiFi } : new ConnectionType[0];

        public async Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    Task connect = client.ConnectAsync(host, port);
                    return await Task.WhenAny(connect, Task.Delay(msTimeout)) == connect && client.Connected;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool isUp(NetworkInterface networkInterface)
        {
            return networkInterface.OperationalStatus == OperationalStatus.Up
                || networkInterface.NetworkInterfaceType == NetworkInterfaceType.Loopback;
        }

        private void onNetworkChanged()
        {
            bool connected = IsConnected;
            if (connected != wasConnected)
            {
                wasConnected = connected;
                ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = connected });
                ConnectivityTypeChanged?.Invoke(this, new ConnectivityTypeChangedEventArgs { IsConnected = connected, ConnectionTypes = ConnectionTypes });
            }
        }
    }
}
