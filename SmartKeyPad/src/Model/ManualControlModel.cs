/*
 * A process-wide view model for one manual-control slider. It keeps an integer value between a
 * minimum and a maximum (0 and 100 at start, with 50 as the value) and a display string made from
 * that value and a unit (initially "Hz"). Setting ProgressBarValue rebuilds ProgressBarValueStr,
 * so a bound view gets both. Two nested classes hold only boolean readiness flags and have no
 * logic.
 */
using SmartKeyPad.Model.Parser;
using SmartKeyPad.Utility;
using SmartKeyPad.Util;
using System;

namespace SmartKeyPad.Model
{
    public class ManualControlModel : SmartKeyPadBaseModel
    {
        /// <summary>
        /// The single shared instance is created when the class is first used; the public setter
        /// below lets callers replace it.
        /// </summary>
        private static ManualControlModel manualControlSharedInstace = new ManualControlModel();
        
        // manual control progress bar value
        private int progressBarValue;
        /// <summary>
        /// Cached display text of the form "&lt;value&gt; &lt;unit&gt;", rebuilt each time
        /// ProgressBarValue is set.
        /// </summary>
        private string progressBarValueStr;
        private string progressBarValueUnit;

        // progress bar min and max value
        private int minProgressBarValue;
        private int maxProgressBarValue;

        /// <summary>
        /// The constructor is private, so instances come only from the static field unless the
        /// shared-instance setter is given one from elsewhere.
        /// </summary>
        private ManualControlModel()
        {
            minProgressBarValue = 0;
            maxProgressBarValue = 100;
            progressBarValue = 50;
            ProgressBarValueUnit = "Hz";
        }
       
        public static ManualControlModel ManualControlSharedInstace
        {
            get { return manualControlSharedInstace; }
            set { manualControlSharedInstace = value; }
        }
        
        public int ProgressBarValue
        {
            get
            {
                return progressBarValue;
            }

            set
            {
                ChangeAndNotify(ref progressBarValue, value);
                // The field is read back after ChangeAndNotify, so this line depends on that call
                // having stored the new value. Values outside Min/Max are kept as given; there is
                // no range check here.
                progressBarValueStr = progressBarValue.ToString();
                progressBarValueStr = progressBarValueStr.Replace('.', ',');
                // Goes through the property setter so the composed text also passes through
                // ChangeAndNotify. For example, a value of 50 with unit "Hz" gives "50 Hz".
                ProgressBarValueStr = progressBarValueStr + " " + ProgressBarValueUnit;

            }
        }

        public string ProgressBarValueStr
        {
            get
            {
                return progressBarValueStr;
            }

            set
            {
                ChangeAndNotify(ref progressBarValueStr, value);
            }
        }
        
        public int MinProgressBarValue
        {
            get
            {
                return minProgressBarValue;
            }

            set
            {
                ChangeAndNotify(ref minProgressBarValue, value);
            }
        }

        public int MaxProgressBarValue
        {
            get
            {
                return maxProgressBarValue;
            }

            set
            {
                ChangeAndNotify(ref maxProgressBarValue, value);
            }
        }

        public string ProgressBarValueUnit
        {
            get
            {
                return progressBarValueUnit;
            }

            set
            {
                // Plain assignment: a new unit shows in ProgressBarValueStr only the next time
                // ProgressBarValue is set.
                progressBarValueUnit = value;
            }
        }

        /// <summary>
        /// Holds only flags; nothing in this file reads or writes them.
        /// </summary>
        public class ManualControlCheckReadyToTakeControlModel
        {
            public bool _fullControl;
            public bool _notInhibited;
        }

        public class ManualControlCheckReadyToRunModel
        {
            public bool _notManualMode;
            public bool _notReady;
            public bool _faultActive;
            public bool _noVoltage;
            public bool _quickStop;
            public bool _stoActive;
        }
    }
}
