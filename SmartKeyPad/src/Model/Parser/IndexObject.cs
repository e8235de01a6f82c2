/*
 * Maps an object list of a device description for XmlSerializer: the ObjectList root holds
 * repeated Object and ObjectTemplate elements, and each Object may carry a SubObjectRecord or a
 * SubObjectArray, each holding repeated SubObject elements and one SubObjectZeroName. Indexes,
 * subindexes and default values stay as the text the file gives.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SmartKeyPad.Model.Parser
{
    [XmlRoot("Object")]
    public class IndexObject : LxdObject
    {
        /// <summary>
        /// The index as written in the file, as text.
        /// </summary>
        [XmlAttribute("Index")]
        public string AttrIndex { get; set; }

        [XmlElement("SubObjectRecord")]
        public IndexSubObjectRecord SubIndexObjectRecord { get; set; }

        [XmlElement("SubObjectArray")]
        public IndexSubObjectArray SubIndexObjectArray { get; set; }
    }

    [XmlRoot("SubObjectRecord")]
    public class IndexSubObjectRecord
    {
        /// <summary>
        /// With XmlElement and no XmlArray, each SubObject child sits directly inside the record,
        /// with no wrapping list element.
        /// </summary>
        [XmlElement("SubObject")]
        public List<IndexSubObject> subObjectRecordList { get; set; }

        [XmlElement("SubObjectZeroName")]
        public SubObjectZeroName subObjectZeroName { get; set; }
    }

    [XmlRoot("SubObjectZeroName")]
    public class SubObjectZeroName : LxdObject
    {
        public SubObjectZeroName()
        {
            // XmlSerializer builds the zero name entry through this parameterless constructor, so
            // the UNSIGNED_8 data type and byte length 0 are set before it fills in the element's
            // attributes.
            dataType = new DataType();
            dataType.ArrValue = GCIParameterDataType.UNSIGNED_8;
            dataType.attrByteLength = 0;
        }
        [XmlAttribute("RID")]
        public string AttrRid { get; set; }
    }

    [XmlRoot("SubObjectArray")]
    public class IndexSubObjectArray
    {
        [XmlElement("SubObject")]
        public List<IndexSubObject> subObjectRecordArray { get; set; }

        [XmlElement("SubObjectZeroName")]
        public SubObjectZeroName subObjectZeroName { get; set; }
    }

    [XmlRoot("ObjectList")]
    public class IndexObjectList
    {
        /// <summary>
        /// Object and ObjectTemplate children go into separate lists, so their order relative to
        /// each other is not kept.
        /// </summary>
        [XmlElement("Object")]
        public List<IndexObject> indexObjectList { get; set; }

        [XmlElement("ObjectTemplate")]
        public List<ObjectTemplate> objectTemplateList { get; set; }
    }

    [XmlRoot("ObjectTemplate")]
    public class ObjectTemplate : LxdObject
    {
        [XmlAttribute("Name")]
        public string ObjectTemplateName { get; set; }
    }

    [XmlRoot("SubObject")]
    public class IndexSubObject : LxdObject
    {
        /// <summary>
        /// Like AttrIndex, kept as text.
        /// </summary>
        [XmlAttribute("SubIndex")]
        public string attrSubIndex { get; set; }

        [XmlAttribute("RID")]
        public string AttrRid { get; set; }

        [XmlAttribute("DefaultValue")]
        public string DefaultValue { get; set; }
    }
}
