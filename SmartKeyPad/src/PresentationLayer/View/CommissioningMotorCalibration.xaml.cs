/*
 * Builds a XAML-defined content view and sizes its activity indicator frame from the main page's
 * width.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SmartKeyPad.PresentationLayer.ViewModel;

namespace SmartKeyPad.PresentationLayer.View
{
    /// <summary>
    /// Class for CommissioningMotorCalibration
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommissioningMotorCalibration : ContentView
    {
        #region Objects
        CommissioningMotorCalibrationViewModel viewModel;
        #endregion

        #region Constructor
        public CommissioningMotorCalibration()
        {
            // Creates the XAML-named elements, so it must run before ActivityIndicatorFrame is
            // used.
            InitializeComponent();
            // MainPage must already exist; a 400-wide page gives 228.
            ActivityIndicatorFrame.WidthRequest = Application.Current.MainPage.Width * 0.57;
        }
        #endregion
    }
}
