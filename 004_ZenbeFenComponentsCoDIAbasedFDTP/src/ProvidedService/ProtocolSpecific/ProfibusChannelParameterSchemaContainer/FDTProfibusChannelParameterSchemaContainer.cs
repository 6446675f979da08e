/*
 * Defines the XML container for a Profibus channel parameter document and the Mapper that converts
 * it to and from a string. FDT is the root and holds one FDTChannelType and one FDTChannel.
 * Boolean flags are kept as bools and written through string properties as "1" or "0". Optional
 * child elements stay null, and are left out, until assigned. The Mapper passes the FDT type, the
 * default schema namespace and the validation flag to its base class, builds and caches the data
 * types schema collection, and declares the fdt prefix. Its Deserialize checks the input and the
 * result type around the base call.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using CoDIA.Infrastructure.DesignByContract;
using ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.Basics;
using ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.Support;
using ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.XmlSchemaContainer.FdtDataTypesSchemaContainer;

namespace ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.ProvidedService.ProtocolSpecific.ProfibusChannelParameterSchemaContainer
{
	#region FDTChannelType
	public class FDTChannelType : FdtElementBase
	{
		[XmlElement(Namespace = FdtDataTypesSchemaFilter.FDT)]
		public VersionInformation VersionInformation = new VersionInformation();
		/// <summary>
		/// XmlSerializer uses this flag to decide whether to write gatewayBusCategory. The property
		/// setter turns it on, so assigning any value, even Guid.Empty, or reading the attribute
		/// from XML marks it present.
		/// </summary>
		[XmlIgnore]
		public bool gatewayBusCategorySpecified;
		private Guid _gatewayBusCategory = Guid.Empty;
		[XmlAttribute]
		public Guid gatewayBusCategory
		{
			get	{return _gatewayBusCategory;}
			set	
			{
				_gatewayBusCategory = value;
				gatewayBusCategorySpecified = true;
			}
		}
		/// <summary>
		/// The real flag; statusChannelSerialize below is its XML form.
		/// </summary>
		[XmlIgnore]
		public bool statusChannel;
		/// <summary>
		/// Written as "1" or "0". Because the default is "0", a false flag omits the attribute. On
		/// read, XmlConvert.ToBoolean accepts "1", "0", "true" or "false" and throws
		/// FormatException for anything else.
		/// </summary>
		[XmlAttribute("statusChannel")]
		[System.ComponentModel.DefaultValue("0")]
		public string statusChannelSerialize
		{
			get {return statusChannel ? "1" : "0";}
			set {statusChannel = XmlConvert.ToBoolean(value);}
		}

		public FDTChannelType(){}
		/// <summary>
		/// Replaces the VersionInformation created by the field initializer with the caller's
		/// instance.
		/// </summary>
		public FDTChannelType(VersionInformation versionInformation)
		{
			VersionInformation = versionInformation;
		}
	}
	#endregion
	
	#region FDTChannel
	/// <summary>
	/// Describes one channel. The plain attributes are always written, while the nested elements
	/// are null until assigned and are omitted while null.
	/// </summary>
	public class FDTChannel : FdtElementBase
	{
		[XmlAttribute(Namespace = FdtDataTypesSchemaFilter.FDT)]
		public string tag;
		[XmlAttribute(Namespace = FdtDataTypesSchemaFilter.FDT)]
		public string id;
		[XmlIgnore]
		public bool protectedByChannelAssignment;
		/// <summary>
		/// Has no DefaultValue, so the attribute is always written, as "0" or "1".
		/// </summary>
		[XmlAttribute("protectedByChannelAssignment")]
		public string protectedByChannelAssignmentSerialize
		{
			get {return protectedByChannelAssignment ? "1" : "0";}
			set {protectedByChannelAssignment = XmlConvert.ToBoolean(value);}
		}

		[XmlAttribute]
		public uint number;
		[XmlAttribute(Namespace = FdtDataTypesSchemaFilter.FDT)]
		public dataType dataType;
		[XmlAttribute(Namespace = FdtDataTypesSchemaFilter.FDT)]
		public signalType signalType;
		/// <summary>
		/// Written only when it is neither null nor empty; the constructors leave it null.
		/// </summary>
		[XmlAttribute]
		[System.ComponentModel.DefaultValue("")]
		public string frameApplicationTag;
		[XmlElement(Namespace = FdtDataTypesSchemaFilter.FDT)]
		public BitEnumeratorEntries BitEnumeratorEntries;
		[XmlElement(Namespace = FdtDataTypesSchemaFilter.FDT)]
		public EnumeratorEntries EnumeratorEntries;
		[XmlElement(Namespace = FdtDataTypesSchemaFilter.FDT)]
		public Unit Unit;
		[XmlElement]
		public DpAddress DpAddress;
		[XmlElement]
		public DpV1Address DpV1Address;
		[XmlElement]
		public StatusInformation StatusInformation;
		[XmlElement(Namespace = FdtDataTypesSchemaFilter.FDT)]
		public Alarms Alarms;
		[XmlElement(Namespace = FdtDataTypesSchemaFilter.FDT)]
		public Ranges Ranges;
		[XmlElement(Namespace = FdtDataTypesSchemaFilter.FDT)]
		public SubstituteValue SubstituteValue;

		public FDTChannel(){}

		/// <summary>
		/// Sets the core attributes only; frameApplicationTag and every nested element stay null.
		/// </summary>
		public FDTChannel(string tag,
			string id,
			bool protectedByChannelAssignment,
			uint number,
			dataType dataType,
			signalType signalType)
		{
			this.tag = tag;
			this.id = id;
			this.protectedByChannelAssignment = protectedByChannelAssignment;
			this.number = number;
			this.dataType = dataType;
			this.signalType = signalType;
		}
	}
	#endregion

	#region FDT
	/// <summary>
	/// Root of the document; the default constructor gives it an empty channel type and channel so
	/// that both elements are always present.
	/// </summary>
	public class FDT : FdtElementBase
	{
		[XmlElement]
		public FDTChannelType FDTChannelType = new FDTChannelType();
		[XmlElement]
		public FDTChannel FDTChannel = new FDTChannel();

		public FDT(){}

		public FDT(FDTChannelType fdtChannelType, FDTChannel fdtChannel)
		{
			this.FDTChannelType = fdtChannelType;
			this.FDTChannel = fdtChannel;
		}
		#region Mapping
		/// <summary>
		/// A single static Mapper shared by all FDT instances; static members are not serialized in
		/// any case.
		/// </summary>
		[XmlIgnore]
		public static Mapper Mapper = new Mapper();
		#endregion
	}
	#endregion
	
	#region DpAddress
	public class DpAddress : FdtElementBase
	{
		[XmlAttribute]
		public uint bitPosition;
		[XmlAttribute]
		public uint bitLength;
		public DpAddress(){}

		public DpAddress(uint bitPosition, uint bitLength)
		{
			this.bitPosition = bitPosition;
			this.bitLength = bitLength;
		}
	}
	#endregion

	#region Mapper
	/// <summary>
	/// Binds serialization to the FDT root type and to the default namespace constant below.
	/// </summary>
	public class Mapper : MappingFDTXmlContainer
	{
		#region Schema File Names
		public const string fdt = "x-schema:FDTDataTypesSchema.xml";
		public const string Default = "x-schema:FDTProfibusChannelParameterSchema.xml";
		private struct SchemaFileNames
		{
			internal const string FDTProfibusChannelParameterSchema = "FDTProfibusChannelParameterSchema.xml";
			internal const string fdtDataTypesSchema = "FDTDataTypesSchema.xml";
		}
		#endregion

		/// <summary>
		/// Without an argument, schema validation is turned off.
		/// </summary>
		public Mapper() : this(false){}
		public Mapper(bool doValidation) : base(typeof(FDT), Default, doValidation){}

		#region SchemaCollection
		/// <summary>
		/// Built on the first GetSchemaCollection call and then reused by every Mapper instance.
		/// </summary>
		private static XmlSchemaCollection _SchemaCollection;
		#endregion
		#region RequiredXmlNamespaceDeclaration
		/// <summary>
		/// Maps the "fdt" prefix to the FDT data types namespace, so FDT-qualified attributes and
		/// elements come out as fdt:name.
		/// </summary>
		public override XmlSerializerNamespaces RequiredXmlNamespaceDeclarations()
		{
			XmlQualifiedName[] _namespaces = new XmlQualifiedName[]{
																	   new XmlQualifiedName("fdt", fdt),
																   };
			XmlSerializerNamespaces _xmlQualifiedNames = new XmlSerializerNamespaces(_namespaces);
			return _xmlQualifiedNames;
		}
		#endregion
		#region GetSchemaValidationCollection
		/// <summary>
		/// Only the first call builds the collection from its schemaDir; later calls return the
		/// cached collection and ignore their argument. Only the data types schema is registered,
		/// under the fdt namespace.
		/// </summary>
		public override XmlSchemaCollection GetSchemaCollection(string schemaDir)
		{
			if(_SchemaCollection == null)
			{
				XmlSchemaCollection myXsc = new XmlSchemaCollection();
				myXsc.Add(fdt, Path.Combine(schemaDir, SchemaFileNames.fdtDataTypesSchema));

				_SchemaCollection = myXsc;
			}
			return _SchemaCollection;
		}
		#endregion
		#region Serialize
		/// <summary>
		/// Hides the base method with new, so it runs only when called through a Mapper reference;
		/// it forwards the container unchanged.
		/// </summary>
		new public string Serialize(FDT container)
		{
			string _xmlDocument = base.Serialize(container);
			return _xmlDocument;
		}
		#endregion
		#region Deserialize
		/// <summary>
		/// Rejects null and empty input before parsing. The parsed object must be non-null and must
		/// be an FDT; anything else fails the contract checks, with its runtime type in the
		/// message.
		/// </summary>
		new public FDT Deserialize(string xmltelegram)
		{
			DbC.Require(this, xmltelegram != null, "Deserialization called with null content");
			DbC.Require(this, xmltelegram != "", "Deserialization called with empty content");
			object result = base.Deserialize(xmltelegram);
			DbC.Assert(this, result != null, "Deserialization resulted in null container");
			FDT container = result as FDT;
			DbC.Ensure(this, container != null, "Deserialization resulted in unexpected container:" + result.GetType());
			return container;
		}
		#endregion
	}
	#endregion
}
