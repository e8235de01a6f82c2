/*
 * Builds a page showing a localized download-error message above a list whose rows come from
 * SettingOption items filled once at construction. The constructor loads the XAML, applies shared
 * iOS padding, then fills the list, so the named controls exist before initData uses them.
 */
using System.Collections.ObjectModel;
using SmartKeyPad.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DownloadErrorDialogPage : ContentPage
    {

        public DownloadErrorDialogPage()
        {
            InitializeComponent();

            // Only iOS gets the padding from ApplicationUtility; other platforms keep the page
            // default.
            if (Device.RuntimePlatform == Device.iOS)
            {
                Padding = ApplicationUtility.PaddingMargin;
            }
            initData();
        }

        /// <summary>
        /// Row model for the list; its auto-properties raise no change notification, so edits after
        /// binding do not reach the view.
        /// </summary>
        public class SettingOption
        {
            public string labelHighlighted { get; set; }
            public string labelInfo { get; set; }
            public string imageIcon { get; set; }
            public bool isOptionCell { get; set; }
            public bool isEntryTextVisible { get; set; }
            public string placeHolderText { get; set; }
            public bool isCustomSeperatorVisible { get; set; }
        }

        ObservableCollection<SettingOption> options { get; set; }

        void initData()
        {
            infoLabel.Text = LocalisedString.TXT_DOWONLOAD_ERROR;
            // ItemsSource is assigned only after the five rows are added, so the list receives
            // them together.
            options = new ObservableCollection<SettingOption>();

            options.Add(new SettingOption() { labelHighlighted = LocalisedString.TXT_ERROR_DETAILS, isOptionCell = true });
            options.Add(new SettingOption() { labelHighlighted = LocalisedString.TXT_ERROR_DETAILS, isOptionCell = true });
            options.Add(new SettingOption() { labelHighlighted = LocalisedString.TXT_ERROR_DETAILS, isOptionCell = true });
            options.Add(new SettingOption() { labelHighlighted = LocalisedString.TXT_ERROR_DETAILS, isOptionCell = true });
            options.Add(new SettingOption() { labelHighlighted = LocalisedString.TXT_ERROR_DETAILS, isOptionCell = true });

            listViewDownloadErrors.ItemsSource = options;
        }


    }
}
