/*
 * Models one expandable entry of a transfer list. The entry is itself an observable collection
 * whose visible items are its child rows only while it is expanded. The rows are kept in a private
 * collection, and toggling Expanded either copies them in with a single add notification or clears
 * them. It also raises the change for the expand or collapse icon.
 */
using MvvmHelpers;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using SmartKeyPad.Utility;
using SmartKeyPad.Model;
using Xamarin.Forms;

namespace SmartKeyPad.ViewModel
{
    public class TransferUIModel : ObservableRangeCollection<AdditionalTransferUIModel>, INotifyPropertyChanged
    {
        /// <summary>
        /// Holds every child row whether or not the entry is expanded; the visible items are
        /// refilled from it on each expand.
        /// </summary>
        private ObservableRangeCollection<AdditionalTransferUIModel> collection = new ObservableRangeCollection<AdditionalTransferUIModel>();
        private Color selectedFileTintColor;
        private string fileName = string.Empty;
        private string fileDate = string.Empty;

        /// <summary>
        /// Copies the rows into the hidden collection and assigns the expanded field directly,
        /// bypassing the setter, so no visible items are added and no notifications fire here; a
        /// null list throws in the loop.
        /// </summary>
        public TransferUIModel(List<AdditionalTransferUIModel> AdditionalTransferUIs, bool expanded = false)
        {
            this.expanded = expanded; 

            foreach (AdditionalTransferUIModel additionalTransferData in AdditionalTransferUIs)
            {
                collection.Add(additionalTransferData);
            }
        }

        public Color SelectedFileTintColor { get { return selectedFileTintColor; } set { selectedFileTintColor = value; OnPropertyChanged(new PropertyChangedEventArgs("SelectedFileTintColor")); } }
        public string FileName { get { return fileName; } set { fileName = value; OnPropertyChanged(new PropertyChangedEventArgs("FileName")); } }
        public string FileDate { get { return fileDate; } set { fileDate = value; OnPropertyChanged(new PropertyChangedEventArgs("FileDate")); } }

        private bool expanded;
        public bool Expanded
        {
            get
            {
                return expanded;
            }
            set
            {
                // Acts only on a real change, so setting true twice cannot add the rows twice.
                if (expanded != value)
                {
                    expanded = value;

                    OnPropertyChanged(new PropertyChangedEventArgs("Expanded"));
                    // The icon is derived from Expanded, so its change is raised as well.
                    OnPropertyChanged(new PropertyChangedEventArgs("AdditionalInfoImage"));

                    if (expanded)
                    {
                        // Adds all rows with one Add notification instead of one per row.
                        AddRange(collection, NotifyCollectionChangedAction.Add);
                    }
                    else
                    {
                        Clear();
                    }
                }
            }
        }
        public string AdditionalInfoImage
        {
            get
            {
                if (Expanded)
                {
                    return "ic_select_collapse.png";
                }
                return "ic_select_expand.png";
            }
        }
    }

    /// <summary>
    /// Plain text fields for one child row, with no change notification.
    /// </summary>
    public class AdditionalTransferUIModel
    {
        public string TypeData { get; set; }
        public string FileData { get; set; }
        public string DateData { get; set; }
        public string DescriptionData { get; set; }
        public string PBIDData { get; set; }
        public string ParametersData { get; set; }
    }
}
