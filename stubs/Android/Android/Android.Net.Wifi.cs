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

    public class WifiManager : Java.Lang.Object
    {
        public WifiInfo ConnectionInfo
        {
            get
            {
                return new WifiInfo();
            }
        }
    }
}
