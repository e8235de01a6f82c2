using Xamarin.Forms;
using System.Windows.Input;

namespace SmartKeyPad.ViewModel
{

    /// <summary>
    /// FurtherInformationViewModel inherited by ContentPage(FurtherInformation) class that gets all the required data to print in the View.
    /// </summary>
    public class FurtherInformationViewModel
    {
        public ICommand BackCommand { get; set; }
        INavigation navigation;
        public FurtherInformationViewModel(INavigation navigation)
        {
            this.navigation = navigation;
            this.BackCommand = new Command(OnBackImageTap);
        }

        /// <summary>
        /// Closes the modal page after tapping the Back image present in the Further information page.
        /// </summary>
        /// <param name="obj">Any object</param>
        private void OnBackImageTap(object obj)
        {
           // Returns without awaiting; the pop finishes after the command has returned.
           this.navigation.PopModalAsync();
        }
    }
}
