using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    /// <summary>
    /// Status lamp. The platform renderer picks the lamp colour from the LED of the binding
    /// context whenever Color is reported changed, so a new LedValue reports Color changed.
    /// </summary>
    public class LedView : ShapeView
    {
        public static readonly BindableProperty LedValueProperty =
            BindableProperty.Create(nameof(LedValue), typeof(LED), typeof(LedView), default(LED), propertyChanged: OnLedValueChanged);

        public LED LedValue
        {
            get { return (LED)GetValue(LedValueProperty); }
            set { SetValue(LedValueProperty, value); }
        }

        private static void OnLedValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((LedView)bindable).OnPropertyChanged(ColorProperty.PropertyName);
        }
    }
}
