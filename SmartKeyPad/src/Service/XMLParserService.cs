using SmartKeyPad.Model.Parser;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace SmartKeyPad.Service
{
	/// <summary>
	/// Class for Parsing and Serializing XML
	/// </summary>
	public class XMLParserService
    {
		/// <summary>
		/// Constant for Index Object List
		/// </summary>
        private const string OBJECTLIST = "ObjectList";

		/// <summary>
		/// Constant for Identity
		/// </summary>
        private const string IDENTITY = "Identity";

		/// <summary>
		/// Constant for Error List
		/// </summary>
        private const string ERRORLIST = "ErrorList";

		/// <summary>
		/// Constant for Menu
		/// </summary>
        private const string MENU = "Menu";

        /// <summary>
        /// Constant for ParameterAddressMappingList
        /// </summary>
        private const string PARAMETERADDRESSMAPPINGLIST = "ParameterAddressMappingList";

		/// <summary>
		/// Constant for String Table
		/// </summary>
        private const string STRING_TABLE = "StringTable";

		/// <summary>
		/// Constant for Description Information
		/// </summary>
        private const string DESCRIPTION_INFORMATION = "DescriptionInformation";

        /// <summary>
        /// Initializes a new instance of the <see cref="XMLParserService"/> class.
        /// </summary>
        private XMLParserService()
        { }

        #region APIs exposed onto the outer world

        /// <summary>
        /// API to deserialize LXD files to respective objects
        /// </summary>
        /// <typeparam name="T">Class object</typeparam>
        /// <param name="filePath">Path to LXD file</param>
        /// <returns>The Deserialize LXD file</returns>
        public static T ParseLXD<T>(string filePath)
        {
            // Stays default (null for reference types) when the type has no mapped element name or
            // when parsing fails; callers must check for it.
            T lxdFileClass = default(T);

            // Only types listed in dictAttribute can be parsed; any other type yields an empty
            // name and skips parsing entirely.
            string attribute = getAttribute<T>();

            if (string.IsNullOrEmpty(attribute) == false)
            {
                try
                {
                    // The reader is disposed at the end of the block, which closes the file handle.
                    using (var reader = XmlReader.Create(filePath))
                    {
                    XmlSerializer ser = new XmlSerializer(typeof(T));

                    // Skips ahead to the first element with the mapped name so the serializer
                    // starts at that root, ignoring the enclosing document; if the element is
                    // absent the reader ends at EOF and Deserialize throws.
                    reader.ReadToFollowing(attribute);

                    lxdFileClass = (T)ser.Deserialize(reader);
                    }
                }
                catch (Exception e)
                {
                    // Exceptions are logged and swallowed; the caller only sees the default value.
                    Util.CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
                }
            }

            return lxdFileClass;
        }

        /// <summary>
        /// API to serialize data model object to string
        /// </summary>
        /// <typeparam name="T">Class object</typeparam>
        /// <param name="dataModelObj">Object to be serialized</param>
        /// <returns>The Serialize XML file</returns>
        public static string SerializeObject<T>(T dataModelObj)
        {
            // Returns an empty string for a null object or on failure, never null.
            string serializedXML = string.Empty;

            try
            {
                if (null != dataModelObj)
                {
                    using (StringWriter swXML = new StringWriter())
                    {
                        // Uses the runtime type rather than T, so a derived instance passed as a
                        // base type serializes with its own members.
                        XmlSerializer serializerXML = new XmlSerializer(dataModelObj.GetType());
                        serializerXML.Serialize(swXML, dataModelObj);
                        serializedXML = swXML.ToString();
                    }
                }
            }
            catch (Exception e)
            {
                Util.CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }

            return serializedXML;
        }

        /// <summary>
        /// API to deserialize string data to model object
        /// </summary>
        /// <typeparam name="T">Class object</typeparam>
        /// <param name="serializedString">The Serialize XML file</param>
        /// <returns>Desrialized model object</returns>
        public static T DeserializeObject<T>(string serializedString)
        {
            // Held as object so the final cast still yields default(T) when deserialization fails;
            // a null input string makes StringReader throw, which is caught and logged.
            object deserializedobject = default(T);
            try
            {
                using (System.IO.TextReader reader = new StringReader(serializedString))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(T));
                    deserializedobject = (T)serializer.Deserialize(reader);
                }
            }
            catch (Exception e)
            {
                Util.CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
            }

            return (T)deserializedobject;
        }

        /// <summary>
        /// Method to get any xml for a given class object
        /// </summary>
        /// <typeparam name="T">Class object</typeparam>
        /// <param name="data">Data to be serialized</param>
        /// <returns>XML as string</returns>
        public static string GetXML<T>(T data)
        {
            // Unlike SerializeObject, this returns null on failure and serializes by the declared
            // type T.
            string xmlString = null;
            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(T));

                using (StringWriter sw = new StringWriter())
                {
                    ser.Serialize(sw, data);
                    xmlString = sw.ToString();
                }
            }
            catch (Exception)
            {
                // Failure is not logged here.
                xmlString = null;
            }

            return xmlString;
        }

        /// <summary>
        /// API to get XML content from package servers
        /// </summary>
        /// <typeparam name="T">Class object</typeparam>
        /// <param name="path">Web XML string</param>
        /// <returns>XML as string</returns>
        public static T GetPackageData<T>(Stream path)
        {
            // Default is returned on any failure, with no logging.
            T packageData = default(T);
            
            try
            {
                // Disposing the StreamReader also closes the caller's stream.
                using (StreamReader reader = new StreamReader(path))
                {
                    XmlSerializer ser = new XmlSerializer(typeof(T));

                    packageData = (T)ser.Deserialize(reader);
                }
            }
            catch (Exception)
            {
            }

            return packageData;
        }

        /// <summary>
        /// API to deserialize LXD files to respective objects
        /// </summary>
        /// <typeparam name="T">Class object</typeparam>
        /// <param name="stream">Stream of LXD file</param>
        /// <returns>Deserialized object</returns>
        public static T ParseLXD<T>(Stream stream)
        {
            T lxdFileClass = default(T);

            string attribute = getAttribute<T>();

            if (string.IsNullOrEmpty(attribute) == false)
            {
                try
                {
                    // Same flow as the file overload; the reader is not disposed, so the stream is
                    // left open.
                    var reader = XmlReader.Create(stream);

                    XmlSerializer ser = new XmlSerializer(typeof(T));

                    reader.ReadToFollowing(attribute);

                    lxdFileClass = (T)ser.Deserialize(reader);
                }
                catch (Exception e)
                {
                    Util.CommonUtility.PrintLog(AppConstants.LOG_EXCEPTION, e.Message);
                }
            }

            return lxdFileClass;
        }
        #endregion

        #region Api to interconnect classes
        /// <summary>
        /// Dictionary to get Class attributes
        /// </summary>
        private static readonly Dictionary<Type, string> dictAttribute = new Dictionary<Type, string>()
        {
            { typeof(IndexObjectList), OBJECTLIST },
            { typeof(Identity), IDENTITY},
            { typeof(Model.Parser.Menu), MENU},
            { typeof(ErrorList), ERRORLIST },
            { typeof(ParameterAddressMappingList), PARAMETERADDRESSMAPPINGLIST},
            { typeof(StringTable), STRING_TABLE },
            { typeof(DescriptionInformation), DESCRIPTION_INFORMATION}
        };
        
        /// <summary>
        /// UAPI to get Attribute of Class
        /// </summary>
        /// <typeparam name="T">Class object</typeparam>
        /// <returns>Attribute as string</returns>
        private static string getAttribute<T>()
        {
            string classAttribute = string.Empty;
            // On a miss, TryGetValue sets the out value to null, so callers get null rather than
            // empty; IsNullOrEmpty covers both.
            dictAttribute.TryGetValue(typeof(T), out classAttribute);

            return classAttribute;
        }

	    #endregion
    }
}
