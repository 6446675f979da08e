/*
 * Wraps a single CIP communication message in an FDT root element for XmlSerializer. There is one
 * public field per message kind, and every field starts null. Each static factory calls a
 * protected constructor, or the public parameterless one, that sets at most one field. The
 * serialized root therefore holds at most one child element; null fields are simply left out.
 * Transaction requests are routed to a field by their RequestType. Transaction responses are kept
 * only when they are a DataExchangeResponse. The Xmlns property supplies the fdt and cip prefixes
 * used by the child elements.
 */
using System;
using System.Xml.Serialization;
using CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP;
using CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP.Transaction;
using CoDIA.Infrastructure;
using CoDIA.Infrastructure.DesignByContract;

namespace ZenbeFen.Components.CIPBasedAdapter.XMLObjects
{
	/// <summary>
	/// This Request object can contain every XMLMessage that is sent to the Device.
	/// You can create Request via the following methods:
	/// - FDT.CreateDisconnectRequest(DisconnectRequest)
	/// - FDT.CreateTransactionRequest( CIPTransactionRequestBase  )
	/// - FDT.CreateAbort( string communicationReference )
	/// </summary>
	[Serializable]
	[XmlRoot]
	public class FDT
	{
		#region Factory Method
		/// <summary>
		/// Each factory wraps its argument in a new root. If the argument is null, the root has no
		/// child element.
		/// </summary>
		public static FDT CreateConnectRequest(ConnectRequest connectRequest)
		{
			return new FDT(connectRequest);
		}

		public static FDT CreateDisconnectRequest(DisconnectRequest disconnectRequest)
		{
			return new FDT(disconnectRequest);
		}

		public static FDT CreateTransactionRequest(CIPTransactionRequestBase transactionRequest)
		{
			return new FDT(transactionRequest);
		}

		public static FDT CreateAbort(string communicationReference)
		{
			return new FDT(new Abort(communicationReference));
		}

		public static FDT CreateConnectResponse(ConnectResponse connectResponse)
		{
			return new FDT(connectResponse);
		}

		/// <summary>
		/// There is no dedicated constructor for errors, so this uses the parameterless one and
		/// assigns the field afterwards.
		/// </summary>
		public static FDT CreateCommunicationError(CoDIA.Services.Extension.Fdt.Implementation.Data.Extention.Application.Communication.CommunicationError communicationError)
		{
			FDT fdt = new FDT();
			fdt.CommunicationError = communicationError;
			return fdt;
		}

		public static FDT CreateDisconnectResponse(DisconnectResponse disconnectResponse)
		{
			return new FDT(disconnectResponse);
		}

		public static FDT CreateTransactionResponse(CIPTransactionResponseBase transactionResponse)
		{
			return new FDT(transactionResponse);
		}

		public static FDT CreateScanIdentifications(ScanIdentifications scanIdentifications)
		{
			return new FDT(scanIdentifications);
		}
		#endregion

		#region Response Constructors
		/// <summary>
		/// These constructors are protected, so outside code has to go through the Create
		/// factories.
		/// </summary>
		protected FDT(ConnectResponse connectResponse)
		{
			ConnectResponse = connectResponse;
		}

		protected FDT(DisconnectResponse disconnectResponse)
		{
			DisconnectResponse = disconnectResponse;
		}
		#endregion

		#region Constructors
		/// <summary>
		/// This Request object can contain every XMLMessage that is sent to the Device.
		/// You can create Request via the following methods:
		/// - FDT.CreateDisconnectRequest(DisconnectRequest)
		/// - FDT.CreateTransactionRequest( CIPTransactionRequestBase  )
		/// - FDT.CreateAbort( string communicationReference )
		/// </summary>
		public FDT( ) { }

		protected FDT(ConnectRequest connectRequest)
		{
			ConnectRequest = connectRequest;
		}

		protected FDT(DisconnectRequest disconnectRequest)
		{
			DisconnectRequest = disconnectRequest;
		}

		/// <summary>
		/// Requires a non-null request through DbC, then picks the target field from RequestType.
		/// Each 'as' cast yields null when the runtime type does not match, which leaves that
		/// field, and so the root, empty.
		/// </summary>
		protected FDT(CIPTransactionRequestBase transactionRequest)
		{
			DbC.RequireParameterNotNull(this, transactionRequest);

			switch( transactionRequest.RequestType )
			{
				case (CIPTransactionRequestBase.eRequestType.DataExchangeRequest):
					{
						this.DataExchangeRequest = transactionRequest as CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP.Transaction.DataExchangeRequest;
					}
					break;
				case (CIPTransactionRequestBase.eRequestType.SequenceBegin):
					{
						SequenceBegin = transactionRequest as CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP.Transaction.SequenceBegin;
					}
					break;
				case (CIPTransactionRequestBase.eRequestType.SequenceEnd):
					{
						SequenceEnd = transactionRequest as CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP.Transaction.SequenceEnd;
					}
					break;
				case (CIPTransactionRequestBase.eRequestType.SequenceStart):
					{
						SequenceStart = transactionRequest as CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP.Transaction.SequenceStart;
					}
					break;
				// For any other RequestType the request is reported through DbC.Fail and no field
				// is assigned.
				default:
					{
						// this may be never happen
						DbC.Fail(this, "Unknown request type: " + transactionRequest.RequestType);
					}
					break;
			}
		}

		protected FDT(Abort abort)
		{
			this.Abort = abort;
		}

		/// <summary>
		/// Only a DataExchangeResponse is recognized here. Any other CIPTransactionResponseBase
		/// subtype casts to null, so the root carries no response element.
		/// </summary>
		protected FDT(CIPTransactionResponseBase transactionResponse)
		{
			DataExchangeResponse = transactionResponse as CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP.Transaction.DataExchangeResponse;
		}
		
		protected FDT(ScanIdentifications scanIdentifications)
		{
			this.ScanIdentifications = scanIdentifications;
		}

		#endregion

		#region Members
		/// <summary>
		/// Created lazily on first read. XmlNamespaceDeclarations makes the serializer declare
		/// these prefixes on the root, so elements in those namespaces are written as fdt: and
		/// cip:.
		/// </summary>
		[XmlNamespaceDeclarations]
		public XmlSerializerNamespaces Xmlns
		{
			get
			{
				if (xmlns == null)
				{
					xmlns = new XmlSerializerNamespaces();
					xmlns.Add("fdt", "x-schema:FDTDataTypesSchema.xml");
					xmlns.Add("cip", "x-schema:DTMCIPDataTypeSchema.xml");
				}
				return xmlns;
			}
			// Assigning null makes the next read rebuild the default fdt and cip pair.
			set { xmlns = value; }
		}
		private XmlSerializerNamespaces xmlns;

		/// <summary>
		/// Message elements go in the FDT CIP communication namespace. The exceptions are
		/// CommunicationError, in FDT data types, and ScanIdentifications, in the scan ident
		/// schema.
		/// </summary>
		[XmlElement(Namespace = "x-schema:FDTCIPCommunicationSchema.xml")]
		public ConnectRequest ConnectRequest;

		[XmlElement(Namespace = "x-schema:FDTCIPCommunicationSchema.xml")]
		public ConnectResponse ConnectResponse;

		[XmlElement(Namespace = "x-schema:FDTDataTypesSchema.xml")]
		public CoDIA.Services.Extension.Fdt.Implementation.Data.Extention.Application.Communication.CommunicationError CommunicationError;

		[XmlElement(Namespace = "x-schema:FDTCIPCommunicationSchema.xml")]
		public DisconnectRequest DisconnectRequest;

		[XmlElement(Namespace = "x-schema:FDTCIPCommunicationSchema.xml")]
		public DisconnectResponse DisconnectResponse;

		[XmlElement(Namespace = "x-schema:FDTCIPCommunicationSchema.xml")]
		public DataExchangeRequest DataExchangeRequest;

		[XmlElement(Namespace = "x-schema:FDTCIPCommunicationSchema.xml")]
		public DataExchangeResponse DataExchangeResponse;

		[XmlElement(Namespace = "x-schema:FDTCIPCommunicationSchema.xml")]
		public SequenceBegin SequenceBegin;

		[XmlElement(Namespace = "x-schema:FDTCIPCommunicationSchema.xml")]
		public SequenceEnd SequenceEnd;

		[XmlElement(Namespace = "x-schema:FDTCIPCommunicationSchema.xml")]
		public SequenceStart SequenceStart;

		[XmlElement(Namespace = "x-schema:FDTCIPCommunicationSchema.xml")]
		public Abort Abort;

		[XmlElement(Namespace = "x-schema:FDTCIPScanIdentSchema.xml")]
		public ScanIdentifications ScanIdentifications;
		#endregion
	}
}
