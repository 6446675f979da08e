/*
 * Models a connect request as XML. Node id and system tag are attributes in the FDT data types
 * namespace, and the CIPPath is an element in the CIP data type namespace. The path constructor
 * leaves both attributes null, so XmlSerializer omits them.
 */
using System;
using System.Xml.Serialization;

using CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP;
using CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP.Transaction;

namespace ZenbeFen.Components.CIPBasedAdapter.XMLObjects
{
	[Serializable]
	public class ConnectRequest
	{
		[XmlAttribute("nodeId", Namespace = "x-schema:FDTDataTypesSchema.xml")]
		public string nodeId;

		[XmlAttribute("systemTag", Namespace = "x-schema:FDTDataTypesSchema.xml")]
		public string systemTag;

		[XmlElement("CIPPath", Namespace = "x-schema:DTMCIPDataTypeSchema.xml")]
		public CIPPath CIPPath;

		/// <summary>
		/// XmlSerializer needs this parameterless constructor to deserialize the type.
		/// </summary>
		public ConnectRequest()
		{ }
		public ConnectRequest (CIPPath path)
		{
			this.CIPPath = path;
		}
	}
}
