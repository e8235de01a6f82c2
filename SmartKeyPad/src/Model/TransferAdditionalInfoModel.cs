namespace SmartKeyPad.Model
{
    /// <summary>
    /// Holds the TransferAdditionalInfoModel object 
    /// </summary>
    public class TransferAdditionalInfoModel
    {
        #region Properties

        /// <summary>
        /// Gets or sets the Type
        /// </summary>
        public string Type
        {
            // Plain data holder with no validation; every field may be null.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Description
        /// </summary>
        public string Description
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Pbid
        /// </summary>
        public string Pbid
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Parameters
        /// </summary>
        public string Parameters
        {
            get;
            set;
        }
        #endregion
    }
}
