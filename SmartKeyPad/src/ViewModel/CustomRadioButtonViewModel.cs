using System.Collections.Generic;
using System.Collections.ObjectModel;
using MvvmHelpers;
using SmartKeyPad.Model;
using SmartKeyPad.Util;
using Xamarin.Forms;

namespace SmartKeyPad.ViewModel
{
    /// <summary>
    /// This class works as a view model of CustomRadioButton
    /// </summary>
    public class CustomRadioButtonViewModel : SmartKeyPadBaseModel
    {
        // Collection to hold the List of the Element
        private ObservableCollection<ListofItems> listofElements = new ObservableCollection<ListofItems>();
        private ListofItems currentSelection = null;
        ListofItems LastItem = null;

        public ObservableCollection<ListofItems> ListofElements
        {
            get => listofElements;
            set => ChangeAndNotify(ref listofElements, value, nameof(ListofElements));
        }
        //Initialize the ItemList With string Items
        private ObservableCollection<CustomRadioButtonModel> itemList = new ObservableCollection<CustomRadioButtonModel>()
        {
            new CustomRadioButtonModel(){ItemLabel="item1" },
            new CustomRadioButtonModel(){ItemLabel="item2" },
            new CustomRadioButtonModel(){ItemLabel="item3" }
        };

        // Binding the List of Items
        public CustomRadioButtonViewModel()
        {
            // Each label starts unselected; SetSelectionImage below marks the current choice.
            for(int i=0;i < ItemList.Count;i++)
            {
                ListofElements.Add(new ListofItems()
                {
                    ListItemLabel = ItemList[i].ItemLabel,
                    ListItemImage = false,
                });
            }
            // The default is the first object held in ListofElements, so IndexOf finds it by reference.
            CurrentSelection = ListofElements[0];
            SetSelectionImage();
        }      

        // Get the List of Custom Items
        public ObservableCollection<CustomRadioButtonModel> ItemList
        {
            get => itemList;
            set => ChangeAndNotify(ref itemList, value, nameof(ItemList));
        }

        /// <summary>
        /// This is the two-way binding Property, which holds the OnSelected Item
        /// </summary>
        public ListofItems CurrentSelection
        {
            get { return currentSelection; }
            set
            {
                // The image is updated only for a non-null selection; clearing the selection keeps
                // the last item marked.
                ChangeAndNotify(ref currentSelection, value, nameof(CurrentSelection));
                if (currentSelection != null)
                {
                    SetSelectionImage();
                }
            }
        }

        /// <summary>
        /// This method will set the Image For Current selection item
        /// And Reset the Last Selection 
        /// </summary>
        void SetSelectionImage()
        {
            try
            {
                // Lookup is by reference, so the selection must be an instance held in
                // ListofElements, or IndexOf gives -1 and the indexer throws.
                ListofElements[ListofElements.IndexOf(CurrentSelection)].ListItemImage = true;
                // The previous mark is cleared only when the selection really changed, so choosing
                // the same item again keeps it marked.
                if (LastItem != null && LastItem != CurrentSelection)
                {
                    ListofElements[ListofElements.IndexOf(LastItem)].ListItemImage = false;
                }
                LastItem = CurrentSelection;
                // ListofItems raises no change events, so the collection is rebuilt to make the
                // view redraw the images.
                ListofElements = new ObservableCollection<ListofItems>(ListofElements);
            }
            catch (System.Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message, nameof(SetSelectionImage));
            }
        }


        /// <summary>
        /// Row shown by the radio list; ListItemImage marks the selected row.
        /// </summary>
        public class ListofItems
        {

            public string ListItemLabel { get; set; } // The value of the List Item
            public bool ListItemImage { get; set; } // The Item Image either true or false

        }

        public override void Dispose()
        {
            base.Dispose();
        }

    }
}
