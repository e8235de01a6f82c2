namespace SmartKeyPad.Model
{
    /// <summary>
    /// Holds the TrendModel.
    /// </summary>
    public class TrendModel
    {
        #region Private variables        

        /// <summary>
        /// Holds the SpeedoMeterMainValue value
        /// </summary>
        private float speedoMeterMainValue;

        /// <summary>
        /// Lower end of the main gauge range; it defaults to 0 until set.
        /// </summary>
        private float speedoMeterMainValueMin;

        /// <summary>
        /// Upper end of the main gauge range. With both ends at 0 the range is empty, so callers
        /// must set it before scaling.
        /// </summary>
        private float speedoMeterMainValueMax;

        /// <summary>
        /// Holds the SpeedoMeterSecondValue value
        /// </summary>
        private float speedoMeterSecondValue;

        /// <summary>
        /// Lower end of the second gauge range; it defaults to 0.
        /// </summary>
        private float speedoMeterSecondValueMin;

        /// <summary>
        /// Upper end of the second gauge range; it defaults to 0.
        /// </summary>
        private float speedoMeterSecondValueMax;

        /// <summary>
        /// Holds the SpeedoMeterThirdValue value
        /// </summary>
        private float speedoMeterThirdValue;

        /// <summary>
        /// Lower end of the third gauge range; it defaults to 0.
        /// </summary>
        private float speedoMeterThirdValueMin;

        /// <summary>
        /// Upper end of the third gauge range; it defaults to 0.
        /// </summary>
        private float speedoMeterThirdValueMax;

        /// <summary>
        /// Holds the IxtValue value
        /// </summary>
        private float ixtValue;

        /// <summary>
        /// Lower and upper range of the Ixt gauge. Both default to 0, and no check keeps the
        /// minimum below the maximum.
        /// </summary>
        private float ixtValueMin;
        private float ixtValueMax;

        /// <summary>
        /// Holds the I2xtValue value
        /// </summary>
        private float i2xtValue;

        /// <summary>
        /// Lower end of the I2xt gauge range; it defaults to 0.
        /// </summary>
        private float i2xtValueMin;

        /// <summary>
        /// Upper end of the I2xt gauge range; it defaults to 0.
        /// </summary>
        private float i2xtValueMax;


        /// <summary>
        /// Holds the SpeedoMeterMainUnit
        /// </summary>
        private string speedoMeterMainUnit = string.Empty;

        /// <summary>
        /// Display format of the main gauge value; empty means none is set.
        /// </summary>
        private string speedoMeterMainFormat = string.Empty;
        /// <summary>
        /// Holds the SpeedoMeterSecondUnit
        /// </summary>
        private string speedoMeterSecondUnit = string.Empty;

        /// <summary>
        /// Display format of the second gauge value; empty means none is set.
        /// </summary>
        private string speedoMeterSecondFormat = string.Empty;
        /// <summary>
        /// Holds the SpeedoMeterThirdUnit
        /// </summary>
        private string speedoMeterThirdUnit = string.Empty;

        /// <summary>
        /// Display format of the third gauge value; empty means none is set.
        /// </summary>
        private string speedoMeterThirdFormat = string.Empty;

        /// <summary>
        /// Holds the IxtUnit Value.
        /// </summary>
        private string ixtUnit = string.Empty;

        /// <summary>
        /// I2xtUnit
        /// </summary>
        private string i2xtUnit = string.Empty;

        #endregion

        #region Constructors        

        /// <summary>
        /// All values start at 0 and all units and formats at empty, not null.
        /// </summary>
        public TrendModel()
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the SpeedoMeterMainValue
        /// </summary>
        public float SpeedoMeterMainValue
        {
            // Plain store with no clamping, so the value may lie outside the min and max range.
            get
            {
                return this.speedoMeterMainValue;
            }

            set
            {
                this.speedoMeterMainValue = value;
            }
        }

        /// <summary>
        /// Gets or sets the SpeedoMeterSecondValue
        /// </summary>
        public float SpeedoMeterSecondValue
        {
            get
            {
                return this.speedoMeterSecondValue;
            }

            set
            {
                this.speedoMeterSecondValue = value;
            }
        }

        /// <summary>
        /// Gets or sets the SpeedoMeterThirdValue
        /// </summary>
        public float SpeedoMeterThirdValue
        {
            get
            {
                return this.speedoMeterThirdValue;
            }

            set
            {
                this.speedoMeterThirdValue = value;
            }
        }

        /// <summary>
        /// Gets or sets the IxtValue
        /// </summary>
        public float IxtValue
        {
            get
            {
                return this.ixtValue;
            }

            set
            {
                this.ixtValue = value;
            }
        }

        /// <summary>
        /// Gets or sets the I2xtValue
        /// </summary>
        public float I2xtValue
        {
            get
            {
                return this.i2xtValue;
            }

            set
            {
                this.i2xtValue = value;
            }
        }

        /// <summary>
        /// Gets or sets the I2xtValueMin .
        /// </summary>
        public float I2xtValueMin
        {
            get { return this.i2xtValueMin; }
            set { this.i2xtValueMin = value; }
        }
        /// <summary>
        /// Gets or sets the I2xtValueMax .
        /// </summary>
        public float I2xtValueMax
        {
            get { return this.i2xtValueMax; }
            set { this.i2xtValueMax = value; }
        }

        /// <summary>
        /// Gets or sets the IxtValueMin .
        /// </summary>
        public float IxtValueMin
        {
            get { return this.ixtValueMin; }
            set { this.ixtValueMin = value; }
        }
        /// <summary>
        /// Gets or sets the IxtValueMax .
        /// </summary>
        public float IxtValueMax
        {
            get { return this.ixtValueMax; }
            set { this.ixtValueMax = value; }
        }

        /// <summary>
        /// Gets or sets the SpeedoMeterThirdValueMin .
        /// </summary>
        public float SpeedoMeterThirdValueMin
        {
            get { return this.speedoMeterThirdValueMin; }
            set { this.speedoMeterThirdValueMin = value; }
        }
        /// <summary>
        /// Gets or sets the SpeedoMeterThirdValueMax .
        /// </summary>
        public float SpeedoMeterThirdValueMax
        {
            get { return this.speedoMeterThirdValueMax; }
            set { this.speedoMeterThirdValueMax = value; }
        }

        /// <summary>
        /// Gets or sets the SpeedoMeterSecondValueMin .
        /// </summary>
        public float SpeedoMeterSecondValueMin
        {
            get { return this.speedoMeterSecondValueMin; }
            set { this.speedoMeterSecondValueMin = value; }
        }
        /// <summary>
        /// Gets or sets the SpeedoMeterSecondValueMax .
        /// </summary>
        public float SpeedoMeterSecondValueMax
        {
            get { return this.speedoMeterSecondValueMax; }
            set { this.speedoMeterSecondValueMax = value; }
        }

        /// <summary>
        /// Gets or sets the SpeedoMeterMainValueMin .
        /// </summary>
        public float SpeedoMeterMainValueMin
        {
            get { return this.speedoMeterMainValueMin; }
            set { this.speedoMeterMainValueMin = value; }
        }
        /// <summary>
        /// Gets or sets the SpeedoMeterMainValueMax.
        /// </summary>
        public float SpeedoMeterMainValueMax
        {
            get { return this.speedoMeterMainValueMax; }
            set { this.speedoMeterMainValueMax = value; }
        }


        /// <summary>
        /// Gets or sets the I2xtUnit.
        /// </summary>
        public string I2xtUnit
        {
            get { return this.i2xtUnit; }
            set { this.i2xtUnit = value; }
        }

        /// <summary>
        /// Gets or sets the IxtUnit.
        /// </summary>
        public string IxtUnit
        {
            get { return this.ixtUnit; }
            set { this.ixtUnit = value; }
        }

        /// <summary>
        /// Gets or sets the SpeedoMeterThirdUnit.
        /// </summary>
        public string SpeedoMeterThirdUnit
        {
            get { return this.speedoMeterThirdUnit; }
            set { this.speedoMeterThirdUnit = value; }
        }
        /// <summary>
        /// Gets or sets the SpeedoMeterMainUnit.
        /// </summary>
        public string SpeedoMeterMainUnit
        {
            get { return this.speedoMeterMainUnit; }
            set { this.speedoMeterMainUnit = value; }
        }

        /// <summary>
        /// Gets or sets the SpeedoMeterSecondUnit.
        /// </summary>
        public string SpeedoMeterSecondUnit
        {
            get { return this.speedoMeterSecondUnit; }
            set { this.speedoMeterSecondUnit = value; }
        }

        /// <summary>
        /// Gets or sets the SpeedoMeterMainFormat.
        /// </summary>
        public string SpeedoMeterMainFormat
        {
            get { return this.speedoMeterMainFormat; }
            set { this.speedoMeterMainFormat = value; }
        }

        /// <summary>
        /// Gets or sets the SpeedoMeterSecondFormat.
        /// </summary>
        public string SpeedoMeterSecondFormat
        {
            get { return this.speedoMeterSecondFormat; }
            set { this.speedoMeterSecondFormat = value; }
        }

        /// <summary>
        /// Gets or sets the SpeedoMeterThirdFormat.
        /// </summary>
        public string SpeedoMeterThirdFormat
        {
            get { return this.speedoMeterThirdFormat; }
            set { this.speedoMeterThirdFormat = value; }
        }
        #endregion
    }
}
