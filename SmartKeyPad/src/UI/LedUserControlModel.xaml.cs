/*
 * Shows an LED state as an image inside a layout. The bindable LedValueProperty, bound two-way and
 * defaulting to LED_HIDE, sends each change through LedValueChanged to the LedValue setter. The
 * setter picks the image file that Icon displays.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    public partial class LedUserControlModel : StackLayout
    {
        private const string strLedValue = nameof(LedValue);
        /// <summary>
        /// Casts the bindable to this control and the new value to LED, then runs the LedValue
        /// setter so that the image follows the bound value.
        /// </summary>
        static void LedValueChanged(BindableObject bindable, object oldvalue, object newvalue) => ((LedUserControlModel)bindable).LedValue = (LED)newvalue;


        public static readonly BindableProperty LedValueProperty = BindableProperty.Create(strLedValue,
                                      typeof(LED),
                                      declaringType: typeof(LED),
                                      defaultValue: LED.LED_HIDE,
                                      defaultBindingMode: BindingMode.TwoWay,
                                      propertyChanged: LedValueChanged);


        public LED LedValue
        {
            get
            {
                return LED.LED_HIDE;
            }

            set
            {
                // Each colour maps to one image file. LED_WHITE uses the off image, LED_HIDE
                // clears the source with an empty string, and any other value leaves the current
                // image as it is.
                switch (value)
                {
                    case LED.LED_RED:
                        Icon.ImageSource = "ic_led_red.png";
                        break;
                    case LED.LED_YELLOW:
                        Icon.ImageSource = "ic_led_yellow.png";
                        break;
                    case LED.LED_GREEN:
                        Icon.ImageSource = "ic_led_green.png";
                        break;
                    case LED.LED_WHITE:
                        Icon.ImageSource = "ic_led_off.png";
                        break;
                    case LED.LED_HIDE:
                        Icon.ImageSource = string.Empty;
                        break;
                    default:
                        break;
                }
            }
        }

        public LedUserControlModel()
        {
            // This must run before any LedValue assignment, because the setter writes to Icon.
            InitializeComponent();
        }
    }
}
