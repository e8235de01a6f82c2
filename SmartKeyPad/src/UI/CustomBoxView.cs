/*
 * Recolours a BoxView from three bindable properties. Whichever of IsSelected, ColorNormal or
 * ColorSelected changes, the same callback recomputes Color from the current values of all three,
 * so they can be set in any order.
 */
using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    /// <summary>
    /// BoxView coloured ColorSelected while IsSelected is true and ColorNormal otherwise.
    /// </summary>
    public class CustomBoxView : BoxView
    {
        #region Bindable properties
        /// <summary>
        /// The default is false; until one of the three properties changes, this class does not set
        /// Color, so the box keeps its own colour.
        /// </summary>
        public static readonly BindableProperty IsSelectedProperty =
            BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(CustomBoxView), false, propertyChanged: OnSelectionChanged);

        public static readonly BindableProperty ColorNormalProperty =
            BindableProperty.Create(nameof(ColorNormal), typeof(Color), typeof(CustomBoxView), Color.Default, propertyChanged: OnSelectionChanged);

        public static readonly BindableProperty ColorSelectedProperty =
            BindableProperty.Create(nameof(ColorSelected), typeof(Color), typeof(CustomBoxView), Color.Default, propertyChanged: OnSelectionChanged);

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public Color ColorNormal
        {
            get { return (Color)GetValue(ColorNormalProperty); }
            set { SetValue(ColorNormalProperty, value); }
        }

        public Color ColorSelected
        {
            get { return (Color)GetValue(ColorSelectedProperty); }
            set { SetValue(ColorSelectedProperty, value); }
        }
        #endregion

        private static void OnSelectionChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The callback reads the properties from the view rather than using newValue, because
            // it serves three properties of different types.
            var boxView = (CustomBoxView)bindable;
            boxView.Color = boxView.IsSelected ? boxView.ColorSelected : boxView.ColorNormal;
        }
    }
}
