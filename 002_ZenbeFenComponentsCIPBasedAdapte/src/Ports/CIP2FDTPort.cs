using System;
using System.Collections;
using CoDIA.Extension.Frameworks.DeviceApplicationModules.BaseModules;
using CoDIA.Frameworks.DeviceApplicationModules.BasicBaseModules;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces.Attributes;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.AsynchronousExecution.Implementation;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Infrastructure.Logging;
using CoDIA.Services.Application.UserInteraction.MessagingService;
using CoDIA.Services.Application.Communication.TransactionManagementService;
using CoDIA.Services.Implementation;
using CoDIA.Services.AbstractService;
using CoDIA.Services.Implementation.Clients.Application.Communication.TransactionManagementService;

namespace ZenbeFen.Components.CIPBasedAdapter.Ports
{
	/// <summary>
	/// FDT Communication port bridging to CIP server.
	/// </summary>	
	[PortDefinition("PORT_TOFDT", "CIP2FDTPort")]
    [ProvidedService(typeof(ITransactionManagementServer), typeof(ITransactionManagementClient))]
	public class CIP2FDTPort : DynamicPortBase
	{
		/// <summary>
		/// a server the port is connecting to (translation component)
		/// </summary>
		private CIPBasedAdapterMainPort _mainPort;


		/// <summary>
		/// Constructor
		/// </summary>
		public CIP2FDTPort() : base(false)
		{
			// Resolved lazily from MainPort, because the main port is not guaranteed to be
			// available at construction time.
			_mainPort = null;
		}


		#region Port methods

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing"> true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) 
		{
			_mainPort = null;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Initialize Port
		/// </summary>
		protected override void Initialize()
		{
		}

		/// <summary>
		/// Called on each UI thread - use this function to initialize service with the main port to get the right instance of MainPortclass
		/// </summary>
		/// <param name="requiredServices"></param>
		protected override void InitializeServicesRequest(RequiredServices requiredServices)
		{
			if(_mainPort == null)
			{
				// Both this method and GetService resolve the reference, so whichever runs first
				// on a thread sets it; later calls keep the first value.
				_mainPort = MainPort as CIPBasedAdapterMainPort;
				DbC.Assert(this, _mainPort != null, "GetService: CIPBasedAdapterMainPort cannot be null");
			}
			// Must be called on every path, otherwise service initialization for this port does
			// not complete.
			InitializeServicesResponse();
		}

		/// <summary>
		/// This port provides <c>ITransactionManagement</c> as communication service.
		/// </summary>
		/// <param name="client">client interface used</param>
		/// <returns>server interface of communication service</returns>
		public ITransactionManagementServer GetService(ITransactionManagementClient client)
		{ 
			if(_mainPort == null)
			{
				_mainPort = MainPort as CIPBasedAdapterMainPort;
				DbC.Assert(this, _mainPort != null, "GetService: CIPBasedAdapterMainPort cannot be null");
			}

			// The single adapter instance is shared by all callers, so each GetService call
			// replaces the client that receives responses.
			_mainPort.CIP2FDTAdapterMain.Client = client;
			return _mainPort.CIP2FDTAdapterMain;

		}
    
        /// <summary>
        /// Get an instance of a specific client.
        /// </summary>
        /// <returns>Returns the instance of the client</returns>
        /// <param name="PortAliasName">Tha port alias name of the required serice</param>
        /// <param name="RequestedService">Type of requested service. Type corresponds to the actual server type.</param>
        public override IAbstractClient GetServiceClient(string PortAliasName, Type RequestedService)
        {
            if (RequestedService == typeof(ITransactionManagementServer))
            {
                return new TransactionManagementClient();
            }
            // Any other service type is delegated to the base port.
            return base.GetServiceClient(PortAliasName, RequestedService);
        }


		#endregion

        #region Sequence Support

        [SynchronousExecutionAllowed()]
        private void Sequence_ActivatePort_Impl_20082263(SequenceContext context)
        {
            // Locals
            DataObjectContainerDatasetBase mainPortDataset = null;
            System.Collections.Hashtable passToDataExchangeTable = null;

            // A negative position marks a sequence that was never started or already finished.
            if (context.ExecutionPosition < 0)
            {
                // Impossible to step beyond finished execution.
                throw new ExecutionNotStartedException();
            }

            // Set execution state to in progress
            context.ExecutionState = SequenceContext.SequenceExecutionState.InProgress;

            // Restore local parameters
            if (context.ExecutionPosition != 0)
            {
                // Pop order is the reverse of the push order below: the table was pushed last, so
                // it comes off first.
                passToDataExchangeTable = (System.Collections.Hashtable)context.PopObject();
                mainPortDataset = (DataObjectContainerDatasetBase)context.PopObject();
            }

            // Position 2 means both child steps have completed; only the finishing state change
            // remains.
            if (context.ExecutionPosition != 2)
            {
                if (context.ExecutionPosition > 2)
                {
                    // Finishing execution.
                    throw new ExecutionFinishedException();
                }

                if (context.ExecutionPosition == 0)
                {
                    // activate the port in the base class
                    base.Sequence_ActivatePort(context.NewChild());

                    // Position 0 starts base activation; if the child is still pending, locals are
                    // saved and the sequence resumes at position 1.
                    context.Yield();
                    if (context.WaitForResponse(1))
                    {
                        context.PushObject(mainPortDataset);
                        context.PushObject(passToDataExchangeTable);
                        return;
                    }
                    context.BreakAfterYield = true;
                }

                // get reference to topmost nodes and connect the bus parameters
                mainPortDataset = _mainPort.ModuleDataset as DataObjectContainerDatasetBase;
                passToDataExchangeTable = new System.Collections.Hashtable();
                // Keys are paths in the shared parameter store and values are paths in this
                // module's dataset, so the device's bus address fields mirror the parameter
                // adapter data.
                passToDataExchangeTable["BusParameters.CIPPath"] = "CIPAddress.CIPPath";
                passToDataExchangeTable["BusParameters.SerialNumber"] = "CIPAddress.SerialNumber";
                     
                // OfflineMirrorCommunicationData is only created when the parameter adapter
                // subscription service was found during service initialization.
                _mainPort.OfflineMirrorCommunicationData.Sequence_Connect(context.NewChild(), passToDataExchangeTable, mainPortDataset.DataObjectContainer.ToplevelTreenode);
                
				context.Yield();
                // Locals are pushed in dataset-then-table order so the restore block at the top
                // pops them back correctly on resume.
                if (context.WaitForResponse(2))
                {
                    context.PushObject(mainPortDataset);
                    context.PushObject(passToDataExchangeTable);
                    return;
                }
                context.BreakAfterYield = true;
            }

            // Finish execution
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }

        [SequenceImplementationFound]
        [SynchronousExecutionAllowed()]
        private void Sequence_ActivatePort_Proxy_20082263(SequenceContext context)
        {
            // The sequence takes no parameters; this proxy only hands the context to the
            // implementation.
            Sequence_ActivatePort_Impl_20082263(context);
            return;
        }

      
        protected override void Sequence_ActivatePort(CoDIA.Infrastructure.AsynchronousExecution.SequenceContext context)
        {
            // A null context starts a fresh sequence; a disposed one cannot be reused.
            SequenceFunction realFunction =  new SequenceFunction(Sequence_ActivatePort_Proxy_20082263);
            // Prepare sequence execution
            if(context == null)
            {
                context = new SequenceContext();
            }
            if(context.IsDisposed())
            {
                throw new System.ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
            }
            context.ContextInformation.SequenceFunction = realFunction;
            object[] sequenceParameters =  new object[0];

            // Call asynchronous sequence
            CoRoutine.ExecuteSequence(context, sequenceParameters);
        }

        [SynchronousExecutionAllowed()]
        private void Sequence_DeactivatePort_Impl_64e43c84(SequenceContext context)
        {
            if (context.ExecutionPosition < 0)
            {
                // Impossible to step beyond finished execution.
                throw new ExecutionNotStartedException();
            }

            // Set execution state to in progress
            context.ExecutionState = SequenceContext.SequenceExecutionState.InProgress;

            // Deactivation mirrors activation in reverse: disconnect the mirror first, then
            // deactivate the base port.
            if (context.ExecutionPosition != 2)
            {
                if (context.ExecutionPosition > 2)
                {
                    // Finishing execution.
                    throw new ExecutionFinishedException();
                }

                // Notifications are unregistered before disconnecting so none arrive once the
                // session is closed.
                if (context.ExecutionPosition == 0)
                {
                    //unregister notification, so no notification from the server will be send, after disconnecting 
                    _mainPort.CIP2FDTAdapterMain.UnregisterNotification();
                
                    // disconnect from CIP server, to close net communication session
				    _mainPort.OfflineMirrorCommunicationData.Sequence_Disconnect(context.NewChild());

                    context.Yield();
                    // No locals are carried across yields here, so nothing is pushed before
                    // returning.
                    if (context.WaitForResponse(1))
                    {
                        return;
                    }
                    context.BreakAfterYield = true;
                }

                // deactivate the port in the base class
                base.Sequence_DeactivatePort(context.NewChild());

                context.Yield();
                if (context.WaitForResponse(2))
                {
                    return;
                }
                context.BreakAfterYield = true;
            }

            // Finish execution
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }

        [SequenceImplementationFound]
        [SynchronousExecutionAllowed()]
        private void Sequence_DeactivatePort_Proxy_64e43c84(SequenceContext context)
        {
            Sequence_DeactivatePort_Impl_64e43c84(context);
            return;
        }

      
        protected override void Sequence_DeactivatePort(CoDIA.Infrastructure.AsynchronousExecution.SequenceContext context)
        {
            // Same preparation rules as activation: a null context is replaced, a disposed one
            // throws.
            SequenceFunction realFunction =  new SequenceFunction(Sequence_DeactivatePort_Proxy_64e43c84);
            // Prepare sequence execution
            if(context == null)
            {
                context = new SequenceContext();
            }
            if(context.IsDisposed())
            {
                throw new System.ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
            }
            context.ContextInformation.SequenceFunction = realFunction;
            object[] sequenceParameters =  new object[0];

            // Call asynchronous sequence
            CoRoutine.ExecuteSequence(context, sequenceParameters);
        }
        #endregion
    }
}
