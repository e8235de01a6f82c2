/*
 * One entry in a radio-style choice list: a label plus a selection flag, where every set of
 * IsSelected also sets ImageRadioButton to the same value, so the radio image follows the
 * selection. Each setter passes its backing field by reference to the inherited ChangeAndNotify,
 * together with the property's name. The copy constructor takes the label and selection from
 * another entry, and through the IsSelected setter it also takes the matching image flag.
 */
using SmartKeyPad.UI;
using SmartKeyPad.Util;

namespace SmartKeyPad.Model
{
    /// <summary>
    /// Holds the SettingParameterDisplay
    /// </summary>
    public class SettingParameterDisplay : SmartKeyPadBaseModel
    {
        #region private Variables

        /// <summary>
        /// Holds the IsSelected
        /// </summary>
        private bool isSelected;

        /// <summary>
        /// Holds the LabelList
        /// </summary>
        private string labelList;

        /// <summary>
        /// Holds the ImageRadioButton
        /// </summary>
        private bool imageRadioButton;

        #endregion

        #region Constructors

        public SettingParameterDisplay()
        {
        }

        public SettingParameterDisplay(SettingParameterDisplay settingParameterDisplay)
        {
            // A null source leaves a blank entry: the label stays null and both flags stay false.
            if (settingParameterDisplay != null)
            {
                this.LabelList = settingParameterDisplay.LabelList;
                // Assigning through the property rather than the field keeps ImageRadioButton
                // matched to the copied selection.
                this.IsSelected = settingParameterDisplay.IsSelected;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the IsSelected
        /// </summary>
        public bool IsSelected
        {
            get 
            {
                return this.isSelected;
            }

            set
            {
                this.ChangeAndNotify(ref isSelected, value, "IsSelected");

                // The branch reads the field after ChangeAndNotify, so ImageRadioButton ends equal
                // to whatever isSelected now holds: true gives true, false gives false.
                if (this.isSelected)
                {
                    this.ImageRadioButton = true;
                }
                else
                {
                    this.ImageRadioButton = false;
                }
            }
        }

        /// <summary>
        /// Gets or sets the LabelList
        /// </summary>
        public string LabelList
        {
            get 
            {
                return this.labelList;
            }

            set
            {
                this.ChangeAndNotify(ref labelList, value, "LabelList");
            }
        }

        /// <summary>
        /// Gets or sets the ImageRadioButton
        /// </summary>
        public bool ImageRadioButton
        {
            get 
            {
                return this.imageRadioButton; 
            }

            set
            {
                // Setting ImageRadioButton directly leaves IsSelected unchanged; the link runs
                // only from IsSelected to the image flag.
                this.ChangeAndNotify(ref imageRadioButton, value, "ImageRadioButton");
            }
        }
        #endregion
    }
}
