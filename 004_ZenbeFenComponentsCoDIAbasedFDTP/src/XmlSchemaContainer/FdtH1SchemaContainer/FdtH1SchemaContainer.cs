/*
 * Declares one empty class for each element of the FF H1 NMA VFD tree. Each class derives from
 * FdtElementBase, and the classes are grouped in regions by the object that lists them.
 * FdtElementBase declares no members, so no class here inherits or holds any data: an instance
 * tells only which element it is, through its type. Every class has just a public parameterless
 * constructor, so instances can be created anywhere and in any order, with no shared state between
 * them.
 */
namespace ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.XmlSchemaContainer.FdtH1SchemaContainer
{
	// Element types of the FF H1 NMA VFD object tree (ProtocolSpecific.FFH1.H1NmaVfd). Each one is
	// written as an element of its parent; their contents are not modelled yet, so they
	// serialize as empty elements.

	#region PlmeBasicInfo members
	public class InterfaceMode : FdtElementBase
	{
		/// <summary>
		/// The constructor is written out although the compiler would supply the same one. It
		/// matters once a constructor with arguments is added: C# then drops the implicit
		/// parameterless constructor, and any code that creates these types without arguments, such
		/// as a serializer, would fail.
		/// </summary>
		public InterfaceMode(){}
	}
	public class LoopBackMode : FdtElementBase
	{
		public LoopBackMode(){}
	}
	public class XmitEnabled : FdtElementBase
	{
		public XmitEnabled(){}
	}
	public class RcvEnabled : FdtElementBase
	{
		public RcvEnabled(){}
	}
	public class PreferredReceiveChannel : FdtElementBase
	{
		public PreferredReceiveChannel(){}
	}
	public class MediaTypeSelected : FdtElementBase
	{
		public MediaTypeSelected(){}
	}
	public class ReceiveSelect : FdtElementBase
	{
		public ReceiveSelect(){}
	}
	#endregion

	#region SMIB
	public class SMIB : FdtElementBase
	{
		public SMIB(){}
	}
	#endregion

	#region MmeWireStatistics members
	public class ChannelNumber : FdtElementBase
	{
		public ChannelNumber(){}
	}
	public class TotalGoodMsgsSent : FdtElementBase
	{
		public TotalGoodMsgsSent(){}
	}
	public class TotalGoodMsgsRcvd : FdtElementBase
	{
		public TotalGoodMsgsRcvd(){}
	}
	public class NumOfJabberFaults : FdtElementBase
	{
		public NumOfJabberFaults(){}
	}
	public class NumOfInternAndJabberFaults : FdtElementBase
	{
		public NumOfInternAndJabberFaults(){}
	}
	public class NumEndActivityBeforeEndData : FdtElementBase
	{
		public NumEndActivityBeforeEndData(){}
	}
	#endregion

	#region StackMgmt members
	public class StackCapabilities : FdtElementBase
	{
		public StackCapabilities(){}
	}
	#endregion

	#region VcrList members
	/// <summary>
	/// The three VCR entry kinds are separate types with the same empty shape. A check on the
	/// runtime type (is, as, GetType) is therefore the only way code can tell them apart, and
	/// merging them into one type would lose that.
	/// </summary>
	public class VcrStaticEntry : FdtElementBase
	{
		public VcrStaticEntry(){}
	}
	public class VcrDynamicEntry : FdtElementBase
	{
		public VcrDynamicEntry(){}
	}
	public class VcrStatisticsEntry : FdtElementBase
	{
		public VcrStatisticsEntry(){}
	}
	public class ListControl : FdtElementBase
	{
		public ListControl(){}
	}
	public class ListCharacteristics : FdtElementBase
	{
		public ListCharacteristics(){}
	}
	#endregion

	#region DlmeBasic members
	public class DlmeBasicStatistics : FdtElementBase
	{
		public DlmeBasicStatistics(){}
	}
	public class DlmeBasicCharacteristics : FdtElementBase
	{
		public DlmeBasicCharacteristics(){}
	}
	public class DlmeBasicInfo : FdtElementBase
	{
		public DlmeBasicInfo(){}
	}
	#endregion

	#region DlmeLinkMaster members
	public class DlmeLinkMasterCapabilities : FdtElementBase
	{
		public DlmeLinkMasterCapabilities(){}
	}
	public class DlmeLinkMasterStatistics : FdtElementBase
	{
		public DlmeLinkMasterStatistics(){}
	}
	public class LastValues : FdtElementBase
	{
		public LastValues(){}
	}
	public class PrimaryLinkMasterFlag : FdtElementBase
	{
		public PrimaryLinkMasterFlag(){}
	}
	public class LiveListStatusArray : FdtElementBase
	{
		public LiveListStatusArray(){}
	}
	public class MaxTokenHoldTime : FdtElementBase
	{
		public MaxTokenHoldTime(){}
	}
	public class BootOperatFunctionalClass : FdtElementBase
	{
		public BootOperatFunctionalClass(){}
	}
	public class DlmeLinkMasterInfo : FdtElementBase
	{
		public DlmeLinkMasterInfo(){}
	}
	public class DlmeCurrentLinkSettings : FdtElementBase
	{
		public DlmeCurrentLinkSettings(){}
	}
	public class DlmeConfiguredLinkSettings : FdtElementBase
	{
		public DlmeConfiguredLinkSettings(){}
	}
	#endregion

	#region LinkScheduleList members
	/// <summary>
	/// Like every type here, the link schedule types carry no values. A schedule's activation,
	/// characteristics, descriptors or domains cannot be read from them; only their presence as
	/// elements is expressed.
	/// </summary>
	public class LinkScheduleActivation : FdtElementBase
	{
		public LinkScheduleActivation(){}
	}
	public class LinkScheduleListCharacteristics : FdtElementBase
	{
		public LinkScheduleListCharacteristics(){}
	}
	public class ListOfScheduleDescriptors : FdtElementBase
	{
		public ListOfScheduleDescriptors(){}
	}
	public class ListOfScheduleDomains : FdtElementBase
	{
		public ListOfScheduleDomains(){}
	}
	#endregion

	#region PlmeBasic members
	public class ChannelStates : FdtElementBase
	{
		public ChannelStates(){}
	}
	public class PlmeBasicCharacteristics : FdtElementBase
	{
		public PlmeBasicCharacteristics(){}
	}
	#endregion
}
