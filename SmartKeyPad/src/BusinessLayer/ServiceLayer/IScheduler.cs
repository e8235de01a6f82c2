using SmartKeyPad.PresentationLayer;

namespace SmartKeyPad.BusinessLayer.ServiceLayer
{
    /// <summary>
    /// Runs a task repeatedly or once until it reports that it is done.
    /// </summary>
    public interface IScheduler
    {
        void RunContinuous(Scheduler.CallBackSchedulerStatus SubmittingTask);

        void RunOnce(Scheduler.CallBackSchedulerStatus SubmittingTask);

        void StopScheduler(object Obj);
    }
}
