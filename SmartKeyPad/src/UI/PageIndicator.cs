/*
 * Draws a centred horizontal row of image dots, one for each step of Count, with the dot at
 * Position using the selected icon. All four bindable properties share one change callback. That
 * callback clears the children and rebuilds the whole row from the current values, so setting the
 * properties in any order gives the same final row.
 */
using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    /// <summary>
    /// Row of Count dots, the one at Position drawn as selected.
    /// </summary>
    public class PageIndicator : StackLayout
    {
        #region Bindable properties
        /// <summary>
        /// A Count of zero or less leaves the row empty, because the building loop never runs.
        /// </summary>
        public static readonly BindableProperty CountProperty =
            BindableProperty.Create(nameof(Count), typeof(int), typeof(PageIndicator), 0, propertyChanged: OnIndicatorChanged);

        /// <summary>
        /// Position is zero-based. A Position outside 0 to Count-1 selects no dot: Count 3 with
        /// Position 3 gives three unselected dots.
        /// </summary>
        public static readonly BindableProperty PositionProperty =
            BindableProperty.Create(nameof(Position), typeof(int), typeof(PageIndicator), 0, propertyChanged: OnIndicatorChanged);

        /// <summary>
        /// IndicatorWidth and IndicatorHeight become the size requests of every dot image; both
        /// default to 10.0.
        /// </summary>
        public static readonly BindableProperty IndicatorWidthProperty =
            BindableProperty.Create(nameof(IndicatorWidth), typeof(double), typeof(PageIndicator), 10.0, propertyChanged: OnIndicatorChanged);

        public static readonly BindableProperty IndicatorHeightProperty =
            BindableProperty.Create(nameof(IndicatorHeight), typeof(double), typeof(PageIndicator), 10.0, propertyChanged: OnIndicatorChanged);

        public int Count
        {
            get { return (int)GetValue(CountProperty); }
            set { SetValue(CountProperty, value); }
        }

        public int Position
        {
            get { return (int)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        public double IndicatorWidth
        {
            get { return (double)GetValue(IndicatorWidthProperty); }
            set { SetValue(IndicatorWidthProperty, value); }
        }

        public double IndicatorHeight
        {
            get { return (double)GetValue(IndicatorHeightProperty); }
            set { SetValue(IndicatorHeightProperty, value); }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// No dots exist until a property changes, since a bindable property's changed callback
        /// does not run for its default value.
        /// </summary>
        public PageIndicator()
        {
            Orientation = StackOrientation.Horizontal;
            HorizontalOptions = LayoutOptions.CenterAndExpand;
        }
        #endregion

        /// <summary>
        /// The dots are made again on every change; there are only a few.
        /// </summary>
        private static void OnIndicatorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var indicator = (PageIndicator)bindable;
            // Without this clear, each change would append a new full set of dots after the old
            // ones.
            indicator.Children.Clear();
            for (int i = 0; i < indicator.Count; i++)
            {
                // Count 3 with Position 1 builds the row unselected, selected, unselected.
                indicator.Children.Add(new Image
                {
                    Source = i == indicator.Position ? IconImageConstants.ICON_SELECTED_PAGEINDICATOR : IconImageConstants.ICON_UNSELECTED_PAGEINDICATOR,
                    WidthRequest = indicator.IndicatorWidth,
                    HeightRequest = indicator.IndicatorHeight
                });
            }
        }
    }
}
