using Android.Widget;
using SmartKeyPad.Droid.Services;
using SmartKeyPad.Droid.Utils;
using SmartKeyPad.Service;
using Xamarin.Forms;

[assembly: Dependency(typeof(ToastService))]
namespace SmartKeyPad.Droid.Services
{
    public class ToastService : IToastService
    {
        /// <summary>
        /// Android offers two toast lengths: the long one is used for durations over two seconds.
        /// </summary>
        public void ShowCenteredToastMessage(string message, double duration)
        {
            Device.BeginInvokeOnMainThread(() =>
                Toast.MakeText(NativeAppUtility.ActivityContext, message, duration > 2000 ? ToastLength.Long : ToastLength.Short).Show());
        }
    }
}
