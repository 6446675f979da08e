using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using CoDIA.Infrastructure.DesignByContract;

namespace ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.Basics
{
    /// <summary>
    /// Base of the Mapper classes: maps an FDT XML document to the object tree of its root type and
    /// back with an XmlSerializer for the root type and the default (root) namespace.
    /// </summary>
    public abstract class MappingFDTXmlContainer
    {
        private readonly Type _rootType;
        private readonly string _defaultNamespace;
        private XmlSerializer _serializer;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="rootType"> Type of the root element (FDT) </param>
        /// <param name="defaultNamespace"> Namespace of the root element </param>
        /// <param name="doValidation"> Validation wish of the caller; Deserialize stays unvalidated </param>
        protected MappingFDTXmlContainer(Type rootType, string defaultNamespace, bool doValidation)
        {
            DbC.RequireParameterNotNull(this, rootType, defaultNamespace);

            _rootType = rootType;
            _defaultNamespace = defaultNamespace;
        }

        /// <summary>
        /// All xml prefixes to be declared in the root element.
        /// </summary>
        public abstract XmlSerializerNamespaces RequiredXmlNamespaceDeclarations();

        /// <summary>
        /// Schemas to validate against, read from schemaDir.
        /// </summary>
        public abstract XmlSchemaCollection GetSchemaCollection(string schemaDir);

        /// <summary>
        /// Serializes the container to an indented XML document without XML declaration; the root
        /// element declares the prefixes of RequiredXmlNamespaceDeclarations.
        /// </summary>
        public string Serialize(object container)
        {
            DbC.RequireParameterNotNull(this, container);

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.OmitXmlDeclaration = true;

            StringBuilder sb = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(sb, settings))
            {
                Serializer.Serialize(writer, container, RequiredXmlNamespaceDeclarations());
            }
            return sb.ToString();
        }

        /// <summary>
        /// Deserializes an XML document (unvalidated) to its object representation.
        /// </summary>
        public object Deserialize(string xmltelegram)
        {
            DbC.RequireParameterNotNull(this, xmltelegram);

            using (XmlTextReader reader = new XmlTextReader(new StringReader(xmltelegram)))
            {
                // no external entities or schemas are loaded
                reader.XmlResolver = null;
                return Serializer.Deserialize(reader);
            }
        }

        private XmlSerializer Serializer
        {
            get
            {
                if (_serializer == null)
                    _serializer = new XmlSerializer(_rootType, _defaultNamespace);
                return _serializer;
            }
        }
    }
}
