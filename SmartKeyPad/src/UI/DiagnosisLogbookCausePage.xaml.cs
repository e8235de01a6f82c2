/*
 * Builds a Xamarin.Forms page with no navigation bar and, on iOS only, padding taken from
 * ApplicationUtility.PaddingMargin.
 */
using SmartKeyPad.Utility;
using SmartKeyPad.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DiagnosisLogbookCausePage :ContentPage
	{

        public DiagnosisLogbookCausePage(object data)
		{
			InitializeComponent ();

            if (Device.RuntimePlatform == Device.iOS)
            {
                this.Padding = ApplicationUtility.PaddingMargin;
            }

            // Only this constructor sets a binding context: a view model built from this page's
            // Navigation and the caller's data.
            this.BindingContext=new DiagnosisLogbookCauseViewModel(this.Navigation,data);

            NavigationPage.SetHasNavigationBar(this, false);

        }

        /// <summary>
        /// Leaves BindingContext unset, so bindings on this page have no source unless one is
        /// assigned later.
        /// </summary>
        public DiagnosisLogbookCausePage()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.iOS)
            {
                this.Padding = ApplicationUtility.PaddingMargin;
            }

            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
