/*
 * Closes the app from shared code by finishing the activity held in MainActivity.Instance.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.Net.Wifi;
using SmartKeyPad.BusinessLayer.ServiceLayer;

[assembly: Xamarin.Forms.Dependency(typeof(SmartKeyPad.Droid.Services.PlatformFunctions))]
namespace SmartKeyPad.Droid.Services
{
    [Android.Runtime.Preserve]
    internal class PlatformFunctions : IPlatformFunctions
    {
        public void CloseApp()
        {
            ((Activity)MainActivity.Instance).Finish();
        }
    }
}
