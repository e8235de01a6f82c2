/*
 * Builds the three-entry parameter-display choice list and marks the option saved in preferences
 * as selected. SetData must run before the properties are read; until then SettingParameterDisplay
 * is null and Title is unset. Title comes from the first settings label. Each entry's label comes
 * from the constant list by position, and LastItemSelected comes from the stored ParameterDisplay
 * value cast to int.
 */
using System;
using System.Collections.ObjectModel;
using SmartKeyPad.Common;
using SmartKeyPad.Util;

namespace SmartKeyPad.Model
{
    /// <summary>
    /// Holds the SettingParameterDisplayModel
    /// </summary>
    public class SettingParameterDisplayModel
    {
        #region Constructors

        public SettingParameterDisplayModel()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the SettingParameterDisplay
        /// </summary>
        public ObservableCollection<SettingParameterDisplay> SettingParameterDisplay
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Title
        /// </summary>
        public string Title
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the LastItemSelected
        /// </summary>
        public int LastItemSelected
        {
            get;
            set;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Each call creates a new collection, so a caller still holding the previous collection
        /// keeps the old entry instances.
        /// </summary>
        public void SetData()
        {
            try
            {
                var listData = AppConstants.SettingsParameterDisplayList;
                this.Title = AppConstants.SettingsLabelList[0];
                this.SettingParameterDisplay = new ObservableCollection<SettingParameterDisplay>();
                // Entries are added in listData order, so positions 0 to 2 here are the positions
                // that the stored choice's int value indexes below; for example, a stored value of
                // 1 selects the second entry.
                this.SettingParameterDisplay.Add(new SettingParameterDisplay()
                {
                    LabelList = listData[0],
                    IsSelected = false
                });
                this.SettingParameterDisplay.Add(new SettingParameterDisplay()
                {
                    LabelList = listData[1],
                    IsSelected = false
                });
                this.SettingParameterDisplay.Add(new SettingParameterDisplay()
                {
                    LabelList = listData[2],
                    IsSelected = false
                });
                
                this.LastItemSelected = (int)AppPreferencesData.ParameterDisplay;
                // A value of -1 leaves all three entries unselected. A value of 3 or more throws
                // when indexing; the catch logs it, and the list stays built with no entry
                // selected.
                if (this.LastItemSelected > -1)
                {
                    this.SettingParameterDisplay[this.LastItemSelected].IsSelected = true;
                }
            }
            catch (Exception exception)
            {
                // Only the message is logged and nothing is rethrown, so callers see no failure
                // and must check the properties themselves.
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, exception.Message, "SetData");
            }
        }
        #endregion
    }
}
