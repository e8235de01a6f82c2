/*
 * Defines the classes XmlSerializer maps two XML formats onto. The first is a parameter address
 * mapping: a named element that lists Object entries with index, subindex and mapping attributes.
 * The second is a string table of Entry elements keyed by a RID attribute. Every attribute is kept
 * as a string, so any numeric parsing of indices is left to the code that reads these objects.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SmartKeyPad.Model.Parser
{
    /// <summary>
    /// Holds the MinIndex and MaxIndex attributes as unparsed text; comparing them as numbers
    /// requires converting them first.
    /// </summary>
    [XmlRoot("ObjectRange")]
    public class ObjectRange
    {
        [XmlAttribute("MinIndex")]
        public string AttrMinIndex
        {
            get;
            set;
        }


        [XmlAttribute("MaxIndex")]
        public string AttrMaxIndex
        {
            get;
            set;
        }


    }

    #region Parameter Address mapping

    [XmlRoot("ParameterAddressMappingList")]
    public class ParameterAddressMappingList
    {
        /// <summary>
        /// The property is a single object rather than a list, so the deserializer maps one
        /// ParameterAddressMapping child element onto it.
        /// </summary>
        [XmlElement("ParameterAddressMapping")]
        public ParameterAddressMapping orderNumber
        {
            get;
            set;
        }
    }

    [XmlRoot("ParameterAddressMapping")]
    public class ParameterAddressMapping
    {
        [XmlAttribute("Name")]
        public string name
        {
            get;
            set;
        }
        /// <summary>
        /// Each Object child element becomes one ObjectList entry, kept in document order.
        /// </summary>
        [XmlElement("Object")]
        public List<ObjectList> objectList { get; set; }
    }

    [XmlRoot("Object")]
    public class ObjectList
    {
        [XmlAttribute("Index")]
        public string index
        {
            get;
            set;
        }
        [XmlAttribute("SubIndex")]
        public string subIndex
        {
            get;
            set;
        }
        [XmlAttribute("Mapping")]
        public string mapping
        {
            get;
            set;
        }

    }

    #endregion

    #region Locale String file
    [XmlRoot("StringTable")]
    public class StringTable
    {
        /// <summary>
        /// Each Entry child element of the table becomes one LocaleEntry, in document order.
        /// </summary>
        [XmlElement("Entry")]
        public List<LocaleEntry> entryObjectList
        {
            get;
            set;
        }
    }

    [XmlRoot("Entry")]
    public class LocaleEntry
    {
        [XmlAttribute("RID")]
        public string AttrRid
        {
            get;
            set;
        }

        /// <summary>
        /// XmlText binds the element's text content. For example, an Entry element with RID="x" and
        /// text "hello" yields AttrRid "x" and InnerValue "hello".
        /// </summary>
        [XmlText]
        public string InnerValue
        {
            get;
            set;
        }
    }
    #endregion
}
