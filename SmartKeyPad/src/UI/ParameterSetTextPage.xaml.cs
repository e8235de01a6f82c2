/*
 * A Xamarin.Forms page that binds to a view model built from the passed ParameterSetTextModel and,
 * on accept, returns focus to the value entry while the input is invalid.
 */
using System;
using SmartKeyPad.Model;
using SmartKeyPad.Utility;
using SmartKeyPad.ViewModel;
using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    public partial class ParameterSetTextPage : ContentPage
    {
        private ParameterSetTextViewModel viewModel;

        public ParameterSetTextPage(object dataModel)
        {
            InitializeComponent();

            // Only iOS gets the shared padding; other platforms keep the default.
            if (Device.RuntimePlatform == Device.iOS)
                Padding = ApplicationUtility.PaddingMargin;

            // Any other type of dataModel gives null, so no view model is created and the page
            // binds to null.
            var parameterSetTextModel = dataModel as ParameterSetTextModel;
            if (parameterSetTextModel != null)
            {
                viewModel = new ParameterSetTextViewModel(Navigation, parameterSetTextModel);
            }

            BindingContext = viewModel;
            NavigationPage.SetHasNavigationBar(this, false);
        }

        void onAcceptClicked(object sender, EventArgs e)
        {
            if (!viewModel.IsValid)
            {
                // The user is sent back to correct the value; when it is valid, this handler does
                // nothing more.
                valueTextEntry.Focus();
                return;
            }
        }
    }
}
