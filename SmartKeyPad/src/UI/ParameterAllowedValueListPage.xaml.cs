/*
 * Shows a parameter's allowed values as radio buttons and passes the value the user checks to the
 * view model as its selected value. The view model is built only when the constructor receives a
 * ParameterAllowedValueListModel.
 */
using Xamarin.Forms;
using SmartKeyPad.ViewModel;
using SmartKeyPad.Model;
using SmartKeyPad.Utility;

namespace SmartKeyPad.UI
{
    public partial class ParameterAllowedValueListPage : ContentPage
    {
        #region Data Members
        private ParameterAllowedValueListViewModel viewModel;
        #endregion

        #region Constructors
        public ParameterAllowedValueListPage(object dataModel)
        {
            InitializeComponent();

            // Only iOS gets the shared application padding.
            if (Device.RuntimePlatform == Device.iOS)
            {
                this.Padding = ApplicationUtility.PaddingMargin;
            }

            NavigationPage.SetHasNavigationBar(this, false);

            if (dataModel is ParameterAllowedValueListModel)
            {
                viewModel = new ParameterAllowedValueListViewModel(Navigation, (ParameterAllowedValueListModel)dataModel);
            }

            this.BindingContext = viewModel;
        }
        #endregion

        #region Event Handler Methods for Radio Button 

        /// <summary>
        /// The event fires both for the button being checked and for the one being unchecked, so
        /// only the checked button is handled. That button's BindingContext is its list item.
        /// </summary>
        private void RadioButton_CheckedChanged(object sender, Xamarin.Forms.CheckedChangedEventArgs e)
        {
            if (((RadioButton)sender).IsChecked)
            {
                ParameterAllowedValueList selectedAllowedValueListModel = ((RadioButton)sender).BindingContext as ParameterAllowedValueList;

                // The reference check skips reassigning a value that is already selected.
                if (selectedAllowedValueListModel != viewModel.SelectedParameterValue)
                    viewModel.SelectedParameterValue = selectedAllowedValueListModel;
            }

        } 
        #endregion
    }
}
