/*
 * Swaps a Button's ImageSource between two images. A change of IsSelected, SelectedImage or
 * UnselectedImage runs the same callback, which picks the image from the current values of all
 * three, so the order they are set in does not matter.
 */
using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    /// <summary>
    /// Image button showing SelectedImage while IsSelected is true and UnselectedImage otherwise.
    /// </summary>
    public class CustomButton : Button
    {
        #region Bindable properties
        public static readonly BindableProperty IsSelectedProperty =
            BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(CustomButton), false, propertyChanged: OnSelectionChanged);

        /// <summary>
        /// Both images default to null, so after any change the button shows no image while the
        /// chosen one is unset.
        /// </summary>
        public static readonly BindableProperty SelectedImageProperty =
            BindableProperty.Create(nameof(SelectedImage), typeof(ImageSource), typeof(CustomButton), null, propertyChanged: OnSelectionChanged);

        public static readonly BindableProperty UnselectedImageProperty =
            BindableProperty.Create(nameof(UnselectedImage), typeof(ImageSource), typeof(CustomButton), null, propertyChanged: OnSelectionChanged);

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public ImageSource SelectedImage
        {
            get { return (ImageSource)GetValue(SelectedImageProperty); }
            set { SetValue(SelectedImageProperty, value); }
        }

        public ImageSource UnselectedImage
        {
            get { return (ImageSource)GetValue(UnselectedImageProperty); }
            set { SetValue(UnselectedImageProperty, value); }
        }
        #endregion

        private static void OnSelectionChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var button = (CustomButton)bindable;
            // Example: with IsSelected true and SelectedImage unset, ImageSource becomes null even
            // if UnselectedImage is set.
            button.ImageSource = button.IsSelected ? button.SelectedImage : button.UnselectedImage;
        }
    }
}
