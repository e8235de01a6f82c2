/*
 * Forwards transfer, error-reset and polling requests to the shared TransferService and
 * DriveService instances, and coordinates a drive disconnect with a repeating scheduler callback.
 * DisconnectDriveSync creates an unstarted task and raises a flag under a lock. The next
 * CallBackScheduler call sees the flag, clears it, runs that task on its own thread and returns
 * false, which lets the awaiting disconnect finish. Otherwise each callback refreshes the
 * diagnosis values and returns true.
 */
using System;
using System.Threading.Tasks;
using SmartKeyPad.Model;
using SmartKeyPad.Service;

namespace SmartKeyPad.BusinessLayer.ServiceLayer
{
    class i500DeviceManager : IDeviceManager
    {
        /// <summary>
        /// Static, so a disconnect requested on one instance is seen by the callback of any
        /// instance. The task that callback runs, however, is that instance's own field.
        /// </summary>
        static bool DoDisconnect;
        private Task SyncDriveDisconnectTask;
        private PresentationLayer.Scheduler.CallBackSchedulerStatus callBackSchedulerDel;
        public async Task DownloadGDCFileIntoInverter(System.Collections.Generic.List<GDCFileParameter> writableParamSet)
        {
            await TransferService.TransferServiceSharedInstance.DownloadGDCFileIntoInverter(writableParamSet);
        }

        public Task<bool> ResetError()
        {
           return DriveService.DriveServiceInstance.ResetError();
        }

        public async Task UploadParametersFromDevice(System.Collections.Generic.Dictionary<string, object> attrIndexDictionary)
        {
            await TransferService.TransferServiceSharedInstance
                            .UploadParametersFromDevice(attrIndexDictionary);
        }

        public void StartPollingForType(PollingType type)
        {
            DriveService.DriveServiceInstance.StartPollingForType(type);
        }

       public void WaitForReadUIStops()
        {
        }

        public bool CallBackScheduler()
        {
            lock (syncObject)
            {
                try
                {
                    if (DoDisconnect)
                    {
                        DoDisconnect = false;
                        // Running the task here completes the await in DisconnectDriveSync. The
                        // null check covers the flag being set while this instance holds no task.
                        SyncDriveDisconnectTask?.RunSynchronously();
                        callBackSchedulerDel = null;
                        return false;
                    }
                    // Runs inside the lock, so a disconnect request made during a read waits for
                    // the read to finish before setting the flag.
                    DriveService.DriveServiceInstance.readValuesAndUpdateDiagnosisUI();
                    return true;
                }
                catch (Exception e)
                {
                    Console.WriteLine("Problem: {0}", e.Message);
                    Console.WriteLine("Problem: {0}", e.StackTrace);
                    // A failed read also returns false, the same result a disconnect gives.
                    return false;
                }
            }
        }

        /// <summary>
        /// DisconnectDrive By clicking Burger Menu Disconnect Button
        /// </summary>
        public async Task DisconnectDriveSync()
        {              
                // The task is never started here. It completes only when a later CallBackScheduler
                // call runs it, so if callbacks stop, this await never returns.
                Task disconnectTask = new Task(WaitForReadUIStops);
                lock (syncObject)
                {
                    SyncDriveDisconnectTask = disconnectTask;
                    DoDisconnect = true;
                }
                await disconnectTask;
           
        }
        private object syncObject = new object();
    }
}
