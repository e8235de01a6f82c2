/*
 * Describes one drive parameter from a device description XML and turns its current value into
 * display text. XmlSerializer fills the metadata elements, while actualValue and valueRange are
 * excluded from serialization. GetValueString picks a formatting branch from the data type,
 * parameter type and unit, and calls helpers for time spans, date-times, array text, select texts
 * and bit texts. The select and bit lists come from this object or, failing that, from a template
 * found by name in the connected drive's description. The remaining classes are the serializable
 * element types and a data-type range helper.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

using static SmartKeyPad.Service.DriveService;
using SmartKeyPad.Util;

using Xamarin.Forms;

namespace SmartKeyPad.Model.Parser
{
    /// <summary>
    /// Instances are what ManualControlViewModel gets from GetIndexObjectSubObject and reads
    /// actualValue from after a block read.
    /// </summary>
    public class LxdObject : IDisposable
    {
        #region Constants

        /// <summary>
        /// Initial content of GetValueString's builder, returned when neither the read-error branch
        /// nor the value branch runs, e.g. when no value is known or parameterType is null.
        /// </summary>
        private const string STR_UNKNOWN = "Unknown";
        private const string STR_SPACE = " ";
        private const string STR_SEMI_COLON = ";";

        #endregion

        #region Variables

        /// <summary>
        /// Set through HasErrorWhileReading; when true, GetValueString returns the localised
        /// read-error text whatever the value.
        /// </summary>
        private bool hasErrorWhileReading = false;
        private bool isFavourite = false;
       
        #endregion        

        #region Functions       

        /// <summary>
        /// Gives the factor for display.
        /// </summary>
        /// <returns>The factor for display.</returns>
        public double GetFactorForDisplay()
        {
            // A missing DisplayFactor element gives 1.0; otherwise Numerator is divided by
            // Denominator in double arithmetic, e.g. 1/10 gives 0.1 and 3/3 gives exactly 1.0.
            // Both attributes default to 1, so an element with only Numerator 1000 gives 1000.
            double displayFactorValue = 1.0;
            if (displayFactor != null)
            {
                long int64Value1 = displayFactor.AttrNumerator;
                long int64Value2 = displayFactor.AttrDenominator;
                displayFactorValue = Convert.ToDouble(int64Value1) / Convert.ToDouble(int64Value2);
            }
            return displayFactorValue;
        }



        /// <summary>
        /// Gives the value string.
        /// </summary>
        /// <returns>The value string.</returns>
        /// <param name="actualValue">Actual value.</param>
        public string GetValueString(string actualValue = null)
        {
          
            // Starts as "Unknown"; each branch below clears it first, so an exception after the
            // Clear returns whatever was built up to that point, possibly empty, rather than
            // "Unknown".
            StringBuilder sb = new StringBuilder();
            sb.Append(STR_UNKNOWN);
         
            try
            {

        
                // An explicit argument wins over the stored value, so callers can format another
                // value with this object's metadata; the Array branch differs, because
                // GetArrayStringFromByteLenght always reads the stored actualValue.
                if (actualValue == null && this.actualValue != null)
                {
                    actualValue = this.actualValue.ToString();
                }

                if (hasErrorWhileReading)
                {
                    sb.Clear();
                    sb.Append(LocalisedString.TXT_READ_ERROR);
                }
                else if (actualValue != null && parameterType != null)
                {
                    sb.Clear();

                    #region Value Appending for 'BOOLEAN' Datatype

                    // BOOLEAN is tested before the parameter type; a missing DataType element
                    // throws here, is logged, and gives empty text.
                    if (dataType.ArrValue == GCIParameterDataType.BOOLEAN)
                    {
                        // Leading and trailing spaces and zeros are removed, so "001", " 1 " and
                        // "10" all become "1", while "0" becomes an empty string; anything other
                        // than "1" afterwards counts as false.
                        actualValue = actualValue.Trim(new char[] { ' ', '0' });
                        switch (parameterType.AttrValue)
                        {
                            case ParameterTypes.LinearValue:
                                {
                                    if (actualValue.Equals("1"))
                                    {
                                        sb.Append("true");
                                    }
                                    else
                                    {
                                        sb.Append("false");
                                    }

                                    break;
                                }
                            // The boolean is first turned into the words "true" or "false", and
                            // those words are then matched against the Value attributes of the
                            // select list.
                            case ParameterTypes.AllowedValueList:
                                {
                                    string actualBoolStr = string.Empty;
                                    if (actualValue.Equals("1"))
                                    {
                                        actualBoolStr = "true";
                                    }
                                    else
                                    {
                                        actualBoolStr = "false";
                                    }
                                    // Without a select list nothing is appended and the result
                                    // stays empty.
                                    if (GetSelectTextList() != null)
                                    {
                                        sb.Append(GetSelectedTextForBoolean(actualBoolStr));
                                    }

                                    break;
                                }
                        }

                        CommonUtility.PrintLog("--------------BOOLEAN: " + parameterType.AttrValue, sb.ToString());
                    }

                    #endregion

                    #region Value Appending for 'Not BOOLEAN' Datatype

                    else
                    {
                        switch (parameterType.AttrValue)
                        {
                            #region LinearValue & STRING -> Time & Number

                            case ParameterTypes.LinearValue:
                            case ParameterTypes.String:
                                {
                                    // GetUnit never returns null, so the Equals tests below also
                                    // work for objects without a unit; those objects take the
                                    // non-time branch.
                                    string dataUnit = GetUnit();

                                    #region Unit contains (s, ms, µs, ns)

                                    // Only these four exact unit texts take the time branch; the
                                    // comparison is case-sensitive, so "S" or "MS" fall to the
                                    // number branch.
                                    if (dataUnit.Equals("s") || dataUnit.Equals("ms") || dataUnit.Equals("µs") || dataUnit.Equals("ns"))
                                    {
                                        // Read-only time values are shown as a d:h:m:s span.
                                        // Writable ones are shown as a date-time when UNSIGNED_64
                                        // and as a plain scaled number otherwise. A missing
                                        // Attributes element throws here and gives empty text.
                                        if (!attributes.attrAccessWrite)
                                        {
                                            sb.Append(GetStringOfTimeValue(actualValue, dataUnit));
                                        }
                                        else
                                        {
                                           
                                            #region Datatype = UNSIGNED_64 ->  DateTime

                                            if (dataType.ArrValue == GCIParameterDataType.UNSIGNED_64)
                                            {
                                                string dateTimeFormat = string.Empty;

                                                // The pattern depends on the device's 24-hour
                                                // setting and on whether the current culture name
                                                // starts with "de". A German culture in 24-hour mode
                                                // gives "dd.MM.yyyy HH:mm:ss", other cultures give
                                                // "MMM dd, yyyy HH:mm:ss", and 12-hour mode uses
                                                // "hh:mm:ss tt" for the time part.
                                                if (DependencyService.Get<IDateTimeFormat>().Is24HourFormat())
                                                {
                                                    if (CultureInfo.CurrentCulture.Name.StartsWith("de", StringComparison.CurrentCultureIgnoreCase))
                                                    {
                                                        dateTimeFormat = "dd/MM/yyyy".Replace("/", ".");
                                                        dateTimeFormat = dateTimeFormat + " HH:mm:ss";
                                                    }
                                                    else
                                                    {
                                                        dateTimeFormat = "MMM dd, yyyy HH:mm:ss";
                                                    }

                                                }
                                                else
                                                {
                                                    if (CultureInfo.CurrentCulture.Name.StartsWith("de", StringComparison.CurrentCultureIgnoreCase))
                                                    {                                                        
                                                        dateTimeFormat = "dd/MM/yyyy".Replace("/", ".");
                                                        dateTimeFormat = dateTimeFormat + " hh:mm:ss tt";
                                                    }
                                                    else
                                                    {
                                                        dateTimeFormat = "MMM dd, yyyy hh:mm:ss tt";
                                                    }
                                                }                                                

                                                // DisplayAttribute of the ParameterType element
                                                // supplies the base date the value is added to.
                                                sb.Append(GetDateTimeString(actualValue, parameterType.DisplayAttribute, dateTimeFormat));
                                            }

                                            #endregion

                                            #region Datatype != UNSIGNED_64 ->  Number

                                            else
                                            {
                                                // Scaled numbers here go straight to the drive
                                                // description's formatting, without the decimal
                                                // truncation done in the non-time branch.
                                                if (!GetFactorForDisplay().Equals(1.0))
                                                {
                                                    double finalValue = Convert.ToDouble(actualValue) * GetFactorForDisplay();
                                                    sb.Append(SmartKeyPad.Service.DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(this, finalValue));
                                                    sb.Append(STR_SPACE + GetUnit());
                                                }
                                                else
                                                {
                                                    // With a factor of exactly 1.0 the raw text is shown
                                                    // unchanged, followed by a space and the unit.
                                                    sb.Append(actualValue);
                                                    sb.Append(STR_SPACE + GetUnit());
                                                }
                                            }

                                            #endregion

                                        }
                                    }

                                    #endregion

                                    #region Unit does not contain (s, ms, µs, ns)

                                    else
                                    {
                                        // The factor test is an exact double comparison, so a
                                        // factor such as 3/3 counts as 1.0 and takes the raw-text
                                        // path.
                                        if (!GetFactorForDisplay().Equals(1.0))
                                        {
                                            double finalValue = Convert.ToDouble(actualValue) * GetFactorForDisplay();
                                                                                        
                                            var decimals = SmartKeyPad.Service.DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDigitsAfterComma(this);
                                            if (decimals > 0)
                                            {
                                                // Extra digits are cut off toward zero, not rounded:
                                                // raw 1237 with factor 0.01 and 1 decimal gives
                                                // 12.37 * 10 = 123.7, truncated to 123, so 12.3;
                                                // -12.37 likewise becomes -12.3.
                                                long longValue = (long)Math.Pow(10, decimals);
                                                finalValue = Math.Truncate((finalValue * longValue)) / longValue;
                                            }

                                            // The number is formatted by the drive description for
                                            // this object, then a space and the unit follow; with
                                            // no unit the text ends in a single space.
                                            sb.Append(SmartKeyPad.Service.DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.GetDisplayValueFromType(this, finalValue));
                                            sb.Append(STR_SPACE + GetUnit());
                                        }
                                        else
                                        {
                                            sb.Append(actualValue);
                                            sb.Append(STR_SPACE + GetUnit());
                                        }
                                    }

                                    #endregion

                                    break;
                                }

                            #endregion

                            #region AllowedValueList -> Dropdown

                            // Without a select list the result stays empty; with one,
                            // GetSelectedText falls back to the raw value when no entry matches.
                            case ParameterTypes.AllowedValueList:

                                if (GetSelectTextList() != null)
                                {
                                    sb.Append(GetSelectedText(actualValue));
                                }

                                break;

                            #endregion

                            #region Bit Parameter Type

                            case ParameterTypes.BitField:

                                // The text is parsed as a signed 64-bit integer and only then
                                // converted to unsigned, so a negative value throws
                                // OverflowException in ToUInt64; the catch below logs it and the
                                // result stays empty.
                                long int64Value = Convert.ToInt64(actualValue);
                                int[] intArr = SmartKeyPad.Service.DriveService.DriveServiceInstance.GetActiveBitValues(Convert.ToUInt64(int64Value));
                                // Every entry of the returned array is examined; set bits with no
                                // bit text are skipped. intCounter is the position in the array,
                                // and it is also used as the BitPos text to look up.
                                for (int intCounter = 0; intCounter < intArr.Length; intCounter++)
                                {
                                    string activeBitText = intArr[intCounter] == 1 ? GetBitText(intCounter.ToString(), false) : string.Empty;
                                    if (!string.IsNullOrEmpty(activeBitText))
                                    {
                                        if (!string.IsNullOrEmpty(sb.ToString()))
                                        {
                                            sb.Append(STR_SEMI_COLON);
                                        }
                                        sb.Append(activeBitText);
                                    }
                                }

                                // When no set bit has a text, the raw value is shown as
                                // hexadecimal padded to the type width, e.g. UNSIGNED_16 value 5
                                // gives "0x0005" and UNSIGNED_8 value 200 gives "0xC8"; other data
                                // types leave the result empty.
                                if (string.IsNullOrEmpty(sb.ToString()))
                                {
                                    switch (dataType.ArrValue)
                                    {
                                        case GCIParameterDataType.UNSIGNED_8:
                                            sb.Append(string.Format("0x{0:X2}", int64Value));
                                            break;
                                        case GCIParameterDataType.UNSIGNED_16:
                                            sb.Append(string.Format("0x{0:X4}", int64Value));
                                            break;
                                        case GCIParameterDataType.UNSIGNED_32:
                                            sb.Append(string.Format("0x{0:X8}", int64Value));
                                            break;
                                        case GCIParameterDataType.UNSIGNED_64:
                                            sb.Append(string.Format("0x{0:X16}", int64Value));
                                            break;
                                        default:
                                            // Unknown Parameter Data Type.
                                            break;
                                    }
                                }

                                break;

                            #endregion

                            #region IPv4Address

                            case ParameterTypes.IPv4Address:

                                // long.Parse throws on empty or non-numeric text; the catch below
                                // logs it and the result stays empty.
                                long longActualValue = long.Parse(actualValue);
                                sb.Append(SocketLibrary.Utility.GetIpAddressString(longActualValue));

                                break;

                            #endregion

                            #region Array

                            case ParameterTypes.Array:
                                // Array text comes from the stored actualValue or the Default
                                // element, capped by the byte length.
                                sb.Append(GetArrayStringFromByteLenght());

                                break;

                            #endregion                            
                        }
                    }

                    #endregion
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged; the method does not throw and returns the builder's
                // current content.
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }

         
            return sb.ToString();
        }

        /// <summary>
        /// Gives the date time string.
        /// </summary>
        /// <returns>The date time string.</returns>
        /// <param name="actualValue">Actual value.</param>
        /// <param name="displayAttr">Display attr.</param>
        /// <param name="format">Format.</param>
        public string GetDateTimeString(string actualValue, String displayAttr, string format)
        {
            // DisplayAttribute must match "yyyy-MM-dd'T'hh:mm:ss" exactly under the invariant
            // culture, with a 12-hour hh field, or ParseExact throws; GetValueString's catch then
            // leaves its result empty.
            DateTime dateTime1 =
    System.DateTime.ParseExact(displayAttr, "yyyy-MM-dd'T'hh:mm:ss",
                               System.Globalization.CultureInfo.InvariantCulture);

            TimeSpan timeSpan = new TimeSpan();
            // The raw value is divided by 1,000,000 with integer division and used as
            // milliseconds, so it is counted in nanoseconds: 86,400,000,000,000 adds 86,400,000
            // ms, one day. Math.Abs makes a negative value add the same span as its positive.
            timeSpan = TimeSpan.FromMilliseconds(Math.Abs(
                                    Convert.ToInt64(Convert.ToDouble(actualValue)) / 1000000L));
            // The parsed base has an unspecified kind, so ToLocalTime treats the sum as UTC and
            // shifts it by the local offset before formatting.
            DateTime resultDate = (dateTime1 + timeSpan).ToLocalTime();
            return resultDate.ToString(format);
        }

        /// <summary>
        /// Gives the string of time value.
        /// </summary>
        /// <returns>The string of time value.</returns>
        /// <param name="actualValue">Actual value.</param>
        /// <param name="unitString">Unit string.</param>
        public string GetStringOfTimeValue(string actualValue, string unitString)
        {
            TimeSpan timeSpan = new TimeSpan();
            double dblTimeValue = Convert.ToDouble(actualValue);

            if (unitString == "s")
            {
                timeSpan = TimeSpan.FromSeconds(Convert.ToInt64(dblTimeValue));
            }
            else if (unitString == "ms")
            {
                timeSpan = TimeSpan.FromMilliseconds(Convert.ToInt64(dblTimeValue));
            }
            else if (unitString == "µs")
            {
                // Microseconds and nanoseconds are scaled to milliseconds in decimal, made
                // positive and rounded to a whole millisecond, e.g. 2,500,000 µs gives 2500 ms.
                timeSpan = TimeSpan.FromMilliseconds(Convert.ToUInt64(Math.Abs(Convert.ToDecimal(dblTimeValue) / 1000)));
            }
            else if (unitString == "ns")
            {
                timeSpan = TimeSpan.FromMilliseconds(Convert.ToUInt64(Math.Abs(Convert.ToDecimal(dblTimeValue) / 1000000)));
            }

            // Milliseconds are dropped and days are not padded: 90,061 s gives "1:01:01:01
            // d:h:m:s", 1500 ms gives "0:00:00:01 d:h:m:s", and any other unit text leaves a zero
            // span.
            return timeSpan.Days + @":" + string.Format(null, "{0:00}", timeSpan.Hours) + @":" + string.Format(null, "{0:00}", timeSpan.Minutes) + @":" + string.Format(null, "{0:00}", timeSpan.Seconds) + " d:h:m:s";
        }


        /// <summary>
        /// Gives the array from byte lenght.
        /// </summary>
        /// <returns>The array from byte lenght.</returns>
        public string GetArrayStringFromByteLenght()
        {
            string str = string.Empty;

            // Returns an empty string when there is no DataType, when ByteLength is 0 or less, or
            // when neither actualValue nor a Default element is present.
            if (dataType != null)
            {
                if (dataType.attrByteLength > 0)
                {
                    if (actualValue != null)
                    {
                        // The stored value's ToString text is the starting point; texts no longer
                        // than ByteLength pass through unchanged.
                        str = actualValue.ToString();
                        //In Case of Prm Files : Max ByteLength can be 16 Byte. So String Length can not be greater than = byteLength * 2 + (byteLength - 1);
                        if (!string.IsNullOrEmpty(actualValue.ToString()) && actualValue.ToString().Length > dataType.attrByteLength)
                        {
                            // Longer text is cut only when it reaches 3n - 1 characters for n
                            // bytes, the length of n two-character bytes with one separator
                            // between each. For n = 2, "12 34 56" becomes "12 34", while a
                            // 4-character text stays as it is.
                            if (dataType.attrByteLength * 2 + (dataType.attrByteLength - 1) <= str.Length)
                            {
                                str = str.Substring(0, dataType.attrByteLength * 2 + (dataType.attrByteLength - 1));
                            }
                        }

                    }
                    else if (defaultValue != null)
                    {
                        // Without a read value, the Default element's Value text is returned at
                        // its full length.
                        str = defaultValue.attrValue.ToString();
                        if (!string.IsNullOrEmpty(defaultValue.attrValue.ToString()))
                        {
                            str = defaultValue.attrValue.ToString().Length <= dataType.attrByteLength
                                    ? str
                                    : str.Substring(0, str.Length);
                        }
                    }
                }
            }

            return str;
        }

        /// <summary>
        /// Gives the bit text.
        /// </summary>
        /// <returns>The bit text.</returns>
        /// <param name="bitPosition">Bit position.</param>
        /// <param name="appendPosition">If set to <c>true</c> append position.</param>
        public string GetBitText(string bitPosition, bool appendPosition = true)
        {
            string bitTxt = string.Empty;

            try
            {
                BitTextList bitList = GetBitTextList();
                // A missing or empty list gives an empty string even when appendPosition is true;
                // an inline BitTextList is used even when it has no entries, and the template is
                // then not consulted.
                if (bitList != null && bitList.bitText != null && bitList.bitText.Count > 0)
                {
                    // BitPos is compared as text, so "3" does not match "03".
                    BitText resultBit = bitList.bitText.Find(obj => obj.attrBitPos.Equals(bitPosition));
                    var bitTextValue = new StringBuilder();
                    if (appendPosition)
                    {
                        // With appendPosition the prefix is added even when no entry matches,
                        // giving "Bit3:" after the final Trim; GetValueString passes false and
                        // gets only the text.
                        bitTextValue.Append(string.Format("Bit{0}: ", bitPosition));
                    }

                    if (resultBit != null)
                    {
                        // InnerValue is the bit label resolved through its RID on this read.
                        bitTextValue.Append(resultBit.InnerValue);
                    }
                    bitTxt = bitTextValue.ToString();
                }

            }
            catch (Exception ex)
            {

                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }

            return bitTxt.Trim();
        }

        /// <summary>
        /// Gives the text of Allowed/selected bit value.
        /// </summary>
        /// <returns>Text of Allowed/selected bit value</returns>
        /// <param name="value">Actual selected value.</param>
        /// <param name="appendValue">If set to <c>true</c> append value.</param>
        public string GetSelectedText(string value, bool appendValue = true)
        {
            string SelectTxt = string.Empty;

            try
            {
                SelectTextList SelectList = GetSelectTextList();
                if (SelectList != null && SelectList.selectText != null && SelectList.selectText.Count > 0)
                {
                    // The value itself becomes the fallback result, so an unmatched value displays
                    // as its raw text; a null or empty value gives an empty string.
                    if (!string.IsNullOrEmpty(value))
                    {
                        SelectTxt = value.ToString();
                        // Matching is exact string equality on the Value attribute; an entry
                        // without a Value attribute makes ToString throw, which the catch logs,
                        // and the raw value is returned.
                        SelectText resultBit = SelectList.selectText.Find(obj => obj.attrValue.ToString() == value.ToString());
                        if (resultBit != null)
                        {
                            StringBuilder SelectTextValue = new StringBuilder();
                            SelectTextValue.Append(resultBit.InnerValue);
                            if (appendValue)
                            {
                                // With appendValue the raw value follows in brackets, e.g. "Text
                                // [5]"; GetValueString uses the default true.
                                SelectTextValue.Append(string.Format(" [{0}]", value));
                            }
                            SelectTxt = SelectTextValue.ToString();
                        }
                        else
                        {
                            // The second try prefixes one zero, so "5" matches an entry whose
                            // Value is "05"; the brackets still show the original "5".
                            var valueExtend = "0" + value;
                            resultBit = SelectList.selectText.Find(obj => obj.attrValue.ToString() == valueExtend.ToString());
                            if (resultBit != null)
                            {
                                StringBuilder SelectTextValue = new StringBuilder();
                                SelectTextValue.Append(resultBit.InnerValue);
                                if (appendValue)
                                {
                                    SelectTextValue.Append(string.Format(" [{0}]", value));
                                }
                                SelectTxt = SelectTextValue.ToString();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }

            return SelectTxt.Trim();
        }

        /// <summary>
        /// Gives the selected text for boolean.
        /// </summary>
        /// <returns>The selected text for boolean.</returns>
        /// <param name="value">Value.</param>
        /// <param name="appendValue">If set to <c>true</c> append value.</param>
        public string GetSelectedTextForBoolean(string value, bool appendValue = true)
        {
            string SelectTxt = string.Empty;

            try
            {
                SelectTextList SelectList = GetSelectTextList();
                if (SelectList != null && SelectList.selectText != null && SelectList.selectText.Count > 0)
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        // Unlike GetSelectedText there is no raw-value fallback and no zero-prefix
                        // retry, so an unmatched value gives an empty string. GetValueString
                        // passes the words "true" or "false", so the list needs entries with
                        // exactly those Value texts.
                        SelectText resultBit = SelectList.selectText.Find(obj => obj.attrValue.ToString().Equals(value));
                        if (resultBit != null)
                        {
                            StringBuilder SelectTextValue = new StringBuilder();
                            SelectTextValue.Append(resultBit.InnerValue);
                            if (appendValue)
                            {
                                SelectTextValue.Append(string.Format(" [{0}]", value));
                            }
                            SelectTxt = SelectTextValue.ToString();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }

            return SelectTxt.Trim();
        }

        /// <summary>
        /// Gives the select text list corresponding to the Lxd Object.
        /// </summary>
        /// <returns>List of the SelectText</returns>
        public SelectTextList GetSelectTextList()
        {
            SelectTextList selectedTextList = null;

            try
            {
                // An inline SelectList element takes precedence; otherwise the template named by
                // RefTemplate is searched in the connected drive's description on every call, and
                // the result is not stored on this object.
                if (selectList != null)
                {
                    selectedTextList = selectList;
                }
                else
                {
                    List<ObjectTemplate> objTempList = SmartKeyPad.Service.DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList.objectTemplateList;
                    if (objTempList != null && objTempList.Count > 0)
                    {
                        if (RefTemplate != null && !string.IsNullOrEmpty(RefTemplate.attrName))
                        {
                            ObjectTemplate objTemp = objTempList.Find(obj => obj.ObjectTemplateName.Equals(RefTemplate.attrName));
                            if (objTemp != null)
                            {
                                selectedTextList = objTemp.selectList;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }

            return selectedTextList;
        }

        /// <summary>
        /// Gives the bit text list.
        /// </summary>
        /// <returns>The bit text list.</returns>
        public BitTextList GetBitTextList()
        {
            BitTextList selectedTextList = null;

            try
            {
                // Same lookup order as GetSelectTextList: the inline BitTextList first, then the
                // BitTextList of the referenced template.
                if (bitTextList != null)
                {
                    selectedTextList = bitTextList;
                }
                else
                {
                    List<ObjectTemplate> objTempList = SmartKeyPad.Service.DriveService.DriveServiceInstance.ConnectedDrive.DriveDescription.IndexObjectList.objectTemplateList;
                    if (objTempList != null && objTempList.Count > 0)
                    {
                        if (RefTemplate != null && !string.IsNullOrEmpty(RefTemplate.attrName))
                        {
                            ObjectTemplate objTemp = objTempList.Find(obj => obj.ObjectTemplateName.Equals(RefTemplate.attrName));
                            if (objTemp != null)
                            {
                                selectedTextList = objTemp.bitTextList;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }

            return selectedTextList;
        }

        /// <summary>
        /// Gives the name of this object.
        /// </summary>
        /// <returns>Name of the Object</returns>
        /// <param name="split">If set to <c>true</c> split.</param> For example 0005:001, It will give 001
        public string GetName(bool split = true)
        {
            string name = string.Empty;

            try
            {
                // The localised Name element is preferred; without it the object's own XML text is
                // used, without splitting.
                if (this.Name != null && this.Name.InnerValue != null)
                {
                    name = this.Name.InnerValue;
                    if (split)
                    {
                        if (name.Contains(':'.ToString()))
                        {
                            // Only the piece after the first colon is kept, so "a:b:c" becomes
                            // "b".
                            name = name.Split(':')[1];
                        }
                    }
                }
                else
                {
                    if (this.InnerValue != null)
                    {
                        name = this.InnerValue;
                    }
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }

            // Both branches are trimmed; an object with neither text gives an empty string.
            return name.Trim();
        }

        /// <summary>
        /// Gives the unit of this object.
        /// </summary>
        /// <returns>Name of the unit</returns>
        public string GetUnit()
        {
            // Returns an empty string, never null, when there is no Unit element; the unit text is
            // resolved through its RID on each read.
            string unitString = string.Empty;

            try
            {
                if (unit != null && unit.InnerValue != null)
                {
                    unitString = unit.InnerValue.ToString();
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }

            return unitString;
        }

        /// <summary>
        /// Only suppresses finalization; the object holds nothing else to release.
        /// </summary>
        public void Dispose() => GC.SuppressFinalize(this);

        #endregion

        #region Properties

        [XmlElement("ParameterType")]
        public ParameterType parameterType { get; set; }

        /// <summary>
        /// Needed before any GetValueString branch, because the BOOLEAN test reads it first.
        /// </summary>
        [XmlElement("DataType")]
        public DataType dataType { get; set; }

        [XmlElement("SelectList")]
        public SelectTextList selectList { get; set; }

        [XmlElement("BitTextList")]
        public BitTextList bitTextList { get; set; }

        [XmlElement("RefTemplate")]
        public RefTemplate RefTemplate { get; set; }

        [XmlElement("Limits")]
        public Limits limits { get; set; }

        [XmlElement("Default")]
        public Default defaultValue { get; set; }

        [XmlElement("DisplayFactor")]
        public DisplayFactor displayFactor { get; set; }

        [XmlElement("Unit")]
        public Unit unit { get; set; }

        [XmlElement("Attributes")]
        public Attributes attributes { get; set; }

        [XmlElement("Name")]
        public ObjectName Name { get; set; }

        [XmlText]
        public string InnerValue { get; set; }

        /// <summary>
        /// Not read or written by XmlSerializer.
        /// </summary>
        [XmlIgnore]
        public ValueRange valueRange { get; set; }

        /// <summary>
        /// Holds the value read from the drive as an object; ManualControlViewModel converts it
        /// with Convert.ToInt32, and GetValueString formats its ToString text when no argument is
        /// given.
        /// </summary>
        [XmlIgnore]
        public Object actualValue { get; set; }

        public bool HasErrorWhileReading
        {
            get
            {
                return hasErrorWhileReading;
            }
            set
            {
                hasErrorWhileReading = value;
            }
        }

        public bool IsFavourite
        {
            get
            {
                return isFavourite;
            }
            set
            {
                isFavourite = value;
            }
        }
        #endregion
    }

    [XmlRoot("Name")]
    public class ObjectName
    {
        string innerValue = string.Empty;


        [XmlAttribute("RID")]
        public string AttrRid { get; set; }

        [XmlText]
        public string InnerValue
        { 
            get 
            {
                // The RID lookup receives the current text as fallback, and its result replaces
                // the stored text.
                innerValue = CommonUtility.GetLocalisedStringForRID(AttrRid, innerValue);          
                return innerValue;
            }
            set {innerValue = value;}
        }
    }

    /// <summary>
    /// DisplayAttribute supplies the base date text that GetValueString uses for writable
    /// UNSIGNED_64 time values.
    /// </summary>
    [XmlRoot("ParameterType")]
    public class ParameterType
    {
        private ParameterTypes attrValue;
        private string display = string.Empty;
        private string displayAttribute = string.Empty;

        [XmlAttribute("Value")]
        public ParameterTypes AttrValue
        {
            get
            {
                return attrValue;
            }
            set
            {
                ParameterTypes typeValue = ParameterTypes.Array;
                Enum.TryParse(value.ToString(), out typeValue);
                this.attrValue = typeValue;
            }
        }
        [XmlAttribute("Display")]
        public string Display
        {
            get
            {
                return display;
            }
            set
            {
                display = value;
            }
        }
        [XmlAttribute("DisplayAttribute")]
        public string DisplayAttribute
        {
            get
            {
                return displayAttribute;
            }
            set
            {
                displayAttribute = value;
            }
        }
    }

    [XmlRoot("DataType")]
    public class DataType
    {
        private GCIParameterDataType attValue;
        public static String VALUE = "Value";
        public static String BYTELENGTH = "ByteLength";

        [XmlAttribute("Value")]
        public GCIParameterDataType ArrValue
        {
            get
            {
                return attValue;
            }
            set
            {
                GCIParameterDataType typeValue = GCIParameterDataType.INTEGER_8;
                Enum.TryParse<GCIParameterDataType>(value.ToString(), out typeValue);
                attValue = typeValue;
            }
        }
        /// <summary>
        /// Byte count of the value; GetArrayStringFromByteLenght uses it to cap array text at 3n -
        /// 1 characters.
        /// </summary>
        [XmlAttribute("ByteLength")]
        public int attrByteLength { get; set; }
    }

    [XmlRoot("Limits")]
    public class Limits
    {
        public static String LOWLIMIT = "LowLimit";
        public static String HIGHLIMIT = "HighLimit";

        /// <summary>
        /// Limits are kept as raw strings; no parsing or range check happens here.
        /// </summary>
        [XmlAttribute("LowLimit")]
        public string attrLowLimit { get; set; }
        [XmlAttribute("HighLimit")]
        public string attrHighLimit { get; set; }
    }

    [XmlRoot("Default")]
    public class Default
    {
        public static String VALUE = "Value";

        [XmlAttribute("Value")]
        public string attrValue { get; set; }
    }

    [XmlRoot("DisplayFactor")]
    public class DisplayFactor
    {
        /// <summary>
        /// Defaults of 1/1 give a factor of 1.0 when either attribute is absent; Decimals starts at
        /// -1 when not given.
        /// </summary>
        private long attrNumerator = 1;
        private long attrDenominator = 1;
        private long attrDecimals = -1;


        [XmlAttribute("Numerator")]
        public long AttrNumerator
        {
            get
            {
                return attrNumerator;
            }

            set
            {
                try
                {
                    attrNumerator = Convert.ToInt64(value);
                }
                catch (Exception ex)
                {
                    CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                }
            }
        }

        [XmlAttribute("Denominator")]
        public long AttrDenominator
        {
            get
            {
                return attrDenominator;
            }

            set
            {
                try
                {
                    attrDenominator = Convert.ToInt64(value);
                }
                catch (Exception ex)
                {
                    CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                }
            }
        }

        [XmlAttribute("Decimals")]
        public long AttrDecimals
        {
            get
            {
                return attrDecimals;
            }

            set
            {
                try
                {
                    // Converting to Int32 limits Decimals to the int range; a larger value throws
                    // OverflowException, which is logged, and the previous value is kept.
                    attrDecimals = Convert.ToInt32(value);
                }
                catch (Exception ex)
                {
                    CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
                }
            }
        }
    }

    [XmlRoot("Unit")]
    public class Unit
    {
        private string innerValue = string.Empty;


        [XmlAttribute("RID")]
        public string attrRid { get; set; }

        [XmlText]
        public string InnerValue
        { 
            get 
            {
                innerValue = CommonUtility.GetLocalisedStringForRID(attrRid, innerValue);
                return innerValue;
            }
            set {innerValue = value;}
        }
    }

    [XmlRoot("Attributes")]
    public class Attributes
    {
        /// <summary>
        /// Each flag is false when its attribute is missing from the element.
        /// </summary>
        [XmlAttribute("AccessRead")]
        public bool attrAccessRead { get; set; }
        [XmlAttribute("AccessWrite")]
        public bool attrAccessWrite { get; set; }
        [XmlAttribute("CinhDependend")]
        public bool attrCinhDependend { get; set; }
        [XmlAttribute("Invisible")]
        public bool attrInvisible { get; set; }
        [XmlAttribute("ExcludeFromDownload")]
        public bool attrExcludeFromDownload { get; set; }
        [XmlAttribute("PDOMapping")]
        public bool attrPdoMapping { get; set; }
    }

    [XmlRoot("RefTemplate")]
    public class RefTemplate
    {
        public static String NAME = "Name";
        [XmlAttribute("Name")]
        public string attrName { get; set; }
    }

    public class ValueRange
    {
        /// <summary>
        /// The parameterless constructor leaves dataType at the enum's zero value.
        /// </summary>
        private GCIParameterDataType dataType;

        public ValueRange()
        {

        }

        public ValueRange(GCIParameterDataType dataTypeValue)
        {
            this.dataType = dataTypeValue;
        }

        public Double GetMinValue()
        {
            Double finalValue = 0;
            try
            {
                // Any data type not listed here returns 0 as both minimum and maximum.
                switch (dataType)
                {

                    case GCIParameterDataType.INTEGER_8: finalValue = -128; break;
                    case GCIParameterDataType.INTEGER_16: finalValue = -32768; break;
                    case GCIParameterDataType.INTEGER_32: finalValue = -2147483648; break;
                    case GCIParameterDataType.UNSIGNED_8: finalValue = 0; break;
                    case GCIParameterDataType.UNSIGNED_16: finalValue = 0; break;
                    case GCIParameterDataType.UNSIGNED_32: finalValue = 0; break;
                    case GCIParameterDataType.UNSIGNED_64: finalValue = 0; break;
                    // FLOAT_32 uses the single-precision extremes, about ±3.4E38, widened to
                    // double.
                    case GCIParameterDataType.FLOAT_32: finalValue = Single.MinValue; break;
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }

            return finalValue;
        }

        public Double GetMaxValue()
        {
            Double finalValue = 0;
            try
            {
                switch (dataType)
                {
                    case GCIParameterDataType.INTEGER_8: finalValue = 127; break;
                    case GCIParameterDataType.INTEGER_16: finalValue = 32767; break;
                    case GCIParameterDataType.INTEGER_32: finalValue = 2147483647; break;
                    case GCIParameterDataType.UNSIGNED_8: finalValue = 255; break;
                    case GCIParameterDataType.UNSIGNED_16: finalValue = 65535; break;
                    // These are computed in double: 2^32 - 1 is exact, but 2^64 - 1 cannot be
                    // represented and becomes 2^64, about 1.8447E19.
                    case GCIParameterDataType.UNSIGNED_32: finalValue = Math.Pow(2, 32) - 1; break;
                    case GCIParameterDataType.UNSIGNED_64: finalValue = Math.Pow(2, 64) - 1; break;
                    case GCIParameterDataType.FLOAT_32: finalValue = Single.MaxValue; break;
                }
            }
            catch (Exception ex)
            {
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, ex.Message);
            }

            return finalValue;
        }
    }

    /// <summary>
    /// One allowed-value entry: the GetSelected* methods match Value as text, and InnerValue is the
    /// label shown.
    /// </summary>
    [XmlRoot("SelectText")]
    public class SelectText
    {
        string innerValue = string.Empty;

        [XmlAttribute("RID")]
        public string attrRid { get; set; }

        [XmlAttribute("Value")]
        public string attrValue { get; set; }

        [XmlText]
        public string InnerValue
        {
            get
            {
                innerValue = CommonUtility.GetLocalisedStringForRID(attrRid, innerValue);
                return innerValue;
            }
            set { innerValue = value; }
        }
    }

    [XmlRoot("SelectList")]
    public class SelectTextList
    {
        [XmlElement("SelectText")]
        public List<SelectText> selectText { get; set; }
    }

    /// <summary>
    /// One bit label: GetBitText matches BitPos as text, and InnerValue is the label shown.
    /// </summary>
    [XmlRoot("BitText")]
    public class BitText
    {
        string innerValue = string.Empty;

        [XmlAttribute("RID")]
        public string attrRid { get; set; }

        [XmlAttribute("BitPos")]
        public string attrBitPos { get; set; }

        [XmlText]
        public string InnerValue
        {
            get
            {
                innerValue = CommonUtility.GetLocalisedStringForRID(attrRid, innerValue);
                return innerValue;
            }
            set { innerValue = value; }
        }
    }

    [XmlRoot("BitTextList")]
    public class BitTextList
    {
        [XmlElement("BitText")]
        public List<BitText> bitText { get; set; }
    }

    /// <summary>
    /// Menu tree: each SubMenu can nest further SubMenu elements, lists parameter objects by Index
    /// and SubIndex, and can carry an ObjectRange.
    /// </summary>
    [XmlRoot("Menu")]
    public class Menu
    {
        [XmlElement("SubMenu")]
        public List<SubMenu> subMenu { get; set; }
    }

    [XmlRoot("SubMenu")]
    public class SubMenu
    {
        [XmlAttribute("Index")]
        public string Index { get; set; }

        [XmlElement("Name")]
        public ObjectName Name { get; set; }

        [XmlElement("SubMenu")]
        public List<SubMenu> subMenus { get; set; }

        [XmlElement("Object")]
        public List<MenuObjectList> objectList { get; set; }

        [XmlElement("ObjectRange")]
        public ObjectRange objectRange { get; set; }
    }

    /// <summary>
    /// Maps the same SubMenu element name as SubMenu, but without nested menus or an object range.
    /// </summary>
    [XmlRoot("SubMenu")]
    public class SubMenus
    {
        [XmlAttribute("Index")]
        public string Index { get; set; }

        [XmlElement("Name")]
        public ObjectName Name { get; set; }

        [XmlElement("Object")]
        public List<MenuObjectList> objectList { get; set; }
    }
    /// <summary>
    /// Index and SubIndex are kept as raw attribute strings.
    /// </summary>
    [XmlRoot("Object")]
    public class MenuObjectList
    {
        [XmlAttribute("Index")]
        public string index { get; set; }

        [XmlAttribute("SubIndex")]
        public string subIndex { get; set; }
    }
}
