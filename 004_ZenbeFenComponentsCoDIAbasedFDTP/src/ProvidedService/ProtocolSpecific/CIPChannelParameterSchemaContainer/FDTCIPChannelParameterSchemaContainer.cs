/*
 * Maps the CIP channel parameter XML document onto classes for XmlSerializer. FDT is the root and
 * holds one FDTChannelType and one FDTChannel. A channel lists its semantic information, its
 * services, a CIP object address and its assembly members, and each assembly member carries one of
 * four reference kinds. Mapper ties these classes to the document: it names the XML namespaces,
 * builds the schema collection and offers Serialize and Deserialize typed to FDT. Attributes on
 * each field choose its element or attribute name and namespace, while XmlIgnore fields stay in
 * memory or are written through a string property.
 */
using System;
using ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.Basics;
using ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.XmlSchemaContainer.FdtDataTypesSchemaContainer;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP;
using System.ComponentModel;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.ProvidedService.ProtocolSpecific.CIPChannelParameterSchemaContainer
{
    #region mapping, serialization classs
    /// <summary>
    /// all descendents of FDTElementBase are for generated member 
    /// type for the complex types of the scheme mixy.xsd
    /// so coordinate edits.
    /// Use [AttributeName]firstCharUp [E,R,W] or [XmlType]firstCharUp [RWBase] suffix in that case
    /// </summary>
    //--- container types ---
    
    public class FDTChannel : FdtElementBase
    {
        [XmlAttribute(Namespace = Mapper.fdt)]
        public string tag;

        [XmlAttribute(Namespace = Mapper.fdt)]
        public string id;

        [XmlIgnore]
        public bool protectedByChannelAssignment;

        [XmlAttribute(Namespace = Mapper.fdt)]
        public dataType dataType;

        [XmlAttribute]
        public byte assemblySize;

        [XmlAttribute(Namespace = Mapper.fdt)]
        public signalType signalType;

        /// <summary>
        /// An empty string is left out of the written XML, and so is null.
        /// </summary>
        [DefaultValue("")]
        [XmlAttribute]
        public string frameApplicationTag;

        [DefaultValue("")]
        [XmlAttribute]
        public string helpMessage;
        
        [XmlElement(Namespace = Mapper.fdt)]
        public SemanticInformation[] SemanticInformation;
        
        [XmlElement]
        public ServiceSet ServiceSet;

        /// <summary>
        /// Created up front so that a channel built with the default constructor still writes a
        /// CIPObjectAddress element in the cip namespace.
        /// </summary>
        [XmlElement(Namespace = Mapper.cip)]
        public CIPObjectAddress CIPObjectAddress = new CIPObjectAddress();

        /// <summary>
        /// Written as an AssemblyMembers wrapper element with one AssemblyMember child per entry; a
        /// null array writes no wrapper.
        /// </summary>
        [XmlArray()]
        public AssemblyMember[] AssemblyMembers;

        public FDTChannel()
        {
        }

        /// <summary>
        /// AssemblyMembers must not be null, because only its inner array is kept; a null inner
        /// array leaves the channel with no members.
        /// </summary>
        public FDTChannel(
	        string tag,
	        string id,
	        bool protectedByChannelAssignment,
	        dataType dataType,
	        byte assemblySize,
	        signalType signalType,
	        string frameApplicationTag,
	        string helpMessage,
            SemanticInformation[] SemanticInformation,
	        ServiceSet ServiceSet,
	        CIPObjectAddress CIPObjectAddress,
	        AssemblyMembers AssemblyMembers)
        {
        	this.tag = tag;
        	this.id = id;
        	this.protectedByChannelAssignment = protectedByChannelAssignment;
        	this.dataType = dataType;
        	this.assemblySize = assemblySize;
        	this.signalType = signalType;
        	this.frameApplicationTag = frameApplicationTag;
        	this.helpMessage = helpMessage;
        	this.SemanticInformation = SemanticInformation;
        	this.ServiceSet = ServiceSet;
        	this.CIPObjectAddress = CIPObjectAddress;
        	this.AssemblyMembers = AssemblyMembers.AssemblyMember;
        }

        /// <summary>
        /// Stands in for the bool under the attribute name protectedByChannelAssignment. It has no
        /// DefaultValue here, so it is written every time, with false written as "0".
        /// </summary>
        [
        XmlAttribute("protectedByChannelAssignment")
        ]
        public string protectedByChannelAssignmentSerialize
        {
            get{
                if( !protectedByChannelAssignment)
                    return "0";
               return "1";
            }
            // XmlConvert.ToBoolean accepts "1", "0", "true" and "false"; any other text throws
            // FormatException while reading.
            set{protectedByChannelAssignment = XmlConvert.ToBoolean(value);}
        }
        
    }

    /// <summary>
    /// [scheme mixy.xsd:Class#SemanticInformation/scheme FDT1.0.xsd:SemanticInformation]
    /// </summary>
    public class SemanticInformation : FdtElementBase
    {
        [XmlAttribute]
        public string applicationDomain;

        [XmlAttribute]
        public string semanticId;

        [XmlAttribute]
        public string address;

        public SemanticInformation()
        {
        }

        public SemanticInformation(
	        string applicationDomain,
	        string semanticId)
        {
        	this.applicationDomain = applicationDomain;
        	this.semanticId = semanticId;
        }
    }

    /// <summary>
    /// [scheme mixy.xsd:Class#ServicesCollection/scheme FDT1.0.xsd:ServiceSet]
    /// </summary>
    public class ServiceSet : FdtElementBase
    {
        /// <summary>
        /// Starts with one default Service, so a new ServiceSet writes one Service element with
        /// serviceCode 0 unless the array is replaced.
        /// </summary>
        [XmlElement(Namespace = Mapper.cip)]
        public Service[] Service = new Service[] { new Service() };

        public ServiceSet()
        {
        }

        public ServiceSet(
	        Service[] Service)
        {
        	this.Service = Service;
        }
    }

    /// <summary>
    /// [scheme mixy.xsd:Class#Member/scheme FDT1.0.xsd:AssemblyMember] 
    /// special: type, no indirection to scheme dtmCIPDataTypeSchema.xsd:AssemblyMember
    /// </summary>
    public class AssemblyMember : FdtElementBase
    {
        /// <summary>
        /// of the class - not of a parent
        /// </summary>
        [XmlAttribute]
        public uint memberPosition;

        [XmlAttribute]
        public uint memberSize;

        /// <summary>
        ///  backdoor - has only costumers 
        /// </summary>
        [XmlIgnore]
        private object _OneField;

        /// <summary>
        /// When writing, XmlSerializer picks the element name from the runtime type of the value;
        /// when reading, it picks the type from the element name. A value of any other type makes
        /// serialization throw InvalidOperationException.
        /// </summary>
        [XmlElement("AssemblyMemberReference", typeof(AssemblyMemberReference))]
        [XmlElement("ChannelReference", typeof(ChannelReference))]
        [XmlElement("CIPObjectAddress", typeof(CIPObjectAddress), Namespace = Mapper.cip)]
        [XmlElement("Constant", typeof(Constant), Namespace = Mapper.cip)]
        public object OneField
        {
            // The serializer also goes through this setter when reading, so Selector is set for
            // deserialized members as well as for constructed ones.
            set {
                _OneField = value;
                // synchronize switch
                string fieldName = value.GetType().Name;
                // The type name must equal a FieldKindSelector member: a ChannelReference value
                // gives Selector = ChannelReference. A null value throws NullReferenceException at
                // GetType, and an unknown type name makes Enum.Parse throw ArgumentException.
                Selector = (FieldKindSelector)Enum.Parse(typeof(FieldKindSelector), fieldName);
            }
            get { return _OneField; }
        }

        /// <summary>
        /// the one of four
        /// </summary>
        [XmlIgnore]
        public FieldKindSelector Selector;
        
        /// <summary>
        /// Enumeration of member types
        /// from the typed objects that can appear in assembly member tags in proper order
        /// </summary>
        public enum FieldKindSelector
        {
            /// <summary>
            /// Member names must stay equal to the four class names in the XmlElement list on
            /// OneField, because the setter parses type names into this enum.
            /// </summary>
            AssemblyMemberReference,
            ChannelReference,
            CIPObjectAddress,
            Constant
        }

        public AssemblyMember()
        {
        }

        /// <summary>
        /// Each of the four constructors assigns through OneField, so Selector matches the stored
        /// field.
        /// </summary>
        public AssemblyMember(
	        uint memberPosition,
	        uint memberSize,
	        AssemblyMemberReference AssemblyMemberReference)
        {
        	this.memberPosition = memberPosition;
        	this.memberSize = memberSize;
        	OneField = AssemblyMemberReference;
        }

        public AssemblyMember(
	        uint memberPosition,
	        uint memberSize,
	        ChannelReference ChannelReference)
        {
        	this.memberPosition = memberPosition;
        	this.memberSize = memberSize;
        	OneField = ChannelReference;
        }

        public AssemblyMember(
	        uint memberPosition,
	        uint memberSize,
	        CIPObjectAddress CIPObjectAddress)
        {
        	this.memberPosition = memberPosition;
        	this.memberSize = memberSize;
        	OneField = CIPObjectAddress;
        }

        public AssemblyMember(
	        uint memberPosition,
	        uint memberSize,
	        Constant Constant)
        {
        	this.memberPosition = memberPosition;
        	this.memberSize = memberSize;
        	OneField = Constant;
        }
    }

    /// <summary>
    /// [scheme mixy.xsd:Class#MemberCollection/scheme FDT1.0.xsd:AssemblyMembers]
    /// </summary>
    public class AssemblyMembers : FdtElementBase
    {
        /// <summary>
        /// This is the default - an element with same name inside the coll class
        /// </summary>
        [XmlArrayItem]
        public AssemblyMember[] AssemblyMember;

        public AssemblyMembers()
        {
        }

        public AssemblyMembers(
	        AssemblyMember[] AssemblyMember)
        {
        	this.AssemblyMember = AssemblyMember;
        }
    }

    /// <summary>
    /// [scheme mixy.xsd:Class#Service/scheme dtmCIPDataTypeSchema.xsd:Service]
    /// </summary>
    public class Service : FdtElementBase
    {
        [XmlAttribute]
        public byte serviceCode;

        /// <summary>
        /// An empty name is not written; serviceCode has no default and is always written,
        /// including 0.
        /// </summary>
        [XmlAttribute]
        [DefaultValue("")]
        public string serviceName;

        public Service()
        {
        }

        public Service(
	        byte serviceCode)
        {
        	this.serviceCode = serviceCode;
        }
    }

    /// <summary>
    /// [scheme mixy.xsd:Class#Member/scheme FDT1.0.xsd:AssemblyMemberReference]
    /// </summary>
    public class AssemblyMemberReference : FdtElementBase
    {
        /// <summary>
        /// reference
        /// </summary>
        [XmlAttribute(Namespace = Mapper.fdt)]
        public string idref;
        
        /// <summary>
        /// A zero offset is left out of the written XML; this attribute sits in the cip namespace,
        /// while idref sits in fdt.
        /// </summary>
        [XmlAttribute(Namespace = Mapper.cip)]
        [DefaultValue(0)]
        public uint bitOffset;

        public AssemblyMemberReference()
        {
        }

        public AssemblyMemberReference(
	 	         string idref)
        {
        	this.idref = idref;
        }
    }

    public class Constant : FdtElementBase
    {
        [XmlAttribute]
        public uint constValue;

        public Constant()
        {
        }

        public Constant(
	        uint constValue)
        {
        	this.constValue = constValue;
        }
    }

    public class FDT : FdtElementBase
    {
        /// <summary>
        /// Both children are created up front, so an FDT built with the default constructor already
        /// has a channel type and a channel to fill and write.
        /// </summary>
        [XmlElement]
        public FDTChannelType FDTChannelType = new FDTChannelType();

        [XmlElement]
        public FDTChannel FDTChannel = new FDTChannel();

        public FDT()
        {
        }

        public FDT(
            FDTChannelType fdtChannelType,
            FDTChannel fdtChannel)
        {
            this.FDTChannelType = fdtChannelType;
            this.FDTChannel = fdtChannel;
        }

        /// <summary>
        /// Shared through the class, so every caller uses the same Mapper, built with validation
        /// turned off.
        /// </summary>
        [XmlIgnore]
        static public Mapper Mapper = new Mapper();
    }
    #endregion

    #region mapping XmlContainer
    public class Mapper : MappingFDTXmlContainer
    {
        private struct SchemaFileNames
        {
            /// <summary>
            /// Each file name becomes a namespace URI by putting "x-schema:" in front of it; for
            /// example, fdt = "x-schema:FDTDataTypesSchema.xml", the same literal that
            /// FdtElementBase uses for nodeId.
            /// </summary>
            internal const string FDTCIPChannelParameterSchema = "FDTCIPChannelParameterSchema.xml";
            internal const string fdtDataTypesSchema = "FDTDataTypesSchema.xml";
            internal const string dtmCIPDataTypeSchema = "DTMCIPDataTypeSchema.xml";
            internal const string fdtCIPDTMParameterSchema = "FDTCIPDTMParameterSchema.xml";
        }

        /// <summary>
        /// all xml namespaces
        /// </summary>
        public const string fdt = "x-schema:" + SchemaFileNames.fdtDataTypesSchema;
        public const string cip = "x-schema:" + SchemaFileNames.dtmCIPDataTypeSchema;
        public const string cippar = "x-schema:" + SchemaFileNames.fdtCIPDTMParameterSchema;

        /// <summary>
        /// the default/root for new instances
        /// </summary>
        public const string Default = "x-schema:" + SchemaFileNames.FDTCIPChannelParameterSchema;

        /// <summary>
        /// for schema validation (filled by static GetSchemaCollection)
        /// </summary>
        private static XmlSchemaCollection _SchemaCollection;

        public Mapper() : this(false) { }

        /// <summary>
        /// Registers FDT as the root type and Default as the root namespace with the base
        /// container, and passes doValidation on unchanged.
        /// </summary>
        public Mapper(bool doValidation)
            : base(typeof(FDT), Default, doValidation)
        {// nothing extra to do
        }

        /// <summary>
        /// Return all needed xml prefixes to be srerialized in the root element.
        /// Should contain xmlns:xsi, xmlns:xsd and a prefix for the namespace 
        /// of the root element.
        /// Mind notes in VS.NET help to attribute Namespace in RootAttribute! 
        /// </summary>
        public override XmlSerializerNamespaces RequiredXmlNamespaceDeclarations()
        {
            // Binds the prefixes fdt, cip and cippar to their namespace URIs, so elements and
            // attributes in those namespaces are written with these prefixes.
            XmlQualifiedName[] qualifiednamespaces = new XmlQualifiedName[3]
                {
                    new XmlQualifiedName("fdt", fdt),
                    new XmlQualifiedName("cip", cip),
                    new XmlQualifiedName("cippar", cippar)
                };
            XmlSerializerNamespaces xsn = new XmlSerializerNamespaces(qualifiednamespaces);
            return xsn;
        }

        public override XmlSchemaCollection GetSchemaCollection(string schemaDir)
        {
            // Built once and cached in a static field: schemaDir is used only on the first call,
            // and later calls return the cached collection whatever directory they pass. Only the
            // fdt data types schema is added to it.
            if (_SchemaCollection == null)
            {
                _SchemaCollection = new XmlSchemaCollection();
                _SchemaCollection.Add(fdt,
                    Path.Combine(schemaDir, SchemaFileNames.fdtDataTypesSchema));
            }
            return _SchemaCollection;
        }

        //--- typed versions of baseclass methods ----

        public string Serialize(FDT container)
        {
            // Narrows the base method to FDT, so callers cannot pass another container type.
            return base.Serialize(container);
        }


        /// <summary>
        /// Deserializes an XML telegram (unvalidated!) to object representations.
        /// </summary>
        public FDT Deserialize(
            string xmltelegram)
        {
            // Both checks run before the base parser sees the text, so null and "" fail as
            // contract violations instead of parser errors.
            DbC.Require(this, xmltelegram != null, "Deserialization called with null content");
            DbC.Require(this, xmltelegram != "", "Deserialization called with empty content");

            object really = base.Deserialize(xmltelegram);
            DbC.Assert(this, really != null, "Deserialization resulted in null container");

            FDT res;
            // as gives null for a result that is not an FDT, and the Ensure below reports that
            // case with the actual type name.
            res = really as FDT;

            DbC.Ensure(this, res != null, "Deserialization resulted in unexpected container:" + really.GetType());
            return res;
        }

    }
    #endregion
}
