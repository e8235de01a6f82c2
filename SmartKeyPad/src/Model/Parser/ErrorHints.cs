/*
 * Maps an error-hints XML document for XmlSerializer: a root with language and schema attributes,
 * creation details, a device pattern and a list of errors, each identified by its Number attribute
 * and holding any number of typed hint texts.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SmartKeyPad.Model.Parser
{
    /// <summary>
    /// The root element name differs from the class name, and the class named ErrorHints maps the
    /// ErrorList element; XmlRoot takes effect only for the document root, otherwise the XmlElement
    /// names on the parent properties decide.
    /// </summary>
    [XmlRoot("ErrorHints")]
    public class ErrorHint
    {
        [XmlAttribute("Lang")]
        public string Lang { get; set; }

        [XmlAttribute("SchemaVersion")]
        public string SchemaVersion { get; set; }

        [XmlElement("DocumentInformation")]
        public DocumentInformation DocumentInformation { get; set; }

        [XmlElement("Device")]
        public DeviceInfo Device { get; set; }

        [XmlElement("ErrorList")]
        public ErrorHints ErrorHints { get; set; }
    }

    [XmlRoot("DocumentInformation")]
    public class DocumentInformation
    {
        [XmlElement("Creation")]
        public Creation Creation { get; set; }
    }

    [XmlRoot("Creation")]
    public class Creation
    {
        [XmlAttribute("Author")]
        public string Author { get; set; }

        [XmlAttribute("DateTime")]
        public string DateTime { get; set; }

        [XmlAttribute("Tool")]
        public string Tool { get; set; }

        [XmlAttribute("ToolVersion")]
        public string ToolVersion { get; set; }

        /// <summary>
        /// Receives the text content of the Creation element alongside its attributes.
        /// </summary>
        [XmlText]
        public string Text { get; set; }
    }

    [XmlRoot("Device")]
    public class DeviceInfo
    {
        [XmlAttribute("EncodedTypePattern")]
        public string EncodedTypePattern { get; set; }
    }

    [XmlRoot("ErrorList")]
    public class ErrorHints
    {
        [XmlElement("Error")]
        public List<Error> ErrorHintList { get; set; }
    }

    [XmlRoot("Error")]
    public class Error
    {
        [XmlAttribute("Number")]
        public string ErrorNumber { get; set; }

        [XmlElement("Hint")]
        public List<Hint> HintList { get; set; }
    }

    [XmlRoot("Hint")]
    public class Hint
    {
        [XmlAttribute("Type")]
        public string Type { get; set; }

        [XmlText]
        public string Text { get; set; }
    }

}
