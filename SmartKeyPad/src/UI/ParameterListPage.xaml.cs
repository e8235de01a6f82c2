/*
 * Hosts a parameter list in one of two modes. The parameterless constructor binds a group view
 * model and focuses the search entry when that view model sends "Display Keypad". The data
 * constructor binds a sub-group view model filled from a two-item list. Only group mode takes over
 * the hardware back button, showing a yes/no prompt instead.
 */
using SmartKeyPad.Utility;
using SmartKeyPad.Util;
using SmartKeyPad.ViewModel;
using System.Collections.Generic;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SmartKeyPad.Model.Parser;

namespace SmartKeyPad.UI
{

    public partial class ParameterListPage : ContentPage
    {
		private ParameterListGroupViewModel viewModel;

		private ParameterGroupViewModel parameterGroupListModel;
        public ParameterListPage()
        {
            InitializeComponent();
			if(Device.RuntimePlatform == Device.iOS)
				Padding = ApplicationUtility.PaddingMargin;

            NavigationPage.SetHasNavigationBar(this, false);
			viewModel = new ParameterListGroupViewModel(Navigation);
			BindingContext = viewModel;
			// The handler is registered under this page and the exact message name, so a sender
			// must use the same string and sender type.
			MessagingCenter.Subscribe<ParameterListGroupViewModel>(this, "Display Keypad", (obj) =>
			{
				EntrySearch.Focus();
			});
		}

		public ParameterListPage(object data)
		{	
			InitializeComponent();
			if (Device.RuntimePlatform == Device.iOS)
				Padding = ApplicationUtility.PaddingMargin;

			NavigationPage.SetHasNavigationBar(this, false);

            ParameterListSubGroupViewModel selectedGroup = new ParameterListSubGroupViewModel(Navigation);
            var dataList = data as List<object>;
            // Expects [index string, SubMenu]. Any other shape leaves the sub-group view model
            // unset.
            if (dataList != null && dataList.Count == 2 && dataList[0] is string && dataList[1] is SubMenu)
			{
				selectedGroup.SelectedGroupIndex = dataList[0].ToString();
				selectedGroup.SubMenu = (SubMenu)dataList[1];
			}
            BindingContext = selectedGroup;
		}


		private void searchClicked(object sender, System.EventArgs ea)
        {
           
		}

		protected override bool OnBackButtonPressed()
		{
			// This is an exact type match, so a subclass of the group view model falls to the
			// false branch. Returning true cancels the default back navigation, and false lets the
			// page pop.
			if (BindingContext.GetType() == typeof(ParameterListGroupViewModel)) {
                Device.BeginInvokeOnMainThread(() =>
                {
                    CommonUtility.OnAlertYesNoClicked(null,null);
                });
              return true;
			}
            else
            {
				return false;
            }
		}

	}
}
