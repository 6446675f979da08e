using System;

using CoDIA.Extension.Frameworks.DeviceApplicationModules.BaseModules;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces.Attributes;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.AsynchronousExecution.Implementation;
using CoDIA.Infrastructure.DesignByContract;

using CoDIA.Services.Application.DataAccess.BaseSubscriptionService;
using CoDIA.Services.Application.DataAccess.DataAccessService;
using CoDIA.Services.Extension.Fdt.Application.DataAccess.FdtChannelParameterService;
using CoDIA.Services.Extension.Fdt.Topology;

namespace ZenbeFen.Components.CoDIAbased.FDTParameterAdapter
{
    /// <summary>
    /// Port PORT_BUSPARAMETER. It serves the bus parameters of the module dataset ("BusParameters.*",
    /// e.g. "BusParameters.Tag", "BusParameters.CIPPath", "BusParameters.SerialNumber") through data
    /// access and subscription to the modules that require it (the device model and the CIP based
    /// adapter mirror them). The port registers itself at the main port while it lives.
    /// The FDT parameter requests of the frame (bus information, process channels, channel
    /// parameters, documentation) run here; each context finishes with the request's result.
    /// </summary>
    [PortDefinition("PORT_BUSPARAMETER", "BusParameterPort")]
    [ProvidedService(typeof(IDataAccessServer), typeof(IDataAccessClient))]
    [ProvidedService(typeof(IBaseSubscriptionServer), typeof(IBaseSubscriptionClient))]
    public class BusParameterPort : DataAccessServerOfflinePortBase
    {
        private FDTParameterAdapter _Main;

        /// <summary>
        /// Constructor.
        /// </summary>
        public BusParameterPort() : base(false)
        {
            this._Main = null;
        }

        /// <summary>
        /// Registers the port at the main port of the module.
        /// </summary>
        protected override void Initialize()
        {
            this._Main = this.MainPort as FDTParameterAdapter;
            DbC.Assert(this, this._Main != null, "BusParameterPort requires the main port FDTParameterAdapter in its module");

            this._Main.AddPort(this);
        }

        #region FDT parameter requests

        /// <summary>
        /// Bus information: finishes with (code, BusInformation XML).
        /// </summary>
        public void Sequence_GetBusInformationXMLDocument(SequenceContext context)
        {
            Sequence_ProtocolSpecific(context, delegate(SequenceContext c) { this._Main._ProtocolSpecific.Sequence_GetBusInformationXMLDocument(c, this._Main); });
        }

        /// <summary>
        /// Sets the bus information: finishes with (code).
        /// </summary>
        public void Sequence_SetBusInformationXMLDocument(SequenceContext context, string xmlDoc)
        {
            Sequence_ProtocolSpecific(context, delegate(SequenceContext c) { this._Main._ProtocolSpecific.Sequence_SetBusInformationXMLDocument(c, this._Main, xmlDoc); });
        }

        /// <summary>
        /// Process channel identifiers: finishes with (code, string[]).
        /// </summary>
        public void Sequence_GetProcessChannelIdentifiers(SequenceContext context)
        {
            Sequence_ProtocolSpecific(context, delegate(SequenceContext c) { this._Main._ProtocolSpecific.Sequence_GetProcessChannelIdentifiers(c, this._Main); });
        }

        /// <summary>
        /// Channel parameters: finishes with (code, GetResponseParameter).
        /// </summary>
        public void Sequence_GetChannelParameterRequest(SequenceContext context, DtmChannel dtmChannel, GetRequestParameter parameter)
        {
            Sequence_ProtocolSpecific(context, delegate(SequenceContext c) { this._Main._ProtocolSpecific.Sequence_GetChannelParameterRequest(c, this._Main, dtmChannel, parameter); });
        }

        /// <summary>
        /// Sets channel parameters: finishes with (code).
        /// </summary>
        public void Sequence_SetChannelParameterRequest(SequenceContext context, DtmChannel dtmChannel, SetRequestParameter parameter)
        {
            Sequence_ProtocolSpecific(context, delegate(SequenceContext c) { this._Main._ProtocolSpecific.Sequence_SetChannelParameterRequest(c, this._Main, dtmChannel, parameter); });
        }

        /// <summary>
        /// Runs one request of the protocol plugin on the context of this port's sequence.
        /// </summary>
        private void Sequence_ProtocolSpecific(SequenceContext context, SequenceFunction request)
        {
            ExecuteSequence(context, new SequenceFunction(Sequence_ProtocolSpecific_Impl), new object[] { request });
        }

        private static void ExecuteSequence(SequenceContext context, SequenceFunction function, object[] parameters)
        {
            if (context == null)
                context = new SequenceContext();

            if (context.IsDisposed() == true)
                throw new System.ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");

            context.ContextInformation.SequenceFunction = function;

            CoRoutine.ExecuteSequence(context, parameters);
        }

        [SynchronousExecutionAllowed]
        private void Sequence_ProtocolSpecific_Impl(SequenceContext context)
        {
            if (context.ExecutionPosition < 0)
                throw new ExecutionNotStartedException();

            context.ExecutionState = SequenceContext.SequenceExecutionState.INPROGRESS;

            // The plugin sets the result on this context and runs to its end in one step (the
            // bus information's own child step finishes at once); the bus information requests
            // do not set the state themselves, so it is set here for all.
            ((SequenceFunction)context.SequenceParameters[0])(context);

            context.ExecutionState = SequenceContext.SequenceExecutionState.FINISHED;
        }

        /// <summary>
        /// Parameter documentation of the data objects at paths, read through the data services
        /// of the device model: finishes with (code, documentation XML). The services are opened
        /// for the request and, unless they stay open ("always"), released after the idle timeout.
        /// </summary>
        public void Sequence_GetDocumentation(SequenceContext context, string[] paths)
        {
            ExecuteSequence(context, new SequenceFunction(Sequence_GetDocumentation_Impl), new object[] { paths });
        }

        [SynchronousExecutionAllowed]
        private void Sequence_GetDocumentation_Impl(SequenceContext context)
        {
            if (context.ExecutionPosition < 0)
                throw new ExecutionNotStartedException();

            context.ExecutionState = SequenceContext.SequenceExecutionState.INPROGRESS;

            int position = context.ExecutionPosition;
            if (position > 2)
                throw new ExecutionFinishedException();

            if (position == 0)
            {
                this._Main.Sequence_StartDynamicServices(context.NewChild());
                context.Yield();
                if (context.WaitForResponse(1))
                    return;
                context.BreakAfterYield = true;
                position = 1;
            }

            if (position == 1)
            {
                // The documentation delivers its document to this context through the handle.
                new FDTParameterDocumentation(this._Main).Sequence_CreateDocumentation(context.NewChild(), new FDTParameterDocumentation.FunctionHandle(context), (string[])context.SequenceParameters[0]);
                context.Yield();
                if (context.WaitForResponse(2))
                    return;
                context.BreakAfterYield = true;
            }

            if (this._Main.Configuration != "always")
                this._Main.Sequence_StopDynamicServices(null, true);

            context.ExecutionState = SequenceContext.SequenceExecutionState.FINISHED;
        }

        #endregion

        /// <summary>
        /// Removes the port from the main port; a second call does nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this._Main != null)
            {
                this._Main.RemovePort(this);
                this._Main = null;
            }
            base.Dispose(disposing);
        }
    }
}
