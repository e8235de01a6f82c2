/*
 * Shows a carousel whose items come from the bound DiagnosisViewModel's View, with the view
 * model's Position property mirrored onto the carousel. The page hides its navigation bar and
 * passes the hardware back button to CommonUtility.OnAlertYesNoClicked.
 */
using SmartKeyPad.Utility;
using SmartKeyPad.UI;
using System;
using SmartKeyPad.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SmartKeyPad.Util;

namespace SmartKeyPad.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DiagnosisPage : ContentPage
    {
        public DiagnosisPage()
        {
            try
            {
                InitializeComponent();

                // Only on iOS does the page take the shared padding from ApplicationUtility.
                if (Xamarin.Forms.Device.RuntimePlatform == Device.iOS)
                {
                    this.Padding = ApplicationUtility.PaddingMargin;
                }

                NavigationPage.SetHasNavigationBar(this, false);
            }catch(Exception ex)
            {
                // Setup failures are logged, preferring the inner exception, instead of being
                // thrown.
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, (ex.InnerException ?? ex).ToString());
            }
        }

        private void DiagnosisViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only Position changes are mirrored; other notifications are ignored.
            if(e.PropertyName == "Position")
            {
                CarouselViews.Position = (BindingContext as DiagnosisViewModel).Position;
            }
        }
        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(()=> {
                CommonUtility.OnAlertYesNoClicked(null, null);
            });
            // Returning true stops the default back navigation.
            return true;
        }
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            (this.BindingContext as DiagnosisViewModel).PropertyChanged += DiagnosisViewModel_PropertyChanged;
            this.CarouselViews.ItemsSource = (this.BindingContext as DiagnosisViewModel).View;

        }
    }
}
