/*
 * Holds a drive's parsed description data and converts parameter values between the forms used for
 * storage, comparison and display. Each Load method parses one file through
 * XMLParserService.ParseLXD into one property; a failed parse is logged and leaves that property
 * unchanged. Parameters are found by an "index:subindex" key, built from addresses stripped of
 * leading zeros and looked up through DriveService in IndexObjectList, so that list must be loaded
 * before DriveType, UpdateActualValue or GetReadParamValues are used. Integer values are scaled by
 * a display factor of numerator divided by denominator, which also decides how many decimals are
 * shown.
 */
using System;
using System.Globalization;
using SmartKeyPad.Model.Parser;
using SmartKeyPad.Service;
using SmartKeyPad.Util;
using System.Text;

namespace SmartKeyPad.Model
{
    public class DriveDescription
    {
        #region Public Properties

        public IndexObjectList IndexObjectList { get; set; }
        public ErrorList ErrorList { get; set; }
        public Menu MenuList { get; set; }
        public Identity Identity { get; set; }
        public DescriptionInformation DescriptionInformation { get; set; }
        public ParameterAddressMappingList ParameterAddressMappingList { get; set; }
        public StringTable LocaleStrings { get; set; }
        /// <summary>
        /// Takes the default value of the first index object, splits it at every colon and returns
        /// the third field, so "a:b:c" yields "c". An empty list, a missing default or fewer than
        /// three fields throws instead of returning a value.
        /// </summary>
        public string DriveType
        {
            get{ return IndexObjectList.indexObjectList[0].defaultValue.attrValue.Split(':')[2]; }
        }
        #endregion

        #region Private Helpers
        /// <summary>
        /// Gets a value indicating whether the specified value is an integer.
        /// </summary>
        /// <returns><c>true</c> if this instance is integer the specified value; otherwise, <c>false</c>.</returns>
        /// <param name="value">The value to test</param>
        bool getIsInteger(double value)
        {
            // Treats a value as whole when it lies within 1E-6 of its rounded value, which absorbs
            // floating-point error from Math.Log10: Log10(1000) gives 3 and counts as whole, while
            // Log10(50), about 1.699, does not. An infinite input, such as Log10(0), yields NaN in
            // the subtraction and reads as not whole.
            return Math.Abs(value - Math.Round(value)) < 1E-6;
        }
        /// <summary>
        /// Removes leading zeros so that differently padded addresses produce the same lookup key,
        /// but stops at a single "0": "0012" becomes "12", "000" becomes "0", and an empty string
        /// is returned unchanged.
        /// </summary>
        string getAddress(string addrStr)
        {
            while (addrStr.StartsWith("0", StringComparison.CurrentCultureIgnoreCase) && !addrStr.Equals("0"))
            {
                addrStr = addrStr.Substring(1);
            }
            return addrStr;
        }
        /// <summary>
        /// Converts an object's default value into a typed raw value. Strings and FLOAT_32 values
        /// stay as text. Integer types become a long, or a double when a decimal point is present,
        /// divided by the display factor. Booleans become "true" or "false". The result is null
        /// when there is no default or data type, when an integer default is empty or fails to
        /// parse, or when the data type is not handled by the switch.
        /// </summary>
        object getDefaultValueAsRaw(LxdObject lxdObject)
        {
            object defaultValue = null;
            Default defaultData = lxdObject.defaultValue;
            if (defaultData != null && defaultData.attrValue != null && lxdObject.dataType != null)
            {
                switch (lxdObject.dataType.ArrValue)
                {
                    case GCIParameterDataType.VISIBLE_STRING:
                    case GCIParameterDataType.OCTET_STRING:
                        defaultValue = defaultData.attrValue.ToString();
                        break;
                    case GCIParameterDataType.INTEGER_8:
                    case GCIParameterDataType.INTEGER_16:
                    case GCIParameterDataType.INTEGER_32:
                    case GCIParameterDataType.UNSIGNED_8:
                    case GCIParameterDataType.UNSIGNED_16:
                    case GCIParameterDataType.UNSIGNED_32:
                    case GCIParameterDataType.UNSIGNED_64:
                        if (!string.IsNullOrEmpty(defaultData.attrValue.ToString()))
                        {
                            double factor = GetFactorForDisplay(lxdObject);
                            try
                            {
                                // A comma is turned into a point first, so "2,5" and "2.5" both
                                // take the double branch while "250" takes the long branch.
                                var parsedValue = defaultData.attrValue.ToString().Replace(',', '.');
                                if (parsedValue.Contains("."))
                                {
                                    defaultValue = Convert.ToDouble(parsedValue);
                                }
                                else
                                {
                                    defaultValue = Convert.ToInt64(parsedValue);
                                }
                                // The number is divided by the display factor: with numerator 1
                                // and denominator 4 the factor is 0.25, and a default of "250"
                                // becomes 1000. A factor of exactly 1 leaves the long or double as
                                // parsed.
                                if (!factor.Equals(1d))
                                {
                                    defaultValue =
                                        double.Parse((Convert.ToDouble(defaultValue) / factor).ToString());
                                }
                            }
                            catch (Exception e)
                            {
                                // If the text cannot be converted, the failure is only logged and
                                // null is returned.
                                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
                            }
                        }
                        break;
                    case GCIParameterDataType.FLOAT_32:
                        defaultValue = defaultData.attrValue.ToString();
                        break;
                    case GCIParameterDataType.BOOLEAN:
                        char[] charSpaceZero = { ' ', '0' };
                        // Any run of spaces and zeros, such as "0" or "00", trims to empty and
                        // reads as false; every other value reads as true.
                        if (defaultData.attrValue.ToString().Trim(charSpaceZero).Length == 0)
                        {
                            defaultValue = "false";
                        }
                        else
                        {
                            defaultValue = "true";
                        }
                        break;
                }
            }
            return defaultValue;
        }
        /// <summary>
        /// Turns a raw value into display text. Integer values are cut at any decimal point, parsed
        /// as long and multiplied by the display factor; other handled types become text; the
        /// result is then formatted by GetDisplayValueFromType. For example, "2500" with numerator
        /// 1 and denominator 10 becomes a double of about 250, shown with one decimal as "250.0" in
        /// a culture that uses a point. A null value or missing data type gives an empty string,
        /// and an integer that fails to parse leaves tempValue null, which also formats as empty.
        /// </summary>
        string getDisplayValueFromRaw(LxdObject lxdObject, object value)
        {
            string displayValue = string.Empty;
            if (value != null && lxdObject.dataType != null)
            {
                object tempValue = null;
                switch (lxdObject.dataType.ArrValue)
                {
                    case GCIParameterDataType.VISIBLE_STRING:
                    case GCIParameterDataType.OCTET_STRING:
                        tempValue = value.ToString();
                        break;
                    case GCIParameterDataType.INTEGER_8:
                    case GCIParameterDataType.INTEGER_16:
                    case GCIParameterDataType.INTEGER_32:
                    case GCIParameterDataType.UNSIGNED_8:
                    case GCIParameterDataType.UNSIGNED_16:
                    case GCIParameterDataType.UNSIGNED_32:
                    case GCIParameterDataType.UNSIGNED_64:
                        if (!string.IsNullOrEmpty(value.ToString()))
                        {
                            string tempStr = value.ToString().Replace(',', '.');
                            if (tempStr.Contains("."))
                            {
                                // Truncates rather than rounds, so "12.7" is read as 12 and "-3.9"
                                // as -3.
                                tempStr = tempStr.Split('.')[0];
                            }
                            double factor = GetFactorForDisplay(lxdObject);
                            try
                            {
                                tempValue = long.Parse(tempStr);
                                if (!factor.Equals(1d))
                                {
                                    // The long becomes a double only when scaling is needed, so
                                    // with a factor of 1 it stays a long, which
                                    // GetDisplayValueFromType prints without decimals.
                                    tempValue = double.Parse(tempValue.ToString()) * factor;
                                }
                            }
                            catch (Exception e)
                            {
                                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
                            }
                        }
                        break;
                    case GCIParameterDataType.FLOAT_32:
                        tempValue = value.ToString();
                        break;
                    case GCIParameterDataType.BOOLEAN:
                        char[] charSpaceZero = { ' ', '0' };
                        if (value.ToString().Trim(charSpaceZero).Length == 0)
                        {
                            tempValue = "false";
                        }
                        else
                        {
                            tempValue = "true";
                        }
                        break;
                }
                displayValue = GetDisplayValueFromType(lxdObject, tempValue);
            }
            return displayValue;
        }
        /// <summary>
        /// Reads the stored actual value into a comparable raw form. Integer types are parsed to a
        /// double with no display-factor scaling, strings and FLOAT_32 stay as text, and booleans
        /// become "true" or "false". A null actual value, a missing data type, empty integer text
        /// or a parse failure returns null, which UpdateActualValue treats as having no current
        /// value.
        /// </summary>
        object getActualValueAsRaw(LxdObject lxdObject)
        {
            object actualValue = null;
            try
            {
                if (lxdObject.actualValue != null && lxdObject.dataType != null)
                {
                    switch (lxdObject.dataType.ArrValue)
                    {
                        case GCIParameterDataType.VISIBLE_STRING:
                        case GCIParameterDataType.OCTET_STRING:
                            actualValue = lxdObject.actualValue.ToString();
                            break;
                        case GCIParameterDataType.INTEGER_8:
                        case GCIParameterDataType.INTEGER_16:
                        case GCIParameterDataType.INTEGER_32:
                        case GCIParameterDataType.UNSIGNED_8:
                        case GCIParameterDataType.UNSIGNED_16:
                        case GCIParameterDataType.UNSIGNED_32:
                        case GCIParameterDataType.UNSIGNED_64:
                            if (!string.IsNullOrEmpty(lxdObject.actualValue.ToString()))
                            {
                                try
                                {
                                    actualValue = double.Parse(lxdObject.actualValue.ToString());
                                }
                                catch (Exception e)
                                {
                                    CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
                                }
                            }
                            break;
                        case GCIParameterDataType.FLOAT_32:
                            actualValue = lxdObject.actualValue.ToString();
                            break;
                        case GCIParameterDataType.BOOLEAN:
                            char[] charSpaceZero = { ' ', '0' };
                            if (lxdObject.actualValue.ToString().Trim(charSpaceZero).Length == 0)
                            {
                                actualValue = "false";
                            }
                            else
                            {
                                actualValue = "true";
                            }
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
            return actualValue;
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Loads the index object list.
        /// </summary>
        /// <param name="filePath">File path.</param>
        public void LoadIndexObjectList(string filePath)
        {
            try
            {
                IndexObjectList = XMLParserService.ParseLXD<IndexObjectList>(filePath);
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
        }
        /// <summary>
        /// Loads the error list.
        /// </summary>
        /// <param name="filePath">File path.</param>
        public void LoadErrorList(string filePath)
        {
            try
            {
                ErrorList = XMLParserService.ParseLXD<ErrorList>(filePath);
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
        }
        /// <summary>
        /// Loads the menu list.
        /// </summary>
        /// <param name="filePath">File path.</param>
        public void LoadMenuList(string filePath)
        {
            try
            {
                MenuList = XMLParserService.ParseLXD<Menu>(filePath);
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
        }
        /// <summary>
        /// Loads the locale string.
        /// </summary>
        /// <param name="filePath">File path.</param>
        public void LoadLocaleString(string filePath)
        {
            try
            {
                LocaleStrings = XMLParserService.ParseLXD<StringTable>(filePath);
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
        }
        /// <summary>
        /// Loads the parameter address mapping list.
        /// </summary>
        /// <param name="filePath">File path.</param>
        public void LoadParameterAddressMappingList(string filePath)
        {
            try
            {
                ParameterAddressMappingList = XMLParserService.ParseLXD<ParameterAddressMappingList>(filePath);
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
        }
        /// <summary>
        /// Loads the identity list.
        /// </summary>
        /// <param name="filePath">File path.</param>
        public void LoadIdentityList(string filePath)
        {
            try
            {
                Identity = XMLParserService.ParseLXD<Identity>(filePath);
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
        }

        public void LoadDescriptionInformation(string filePath)
        {
            try
            {
                DescriptionInformation = XMLParserService.ParseLXD<DescriptionInformation>(filePath);
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
        }
        /// <summary>
        /// Gets the factor for display.
        /// </summary>
        /// <returns>The factor for display.</returns>
        /// <param name="lxdObject">Lxd object.</param>
        public double GetFactorForDisplay(LxdObject lxdObject)
        {
            // Returns numerator divided by denominator, or 1 when the object has no display
            // factor; numerator 1 and denominator 100 give 0.01. Both operands are doubles, so a
            // zero denominator yields infinity or NaN instead of throwing.
            double factor = 1;
            try
            {
                if (lxdObject.displayFactor != null)
                {
                    double numerator = lxdObject.displayFactor.AttrNumerator;
                    double denominator = lxdObject.displayFactor.AttrDenominator;
                    factor = numerator / denominator;
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
            return factor;
        }
        /// <summary>
        /// Gets the value from correct format default | actual | upper | lower
        /// </summary>
        /// <returns>The value from correct format.</returns>
        /// <param name="lxdObject">Lxd object.</param>
        /// <param name="value">Value.</param>
        public string GetValueFromCorrectFormat(LxdObject lxdObject, object value)
        {
            // Converts a value into text according to the object's data type. Integer text may
            // carry an "h" suffix and is divided by the display factor. FLOAT_32 hex text is
            // decoded into a float string. Booleans become "1" or "0", and strings pass through. A
            // null value, a missing data type, an unhandled type or any failure gives null, and
            // failures are logged.
            string displayValue = null;
            try
            {
                if (value != null && lxdObject.dataType != null)
                {
                    switch (lxdObject.dataType.ArrValue)
                    {
                        case GCIParameterDataType.VISIBLE_STRING:
                        case GCIParameterDataType.OCTET_STRING:
                            displayValue = value.ToString();
                            break;
                        case GCIParameterDataType.INTEGER_8:
                        case GCIParameterDataType.INTEGER_16:
                        case GCIParameterDataType.INTEGER_32:
                        case GCIParameterDataType.UNSIGNED_8:
                        case GCIParameterDataType.UNSIGNED_16:
                        case GCIParameterDataType.UNSIGNED_32:
                        case GCIParameterDataType.UNSIGNED_64:
                            // With the suffix, "FAh" becomes "250" before scaling; the check
                            // ignores case, so "fah" is handled the same way.
                            if (value.ToString().EndsWith("h", StringComparison.CurrentCultureIgnoreCase))
                            {
                                // The "h" suffix is removed and the digits before it are read as
                                // hexadecimal, then passed on as decimal text.
                                value = Convert.ToInt64(value.ToString().Substring(0, value.ToString().Length - 1), 16).ToString(CultureInfo.InvariantCulture);
                            }
                            DisplayFactor displayFactor = lxdObject.displayFactor;
                            // Scaling happens only when a display factor exists. The text is
                            // parsed with the invariant culture after commas become points and is
                            // divided by the factor, so "25" with numerator 1 and denominator 4
                            // gives "100"; Convert.ToString then uses the current culture. Without
                            // a factor the text passes through unchanged, and a parse failure is
                            // logged and leaves the result null.
                            if (!string.IsNullOrEmpty(value.ToString()) && displayFactor != null)
                            {
                                try
                                {
                                    displayValue = Convert.ToString(double.Parse(value.ToString().Replace(',', '.'), CultureInfo.InvariantCulture) / GetFactorForDisplay(lxdObject));
                                }
                                catch (Exception e)
                                {
                                    CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
                                }
                            }
                            else
                            {
                                displayValue = value.ToString();
                            }
                            break;
                        case GCIParameterDataType.FLOAT_32:
                            var gdcService = GDCFileService.GDCFileServiceSharedInstance;
                            byte[] floatByteArray = new byte[8];
                            floatByteArray = CommonUtility.GetByteArrayFromHexString(value.ToString());
                            floatByteArray = gdcService.RotateByteArray(floatByteArray);
                            value = CommonUtility.ByteArrayToFloatString(floatByteArray);
                            displayValue = value.ToString();
                            break;
                        case GCIParameterDataType.BOOLEAN:
                            // The comparison is exact and case-sensitive: only the string "True"
                            // gives "1", while "true", "1" or a boxed boolean give "0".
                            if (value.Equals("True"))
                            {
                                displayValue = "1";
                            }
                            else
                            {
                                displayValue = "0";
                            }
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
            return displayValue;
        }
        /// <summary>
        /// Updates the actual value.
        /// </summary>
        /// <returns><c>true</c>, if actual value was updated, <c>false</c> otherwise.</returns>
        /// <param name="address">Address.</param>
        /// <param name="subAddress">Sub address.</param>
        /// <param name="newValue">New value.</param>
        /// <param name="errorWhileReading">If set to <c>true</c> error while reading.</param>
        public bool UpdateActualValue(string address, string subAddress, object newValue, bool errorWhileReading)
        {
            // Stores a new actual value for the object at address:subAddress and reports whether
            // it changed. A null new value always clears the stored value and counts as a change.
            // When there is no comparable old value, the new one is always taken. Otherwise the
            // value is replaced only when neither the old raw value's text nor the old value
            // itself equals the new one. The read-error flag is updated whenever the object
            // exists, and an unknown address returns false.
            bool hasChanges = false;
            try
            {
                address = getAddress(address);
                subAddress = getAddress(subAddress);
                LxdObject lxdObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(address + AppConstants.COLON + subAddress, IndexObjectList);
                if (lxdObject != null)
                {				
                    if (newValue == null)
                    {
                        lxdObject.actualValue = newValue;
                        hasChanges = true;
                        lxdObject.HasErrorWhileReading = errorWhileReading;
                    }
                    else if (getActualValueAsRaw(lxdObject) == null)
                    {
                        lxdObject.actualValue = newValue;
                        hasChanges = true;
                        lxdObject.HasErrorWhileReading = errorWhileReading;
                    }
                    else
                    {
						var oldValue = getActualValueAsRaw(lxdObject);
                        // Integer actual values come back as doubles, so the text comparison
                        // matters: an old value of 5 reads as the double 5, whose text "5" equals
                        // a new string "5", and no change is recorded.
                        if(oldValue != null &&
                            !oldValue.ToString().Equals(newValue) &&
                            !oldValue.Equals(newValue))
                        {
                            lxdObject.actualValue = newValue;
                            hasChanges = true;
                        }
                        lxdObject.HasErrorWhileReading = errorWhileReading;
                    }
                    
                    //Update Write Protection State
                    if (lxdObject is IndexObject)
                    {
                        // The write-protection state is recalculated only when the object with
                        // index 2040 received a changed, non-null value.
                        object indexObj = (lxdObject as IndexObject).AttrIndex;
                        if (indexObj != null)
                        {
                            if (indexObj.ToString().Equals(2040.ToString()) && newValue != null && hasChanges)
                            {
                                WriteProtectionState sessionFlag = WriteProtectionState.AllWritable;

                                // Bit 0 wins over bit 1: 1 or 3 give NothingWritable, 2 gives
                                // FavoritesWritable, and 0 leaves AllWritable. Non-integer text
                                // makes int.Parse throw; the exception is logged, and true is
                                // still returned because the value was already stored.
                                int temp = int.Parse(newValue.ToString());
                                if ((temp & 0x01) == 0x01)
                                {
                                    sessionFlag = WriteProtectionState.NothingWritable;
                                }
                                else if ((temp & 0x02) == 0x02)
                                {
                                    sessionFlag = WriteProtectionState.FavoritesWritable;
                                }
                                // Without a connected drive the computed state is discarded.
                                if (DriveService.DriveServiceInstance.ConnectedDrive != null)
                                {
                                    DriveService.DriveServiceInstance.ConnectedDrive.WriteProtectionState = sessionFlag;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
            return hasChanges;
        }
        /// <summary>
        /// Gets the read parameter values.
        /// </summary>
        /// <returns>The read parameter values.</returns>
        /// <param name="valueType">Value type.</param>
        /// <param name="address">Address.</param>
        /// <param name="subAddress">Sub address.</param>
        /// <param name="value">Value.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public T GetReadParamValues<T>(ReadValueParams valueType, string address, string subAddress, string value = "")
        {
            // Looks up the object and returns one facet of it, chosen by valueType; value is used
            // only for the display-string case. Unknown objects, objects without a data type and
            // unhandled valueType values return default(T). The final cast runs outside the try,
            // so T must match the runtime type the chosen branch produces, such as
            // GCIParameterDataType for the data-type case or string for the display string.
            object returnValue = default(T);
            try
            {
                address = getAddress(address);
                subAddress = getAddress(subAddress);
                LxdObject lxdObject = DriveService.DriveServiceInstance.GetIndexObjectSubObject(address + AppConstants.COLON + subAddress, IndexObjectList);
                if (lxdObject != null && lxdObject.dataType != null)
                {
                    switch (valueType)
                    {
                        case ReadValueParams.VALUE_TYPE_ACTUAL:
                            returnValue = getActualValueAsRaw(lxdObject);
                            break;
                        case ReadValueParams.VALUE_TYPE_DATA_LENGTH:
                            if (lxdObject.dataType != null)
                            {
                                returnValue = lxdObject.dataType.attrByteLength;
                            }
                            break;
                        case ReadValueParams.VALUE_TYPE_DATA_TYPE:
                            returnValue = GCIParameterDataType.NONE;
                            if (lxdObject.dataType != null)
                            {
                                returnValue = lxdObject.dataType.ArrValue;
                            }
                            break;
                        case ReadValueParams.VALUE_TYPE_DEFAULT:
                            returnValue = getDefaultValueAsRaw(lxdObject);
                            break;
                        case ReadValueParams.VALUE_TYPE_DISPLAY_STRING:
                            returnValue = getDisplayValueFromRaw(lxdObject, value);
                            break;
                        case ReadValueParams.VALUE_TYPE_PARAMETER_TYPE:
                            if (lxdObject.parameterType != null)
                            {
                                returnValue = lxdObject.parameterType.AttrValue;
                            }
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
            return (T)returnValue;
        }
        /// <summary>
        /// Gets the display string value.
        /// </summary>
        /// <returns>The display string value.</returns>
        /// <param name="lxdObject">Lxd object.</param>
        /// <param name="value">Value.</param>
        public string GetDisplayValueFromType(LxdObject lxdObject, object value)
        {
            // Formats with the current culture. A long prints as plain digits, and a float, double
            // or decimal prints with exactly GetDigitsAfterComma digits after the separator.
            // Anything else, including the "true"/"false" strings, uses ToString, and a null value
            // returns an empty string.
            IFormatProvider culture = CultureInfo.CurrentCulture;
            string returnValue = string.Empty;
            try
            {
                if (value != null)
                {
                    if (value is long)
                    {
                        returnValue = string.Format(culture, "{0}", value);
                    }
                    else if (value is float || value is double || value is decimal)
                    {
                        var lengthOfComma = new StringBuilder();
                        int digitsAfterComma = GetDigitsAfterComma(lxdObject);
                        for (int i = 0; i < digitsAfterComma; i++)
                        {
                            lengthOfComma.Append("0");
                        }
                        // With two digits the format becomes "{0:0.00}", so 2.456 prints as "2.46"
                        // and 3 as "3.00". A zero or negative digit count adds no zeros, and the
                        // value is rounded to a whole number.
                        var format = "{0:0." + lengthOfComma.ToString() + "}";
                        returnValue = string.Format(culture, format, value);
                    }
                    else
                    {
                        returnValue = value.ToString();
                    }


                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
            return returnValue;
        }
        /// <summary>
        /// Gets the raw value from display value.
        /// </summary>
        /// <returns>The raw from display.</returns>
        /// <param name="lxdObject">Lxd object.</param>
        /// <param name="value">Value.</param>
        public object GetRawFromDisplay(LxdObject lxdObject, string value)
        {
            // Converts display text back into a raw value. Booleans accept only lowercase "false"
            // or "true", returning "0" or "1". FLOAT_32 and string types return the text
            // unchanged. Unhandled types and unmatched boolean text return null. The data type is
            // read without a null check, so it must be set.
            object returnValue = null;
            if (lxdObject != null && value != null)
            {
                switch (lxdObject.dataType.ArrValue)
                {
                    case GCIParameterDataType.BOOLEAN:
                        if (value.Equals("false"))
                        {
                            returnValue = "0";
                        }
                        else if (value.Equals("true"))
                        {
                            returnValue = "1";
                        }
                        break;
                    case GCIParameterDataType.INTEGER_8:
                    case GCIParameterDataType.INTEGER_16:
                    case GCIParameterDataType.INTEGER_32:
                    case GCIParameterDataType.UNSIGNED_8:
                    case GCIParameterDataType.UNSIGNED_16:
                    case GCIParameterDataType.UNSIGNED_32:
                    case GCIParameterDataType.UNSIGNED_64:
                        try
                        {
                            // When decimals are shown, the text is parsed with the invariant
                            // culture, multiplied by the denominator, divided by the numerator and
                            // floored to a decimal. With numerator 1 and denominator 100, "25.07"
                            // gives 2507. Floor rounds toward negative infinity, so "-0.55" with
                            // denominator 10 gives -6.
                            if (GetDigitsAfterComma(lxdObject) > 0)
                            {
                                value = value.Replace(',', '.');
                                decimal tmp = Convert.ToDecimal(value, System.Globalization.CultureInfo.InvariantCulture);
                                if (lxdObject.displayFactor != null)
                                {
                                    tmp *= (decimal)lxdObject.displayFactor.AttrDenominator;
                                    try
                                    {
                                        // A zero numerator makes the division throw
                                        // DivideByZeroException, which is swallowed, so the value
                                        // stays multiplied by the denominator only.
                                        tmp /= (decimal)lxdObject.displayFactor.AttrNumerator;
                                    }
                                    catch (ArithmeticException)
                                    { }
                                }
                                returnValue = Math.Floor(tmp);
                            }
                            else
                            {
                                // Without decimals the display factor is not applied.
                                // Convert.ToDecimal reads the text with the current culture, and
                                // Convert.ToInt64 rounds half to even, so "2.5" gives 2 and "3.5"
                                // gives 4 in a culture that uses a point.
                                returnValue = Convert.ToInt64(Convert.ToDecimal(value), System.Globalization.CultureInfo.InvariantCulture);
                            }
                        }
                        catch (ArithmeticException)
                        {
                            return returnValue;
                        }
                        break;
                    case GCIParameterDataType.FLOAT_32:
                    case GCIParameterDataType.VISIBLE_STRING:
                    case GCIParameterDataType.OCTET_STRING:
                        returnValue = value;
                        break;
                }
            }
            return returnValue;
        }
        /// <summary>
        /// Gets the amount of digits after comma.
        /// </summary>
        /// <returns>The digits after comma.</returns>
        public int GetDigitsAfterComma(LxdObject lxdObject)
        {
            // Uses the explicit decimals attribute unless it is -1. Otherwise, when numerator and
            // denominator are both powers of ten, the count is the denominator's digit count minus
            // the numerator's: 1/1000 gives 4 - 1 = 3, and 10/1 gives 1 - 2 = -1, which callers
            // treat like zero. When either is not a power of ten, such as 1/3, or is zero, 15 is
            // used. With no display factor the result is 0.
            int digitsAfterComma = 0;
            try
            {
                DisplayFactor displayFactor = lxdObject.displayFactor;
                if (displayFactor != null)
                {
                    if (displayFactor.AttrDecimals != -1)
                    {
                        digitsAfterComma = (int)displayFactor.AttrDecimals;
                    }
                    else if (!(getIsInteger(Math.Log10(displayFactor.AttrNumerator))) || !(getIsInteger(Math.Log10(displayFactor.AttrDenominator))))
                    {
                        digitsAfterComma = 15;
                    }
                    else if (getIsInteger(Math.Log10(displayFactor.AttrNumerator)) && getIsInteger(Math.Log10(displayFactor.AttrDenominator)))
                    {
                        var tempLength = displayFactor.AttrNumerator.ToString().Length;
                        digitsAfterComma = (displayFactor.AttrDenominator.ToString().Length) - tempLength;
                    }
                }
            }
            catch (Exception e)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }
            return digitsAfterComma;
        }
        #endregion
    }
}
