/*
 * Lets shared code choose how the window reacts to the soft keyboard. AdjustResize shrinks the
 * activity window to fit above the keyboard, while AdjustNothing leaves the layout unchanged.
 */
using Android.Runtime;
using Android.Views;
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Droid.Utils;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.Dependency(typeof(SmartKeyPad.Droid.Services.WindowService))]
namespace SmartKeyPad.Droid.Services
{
    public class WindowService : IWindowService
    {
        public void SetSoftInputModel(bool isResize)
        {
            ((FormsAppCompatActivity)NativeAppUtility.ActivityContext).Window.SetSoftInputMode(isResize ? SoftInput.AdjustResize : SoftInput.AdjustNothing);
        }
    }
}
