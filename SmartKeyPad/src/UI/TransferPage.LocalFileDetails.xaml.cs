/*
 * Builds, in code, the cell used for each entry of a local file's additional-info list on the
 * transfer page. LoadDataTemplate creates a ViewCell with its own name scope and wires its
 * Appearing event to root's handler. It then nests a stack layout, a two-column row grid with a
 * fixed indent, and a six-row info grid. AddInfoRow fills each info row with a translated caption
 * and a data label bound to a property of the cell's binding context. FindResource supplies styles
 * and colours, searching root's resources before the application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;

namespace SmartKeyPad.UI
{
    public partial class TransferPage : ContentPage
    {
        private sealed partial class AdditionalListTemplate
        {
            internal object LoadDataTemplate()
            {
                var viewCell = new ViewCell();
                // The cell gets its own name scope with "viewCell" registered, so name lookups
                // inside the cell resolve to it.
                var nameScope = new NameScope();
                NameScope.SetNameScope(viewCell, nameScope);
                ((INameScope)nameScope).RegisterName("viewCell", viewCell);
                // StyleId is set to the registered name only when nothing has assigned one
                // already.
                if (viewCell.StyleId == null)
                {
                    viewCell.StyleId = "viewCell";
                }
                // Every time a cell appears, root's OnLocalAdditionalListAppearing runs with that
                // cell as sender.
                viewCell.Appearing += root.OnLocalAdditionalListAppearing;

                var cellLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                var rowGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = (Color)FindResource("BackgroundColor")
                };
                // Column 0 is fixed at 30 units for the indent box, and column 1 takes all
                // remaining width for the info grid.
                rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
                rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                var indent = new BoxView
                {
                    WidthRequest = 30,
                    BackgroundColor = (Color)FindResource("BackgroundColor"),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetColumn(indent, 0);
                rowGrid.Children.Add(indent);

                var infoGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = (Color)FindResource("BackgroundColor")
                };
                Grid.SetColumn(infoGrid, 1);
                // One auto-height row is created for each of the six AddInfoRow calls below,
                // indexed 0 to 5.
                for (int row = 0; row < 6; row++)
                {
                    infoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                }
                // Captions and data split the width 3:7. For example, 200 units of width give 60
                // to captions and 140 to data.
                infoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
                infoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(7, GridUnitType.Star) });

                var separatorLayout = new StackLayout();
                // No row is set, so the separator sits in row 0 behind the first caption and data
                // pair, spanning both columns. The -20 left margin lets the line extend past the
                // grid's left edge.
                Grid.SetColumnSpan(separatorLayout, 2);
                var separator = new BoxView
                {
                    Style = (Style)FindResource("SeparatorStyle"),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 1,
                    Margin = new Thickness(-20, 0, 0, 0)
                };
                separatorLayout.Children.Add(separator);
                infoGrid.Children.Add(separatorLayout);

                AddInfoRow(infoGrid, 0, "TXT_TRANSFER_ADDITIONAL_TYPE", "TypeData", 0);
                AddInfoRow(infoGrid, 1, "TXT_TRANSFER_ADDITIONAL_FILE", "FileData", 0);
                AddInfoRow(infoGrid, 2, "TXT_TRANSFER_ADDITIONAL_DATE", "DateData", 0);
                AddInfoRow(infoGrid, 3, "TXT_TRANSFER_ADDITIONAL_DESCRIPTION", "DescriptionData", 0);
                AddInfoRow(infoGrid, 4, "TXT_TRANSFER_ADDITIONAL_PDBID", "PBIDData", 0);
                // Only the last row gets a bottom margin of 5, which leaves space after the
                // parameters entry.
                AddInfoRow(infoGrid, 5, "TXT_TRANSFER_ADDITIONAL_PARAMETERS", "ParametersData", 5);

                rowGrid.Children.Add(infoGrid);
                cellLayout.Children.Add(rowGrid);
                viewCell.View = cellLayout;
                return viewCell;
            }

            private void AddInfoRow(Grid grid, int row, string captionKey, string dataPath, double bottomMargin)
            {
                // The caption text is translated once, when the cell is built. ProvideValue is
                // given no service provider, so this only works as long as TranslateExtension
                // ignores that argument.
                var caption = new Label
                {
                    Text = (string)((IMarkupExtension)new TranslateExtension { Text = captionKey }).ProvideValue(null),
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start,
                    Style = (Style)FindResource("AdditionalInfoLabelStyle"),
                    LineBreakMode = LineBreakMode.CharacterWrap,
                    Margin = new Thickness(10, 5, 0, bottomMargin)
                };
                Grid.SetColumn(caption, 0);
                Grid.SetRow(caption, row);
                grid.Children.Add(caption);

                var data = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start,
                    Style = (Style)FindResource("AdditionalInfoDataStyle"),
                    LineBreakMode = LineBreakMode.CharacterWrap,
                    Margin = new Thickness(0, 5, 8, bottomMargin)
                };
                // The path resolves against the cell's BindingContext, so each cell shows the
                // named property of its own list item.
                data.SetBinding(Label.TextProperty, dataPath);
                Grid.SetColumn(data, 1);
                Grid.SetRow(data, row);
                grid.Children.Add(data);
            }

            private object FindResource(string key)
            {
                // The page's dictionary is checked first. If it is null or lacks the key, the
                // application's dictionary indexer is used, and that indexer throws if the key is
                // missing there too.
                if (root.Resources != null && root.Resources.TryGetValue(key, out var value))
                {
                    return value;
                }
                return Application.Current.Resources[key];
            }
        }
    }
}
