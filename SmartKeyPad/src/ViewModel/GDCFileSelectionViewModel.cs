/*
 * Backs a screen with two file lists, local and downloaded, where at most one file across both
 * lists is selected. Selecting in one list clears the other list's selection and tint, enables the
 * parent's Next button, and clears SelectedDriveTintColor. The four commands pass taps through the
 * selection setters and the shared previousItem field, which collapses a previously expanded item
 * in either list. OnListSizeChanged then recomputes each list's height from its item count and
 * hides any empty list.
 */
using SmartKeyPad.Model;
using SmartKeyPad.Service;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SmartKeyPad.ViewModel
{
    public class GDCFileSelectionViewModel : SmartKeyPadBaseModel
    {
        /// <summary>
        /// Computed list heights: row height times item count plus padding, with extra room when a
        /// selected item is expanded.
        /// </summary>
        int localSavedParameterList;
        int downloadSavedParameterList;

        private ObservableCollection<TransferUIModel> localFileList;

        private TransferUIModel selectedLocalFile;

        public ICommand LoadItemsCommand { get; set; }
        public ICommand SelectLocalItemCommand { get; set; }
        /// <summary>
        /// Last item handled by any of the four commands, shared by both lists. A later tap on a
        /// different item collapses it.
        /// </summary>
        public TransferUIModel previousItem;

        /// <summary>
        /// Static, so every instance shares one value, exposed read-only through GDCFile and
        /// StorageType.
        /// </summary>
        private static GDCFileModel gdcFileModel;
        private static FileStorageType storageType;

        private ObservableCollection<TransferUIModel> downloadedFileList;
        private TransferUIModel selectedDownloadedFile;

        private string selectGDCFileText;
        public ICommand LoadDownloadedItemsCommand { get; set; }
        public ICommand SelectDownloadedItemCommand { get; set; }

        /// <summary>
        /// Index of the tinted row in each list, or -1 when none is tinted. It is checked against
        /// the list bounds before use.
        /// </summary>
        int lastSelectedLocalFileIndex = -1;
        int lastSelectedDownloadedFileIndex = -1;

        private Color selectedDriveTintColor;

        private bool isLocalParameterListVisible = true;
        private bool isDownloadParameterListVisible = true;

        private DriveDiscoveryViewModel driveDiscoveryViewModel;

        public static GDCFileModel GDCFile { get => gdcFileModel; }

        public static FileStorageType StorageType { get => storageType; }

        public string SelectGDCFileText
        {
            get { return selectGDCFileText; }
            set { ChangeAndNotify(ref selectGDCFileText, value); }
        }

        private string localGDCFilePath = string.Empty;

        public string LocalGDCFilePath
        {
            get { return localGDCFilePath; }
            set { ChangeAndNotify(ref localGDCFilePath, value); }
        }

        public ObservableCollection<TransferUIModel> LocalFileList
        {
            get { return localFileList; }
            set { ChangeAndNotify(ref localFileList, value); }
        }

        public TransferUIModel SelectedLocalFile
        {
            get
            {
                return selectedLocalFile;
            }

            set
            {
                // Setting null skips the selection handler: it only clears the tint of the last
                // row and resets the index. That is why the cross-clearing between the two
                // handlers stops after one step.
                ChangeAndNotify(ref selectedLocalFile, value);
                if (selectedLocalFile != null)
                    HandleLocalFileListSelection();
                else
                {
                    if (localFileList != null && localFileList.Count > 0 && (lastSelectedLocalFileIndex >= 0 && lastSelectedLocalFileIndex < localFileList.Count))
                    {
                        localFileList[lastSelectedLocalFileIndex].SelectedFileTintColor = Color.Transparent;
                    }
                    lastSelectedLocalFileIndex = -1;
                }
            }
        }

        private string downloadedGDCFilePath = string.Empty;

        public string DownloadedGDCFilePath
        {
            get { return downloadedGDCFilePath; }
            set { ChangeAndNotify(ref downloadedGDCFilePath, value); }
        }

        public ObservableCollection<TransferUIModel> DownloadedFileList
        {
            get { return downloadedFileList; }
            set { ChangeAndNotify(ref downloadedFileList, value); }
        }


        public TransferUIModel SelectedDownloadedFile
        {
            get
            {
                return selectedDownloadedFile;
            }

            set
            {
                ChangeAndNotify(ref selectedDownloadedFile, value);
                if (selectedDownloadedFile != null)
                    HandleDownloadedFileListSelection();
                else
                {
                    if (downloadedFileList != null && downloadedFileList.Count > 0 && (lastSelectedDownloadedFileIndex >= 0 && lastSelectedDownloadedFileIndex < downloadedFileList.Count))
                    {
                        downloadedFileList[lastSelectedDownloadedFileIndex].SelectedFileTintColor = Color.Transparent;
                    }
                    lastSelectedDownloadedFileIndex = -1;
                }
            }
        }

        public int LocalSavedParameterList
        {
            get { return localSavedParameterList; }
            set { ChangeAndNotify(ref localSavedParameterList, value); }
        }

        public int DownloadSavedParameterList
        {
            get { return downloadSavedParameterList; }
            set { ChangeAndNotify(ref downloadSavedParameterList, value); }
        }

        public bool IsLocalParameterListVisible
        {
            get { return isLocalParameterListVisible; }
            set { ChangeAndNotify(ref isLocalParameterListVisible, value); }
        }

        public bool IsDownloadParameterListVisible
        {
            get { return isDownloadParameterListVisible; }
            set { ChangeAndNotify(ref isDownloadParameterListVisible, value); }
        }

        public Color SelectedDriveTintColor
        {
            get { return selectedDriveTintColor; }
            set { ChangeAndNotify(ref selectedDriveTintColor, value); }
        }

        public GDCFileSelectionViewModel(DriveDiscoveryViewModel driveDiscoveryViewModel)
        {
            this.driveDiscoveryViewModel = driveDiscoveryViewModel;
            LoadItemsCommand = new Command<TransferUIModel>(LoadAdditionalLocalItems);
            LoadDownloadedItemsCommand = new Command<TransferUIModel>(LoadAdditionalDownloadedItems);
            SelectLocalItemCommand = new Command<TransferUIModel>(SelectLocalItem);
            SelectDownloadedItemCommand = new Command<TransferUIModel>(SelectDownloadedItem);
        }

        private void HandleLocalFileListSelection()
        {
            // Setting SelectedDownloadedFile to null runs that setter's null branch. The
            // downloaded list loses its tint and index without calling back into this method.
            driveDiscoveryViewModel.IsNextButtonEnabled = true;
            SelectedDriveTintColor = Color.Transparent;
            SelectedDownloadedFile = null;

            if (localFileList != null && localFileList.Count > 0)
            {
                if (lastSelectedLocalFileIndex >= 0 && lastSelectedLocalFileIndex < localFileList.Count)
                {
                    localFileList[lastSelectedLocalFileIndex].SelectedFileTintColor = Color.Transparent;
                }

                if (selectedLocalFile is not null)
                {
                    // selectedLocalFile must be in localFileList, because the IndexOf result is
                    // used directly as an index.
                    lastSelectedLocalFileIndex = localFileList.IndexOf(selectedLocalFile);
                    localFileList[lastSelectedLocalFileIndex].SelectedFileTintColor = (Color)Application.Current.Resources["BlueColor"];
                }
            }
        }

        private void HandleDownloadedFileListSelection()
        {
            driveDiscoveryViewModel.IsNextButtonEnabled = true;
            SelectedDriveTintColor = Color.Transparent;
            // Mirrors the local handler with the two lists swapped.
            SelectedLocalFile = null;
            if (downloadedFileList != null && downloadedFileList.Count > 0)
            {
                if (lastSelectedDownloadedFileIndex >= 0 && lastSelectedDownloadedFileIndex < downloadedFileList.Count)
                {
                    downloadedFileList[lastSelectedDownloadedFileIndex].SelectedFileTintColor = Color.Transparent;
                }

                if (selectedDownloadedFile is not null)
                {
                    lastSelectedDownloadedFileIndex = downloadedFileList.IndexOf(selectedDownloadedFile);
                    downloadedFileList[lastSelectedDownloadedFileIndex].SelectedFileTintColor = (Color)Application.Current.Resources["BlueColor"];
                }
            }
        }

        private void LoadAdditionalLocalItems(TransferUIModel item)
        {
            // The item is selected first, so OnListSizeChanged sees the right file as selected.
            SelectedLocalFile = item;

            // A repeated tap on the same item toggles its expansion. A tap on a new item collapses
            // the previous item and expands the new one.
            if (previousItem == item)
            {
                item.Expanded = !item.Expanded;
                OnListSizeChanged();
            }
            else
            {
                if (previousItem != null)
                {
                    previousItem.Expanded = false;

                    // The previous item may be in the downloaded list, so that list is set back to
                    // its collapsed height here. OnListSizeChanged only recalculates the local
                    // list while a local item is expanded. Example on Android with 4 downloaded
                    // files: 4 * 55 + 5 = 225.
                    if (Device.RuntimePlatform.Equals(Device.iOS))
                        DownloadSavedParameterList = DownloadedFileList.Count * 45 + 5;
                    else
                        DownloadSavedParameterList = DownloadedFileList.Count * 55 + 5;
                }

                item.Expanded = true;
                OnListSizeChanged();
            }
            previousItem = item;
        }

        private void SelectLocalItem(TransferUIModel item)
        {
            SelectedLocalFile = item;
            // Only a different previous item is collapsed. The new item is not expanded, so a
            // repeated tap leaves the expansion as it is.
            if (previousItem != null && previousItem != item)
            {
                previousItem.Expanded = false;
                OnListSizeChanged();
            }
            previousItem = item;
        }

        private void LoadAdditionalDownloadedItems(TransferUIModel item)
        {
            SelectedDownloadedFile = item;
            if (previousItem == item)
            {
                item.Expanded = !item.Expanded;
                OnListSizeChanged();
            }
            else
            {
                if (previousItem != null)
                {
                    previousItem.Expanded = false;

                    // Mirror of the local case: the previously expanded item may be in the local
                    // list, so that list gets its collapsed height back.
                    if (Device.RuntimePlatform.Equals(Device.iOS))
                        LocalSavedParameterList = LocalFileList.Count * 45 + 5;
                    else
                        LocalSavedParameterList = LocalFileList.Count * 55 + 5;
                }

                item.Expanded = true;
                OnListSizeChanged();
            }
            previousItem = item;
        }

        private void SelectDownloadedItem(TransferUIModel item)
        {
            SelectedDownloadedFile = item;
            if (previousItem != null && previousItem != item)
            {
                previousItem.Expanded = false;
                OnListSizeChanged();
            }
            previousItem = item;
        }

        /// <summary>
        /// Runs on a thread-pool task and reads Count on both lists without a null check, so both
        /// lists must be assigned before this is called. Row height is 45 on iOS and 55 elsewhere,
        /// plus 5. An expanded selected item adds 200 to its own list only. Example on iOS with 3
        /// local files and an expanded local selection: 3 * 45 + 5 + 200 = 340, while the
        /// downloaded height keeps its previous value.
        /// </summary>
        public void OnListSizeChanged()
        {
            Task.Run(() =>
            {
                if (Device.RuntimePlatform.Equals(Device.iOS))
                {
                    if (SelectedLocalFile != null && SelectedLocalFile.Expanded)
                        LocalSavedParameterList = LocalFileList.Count * 45 + 5 + 200;
                    else if (SelectedDownloadedFile != null && SelectedDownloadedFile.Expanded)
                        DownloadSavedParameterList = DownloadedFileList.Count * 45 + 5 + 200;
                    else
                    {
                        // With no expanded selection, both lists get their collapsed heights; for
                        // example, 2 files give 2 * 45 + 5 = 95 here, or 2 * 55 + 5 = 115 on other
                        // platforms.
                        LocalSavedParameterList = LocalFileList.Count * 45 + 5;
                        DownloadSavedParameterList = DownloadedFileList.Count * 45 + 5;
                    }

                }
                else
                {
                    if (SelectedLocalFile != null && SelectedLocalFile.Expanded)
                        LocalSavedParameterList = LocalFileList.Count * 55 + 5 + 200;
                    else if (SelectedDownloadedFile != null && SelectedDownloadedFile.Expanded)
                        DownloadSavedParameterList = DownloadedFileList.Count * 55 + 5 + 200;
                    else
                    {
                        LocalSavedParameterList = LocalFileList.Count * 55 + 5;
                        DownloadSavedParameterList = DownloadedFileList.Count * 55 + 5;
                    }
                }

                // A list with no items is hidden, whatever height was computed above.
                IsLocalParameterListVisible = (LocalFileList.Count == 0) ? false : true;
                IsDownloadParameterListVisible = (DownloadedFileList.Count == 0) ? false : true;

            });
        }
    }
}
