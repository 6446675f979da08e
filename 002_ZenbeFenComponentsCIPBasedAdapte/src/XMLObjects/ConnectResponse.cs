/*
 * Models a connect response as XML. It has a node id attribute, an unqualified communication
 * reference attribute and a CIPDevice element in the CIP data type namespace.
 */
using System;
using System.Xml.Serialization;

using CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP;
using CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP.Transaction;

namespace ZenbeFen.Components.CIPBasedAdapter.XMLObjects
{
	[Serializable]
	public class ConnectResponse
	{
		[XmlAttribute(Namespace = "x-schema:FDTDataTypesSchema.xml")]
		public string nodeId;
		[XmlAttribute]
		public string communicationReference;

		[XmlElement(Namespace = "x-schema:DTMCIPDataTypeSchema.xml")]
		public CIPDevice CIPDevice;
	}
}
