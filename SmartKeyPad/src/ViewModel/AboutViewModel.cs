/*
 * View model for a modal About page that shows the app version, opens a localised web link and
 * goes back by popping the modal. A hidden tap counter reveals a diagnostic panel on the seventh
 * tap. That panel shows the platform version code and the package names from the file handler
 * service, and the image is resized to fit. Every bindable property goes through ChangeAndNotify,
 * so bound views update when a value is set.
 */
using System;
using System.Text;
using System.Windows.Input;
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Model;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SmartKeyPad.ViewModel
{
    public class AboutViewModel : SmartKeyPadBaseModel
    {
        string versionText;
        string errorHintsAndPackagesText;
        /// <summary>
        /// Counts taps and is never reset, so the panel opens only when the count reaches exactly
        /// 7. The byte cast wraps 255 + 1 to 0, so the panel would open again on tap 263 (256 + 7).
        /// </summary>
        byte taps;
        bool packageListVisibility;
        INavigation navigation;
        /// <summary>
        /// The image keeps 270 by 270 until the seventh tap shrinks it to make room for the panel.
        /// </summary>
        int heightRequest = 270; // default image size
        int widthRequest = 270; // default image size
        int previoustap = -1;
        bool labelVisibility=true;
        public string VersionText
        {
            get => versionText;
            set
            {
                ChangeAndNotify(ref versionText, value);
            }
        }
        public bool LabelVisibility
        {
            get => labelVisibility;
            set
            {
                ChangeAndNotify(ref labelVisibility, value);
            }
        }
        public string ErrorHintsAndPackagesText
        {
            get => errorHintsAndPackagesText;
            set
            {
                ChangeAndNotify(ref errorHintsAndPackagesText, value);
            }
        }
        public ICommand WeblinkCommand { private set; get; }
        public ICommand BackCommand { private set; get; }
        public ICommand TapCommand { private set; get; }
        public bool PackageListVisibility
        {
            get => packageListVisibility;
            set
            {
                ChangeAndNotify(ref packageListVisibility, value);
            }
        }
        public int ImageHeightRequest { 
            get=> heightRequest;
            set
            {
                ChangeAndNotify(ref heightRequest, value);
            }
        }
        public int ImageWidthRequest
        {
            get => widthRequest;
            set
            {
                ChangeAndNotify(ref widthRequest, value);
            }
        }

        public AboutViewModel(INavigation navigation)
        {
            this.navigation = navigation;
            // Needs an IPlatformApiDetails implementation registered with DependencyService; the
            // text reads "V " followed by whatever GetVersion returns.
            VersionText = "V " + DependencyService.Get<IPlatformApiDetails>().GetVersion();
            WeblinkCommand = new Command(OnWebLink);
            BackCommand = new Command(OnBack);
            TapCommand = new Command(OnTap);
        }

        private void OnTap()
        {
            taps = (byte)(taps + 1);
            if (taps == 7)
            {
                // A page wider than tall, for example 800 by 400, counts as landscape: the image
                // drops to 67 and the label is hidden so the panel fits. Otherwise the image is
                // 135 and the label stays visible.
                if(Application.Current.MainPage.Height < Application.Current.MainPage.Width)
                {
                    LabelVisibility = false;
                    ImageHeightRequest = 67;
                    ImageWidthRequest = 67;
                }
                else
                {
                    LabelVisibility = true;
                    ImageHeightRequest = 135;
                    ImageWidthRequest = 135;
                }
                
                // Must be set before On7TimesTap, which builds the panel text only while
                // PackageListVisibility is true.
                PackageListVisibility = true;
                On7TimesTap();
            }
        }

        private void On7TimesTap()
        {
            if (PackageListVisibility)
            {
                StringBuilder errorBuilder = new StringBuilder();
                long VersionCode = 0;
                VersionCode = DependencyService.Get<IPlatformApiDetails>().GetVersionCode();
                // A version code of 0 is left out, so the panel then shows only the package names.
                if (VersionCode != 0)
                {
                    errorBuilder.Append("VERSION CODE\n");
                    errorBuilder.Append(VersionCode);
                    errorBuilder.Append("\n");
                }
                StringBuilder packageBuilder = new StringBuilder();
                packageBuilder.Append(DependencyService.Get<IFileHandlerService>().GetLpKnamesFromLocationStrings());

                // For version code 42 the text begins "VERSION CODE\n42\n" and the package names
                // follow directly after it.
                ErrorHintsAndPackagesText = errorBuilder.ToString() + packageBuilder.ToString();
            }
        }

        private void OnBack()
        {
            // The pop is not awaited, so the command returns before the modal has closed.
            navigation.PopModalAsync();
        }
        private async void OnWebLink()
        {
            // TryOpenAsync returns whether the link could be opened; that result is ignored here,
            // so nothing is shown if it fails.
            await Launcher.TryOpenAsync(LocalisedString.TXT_WEBLINK);
        }
    }
}
