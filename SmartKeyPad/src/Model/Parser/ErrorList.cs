/*
 * Maps an ErrorList XML element to a list of errors whose display text is localised through the
 * RID attribute.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using SmartKeyPad.Util;

namespace SmartKeyPad.Model.Parser
{
    [XmlRoot("ErrorList")]
    public class ErrorList
    {
        [XmlElement("Error")]
        public List<Errors> errors { get; set; }
    }

    [XmlRoot("Error")]
    public class Errors
    {
        [XmlAttribute("Number")]
        public string number { get; set; }

        [XmlAttribute("RID")]
        public string RID { get; set; }

        [XmlAttribute("TID")]
        public string TID { get; set; }

        private string innerValue = string.Empty;
        [XmlText]
        public string text
        {
            // Each read passes the current text as fallback to the RID lookup and keeps the
            // result, so later reads use that result as their fallback.
            get
            {
                innerValue = CommonUtility.GetLocalisedStringForRID(RID, innerValue);
                return innerValue;
            }
            set
            {
                innerValue = value;
            }
        }
    }
}
