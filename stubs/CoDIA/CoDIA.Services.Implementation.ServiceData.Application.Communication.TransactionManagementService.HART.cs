// Stand-in for the CoDIA framework: CoDIA.Services.Implementation.ServiceData.Application.Communication.TransactionManagementService.HART (members the parts call).
using System;
using CoDIA.Services.Application.Communication.TransactionManagementService;

namespace CoDIA.Services.Implementation.ServiceData.Application.Communication.TransactionManagementService.HART
{
    /// <summary>
    /// One HART command: command number and request data bytes.
    /// </summary>
    [Serializable]
    public class HartTransactionRequest : TransactionRequestBase
    {
        private readonly byte _commandNumber;
        private readonly byte[] _communicationData;

        public HartTransactionRequest(byte commandNumber, byte[] communicationData)
        {
            _commandNumber = commandNumber;
            _communicationData = communicationData ?? new byte[0];
        }

        public byte CommandNumber
        {
            get { return _commandNumber; }
        }

        public byte[] CommunicationData
        {
            get { return _communicationData; }
        }

        public override string ToString()
        {
            return string.Format("HartTransactionRequest cmd={0} data=[{1}]", _commandNumber, BitConverter.ToString(_communicationData));
        }
    }

    /// <summary>
    /// Reply to one HART command: command number, the two status bytes (response code and field
    /// device status) and the reply data bytes without them. Status is the response code; 0 means
    /// the command was executed without error or warning.
    /// </summary>
    [Serializable]
    public class HartTransactionResponse : TransactionResponseBase
    {
        /// <summary>
        /// Whether the response code is already interpreted device specifically.
        /// </summary>
        public enum eStatusType
        {
            alreadyDeviceSpecific
        }

        private readonly byte _commandNumber;
        private readonly byte _responseCode;
        private readonly byte _deviceStatus;
        private readonly byte[] _communicationData;

        public HartTransactionResponse(byte commandNumber, eStatusType statusType, byte responseCode, byte deviceStatus, byte[] communicationData)
        {
            _commandNumber = commandNumber;
            _responseCode = responseCode;
            _deviceStatus = deviceStatus;
            _communicationData = communicationData;
        }

        public byte CommandNumber
        {
            get { return _commandNumber; }
        }

        public byte ResponseCode
        {
            get { return _responseCode; }
        }

        public byte DeviceStatus
        {
            get { return _deviceStatus; }
        }

        /// <summary>
        /// The command status: the response code.
        /// </summary>
        public byte Status
        {
            get { return _responseCode; }
        }

        public byte[] CommunicationData
        {
            get { return _communicationData; }
        }

        public override string ToString()
        {
            return string.Format("HartTransactionResponse cmd={0} rc={1} ds={2} data=[{3}]", _commandNumber, _responseCode, _deviceStatus,
                _communicationData == null ? string.Empty : BitConverter.ToString(_communicationData));
        }
    }
}
