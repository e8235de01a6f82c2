/*
 * Maps the identity and description parts of a device description XML document for XmlSerializer.
 * Plain text elements keep their content in a text property. DeviceFamily, ProductFamily,
 * ProductInfoText and ProductName resolve their text through
 * CommonUtility.GetLocalisedStringForRID on every read. Identity gathers these elements and the
 * software identification into one object.
 */
using System;
using System.Xml.Serialization;
using SmartKeyPad.Util;

namespace SmartKeyPad.Model.Parser
{ 
    [XmlRoot("OrderNumber")]
    public class OrderNumber
    {
        /// <summary>
        /// Holds the element's text unchanged; no localisation applies to the simple identity
        /// elements.
        /// </summary>
        [XmlText]
        public string text { get; set; }
    }

    [XmlRoot("VendorName")]
    public class VendorName
    {
        [XmlText]
        public string text { get; set; }
    }

    [XmlRoot("ProductNumber")]
    public class ProductNumber
    {
        [XmlText]
        public string text { get; set; }
    }

    [XmlRoot("ProductRevision")]
    public class ProductRevision
    {
        [XmlText]
        public string text { get; set; }
    }

    [XmlRoot("DeviceFamily")]
    public class DeviceFamily
    {
        [XmlAttribute("RID")]
        public string RID { get; set; }

        private string innerValue = string.Empty;
        [XmlText]
        public string text
        {
            // The getter stores whatever the RID lookup returns over the deserialized text, so
            // after the first read the XML text is replaced and the stored result becomes the
            // fallback for later lookups; ProductFamily, ProductInfoText and ProductName repeat
            // this pattern.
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

    [XmlRoot("ProductFamily")]
    public class ProductFamily
    {
        [XmlAttribute("RID")]
        public string RID { get; set; }

        private string innerValue = string.Empty;
        [XmlText]
        public string text
        {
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

    [XmlRoot("ProductInfoText")]
    public class ProductInfoText
    {
        [XmlAttribute("RID")]
        public string RID { get; set; }

        private string innerValue = string.Empty;
        [XmlText]
        public string text
        {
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

    [XmlRoot("ProductName")]
    public class ProductName
    {
        [XmlAttribute("RID")]
        public string RID { get; set; }

        private string innerValue = string.Empty;
        [XmlText]
        public string text
        {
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

    /// <summary>
    /// Keeps the encoded type and version as raw attribute strings, plus one nested Property
    /// element holding a name/value pair.
    /// </summary>
    [XmlRoot("LanrovelSoftwareIdentification")]
    public class LanrovelSoftwareIdentification
    {
        [XmlAttribute("EncodedType")]
        public string encodedType { get; set; }

        [XmlAttribute("Version")]
        public string version { get; set; }

        [XmlElement("Property")]
        public Property property { get; set; }
    }

    /// <summary>
    /// Name and Value stay plain strings; no type conversion is applied to Value.
    /// </summary>
    [XmlRoot("Property")]
    public class Property
    {
        [XmlAttribute("Name")]
        public string name { get; set; }

        [XmlAttribute("Value")]
        public string value { get; set; }
    }

    /// <summary>
    /// Each property maps a child element of the same name; an element absent from the XML leaves
    /// its property null, so callers reading identity text must check each part.
    /// </summary>
    [XmlRoot("Identity")]
    public class Identity
    {
        [XmlElement("OrderNumber")]
        public OrderNumber orderNumber { get; set; }

        [XmlElement("VendorName")]
        public VendorName vendorName { get; set; }

        [XmlElement("ProductNumber")]
        public ProductNumber productNumber { get; set; }

        [XmlElement("ProductRevision")]
        public ProductRevision productRevision { get; set; }

        [XmlElement("DeviceFamily")]
        public DeviceFamily deviceFamily { get; set; }

        [XmlElement("ProductFamily")]
        public ProductFamily productFamily { get; set; }

        [XmlElement("ProductInfoText")]
        public ProductInfoText productInfoText { get; set; }

        [XmlElement("ProductName")]
        public ProductName productName { get; set; }

        [XmlElement("LanrovelSoftwareIdentification")]
        public LanrovelSoftwareIdentification lanrovelSoftwareIdentification { get; set; }
    }

    /// <summary>
    /// All three attributes are kept as strings, including Creation, which is not parsed into a
    /// date here.
    /// </summary>
    [XmlRoot("DescriptionInformation")]
    public class DescriptionInformation
    {
        [XmlAttribute("DocumentVersion")]
        public string DocumentVersion { get; set; }

        [XmlAttribute("Creation")]
        public string Creation { get; set; }

        [XmlAttribute("PDBID")]
        public string PDBID { get; set; }
    }
    
}
