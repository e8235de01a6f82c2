/*
 * Calls StopLoadDefaultSetting synchronously between the "Disable Next" and "Enable Next"
 * messages, so the wizard's Next stays off until the call returns. The command is always
 * executable.
 */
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
    /// Stops a running load of the default settings.
    /// </summary>
    public class StopLoadDefaultSettingCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            MessagingCenter.Send(this, "Disable Next");
            CommissioningResetDeviceService.StopLoadDefaultSetting();
            MessagingCenter.Send(this, "Enable Next");
        }
    }
}
