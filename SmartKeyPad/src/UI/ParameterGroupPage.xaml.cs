/*
 * Sets up a page for a parameter group: it hides the navigation bar, pads the page on iOS, and
 * binds to a view model built from the data passed in; the search button focuses the search entry.
 */
using SmartKeyPad.Utility;
using SmartKeyPad.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParameterGroupPage : ContentPage
    {
        public ParameterGroupViewModel ViewModel;
        public ParameterGroupPage(object data)
        {
            InitializeComponent();
            if (Device.RuntimePlatform == "iOS")
            {
                Padding = ApplicationUtility.PaddingMargin;
            }
            NavigationPage.SetHasNavigationBar(this, false);
            // Data must be a four-item list of model, string, string and SubMenu in that order;
            // otherwise ViewModel stays null and the page binds to null.
            if (data is System.Collections.Generic.List<object> list && list.Count == 4 && list[0] is Model.ParameterGroupModel && list[1] is string && list[2] is string && list[3] is Model.Parser.SubMenu)
            {
                ViewModel = new ParameterGroupViewModel { ParameterGroupModel = (Model.ParameterGroupModel)list[0], SelectedGroupIndex = list[1].ToString(), SelectedSubGroupIndex = list[2].ToString(), SubMenu = (Model.Parser.SubMenu)list[3], Navigation = Navigation };
            }
            BindingContext = ViewModel;
        }

        void search_Clicked(object sender, System.EventArgs ea)
        {
            EntrySearch.Focus();
        }
    }
}
