using System;
using CoDIA.Frameworks.BasicDataObjects;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.AsynchronousExecution.Implementation;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Infrastructure.Logging;
using CoDIA.Services.Extension.Fdt.Application.DataAccess.FdtChannelParameterService;
using CoDIA.Services.Extension.Fdt.Topology;
using ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.ProvidedService.ProtocolSpecific;

namespace ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.Support
{
    /// <summary>
    /// Protocol plugin for a bus that has no bus logic yet. The module starts with the bus
    /// parameters "BusParameters" (the tag only), and every FDT request is answered the way the CIP
    /// plugin answers a document it does not support: an InvalidParameterException
    /// "... not implemented for &lt;protocol&gt;", with the result values of the request's usual
    /// shape left empty.
    /// </summary>
    public abstract class PlainProtocolSpecifics : IProtocolSpecifics
    {
        #region member definitions
        private readonly PlainBusSpecificData _datasetContainer;
        private readonly string _protocolName;
        #endregion member definitions

        #region constructors
        protected PlainProtocolSpecifics(string protocolName)
        {
            _protocolName = protocolName;

            _datasetContainer = new PlainBusSpecificData();
            _datasetContainer.InitializeFull("BusParameters");
        }
        #endregion constructors

        #region IProtocolSpecifics implementation

        public void Sequence_GetBusInformationXMLDocument(SequenceContext context, FDTParameterAdapter main)
        {
            FinishNotImplemented(context, "BusInformationService", new object[] { String.Empty });
        }

        public void Sequence_SetBusInformationXMLDocument(SequenceContext context, FDTParameterAdapter main, string xmlDoc)
        {
            FinishNotImplemented(context, "BusInformationService", new object[0]);
        }

        public void Sequence_GetProcessChannelIdentifiers(SequenceContext context, FDTParameterAdapter main)
        {
            FinishNotImplemented(context, "ProcessChannelService", new object[] { new String[] { } });
        }

        public void Sequence_GetChannelParameterRequest(SequenceContext context, FDTParameterAdapter main, DtmChannel dtmChannel, GetRequestParameter parameter)
        {
            FinishNotImplemented(context, "ChannelParameterService", new object[] { new GetResponseParameter(String.Empty) });
        }

        public void Sequence_SetChannelParameterRequest(SequenceContext context, FDTParameterAdapter main, DtmChannel dtmChannel, SetRequestParameter parameter)
        {
            FinishNotImplemented(context, "ChannelParameterService", new object[0]);
        }

        public BasicDataObjectContainerBase GetDatasetContainer()
        {
            return _datasetContainer;
        }
        #endregion IProtocolSpecifics implementation

        #region private helper

        /// <summary>
        /// Single-step sequence: sets the "not implemented" result with the given values and
        /// finishes.
        /// </summary>
        private void FinishNotImplemented(SequenceContext context, string serviceName, object[] values)
        {
            if (context.ExecutionPosition < 0)
                throw new ExecutionNotStartedException();

            context.ExecutionState = SequenceContext.SequenceExecutionState.IN_EXECUTION;

            string message = serviceName + " not implemented for " + _protocolName;
            Log.Debug(this, message);

            context.SetSequenceResult(new InvalidParameterException(message), values);
            context.ExecutionState = SequenceContext.SequenceExecutionState.IS_FINISHED;
        }

        #endregion private helper
    }
}
