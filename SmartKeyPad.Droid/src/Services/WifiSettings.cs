/*
 * Reports the current Wi-Fi access point name and opens the system Wi-Fi settings. On API level 31
 * and above, the name comes from a static field filled in by a network callback after
 * RegisterMethod has requested a Wi-Fi network, so RegisterMethod must run first or the name reads
 * as unknown. Below 31 the name is read directly from WifiManager.
 */
using System;
using Android.Content;
using Android.Net;
using Android.Net.Wifi;
using Java.Lang;
using SmartKeyPad.BusinessLayer.ServiceLayer;

[assembly: Xamarin.Forms.Dependency(typeof(SmartKeyPad.Droid.Services.WifiSettings))]
namespace SmartKeyPad.Droid.Services
{
    public class WifiSettings : IWifiSettings
    {
        public event AccessPointEventDelegate accessPointIdentified;
      
        /// <summary>
        /// Shared by every instance. The network callback writes it and GetCurrentAccessPointName
        /// reads it.
        /// </summary>
        private static string ssid;

        public void GetControlOnWifiSettings()
        {
            Intent intent = new Intent(Android.Provider.Settings.ActionWifiSettings);
            // Starting an activity from the application context needs NewTask, since there is no
            // calling activity's task to join.
            intent.AddFlags(ActivityFlags.NewTask);
            Android.App.Application.Context.StartActivity(intent);
        }

        /// <summary>
        /// Get CurrentAccessPointName based on android version
        /// </summary>
        /// <returns>Return Ap Name</returns>
        [Obsolete]
        public string GetCurrentAccessPointName()
        {
            if ((int)Android.OS.Build.VERSION.SdkInt >= 31)
            {
                if (ssid != null)
                {
                    // Android reports this placeholder when the SSID is not available to the app;
                    // it is turned into the localized unknown text.
                    if (ssid.Equals("<unknown ssid>"))
                    {
                        return LocalisedString.TXT_UNKNOWN;
                    }
                    return ssid;
                }
                return LocalisedString.TXT_UNKNOWN;
            }

            else
            {
                WifiManager wifiManager = (WifiManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.WifiService); ;
                if (wifiManager.ConnectionInfo.SSID.Equals("<unknown ssid>"))
                {
                    return LocalisedString.TXT_UNKNOWN;
                }
                return wifiManager.ConnectionInfo.SSID;


            }
        }

        public static void RegisterMethod()
        {
            if ((int)Android.OS.Build.VERSION.SdkInt >= 31)
            {
                NetworkRequest networkRequest = new NetworkRequest.Builder()
                    .AddTransportType(TransportType.Wifi)
                    .Build();
                var cm = Android.App.Application.Context.GetSystemService(Context.ConnectivityService) as Android.Net.ConnectivityManager;

                NetworkCallback networkCallback = new NetworkCallback(1);
                cm.RequestNetwork(networkRequest, networkCallback);
            }

        }

        class NetworkCallback : ConnectivityManager.NetworkCallback
        {
            public NetworkCallback(int flags) : base(flags)
            {

            }

            public override void OnCapabilitiesChanged(Network network, NetworkCapabilities networkCapabilities)
            {
                base.OnCapabilitiesChanged(network, networkCapabilities);
                var wifiInfo = (WifiInfo)networkCapabilities.TransportInfo;
                if (wifiInfo != null)
                {
                    // The SSID arrives in double quotes, which are trimmed, so a quoted Plant-AP
                    // is stored as Plant-AP.
                    ssid = wifiInfo.SSID.Trim('"');
                    var bssid = wifiInfo.BSSID;

                }
            }
        }

    }
}
