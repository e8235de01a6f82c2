/*
 * Shows a list of options as radio button rows and rebuilds the whole ItemsSource as new row
 * objects whenever the options or the selection change or an option is tapped. Each row wraps one
 * option in ListofItems, which copies its label, info text and image and picks the mark picture
 * from IsSelected. A tap hands the option, not the row, to ItemSelectedCommand and marks it at
 * once. The view itself never writes CurrentSelectedItem; the command's owner is expected to do
 * that.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    /// <summary>
    /// List of options of which one is chosen. Each option of ItemList is a row made by the
    /// template its TemplateTypeValue names; the row of CurrentSelectedItem shows the selected
    /// mark. A tapped option goes to ItemSelectedCommand, which sets the new selection.
    /// </summary>
    public class CustomRadioButton : ListView
    {
        #region Bindable properties
        /// <summary>
        /// A new options list rebuilds the rows through OnItemsChanged and marks the current
        /// selection; a null list leaves ItemsSource null.
        /// </summary>
        public static readonly BindableProperty ItemListProperty =
            BindableProperty.Create(nameof(ItemList), typeof(IEnumerable<TemplateBaseClass>), typeof(CustomRadioButton), null, propertyChanged: OnItemsChanged);

        /// <summary>
        /// Setting the selection rebuilds every row rather than updating two, because the rows do
        /// not report changes of IsSelected.
        /// </summary>
        public static readonly BindableProperty CurrentSelectedItemProperty =
            BindableProperty.Create(nameof(CurrentSelectedItem), typeof(TemplateBaseClass), typeof(CustomRadioButton), null, propertyChanged: OnItemsChanged);

        public static readonly BindableProperty ItemSelectedCommandProperty =
            BindableProperty.Create(nameof(ItemSelectedCommand), typeof(ICommand), typeof(CustomRadioButton), null);

        /// <summary>
        /// The default of false matches the SeparatorVisibility.None set in the constructor.
        /// </summary>
        public static readonly BindableProperty IsSeperatorVisibleProperty =
            BindableProperty.Create(nameof(IsSeperatorVisible), typeof(bool), typeof(CustomRadioButton), false, propertyChanged: OnIsSeperatorVisibleChanged);

        public IEnumerable<TemplateBaseClass> ItemList
        {
            get { return (IEnumerable<TemplateBaseClass>)GetValue(ItemListProperty); }
            set { SetValue(ItemListProperty, value); }
        }

        public TemplateBaseClass CurrentSelectedItem
        {
            get { return (TemplateBaseClass)GetValue(CurrentSelectedItemProperty); }
            set { SetValue(CurrentSelectedItemProperty, value); }
        }

        public ICommand ItemSelectedCommand
        {
            get { return (ICommand)GetValue(ItemSelectedCommandProperty); }
            set { SetValue(ItemSelectedCommandProperty, value); }
        }

        public bool IsSeperatorVisible
        {
            get { return (bool)GetValue(IsSeperatorVisibleProperty); }
            set { SetValue(IsSeperatorVisibleProperty, value); }
        }
        #endregion

        #region Constructor
        public CustomRadioButton()
        {
            // Rows differ in height, since the info line and the 50-high option image appear only
            // in some templates.
            HasUnevenRows = true;
            SeparatorVisibility = SeparatorVisibility.None;
            // All three templates build the same row layout, with or without the info line and the
            // image.
            ItemTemplate = new RadioButtonTemplateSelector
            {
                LabelTemplate = new DataTemplate(() => CreateCell(false, false)),
                LabelInfoTemplate = new DataTemplate(() => CreateCell(true, false)),
                LabelInfoImageTemplate = new DataTemplate(() => CreateCell(true, true))
            };
            ItemTapped += OnItemTapped;
        }
        #endregion

        #region Functions
        private void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clears the ListView's own selection, so the tapped row does not stay selected in the
            // list; the mark alone shows the choice.
            SelectedItem = null;
            var row = e.Item as ListofItems;
            if (row != null && ItemSelectedCommand != null && ItemSelectedCommand.CanExecute(row.Item))
            {
                // The command gets the option, not the row wrapper; if it is unset or refuses,
                // nothing is marked.
                ItemSelectedCommand.Execute(row.Item);
                // Marks the tapped option at once; if the command also sets CurrentSelectedItem,
                // OnItemsChanged builds the rows once more.
                ShowRows(row.Item);
            }
        }

        /// <summary>
        /// Rows are made again when the options or the selection change, and when an option is
        /// tapped, as a radio button marks its choice.
        /// </summary>
        private static void OnItemsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var radioButton = (CustomRadioButton)bindable;
            // Uses the current selection rather than newValue, because this callback serves both
            // ItemList and CurrentSelectedItem.
            radioButton.ShowRows(radioButton.CurrentSelectedItem);
        }

        /// <summary>
        /// The selection is often a new object, so it is matched by its label text as well as by
        /// reference.
        /// </summary>
        private void ShowRows(TemplateBaseClass selectedItem)
        {
            // Wrapping the selection gives its label the same way the rows get theirs, for the
            // comparison below.
            var selected = selectedItem == null ? null : new ListofItems(selectedItem);
            ItemsSource = ItemList?.Select(item =>
            {
                var row = new ListofItems(item);
                // Example: for options labelled "Auto" and "Manual" and a selection that is
                // another object labelled "Manual", only the second row is marked; options sharing
                // a label are all marked, and a null label matches a null label.
                row.IsSelected = selected != null && (ReferenceEquals(item, selected.Item) || row.ListItemLabel == selected.ListItemLabel);
                // IsSelected is set before the row reaches ItemsSource, because ListofItems does
                // not notify later changes.
                return row;
            }).ToList();
        }

        private static void OnIsSeperatorVisibleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((CustomRadioButton)bindable).SeparatorVisibility = (bool)newValue ? SeparatorVisibility.Default : SeparatorVisibility.None;
        }

        /// <summary>
        /// Row: selection mark, label, and the info text and option image where the template has them.
        /// </summary>
        private static ViewCell CreateCell(bool hasInfo, bool hasImage)
        {
            // Three columns: the mark at auto width, the texts taking the rest, and the option
            // image at auto width.
            var grid = new Grid { Padding = new Thickness(15, 5, 10, 5), ColumnSpacing = 10 };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var mark = new Image { WidthRequest = 25, HeightRequest = 25, VerticalOptions = LayoutOptions.Center };
            mark.SetBinding(Image.SourceProperty, nameof(ListofItems.ListItemImage));
            grid.Children.Add(mark, 0, 0);

            var texts = new StackLayout { Spacing = 0, VerticalOptions = LayoutOptions.Center };
            var label = new Label();
            // Dynamic resources let the styles follow changes in the application resources.
            label.SetDynamicResource(StyleProperty, "HighlightedLabelStyle");
            label.SetBinding(Label.TextProperty, nameof(ListofItems.ListItemLabel));
            texts.Children.Add(label);
            if (hasInfo)
            {
                var info = new Label();
                info.SetDynamicResource(StyleProperty, "InfoLabelStyle");
                info.SetBinding(Label.TextProperty, nameof(ListofItems.ListItemInfo));
                texts.Children.Add(info);
            }
            grid.Children.Add(texts, 1, 0);

            if (hasImage)
            {
                // The image is fitted within a height of 50 and keeps its proportions.
                var image = new Image { HeightRequest = 50, Aspect = Aspect.AspectFit, VerticalOptions = LayoutOptions.Center };
                image.SetBinding(Image.SourceProperty, nameof(ListofItems.ItemImage));
                grid.Children.Add(image, 2, 0);
            }
            return new ViewCell { View = grid };
        }
        #endregion

        /// <summary>
        /// One row: the option itself, its texts and image, and whether it is the selected one.
        /// </summary>
        public class ListofItems
        {
            public ListofItems(TemplateBaseClass item)
            {
                Item = item;
                // The first matching template type wins; an option of none of these types leaves
                // label, info and image null.
                if (item is TemplateLabelText labelText)
                {
                    ListItemLabel = labelText.ItemLabelText;
                }
                else if (item is TemplateLabelAndInfoText labelAndInfo)
                {
                    ListItemLabel = labelAndInfo.ItemLabelText;
                    ListItemInfo = labelAndInfo.ItemInfoText;
                }
                else if (item is TemplateLabelInfoTextAndImage labelInfoAndImage)
                {
                    ListItemLabel = labelInfoAndImage.ItemLabelText;
                    ListItemInfo = labelInfoAndImage.ItemInfoText;
                    ItemImage = labelInfoAndImage.ItemImage;
                }
            }

            public TemplateBaseClass Item { get; }
            public TypeOfTemplate TemplateType => Item.TemplateTypeValue;
            public string ListItemLabel { get; }
            public string ListItemInfo { get; }
            public string ItemImage { get; }
            public bool IsSelected { get; set; }
            /// <summary>
            /// Derived from IsSelected at each read; with no change notification, a cell shows the
            /// value present when it bound.
            /// </summary>
            public string ListItemImage => IsSelected ? IconImageConstants.ICON_RADIO_BUTTON_TRUE : IconImageConstants.ICON_RADIO_BUTTON_FALSE;
        }
    }
}
