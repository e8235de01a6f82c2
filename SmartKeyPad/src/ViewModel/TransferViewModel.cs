/*
 * Runs a transfer page that lists two sets of parameter-set files, local and downloaded, next to a
 * connected drive entry, and drives one transfer button that either reads parameters from the
 * drive into a file or writes a selected file to the drive. Choosing the drive, a local file or a
 * downloaded file is exclusive: each selection setter clears the others, recolours the highlighted
 * row and sets the button text, and the text setter then enables or dims the button. Page
 * appearing and disappearing commands, plus MessagingCenter messages for app resume, external file
 * writes, storage permission, transfer completion and overwrite confirmation, keep the lists, list
 * heights and button state up to date. A transfer opens a progress popup and then waits for a
 * completion message, which reports failed parameters and may save the values read into a local
 * file, with an overwrite prompt routed to OnConfirmOverride.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using SkiaSharp.Views.Forms;
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Common;
using SmartKeyPad.Model;
using SmartKeyPad.Service;
using static SmartKeyPad.Service.DriveService;
using SmartKeyPad.UI;
using SmartKeyPad.Util;
using SmartKeyPad.Utility;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Color = Xamarin.Forms.Color;

namespace SmartKeyPad.ViewModel
{
    /// <summary>
    /// Transfer view model.
    /// </summary>
    public class TransferViewModel : SmartKeyPadBaseModel, IDisposable, IAlertDialogCallback
    {
        #region Members

        /// <summary>
        /// The state of the first tap.
        /// </summary>
        bool isFirstTap;

        /// <summary>
        /// The command send email.
        /// </summary>
        ICommand commandSendEmail;

        /// <summary>
        /// The first time launch.
        /// </summary>
        bool isFirst = true;

        /// <summary>
        /// The command delete selected file.
        /// </summary>
        ICommand commandDeleteSelectedFile;

        /// <summary>
        /// The command drive tapped.
        /// </summary>
        ICommand commandDriveTapped;

        /// <summary>
        /// The email icon.
        /// </summary>
        string emailIcon = "ic_mail.png";

        /// <summary>
        /// The delete icon.
        /// </summary>
        string deleteIcon = "ic_waste_paper_bin.png";

        /// <summary>
        /// The should display selected device.
        /// </summary>
        bool shouldDisplaySelectedDevice;

        /// <summary>
        /// The selected name of the device.
        /// </summary>
        string selectedDeviceName = string.Empty;

        /// <summary>
        /// The selected device info.
        /// </summary>
        string selectedDeviceInfo = string.Empty;

        /// <summary>
        /// The color of the selected drive tint.
        /// </summary>
        Color selectedDriveTintColor;

        /// <summary>
        /// The local GDC file path.
        /// </summary>
        string localGDCFilePath = string.Empty;

        /// <summary>
        /// The local file list.
        /// </summary>
        ObservableCollection<TransferUIModel> localFileList;

        /// <summary>
        /// The selected local file.
        /// </summary>
        TransferUIModel selectedLocalFile;

        /// <summary>
        /// The previously tapped item.
        /// </summary>
        TransferUIModel previousItem;

        /// <summary>
        /// The downloaded gdc file path.
        /// </summary>
        string downloadedGDCFilePath = string.Empty;

        /// <summary>
        /// The downloaded file list.
        /// </summary>
        ObservableCollection<TransferUIModel> downloadedFileList;

        /// <summary>
        /// The selected downloaded file.
        /// </summary>
        TransferUIModel selectedDownloadedFile;

        /// <summary>
        /// The button trasnfer text.
        /// </summary>
        string buttonTrasnferText = string.Empty;

        /// <summary>
        /// The is button trasnfer text.
        /// </summary>
        bool isButtonTrasnferText;

        /// <summary>
        /// The opacity of the button trasnfer text.
        /// </summary>
        double opacityButtonTrasnferText = 1;

        /// <summary>
        /// The command transfer button click.
        /// </summary>
        ICommand commandTransferButtonClick;

        /// <summary>
        /// The navigation.
        /// </summary>
        readonly INavigation navigation;

        /// <summary>
        /// The is file selected.
        /// </summary>
        bool isFileSelected;

        /// <summary>
        /// The last selected local file index.
        /// </summary>
        int lastSelectedLocalFileIndex = -1;

        /// <summary>
        /// The last selected downloaded file index.
        /// </summary>
        int lastSelectedDownloadedFileIndex = -1;

        /// <summary>
        /// The local saved parameter list.
        /// </summary>
        int localSavedParameterList;

        /// <summary>
        /// The download saved parameter list.
        /// </summary>
        int downloadSavedParameterList;

        /// <summary>
        /// The is local parameter list visible.
        /// </summary>
        bool isLocalParameterListVisible = true;

        /// <summary>
        /// The is download parameter list visible.
        /// </summary>
        bool isDownloadParameterListVisible = true;

        /// <summary>
        /// when true, the app is resumed from the home screen and when false, 
        /// it is resumed from the other pages.
        /// </summary>
        bool isResumeFromHome;

        /// <summary>
        /// The file message dictionary.
        /// </summary>
        Dictionary<string, object> fileDataDictionary;
        #endregion
        #region ICommand implementation

        /// <summary>
        /// Runs OnMenuCommand, which shows the side menu through ApplicationUtility.IsPresented;
        /// assigned once in the constructor.
        /// </summary>
        public ICommand MenuCommand { get; }

        /// <summary>
        /// Runs OnDelete, which asks for confirmation before the selected file is deleted from
        /// storage and from its list.
        /// </summary>
        public ICommand DeleteCommand { get; }

        /// <summary>
        /// Runs SendMail, which mails the selected file to the service address through
        /// SendEmailWithAttachment.
        /// </summary>
        public ICommand MailCommand { get; }

        /// <summary>
        /// Bound to page appearing; OnAppearing re-arms the transfer button tap, handles the first
        /// Android storage-permission prompt and subscribes to the side-menu mail message.
        /// </summary>
        public ICommand AppearingCommand { get; }

        /// <summary>
        /// Bound to page disappearing; OnDisappearing blocks further transfer taps, collapses the
        /// expanded row and drops the side-menu mail subscription.
        /// </summary>
        public ICommand DisappearingCommand { get; }

        /// <summary>
        /// A Command&lt;TransferUIModel&gt;, so the tapped local row is passed in;
        /// LoadAdditionalLocalItems selects it and expands or collapses it.
        /// </summary>
        public ICommand LoadItemsCommand { get; set; }

        /// <summary>
        /// Selects the tapped local row without expanding it, and collapses any other row that was
        /// expanded.
        /// </summary>
        public ICommand SelectLocalItemCommand { get; set; }

        /// <summary>
        /// Downloaded-list counterpart of LoadItemsCommand, handled by
        /// LoadAdditionalDownloadedItems.
        /// </summary>
        public ICommand LoadDownloadedItemsCommand { get; set; }

        /// <summary>
        /// Downloaded-list counterpart of SelectLocalItemCommand, handled by SelectDownloadedItem.
        /// </summary>
        public ICommand SelectDownloadedItemCommand { get; set; }

        /// <summary>
        /// Opens the parameter-set information view through the global IViewService.
        /// </summary>
        public ICommand ParameterSetInfoIconClickedCommand { get; }
        #endregion
        #region ICommand implementation.
        /// <summary>
        /// Gets or sets a value indicating whether this instance is file selected.
        /// </summary>
        /// <value><c>true</c> if this instance is file selected; otherwise, <c>false</c>.</value>
        public bool IsFileSelected
        {
            get
            {
                return isFileSelected;
            }

            // Written only inside ToggleToolbarItemVisibility, which posts the write to the main
            // thread; it is true while a local or downloaded file is the current selection, false
            // when none is or the drive entry is selected.
            set
            {
                ChangeAndNotify(ref isFileSelected, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance should display selected device.
        /// </summary>
        /// <value><c>true</c> if this instance should display selected device; otherwise, <c>false</c>.</value>
        public bool ShouldDisplaySelectedDevice
        {
            get
            {
                return shouldDisplaySelectedDevice;
            }

            // Set only in the constructor: true when a drive was connected when the page's view
            // model was built.
            set
            {
                ChangeAndNotify(ref shouldDisplaySelectedDevice, value);
            }
        }

        /// <summary>
        /// Gets or sets the color of the selected drive tint.
        /// </summary>
        /// <value>The color of the selected drive tint.</value>
        public Color SelectedDriveTintColor
        {
            get
            {
                return selectedDriveTintColor;
            }

            // BlueColor from the application resources while the drive entry is the selection
            // (OnCommandDriveTapped), Transparent as soon as a file row is selected.
            set
            {
                ChangeAndNotify(ref selectedDriveTintColor, value);
            }
        }

        /// <summary>
        /// Gets or sets the name of the selected device.
        /// </summary>
        /// <value>The name of the selected device.</value>
        public string SelectedDeviceName
        {
            get
            {
                return selectedDeviceName;
            }

            // Filled only in the constructor from the connected drive's Name.
            set
            {
                ChangeAndNotify(ref selectedDeviceName, value);
            }
        }

        /// <summary>
        /// Gets or sets the selected device info.
        /// </summary>
        /// <value>The selected device info.</value>
        public string SelectedDeviceInfo
        {
            get
            {
                return selectedDeviceInfo;
            }

            // Filled only in the constructor as the drive's product name and device version joined
            // by one space.
            set
            {
                ChangeAndNotify(ref selectedDeviceInfo, value);
            }
        }

        /// <summary>
        /// Gets or sets the local GDC file path.
        /// </summary>
        /// <value>The local GDC file path.</value>
        public string LocalGDCFilePath
        {
            get
            {
                return localGDCFilePath;
            }

            // Fixed breadcrumb text assigned once in the constructor.
            set
            {
                ChangeAndNotify(ref localGDCFilePath, value);
            }
        }

        /// <summary>
        /// Gets or sets the local file list.
        /// </summary>
        /// <value>The local file list.</value>
        public ObservableCollection<TransferUIModel> LocalFileList
        {
            get
            {
                return localFileList;
            }

            // Starts as ApplicationUtility.LocalFileList and is replaced by a fresh list from
            // TransferService after a save, after an overwrite decision and on app resume.
            set
            {
                ChangeAndNotify(ref localFileList, value);
            }
        }

        /// <summary>
        /// Gets or sets the selected local file.
        /// </summary>
        /// <value>The selected local file.</value>
        public TransferUIModel SelectedLocalFile
        {
            get
            {
                return selectedLocalFile;
            }

            // Besides storing the value, this setter keeps the highlight in step with the
            // selection, so every path that changes the local selection should go through the
            // property rather than the field.
            set
            {
                ChangeAndNotify(ref selectedLocalFile, value);

                if (selectedLocalFile != null)
                {
                    // HandleLocalFileListSelection sets SelectedDownloadedFile to null; that
                    // setter takes its null branch, which does not call back here, so the two
                    // setters do not loop.
                    HandleLocalFileListSelection();
                }
                else
                {
                    // The bounds check covers a list that shrank or was replaced since the index
                    // was recorded; for example, index 4 with only 3 rows left skips the un-tint
                    // and only forgets the index.
                    if (localFileList != null && localFileList.Count > 0
                            && lastSelectedLocalFileIndex >= 0 && lastSelectedLocalFileIndex < localFileList.Count)
                    {
                        localFileList[lastSelectedLocalFileIndex].SelectedFileTintColor = Color.Transparent;
                    }

                    // -1 means no local row is highlighted; HandleLocalFileListSelection and
                    // HandleListItemSelection both test for it.
                    lastSelectedLocalFileIndex = -1;
                }
            }
        }

        /// <summary>
        /// Gets or sets the downloaded GDC file path.
        /// </summary>
        /// <value>The downloaded GDC file path.</value>
        public string DownloadedGDCFilePath
        {
            get
            {
                return downloadedGDCFilePath;
            }

            // Fixed breadcrumb text assigned once in the constructor.
            set
            {
                ChangeAndNotify(ref downloadedGDCFilePath, value);
            }
        }

        /// <summary>
        /// Gets or sets the downloaded file list.
        /// </summary>
        /// <value>The downloaded file list.</value>
        public ObservableCollection<TransferUIModel> DownloadedFileList
        {
            get
            {
                return downloadedFileList;
            }

            // Starts as ApplicationUtility.DownloadedFileList and is replaced from TransferService
            // when an external file write is reported and on app resume.
            set
            {
                ChangeAndNotify(ref downloadedFileList, value);
            }
        }

        /// <summary>
        /// Gets or sets the selected downloaded file.
        /// </summary>
        /// <value>The selected downloaded file.</value>
        public TransferUIModel SelectedDownloadedFile
        {
            get
            {
                return selectedDownloadedFile;
            }

            // Mirror of SelectedLocalFile: a non-null file runs HandleDownloadedFileListSelection,
            // which clears the local selection; null un-tints the last highlighted downloaded row.
            set
            {
                ChangeAndNotify(ref selectedDownloadedFile, value);

                if (selectedDownloadedFile != null)
                {
                    HandleDownloadedFileListSelection();
                }
                else
                {
                    if (downloadedFileList != null && downloadedFileList.Count > 0
                            && lastSelectedDownloadedFileIndex >= 0 && lastSelectedDownloadedFileIndex < downloadedFileList.Count)
                    {
                        // The same bounds check as the local list guards against a downloaded list
                        // that shrank or was replaced.
                        downloadedFileList[lastSelectedDownloadedFileIndex].SelectedFileTintColor = Color.Transparent;
                    }

                    // -1 marks that no downloaded row is highlighted.
                    lastSelectedDownloadedFileIndex = -1;
                }
            }
        }

        /// <summary>
        /// Gets or sets the button trasnfer text.
        /// </summary>
        /// <value>The button trasnfer text.</value>
        public string ButtonTrasnferText
        {
            get
            {
                return buttonTrasnferText;
            }

            set
            {
                // Each new text re-decides whether the button is enabled, so callers that set the
                // text get the button state with it.
                ChangeAndNotify(ref buttonTrasnferText, value);

                // Disabled when writing a file to the drive is requested during a simulation, or
                // when no drive is connected and no simulation runs. For example, no drive and no
                // simulation gives disabled whatever the text; a connected drive with the upload
                // text gives enabled. Later EnableTransferButton calls can still override this
                // result.
                if ((buttonTrasnferText.Equals(LocalisedString.TXT_DOWNLOAD_TO_INVERTER)
                        && ApplicationUtility.IsSimulationInProgress)
                        || (DriveService.DriveServiceInstance.ConnectedDrive == null
                                && ApplicationUtility.IsSimulationInProgress == false))
                {
                    EnableTransferButton(false);
                }
                else
                {
                    EnableTransferButton(true);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is button trasnfer text.
        /// </summary>
        /// <value><c>true</c> if this instance is button trasnfer text; otherwise, <c>false</c>.</value>
        public bool IsButtonTrasnferText
        {
            get
            {
                return isButtonTrasnferText;
            }

            // Written only by EnableTransferButton, together with OpacityButtonTrasnferText.
            set
            {
                ChangeAndNotify(ref isButtonTrasnferText, value);
            }
        }

        /// <summary>
        /// Gets or sets the opacity of the button trasnfer text.
        /// </summary>
        /// <value>The opacity of the button trasnfer text.</value>
        public double OpacityButtonTrasnferText
        {
            get
            {
                return opacityButtonTrasnferText;
            }

            // Written only by EnableTransferButton: 1 when enabled, 0.50 when dimmed.
            set
            {
                ChangeAndNotify(ref opacityButtonTrasnferText, value);
            }
        }

        /// <summary>
        /// Gets or sets the command send email.
        /// </summary>
        /// <value>The command send email.</value>
        public ICommand CommandSendEmail
        {
            get
            {
                return commandSendEmail;
            }

            // The constructor assigns the backing field directly, so this setter and its
            // ChangeAndNotify do not run for the initial command.
            set
            {
                ChangeAndNotify(ref commandSendEmail, value);
            }
        }

        /// <summary>
        /// Gets or sets the command delete selected file.
        /// </summary>
        /// <value>The command delete selected file.</value>
        public ICommand CommandDeleteSelectedFile
        {
            get
            {
                return commandDeleteSelectedFile;
            }

            // Initialised through the backing field in the constructor with
            // OnCommandDeleteSelectedFile.
            set
            {
                ChangeAndNotify(ref commandDeleteSelectedFile, value);
            }
        }

        /// <summary>
        /// Gets or sets the command drive tapped.
        /// </summary>
        /// <value>The command drive tapped.</value>
        public ICommand CommandDriveTapped
        {
            get
            {
                return commandDriveTapped;
            }

            // Initialised through the backing field in the constructor with OnCommandDriveTapped.
            set
            {
                ChangeAndNotify(ref commandDriveTapped, value);
            }
        }

        /// <summary>
        /// Gets or sets the command transfer button click.
        /// </summary>
        /// <value>The command transfer button click.</value>
        public ICommand CommandTransferButtonClick
        {
            get
            {
                return commandTransferButtonClick;
            }

            // Initialised through the backing field with OnCommandTransferButtonClick, the only
            // handler that starts an upload or download.
            set
            {
                ChangeAndNotify(ref commandTransferButtonClick, value);
            }
        }

        /// <summary>
        /// Gets or sets the local saved parameter list.
        /// </summary>
        /// <value>The local saved parameter list.</value>
        public int LocalSavedParameterList
        {
            get
            {
                return localSavedParameterList;
            }

            // Computed only in OnListSizeChanged and the LoadAdditional*Items methods from the
            // local row count: count times 45 on iOS or 55 elsewhere, plus 5, plus 200 more while
            // the selected local row is expanded.
            set
            {
                ChangeAndNotify(ref localSavedParameterList, value);
            }
        }

        /// <summary>
        /// Gets or sets the download saved parameter list.
        /// </summary>
        /// <value>The download saved parameter list.</value>
        public int DownloadSavedParameterList
        {
            get
            {
                return downloadSavedParameterList;
            }

            // Computed the same way as LocalSavedParameterList, from the downloaded row count and
            // the expansion of the selected downloaded row.
            set
            {
                ChangeAndNotify(ref downloadSavedParameterList, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is local parameter list visible.
        /// </summary>
        /// <value><c>true</c> if this instance is local parameter list visible; otherwise, <c>false</c>.</value>
        public bool IsLocalParameterListVisible
        {
            get
            {
                return isLocalParameterListVisible;
            }

            // Set in OnListSizeChanged: false only when LocalFileList has no rows.
            set
            {
                ChangeAndNotify(ref isLocalParameterListVisible, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is download parameter list visible.
        /// </summary>
        /// <value><c>true</c> if this instance is download parameter list visible; otherwise, <c>false</c>.</value>
        public bool IsDownloadParameterListVisible
        {
            get
            {
                return isDownloadParameterListVisible;
            }

            // Set in OnListSizeChanged: false only when DownloadedFileList has no rows.
            set
            {
                ChangeAndNotify(ref isDownloadParameterListVisible, value);
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TransferViewModel"/> class.
        /// </summary>
        /// <param name="navigation">Navigation.</param>
        public TransferViewModel(INavigation navigation)
        {
            this.navigation = navigation;
            // Lets the first transfer tap start an operation; OnCommandTransferButtonClick clears
            // it, and only OnAppearing sets it back.
            isFirstTap = true;

            // Backing fields are assigned instead of the properties, so no change notification
            // runs during construction.
            commandSendEmail = new Command(OnCommandSendEmail);
            commandDeleteSelectedFile = new Command(OnCommandDeleteSelectedFile);
            commandDriveTapped = new Command(OnCommandDriveTapped);
            commandTransferButtonClick = new Command(OnCommandTransferButtonClick);

            MenuCommand = new Command(OnMenuCommand);
            MailCommand = new Command(SendMail);
            DeleteCommand = new Command(OnDelete);
            AppearingCommand = new Command(OnAppearing);
            DisappearingCommand = new Command(OnDisappearing);

            // The generic Command passes the tapped TransferUIModel as the parameter to each of
            // these four handlers.
            LoadItemsCommand = new Command<TransferUIModel>(LoadAdditionalLocalItems);

            LoadDownloadedItemsCommand = new Command<TransferUIModel>(LoadAdditionalDownloadedItems);

            SelectLocalItemCommand = new Command<TransferUIModel>(SelectLocalItem);

            SelectDownloadedItemCommand = new Command<TransferUIModel>(SelectDownloadedItem);

            ParameterSetInfoIconClickedCommand = new Command(OnParameterSetInfoIconClickedCommand);

            // These two subscriptions are removed only in Dispose, so they stay active across page
            // appearing and disappearing.
            MessagingCenter.Subscribe<object>(this, "APPLICATION_RESUMED", OnAppResumed);

            MessagingCenter.Subscribe<object>(this, "EXTERNAL_FILE_WRITTEN", OnExternalFileWritten);

            //Set files list
            LocalGDCFilePath = "SmartKeypad > Local";
            // The lists come from ApplicationUtility, where LoadTransferData and other code store
            // what TransferService returned.
            LocalFileList = ApplicationUtility.LocalFileList;
            DownloadedGDCFilePath = "SmartKeypad > Downloaded";
            DownloadedFileList = ApplicationUtility.DownloadedFileList;

            // Heights and list visibility are computed before any selection exists, so both lists
            // get their unexpanded heights.
            OnListSizeChanged();

            // With a drive connected the drive entry becomes the selection: OnCommandDriveTapped
            // clears both file selections, tints the drive blue and sets the upload text again.
            if (DriveService.DriveServiceInstance.ConnectedDrive != null)
            {
                ButtonTrasnferText = LocalisedString.TXT_UPLOAD_AND_SAVE_IN_FILE;
                ShouldDisplaySelectedDevice = true;
                SelectedDeviceName = DriveService.DriveServiceInstance.ConnectedDrive.Name;
                SelectedDeviceInfo = DriveService.DriveServiceInstance.ConnectedDrive.OfflineDriveDetails.Identity.productName.text + " " + DriveService.DriveServiceInstance.ConnectedDrive.DeviceVersion;
                OnCommandDriveTapped(null);
            }
            else
            {
                // Without a drive the first local file is preselected, or the first downloaded
                // file when there are no local files; both lists are un-tinted first so only the
                // chosen row ends up blue.
                ShouldDisplaySelectedDevice = false;
                ButtonTrasnferText = LocalisedString.TXT_DOWNLOAD_TO_INVERTER;
                if (localFileList != null && localFileList.Count > 0)
                {
                    ResetSelection(localFileList);
                    ResetSelection(downloadedFileList);
                    SelectedLocalFile = localFileList[0];
                }
                else if (downloadedFileList != null && downloadedFileList.Count > 0)
                {
                    ResetSelection(localFileList);
                    ResetSelection(downloadedFileList);
                    SelectedDownloadedFile = downloadedFileList[0];
                }
            }

            // Neither selection is set when the drive entry was chosen or both lists are empty, so
            // the toolbar item is hidden.
            if (SelectedLocalFile == null && SelectedDownloadedFile == null)
            {
                ToggleToolbarItemVisibility(false);
            }

            // Any earlier STORAGE_PERMISSIONS subscription of this instance is dropped;
            // OnAppearing subscribes again on the first appearance.
            if (Device.RuntimePlatform.Equals("Android"))
            {
                MessagingCenter.Unsubscribe<object>(this, "STORAGE_PERMISSIONS");

                // This can override the text setter: with no drive and a simulation running,
                // preselecting a local file sets the download text and the setter dims the button,
                // and this call enables it again.
                if (DriveService.DriveServiceInstance.ConnectedDrive != null || ApplicationUtility.IsSimulationInProgress)
                {
                    EnableTransferButton(true);
                }
            }
            else
            {
                // Non-Android platforms record storage permission as provided without asking the
                // user.
                ApplicationUtility.IsStoragePermissionProvided = true;
            }
        }

        /// <summary>
        /// Occurs when on parameter set info icon clicked command.
        /// </summary>
        /// <param name="sender">Sender.</param>
        async void OnParameterSetInfoIconClickedCommand(object sender)
        {
            // The sender is ignored; the awaited call opens the view for the stored navigation.
            await DependencyService.Get<IViewService>(DependencyFetchTarget.GlobalInstance).CreateView(ViewType.ParametersetInformation, navigation);
        }

        /// <summary>
        /// Resets the selection.
        /// </summary>
        /// <param name="listOfGDCFiles">List of GDC files.</param>
        void ResetSelection(ObservableCollection<TransferUIModel> listOfGDCFiles)
        {
            // A null list is ignored; only row tints are cleared, while Expanded flags and the
            // last-selected indexes are left unchanged.
            if (listOfGDCFiles != null)
            {
                foreach (var file in listOfGDCFiles)
                {
                    file.SelectedFileTintColor = Color.Transparent;
                }
            }
        }

        /// <summary>
        /// Ons the list size changed.
        /// </summary>
        void OnListSizeChanged()
        {
            // The work runs on a background task, so it reads the selections and list counts as
            // they are when the task runs, not when this method is called.
            Task.Run(() =>
                {
                    if (Device.RuntimePlatform.Equals("iOS"))
                    {
                        // When one list has an expanded selection, only that list's height is
                        // recomputed and the other keeps its previous value; the
                        // LoadAdditional*Items methods reset the other list themselves for that
                        // reason.
                        if (SelectedLocalFile != null && SelectedLocalFile.Expanded == true)
                        {
                            LocalSavedParameterList = (LocalFileList.Count * 45) + 5 + 200;
                        }
                        else if (SelectedDownloadedFile != null && SelectedDownloadedFile.Expanded == true)
                        {
                            DownloadSavedParameterList = (DownloadedFileList.Count * 45) + 5 + 200;
                        }
                        else
                        {
                            LocalSavedParameterList = (LocalFileList.Count * 45) + 5;
                            DownloadSavedParameterList = (DownloadedFileList.Count * 45) + 5;
                        }
                    }
                    else
                    {
                        if (SelectedLocalFile != null && SelectedLocalFile.Expanded == true)
                        {
                            // For example, on Android with 3 local files and the selected local
                            // row expanded: 3 * 55 + 5 + 200 = 370; collapsed it would be 3 * 55 +
                            // 5 = 170.
                            LocalSavedParameterList = (LocalFileList.Count * 55) + 5 + 200;
                        }
                        else if (SelectedDownloadedFile != null && SelectedDownloadedFile.Expanded == true)
                        {
                            DownloadSavedParameterList = (DownloadedFileList.Count * 55) + 5 + 200;
                        }
                        else
                        {
                            LocalSavedParameterList = (LocalFileList.Count * 55) + 5;
                            DownloadSavedParameterList = (DownloadedFileList.Count * 55) + 5;
                        }
                    }

                    // Hides a list's section entirely when it has no rows.
                    IsLocalParameterListVisible = LocalFileList.Count == 0 ? false : true;
                    IsDownloadParameterListVisible = DownloadedFileList.Count == 0 ? false : true;
                });
        }
        #endregion
        #region ICommand delegate implementation

        /// <summary>
        /// Sends the email with attachment.
        /// </summary>
        public void SendEmailWithAttachment()
        {
            try
            {
                // emailIcon is set by its initialiser and not reassigned in this class, so this
                // check passes unless the field is changed.
                if (!string.IsNullOrEmpty(emailIcon))
                {
                    TransferService transferService = TransferService.TransferServiceSharedInstance;
                    var emailBody = string.Empty;
                    var filePath = string.Empty;

                    // A local selection wins over a downloaded one; with neither selected, empty
                    // body and path strings are still handed to SendEmail.
                    if (selectedLocalFile != null)
                    {
                        emailBody = transferService.GetGDCEmailBody(FileStorageType.Local, selectedLocalFile.FileName, selectedLocalFile.FileDate);
                        filePath = transferService.GetGDCFilePath(FileStorageType.Local, selectedLocalFile.FileName);
                    }
                    else if (selectedDownloadedFile != null)
                    {
                        emailBody = transferService.GetGDCEmailBody(FileStorageType.Download, selectedDownloadedFile.FileName, selectedDownloadedFile.FileDate);
                        filePath = transferService.GetGDCFilePath(FileStorageType.Download, selectedDownloadedFile.FileName);
                    }

                    // Sent to the service address from AppPreferencesData with the localised
                    // support subject; any exception is only logged with its message.
                    EmailComposerUtility.SendEmail(AppPreferencesData.ServiceMailAddress, LocalisedString.TXT_SUPPORT_PARAMETERS, emailBody, filePath);
                }
            }
            catch (System.Exception exception)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, exception.Message);
            }
        }

        /// <summary>
        /// Ons the command send email.
        /// </summary>
        /// <param name="sender">Sender.</param>
        void OnCommandSendEmail(object sender)
        {
            // Same work as SendMail; both commands route to SendEmailWithAttachment.
            SendEmailWithAttachment();
        }

        /// <summary>
        /// Ons the command delete selected file.
        /// </summary>
        /// <param name="sender">Sender.</param>
        void OnCommandDeleteSelectedFile(object sender)
        {
            // deleteIcon keeps its initial value in this class, so the guard passes; only one of
            // the two lists is touched, local first.
            if (!string.IsNullOrEmpty(deleteIcon))
            {
                if (selectedLocalFile != null)
                {
                    // The file is deleted from storage before its row is removed, so the list
                    // never shows a row whose file was kept.
                    TransferService.TransferServiceSharedInstance.DeleteGDCFile(FileStorageType.Local, selectedLocalFile.FileName);

                    // After removal, lastSelectedLocalFileIndex names whichever row moved into the
                    // deleted slot; selecting row 0 below clears that row's tint before
                    // highlighting row 0.
                    localFileList.Remove(selectedLocalFile);

                    if (localFileList.Count == 0)
                    {
                        // With no local files left the page falls back to the drive entry when a
                        // drive or simulation exists; OnCommandDriveTapped then sets the upload
                        // text, whose setter may enable the button again after the dimming here.
                        SelectedLocalFile = null;
                        EnableTransferButton(false);

                        if (DriveService.DriveServiceInstance.ConnectedDrive != null || ApplicationUtility.IsSimulationInProgress)
                        {
                            OnCommandDriveTapped(null);
                        }

                        ToggleToolbarItemVisibility(false);
                    }
                    else
                    {
                        SelectedLocalFile = localFileList[0];
                    }
                }
                else if (selectedDownloadedFile != null)
                {
                    // Downloaded-file counterpart of the local branch, with the same fallback to
                    // the drive entry and to row 0.
                    TransferService.TransferServiceSharedInstance.DeleteGDCFile(FileStorageType.Download, selectedDownloadedFile.FileName);

                    downloadedFileList.Remove(selectedDownloadedFile);

                    if (downloadedFileList.Count == 0)
                    {
                        SelectedDownloadedFile = null;
                        EnableTransferButton(false);

                        if (DriveService.DriveServiceInstance.ConnectedDrive != null || ApplicationUtility.IsSimulationInProgress)
                        {
                            OnCommandDriveTapped(null);
                        }

                        ToggleToolbarItemVisibility(false);
                    }
                    else
                    {
                        SelectedDownloadedFile = downloadedFileList[0];
                    }
                }

                // Heights and visibility are recomputed after either branch, including when
                // nothing was selected and no file was deleted.
                OnListSizeChanged();
            }
        }

        /// <summary>
        /// Ons the command drive tapped.
        /// </summary>
        /// <param name="sender">Sender.</param>
        void OnCommandDriveTapped(object sender)
        {
            // Clearing both selections through the properties un-tints each list's last
            // highlighted row and resets both indexes to -1.
            SelectedLocalFile = null;
            SelectedDownloadedFile = null;

            // Clean all selections
            ResetSelection(LocalFileList);
            // Clears any remaining tints on every row of both lists.
            ResetSelection(DownloadedFileList);

            // Throws if the application resources have no BlueColor entry; the same key tints the
            // selected file rows.
            SelectedDriveTintColor = (Color)Application.Current.Resources["BlueColor"];

            // Drive selected means reading from the drive into a file, so the upload text is set
            // and the setter re-evaluates the button.
            ButtonTrasnferText = LocalisedString.TXT_UPLOAD_AND_SAVE_IN_FILE;
            // No file is selected now, so the mail and delete toolbar item is hidden.
            ToggleToolbarItemVisibility(false);
        }

        /// <summary>
        /// Ons the command transfer button click.
        /// </summary>
        async void OnCommandTransferButtonClick()
        {
            // The drive's write protection is read again on every tap, so the check below uses the
            // current state.
            if (DriveService.DriveServiceInstance.ConnectedDrive != null)
                DriveService.DriveServiceInstance.ConnectedDrive.WriteProtectionState = DriveService.DriveServiceInstance.ReadAccessProtectionFromConnectedDrive();

            // When writing to a protected drive, the login view is opened first; after the awaited
            // call the method continues to the transfer without checking any result from it.
            if (DriveService.DriveServiceInstance.ConnectedDrive != null && DriveService.DriveServiceInstance.ConnectedDrive.WriteProtectionState != WriteProtectionState.AllWritable && !ButtonTrasnferText.Equals(LocalisedString.TXT_UPLOAD_AND_SAVE_IN_FILE))
            {
                View dummyView = null;
                await DependencyService.Get<IController>().Services[typeof(TransferPage)].CreateView(ViewType.LoginLogout, navigation, dummyView);
            }

            // Only one operation starts per appearance: the flag is cleared here and set again
            // only by OnAppearing, so later taps do nothing until then.
            if (isFirstTap)
            {
                isFirstTap = false;

                // Subscribing before the popup is shown means a completion message sent during the
                // operation reaches OnUploadDownloadParamameterCompleted.
                MessagingCenter.Subscribe<object>(this, "UPLOAD_DOWNLOAD_PARAMETER_COMPLETED", OnUploadDownloadParamameterCompleted);

                if (ButtonTrasnferText.Equals(LocalisedString.TXT_UPLOAD_AND_SAVE_IN_FILE))
                {
                    // Upload mode reads the parameters to fetch from the connected drive; a null
                    // or empty result unsubscribes and opens no popup, and taps stay blocked until
                    // the next appearance.
                    Dictionary<string, object> uploadData =  TransferService.TransferServiceSharedInstance.GetParametersToUpload(DriveService.DriveServiceInstance.ConnectedDrive);


                    if (uploadData != null && uploadData.Count > 0)
                    {
                        DependencyService.Get<IViewService>(DependencyFetchTarget.GlobalInstance).ShowProgressPopUp(navigation, LocalisedString.TXT_UPLOAD_PARAMETER_SET, uploadData, GDCOperationType.OPERATION_UPLOAD_AND_SAVE);

                        // On iOS OnAppearing is called directly here, which sets isFirstTap back
                        // to true and subscribes the mail message again.
                        if (Device.RuntimePlatform.Equals("iOS"))
                        {
                            OnAppearing();
                        }
                    }
                    else
                    {
                        MessagingCenter.Unsubscribe<object>(this, "UPLOAD_DOWNLOAD_PARAMETER_COMPLETED");
                    }
                }
                else
                {
                    // Download mode defaults to local storage and switches to downloaded storage
                    // only when a downloaded file is selected; with no selection an empty file
                    // name and date are passed.
                    FileStorageType storageType = FileStorageType.Local;
                    string fileName = string.Empty;
                    string fileDate = string.Empty;

                    if (selectedLocalFile != null)
                    {
                        fileName = selectedLocalFile.FileName;
                        fileDate = selectedLocalFile.FileDate;
                    }
                    else if (selectedDownloadedFile != null)
                    {
                        fileName = selectedDownloadedFile.FileName;
                        fileDate = selectedDownloadedFile.FileDate;
                        storageType = FileStorageType.Download;
                    }

                    List<GDCFileParameter> downloadData = TransferService.TransferServiceSharedInstance.GetParametersToDownloadIntoInverter(storageType, fileName, fileDate);

                    // Unlike the upload branch, an empty but non-null list still opens the
                    // progress popup; only null unsubscribes.
                    if (downloadData != null)
                    {
                        DependencyService.Get<IViewService>(DependencyFetchTarget.GlobalInstance).ShowProgressPopUp(navigation, LocalisedString.TXT_DOWNLOAD_PARAMETER_SET_TO_INVERTER, downloadData, GDCOperationType.OPERATION_DOWNALOAD_TO_INVERTER);

                        if (Device.RuntimePlatform.Equals("iOS"))
                        {
                            OnAppearing();
                        }
                    }
                    else
                    {
                        MessagingCenter.Unsubscribe<object>(this, "UPLOAD_DOWNLOAD_PARAMETER_COMPLETED");
                    }
                }
            }
        }

        /// <summary>
        /// Ons the external file written.
        /// </summary>
        /// <param name="value">Value.</param>
        void OnExternalFileWritten(object value)
        {
            // Convert.ToBoolean turns a null value into false, so a message without a value
            // refreshes nothing.
            bool shouldRefreshList = Convert.ToBoolean(value);

            if (shouldRefreshList)
            {
                // Only the downloaded list is reloaded; the local list and the current selections
                // are left as they are.
                DownloadedFileList = TransferService.TransferServiceSharedInstance.GetGDCFileListForDrive(FileStorageType.Download);
                OnListSizeChanged();
            }
        }

        /// <summary>
        /// Ons the upload download paramameter completed.
        /// </summary>
        async void OnUploadDownloadParamameterCompleted(object response)
        {
            // Unsubscribing first makes each subscription handle exactly one completion;
            // OnCommandTransferButtonClick subscribes again for the next operation.
            MessagingCenter.Unsubscribe<object>(this, "UPLOAD_DOWNLOAD_PARAMETER_COMPLETED");

            // Closes the topmost modal page, if any, before results are shown.
            if (navigation.ModalStack.Count > 0)
            {
                await navigation.PopModalAsync(true);
            }

            if (response != null)
            {
                // A bool response marks the whole operation as failed: it is logged and no alert
                // or save follows.
                if (response is bool)
                {
                    CommonUtility.PrintLog(AppConstants.LOG_INFORMATION, "Failed to upload/download params.");
                    return;
                }

                StringBuilder strBuilde = new StringBuilder();

                if (response is Dictionary<string, object>)
                {
                    Dictionary<string, object> failedParameters = (Dictionary<string, object>)response;

                    // In a dictionary response a null value marks a parameter that failed; for
                    // example keys "1A" with null and "1B" with 5 produce the header line and then
                    // "0x1A".
                    foreach (var key in failedParameters.Keys)
                    {
                        if (failedParameters[key] == null)
                        {
                            if (strBuilde.Length == 0)
                            {
                                strBuilde.Append(LocalisedString.TXT_FAILED_PARAMETERS);
                                strBuilde.AppendLine();
                            }

                            strBuilde.Append("0x" + key);
                            strBuilde.AppendLine();
                        }

                    }

                }
                else if (response is List<string>)
                {
                    // In a list response every entry is a failure and is listed as given under the
                    // same header.
                    List<string> failedParameters = (List<string>)response;

                    foreach (string val in failedParameters)
                    {
                        if (strBuilde.Length == 0)
                        {
                            strBuilde.Append(LocalisedString.TXT_FAILED_PARAMETERS);
                            strBuilde.AppendLine();
                        }

                        strBuilde.Append(val);
                        strBuilde.AppendLine();

                    }
                }

                // The failure alert is skipped during a simulation and when nothing failed.
                if (strBuilde != null && strBuilde.Length > 0 && !ApplicationUtility.IsSimulationInProgress)
                {
                    await Application.Current.MainPage.DisplayAlert(string.Empty, strBuilde.ToString(), LocalisedString.TXT_OK);
                }

                // Saving the values read from drive in .gdc file
                if (response is Dictionary<string, object>)
                {
                    // Subscribed before the save so that an overwrite-confirmation message sent
                    // while saving reaches OnFileConfirmationEventReceived; a false result leaves
                    // the subscription in place for that message.
                    MessagingCenter.Subscribe<object>(this, "OVERRIDE_FILE_CONFORMATION", OnFileConfirmationEventReceived);

                    // A true result means the file was written, so the local list is reloaded and
                    // the confirmation subscription removed.
                    if (TransferService.TransferServiceSharedInstance.SaveParametersInGdcFile((Dictionary<string, object>)response, FileStorageType.Local))
                    {
                        LocalFileList = TransferService.TransferServiceSharedInstance.GetGDCFileListForDrive(FileStorageType.Local);
                        MessagingCenter.Unsubscribe<object>(this, "OVERRIDE_FILE_CONFORMATION");
                        OnListSizeChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Raises the file confirmation event received event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        async void OnFileConfirmationEventReceived(object sender)
        {
            // Unsubscribing first limits this handler to one confirmation per subscription.
            MessagingCenter.Unsubscribe<object>(this, "OVERRIDE_FILE_CONFORMATION");

            if (sender != null)
            {
                if (sender is Dictionary<string, object>)
                {
                    // The data is kept in fileDataDictionary because on Android the answer arrives
                    // later through OnAlertDialogOptionSelection, after this method has returned.
                    fileDataDictionary = (Dictionary<string, object>)sender;

                    bool result = false;

                    switch (Device.RuntimePlatform)
                    {
                        case "iOS":
                            // On iOS the awaited alert gives the answer directly, so
                            // OnConfirmOverride runs here.
                            result = await Application.Current.MainPage.DisplayAlert(string.Empty, LocalisedString.TXT_PARAMETER_SET_OVERWRITE_PERMISSION, LocalisedString.TXT_YES_CAMEL_CASE, LocalisedString.TXT_NO_CAMEL_CASE);
                            OnConfirmOverride(result);
                            break;

                        case "Android":
                            // On Android the dialog service is given this instance as
                            // IAlertDialogCallback; its answer comes back through
                            // OnAlertDialogOptionSelection. Other platforms show no prompt and
                            // nothing is written.
                            DependencyService.Get<IDialogService>().ShowAlertDialog(string.Empty, LocalisedString.TXT_PARAMETER_SET_OVERWRITE_PERMISSION, LocalisedString.TXT_YES_CAMEL_CASE, LocalisedString.TXT_NO_CAMEL_CASE, false, this);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Ons the confirm override.
        /// </summary>
        /// <param name="shouldOverride">If set to <c>true</c> should override.</param>
        void OnConfirmOverride(bool shouldOverride)
        {
            // Needs fileDataDictionary set by OnFileConfirmationEventReceived with the keys
            // PARAMETER_SET, STORAGE_TYPE, FINAL_OLD_FILE_NAME and FINAL_NEW_FILE_NAME; a missing
            // key or null dictionary throws.
            GDCFileModel gdcFile = (GDCFileModel)fileDataDictionary["PARAMETER_SET"];
            FileStorageType storageType = (FileStorageType)fileDataDictionary["STORAGE_TYPE"];
            string finalFileName = string.Empty;

            // Yes keeps the old file name, so the existing file is deleted and rewritten; No uses
            // the new name from the dictionary.
            if (shouldOverride)
            {
                finalFileName = (string)fileDataDictionary["FINAL_OLD_FILE_NAME"];
            }
            else
            {
                finalFileName = (string)fileDataDictionary["FINAL_NEW_FILE_NAME"];
            }

            // Delete the old file
            TransferService.TransferServiceSharedInstance.DeleteGDCFile(storageType, finalFileName);

            // Write header and parameters entries
            TransferService.TransferServiceSharedInstance.WriteHeaderAndParameterSetEntries(finalFileName, gdcFile, storageType);

            // The local list is reloaded whatever storage type was written, and the dictionary is
            // cleared, so each confirmation message allows only one call.
            LocalFileList = TransferService.TransferServiceSharedInstance.GetGDCFileListForDrive(FileStorageType.Local);
            OnListSizeChanged();
            fileDataDictionary = null;
        }

        /// <summary>
        /// Ons the menu command.
        /// </summary>
        void OnMenuCommand()
        {
            // Setting false first means the true write below is always a change from false, even
            // when the menu was already shown.
            if (ApplicationUtility.IsPresented)
            {
                ApplicationUtility.IsPresented = false;
            }

            ApplicationUtility.IsMenuClicked = true;
            ApplicationUtility.IsPresented = true;
        }

        /// <summary>
        /// Sends the mail.
        /// </summary>
        void SendMail()
        {
            // Same work as OnCommandSendEmail, reached through MailCommand.
            SendEmailWithAttachment();
        }

        /// <summary>
        /// Ons the delete.
        /// </summary>
        async void OnDelete()
        {
            // Deletion runs only when the user confirms with the localised Yes button;
            // DeleteFileClicked logs any exception from it.
            if (await UserDialogs.Instance.ConfirmAsync(LocalisedString.TXT_ARE_YOU_SURE, string.Empty, LocalisedString.TXT_YES_CAMEL_CASE, LocalisedString.TXT_NO_CAMEL_CASE))
            {
                DeleteFileClicked();
            }
        }

        /// <summary>
        /// Ons the appearing.
        /// </summary>
        async void OnAppearing()
        {
            // Re-arms the transfer button for one operation per appearance.
            isFirstTap = true;

            if (Device.RuntimePlatform.Equals("Android"))
            {
                // Runs once per view model instance, and only when
                // ApplicationUtility.ShowRationale is true, because isFirst is cleared at the end
                // of the block.
                if (isFirst == true && ApplicationUtility.ShowRationale == true)
                {
                    // Unsubscribing before subscribing keeps a single LoadTransferData handler
                    // even if the constructor's unsubscribe was skipped.
                    MessagingCenter.Unsubscribe<object>(this, "STORAGE_PERMISSIONS");
                    MessagingCenter.Subscribe<object>(this, "STORAGE_PERMISSIONS", LoadTransferData);

                    if (!DependencyService.Get<IPlatformApiDetails>().IsStoragePermissionsGranted())
                    {
                        if (await Application.Current.MainPage.DisplayAlert(string.Empty, "The saved files will not be visible or new files will not be created. Please allow storage permissions", LocalisedString.TXT_YES_CAMEL_CASE, LocalisedString.TXT_NO_CAMEL_CASE))
                        {
                            // The user's answer to the system request is expected back as a
                            // STORAGE_PERMISSIONS message handled by LoadTransferData.
                            DependencyService.Get<IPlatformApiDetails>().RequestStoragePermissions();
                        }
                    }

                    isFirst = false;
                }
            }
            else
            {
                // On iOS the button follows only whether a drive is connected; a running
                // simulation is not considered here.
                if (DriveService.DriveServiceInstance.ConnectedDrive != null)
                {
                    EnableTransferButton(true);
                }
                else
                {
                    EnableTransferButton(false);
                }
            }

            // Subscribed on each appearance and removed in OnDisappearing, so the side menu can
            // mail the selected file while this page is shown.
            MessagingCenter.Subscribe<BurgerMenuViewModel>(this, "SEND_ATTACHMENT_MAIL", (sender) =>
            {
                SendEmailWithAttachment();
            });
        }

        /// <summary>
        /// Loads the additional local items.
        /// </summary>
        /// <param name="item">Item.</param>
        void LoadAdditionalLocalItems(TransferUIModel item)
        {
            // Selecting first makes the tapped row the highlighted local file before its expansion
            // changes.
            SelectedLocalFile = item;

            // A second tap on the same row toggles its expansion; a tap on a different row
            // collapses the previous one and expands the new one.
            if (previousItem == item)
            {
                item.Expanded = !item.Expanded;
                OnListSizeChanged();
            }
            else
            {
                // previousItem is shared by both lists, so the previous row may be a downloaded
                // one; its list height is reset here because OnListSizeChanged's expanded-local
                // branch leaves the downloaded height unchanged. For example, 4 downloaded files
                // on Android give 4 * 55 + 5 = 225.
                if (previousItem != null)
                {
                    previousItem.Expanded = false;

                    if (Device.RuntimePlatform.Equals("iOS"))
                    {
                        DownloadSavedParameterList = (DownloadedFileList.Count * 45) + 5;
                    }
                    else
                    {
                        DownloadSavedParameterList = (DownloadedFileList.Count * 55) + 5;
                    }
                }

                item.Expanded = true;
                OnListSizeChanged();
            }
            // Remembered so the next tap in either list can compare against it.
            previousItem = item;
        }

        /// <summary>
        /// Selects the local item.
        /// </summary>
        /// <param name="item">Item.</param>
        void SelectLocalItem(TransferUIModel item)
        {
            // Selects without changing expansion; heights are recomputed only when a different row
            // had been the previous item and is collapsed.
            SelectedLocalFile = item;

            if (previousItem != null && previousItem != item)
            {
                previousItem.Expanded = false;
                OnListSizeChanged();
            }
            previousItem = item;
        }

        /// <summary>
        /// Loads the additional downloaded items.
        /// </summary>
        /// <param name="item">Item.</param>
        void LoadAdditionalDownloadedItems(TransferUIModel item)
        {
            // Mirror of LoadAdditionalLocalItems for the downloaded list; a previous row from the
            // local list gets its unexpanded local height back here.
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

                    if (Device.RuntimePlatform.Equals("iOS"))
                    {
                        LocalSavedParameterList = (LocalFileList.Count * 45) + 5;
                    }
                    else
                    {
                        LocalSavedParameterList = (LocalFileList.Count * 55) + 5;
                    }
                }

                item.Expanded = true;
                OnListSizeChanged();
            }
            previousItem = item;
        }

        /// <summary>
        /// Selects the downloaded item.
        /// </summary>
        /// <param name="item">Item.</param>
        void SelectDownloadedItem(TransferUIModel item)
        {
            // Mirror of SelectLocalItem for the downloaded list.
            SelectedDownloadedFile = item;

            if (previousItem != null && previousItem != item)
            {
                previousItem.Expanded = false;
                OnListSizeChanged();
            }

            previousItem = item;
        }

        /// <summary>
        /// Loads the transfer data.
        /// </summary>
        /// <param name="value">Value.</param>
        void LoadTransferData(object value)
        {
            // One-shot handler: it removes its own subscription before acting, so each permission
            // answer is handled once.
            MessagingCenter.Unsubscribe<object>(this, "STORAGE_PERMISSIONS");

            bool isProvided = Convert.ToBoolean(value);
            // The message value is the permission result; Convert.ToBoolean makes a null value
            // count as not granted.
            ApplicationUtility.IsStoragePermissionProvided = isProvided;

            // The shared ApplicationUtility lists are replaced from storage; this view model's own
            // list properties take them up on the next APPLICATION_RESUMED message.
            ApplicationUtility.LocalFileList = TransferService.TransferServiceSharedInstance.GetGDCFileListForDrive(FileStorageType.Local);
            ApplicationUtility.DownloadedFileList = TransferService.TransferServiceSharedInstance.GetGDCFileListForDrive(FileStorageType.Download);

            OnListSizeChanged();

            // The button is enabled only with permission and a connected drive; a simulation does
            // not enable it here.
            if (isProvided && DriveService.DriveServiceInstance.ConnectedDrive != null)
            {
                EnableTransferButton(true);
            }
            else
            {
                EnableTransferButton(false);
            }
        }

        /// <summary>
        /// Ons the app resumed.
        /// </summary>
        /// <param name="value">Value.</param>
        void OnAppResumed(object value)
        {
            // The lock serialises concurrent resume messages on this instance while the lists and
            // flag are updated.
            lock (this)
            {
                // Lists are taken from ApplicationUtility on every resume, even when the rest of
                // the handling is skipped.
                LocalFileList = ApplicationUtility.LocalFileList;
                DownloadedFileList = ApplicationUtility.DownloadedFileList;

                // The message value tells whether the app came back from the home screen; a null
                // value counts as false.
                isResumeFromHome = Convert.ToBoolean(value);

                // Checking wheter app is resumed from home
                if (isResumeFromHome)
                {
                    OnListSizeChanged();
                    // Re-applies the selection to the reloaded lists, which may have gained or
                    // lost rows while the app was in the background.
                    HandleListItemSelection();

                    if (Device.RuntimePlatform.Equals("Android"))
                    {
                        if (DriveService.DriveServiceInstance.ConnectedDrive == null)
                        {
                            EnableTransferButton(false);
                        }
                        else
                        {
                            EnableTransferButton(true);
                        }
                    }
                }
                // Cleared at the end so the flag only holds true while this handler runs.
                isResumeFromHome = false;
            }
        }

        /// <summary>
        /// Handles the list item selection.
        /// </summary>
        void HandleListItemSelection()
        {
            // Only the list that holds the current selection is re-checked; with neither selected
            // nothing changes.
            if (selectedLocalFile != null)
            {
                // An emptied list falls back to the drive entry when a drive or simulation exists,
                // as after deleting the last file.
                if (localFileList.Count == 0)
                {
                    SelectedLocalFile = null;
                    EnableTransferButton(false);

                    if (DriveService.DriveServiceInstance.ConnectedDrive != null || ApplicationUtility.IsSimulationInProgress)
                    {
                        OnCommandDriveTapped(null);
                    }
                }
                else
                {
                    // If the highlighted row is now past the end of the list, the last row is
                    // selected instead; for example index 3 in a list that now has 3 files becomes 2.
                    if (lastSelectedLocalFileIndex >= localFileList.Count)
                    {
                        lastSelectedLocalFileIndex = localFileList.Count - 1;
                    }

                    if (lastSelectedLocalFileIndex >= 0)
                    {
                        // Re-selecting through the property runs HandleLocalFileListSelection,
                        // which re-highlights the row in the reloaded list.
                        SelectedLocalFile = localFileList[lastSelectedLocalFileIndex];
                    }
                }
            }
            else if (selectedDownloadedFile != null)
            {
                if (downloadedFileList.Count == 0)
                {
                    SelectedDownloadedFile = null;
                    EnableTransferButton(false);

                    if (DriveService.DriveServiceInstance.ConnectedDrive != null || ApplicationUtility.IsSimulationInProgress)
                    {
                        OnCommandDriveTapped(null);
                    }
                }
                else
                {
                    // Same clamp as the local list; for example index 5 with 2 downloaded rows
                    // becomes 1.
                    if (lastSelectedDownloadedFileIndex >= downloadedFileList.Count)
                    {
                        lastSelectedDownloadedFileIndex = downloadedFileList.Count - 1;

                    }

                    if (lastSelectedDownloadedFileIndex >= 0)
                    {
                        SelectedDownloadedFile = downloadedFileList[lastSelectedDownloadedFileIndex];
                    }
                }
            }
        }

        /// <summary>
        /// Ons the disappearing.
        /// </summary>
        void OnDisappearing()
        {
            // Blocks transfer taps while the page is hidden; OnAppearing re-arms them.
            isFirstTap = false;

            if (previousItem != null)
            {
                // Collapsing the last tapped row and recomputing heights brings both lists back to
                // their unexpanded sizes.
                previousItem.Expanded = false;
                OnListSizeChanged();
            }

            // Matches the subscription made in OnAppearing.
            MessagingCenter.Unsubscribe<BurgerMenuViewModel>(this, "SEND_ATTACHMENT_MAIL");
        }

        /// <summary>
        /// Handles the local file list selection.
        /// </summary>
        void HandleLocalFileListSelection()
        {
            // A local file is now the selection, so the toolbar item is shown, the drive tint
            // removed and the downloaded selection cleared through its property, which also
            // un-tints its row.
            ToggleToolbarItemVisibility(true);

            SelectedDriveTintColor = Color.Transparent;
            SelectedDownloadedFile = null;

            // A selected file means writing it to the drive, so the download text is set and the
            // setter re-evaluates the button.
            ButtonTrasnferText = LocalisedString.TXT_DOWNLOAD_TO_INVERTER;

            if (localFileList != null && localFileList.Count > 0)
            {
                if (lastSelectedLocalFileIndex >= 0 && lastSelectedLocalFileIndex < localFileList.Count)
                {
                    // For example, with row 2 highlighted and row 0 now chosen, row 2 turns
                    // transparent, row 0 turns blue and the index becomes 0.
                    localFileList[lastSelectedLocalFileIndex].SelectedFileTintColor = Color.Transparent;
                }

                if (selectedLocalFile != null)
                {
                    // IndexOf gives -1 when the selected item is not in the current list, such as
                    // an item from a replaced collection; then no row is tinted and -1 is kept.
                    lastSelectedLocalFileIndex = localFileList.IndexOf(selectedLocalFile);

                    if (lastSelectedLocalFileIndex < localFileList.Count && lastSelectedLocalFileIndex >= 0)
                    {
                        localFileList[lastSelectedLocalFileIndex].SelectedFileTintColor = (Color)Application.Current.Resources["BlueColor"];
                    }
                }
            }
        }

        /// <summary>
        /// Handles the downloaded file list selection.
        /// </summary>
        void HandleDownloadedFileListSelection()
        {
            // Mirror of HandleLocalFileListSelection for the downloaded list; it clears the local
            // selection through its property.
            ToggleToolbarItemVisibility(true);

            SelectedDriveTintColor = Color.Transparent;
            SelectedLocalFile = null;

            ButtonTrasnferText = LocalisedString.TXT_DOWNLOAD_TO_INVERTER;

            if (downloadedFileList != null && downloadedFileList.Count > 0)
            {
                if (lastSelectedDownloadedFileIndex >= 0 && lastSelectedDownloadedFileIndex < downloadedFileList.Count)
                {
                    downloadedFileList[lastSelectedDownloadedFileIndex].SelectedFileTintColor = Color.Transparent;
                }

                if (selectedDownloadedFile != null)
                {
                    lastSelectedDownloadedFileIndex = downloadedFileList.IndexOf(selectedDownloadedFile);

                    if (lastSelectedDownloadedFileIndex < downloadedFileList.Count && lastSelectedDownloadedFileIndex >= 0)
                    {
                        downloadedFileList[lastSelectedDownloadedFileIndex].SelectedFileTintColor = (Color)Application.Current.Resources["BlueColor"];
                    }
                }
            }
        }

        /// <summary>
        /// Enables the transfer button.
        /// </summary>
        void EnableTransferButton(bool enable)
        {
            // The enabled flag and opacity are always changed together: 1 when enabled, 0.50 when
            // dimmed.
            if (enable)
            {
                IsButtonTrasnferText = true;
                OpacityButtonTrasnferText = 1;
            }
            else
            {
                IsButtonTrasnferText = false;
                OpacityButtonTrasnferText = 0.50;
            }
        }

        #endregion

        #region Public functions

        /// <summary>
        /// Deletes the file clicked.
        /// </summary>
        public void DeleteFileClicked()
        {
            // Public entry for deleting the current selection; an exception from the delete or
            // list update is logged with its message and not rethrown.
            try
            {
                OnCommandDeleteSelectedFile(null);
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
        }

        /// <summary>
        /// Toggles the visibility of the toolbar item.
        /// </summary>
        /// <param name="isVisible">If set to <c>true</c> is visible.</param>
        public void ToggleToolbarItemVisibility(bool isVisible)
        {
            // The change is posted to the main thread, so IsFileSelected updates after this method
            // returns; the catch covers only the posting, not the posted code.
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (isVisible)
                    {
                        IsFileSelected = true;
                    }
                    else
                    {
                        IsFileSelected = false;
                    }
                });
            }
            catch (Exception exception)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, exception.Message);
            }
        }
        #endregion

        #region Disposal

        /// <summary>
        /// When called, will dispose of any resources in use.
        /// </summary>
        public override void Dispose()
        {
            // Fields are cleared directly instead of through the properties, so the selection
            // handlers and their side effects do not run during disposal.
            if (previousItem != null)
            {
                previousItem.SelectedFileTintColor = Color.Transparent;
                previousItem.Expanded = false;
                previousItem = null;
            }

            if (selectedLocalFile != null)
            {
                selectedLocalFile.SelectedFileTintColor = Color.Transparent;
                selectedLocalFile.Expanded = false;
                selectedLocalFile = null;
            }

            if (selectedDownloadedFile != null)
            {
                selectedDownloadedFile.SelectedFileTintColor = Color.Transparent;
                selectedDownloadedFile.Expanded = false;
                selectedDownloadedFile = null;
            }
            // Removes the two subscriptions made in the constructor; the others are removed by
            // their own handlers or by OnDisappearing.
            MessagingCenter.Unsubscribe<object>(this, "APPLICATION_RESUMED");
            MessagingCenter.Unsubscribe<object>(this, "EXTERNAL_FILE_WRITTEN");
        }
        #endregion

        /// <summary>
        /// IAlertDialogCallback entry used by the Android overwrite dialog: Yes overwrites the file
        /// under its old name, No writes it under the new name.
        /// </summary>
        public void OnAlertDialogOptionSelection(bool isYesClicked)
        {
            OnConfirmOverride(isYesClicked);
        }
    }
}
