/*
 * Builds in code a list-row template that shows six caption/value pairs for an additional item,
 * with each value bound to a property of the row's binding context. CreateAdditionalListTemplate
 * returns a DataTemplate whose factory builds a new ViewCell for each row: an outer grid holds a
 * fixed-width spacer and an info grid of separator, captions and values. CreateInfoCaption and
 * CreateInfoValue put a translated caption in column 0 and a bound value in column 1 of the same
 * row. Styles and colors come from FindResource, which checks this view's resources before the
 * application's. When a cell appears, its root layout's background is set to transparent.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.PresentationLayer.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GDCFileSelectionView : ContentView
	{
		public GDCFileSelectionView()
		{
			InitializeComponent();
		}

        #region Additional list template
        /// <summary>
        /// The factory lambda runs once for each cell the list creates, so every row gets its own
        /// controls and its own Appearing subscription; only the looked-up resource objects are
        /// shared between rows.
        /// </summary>
        DataTemplate CreateAdditionalListTemplate()
        {
            return new DataTemplate(() =>
            {
                var viewCell = new ViewCell();
                viewCell.Appearing += OnLocalAdditionalListAppearing;

                var cellLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                // Each Color cast needs its key to resolve in one of the two dictionaries, because
                // FindResource returns null otherwise and null cannot be unboxed to Color.
                var outerGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = (Color)FindResource("BackgroundColor")
                };
                // The 30-unit first column matches the side bar's WidthRequest, and the star
                // column gives all remaining width to the info grid.
                outerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
                outerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                var sideBar = new BoxView
                {
                    WidthRequest = 30,
                    BackgroundColor = (Color)FindResource("BackgroundColor"),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetColumn(sideBar, 0);
                outerGrid.Children.Add(sideBar);

                var infoGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = (Color)FindResource("BackgroundColor")
                };
                Grid.SetColumn(infoGrid, 1);
                // There are six auto-height rows, 0 to 5, one for each caption/value pair, so each
                // row is as tall as its wrapped text.
                for (int row = 0; row < 6; row++)
                    infoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The 3:7 star split gives captions 30% and values 70% of the info grid's width.
                infoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
                infoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(7, GridUnitType.Star) });

                var separatorLayout = new StackLayout();
                Grid.SetColumnSpan(separatorLayout, 2);
                separatorLayout.Children.Add(new BoxView
                {
                    Style = (Style)FindResource("SeparatorStyle"),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 1,
                    Margin = new Thickness(-20, 0, 0, 0)
                });
                infoGrid.Children.Add(separatorLayout);

                infoGrid.Children.Add(CreateInfoCaption("TXT_TRANSFER_ADDITIONAL_TYPE", 0, new Thickness(10, 5, 0, 0)));
                infoGrid.Children.Add(CreateInfoValue("TypeData", 0, new Thickness(0, 5, 8, 0)));
                infoGrid.Children.Add(CreateInfoCaption("TXT_TRANSFER_ADDITIONAL_FILE", 1, new Thickness(10, 5, 0, 0)));
                infoGrid.Children.Add(CreateInfoValue("FileData", 1, new Thickness(0, 5, 8, 0)));
                infoGrid.Children.Add(CreateInfoCaption("TXT_TRANSFER_ADDITIONAL_DATE", 2, new Thickness(10, 5, 0, 0)));
                infoGrid.Children.Add(CreateInfoValue("DateData", 2, new Thickness(0, 5, 8, 0)));
                infoGrid.Children.Add(CreateInfoCaption("TXT_TRANSFER_ADDITIONAL_DESCRIPTION", 3, new Thickness(10, 5, 0, 0)));
                infoGrid.Children.Add(CreateInfoValue("DescriptionData", 3, new Thickness(0, 5, 8, 0)));
                infoGrid.Children.Add(CreateInfoCaption("TXT_TRANSFER_ADDITIONAL_PDBID", 4, new Thickness(10, 5, 0, 0)));
                infoGrid.Children.Add(CreateInfoValue("PBIDData", 4, new Thickness(0, 5, 8, 0)));
                // Only the last pair has a bottom margin of 5, which pads the end of each cell.
                infoGrid.Children.Add(CreateInfoCaption("TXT_TRANSFER_ADDITIONAL_PARAMETERS", 5, new Thickness(10, 5, 0, 5)));
                infoGrid.Children.Add(CreateInfoValue("ParametersData", 5, new Thickness(0, 5, 8, 5)));

                outerGrid.Children.Add(infoGrid);
                cellLayout.Children.Add(outerGrid);
                viewCell.View = cellLayout;
                return viewCell;
            });
        }

        /// <summary>
        /// The translation key is resolved once, when the label is built, and the result is
        /// assigned as a plain string rather than bound.
        /// </summary>
        Label CreateInfoCaption(string textKey, int row, Thickness margin)
        {
            var label = new Label
            {
                Text = (string)((IMarkupExtension)new TranslateExtension { Text = textKey }).ProvideValue(null),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Style = (Style)FindResource("AdditionalInfoLabelStyle"),
                LineBreakMode = LineBreakMode.CharacterWrap,
                Margin = margin
            };
            Grid.SetColumn(label, 0);
            Grid.SetRow(label, row);
            return label;
        }

        /// <summary>
        /// The path is relative to the cell's BindingContext, which is the list item; for example,
        /// "FileData" shows that item's FileData property.
        /// </summary>
        Label CreateInfoValue(string path, int row, Thickness margin)
        {
            var label = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Style = (Style)FindResource("AdditionalInfoDataStyle"),
                LineBreakMode = LineBreakMode.CharacterWrap,
                Margin = margin
            };
            label.SetBinding(Label.TextProperty, path);
            Grid.SetColumn(label, 1);
            Grid.SetRow(label, row);
            return label;
        }

        /// <summary>
        /// The view's own dictionary wins over the application's when both hold the key. If the key
        /// is in neither, the method returns null.
        /// </summary>
        object FindResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
        #endregion

        #region Event's methods
        /// <summary>
        /// The sender is the cell built by the template, so View is its cellLayout. Only that outer
        /// layout turns transparent; outerGrid and infoGrid keep their resource background.
        /// </summary>
        void OnLocalAdditionalListAppearing(object sender, System.EventArgs e)
        {
            (sender as ViewCell).View.BackgroundColor = Color.Transparent;
        }
        #endregion
    }
}
