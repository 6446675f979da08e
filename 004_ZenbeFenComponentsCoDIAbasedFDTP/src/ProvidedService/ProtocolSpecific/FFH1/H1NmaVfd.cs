/*
 * Defines the XML data tree for an H1 network management VFD. H1NmaVfd is the root: it carries
 * linkId, nodeId and selector as attributes and holds SMIB and NMIB as child elements. NMIB
 * branches into stack management, the VCR list, the DLME and PLME groups and the link schedule.
 * Most child fields are created on construction, so a new tree serializes as a full skeleton. A
 * few fields start null and are left out of the XML until the caller assigns them. Each ListOf*
 * wrapper takes its listCount attribute from the length of its array.
 */
using System;
using CoDIA.BasicDataTypes.Null;
using CoDIA.Extension.DataTypes.IntegerDataType;
using CoDIA.Extension.DataTypes.UnsignedIntegerDataType;
using CoDIA.Extension.Frameworks.DataObjects.PackedBooleanArray;
using CoDIA.Services.Extension.NSDevice;
using ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.XmlSchemaContainer.FdtH1SchemaContainer;
using CoDIA.Infrastructure.Basics;

namespace ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.ProvidedService.ProtocolSpecific.FFH1
{
	#region PlmeBasicInfo
	/// <summary>
	/// Each of the seven children is created here, so a new PlmeBasicInfo writes all seven elements
	/// even if none is filled in.
	/// </summary>
	public class PlmeBasicInfo : FdtElementBase
	{
		[System.Xml.Serialization.XmlElement]
		public InterfaceMode InterfaceMode = new InterfaceMode();
		[System.Xml.Serialization.XmlElement]
		public LoopBackMode LoopBackMode = new LoopBackMode();
		[System.Xml.Serialization.XmlElement]
		public XmitEnabled XmitEnabled = new XmitEnabled();
		[System.Xml.Serialization.XmlElement]
		public RcvEnabled RcvEnabled = new RcvEnabled();
		[System.Xml.Serialization.XmlElement]
		public PreferredReceiveChannel PreferredReceiveChannel = new PreferredReceiveChannel();
		[System.Xml.Serialization.XmlElement]
		public MediaTypeSelected MediaTypeSelected = new MediaTypeSelected();
		[System.Xml.Serialization.XmlElement]
		public ReceiveSelect ReceiveSelect = new ReceiveSelect();
	}
	#endregion
	
	#region H1NmaVfd
	/// <summary>
	/// The root of the tree; code that builds or reads a VFD description starts here and walks down
	/// through SMIB and NMIB.
	/// </summary>
	public class H1NmaVfd : FdtElementBase
	{
        /// <summary>
        /// These three values go out as XML attributes qualified by the FF data types schema
        /// namespace, not as child elements.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("linkId", Namespace = "x-schema:FdtFFDataTypesSchema.xml")]
        [System.ComponentModel.DefaultValue(0)]
        public UInt16 linkId;					
        [System.Xml.Serialization.XmlAttribute("nodeId", Namespace = "x-schema:FdtFFDataTypesSchema.xml")]
        [System.ComponentModel.DefaultValue(0)]
        public UInt16 nodeId;					
        [System.Xml.Serialization.XmlAttribute("selector", Namespace = "x-schema:FdtFFDataTypesSchema.xml")]
        [System.ComponentModel.DefaultValue(0)]
        public UInt16 selector;					
		/// <summary>
		/// SMIB and NMIB are both created eagerly, so the root never holds a null child unless a
		/// caller replaces one with null.
		/// </summary>
		[System.Xml.Serialization.XmlElement]
		public SMIB SMIB = new SMIB();
		[System.Xml.Serialization.XmlElement]
		public NMIB NMIB = new NMIB();
	}
	#endregion
	
	#region MmeWireStatistics
	public class MmeWireStatistics : FdtElementBase
	{
		[System.Xml.Serialization.XmlElement]
		public ChannelNumber ChannelNumber = new ChannelNumber();
		[System.Xml.Serialization.XmlElement]
		public TotalGoodMsgsSent TotalGoodMsgsSent = new TotalGoodMsgsSent();
		[System.Xml.Serialization.XmlElement]
		public TotalGoodMsgsRcvd TotalGoodMsgsRcvd = new TotalGoodMsgsRcvd();
		[System.Xml.Serialization.XmlElement]
		public NumOfJabberFaults NumOfJabberFaults = new NumOfJabberFaults();
		[System.Xml.Serialization.XmlElement]
		public NumOfInternAndJabberFaults NumOfInternAndJabberFaults = new NumOfInternAndJabberFaults();
		[System.Xml.Serialization.XmlElement]
		public NumEndActivityBeforeEndData NumEndActivityBeforeEndData = new NumEndActivityBeforeEndData();
	}
	#endregion
	
	#region StackMgmt
	public class StackMgmt : FdtElementBase
	{
		[System.Xml.Serialization.XmlElement]
		public StackCapabilities StackCapabilities = new StackCapabilities();
	}
	#endregion
	
	#region ListOfVcrStaticEntries
	/// <summary>
	/// A list wrapper: the repeated entries become sibling elements, and listCount reports how many
	/// there are.
	/// </summary>
	public class ListOfVcrStaticEntries : FdtElementBase
	{
		[System.Xml.Serialization.XmlElement]
		public VcrStaticEntry[] VcrStaticEntry = new VcrStaticEntry[1] {new VcrStaticEntry()};
		/// <summary>
		/// listCount is always computed from the array: three entries give 3 and an empty array
		/// gives 0. XmlSerializer only handles properties with both accessors, so the setter exists
		/// but discards any count read from XML. Assigning null to the array makes this getter
		/// throw.
		/// </summary>
		[System.Xml.Serialization.XmlAttribute("listCount", Namespace = "x-schema:FdtFFDataTypesSchema.xml")]
		public UInt32 listCount
		{
			get { return (UInt32)VcrStaticEntry.Length; }
			set {}
		}
	}
	#endregion
	
	#region ListOfVcrDynamicEntries
	/// <summary>
	/// Same pattern as ListOfVcrStaticEntries: listCount follows VcrDynamicEntry.Length, and a new
	/// list starts with one default entry.
	/// </summary>
	public class ListOfVcrDynamicEntries : FdtElementBase
	{
		[System.Xml.Serialization.XmlElement]
		public VcrDynamicEntry[] VcrDynamicEntry = new VcrDynamicEntry[1] {new VcrDynamicEntry()};
		[System.Xml.Serialization.XmlAttribute("listCount", Namespace = "x-schema:FdtFFDataTypesSchema.xml")]
		public UInt32 listCount
		{
			get { return (UInt32)VcrDynamicEntry.Length; }
			set {}
		}
	}
	#endregion
	
	#region ListOfVcrStatisticsEntries
	/// <summary>
	/// Same pattern again: listCount follows VcrStatisticsEntry.Length, and the count in incoming
	/// XML is ignored.
	/// </summary>
	public class ListOfVcrStatisticsEntries : FdtElementBase
	{
		[System.Xml.Serialization.XmlElement]
		public VcrStatisticsEntry[] VcrStatisticsEntry = new VcrStatisticsEntry[1] {new VcrStatisticsEntry()};
		[System.Xml.Serialization.XmlAttribute("listCount", Namespace = "x-schema:FdtFFDataTypesSchema.xml")]
		public UInt32 listCount
		{
			get { return (UInt32)VcrStatisticsEntry.Length; }
			set {}
		}
	}
	#endregion
	
	#region VcrList
	/// <summary>
	/// The static entries, list control and characteristics always exist. The dynamic and
	/// statistics lists stay null, and are left out of the XML, until a caller assigns them.
	/// </summary>
	public class VcrList : FdtElementBase
	{
		[System.Xml.Serialization.XmlElement]
		public ListOfVcrStaticEntries ListOfVcrStaticEntries = new ListOfVcrStaticEntries();
		[System.Xml.Serialization.XmlElement]
		public ListOfVcrDynamicEntries ListOfVcrDynamicEntries;
		[System.Xml.Serialization.XmlElement]
		public ListOfVcrStatisticsEntries ListOfVcrStatisticsEntries;
		[System.Xml.Serialization.XmlElement]
		public ListControl ListControl = new ListControl();
		[System.Xml.Serialization.XmlElement]
		public ListCharacteristics ListCharacteristics = new ListCharacteristics();
	}
	#endregion
	
	#region DlmeBasic
	/// <summary>
	/// DlmeBasicStatistics starts null and is written only once assigned; the characteristics and
	/// info elements are always present.
	/// </summary>
	public class DlmeBasic : FdtElementBase
	{
		[System.Xml.Serialization.XmlElement]
		public DlmeBasicStatistics DlmeBasicStatistics;
		[System.Xml.Serialization.XmlElement]
		public DlmeBasicCharacteristics DlmeBasicCharacteristics = new DlmeBasicCharacteristics();
		[System.Xml.Serialization.XmlElement]
		public DlmeBasicInfo DlmeBasicInfo = new DlmeBasicInfo();
	}
	#endregion
	
	#region DlmeLinkMaster
	/// <summary>
	/// DlmeLinkMasterStatistics and LastValues start null and are omitted until set; every other
	/// child is created here.
	/// </summary>
	public class DlmeLinkMaster : FdtElementBase
	{
		[System.Xml.Serialization.XmlElement]
		public DlmeLinkMasterCapabilities DlmeLinkMasterCapabilities = new DlmeLinkMasterCapabilities();
		[System.Xml.Serialization.XmlElement]
		public DlmeLinkMasterStatistics DlmeLinkMasterStatistics;
		[System.Xml.Serialization.XmlElement]
		public LastValues LastValues;
		[System.Xml.Serialization.XmlElement]
		public PrimaryLinkMasterFlag PrimaryLinkMasterFlag = new PrimaryLinkMasterFlag();
		[System.Xml.Serialization.XmlElement]
		public LiveListStatusArray LiveListStatusArray = new LiveListStatusArray();
		[System.Xml.Serialization.XmlElement]
		public MaxTokenHoldTime MaxTokenHoldTime = new MaxTokenHoldTime();
		[System.Xml.Serialization.XmlElement]
		public BootOperatFunctionalClass BootOperatFunctionalClass = new BootOperatFunctionalClass();
		[System.Xml.Serialization.XmlElement]
		public DlmeLinkMasterInfo DlmeLinkMasterInfo = new DlmeLinkMasterInfo();
		[System.Xml.Serialization.XmlElement]
		public DlmeCurrentLinkSettings DlmeCurrentLinkSettings = new DlmeCurrentLinkSettings();
		[System.Xml.Serialization.XmlElement]
		public DlmeConfiguredLinkSettings DlmeConfiguredLinkSettings = new DlmeConfiguredLinkSettings();
	}
	#endregion
	
	#region LinkScheduleList
	public class LinkScheduleList : FdtElementBase
	{
		[System.Xml.Serialization.XmlElement]
		public LinkScheduleActivation LinkScheduleActivation = new LinkScheduleActivation();
		[System.Xml.Serialization.XmlElement]
		public LinkScheduleListCharacteristics LinkScheduleListCharacteristics = new LinkScheduleListCharacteristics();
		[System.Xml.Serialization.XmlElement]
		public ListOfScheduleDescriptors ListOfScheduleDescriptors = new ListOfScheduleDescriptors();
		[System.Xml.Serialization.XmlElement]
		public ListOfScheduleDomains ListOfScheduleDomains = new ListOfScheduleDomains();
	}
	#endregion
	
	#region DlmeBridge
	/// <summary>
	/// Has no members of its own, yet NMIB always creates one, so it still appears in the output as
	/// an element.
	/// </summary>
	public class DlmeBridge : FdtElementBase
	{
	}
	#endregion
	
	#region PlmeBasic
	public class PlmeBasic : FdtElementBase
	{
		[System.Xml.Serialization.XmlElement]
		public ChannelStates ChannelStates = new ChannelStates();
		[System.Xml.Serialization.XmlElement]
		public PlmeBasicCharacteristics PlmeBasicCharacteristics = new PlmeBasicCharacteristics();
		[System.Xml.Serialization.XmlElement]
		public PlmeBasicInfo PlmeBasicInfo = new PlmeBasicInfo();
	}
	#endregion
	
	#region ListOfMmeWireStatistics
	/// <summary>
	/// listCount follows MmeWireStatistics.Length; a new list holds one default MmeWireStatistics
	/// with its six counters.
	/// </summary>
	public class ListOfMmeWireStatistics : FdtElementBase
	{
		[System.Xml.Serialization.XmlElement]
		public MmeWireStatistics[] MmeWireStatistics = new MmeWireStatistics[1] {new MmeWireStatistics()};
		[System.Xml.Serialization.XmlAttribute("listCount", Namespace = "x-schema:FdtFFDataTypesSchema.xml")]
		public UInt32 listCount
		{
			get { return (UInt32)MmeWireStatistics.Length; }
			set {}
		}
	}
	#endregion
	
	#region NMIB
	/// <summary>
	/// ListOfMmeWireStatistics starts null and is omitted until assigned; the other seven groups
	/// are created eagerly.
	/// </summary>
	public class NMIB : FdtElementBase
	{
		[System.Xml.Serialization.XmlElement]
		public ListOfMmeWireStatistics ListOfMmeWireStatistics; 
		[System.Xml.Serialization.XmlElement]
		public StackMgmt StackMgmt = new StackMgmt();
		[System.Xml.Serialization.XmlElement]
		public VcrList VcrList = new VcrList();
		[System.Xml.Serialization.XmlElement]
		public DlmeBasic DlmeBasic = new DlmeBasic();
		[System.Xml.Serialization.XmlElement]
		public DlmeLinkMaster DlmeLinkMaster = new DlmeLinkMaster();
		[System.Xml.Serialization.XmlElement]
		public LinkScheduleList LinkScheduleList = new LinkScheduleList();
		[System.Xml.Serialization.XmlElement]
		public DlmeBridge DlmeBridge = new DlmeBridge();
		[System.Xml.Serialization.XmlElement]
		public PlmeBasic PlmeBasic = new PlmeBasic();
	}
	#endregion
	
}
