/*
 * Declares the drive operations each family supplies: polling, error reset, sending writable
 * GDCFileParameter values into the inverter, uploading parameters, a scheduler callback and
 * disconnecting.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SmartKeyPad.Model;
using SmartKeyPad.Service;

namespace SmartKeyPad.BusinessLayer.ServiceLayer
{
    /// <summary>
    /// The drive operations that differ between the drive families.
    /// </summary>
    public interface IDeviceManager
    {
        void StartPollingForType(PollingType type);

        Task<bool> ResetError();

        Task DownloadGDCFileIntoInverter(List<GDCFileParameter> writableParamSet);

        Task UploadParametersFromDevice(Dictionary<string, object> attrIndexDictionary);

        bool CallBackScheduler();

        Task DisconnectDriveSync();
    }
}
