/*
 * Summary tab page of the diagnosis views: the constructor binds the given view model and marks
 * this tab as current. On every size change it sets the speedometer panel width by orientation
 * and, while the manual tray is visible, sizes the summary scroll view from the tray control's
 * height.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SmartKeyPad;

namespace SmartKeyPad.UI
{
    #region
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DiagnosisSummaryView : DiagnosisBaseView
    {
        public DiagnosisSummaryView(ViewModel.DiagnosisSummaryViewModel viewModel)
        {
            // Must run first, because it creates the named elements used below.
            InitializeComponent();
            this.BindingContext = viewModel;
            this.CurrentDiagnosisTabPage = DiagnosisTabPages.Summary;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Handle layout based on screen orientation
            if (width > height)
            {
                // Landscape layout
                StackLayoutSpeedometers.WidthRequest = 350;
            }
            else
            {
                // Portrait layout
                StackLayoutSpeedometers.WidthRequest = width;
            }

            if (this.userCntrlDiagnosisSummeryPage.IsManualTrayVisible == true)
            {
                if (this.userCntrlDiagnosisSummeryPage.IsManualTrayCollapsed == true)
                {
                    // Below 70 nothing is resized, including before first layout when Height is
                    // still -1.
                    if (this.userCntrlDiagnosisSummeryPage.Height >= 70)
                    {
                        // Example: control height 300, content 400 gives 400-250>0, so 250;
                        // content 200 gives a negative result, so 300.
                        if (((this.ScrollViewSummeryPage.ContentSize.Height) - (this.userCntrlDiagnosisSummeryPage.Height - 50)) > 0)
                        {
                            this.ScrollViewSummeryPage.HeightRequest = this.userCntrlDiagnosisSummeryPage.Height - 50;
                        }
                        else
                        {
                            this.ScrollViewSummeryPage.HeightRequest = this.userCntrlDiagnosisSummeryPage.Height;
                        }
                    }
                }
                else
                {
                    if (this.userCntrlDiagnosisSummeryPage.Height >= 70)
                    {
                        // Simplifies to control height minus 200, e.g. 600 gives 400.
                        double page_Height = this.ScrollViewSummeryPage.Height - (200 - (this.userCntrlDiagnosisSummeryPage.Height - this.ScrollViewSummeryPage.Height));
                        this.ScrollViewSummeryPage.HeightRequest = page_Height;

                    }
                }
            }
        }

        private async void Handle_OnManualControlButtonTapped()
        {
        }
    }
    #endregion
}
