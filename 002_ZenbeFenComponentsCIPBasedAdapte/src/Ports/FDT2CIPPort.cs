/*
 * Presents one adapter object to FDT-side callers as both a transaction management server and a
 * scanning server, and connects that adapter to the matching servers required from the CIP side.
 * The port builds the adapter once in its constructor. InitializeServicesRequest gives the adapter
 * the required servers, and the two GetService overloads give it the calling clients and return it
 * as the server. GetServiceClient answers with the adapter's own client objects for the required
 * services. Activation and deactivation run as resumable sequences that hand off to the base port,
 * and deactivation first unregisters the adapter's notifications.
 */
using System;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces.Attributes;
using CoDIA.Services.Application.Communication.TransactionManagementService;
using ZenbeFen.Components.CIPBasedAdapter.Services.Application.Communication.TransactionManagementService;
using CoDIA.Services.Application.Communication.ScanningService;
using ZenbeFen.Components.CIPBasedAdapter.Services.Application.Communication.ScanningService;

namespace ZenbeFen.Components.CIPBasedAdapter.Ports
{
    /// <summary>
    /// this class represents the FDT to CIP port; a dynamic port  
    /// </summary>
    [OptionallyRequiredService("FDT2CIPPort", typeof(ITransactionManagementServer))]
    [OptionallyRequiredService("FDT2CIPPort", typeof(IScanningServer))]
    [ProvidedService(typeof(ITransactionManagementServer), typeof(ITransactionManagementClient))]
    [PortDefinition("PORT_FDTTO", "FDT2CIPPort")]
    [ProvidedService(typeof(IScanningServer), typeof(IScanningClient))]
    public class FDT2CIPPort : CoDIA.Frameworks.DeviceApplicationModules.BasicBaseModules.DynamicPortBase
    {
        /// <summary>
        /// object holding the state of the FDT2CIPPort
        /// </summary>
        /// <remarks>
        /// This FDT2CIP object is nedded in order to execute the get,
        ///  set and executeAsync operation between FDT and CIP levels. 
        /// </remarks>
        private FDT2CIPBasedAdapter _FDT2CIPBasedAdapter;

        /// <summary>
        /// Initializes a new instance of the FDT2CIPPort
        /// </summary>
        public FDT2CIPPort()
            : base(false)
        {
            // The adapter is created here, so it already exists when InitializeServicesRequest,
            // GetService or GetServiceClient write to it or read from it. Every server this port
            // hands out is this single instance.
            _FDT2CIPBasedAdapter = new FDT2CIPBasedAdapter();
        }

        /// <summary>
        /// Base disposal runs only when disposing is true and the port is not yet disposed, but the
        /// adapter reference is cleared on every call, including a repeated call or one with
        /// disposing set to false.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing == true && this.IsDisposed == false)
            {
                base.Dispose(disposing);
            }

            _FDT2CIPBasedAdapter = null;

        }

        /// <summary>
        /// Nothing needs setting up here: the adapter is built in the constructor, and its servers
        /// arrive later through InitializeServicesRequest.
        /// </summary>
        protected override void Initialize() {}

        /// <summary>
        /// Entry point for activation: it binds the proxy below to the context as its sequence
        /// function and passes the context to CoRoutine.ExecuteSequence with an empty parameter
        /// array.
        /// </summary>
        protected override void Sequence_ActivatePort(CoDIA.Infrastructure.AsynchronousExecution.SequenceContext context)
        {
            CoDIA.Infrastructure.AsynchronousExecution.Implementation.SequenceFunction sequenceFunction = new CoDIA.Infrastructure.AsynchronousExecution.Implementation.SequenceFunction(Sequence_ActivatePort_Proxy_967b81c5);
            // A null context starts a fresh sequence.
            if (context == null)
            {
                context = new CoDIA.Infrastructure.AsynchronousExecution.SequenceContext();
            }
            // A disposed context belongs to a finished sequence and cannot be reused, so the
            // caller must pass a new context or null.
            if (context.IsDisposed())
            {
                throw new System.ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
            }
            context.ContextInformation.SequenceFunction = sequenceFunction;
            object[] sequenceParameters = new object[0];
            CoDIA.Infrastructure.AsynchronousExecution.CoRoutine.ExecuteSequence(context, sequenceParameters);
        }

        /// <summary>
        /// The delegate built in Sequence_ActivatePort points here, and this method only forwards
        /// the context to the implementation.
        /// </summary>
        [CoDIA.Infrastructure.AsynchronousExecution.Implementation.SequenceImplementationFoundAttribute()]
        [CoDIA.Infrastructure.AsynchronousExecution.SynchronousExecutionAllowedAttribute()]
        private void Sequence_ActivatePort_Proxy_967b81c5(CoDIA.Infrastructure.AsynchronousExecution.SequenceContext context)
        {
            Sequence_ActivatePort_Impl_967b81c5(context);
        }

        /// <summary>
        /// Resumable body keyed on context.ExecutionPosition. At 0 it starts base activation and
        /// yields, at 1 it goes straight to Finished, and below 0 or above 1 it throws. For
        /// example, a first run at position 0 where WaitForResponse(1) returns true leaves the
        /// state Running and returns early; a later run at position 1 then skips the block and
        /// marks the sequence Finished.
        /// </summary>
        [CoDIA.Infrastructure.AsynchronousExecution.SynchronousExecutionAllowedAttribute()]
        private void Sequence_ActivatePort_Impl_967b81c5(CoDIA.Infrastructure.AsynchronousExecution.SequenceContext context)
        {
            if ((context.ExecutionPosition < 0))
            {
                throw new CoDIA.Infrastructure.AsynchronousExecution.Implementation.ExecutionNotStartedException();
            }
            // The state is set to Running before the position checks, so it reads Running even on
            // the early return after Yield.
            context.ExecutionState = CoDIA.Infrastructure.AsynchronousExecution.SequenceContext.SequenceExecutionState.Running;
            if ((context.ExecutionPosition != 1))
            {
                if ((context.ExecutionPosition > 1))
                {
                    throw new CoDIA.Infrastructure.AsynchronousExecution.Implementation.ExecutionFinishedException();
                }
                // The base port's activation runs as a child sequence of this one instead of
                // sharing this context.
                base.Sequence_ActivatePort(context.NewChild());
                context.Yield();
                if (context.WaitForResponse(1))
                {
                    return;
                }
                // When no wait is needed, BreakAfterYield is set and execution falls through, so
                // the sequence finishes in this same call.
                context.BreakAfterYield = true;
            }
            context.ExecutionState = CoDIA.Infrastructure.AsynchronousExecution.SequenceContext.SequenceExecutionState.Finished;
        }

        /// <summary>
        /// Same wrapper as Sequence_ActivatePort, but bound to the deactivation proxy.
        /// </summary>
        protected override void Sequence_DeactivatePort(CoDIA.Infrastructure.AsynchronousExecution.SequenceContext context)
        {
            CoDIA.Infrastructure.AsynchronousExecution.Implementation.SequenceFunction sequenceFunction = new CoDIA.Infrastructure.AsynchronousExecution.Implementation.SequenceFunction(Sequence_DeactivatePort_Proxy_e7dc1594);
            if (context == null)
            {
                context = new CoDIA.Infrastructure.AsynchronousExecution.SequenceContext();
            }
            if (context.IsDisposed())
            {
                throw new System.ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
            }
            context.ContextInformation.SequenceFunction = sequenceFunction;
            object[] sequenceParameters = new object[0];
            CoDIA.Infrastructure.AsynchronousExecution.CoRoutine.ExecuteSequence(context, sequenceParameters);
        }

        /// <summary>
        /// Forwards the context unchanged to the deactivation implementation.
        /// </summary>
        [CoDIA.Infrastructure.AsynchronousExecution.Implementation.SequenceImplementationFoundAttribute()]
        [CoDIA.Infrastructure.AsynchronousExecution.SynchronousExecutionAllowedAttribute()]
        private void Sequence_DeactivatePort_Proxy_e7dc1594(CoDIA.Infrastructure.AsynchronousExecution.SequenceContext context)
        {
            Sequence_DeactivatePort_Impl_e7dc1594(context);
        }

        /// <summary>
        /// Uses the same position handling as the activation body. At position 0 it also
        /// unregisters the adapter's notifications before starting the base deactivation.
        /// </summary>
        [CoDIA.Infrastructure.AsynchronousExecution.SynchronousExecutionAllowedAttribute()]
        private void Sequence_DeactivatePort_Impl_e7dc1594(CoDIA.Infrastructure.AsynchronousExecution.SequenceContext context)
        {
            if ((context.ExecutionPosition < 0))
            {
                throw new CoDIA.Infrastructure.AsynchronousExecution.Implementation.ExecutionNotStartedException();
            }
            context.ExecutionState = CoDIA.Infrastructure.AsynchronousExecution.SequenceContext.SequenceExecutionState.Running;
            if ((context.ExecutionPosition != 1))
            {
                if ((context.ExecutionPosition > 1))
                {
                    throw new CoDIA.Infrastructure.AsynchronousExecution.Implementation.ExecutionFinishedException();
                }
                // Unregistering comes before the base deactivation, not after it.
                _FDT2CIPBasedAdapter.UnregisterNotification();
                base.Sequence_DeactivatePort(context.NewChild());
                context.Yield();
                if (context.WaitForResponse(1))
                {
                    return;
                }
                context.BreakAfterYield = true;
            }
            // Reached directly at position 1, or in the same call at position 0 when no wait was
            // needed.
            context.ExecutionState = CoDIA.Infrastructure.AsynchronousExecution.SequenceContext.SequenceExecutionState.Finished;
        }

        /// <summary>
        /// the methom initilizes the required services when activating the port
        /// </summary>
        /// <param name="requiredServices">required services as specified in the XML<param>
        protected override void InitializeServicesRequest(CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces.RequiredServices requiredServices)
        {
            // Both lookups use the alias "FDT2CIPPort" declared in the OptionallyRequiredService
            // attributes. Because of the as casts, a service that does not implement the expected
            // interface is stored on the adapter as null and does not throw.
            _FDT2CIPBasedAdapter.Server = requiredServices.GetService("FDT2CIPPort",typeof(CoDIA.Services.Application.Communication.TransactionManagementService.ITransactionManagementServer)) as CoDIA.Services.Application.Communication.TransactionManagementService.ITransactionManagementServer;
            _FDT2CIPBasedAdapter.ScanningServer = requiredServices.GetService("FDT2CIPPort", typeof(CoDIA.Services.Application.Communication.ScanningService.IScanningServer)) as CoDIA.Services.Application.Communication.ScanningService.IScanningServer;
            // The response is sent only after both servers have been stored on the adapter.
            this.InitializeServicesResponse();
        }

        /// <summary>
        /// gets Server object for TransactionManagementService service.
        /// the CoDIA runtime environment calls this function to create 
        /// the services required by other components.
        /// </summary>
        /// <param name="client">client interface</param>
        /// <returns>CoDIA.Services.Application.Communication.TransactionManagementService.ITransactionManagementServer interface</returns>
        public CoDIA.Services.Application.Communication.TransactionManagementService.ITransactionManagementServer GetService(CoDIA.Services.Application.Communication.TransactionManagementService.ITransactionManagementClient client)
        {

            // Both GetService overloads return this same adapter, so a transaction client and a
            // scanning client share one object, and a repeated call replaces the client stored
            // earlier.
            _FDT2CIPBasedAdapter.Client = client;
            return _FDT2CIPBasedAdapter;
        }

        /// <summary>
        /// gets Server object for Scanning service.
        /// the CoDIA runtime environment calls this function to create the scanning
        /// service required by other components.
        /// </summary>
        /// <param name="client">client interface</param>
        /// <returns>CoDIA.Services.Application.Communication.ScanningService.IScanningServer interface</returns>
        public CoDIA.Services.Application.Communication.ScanningService.IScanningServer GetService(CoDIA.Services.Application.Communication.ScanningService.IScanningClient client)
        {
            // The client is assigned before RegisterScanningNotification runs, so it is already in
            // place when registration happens.
            _FDT2CIPBasedAdapter.ScanningClient = client;
            _FDT2CIPBasedAdapter.RegisterScanningNotification();
            return _FDT2CIPBasedAdapter;
        }

        /// <summary>
        /// Gets the service client interface of the port which will be used by the CoDIA runtime environment
        /// to enable a port to access the services of another port.
        /// </summary>
        /// <param name="PortAliasName">Alias name of the port where service is provided</param>
        /// <param name="RequestedService">Interface type of the service to access</param>
        /// <returns>Reference to the CoDIA service client.</returns>
        public override CoDIA.Services.AbstractService.IAbstractClient GetServiceClient(string PortAliasName, System.Type RequestedService)
        {
            // Requests for the two required server types are answered with the adapter's own
            // client objects, which lets the runtime connect the adapter to those servers.
            if (RequestedService == typeof(ITransactionManagementServer))
            {
                 return _FDT2CIPBasedAdapter.ClientForServer;
            }
            if (RequestedService == typeof(IScanningServer))
            {
                 return _FDT2CIPBasedAdapter.ScanningClientForServer;
            }
            // Any other requested type, or any other alias, is left to the base port.
            return base.GetServiceClient(PortAliasName, RequestedService);
        }


    }
}
