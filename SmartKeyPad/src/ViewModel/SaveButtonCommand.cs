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
    /// Saves the commissioned parameters in the drive's memory at the end of the wizard; Next and
    /// Back stay disabled meanwhile. The result goes back in the Result passed as parameter.
    /// </summary>
    public class SaveButtonCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            MessagingCenter.Send(this, "Disable Next");
            MessagingCenter.Send(this, "Disable Back");
            bool isSuccessful = CommissioningResetDeviceService.FunctionSave();
            if (parameter is CommissioningEndViewModel.Result result)
            {
                result.IsSaveParametersSuccessful = isSuccessful;
            }
            MessagingCenter.Send(this, "Enable Next");
            MessagingCenter.Send(this, "Enable Back");
        }
    }
}
