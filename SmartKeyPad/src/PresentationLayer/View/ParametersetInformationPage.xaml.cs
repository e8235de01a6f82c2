/*
 * Fills the page's information label with one HTML-formatted text that tells the user where saved
 * parameter sets are stored and how to transfer them. Two of the folders are built from the
 * storage location returned by the file handler service, and the other two are fixed Android
 * paths.
 */
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.PresentationLayer.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParametersetInformationPage : ContentPage
    {

        #region Konstruktoren

        public ParametersetInformationPage()
        {
            // Must run before ParameterSetInfo is used, because loading the XAML creates that
            // element.
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            var service = DependencyService.Get<IFileHandlerService>();
            string documentsPath = service.GetScopedStorageLocation();
            var filePathV18 = Path.Combine(documentsPath, "LanrovelSmartKeypad");
            var filePathV18Import = Path.Combine(documentsPath, "Imported");
            // Fixed external-storage paths, listed as given whatever the service returns.
            var localtion = "/storage/emulated/0/LanrovelSmartKeypad";
            var filePathV17 = "/storage/emulated/0/Download";
            // Each folder goes in its own bold list item, and the localised paragraphs are
            // separated by line breaks.
            ParameterSetInfo.Text = LocalisedString.TXT_SAVED_PARAMETERS_DELETED +
                                            "<br><br><br>" +
                                            LocalisedString.TXT_FOLDER_OF_SAVED_PARAMETERSET_V1_8 +
                                            "<br><b><ul><li>&nbsp;" + filePathV18 + "</li></ul></b>"
                                            + "<b><ul><li>&nbsp;" + filePathV18Import + "</li></ul></b>"
                                            + "<br><br>" +
                                            LocalisedString.TXT_FOLDER_OF_SAVED_PARAMETERSET_V1_7 +
                                            "<br><b><ul><li>&nbsp;" + localtion + "</li></ul></b>" +
                                            "<b><ul><li>&nbsp;" + filePathV17 + "</li></ul></b>" +
                                            "<br><br>" + LocalisedString.TXT_PARAMETERSET_TRANSFER_FILEMANAGER + "<br><br><br>" + LocalisedString.TXT_PARAMETERSET_TRANSFER_MAIL;
           
        }
        #endregion
    }
}
