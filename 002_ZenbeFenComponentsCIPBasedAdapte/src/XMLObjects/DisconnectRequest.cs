/*
 * Models a disconnect request as XML with node id and communication reference attributes. The
 * one-argument constructor sets only the reference.
 */
using System;
using System.Xml.Serialization;

namespace ZenbeFen.Components.CIPBasedAdapter.XMLObjects
{
	[Serializable]
	public class DisconnectRequest
	{
		[XmlAttribute(Namespace = "x-schema:FDTDataTypesSchema.xml")]
		public string nodeId;
		[XmlAttribute]
		public string communicationReference;

		public DisconnectRequest()
		{ }

		public DisconnectRequest(string communicationReference)
		{
			this.communicationReference = communicationReference;
		}
	}
}
