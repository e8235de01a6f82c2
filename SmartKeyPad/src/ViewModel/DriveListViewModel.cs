/*
 * Holds the discovered drives for the drive list and highlights the chosen one. Setting
 * SelectedDrive to a usable entry stores it and calls HandleDriveSelection. HandleDriveSelection
 * clears the tint of the previously highlighted row, tints the new row with the app's BlueColor
 * resource, and sets the optical tracking icon on the parent DriveDiscoveryViewModel. Hiding the
 * list forgets the selection.
 */
using SmartKeyPad.Model;
using SmartKeyPad.PresentationLayer.ViewModel;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace SmartKeyPad.ViewModel
{
    /// <summary>
    /// View model for DriveList
    /// </summary>
    public class DriveListViewModel : SmartKeyPadBaseModel
    {
        private DriveModel selectedDrive = null;
        private ObservableCollection<DriveModel> discoveredDriveList = new ObservableCollection<DriveModel>();
        private bool isDriveListVisible = false;
        private bool isSimulateDeviceButtonShown = false;
        /// <summary>
        /// Index of the row currently tinted, or -1 before the first selection. The next selection
        /// uses it to clear only that row's tint.
        /// </summary>
        private int lastSelectedIndex = -1;
        private string connectionPageHeader;
        private DriveDiscoveryViewModel driveDiscoveryViewModel;

        public DriveListViewModel(DriveDiscoveryViewModel driveDiscoveryViewModel)
        {
            this.driveDiscoveryViewModel = driveDiscoveryViewModel;
        }

        /// <summary>
        /// Property that tells the drive list visiblity
        /// </summary>
        /// <value>True if visibile</value>
        public bool IsDriveListVisible
        {
            get { return isDriveListVisible; }
            set
            {
                // When the list is hidden, the selection is cleared through the field, so no
                // change notification is raised for SelectedDrive. lastSelectedIndex keeps its
                // value.
                ChangeAndNotify(ref isDriveListVisible, value);
                /* Reset previously selected device */
                if (!value)
                {
                    selectedDrive = null;
                    isSimulateDeviceButtonShown = true;
                }
            }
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
                // Null entries, nameless entries and entries named as the unknown device are
                // ignored rather than stored, so SelectedDrive keeps its previous value and no
                // highlight changes.
                if (value != null && value.Name != null && !value.Name.Equals(LocalisedString.TXT_UNKNOWN_DEVICE))
                {
                    ChangeAndNotify(ref selectedDrive, value);
                    HandleDriveSelection();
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
        ///  Handle drive selection
        /// </summary>
        public void HandleDriveSelection()
        {
            if (discoveredDriveList != null && discoveredDriveList.Count > 0)
            {
                if (lastSelectedIndex != -1)
                {
                    discoveredDriveList[lastSelectedIndex].TintColor = Color.Transparent;
                }

                // selectedDrive must be an item of discoveredDriveList, because the IndexOf result
                // is used directly as an index. Example: moving from row 0 to row 2 clears row 0's
                // tint, then lastSelectedIndex becomes 2 and row 2 turns blue.
                lastSelectedIndex = discoveredDriveList.IndexOf(selectedDrive);
                discoveredDriveList[lastSelectedIndex].TintColor = (Color)Application.Current.Resources["BlueColor"];
                driveDiscoveryViewModel.OpticalTrackingIcon = "ic_optical_tracking.png";
            }
        }
    }
}
