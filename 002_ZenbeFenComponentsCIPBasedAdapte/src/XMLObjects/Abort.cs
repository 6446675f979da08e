/*
 * Models an abort message for XmlSerializer. It has a node id attribute in the FDT data types
 * namespace and an unqualified communication reference attribute.
 */
using System;
using System.Xml.Serialization;

namespace ZenbeFen.Components.CIPBasedAdapter.XMLObjects
{
	[Serializable]
	public class Abort
	{
		[XmlAttribute(Namespace = "x-schema:FDTDataTypesSchema.xml")]
		public string nodeId;
		[XmlAttribute]
		public string communicationReference;

		public Abort( )
		{ }

		public Abort( string communicationReference )
		{
			this.communicationReference = communicationReference;
		}
	}

}
