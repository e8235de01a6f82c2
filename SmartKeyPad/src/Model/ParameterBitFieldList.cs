/*
 * One bit of a bit-field parameter, shown as a checkbox with a label and an editable flag. Setting
 * ImageCheckbox raises a change notification, copies the state into IsSelected and sends
 * "CheckBoxChanged" through MessagingCenter with the item as sender. IsSelected and LabelListItem
 * are plain fields and raise no notification.
 */
namespace SmartKeyPad.Model
{
    public class ParameterBitFieldList : SmartKeyPadBaseModel
    {
        private bool isEditable;
        private bool isSelected;
        private string labelListItem;
        private bool imageCheckbox;
        public ParameterBitFieldList()
        {
        }

        /// <summary>
        /// Copies only the label and IsSelected. ImageCheckbox and IsEditable keep their defaults,
        /// so no message is sent.
        /// </summary>
        public ParameterBitFieldList(ParameterBitFieldList parameterBitFieldList)
        {
            if (parameterBitFieldList != null)
            {
                LabelListItem = parameterBitFieldList.LabelListItem;
                IsSelected = parameterBitFieldList.IsSelected;
            }
        }

        public bool IsEditable
        {
            get
            {
                return isEditable;
            }
            set
            {
                ChangeAndNotify(ref isEditable, value, nameof(IsEditable));
            }
        }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
            }
        }

        public string LabelListItem
        {
            get
            {
                return labelListItem;
            }
            set
            {
                labelListItem = value;
            }
        }

        public bool ImageCheckbox
        {
            get
            {
                return imageCheckbox;
            }
            set
            {
                ChangeAndNotify(ref imageCheckbox, value, nameof(ImageCheckbox));
                IsSelected = imageCheckbox;
                // Sent on every assignment, including the one in an object initializer when the
                // list model builds its items.
                Xamarin.Forms.MessagingCenter.Send(this, "CheckBoxChanged");
            }
        }
    }
}
