/*
 * Holds the outcome of a scan for one bus category: a result state string plus an array of entries
 * written as repeated ScanIdentification elements. Constructor chaining chooses the state. Giving
 * an array yields "final", giving only the protocol id yields "error" with a null array, and the
 * three-argument form accepts any state string.
 */
using System;
using System.Xml.Serialization;

using CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP;
using CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP.Transaction;

namespace ZenbeFen.Components.CIPBasedAdapter.XMLObjects
{
	[Serializable]
	public class ScanIdentifications
	{
		#region Constants
		public const string ResultStateFinal = "final";
		public const string ResultStateError = "error";
		#endregion

		#region Constructors
		public ScanIdentifications()
		{ }

		public ScanIdentifications(string protocolId, ScanIdentification[] scanIdentification)
			: this(protocolId, ScanIdentifications.ResultStateFinal, scanIdentification)
		{ }

		/// <summary>
		/// With the array null, XmlSerializer writes no ScanIdentification elements, leaving only
		/// the busCategory and resultState attributes.
		/// </summary>
		public ScanIdentifications(string protocolId)
			: this(protocolId, ScanIdentifications.ResultStateError, null)
		{ }

		public ScanIdentifications(string protocolId, string resultsState, ScanIdentification[] scanIdentification)
		{
			this.ScanIdentification = scanIdentification;
			// The protocol id is stored as the busCategory attribute, in the FDT data types
			// namespace.
			this.busCategory = protocolId;
			this.resultState = resultsState;
		}
		#endregion

		#region Members
		[XmlAttribute(Namespace = "x-schema:FDTDataTypesSchema.xml")]
		public String busCategory;

		[XmlAttribute]
		public string resultState;

		[XmlElement("ScanIdentification")]
		public ScanIdentification[] ScanIdentification;
		#endregion
	}
}
