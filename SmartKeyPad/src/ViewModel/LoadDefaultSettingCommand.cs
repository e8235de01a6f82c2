using System;
using System.Windows.Input;
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Model;
using SmartKeyPad.PresentationLayer.ViewModel;
using SmartKeyPad.Utility;
using Xamarin.Forms;

namespace SmartKeyPad.ViewModel
{
    /// <summary>
    /// Loads the drive's default settings in the commissioning wizard: the controller is inhibited, the
    /// load runs to its end and the controller is enabled again. Next stays disabled meanwhile; the
    /// result goes back in the Result passed as parameter.
    /// </summary>
    public class LoadDefaultSettingCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            MessagingCenter.Send(this, "Disable Next");
            bool isSuccessful = CommissioningResetDeviceService.LoadDefaultSetting();
            if (parameter is Result result)
            {
                result.IsLoadDefaultSettingSuccessful = isSuccessful;
            }
            MessagingCenter.Send(this, "Enable Next");
        }
    }
}
