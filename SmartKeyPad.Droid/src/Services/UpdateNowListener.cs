using System;
using System.Globalization;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Lanrovel.SmartKeyPad.Droid.UpdatePackage.Manager;
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Common;
using SmartKeyPad.Droid.Services;
using SmartKeyPad.Droid.UpdatePackage;
using SmartKeyPad.Droid.UpdatePackage.Utils;
using SmartKeyPad.Service;
using Xamarin.Forms;
using Application = Android.App.Application;

[assembly: Dependency(typeof(UpdateNowListener))]
namespace SmartKeyPad.Droid.Services
{
    /// <summary>
    /// Checks for and installs package updates on request (Settings, update of packages) with the
    /// Android package updater, off the main thread; the results come back on the main thread.
    /// </summary>
    public class UpdateNowListener : IUpdateNowListener
    {
        public void CheckForUpdate(ICheckForUpdateListener listener)
        {
            Task.Run(() =>
            {
                int checkResult = new UpdatePackageManager(Application.Context, DependencyService.Get<IHandlePreference>().PackageServerAddress).CheckForUpdate();
                Device.BeginInvokeOnMainThread(() => listener.OnUpdateCheck(checkResult));
            });
        }

        public void UpdateNow(ICheckForUpdateListener listener, int checkResult)
        {
            Task.Run(() => UpdatePackages(Application.Context, listener, checkResult));
        }

        /// <summary>
        /// Runs the update with the download receiver registered, since the downloads end by
        /// broadcast. The receiver unregisters itself once every download has ended; when nothing
        /// is downloaded it is unregistered here.
        /// </summary>
        public static void UpdatePackages(Context context, ICheckForUpdateListener listener, int checkResult)
        {
            var receiver = new UpdatePackageManager.DownloadCompleteReciever();
            context.RegisterReceiver(receiver, new IntentFilter(DownloadManager.ActionDownloadComplete));
            new UpdatePackageManager(context, DependencyService.Get<IHandlePreference>().PackageServerAddress).StartUpdatingPackages(new PackageUpdateListener(listener, checkResult));
            if (!AppPreferencesData.IsUpdateInProgress)
            {
                try
                {
                    context.UnregisterReceiver(receiver);
                }
                catch (ArgumentException)
                {
                    // The downloads have all ended and the receiver has unregistered itself.
                }
            }
        }

        /// <summary>
        /// Records the end of an update (time of the last update, no update in progress) and passes
        /// it on to the page that asked for it, if any.
        /// </summary>
        private class PackageUpdateListener : IUpdatePackageListener
        {
            private readonly ICheckForUpdateListener listener;
            private readonly int checkResult;

            public PackageUpdateListener(ICheckForUpdateListener listener, int checkResult)
            {
                this.listener = listener;
                this.checkResult = checkResult;
            }

            public void OnPackageUpdateFinished()
            {
                string lastUpdate = DateTime.Now.ToString("dddd, MMMM d, yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                PrefUtils.SaveString("LastPackageUpdateDateTime", lastUpdate);
                AppPreferencesData.IsUpdateInProgress = false;
                Device.BeginInvokeOnMainThread(() =>
                {
                    AppPreferencesData.LastUpdate = lastUpdate;
                    listener?.OnUpdatePackageFinished(checkResult);
                });
            }

            public void OnPackageUpdateFailed()
            {
                AppPreferencesData.IsUpdateInProgress = false;
                Device.BeginInvokeOnMainThread(() => listener?.OnUpdatePackageFailed());
            }
        }
    }
}
