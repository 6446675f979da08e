/*
 * Drives one HART child transaction through CIP requests to class 861 on the channel's instance:
 * an optional device-information read for the long address, a pass-through init that returns a
 * command handle, and a pass-through query that returns the HART reply.
 * GetParentTransactionRequest builds the request for the current state, and
 * GetChildTransactionResponse parses its reply and advances the state; Finished turns true at
 * Done. The ConnectionInformation is stored in the caller's connectionInfo dictionary, so a later
 * translator sharing it starts at pass-through init. Errors go through DetermineBehavior, which
 * picks retry, forward or abort from the retry configuration.
 */
namespace DeviceModel.Functions.ProtocolMapping.Translation
{
    using System;
    using System.Collections.Generic;

    using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces;
    using CoDIA.Infrastructure.AsynchronousExecution;
    using CoDIA.Infrastructure.Exceptions;
    using CoDIA.Infrastructure.Logging;
    using CoDIA.Services.Application.Common.CommunicationManagementService;
    using CoDIA.Services.Application.Communication.TransactionManagementService;
    using CoDIA.Services.Application.Communication.TransactionManagementService.Enumerations;
    using CoDIA.Services.Implementation.ServiceData.Application.Communication.TransactionManagementService.HART;
    using CoDIA.Services.Extension.Fdt.Implementation.Data.Extention.Application.Communication;
    using CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP.Transaction;
    using DeviceModel.Functions.ProtocolMapping.Exceptions;

    class Translator
    {
        /// <summary>
        /// Class number used as the CIP object address in all three request builders.
        /// </summary>
        public const int CLASSID = 861;

        /// <summary>
        /// Group names used, together with a numeric code, as keys into the retry configuration.
        /// </summary>
        class BehaviorGroup
        {
            public const string CIPGeneralStatus = "CIPGeneralStatus";
            public const string CIPCommmandStatus = "CIPCommmandStatus";
            public const string CIPDeadReason = "CIPDeadReason";
        }

        enum State
        {
            Init,
            GetInformation,
            PassThroughInit,
            PassThroughQuery,
            Done
        }

        /// <summary>
        /// Values of byte 1 in a data-exchange reply. Success and Initiate let the state machine
        /// move on; the others go to DetermineBehavior.
        /// </summary>
        public enum CIPCommandStatus : byte
        {
            Success = 0x00,
            Busy = 0x20,
            Initiate = 0x21,
            Running = 0x22,
            Dead = 0x23
        }


        public class SERVICE_CODE
        {
            public const byte ASSET_HART_GET_DEVICE_INFORMATION = 0x5E;
            public const byte ASSET_HART_PASS_THROUGH_INIT = 0x5F;
            public const byte ASSET_HART_PASS_THROUGH_QUERY = 0x60;
        }

        /// <summary>
        /// The current step; it selects both the next request to build and how the next reply is
        /// parsed.
        /// </summary>
        State _state;
        /// <summary>
        /// The child request as a HartTransactionRequest. Its command number and data feed the init
        /// frame, the reply check and the log text.
        /// </summary>
        HartTransactionRequest _ChildTransactionRequest;

        /// <summary>
        /// Supplies retry rules per group and code; may be null.
        /// </summary>
        Configuration.RetryBehaviorConfiguration _retryBehaviorConfiguration;
        /// <summary>
        /// Counts retries of the current request. It is reset to 0 only after the device information
        /// is read, so a query error that restarts at PassThroughInit keeps counting.
        /// </summary>
        uint retryCounter;
        /// <summary>
        /// Handle from the pass-through init reply, sent back in each query.
        /// </summary>
        byte _commandHandle;

        ConnectionInformation _connection;
        /// <summary>
        /// Key under which the ConnectionInformation is cached in the caller's dictionary.
        /// </summary>
        const string keyConnectionInformation = "ConnectionInformation";

        /// <summary>
        /// True once the state reaches Done; set at the end of GetChildTransactionResponse.
        /// </summary>
        public bool Finished { get; private set; }

        public Translator(Dictionary<string, object> connectionInfo,
            string channelIdentifier,
            Configuration.RetryBehaviorConfiguration retryBehaviorConfiguration,
            TransactionRequestBase transactionRequest)
        {
            CoDIA.Infrastructure.DesignByContract.DbC.RequireMemberNotNull(this, transactionRequest);
            _ChildTransactionRequest = transactionRequest as HartTransactionRequest;

            _retryBehaviorConfiguration = retryBehaviorConfiguration;
            // A cached connection skips the device-information step. The dictionary entry is added
            // on first use, before the long address has been read.
            if (connectionInfo.ContainsKey(keyConnectionInformation))
            {
                _connection = connectionInfo[keyConnectionInformation] as ConnectionInformation;
                this._state = State.PassThroughInit;
            }
            else
            {
                _connection = new ConnectionInformation(channelIdentifier);
                connectionInfo.Add(keyConnectionInformation, _connection);
                this._state = State.GetInformation;
            }
        }

        public TransactionRequestBase[] GetParentTransactionRequest()
        {

            TransactionRequestBase[] ret = null;
            // Outside the three request states (Init or Done), no request is built and null is
            // returned.
            switch (this._state)
            {
                case State.GetInformation:
                    ret = AssetGetHartDeviceInformation.GetTransactionRequest(_connection);
                    break;
                case State.PassThroughInit:
                    ret = AssetHartPassthroughInit.GetTransactionRequest(_connection, this._ChildTransactionRequest);
                    break;
                case State.PassThroughQuery:
                    ret = AssetHartPassthroughQuery.GetTransactionRequest(_connection, _commandHandle);
                    break;
                default:
                    Log.Fatal(this, "In wrong state call: " + _state.ToString());
                    break;
            }
            return ret;
        }

        public AsyncResult GetChildTransactionResponse(CoDIAException parentResponseCode, params object[] parentResponseParameters)
        {
            AsyncResult retVal = null;

            // CIP-Service successful performed?
            if (parentResponseCode == CoDIAException.Success)
            {
                // Index 1 of the parameters must hold the response array; the type of its first
                // element decides how the reply is handled.
                TransactionResponseBase[] transactionResponse = (parentResponseParameters[1] as TransactionResponseBase[]);

                // First Fdt response?
                if (transactionResponse[0] is FdtTransactionResponse)
                {
                    FdtTransactionResponse fdtResponse = transactionResponse[0] as FdtTransactionResponse;
                    // An Fdt response reports a communication-level failure. The last byte of its
                    // error code is used as the CIP general status, or 0 if there is none.
                    byte generalStatus = ErrorCode2Byte(fdtResponse.CommError.errorCode);
                    CoDIA.BasicDataTypes.LocalizedStringValue localizedMessage = null;

                    if (fdtResponse.CommError.communicationError == eCommunicationError.Busy)
                    {
                        // This is not covered by the behavior-configuration because the eCommunicationError.Busy has a fixed value.
                        localizedMessage = Localization.LocalizedStrings.ProtocolMapping_Translation_CommunicationBusy;
                    }
                    else
                    {
                        // An unknown general status falls back to the no-response text.
                        localizedMessage = Localization.LocalizedStrings.ProtocolMapping_Translation_CIPGeneralStatus(generalStatus) ?? Localization.LocalizedStrings.ProtocolMapping_Translation_NoResponse;
                    }
                    retVal = this.DetermineBehavior(BehaviorGroup.CIPGeneralStatus, generalStatus, localizedMessage);
                }
                else // Second Cip response?
                    if (transactionResponse[0] is DataExchangeResponse)
                    {
                        DataExchangeResponse dataExchangeResponse = transactionResponse[0] as DataExchangeResponse;

                        // Only a zero CIP service status lets the reply payload be parsed; any
                        // other status goes through the retry rules of the general-status group.
                        if (dataExchangeResponse.ServiceResponse.statusCode == 0)
                        {
                            retVal = HandleChildTransactionResponse(dataExchangeResponse);
                        }
                        else
                        {
                            CoDIA.BasicDataTypes.LocalizedStringValue localizedMessage = Localization.LocalizedStrings.ProtocolMapping_Translation_CIPGeneralStatus(dataExchangeResponse.ServiceResponse.statusCode);
                            retVal = this.DetermineBehavior(BehaviorGroup.CIPGeneralStatus, dataExchangeResponse.ServiceResponse.statusCode, localizedMessage);
                        }
                    }
            }
            else
            {
                retVal = new AsyncResult(0, parentResponseCode, null);
                _state = State.Done;
            }

            // This is evaluated on every path, so a retry that moved the state back keeps Finished
            // false.
            Finished = (_state == State.Done);

            return retVal;
        }

        /// <summary>
        /// Parses a data-exchange reply whose service status is zero. Byte 1 is the CIP command
        /// status. On Success or Initiate, the current state's deserializer reads the payload and
        /// advances the state. Other command statuses go to DetermineBehavior, and an empty or
        /// unreadable reply aborts.
        /// </summary>
        private AsyncResult HandleChildTransactionResponse(DataExchangeResponse dataExchangeResponse)
        {
            AsyncResult retVal = null;

            //Do we have communication data?
            if ((dataExchangeResponse.CommunicationData != null)
                && (dataExchangeResponse.CommunicationData.byteArray != null)
                && dataExchangeResponse.CommunicationData.byteArray.Length > 0)
            {
                CIPCommandStatus status;
                //Check CIP Access State
                if (ConvertStatusCode(dataExchangeResponse.CommunicationData.byteArray, out status))
                {
                    if ((status == CIPCommandStatus.Success) || (status == CIPCommandStatus.Initiate))
                    {
                        object data = null;
                        switch (_state)
                        {
                            case State.GetInformation:
                                data = AssetGetHartDeviceInformation.DeserializeResponse(_connection, dataExchangeResponse.CommunicationData);
                                // The long address is stored on the shared connection, and the
                                // retry counter starts over for the pass-through steps.
                                if ((data != null) && ((byte[])data).Length > 0)
                                {
                                    retVal = new AsyncResult(0, CoDIAException.Success);
                                    this._connection.LongAddress = data as byte[];
                                    retryCounter = 0;
                                    this._state = State.PassThroughInit;
                                }
                                break;
                            case State.PassThroughInit:
                                data = AssetHartPassthroughInit.DeserializeResponse(_connection, dataExchangeResponse.CommunicationData);
                                if (data != null)
                                {
                                    retVal = new AsyncResult(0, CoDIAException.Success);
                                    // The boxed byte from the init deserializer is unboxed as the
                                    // handle for the query.
                                    this._commandHandle = (byte)data;
                                    this._state = State.PassThroughQuery;
                                }
                                break;
                            case State.PassThroughQuery:
                                data = AssetHartPassthroughQuery.DeserializeResponse(_connection, dataExchangeResponse.CommunicationData);
                                if (data != null)
                                {
                                    QueryHARTResponse hartResponse = data as QueryHARTResponse;
                                    // A mismatched command number is only logged; the reply is
                                    // still returned.
                                    if (hartResponse.HARTCommand != _ChildTransactionRequest.CommandNumber)
                                    {
                                        Log.Error(this, String.Format("Response contain wrong HART command number. Expected {0}, received {1}",
                                            _ChildTransactionRequest.CommandNumber, hartResponse.HARTCommand));
                                    }

                                    // The HART response code and device status are passed on as
                                    // device-specific status, together with the data bytes.
                                    HartTransactionResponse response =
                                        new HartTransactionResponse(hartResponse.HARTCommand, HartTransactionResponse.eStatusType.alreadyDeviceSpecific, hartResponse.HartResponseCode, hartResponse.HartDeviceStatus, hartResponse.HartReplyData);

                                    retVal = new AsyncResult(0, CoDIAException.Success, new object[] { new TransactionResponseBase[] { response } });
                                    this._state = State.Done;
                                }
                                break;
                            default:
                                Log.Fatal(this, String.Format("Unknwon state {0} in Translator.", _state));
                                retVal = new AsyncResult(0, new AbortChildCommunicationException(Localization.LocalizedStrings.ProtocolMapping_Translation_UnknownTranslationState));
                                _state = State.Done;
                                break;
                        }

                        if (data == null) // no case hit because of something went wrong
                        {
                            // The same long-address message is used whichever step produced no
                            // data.
                            retVal = new AsyncResult(0, new AbortChildCommunicationException(
                                Localization.LocalizedStrings.ProtocolMapping_Translation_NotAbleToReadLongAddress));
                            _state = State.Done;
                        }
                    }
                    else
                    {
                        string group = BehaviorGroup.CIPCommmandStatus;
                        byte code = (byte)status; //status is assured not null due to else-clause
                        CoDIA.BasicDataTypes.LocalizedStringValue localizedMessage = Localization.LocalizedStrings.ProtocolMapping_Translation_CIPCommmandStatus(code);

                        // A Dead status is looked up in the dead-reason group with code 0.
                        // DetermineBehavior falls back to the Dead (0x23) command-status entry
                        // when that lookup yields the configuration's default behavior.
                        if (status == CIPCommandStatus.Dead)
                        {
                            group = BehaviorGroup.CIPDeadReason;
                            code = 0;
                            localizedMessage = Localization.LocalizedStrings.ProtocolMapping_Translation_CIPCommandDeadReason(code);
                        }

                        retVal = this.DetermineBehavior(group, code, localizedMessage);
                    }
                }
                else
                {
                    // Reached only for a one-byte payload; the abort message is built from that
                    // byte as a command status.
                    retVal = new AsyncResult(0, new AbortChildCommunicationException(
                        Localization.LocalizedStrings.ProtocolMapping_Translation_CIPCommmandStatus(dataExchangeResponse.CommunicationData.byteArray[0])), null);
                }
            }
            else
            {
                // A missing or empty payload aborts at once, without consulting the retry rules.
                retVal = new AsyncResult(0, new AbortChildCommunicationException(
                    Localization.LocalizedStrings.ProtocolMapping_Translation_NoResponse), null);
            }

            return retVal;
        }

        /// <summary>
        /// Chooses retry, forward or abort for an error from its group and code, and builds a log
        /// entry that is written at error level on every path.
        /// </summary>
        AsyncResult DetermineBehavior(string group, int code, CoDIA.BasicDataTypes.LocalizedStringValue errorMessage)
        {
            string logMessage = string.Empty;
            logMessage += string.Format("HART transaction");
            logMessage += string.Format("\r    CMD : {0}", this._ChildTransactionRequest.CommandNumber);
            logMessage += string.Format("\r    DATA: {0}", this._ChildTransactionRequest.CommunicationData);
            logMessage += string.Format("\rfailed in state {0} with {1} {2}:", this._state, group, code);
            logMessage += string.Format("\r    Error message is \"{0}\"", errorMessage.DefaultText);

            AsyncResult retVal = null;
            if (_retryBehaviorConfiguration != null)
            {
                var retryBehavior = this._retryBehaviorConfiguration.GetRetryBehavior(group, code);

                // special case CIPCommmandStatus > 35 falls through to CIP-DeadReason default-case
                // in this case we need to get the new retryBehavior with the new code
                if (group == BehaviorGroup.CIPDeadReason && retryBehavior == this._retryBehaviorConfiguration.DefaultRetryBehavior)
                {
                    retryBehavior = this._retryBehaviorConfiguration.GetRetryBehavior(BehaviorGroup.CIPCommmandStatus, (int)CIPCommandStatus.Dead);
                }

                // A MaxRetryCount of -1 means unlimited retries. Otherwise, with MaxRetryCount 3
                // the counter goes 0, 1, 2 through three retries, and the fourth failure is final.
                if ((retryCounter < retryBehavior.MaxRetryCount) || retryBehavior.MaxRetryCount == -1)
                {
                    // Command-status errors such as Busy or Running keep the state, so the same
                    // request is sent again, for example the query with the same handle. Other
                    // groups start over from init, or from the device-information read if no long
                    // address is known yet.
                    if (group != BehaviorGroup.CIPCommmandStatus)
                    {
                        // restart the transaction
                        this._state = (_connection.LongAddress != null && _connection.LongAddress.Length > 0) ? State.PassThroughInit : State.GetInformation;
                    }

                    // The counter is not advanced for unlimited retries, so it keeps its value for
                    // the next, possibly limited, error.
                    if (retryBehavior.MaxRetryCount != -1)
                    {
                        retryCounter++;
                    }

                    logMessage += string.Format("\rRetry is started (Attempts: {0} / MaxRetry: {1}) from state {2}", retryCounter, retryBehavior.MaxRetryCount, this._state);
                    // The retry delay from the configuration is returned as the result parameter.
                    retVal = new AsyncResult(0, new RetryCommunicationException(), retryBehavior.RetryDelay);
                }
                else
                {
                    this._state = State.Done;

                    // Forward ends the transaction with IgnoreCommunicationErrorException instead
                    // of the error message; any other action aborts with the message.
                    if (retryBehavior.Action == Configuration.ActionOnError.Forward)
                    {
                        retVal = new AsyncResult(0, new IgnoreCommunicationErrorException(), null);
                    }
                    else
                    {
                        retVal = new AsyncResult(0, new AbortChildCommunicationException(errorMessage), null);
                    }
                    logMessage += string.Format("\rError is unrecoverable (Attempts: {0} / MaxRetry: {1}) and action {2} is perfromed", retryCounter, retryBehavior.MaxRetryCount, retryBehavior.Action);
                }
            }
            else
            {
                // Without a retry configuration, every error aborts immediately.
                retVal = new AsyncResult(0, new AbortChildCommunicationException(errorMessage), null);
                _state = State.Done;
                logMessage += string.Format("\rNo retry behavior defined. Communication is aborted.");
            }

            Log.Error(this, logMessage);
            return retVal;
        }

        /// <summary>
        /// Enum.Parse accepts any decimal string, so every byte value converts, undefined ones
        /// included: 0x24 becomes status 36 and is handled as a non-success command status. Only a
        /// payload shorter than two bytes makes this return false, with the code left at Success.
        /// </summary>
        static bool ConvertStatusCode(byte[] communicationData, out CIPCommandStatus code)
        {
            bool retVal = false;
            code = CIPCommandStatus.Success;

            try
            {
                code = (CIPCommandStatus)(Enum.Parse(typeof(CIPCommandStatus), communicationData[1].ToString()));
                retVal = true;
            }
            catch { }

            return retVal;
        }

        /// <summary>
        /// Get last byte out of array or 0  if no element is present.
        /// </summary>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        private byte ErrorCode2Byte(byte[] errorCode)
        {
            byte retVal = 0;
            if (errorCode != null && errorCode.Length > 0)
            {
                retVal = errorCode[errorCode.Length - 1];
            }
            return retVal;
        }
    }

}
