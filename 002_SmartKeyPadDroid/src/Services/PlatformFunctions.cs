using Android.App;
using Android.Content;
using Android.Net;
using Android.Net.Wifi;
using Java.Util.Jar;
using SmartKeyPad.BusinessLayer.ServiceLayer;

namespace SmartKeyPad.Droid.Services
{
    [Android.Runtime.Preserve]
    internal class PlatformFunctions : IPlatformFunctions
    {
        /// <summary>
        /// Finishes the main activity, which closes the visible app.
        /// </summary>
        public void CloseApp()
        {
            ((Activity)MainActivity.Instance).Finish();
        }
    }
}
