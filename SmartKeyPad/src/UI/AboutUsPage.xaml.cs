/*
 * Sets up an about page that applies shared padding on iOS, binds to an AboutViewModel built with
 * the page's Navigation, and hides the navigation bar. Each time the page's Height property
 * changes, it compares the main page's height and width to choose landscape or portrait. It then
 * sets the image size, label visibility and margins depending on whether the view model's package
 * list is shown.
 */
using System.ComponentModel;
using SmartKeyPad.Utility;
using SmartKeyPad.ViewModel;
using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    public partial class AboutUsPage : ContentPage
    {
        public AboutUsPage()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == "iOS")
            {
                Padding = ApplicationUtility.PaddingMargin;
            }
            this.BindingContext = new AboutViewModel(this.Navigation);

            // Layout is re-applied from the PropertyChanged handler, so sizes follow size changes
            // such as rotation.
            this.PropertyChanged += AboutUsPage_PropertyChanged;

            NavigationPage.SetHasNavigationBar(this, false);

        }

        private void AboutUsPage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {           
            // Only Height changes trigger the relayout; other property changes are ignored.
            if (e.PropertyName == "Height")
            {
                // Orientation is read from the main page, not this page: height less than width
                // counts as landscape, so a square window falls to portrait.
                if (Application.Current.MainPage.Height < Application.Current.MainPage.Width)
                {                   
                    var landscapeViewModel = BindingContext as AboutViewModel;

                    if (landscapeViewModel.PackageListVisibility)
                    {                       
                        landscapeViewModel.LabelVisibility=false;
                        // With the package list shown in landscape, labels hide and the image
                        // shrinks to 67, about half of 135.
                        landscapeViewModel.ImageHeightRequest = 67;
                        landscapeViewModel.ImageWidthRequest = 67;
                        LabelAppName.Margin = new Thickness(0, 12.5, 0, 0);
                        LabelVersion.Margin = new Thickness(0, 5, 0, 0);
                        imgStackLayout.Margin = new Thickness(0, 12.5, 0, 0);
                        // TapCommand runs with the page as its parameter, after the sizes and
                        // margins above are set.
                        landscapeViewModel.TapCommand.Execute(sender);
                    }                    
                    else
                    {
                        // Landscape without the package list uses 135, the same size as portrait
                        // with the list shown.
                        landscapeViewModel.LabelVisibility=true;
                        landscapeViewModel.ImageHeightRequest = 135;
                        landscapeViewModel.ImageWidthRequest = 135;
                        LabelAppName.Margin = new Thickness(0, 25, 0, 0);
                        LabelVersion.Margin = new Thickness(0, 5, 0, 0);
                        imgStackLayout.Margin = new Thickness(0, 25, 0, 0);
                    }
                }
                else
                {
                    var portraitViewModel = BindingContext as AboutViewModel;

                    if (portraitViewModel.PackageListVisibility)
                    {
                        portraitViewModel.LabelVisibility = true;
                        portraitViewModel.ImageHeightRequest = 135;
                        portraitViewModel.ImageWidthRequest = 135;
                        LabelAppName.Margin = new Thickness(0, 25, 0, 0);
                        imgStackLayout.Margin = new Thickness(0, 25, 0, 0);
                        LabelVersion.Margin = new Thickness(0, 10, 0, 0);
                    }
                    else
                    {
                        portraitViewModel.LabelVisibility = true;
                        // Portrait without the list gives the largest image, 270, double the 135
                        // used when the list is shown, with margins of 50 instead of 25.
                        portraitViewModel.ImageHeightRequest = 270;
                        portraitViewModel.ImageWidthRequest = 270;
                        LabelAppName.Margin = new Thickness(0, 50, 0, 0);
                        imgStackLayout.Margin = new Thickness(0, 50, 0, 0);
                        LabelVersion.Margin = new Thickness(0, 10, 0, 0);
                    }
                }
            }
        }
    }
}
