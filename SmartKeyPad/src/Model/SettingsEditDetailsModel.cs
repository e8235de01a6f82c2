using System;
using SmartKeyPad.UI;
using SmartKeyPad.Util;

namespace SmartKeyPad.Model
{
    /// <summary>
    /// Holds SettingsEditDetailsModel
    /// </summary>
    public class SettingsEditDetailsModel : SmartKeyPadBaseModel
    {
        #region Private Variables
        
        /// <summary>
        /// Holds the settings
        /// </summary>
        private Setting setting;

        #endregion

        #region Constructors

        public SettingsEditDetailsModel()
        {
        }

        /// <summary>
        /// The setting is kept for SetData. The parameterless constructor leaves it null, so
        /// SetData then throws and only logs.
        /// </summary>
        public SettingsEditDetailsModel(Setting setting)
        {
            this.setting = setting;
        }

        #endregion
        
        #region Properties
        /// <summary>
        /// Gets or sets the Title
        /// </summary>
        public string Title
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the LabelText
        /// </summary>
        public string LabelText
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether IsEdit
        /// </summary>
        public bool IsEdit
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether IsWrite
        /// </summary>
        public bool IsWrite
        {
            get;
            set;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Fills the title and info text from the setting and opens the page in edit mode, not
        /// write mode.
        /// </summary>
        public void SetData()
        {
            try
            {
                this.Title = setting.LabelText;
                this.LabelText = setting.LabelInfoText;
                this.IsEdit = true;
                this.IsWrite = false;
            }
            catch (Exception exception)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, exception.Message, "SetData");
            }
        }
        #endregion
    }
}
