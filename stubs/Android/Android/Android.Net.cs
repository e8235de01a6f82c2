// Stand-in for the android.net types of Mono.Android that the app calls. The phone is on Wi-Fi: a
// request for a Wi-Fi network is answered with the capabilities of the Wi-Fi it is on.
using System;
using Android.Net.Wifi;
using Android.OS;

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly string text;
        private readonly System.Uri uri;

        private Uri(string text)
        {
            this.text = text;
            uri = new System.Uri(text, UriKind.RelativeOrAbsolute);
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public string Scheme
        {
            get
            {
                return uri.IsAbsoluteUri ? uri.Scheme : null;
            }
        }

        /// <summary>
        /// The decoded path.
        /// </summary>
        public string Path
        {
            get
            {
                return System.Uri.UnescapeDataString(uri.IsAbsoluteUri ? uri.AbsolutePath : text);
            }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public enum TransportType
    {
        Wifi = 1
    }

    public class Network : Java.Lang.Object
    {
    }

    public class NetworkCapabilities : Java.Lang.Object
    {
        public Java.Lang.Object TransportInfo { get; internal set; }
    }

    public class NetworkRequest : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            public Builder AddTransportType(TransportType transportType)
            {
                return this;
            }

            public NetworkRequest Build()
            {
                return new NetworkRequest();
            }
        }
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        public void RequestNetwork(NetworkRequest request, NetworkCallback networkCallback)
        {
            // Only OnCapabilitiesChanged is called here, once and always with Wi-Fi, whatever the
            // request asked, while Android calls OnAvailable before it and keeps reporting changes
            // until the callback is unregistered.
            new Handler(Looper.MainLooper).Post(() => networkCallback.OnCapabilitiesChanged(new Network(), new NetworkCapabilities { TransportInfo = new WifiInfo() }));
        }

        public class NetworkCallback : Java.Lang.Object
        {
            public NetworkCallback(int flags)
            {
            }

            public virtual void OnCapabilitiesChanged(Network network, NetworkCapabilities networkCapabilities)
            {
            }
        }
    }
}
