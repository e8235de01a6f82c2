/*
 * Bindable base for the label models, holding a label string and a TypeOfTemplate value. Both
 * setters always pass through ChangeAndNotify with no equality check of their own, and the
 * info-text and image models extend it.
 */
using SmartKeyPad.UI;
using Xamarin.Forms;

namespace SmartKeyPad.Model
{
    /// <summary>
    /// CommissioningLabelTextModel
    /// </summary>
    public class CommissioningLabelTextModel : SmartKeyPadBaseModel
    {
        private string itemLabelText;
        private TypeOfTemplate templateTypevalue;

        public string ItemLabelText
        {
            get => this.itemLabelText;

            set
            {
                ChangeAndNotify(ref itemLabelText, value);
            }
        }


        public TypeOfTemplate TemplateTypeValue
        {
            get => this.templateTypevalue;

            set
            {
                ChangeAndNotify(ref templateTypevalue, value);
            }
        }
    }

}
