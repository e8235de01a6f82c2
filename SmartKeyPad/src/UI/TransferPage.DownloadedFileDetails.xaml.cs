/*
 * Builds in code the list cell that shows a downloaded file's extra details on the transfer page.
 * An outer grid puts a 30-unit indent column beside a two-column info grid. The info grid's six
 * rows each pair a translated caption with a label bound to a property of the cell's binding
 * context. Colors and styles are looked up on the page first, then on the application.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SmartKeyPad.UI
{
	public partial class TransferPage : ContentPage
	{
		/// <summary>
		/// One auto-height row for each detail row added below, indices 0 to 5.
		/// </summary>
		private const int AdditionalInfoRowCount = 6;

		private object LoadDownloadAdditionalCell()
		{
			var outerGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = (Color)FindResource("BackgroundColor")
			};
			outerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
			outerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			var indent = new BoxView
			{
				WidthRequest = 30,
				BackgroundColor = (Color)FindResource("BackgroundColor"),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			outerGrid.Children.Add(indent, 0, 0);

			var infoGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = (Color)FindResource("BackgroundColor")
			};
			for (int row = 0; row < AdditionalInfoRowCount; row++)
			{
				infoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			}
			infoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
			infoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(7, GridUnitType.Star) });

			// The separator sits in row 0 with no explicit position and spans both columns, so it
			// shares that cell with the first detail row. Its negative left margin pulls it 20
			// units to the left.
			var separatorLayout = new StackLayout();
			separatorLayout.Children.Add(new BoxView
			{
				Style = (Style)FindResource("SeparatorStyle"),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HeightRequest = 1,
				Margin = new Thickness(-20, 0, 0, 0)
			});
			Grid.SetColumnSpan(separatorLayout, 2);
			infoGrid.Children.Add(separatorLayout);

			AddAdditionalInfoRow(infoGrid, 0, "TXT_TRANSFER_ADDITIONAL_TYPE", "TypeData", 0);
			AddAdditionalInfoRow(infoGrid, 1, "TXT_TRANSFER_ADDITIONAL_FILE", "FileData", 0);
			AddAdditionalInfoRow(infoGrid, 2, "TXT_TRANSFER_ADDITIONAL_DATE", "DateData", 0);
			AddAdditionalInfoRow(infoGrid, 3, "TXT_TRANSFER_ADDITIONAL_DESCRIPTION", "DescriptionData", 0);
			AddAdditionalInfoRow(infoGrid, 4, "TXT_TRANSFER_ADDITIONAL_PDBID", "PBIDData", 0);
			// Only the last row gets a bottom margin of 5, which spaces the end of the cell.
			AddAdditionalInfoRow(infoGrid, 5, "TXT_TRANSFER_ADDITIONAL_PARAMETERS", "ParametersData", 5);

			outerGrid.Children.Add(infoGrid, 1, 0);

			var cellLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
			cellLayout.Children.Add(outerGrid);

			var viewCell = new ViewCell { StyleId = "viewCell", View = cellLayout };
			// The handler is attached before the cell is returned, so it fires when the list shows
			// the cell.
			viewCell.Appearing += OnDownloadAdditionalListAppearing;
			return viewCell;
		}

		/// <summary>
		/// Puts the caption in column 0 (3/10 of the width) and the bound value in column 1 (7/10).
		/// Character wrapping lets long values break mid-word.
		/// </summary>
		private void AddAdditionalInfoRow(Grid grid, int row, string captionKey, string valuePath, double bottomMargin)
		{
			var caption = new Label
			{
				Text = Translate(captionKey),
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Start,
				Style = (Style)FindResource("AdditionalInfoLabelStyle"),
				LineBreakMode = LineBreakMode.CharacterWrap,
				Margin = new Thickness(10, 5, 0, bottomMargin)
			};
			grid.Children.Add(caption, 0, row);

			var value = new Label
			{
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Start,
				Style = (Style)FindResource("AdditionalInfoDataStyle"),
				LineBreakMode = LineBreakMode.CharacterWrap,
				Margin = new Thickness(0, 5, 8, bottomMargin)
			};
			// The path, such as "FileData", is resolved against whatever binding context the cell
			// inherits.
			value.SetBinding(Label.TextProperty, valuePath);
			grid.Children.Add(value, 1, row);
		}

		/// <summary>
		/// A key missing from the page's own resources is read from the application's resource
		/// dictionary instead.
		/// </summary>
		private object FindResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
			{
				return value;
			}
			return Application.Current.Resources[key];
		}
	}
}
