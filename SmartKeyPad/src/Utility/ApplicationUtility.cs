/*
 * Holds static state that the app's pages and view models share, such as the selected source file,
 * simulation and menu flags, permission results, file lists and the screen size captured at login.
 * All members are static and can be read and written from anywhere with no locking, so a value set
 * on one page is what every other reader sees afterwards. Every flag starts false except
 * IsLaunchedFirstTime, which starts true.
 */
using Acr.UserDialogs;
using Plugin.Connectivity;
using SmartKeyPad.BusinessLayer.ServiceLayer;
using SmartKeyPad.Model.Parser;
using SmartKeyPad.Service;
using SmartKeyPad.Util;
using SmartKeyPad.ViewModel;
using System;
using System.Collections.ObjectModel;
using System.IO.Compression;
using System.Net.Sockets;
using System.Xml.Serialization;
using System.Xml.Xsl;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SmartKeyPad.Utility
{
    public static class ApplicationUtility
    {
        public static string SourceFilePath { get; set; }
        public static string SourceFileName { get; set; }
        /// <summary>
        /// ApplicationCreditsViewModel reads this flag: when true it shows the drive's default
        /// values instead of values read from the drive.
        /// </summary>
        public static bool IsSimulationInProgress = false;

        public static bool IsGDCFileOptionSelected = false;
        public static bool IsUpdatePackageCancelTapped = false;
        public static bool IsMenuClicked { get; set; } = false;
        /// <summary>
        /// Has no storage of its own: it reads and writes IsPresented on App.BurgerMenuMasterPage,
        /// so it needs that page to have been created first.
        /// </summary>
        public static bool IsPresented {
            get => App.BurgerMenuMasterPage.IsPresented;
            set => App.BurgerMenuMasterPage.IsPresented = value;
        }
        public static ObservableCollection<TransferUIModel> LocalFileList {
            get; set;
        }
        public static ObservableCollection<TransferUIModel> DownloadedFileList {
            get; set;
        }
        public static bool IsLaunchedFirstTime = true;
        public static int ParameterDefaultVisibleItemCount { get; set; }

        public static bool IsParameterChanged = false;
        public static bool IsLastSelectedManualIP { get; set; }
        public static Thickness PaddingMargin { get; set; }
        public static bool ShowRationale { get; set; }
        public static Boolean IsStoragePermissionProvided { get; set; }
        public static bool IsPackageUpdateComplete { get; set; }
        /// <summary>
        /// Screen size the login page logs when it opens.
        /// </summary>
        public static double WIDTH_ORIGIN { get; set; }
        public static double HEIGHT_ORIGIN { get; set; }
    }
}
