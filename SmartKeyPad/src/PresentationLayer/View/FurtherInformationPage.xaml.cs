/*
 * Sets up a Xamarin.Forms page: it pads itself on iOS, binds a view model given the page's
 * navigation, hides the navigation bar, and fills FurtherInfoDetails with HTML built from two
 * localised strings.
 */
using SmartKeyPad.PresentationLayer.ViewModel;
using SmartKeyPad.Utility;
using SmartKeyPad.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.PresentationLayer.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FurtherInformationPage : ContentPage
    {
        public FurtherInformationPage()
        {
            // Must run first, because it creates the XAML-named elements such as
            // FurtherInfoDetails that are used below.
            InitializeComponent();

            if (Device.RuntimePlatform == Device.iOS)
            {
                this.Padding = ApplicationUtility.PaddingMargin;
            }
            ///Setting Binding Context
            FurtherInformationViewModel furtherInformationViewModel = new FurtherInformationViewModel(this.Navigation);
            this.BindingContext = furtherInformationViewModel;
            NavigationPage.SetHasNavigationBar(this, false);


            // Each point gets its own list, with a line break between the two lists.
            FurtherInfoDetails.Text =
                "<ul>" +
                    "<li>&nbsp;" + LocalisedString.TXT_FURTHER_INFO_DETAILS_POINT1 + "</li>" +
                "</ul>" +
                "<br>" +
                "<ul>" +
                    "<li>&nbsp;" + LocalisedString.TXT_FURTHER_INFO_DETAILS_POINT2 + "</li>" +
                "</ul>";
        }
    }
}
