/*
 * Holds plain data for items. A base class carries the template type, and three subclasses add
 * string properties: a label; a label and info text; or a label, info text and image.
 */
using Xamarin.Forms;

namespace SmartKeyPad.UI
{
    public class TemplateBaseClass
    {
        /// <summary>
        /// All three subclasses inherit this property. As an auto-property, it holds the enum's
        /// default value until it is set.
        /// </summary>
        public TypeOfTemplate TemplateTypeValue { get; set; }
    }

    public class TemplateLabelText : TemplateBaseClass
    {
        public string ItemLabelText { get; set; }
    }

    public class TemplateLabelAndInfoText : TemplateBaseClass
    {

        public string ItemLabelText { get; set; }

        public string ItemInfoText { get; set; }
    }

    public class TemplateLabelInfoTextAndImage : TemplateBaseClass
    {
        public string ItemLabelText { get; set; }

        public string ItemInfoText { get; set; }

        public string ItemImage { get; set; }
    }

}
