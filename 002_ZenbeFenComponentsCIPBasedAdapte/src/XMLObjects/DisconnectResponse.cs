/*
 * Models a disconnect response as XML with node id and communication reference attributes.
 */
using System;
using System.Xml.Serialization;

namespace ZenbeFen.Components.CIPBasedAdapter.XMLObjects
{
	[Serializable]
	public class DisconnectResponse
	{
		[XmlAttribute(Namespace = "x-schema:FDTDataTypesSchema.xml")]
		public string nodeId;
		[XmlAttribute]
		public string communicationReference;
	}
}
