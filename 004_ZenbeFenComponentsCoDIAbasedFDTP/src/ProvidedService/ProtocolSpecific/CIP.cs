/*
 * Acts as the CIP protocol handler for the FDT parameter adapter. It keeps a bus parameter dataset
 * and the module attribute table, and uses them to build bus information XML. It also parses
 * incoming bus information to replace the stored CIP path, and answers channel parameter get and
 * set requests. The sequence methods report through SetSequenceResult on the SequenceContext they
 * receive. The channel methods also check ExecutionPosition and mark the context in execution and
 * then finished. _tempChannelTag links the channel methods: a valid set request stores a tag that
 * later get requests return.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;
using CoDIA.BasicDataTypes;
using CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP;
using CoDIA.Frameworks.BasicDataObjects;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.AsynchronousExecution.Implementation;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Infrastructure.Logging;
using CoDIA.Infrastructure.Text.xml.TemplateBasedXmlBuilder;
using CoDIA.Services.Extension.Fdt.Application.DataAccess.FdtChannelParameterService;
using CoDIA.Services.Extension.Fdt.Topology;
using ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.ProvidedService.ProtocolSpecific.BasicChannelParameterSchemaContainer;
using ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.Utils;
using ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.XmlSchemaContainer.FdtDataTypesSchemaContainer;
using System.Utilities;

namespace ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.ProvidedService.ProtocolSpecific
{
	public class CIP : IProtocolSpecifics
	{
		#region constants
		/// <summary>
		/// Key in the module attribute table whose value, if present, becomes the initial extended
		/// identifier of the CIP node.
		/// </summary>
		private const String DefaultCIPAddress		= "DefaultCIPAddress";
		#endregion constants

		#region member definitions
		/// <summary>
		/// Dataset built under the name "BusParameters". Its CIPPath, SerialNumber and Tag values
		/// feed the generated XML, and GetDatasetContainer hands it to the adapter.
		/// </summary>
		private readonly BusSpecificData _datasetContainer;
		private readonly Hashtable _moduleAttributes;
		/// <summary>
		/// Stays null until the first get request copies the dataset Tag into it, or a valid set
		/// request stores a tag. After the first get it is not refreshed from Tag again.
		/// </summary>
		private string _tempChannelTag = null;
		#endregion  member definitions

		#region constructors, destructor...

		internal CIP(Hashtable moduleAttributes)
		{
			_datasetContainer = new BusSpecificData();
			_datasetContainer.InitializeFull("BusParameters");

			_moduleAttributes = moduleAttributes;

			// Set address specified by DTM developer
			if (_moduleAttributes.ContainsKey(DefaultCIPAddress))
				_datasetContainer.CIPPath.Value.CIPNodeID.ExtendedIdentifier.extendedIdentifier = _moduleAttributes[DefaultCIPAddress].ToString();
		}

		#endregion constructors, destructor...

		#region IProtocolSpecifics implementation

		/// <summary>
		/// Builds a UserDefinedBus element holding one CIPNode, made of the device identity, the
		/// node ID and empty connection and assembly elements. The serialized element is then
		/// passed into the Bus.xml.host template.
		/// </summary>
		void IProtocolSpecifics.Sequence_GetBusInformationXMLDocument(SequenceContext context, FDTParameterAdapter main)
		{
			#region local variable definitions
			#endregion local variable definitions

			#region method implementation

			XmlFragment userDefinedBus = new XmlFragment("UserDefinedBus");
			// The cip, cippar and fdt prefixes used in the element names below rely on these
			// declarations.
			userDefinedBus.Attributes.Add("xmlns:cip", "x-schema:DTMCIPDataTypeSchema.xml");
			userDefinedBus.Attributes.Add("xmlns:cippar", "x-schema:FDTCIPDTMParameterSchema.xml");
			userDefinedBus.Attributes.Add("xmlns:fdt", "x-schema:FDTDataTypesSchema.xml");

			XmlFragment cipNode = new XmlFragment("cippar:CIPNode");

			// The child sequence finishes on its first step, so WaitForResponse(0) after the yield
			// normally finds its response already there (false); if not, the parent stops after the yield.
			Sequence_InitializeBusInformation(context.NewChild());
			context.Yield();
			if (!context.WaitForResponse(0))
			{
				cipNode.AddElement(GetCIPDeviceIdentity());
				cipNode.AddElement(GetCIPNodeID());
				cipNode.AddElement(GetPossibleConnections());
				cipNode.AddElement(GetCurrentConnections());
				cipNode.AddElement(GetAssemblies());
				userDefinedBus.AddElement(cipNode);

				#region output definition

				String xmlStr = userDefinedBus.ToString();
				// Loads the Bus.xml.host template from this assembly's embedded resources under
				// the given prefix. The UserDefinedBus string is handed to it through
				// FDTBusParameters, and the rendered document becomes the sequence result.
				String outStr = new XMLDocumentBuilder(Assembly.GetExecutingAssembly(), "ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.Template.").GetDocument("Bus.xml.host", new FDTBusParameters(xmlStr)).ToString();
				context.SetSequenceResult(CoDIAException.Success, outStr);

				#endregion output definition
			}
			else
				context.BreakAfterYield = true;
			#endregion method implementation
		}

		/// <summary>
		/// Takes the first CIPNodeID found under any CIPNode in /BusInformation/UserDefinedBus and
		/// replaces the stored CIP path with it. Matching uses LocalName, so any namespace prefix
		/// is accepted. Missing nodes are only logged, and the result is Success in every branch.
		/// </summary>
		void IProtocolSpecifics.Sequence_SetBusInformationXMLDocument(SequenceContext context, FDTParameterAdapter main, string xmlStr)
		{
			#region local variable definitions
			#endregion local variable definitions

			#region method implementation

			Log.Debug (this, "SetBusInformationXMLDocument: " + xmlStr);

			XmlDocument busInfoDoc = new XmlDocument ();
			// With a null resolver, LoadXml does not fetch external resources such as DTDs
			// referenced by the incoming document.
			busInfoDoc.XmlResolver = null;
			busInfoDoc.LoadXml (xmlStr);

			String xpath = "/BusInformation/UserDefinedBus";
			XmlNode userDefinedBusNode = busInfoDoc.SelectSingleNode (xpath);
			if (null != userDefinedBusNode)
			{
				XmlNode cipNodeIDNode = null;
				foreach (XmlNode childNode in userDefinedBusNode.ChildNodes)
				{
					if (childNode.LocalName == "CIPNode")
					{
						foreach (XmlNode cipValueNode in childNode.ChildNodes)
						{
							if (cipValueNode.LocalName == "CIPNodeID")
							{
								if (null == cipNodeIDNode)
								{
									cipNodeIDNode = cipValueNode;
								}
								else
								{
									// Later duplicates are logged and ignored, so the first
									// CIPNodeID in document order wins.
									Log.Error (this, "Several CIPNodeID found in " + xmlStr);
								}
							}
						}
					}
				}

				if (null != cipNodeIDNode)
				{
					// Deserialize the UserDefinedBus part -> CIP -> CIPPath
					XmlSerializer serializer = new XmlSerializer(typeof(CIPNodeID), "");
					String cipNodeIDNodeOuterXml = cipNodeIDNode.OuterXml;
					CIPNodeID cipNodeID = Deserialize(serializer, cipNodeIDNodeOuterXml) as CIPNodeID;
					// Replaces the whole CIPPath value, so nothing from the previous path object
					// is carried over.
					_datasetContainer.CIPPath.Value = new CIPPath(cipNodeID);
				}
				else
				{
					Log.Error (this, "Cannot set CIPNodeID: " + xmlStr);
				}
			}
			else
			{
				Log.Error (this, "Cannot get the /BusInformation/UserDefinedBus from " + xmlStr);
			}
			context.SetSequenceResult(CoDIAException.Success);

			#endregion method implementation
		}

		/// <summary>
		/// Maps module attributes to CIPDeviceIdentity attributes. Missing ID attributes default to
		/// ".*", which no pattern below matches and which does not parse as a number, so those
		/// fields end up 0. Example: IdTypeID "12-345" and IdHardwareRevision "2.7" give deviceType
		/// 12, productCode 345, majorRevision 2 and minorRevision 7.
		/// </summary>
		private XmlFragment GetCIPDeviceIdentity()
		{
			#region method implementation

			XmlFragment identityTag = new XmlFragment("cip:CIPDeviceIdentity");
			string productName = GetAttributeValue ("DeviceInformation.Name", String.Empty);
			string vendorIDAttribute = GetAttributeValue ("DeviceInformation.DeviceTypeInformation2.IdManufacturer", ".*");
			string typeIDAttribute = GetAttributeValue ("DeviceInformation.DeviceTypeInformation2.IdTypeID", ".*");
			string hardwareRevisionAttribute = GetAttributeValue ("DeviceInformation.DeviceTypeInformation2.IdHardwareRevision", ".*");

			ushort vendorID;
			// A failed parse is logged inside ParseAttributeValue and leaves vendorID at 0. The
			// bool result is not checked.
			ParseAttributeValue (vendorIDAttribute, out vendorID);

			ushort deviceType;
			// Needs leading digits followed by a hyphen and at least one more character. A value
			// of "12" alone does not match, so deviceType becomes 0. ExplicitCapture keeps only
			// the named group.
			Match deviceTypeMatch = Regex.Match(typeIDAttribute, @"(?<DeviceType>^\d+)-.+", RegexOptions.ExplicitCapture);
			String deviceTypeString;
			if (deviceTypeMatch.Success)
			{
				deviceTypeString = deviceTypeMatch.Groups["DeviceType"].Value;
				ParseAttributeValue (deviceTypeString, out deviceType);
			}
			else
			{
				deviceType = 0;
			}

			ushort productCode;
			// The greedy ".+" makes this take the digits after the last hyphen, so "1-2-3" gives
			// productCode 3.
			Match productCodeMatch = Regex.Match(typeIDAttribute, @"^.+-(?<ProductCode>\d+$)", RegexOptions.ExplicitCapture);
			String productCodeString;
			if (productCodeMatch.Success)
			{
				productCodeString = productCodeMatch.Groups["ProductCode"].Value;
				ParseAttributeValue (productCodeString, out productCode);
			}
			else
			{
				productCode = 0;
			}

			byte majorRevision;
			// Accepts either a plain dot or a backslash-escaped dot after the leading digits, so
			// "2.7" and "2\.7" both give major 2. Values above 255 fail the byte parse and become
			// 0.
			Match majorRevisionMatch = Regex.Match(hardwareRevisionAttribute, @"(?<Major>^\d+)(\\\.|\.).+", RegexOptions.None);

			String majorRevisionString;
			if (majorRevisionMatch.Success)
			{
				majorRevisionString = majorRevisionMatch.Groups["Major"].Value;
				ParseAttributeValue (majorRevisionString, out majorRevision);
			}
			else
			{
				majorRevision = 0;
			}

			byte minorRevision;
			// Greedy, so the digits after the last dot are used: "1.2.3" gives minor 3, while the
			// pattern above gives major 1.
			Match minorRevisionMatch = Regex.Match(hardwareRevisionAttribute, @".+\.(?<Minor>\d+$)", RegexOptions.None);
			if (minorRevisionMatch.Success)
			{
				String minorRevisionString = minorRevisionMatch.Groups["Minor"].Value;
				ParseAttributeValue (minorRevisionString, out minorRevision);
			}
			else
			{
				minorRevision = 0;
			}

			identityTag.Attributes.Add("vendorID", vendorID);
			identityTag.Attributes.Add("deviceType", deviceType);
			identityTag.Attributes.Add("productCode", productCode);
			identityTag.Attributes.Add("majorRevision", majorRevision);
			identityTag.Attributes.Add("minorRevision", minorRevision);
			// The serial number comes from the dataset, not from the module attributes.
			identityTag.Attributes.Add("serialNumber", _datasetContainer.SerialNumber.Value);
			identityTag.Attributes.Add("productName", productName);

			return identityTag;

			#endregion method implementation
		}

		/// <summary>
		/// Sets 0 and returns false for null input or any parse failure, including values above
		/// 65535; parse failures are also logged. Callers in this class ignore the return value and
		/// use the 0.
		/// </summary>
		private static bool ParseAttributeValue(object attribute, out ushort returnValue)
		{
			returnValue = 0;
			if(attribute == null)
				return false;

			try
			{
				returnValue = UInt16.Parse(attribute.ToString());
				return true;
			}
			catch (Exception e)
			{
				Log.Error(typeof(CIP), String.Format("Value '{0}' could not parse in range of ushort. Exception: {1}", attribute, e));
				return false;
			}
		}


		/// <summary>
		/// Same contract as the ushort overload, but limited to the range 0–255.
		/// </summary>
		private static bool ParseAttributeValue(object attribute, out byte returnValue)
		{
			returnValue = 0;
			if(attribute == null)
				return false;

			try
			{
				returnValue = Byte.Parse(attribute.ToString());
				return true;
			}
			catch (Exception e)
			{
				Log.Error(typeof(CIP), String.Format("Value '{0}' could not parse in range of byte. Exception: {1}", attribute, e));
				return false;
			}
		}

		/// <summary>
		/// Returns null both when the key is absent, since the Hashtable indexer yields null, and
		/// when the stored value is null.
		/// </summary>
		private string GetAttributeValue(string attributeName)
		{
			Object valueObject = _moduleAttributes[attributeName];
			return valueObject != null ? valueObject.ToString() : null;
		}

		/// <summary>
		/// Falls back to defaultValue only when the attribute is missing or null; an empty string
		/// is returned as it is.
		/// </summary>
		private string GetAttributeValue(string attributeName, String defaultValue)
		{
			String value = GetAttributeValue(attributeName);
			if (value == null)
				return defaultValue;
			else return value;
		}

		/// <summary>
		/// Writes the node identifier from the stored CIP path, preferring ExtendedIdentifier over
		/// ShortIdentifier. It reports a contract failure when the path, the node ID or both
		/// identifiers are missing.
		/// </summary>
		private XmlFragment GetCIPNodeID()
		{
			XmlFragment cipNodeIDTag = new XmlFragment("cip:CIPNodeID");

			#region CIP Path
			CIPPath cipPath = _datasetContainer.CIPPath.Value;
			DbC.RequireParameterNotNull (this, cipPath);
			if (null != cipPath.CIPNodeID)
			{
				XmlFragment cipIdentifierTag;
				if (null != cipPath.CIPNodeID.ExtendedIdentifier)
				{
					cipIdentifierTag = new XmlFragment("cip:ExtendedIdentifier");
					cipIdentifierTag.Attributes.Add ("extendedIdentifier", cipPath.CIPNodeID.ExtendedIdentifier.extendedIdentifier);
				}
				else if (null != cipPath.CIPNodeID.ShortIdentifier)
				{
					cipIdentifierTag = new XmlFragment("cip:ShortIdentifier");
					cipIdentifierTag.Attributes.Add ("shortIdentifier", cipPath.CIPNodeID.ShortIdentifier.shortIdentifier);
				}
				else
				{
					cipIdentifierTag = null;
					DbC.Fail (this, "ShortIdentifier or ExtendedIdentifier is required!");
				}
				cipNodeIDTag.AddElement (cipIdentifierTag);
			}
			else
			{
				DbC.Fail (this, "CIPNodeID is NULL!");
			}
			#endregion

			return cipNodeIDTag;
		}

		/// <summary>
		/// Each of these three builders returns an empty element, so the bus information carries no
		/// connection or assembly content.
		/// </summary>
		public XmlFragment GetPossibleConnections()
		{
			return new XmlFragment ("cippar:PossibleConnections");
		}

		public XmlFragment GetAssemblies()
		{
			return new XmlFragment ("cippar:AssemblyMemberDefinitions");
		}

		public XmlFragment GetCurrentConnections()
		{
			return new XmlFragment ("cippar:CurrentConnections");
		}

		//***************************************************************************
		public void Sequence_GetProcessChannelIdentifiers(SequenceContext context, FDTParameterAdapter main)
		{
			// A negative position means the sequence was never started.
			if(context.ExecutionPosition < 0)
				throw new ExecutionNotStartedException();

			context.ExecutionState = SequenceContext.SequenceExecutionState.IN_EXECUTION;

			String[] processChannelIdentifiers;

			#region  output definition
			// An empty identifier list: this handler exposes no process channels.
			processChannelIdentifiers = new String[]{};
			context.SetSequenceResult(CoDIAException.Success, new object[] {processChannelIdentifiers});
			#endregion  output definition

			context.ExecutionState = SequenceContext.SequenceExecutionState.IS_FINISHED;

		}

		/// <summary>
		/// Builds an FDT basic channel document whose tag is _tempChannelTag and whose id is the
		/// channel identifier. Version information is built from the dataset Tag. A null channel
		/// gives an InvalidParameterException with an empty XML string in the response.
		/// </summary>
		public void Sequence_GetChannelParameterRequest(SequenceContext context, FDTParameterAdapter main, DtmChannel dtmChannel, GetRequestParameter parameter)
		{
			if(context.ExecutionPosition < 0)
				throw new ExecutionNotStartedException();

			context.ExecutionState = SequenceContext.SequenceExecutionState.IN_EXECUTION;

			CoDIAException exception;
			String xmlResult;
			FDTBasicChannel basicChannelInfo;
			FDTChannelType channelInfo;
			FDT fdtInfo;

			#region input debug
			#endregion input debug

			#region local variable definition
			exception = CoDIAException.Success;
			xmlResult = String.Empty;
			#endregion local variable definition

			#region  output definition
			if (dtmChannel != null)
			{
				// Seeds the tag from the dataset only once. After that, only a set request can
				// change what is returned here.
				if (_tempChannelTag == null)
					_tempChannelTag = _datasetContainer.Tag.Value;

				basicChannelInfo = new FDTBasicChannel();
				basicChannelInfo.tag = _tempChannelTag;
				basicChannelInfo.id = dtmChannel.Identifier;
				channelInfo = new FDTChannelType();
				channelInfo.gatewayBusCategorySpecified = false;
				channelInfo.VersionInformation = new VersionInformation(_datasetContainer.Tag.Value);
				fdtInfo = new FDT(channelInfo, basicChannelInfo);
				xmlResult = FDT.Mapper.Serialize(fdtInfo);
			}
			else
			{
				Log.Error(this, "dtmChannel is null");
				exception = new InvalidParameterException("dtmChannel is not defined");
			}

			// Logged in every case, including a null channel, where the identifier and XML are
			// empty.
			Log.Debug("FDT.In.Post.IFdtChannelParameterServer.GetChannelParameterResponse", "GetChannelParameterRequest " + (dtmChannel != null ? dtmChannel.Identifier : null) + "\n" + xmlResult);

			context.SetSequenceResult(exception, new object[] {new GetResponseParameter(xmlResult)});
			#endregion  output definition

			context.ExecutionState = SequenceContext.SequenceExecutionState.IS_FINISHED;
		}


		/// <summary>
		/// Chooses the handler by a substring test for the basic channel parameter schema name. Any
		/// other document is rejected with InvalidParameterException.
		/// </summary>
		public void Sequence_SetChannelParameterRequest(SequenceContext context, FDTParameterAdapter main, DtmChannel dtmChannel, SetRequestParameter parameter)
		{
			if(context.ExecutionPosition < 0)
				throw new ExecutionNotStartedException();

			context.ExecutionState = SequenceContext.SequenceExecutionState.IN_EXECUTION;

			CoDIAException exception;

			#region input debug
			#endregion input debug

			#region local variable definition
			exception = CoDIAException.Success;
			#endregion local variable definition


			if (parameter.XmlDocument.Contains("x-schema:FDTBasicChannelParameterSchema.xml"))
			{
				exception = SetChannelParameter_BasicChannelParameterSchema(parameter.XmlDocument);
			}
			else
			{
				exception = new InvalidParameterException("ChannelParameterService not implemented for CIP");
			}

			// Done
			context.SetSequenceResult(exception);
			context.ExecutionState = SequenceContext.SequenceExecutionState.IS_FINISHED;
		}

		/// <summary>
		/// Succeeds only when the document deserializes and both the version name and the channel
		/// tag are non-null. A non-null tag is stored in _tempChannelTag even when the version name
		/// check has already set an error. A missing FDTChannelType or FDTBasicChannel throws and
		/// is caught as invalid.
		/// </summary>
		private CoDIAException SetChannelParameter_BasicChannelParameterSchema(String xmlDocument)
		{
			Mapper mapper = new Mapper(true);
			CoDIAException exception = CoDIAException.Success;
			FDT fdtInfo = null;

			try
			{
				fdtInfo = mapper.Deserialize(xmlDocument);
			}
			catch (Exception)
			{
				// fdtInfo stays null here, so the else branch below replaces this exception with
				// the generic "not valid" one.
				exception = new InvalidParameterException("SetChannelParameter document is not valid BasicChannelParameterSchema");
			}

			if (fdtInfo != null)
			{
				try
				{
					if (fdtInfo.FDTChannelType.VersionInformation.name == null)
					{
						exception = new InvalidParameterException("SetChannelParameter document is not valid");
					}
					if (fdtInfo.FDTBasicChannel.tag == null)
						exception = new InvalidParameterException("SetChannelParameter document is not valid");
					else
						_tempChannelTag = fdtInfo.FDTBasicChannel.tag;
				}
				catch (Exception)
				{
					exception = new InvalidParameterException("SetChannelParameter document is not valid");
				}
			}
			else
			{
				exception = new InvalidParameterException("SetChannelParameter document is not valid");
			}
			return exception;
		}

		BasicDataObjectContainerBase IProtocolSpecifics.GetDatasetContainer()
		{
			return _datasetContainer;
		}
		#endregion IProtocolSpecifics implementation

		#region private helper

		/// <summary>
		/// Child step with no work. At position 0 it only marks itself finished, and any later
		/// position throws. This is why the parent's WaitForResponse normally succeeds right after
		/// the yield.
		/// </summary>
		private void Sequence_InitializeBusInformation(SequenceContext context)
		{
			if (context.ExecutionPosition < 0)
				throw new ExecutionNotStartedException ();

			context.ExecutionState = SequenceContext.SequenceExecutionState.IN_EXECUTION;

			if (context.ExecutionPosition == 0)
			{
				context.ExecutionState = SequenceContext.SequenceExecutionState.IS_FINISHED;
			}
			else if (context.ExecutionPosition > 0)
			{
				throw new ExecutionFinishedException ();
			}
		}

		/// <summary>
		/// Reads src through NamespaceIgnorantXmlTextReader, so element prefixes do not block
		/// matching against the serializer's empty namespace. On failure it reports a contract
		/// failure with the source text.
		/// </summary>
		private Object Deserialize(XmlSerializer serializer, String src)
		{
			DbC.RequireParameterNotNull (this, serializer, src);

			StringReader sr = new StringReader(src);
			Object obj = null;
			try
			{
				// Use the NamespaceIgnorantXmlTextReader to deserialize the XML fragment.
				obj = serializer.Deserialize(new NamespaceIgnorantXmlTextReader(sr));
			}
			catch (Exception e)
			{
				DbC.Fail (this, "Cannot deserialize: " + src, e);
			}
			return obj;
		}

		#endregion private helper
	}
}
