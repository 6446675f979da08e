/*
 * Describes one scan result entry, carrying either a found CIPDevice or a CommunicationError
 * alongside an IdBusProtocol element. Each of these is serialized in its own namespace. Every
 * constructor chains to the parameterless one, so IdBusProtocol is always set. The device and
 * error fields stay null unless the matching constructor fills them.
 */
using System;
using System.Xml.Serialization;

using CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP;
using CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP.Transaction;

namespace ZenbeFen.Components.CIPBasedAdapter.XMLObjects
{
	[Serializable]
	public class ScanIdentification
	{
		[XmlElement("CommunicationError", typeof(CoDIA.Services.Extension.Fdt.Implementation.Data.Extention.Application.Communication.CommunicationError), Namespace = "x-schema:FDTDataTypesSchema.xml")]
		public CoDIA.Services.Extension.Fdt.Implementation.Data.Extention.Application.Communication.CommunicationError CommunicationError;

		[XmlElement(Namespace = "x-schema:FDTCIPScanIdentSchema.xml")]
		public IdBusProtocol IdBusProtocol;

		[XmlElement("CIPDevice", typeof(CIPDevice), Namespace = "x-schema:DTMCIPDataTypeSchema.xml")]
		public CIPDevice CIPDevice;

		/// <summary>
		/// XmlSerializer also uses this constructor, so a deserialized entry starts with a default
		/// IdBusProtocol that the XML content can then replace.
		/// </summary>
		public ScanIdentification()
		{
			this.IdBusProtocol = new IdBusProtocol();
		}

		public ScanIdentification(CIPDevice cipDevice)
			: this()
		{
			this.CIPDevice = cipDevice;
		}

		public ScanIdentification(CoDIA.Services.Extension.Fdt.Implementation.Data.Extention.Application.Communication.CommunicationError communicationError)
			: this()
		{
			this.CommunicationError = communicationError;
		}
	}
}
