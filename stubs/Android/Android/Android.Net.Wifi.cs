// Stand-in for the android.net.wifi types of Mono.Android that the app calls. The phone is on the
// Wi-Fi named by $SMARTKEYPAD_SSID (default "AndroidWifi", the name an Android emulator's Wi-Fi
// has); as on Android, the name comes in double quotes.
namespace Android.Net.Wifi
{
    public class WifiInfo : Java.Lang.Object
    {
        public string SSID
        {
            get
            {
                string ssid = System.Environment.GetEnvironmentVariable("SMARTKEYPAD_SSID");
                return "\"" + (string.IsNullOrEmpty(ssid) ? "AndroidWifi" : ssid) + "\"";
            }
        }

        public string BSSID
        {
            get
            {
                return "02:00:00:00:00:00";
            }
        }
    }

    public enum WifiMode
    {
        FullHighPerf = 3
    }

    public class WifiManager : Java.Lang.Object
    {
        public WifiLock CreateWifiLock(WifiMode lockType, string tag)
        {
            return new WifiLock();
        }

        public WifiInfo ConnectionInfo
        {
            get
            {
                return new WifiInfo();
            }
        }

        /// <summary>
        /// The stand-in phone's Wi-Fi never sleeps, so holding the lock changes nothing.
        /// </summary>
        public class WifiLock : Java.Lang.Object
        {
            public void Acquire()
            {
            }

            public void Release()
            {
            }
        }
    }
}
