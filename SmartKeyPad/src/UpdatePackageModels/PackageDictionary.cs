using SmartKeyPad.Util;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SmartKeyPad.UpdatePackageModels
{
    /// <summary>
    /// Status codes for an update check, kept as int constants so they can be stored or compared as
    /// plain numbers; each value must stay distinct.
    /// </summary>
    public class CheckResult
    {
        public const int IsRunning = 0;
        public const int NoConnection = 1;
        public const int NoUpdates = 2;
        public const int NewUpdates = 3;
        public const int NoError = 4;
        public const int InterruptError = 5;
        public const int IoError = 6;
        public const int ParserError = 7;
        public const int ChecksumError = 8;
        public const int ServerLocked = 9;
    }

    /// <summary>
    /// XML shape for a package content hash; DateTime and Hash are read as attributes and kept as
    /// raw strings with no parsing.
    /// </summary>
    [XmlRoot(ElementName = "PackageContentHash")]
    public class PackageContentHash
    {

        private string dateTimeField;

        private string hashField;

        private string valueField;

        [System.Xml.Serialization.XmlAttributeAttribute("DateTime")]
        public string DateTime
        {
            get
            {
                return this.dateTimeField;
            }
            set
            {
                this.dateTimeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("Hash")]
        public string Hash
        {
            get
            {
                return this.hashField;
            }
            set
            {
                this.hashField = value;
            }
        }
    }

    /// <summary>
    /// Root of the package dictionary XML; each PackageInfo element becomes one entry in the
    /// PackageInfo list.
    /// </summary>
    [XmlRoot(ElementName = "PackageDictionary")]
    public class PackageDictionary
    {

        private List<PackageInfoClass> packageInfoField;

        /// <summary>
        /// Read as a float, so a schema version like 1.10 loads as 1.1.
        /// </summary>
        private float schemaVersionField;

        private bool schemaVersionFieldSpecified;

        private string dateTimeField;

        [System.Xml.Serialization.XmlElementAttribute("PackageInfo")]
        public List<PackageInfoClass> PackageInfo
        {
            get
            {
                return this.packageInfoField;
            }
            set
            {
                this.packageInfoField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("SchemaVersion")]
        public float SchemaVersion
        {
            get
            {
                return this.schemaVersionField;
            }
            set
            {
                this.schemaVersionField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("DateTime")]
        public string DateTime
        {
            get
            {
                return this.dateTimeField;
            }
            set
            {
                this.dateTimeField = value;
            }
        }

        /// <summary>
        /// Returns true when the dictionary already holds a package with the same Id whose version
        /// is equal to or newer than the given one. Comparison uses only major and minor taken from
        /// the float version, so 2.1 installed against 2.0 wanted returns true, and 2.0 installed
        /// against 2.1 wanted does not match that entry.
        /// </summary>
        public bool IsInPackageInfoList(PackageInfoClass packageInfo)
        {
            bool isLessVersion = false;
            try
            {
                // Id comparison is exact and case-sensitive. A null PackageInfo list, a null
                // Identification or a null Id throws, and the catch turns that into false.
                var searchResult = PackageInfo.FindAll(info => info.Identification.Id.Equals(packageInfo.Identification.Id));
                if (searchResult != null && searchResult.Count > 0)
                {
                    foreach (var item in searchResult)
                    {
                        if (item != null)
                        {
                            int comparetoMajor = 0;
                            int comparetoMinor = 0;
                            // Invariant culture keeps '.' as the separator whatever the device
                            // locale. A whole number such as 3 prints as "3" with no dot, so the
                            // split has one part and the minor stays 0.
                            var compareTo = packageInfo.Identification.Version.ToString(System.Globalization.CultureInfo.InvariantCulture)
                                .Split('.');
                            // Failed parses leave the value at 0 and do not throw.
                            int.TryParse(compareTo[0], out comparetoMajor);
                            if (compareTo.Length >= 2)
                            {
                                int.TryParse(compareTo[1], out comparetoMinor);
                            }
                            int major = 0;
                            int minor = 0;
                            // Same split for the stored entry, so both sides are read the same
                            // way.
                            var currentVersion = item.Identification.Version.ToString(System.Globalization.CultureInfo.InvariantCulture)
                                .Split('.');
                            int.TryParse(currentVersion[0], out major);
                            if (currentVersion.Length >= 2)
                            {
                                int.TryParse(currentVersion[1], out minor);
                            }
                            // A newer major is enough, whatever the minor numbers are.
                            if (major > comparetoMajor)
                            {
                                isLessVersion = true;
                                return isLessVersion;
                            }
                            // Equal major falls through to the minor check; an equal minor counts
                            // as already installed.
                            if (major == comparetoMajor) // check with minor version
                            {
                                if (minor >= comparetoMinor)
                                {
                                    isLessVersion = true;
                                    return isLessVersion;
                                }
                                // An older entry does not end the loop, so a later duplicate Id
                                // with a newer version can still return true.
                                if (minor < comparetoMinor)
                                {
                                    isLessVersion = false;
                                }
                            }
                            else if (major < comparetoMajor)
                            {
                                isLessVersion = false;
                            }
                        }
                    }
                }
                // False when no entry has the Id or when every matching entry is older.
                return isLessVersion;
            }
            catch (Exception Ex)
            {
                // Any exception is logged and reported as not installed, so a malformed dictionary
                // leads to a reinstall rather than a crash.
                CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, Ex.Message);
                return false;
            }
        }
    }

    /// <summary>
    /// One package entry; each child is one element.
    /// </summary>
    [XmlRoot("PackageInfo")]
    public class PackageInfoClass
    {

        private PackageDictionaryDescription description;

        private PackageDictionaryFileInfo fileInfo;

        private PackageDictionaryHistory history;

        private PackageDictionaryIdentification identification;

        private PackageDictionaryModule module;

        private PackageDictionaryModuleInfo moduleInfo;

        private PackageDictionaryProperty property;

        [System.Xml.Serialization.XmlElement("Description")]
        public PackageDictionaryDescription Description
        {
            get
            {
                return this.description;
            }
            set
            {
                this.description = value;
            }
        }

        [System.Xml.Serialization.XmlElement("FileInfo")]
        public PackageDictionaryFileInfo FileInfo
        {
            get
            {
                return this.fileInfo;
            }
            set
            {
                this.fileInfo = value;
            }
        }

        [System.Xml.Serialization.XmlElement("History")]
        public PackageDictionaryHistory History
        {
            get
            {
                return this.history;
            }
            set
            {
                this.history = value;
            }
        }

        [System.Xml.Serialization.XmlElement("Identification")]
        public PackageDictionaryIdentification Identification
        {
            get
            {
                return this.identification;
            }
            set
            {
                this.identification = value;
            }
        }

        [System.Xml.Serialization.XmlElement("Module")]
        public PackageDictionaryModule Module
        {
            get
            {
                return this.module;
            }
            set
            {
                this.module = value;
            }
        }

        [System.Xml.Serialization.XmlElement("ModuleInfo")]
        public PackageDictionaryModuleInfo ModuleInfo
        {
            get
            {
                return this.moduleInfo;
            }
            set
            {
                this.moduleInfo = value;
            }
        }
        [System.Xml.Serialization.XmlElement("Property")]
        public PackageDictionaryProperty Property
        {
            get
            {
                return this.property;
            }
            set
            {
                this.property = value;
            }
        }
    }

    [XmlRoot(ElementName = "Description")]
    public class PackageDictionaryDescription
    {

        private string nameField;

        private string contentField;

        private string installStrategyNameField;

        private PackageDictionaryDescriptionInstall installField;

        private PackageDictionaryDescriptionDisplayNodes[] displayNodesField;

        private string productLineField;

        private string typeNameField;

        /// <summary>
        /// sbyte limits ReleaseCode to -128..127; a larger value in the XML fails deserialization.
        /// </summary>
        private sbyte releaseCodeField;

        [System.Xml.Serialization.XmlElementAttribute("Name")]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Content")]
        public string Content
        {
            get
            {
                return this.contentField;
            }
            set
            {
                this.contentField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("InstallStrategyName")]
        public string InstallStrategyName
        {
            get
            {
                return this.installStrategyNameField;
            }
            set
            {
                this.installStrategyNameField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Install")]
        public PackageDictionaryDescriptionInstall Install
        {
            get
            {
                return this.installField;
            }
            set
            {
                this.installField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("DisplayNodes")]
        public PackageDictionaryDescriptionDisplayNodes[] DisplayNodes
        {
            get
            {
                return this.displayNodesField;
            }
            set
            {
                this.displayNodesField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("ProductLine")]
        public string ProductLine
        {
            get
            {
                return this.productLineField;
            }
            set
            {
                this.productLineField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("TypeName")]
        public string TypeName
        {
            get
            {
                return this.typeNameField;
            }
            set
            {
                this.typeNameField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("ReleaseCode")]
        public sbyte ReleaseCode
        {
            get
            {
                return this.releaseCodeField;
            }
            set
            {
                this.releaseCodeField = value;
            }
        }
    }

    public class PackageDictionaryDescriptionInstall
    {

        private string typeField;

        private string versionsField;

        private string valueField;

        [System.Xml.Serialization.XmlAttributeAttribute("Type")]
        public string Type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("Versions")]
        public string Versions
        {
            get
            {
                return this.versionsField;
            }
            set
            {
                this.versionsField = value;
            }
        }

        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }

    /// <summary>
    /// Shares the Description root name with PackageDictionaryDescription, but it is used as an
    /// array element under DisplayNodes, where the element name comes from the parent property.
    /// </summary>
    [XmlRoot(ElementName = "Description")]
    public class PackageDictionaryDescriptionDisplayNodes
    {

        private string langField;

        private string valueField;

        [System.Xml.Serialization.XmlAttributeAttribute("Lang")]
        public string Lang
        {
            get
            {
                return this.langField;
            }
            set
            {
                this.langField = value;
            }
        }

        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }

    [XmlRoot(ElementName = "FileInfo")]
    public class PackageDictionaryFileInfo
    {

        private string filenameField;

        /// <summary>
        /// long allows file sizes beyond 2 GB.
        /// </summary>
        private long sizeField;

        private string hashField;

        [System.Xml.Serialization.XmlElementAttribute("Filename")]
        public string Filename
        {
            get
            {
                return this.filenameField;
            }
            set
            {
                this.filenameField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Size")]
        public long Size
        {
            get
            {
                return this.sizeField;
            }
            set
            {
                this.sizeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Hash")]
        public string Hash
        {
            get
            {
                return this.hashField;
            }
            set
            {
                this.hashField = value;
            }
        }
    }

    [XmlRoot(ElementName = "History")]
    public class PackageDictionaryHistory
    {

        private string createdAtField;

        private string updatedAtField;

        private string valueField;

        [System.Xml.Serialization.XmlAttributeAttribute("CreatedAt")]
        public string CreatedAt
        {
            get
            {
                return this.createdAtField;
            }
            set
            {
                this.createdAtField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("UpdatedAt")]
        public string UpdatedAt
        {
            get
            {
                return this.updatedAtField;
            }
            set
            {
                this.updatedAtField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }

    [XmlRoot(ElementName = "Identification")]
    public class PackageDictionaryIdentification
    {

        private string idField;

        /// <summary>
        /// Stored as float, so minor digits are lost past float precision, and 1.10 and 1.1 are the
        /// same version; IsInPackageInfoList depends on this form.
        /// </summary>
        private float versionField;

        [System.Xml.Serialization.XmlElementAttribute("Id")]
        public string Id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Version")]
        public float Version
        {
            get
            {
                return this.versionField;
            }
            set
            {
                this.versionField = value;
            }
        }
    }

    [XmlRoot(ElementName = "Module")]
    public class PackageDictionaryModule
    {

        private string versionField;

        private string nameField;

        private string itemField;

        private string pathField;

        [System.Xml.Serialization.XmlElementAttribute("Version")]
        public string Version
        {
            get
            {
                return this.versionField;
            }
            set
            {
                this.versionField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Name")]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("Item")]
        public string Item
        {
            get
            {
                return this.itemField;
            }
            set
            {
                this.itemField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("Path")]
        public string Path
        {
            get
            {
                return this.pathField;
            }
            set
            {
                this.pathField = value;
            }
        }
    }

    [XmlRoot(ElementName = "ModuleInfo")]
    public class PackageDictionaryModuleInfo
    {

        private string versionField;

        private string nameField;

        private string[] textField;

        private string itemField;

        private string itemNameField;

        private string pathField;

        [System.Xml.Serialization.XmlAttributeAttribute("Version")]
        public string Version
        {
            get
            {
                return this.versionField;
            }
            set
            {
                this.versionField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("Name")]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        /// <summary>
        /// XmlText on a string array collects the element's text content into this array.
        /// </summary>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string[] Text
        {
            get
            {
                return this.textField;
            }
            set
            {
                this.textField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("Item")]
        public string Item
        {
            get
            {
                return this.itemField;
            }
            set
            {
                this.itemField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("ItemName")]
        public string ItemName
        {
            get
            {
                return this.itemNameField;
            }
            set
            {
                this.itemNameField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("Path")]
        public string Path
        {
            get
            {
                return this.pathField;
            }
            set
            {
                this.pathField = value;
            }
        }
    }

    [XmlRoot(ElementName = "Property")]
    public class PackageDictionaryProperty
    {

        private string nameField;

        private string valueField;

        private string value1Field;

        [System.Xml.Serialization.XmlAttributeAttribute("Name")]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("Value")]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }

        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value1
        {
            get
            {
                return this.value1Field;
            }
            set
            {
                this.value1Field = value;
            }
        }

    }

    /// <summary>
    /// Pairs a package entry with its PackageType; both are set only in the constructor and are
    /// read-only afterwards.
    /// </summary>
    public class PackageInfoWithType
    {
        private PackageInfoClass packageInfo;
        private PackageType packageType;

        public PackageInfoWithType(PackageInfoClass packageInfoValue, PackageType packageTypeValue)
        {
            this.packageInfo = packageInfoValue;
            this.packageType = packageTypeValue;
        }

        public PackageInfoClass PackageInfo
        {
            get { return packageInfo; }
        }

        public PackageType PackageType
        {
            get { return packageType; }
        }
    }

    /// <summary>
    /// Manifest root reuses all PackageInfoClass children and adds its own SchemaVersion attribute.
    /// </summary>
    [XmlRoot(ElementName = "PackageManifest")]
    public class PackageManifest : PackageInfoClass
    {
        private float schemaVersionField;

        [System.Xml.Serialization.XmlAttributeAttribute("SchemaVersion")]
        public float SchemaVersion
        {
            get
            {
                return this.schemaVersionField;
            }
            set
            {
                this.schemaVersionField = value;
            }
        }
    }
}
