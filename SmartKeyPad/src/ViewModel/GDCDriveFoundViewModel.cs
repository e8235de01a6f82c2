/*
 * Holds the discovered drives for the GDC drive-found screen and highlights the chosen one. A
 * usable SelectedDrive clears the tint of the previously highlighted row and tints its own row
 * with the BlueColor resource. Unlike DriveListViewModel, this selection empties the parent's
 * OpticalTrackingIcon. IsGDCFileSelected is a plain bound flag with no side effects.
 */
using SmartKeyPad.Model;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace SmartKeyPad.ViewModel
{
    public class GDCDriveFoundViewModel : SmartKeyPadBaseModel
    {
        private DriveModel selectedDrive = null;
        private ObservableCollection<DriveModel> discoveredDriveList = new ObservableCollection<DriveModel>();
        /// <summary>
        /// Index of the row currently tinted, or -1 before any selection. The next selection uses
        /// it to clear that row's tint.
        /// </summary>
        private int lastSelectedIndex = -1;
        private DriveDiscoveryViewModel driveDiscoveryViewModel;
        private string connectionPageHeader;
        private bool isGDCFileSelected = false;

        public GDCDriveFoundViewModel(DriveDiscoveryViewModel driveDiscoveryViewModel)
        {
            this.driveDiscoveryViewModel = driveDiscoveryViewModel;
        }

        /// <summary>
        /// Property used to show/hide GDC File Transfer screen
        /// </summary>
        public bool IsGDCFileSelected
        {
            get { return isGDCFileSelected; }
            set { ChangeAndNotify(ref isGDCFileSelected, value); }
        }


        /// <summary>
        /// Property that tells the detected drive list
        /// </summary>
        public ObservableCollection<DriveModel> DiscoveredDriveList
        {
            get { return discoveredDriveList; }
            set { ChangeAndNotify(ref discoveredDriveList, value); }
        }

        /// <summary>
        /// Property that tells the selected drive data
        /// </summary>
        public DriveModel SelectedDrive
        {
            get { return selectedDrive; }
            set
            {
                // Entries that are null, nameless or named as the unknown device are ignored, so
                // the previous selection and its highlight stay as they are.
                if (value != null && value.Name != null && !value.Name.Equals(LocalisedString.TXT_UNKNOWN_DEVICE))
                {
                    ChangeAndNotify(ref selectedDrive, value);
                    HandleGDCDriveSelection();
                }
            }
        }

        /// <summary>
        /// Property that tells the connection page header
        /// </summary>
        public string ConnectionPageHeader
        {
            get { return connectionPageHeader; }
            set { ChangeAndNotify(ref connectionPageHeader, value); }
        }

        /// <summary>
        ///  Handle GDC drive selection
        /// </summary>
        private void HandleGDCDriveSelection()
        {
            // Highlight selected item
            if (discoveredDriveList != null && discoveredDriveList.Count > 0)
            {
                if (lastSelectedIndex != -1)
                {
                    discoveredDriveList[lastSelectedIndex].TintColor = Color.Transparent;
                }

                // The selected drive must be in discoveredDriveList, since IndexOf's result is
                // used directly as an index. Example: after row 1 was tinted, picking row 0 clears
                // row 1 and sets lastSelectedIndex to 0.
                lastSelectedIndex = discoveredDriveList.IndexOf(selectedDrive);
                discoveredDriveList[lastSelectedIndex].TintColor = (Color)Application.Current.Resources["BlueColor"];
                driveDiscoveryViewModel.OpticalTrackingIcon = string.Empty;
            }
        }
    }
}
