/*
 * Code-behind for a XAML page that binds itself to a BurgerMenuViewModel built from its
 * Navigation, and on iOS only sets padding from ApplicationUtility.PaddingMargin, again on each
 * appearance.
 */
using SmartKeyPad.Utility;
using SmartKeyPad.ViewModel;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    public partial class BurgerMenuPage : ContentPage
    {
        BurgerMenuViewModel viewModel;
        public BurgerMenuPage()
        {
            InitializeComponent();
            
            if(Device.RuntimePlatform == "iOS")
            {
                Padding = ApplicationUtility.PaddingMargin;
                this.Appearing += Handle_Appearing;
            }

            if (Device.RuntimePlatform == "iOS")
            {
                // On iOS the view model is created and bound later, queued on the main thread, not
                // before the constructor returns.
                Device.BeginInvokeOnMainThread(() =>
                {
                    viewModel = new BurgerMenuViewModel(Navigation);
                    BindingContext = viewModel;
                });
            }
            else
            {
                viewModel = new BurgerMenuViewModel(Navigation);
                BindingContext = viewModel;
            }
        }

        /// <summary>
        /// Rereads PaddingMargin on every appearance.
        /// </summary>
        void Handle_Appearing(object sender, System.EventArgs e)
        {
            Padding = ApplicationUtility.PaddingMargin;
        }
    }
}
