/*
 * Routes i900 transfer, error reset and polling calls to the shared TransferService and
 * DriveService instances, and runs the periodic diagnosis refresh. A disconnect is a handshake
 * under syncObject. DisconnectDriveSync sets a flag and awaits an unstarted task. The next
 * CallBackScheduler call sees the flag, runs that task on its own thread to release the waiter,
 * and returns false instead of refreshing the UI.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SmartKeyPad.Model;
using SmartKeyPad.Model.Parser;
using static SmartKeyPad.PresentationLayer.Scheduler;
using SmartKeyPad.Service;
using SmartKeyPad.Util;
using SmartKeyPad.ViewModel;
using Xamarin.Forms;

namespace SmartKeyPad.BusinessLayer.ServiceLayer
{
    internal class i900DeviceManager : IDeviceManager
    {
        public async Task DownloadGDCFileIntoInverter(List<GDCFileParameter> writableParamSet){
            await TransferService.TransferServiceSharedInstance.DownloadGDCFileIntoInverteri900(writableParamSet);
        }
        public Task<bool> ResetError(){
            return DriveService.DriveServiceInstance.ResetErrori900();
        }

        public async Task UploadParametersFromDevice(Dictionary<string, object> attrIndexDictionary){
            await TransferService.TransferServiceSharedInstance.UploadParametersFromDevicei900(attrIndexDictionary);
        }

        public void StartPollingForType(PollingType type){
            DriveService.DriveServiceInstance.StartPollingForTypei900(type);
        }

        public void WaitForReadUIi900Stops()
        {
        }
        private static bool DoDisconnect = false;
        private Task SyncDriveDisconnectTask;
        private CallBackSchedulerStatus callBackSchedulerDeli900;
        private Object syncObject = new object();
        /// <summary>
        /// Returns true after each UI refresh and false on the pass that handles a disconnect.
        /// </summary>
        public bool CallBackScheduler()
        {
            lock (syncObject)
            {
                if (DoDisconnect)
                {
                    if (SyncDriveDisconnectTask != null)
                        DoDisconnect = false;
                    SyncDriveDisconnectTask?.RunSynchronously();
                    callBackSchedulerDeli900 = null;
                    return false;
                }

                Console.WriteLine("\n\nReadUI900");
                DriveService.DriveServiceInstance.readValuesAndUpdateDiagnosisUIi900();
                return true;
            }
        }

        /// <summary>
        /// The await completes only when a later CallBackScheduler call runs the task. Its body is
        /// empty, so running it just completes it.
        /// </summary>
        public async Task DisconnectDriveSync()
        {
            lock (syncObject)
            {
                SyncDriveDisconnectTask = new Task(WaitForReadUIi900Stops);
                DoDisconnect = true;
            }
            await SyncDriveDisconnectTask;
        }
    }
}
