using System;
using System.Threading.Tasks;
using SmartKeyPad.Model.Parser;
using SmartKeyPad.Service;
using static SmartKeyPad.Service.DriveService;
using SmartKeyPad.Util;
using SmartKeyPad.Utility;
using SocketLibrary;

namespace SmartKeyPad.Model
{
    /// <summary>
    /// Parameter set text model
    /// </summary>
    public class ParameterSetTextModel
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterSetTextModel"/> class.
        /// </summary>
        public ParameterSetTextModel()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterSetTextModel"/> class.
        /// </summary>
        /// <param name="title">Title</param>
        /// <param name="hexText">Hex text</param>
        /// <param name="inputtext">Input text</param>
        /// <param name="infotext">Info text</param>
        /// <param name="buttonTitle">Button title</param>
        /// <param name="parameterAddress">Parameter address</param>
        public ParameterSetTextModel(string title, string hexText, string inputtext, string infotext, string buttonTitle, string parameterAddress)
        {
            if (null != title)
            {
                this.Title = title;
            }

            if (null != hexText)
            {
                this.LabelHex = hexText;
            }

            if (null != inputtext)
            {
                this.InputText = inputtext;
            }

            if (null != buttonTitle)
            {
                this.ButtonTitle = buttonTitle;
            }

            if (null != infotext)
            {
                this.InfoText = infotext;
            }

            if (null != parameterAddress)
            {
                this.ParameterAddress = parameterAddress;
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the value indicating the lable hex.
        /// </summary>
        /// <value>The lable hex.</value>
        public string LabelHex { get; set; }

        /// <summary>
        /// Gets or sets the value indicating the input text.
        /// </summary>
        /// <value>The input text.</value>
        public string InputText { get; set; }

        /// <summary>
        /// Gets or sets the value indidcating the info text.
        /// </summary>
        /// <value>The info text.</value>
        public string InfoText { get; set; }

        /// <summary>
        /// Gets or sets the value indicating the button title.
        /// </summary>
        /// <value>The button title.</value>
        public string ButtonTitle { get; set; }

        /// <summary>
        /// Gets or sets the value indicating the palce holder text.
        /// </summary>
        /// <value>The place holder text for entry.</value>
        public string PalceholderText { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the info text is visible.
        /// </summary>
        /// <value><c>true</c> if info text is visible; otherwise, <c>false</c>.</value>
        public bool IsInfoTextVisible { get; set; }

        /// <summary>
        /// Gets or sets the value indicating the parameter address.
        /// </summary>
        /// <value>The parameter address.</value>
        public string ParameterAddress { get; set; }

        /// <summary>
        /// Gets or sets the value indicating the parameter type.
        /// </summary>
        /// <value>The parameter type.</value>
        public ParameterTypes ParamType { get; set; }

        /// <summary>
        /// Gets or sets the length of the attribute byte.
        /// </summary>
        /// <value>The length of the attribute byte.</value>
        public int AttrByteLength { get; set; }
        #endregion

        #region Methods

        /// <summary>
        /// Sets the data.
        /// </summary>
        /// <param name="address">Address</param>
        public void SetData(string address)
        {
            // The button title is set before the try block, so the accept button is labelled even
            // if loading fails.
            this.ButtonTitle = LocalisedString.TXT_ACCEPT;
            try
            {
                IndexObjectList indexObjectList = DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList;

                this.ParameterAddress = address;
                this.LabelHex = SettingsService.GetDisplayStringForAddress(address);
                // The byte length is reset so a failed lookup does not keep the length from an
                // earlier address.
                this.AttrByteLength = 0;
                string textValue = string.Empty;

                using (LxdObject lxdObject = DriveServiceInstance.GetIndexObjectSubObject(address, indexObjectList))
                {
                    if (lxdObject != null)
                    {
                        // The simulation default is loaded first; a real actual value below
                        // replaces it.
                        if (ApplicationUtility.IsSimulationInProgress && lxdObject.defaultValue != null)
                        {
                            textValue = lxdObject.GetValueString(lxdObject.defaultValue.attrValue.ToString());
                        }

                        if (null != lxdObject.parameterType)
                        {
                            this.ParamType = lxdObject.parameterType.AttrValue;
                        }

                        if (null != lxdObject.GetBitTextList())
                        {
                            var bitInfo = lxdObject.GetBitTextList();
                        }

                        if (lxdObject.actualValue != null)
                        {
                            // Here parameterType is dereferenced without a null check. If it is
                            // null, this throws, the exception is logged, and Title and InputText
                            // are left unset.
                            if (lxdObject.parameterType.AttrValue == ParameterTypes.String)
                            {
                                // Strings are shown raw. IP addresses are turned into display text
                                // by the object.
                                textValue = lxdObject.actualValue.ToString();
                            }
                            else if (lxdObject.parameterType.AttrValue == ParameterTypes.IPv4Address)
                            {
                                textValue = lxdObject.GetValueString(lxdObject.actualValue.ToString());
                            }
                        }

                        if (null != lxdObject.dataType)
                        {
                            this.AttrByteLength = lxdObject.dataType.attrByteLength;
                        }

                        // Title and InputText are set last, so any failure above leaves them at
                        // their earlier values.
                        this.setNoteForType(lxdObject.parameterType);
                        this.Title = lxdObject.GetName(false);
                        this.InputText = textValue;
                    }
                }
            }
            catch (Exception exception)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, exception.Message, "SetData");
            }
        }

        /// <summary>
        /// Sets the parameter value to drive.
        /// </summary>
        /// <returns>The flag indicating the operation success.</returns>
        public async Task<bool> SetParameterValueToDrive()
        {
            string value = this.InputText;

            try
            {
                // Commas in the IP text are turned into dots before parsing, so "192,168,0,1" is
                // accepted. The address bytes are then written as a single unsigned 32-bit number
                // string.
                if (this.ParamType == ParameterTypes.IPv4Address)
                {
                    value = CommonUtility.ByteArrayToUnSignedIntString(SocketLibrary.Utility.GetIpAddressBytes(this.InputText.Replace(',', '.')), false, 32);
                }
            }
            catch (Exception exception)
            {
                // If parsing fails, the failure is logged and nothing is written.
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, exception.Message, "SetParameterValueToDrive");
                return false;
            }

            return await DriveServiceInstance.WriteParameterValue(this.ParameterAddress, value);
        }

        /// <summary>
        /// Sets the note for type.
        /// </summary>
        /// <param name="parameterType">Parameter type</param>
        private void setNoteForType(ParameterType parameterType)
        {
            // Types other than String and IPv4Address leave InfoText and its visibility as they
            // were.
            if (null != parameterType)
            {
                if (parameterType.AttrValue == ParameterTypes.String)
                {
                    this.InfoText = LocalisedString.TXT_CONTAIN_SPECIAL_CHAR;
                    this.IsInfoTextVisible = true;
                }
                else if (parameterType.AttrValue == ParameterTypes.IPv4Address)
                {
                    this.InfoText = string.Empty;
                    this.IsInfoTextVisible = false;
                }
            }
            else
            {
                this.IsInfoTextVisible = false;
            }
        }
        #endregion
    }
}
