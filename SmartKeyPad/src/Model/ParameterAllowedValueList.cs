/*
 * One choice in a parameter's list of allowed values. It holds a display label, the value to write
 * and a selection state, and raises change notifications through ChangeAndNotify from
 * SmartKeyPadBaseModel.
 */
namespace SmartKeyPad.Model
{
    public class ParameterAllowedValueList : SmartKeyPadBaseModel
    {
        private bool isSelected;
        private bool imageRadioButton;
        public ParameterAllowedValueList()
        {
        }

        /// <summary>
        /// Copies the label, selection and value. A null source leaves an item with default values.
        /// ImageRadioButton is not copied directly but follows from the IsSelected assignment.
        /// </summary>
        public ParameterAllowedValueList(ParameterAllowedValueList parameterAllowedValueList)
        {
            if (parameterAllowedValueList != null)
            {
                LabelListItem = parameterAllowedValueList.LabelListItem;
                IsSelected = parameterAllowedValueList.IsSelected;
                ParameterValue = parameterAllowedValueList.ParameterValue;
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
                ChangeAndNotify(ref isSelected, value, nameof(IsSelected));
                
                // ImageRadioButton always takes the new selection state, even when ChangeAndNotify
                // found no change, so the radio image cannot drift from IsSelected.
                if (isSelected)
                {
                    ImageRadioButton = true;
                }
                else
                {
                    ImageRadioButton = false;
                }
            }
        }

        public string LabelListItem { get; set; }

        public string ParameterValue { get; set; }

        public bool ImageRadioButton
        {
            get
            {
                return imageRadioButton;
            }
            set
            {
                ChangeAndNotify(ref imageRadioButton, value, nameof(ImageRadioButton));
            }
        }
    }
}
