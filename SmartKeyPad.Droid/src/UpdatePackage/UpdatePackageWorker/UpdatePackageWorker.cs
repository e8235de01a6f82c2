using Android.Content;
using AndroidX.Work;
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Droid.Services;
using SmartKeyPad.UpdatePackageModels;
using SmartKeyPad.ViewModel;
using Xamarin.Forms;

namespace SmartKeyPad.Droid.UpdatePackage.UpdatePackageWorker
{
    /// <summary>
    /// The periodic background package update that MainActivity schedules with WorkManager. It
    /// leaves the packages alone while the user updates them by hand.
    /// </summary>
    public class UpdatePackageWorker : Worker
    {
        public UpdatePackageWorker(Context context, WorkerParameters workerParams) : base(context, workerParams)
        {
        }

        public override Result DoWork()
        {
            UpdateOfPackage updateType = DependencyService.Get<IHandlePreference>().UpdatePackageType;
            if (updateType != UpdateOfPackage.Manually && updateType != UpdateOfPackage.NotificationOnly)
            {
                UpdateNowListener.UpdatePackages(ApplicationContext, null, CheckResult.NewUpdates);
            }
            return Result.InvokeSuccess();
        }
    }
}
