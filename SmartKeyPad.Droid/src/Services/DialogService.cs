/*
 * Shows a two-button alert on the activity held by NativeAppUtility and reports the pressed button
 * to an optional callback.
 */
using Android.App;
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Droid.Services;
using SmartKeyPad.Droid.Utils;
using Xamarin.Forms;

[assembly: Dependency(typeof(DialogService))]
namespace SmartKeyPad.Droid.Services
{
    public class DialogService : IDialogService
    {
        /// <summary>
        /// A yes/no dialog; the callback learns which button was pressed.
        /// </summary>
        public void ShowAlertDialog(string title, string message, string yesText, string noText, bool isCancelable, IAlertDialogCallback callback)
        {
            // The dialog is built and shown on the main thread, and this method returns before it
            // appears, so the answer reaches the caller only through the callback.
            Device.BeginInvokeOnMainThread(() =>
            {
                AlertDialog alert = new AlertDialog.Builder(NativeAppUtility.ActivityContext).Create();
                // isCancelable governs only touches outside the dialog.
                alert.SetCanceledOnTouchOutside(isCancelable);
                alert.SetTitle(title);
                alert.SetMessage(message);
                // The first button reports true and the second false; with a null callback a press
                // just closes the dialog.
                alert.SetButton(yesText, (sender, e) => callback?.OnAlertDialogOptionSelection(true));
                alert.SetButton2(noText, (sender, e) => callback?.OnAlertDialogOptionSelection(false));
                alert.Show();
            });
        }
    }
}
