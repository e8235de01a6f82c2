/*
 * Holds the label, info text, image flag and template type of one custom radio button item. Each
 * property's setter passes its backing field by reference, with the new value, to ChangeAndNotify
 * inherited from SmartKeyPadBaseModel instead of assigning it directly.
 */
using SmartKeyPad.UI;
namespace SmartKeyPad.Model
{
   public class CustomRadioButtonModel: SmartKeyPadBaseModel
    {
        private string itemLabel;
        public string ItemLabel {
            get {
                return itemLabel;
            }
            set {
                // Every setter here goes through this base helper, so writing a backing field
                // directly would skip whatever ChangeAndNotify does.
                ChangeAndNotify<string>(ref itemLabel, value);
            }
        }

        private string itemInfo;
        public string ItemInfo {
            get {
                return itemInfo;
            }
            set {
                ChangeAndNotify<string>(ref itemInfo, value);
            }
        }

        private bool imageToSet;
        public bool ImageToSet {
            get {
                return imageToSet;
            }
            set {
                ChangeAndNotify<bool>(ref imageToSet, value);
            }
        }

        private TypeOfTemplate templateTypevalue;
        public TypeOfTemplate TemplateTypeValue
        {
            get
            {
                return templateTypevalue;
            }
            set
            {
                ChangeAndNotify<TypeOfTemplate>(ref templateTypevalue, value);
            }
        }
    }
}
