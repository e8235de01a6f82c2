/*
 * One option in the package-update choice list: a label and a selection flag, with
 * ImageRadioButton set to match the flag whenever IsSelected is set. Each setter passes its
 * backing field by reference to the inherited ChangeAndNotify, along with the property name. The
 * copy constructor copies the label and, through the IsSelected setter, the selection and its
 * image flag. A null source leaves an entry with a null label and both flags false.
 */
using SmartKeyPad.Util;

namespace SmartKeyPad.Model
{
    /// <summary>
    /// Holds the UpdateOfPackages
    /// </summary>
    public class UpdateOfPackages : SmartKeyPadBaseModel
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

        public UpdateOfPackages()
        {
        }

        public UpdateOfPackages(UpdateOfPackages updateOfPackages)
        {
            if (updateOfPackages != null)
            {
                this.LabelList = updateOfPackages.LabelList;
                // Copying via the property keeps ImageRadioButton consistent with the copied
                // selection; a plain field copy would leave the image flag at false.
                this.IsSelected = updateOfPackages.IsSelected;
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
                // This is the mirror step: after any IsSelected set, ImageRadioButton equals
                // isSelected, so setting true and then false clears the image flag too.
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
                // Setting ImageRadioButton on its own does not touch IsSelected.
                this.ChangeAndNotify(ref imageRadioButton, value, "ImageRadioButton");
            }
        }
        #endregion
    }
}
