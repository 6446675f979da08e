/*
 * Extends the framework connection handle with a GUID connection reference. The constructors
 * either generate the GUID or take one from the caller. All fields are readonly, so each
 * constructor also caches two strings: the upper-case GUID text and the display string. The GUID
 * is added to the hash data ahead of whatever the base contributes. A second serializable type
 * pairs CIP open-response parameters with a communication reference string as the result of an
 * open.
 */
using System;
using System.Collections;

using CoDIA.Services.Application.Communication;
using CoDIA.Infrastructure;

namespace ZenbeFen.Components.CIPBasedAdapter
{
	[Serializable]
	internal class ProtocolConnectionHandle : ConnectionHandle
	{
		/// <summary>
		/// Generates a new GUID with Guid.NewGuid, so every handle built through this constructor
		/// gets its own reference.
		/// </summary>
		public ProtocolConnectionHandle(string connectionName, int clientReference)
			: base(connectionName, clientReference)
		{
			_connectionReference = System.Guid.NewGuid();
			_ConnectionReferenceAsString = _connectionReference.ToString().ToUpper();
			_StringRepresentation = string.Format("{0},ConnectionReference={1}", base.ToString(), _connectionReference);
		}

		/// <summary>
		/// Uses the caller's GUID instead of generating one; the cached strings are derived exactly
		/// as in the other constructor.
		/// </summary>
		public ProtocolConnectionHandle(string connectionName, int clientReference, System.Guid connectionReference)
			: base(connectionName, clientReference)
		{
			_connectionReference = connectionReference;
			_ConnectionReferenceAsString = _connectionReference.ToString().ToUpper();
			_StringRepresentation = string.Format("{0},ConnectionReference={1}", base.ToString(), _connectionReference);
		}

		/// <summary>
		/// Guid.ToString() gives the lower-case hyphenated form, so this copy differs in case from
		/// the GUID text embedded in ToString().
		/// </summary>
		readonly string _ConnectionReferenceAsString;
		public string ConnectionReferenceAsString
		{
			get
			{
				return _ConnectionReferenceAsString;
			}
		}

		readonly System.Guid _connectionReference;
		public System.Guid ConnectionReference
		{
			get
			{
				return _connectionReference;
			}
		}

		/// <summary>
		/// Built once in the constructor, so it reflects base.ToString() as it was when the handle
		/// was created.
		/// </summary>
		readonly string _StringRepresentation;
		public override string ToString()
		{
			return _StringRepresentation;
		}

		/// <summary>
		/// Adds the reference before calling the base, so it comes ahead of anything the base
		/// implementation adds.
		/// </summary>
		protected override void OnGetHashData(ArrayList customHashFields)
		{
			customHashFields.Add(_connectionReference);
			base.OnGetHashData(customHashFields);
		}
	}

	[Serializable]
	internal class CIPBasedAdapterOpenResponseParameter : CoDIA.Services.Application.Communication.CommunicationManagementService.OpenResponseParameters
	{
		public readonly string CommunicationReference;
		public CoDIA.Extension.Services.Implementation.Application.Communication.CommunicationManagementService.CIP.CIPOpenResponseParameters ResponseParameters;

		public CIPBasedAdapterOpenResponseParameter(CoDIA.Extension.Services.Implementation.Application.Communication.CommunicationManagementService.CIP.CIPOpenResponseParameters Parameters, string communicationReference)
			: base(true)
		{
			this.ResponseParameters = Parameters;
			this.CommunicationReference = communicationReference;
		}

		/// <summary>
		/// Contributes the response parameters first and then the communication reference string.
		/// </summary>
		protected override void OnGetHashData(System.Collections.ArrayList customHashFields)
		{
			customHashFields.Add(ResponseParameters);
			customHashFields.Add(CommunicationReference);
		}
	}
}
