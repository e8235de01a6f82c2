/*
 * Chooses a radio button item's layout from the TemplateType of a CustomRadioButton.ListofItems.
 * LabelTemplate and LabelInfoTemplate map to the properties of the same name, and any other
 * TemplateType falls through to LabelInfoImageTemplate.
 */
using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    class RadioButtonTemplateSelector : DataTemplateSelector
    {
        public DataTemplate LabelTemplate { get; set; }
        public DataTemplate LabelInfoTemplate { get; set; }
        public DataTemplate LabelInfoImageTemplate { get; set; }
        #region Constructor
        public RadioButtonTemplateSelector()
        {
        }
        #endregion

        #region Functions
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var temp = item as CustomRadioButton.ListofItems;

            if (temp.TemplateType == TypeOfTemplate.LabelTemplate)
            {
                return LabelTemplate;
            }
            else if (temp.TemplateType == TypeOfTemplate.LabelInfoTemplate)
            {
                return LabelInfoTemplate;

            }
            else
            {
                // This branch takes every TemplateType except the two checked above, not only an
                // image variant.
                return LabelInfoImageTemplate;

            }
        }
        #endregion
    }
}
