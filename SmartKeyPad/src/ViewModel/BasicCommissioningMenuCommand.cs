/*
 * Shows the side menu from the commissioning wizard by setting ApplicationUtility flags.
 * CanExecute is always true, and CanExecuteChanged is never raised.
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
    /// Opens the burger menu from the commissioning wizard.
    /// </summary>
    public class BasicCommissioningMenuCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // Resetting an open menu to false first makes the final assignment always go from
            // false to true.
            if (ApplicationUtility.IsPresented)
            {
                ApplicationUtility.IsPresented = false;
            }
            ApplicationUtility.IsMenuClicked = true;
            ApplicationUtility.IsPresented = true;
        }
    }
}
