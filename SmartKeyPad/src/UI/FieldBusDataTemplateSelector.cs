/*
 * Picks a fieldbus row layout. A FieldBusModel whose FieldBusLED is LED_HIDE gets
 * WithoutLedTemplate, and every other item, including objects of other types, gets
 * FieldBusTemplate. Both templates come from the public properties, so an unassigned one is
 * returned as null.
 */
using SmartKeyPad.Model;
using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    public class FieldBusDataTemplateSelector : DataTemplateSelector
    {
        #region PublicProperties
        public DataTemplate FieldBusTemplate { get; set; }
        public DataTemplate WithoutLedTemplate { get; set; }
        #endregion

        #region Constructor
        public FieldBusDataTemplateSelector()
        {
        }
        #endregion

        #region Functions

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is FieldBusModel model)
            {
                if (model.FieldBusLED == LED.LED_HIDE)
                {
                    return WithoutLedTemplate;
                }
                else
                {
                    return FieldBusTemplate;
                }
            }
            else
            {
                // Non-FieldBusModel items still get the LED layout rather than null.
                return FieldBusTemplate;
            }
        }
        #endregion
    }
}
