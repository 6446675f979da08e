namespace DeviceModel.Functions.ProtocolMapping.Exceptions
{
    using System;
    using CoDIA.Infrastructure.Exceptions;
    using CoDIA.BasicDataTypes;

    /// <summary>
    /// Exception thrown when the CIP-Exchange does not gets an written response. Action 
    /// specified always aborts the communication. Unspecified action will be treated
    /// like an @see CoDIAException
    /// </summary>
    [Serializable()]
    public class AbortChildCommunicationException : CoDIAException
    {
        /// <summary>
        /// The text shown for the abort, chosen by the translator for the failing step or status.
        /// </summary>
        public LocalizedStringValue LocalizedErrorMessage { get; private set; }

        public AbortChildCommunicationException(LocalizedStringValue localizedErrorMessage)
            : base()
        {
            this.LocalizedErrorMessage = localizedErrorMessage;
        }
    }

    /// <summary>
    /// Exception thrown when the CIP-Exchange does gets an reported as unwritten. Action 
    /// specifies a retry for the CIP-Exchange to be performed after a timeout to
    /// give the device almost to process the message.
    /// </summary>
    [Serializable()]
    public class RetryCommunicationException : CoDIAException
    {
        /// <summary>
        /// Carries no data. The retry delay is passed beside it in the AsyncResult.
        /// </summary>
        public RetryCommunicationException()
            : base()
        { }
    }

    /// <summary>
    /// Excpetion thrown when the CIP-Exchange does gets errorCode and the action is
    /// forwarded. This aborts the communication, but reports this problem to the upper
    /// layers as a CoDIAException.Success.
    /// </summary>
    [Serializable()]
    public class IgnoreCommunicationErrorException : CoDIAException
    {
        /// <summary>
        /// Produced only when retries are used up and the configured action is Forward.
        /// </summary>
        public IgnoreCommunicationErrorException()
            : base()
        { }
    }
}
