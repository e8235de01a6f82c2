using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    /// <summary>
    /// View drawn by the platform shape renderer in Color.
    /// </summary>
    public class ShapeView : View
    {
        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(ShapeView), Color.Default);

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
    }
}
