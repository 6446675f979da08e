/*
 * Provides an offline data-access port whose activate and deactivate sequences do nothing except
 * move their SequenceContext through the Running and Finished states. Each overridden sequence
 * entry wraps a proxy method in a SequenceFunction, creates a fresh context when given null, and
 * refuses a disposed one. It then passes the context with an empty parameter array to
 * CoRoutine.ExecuteSequence. The proxy calls the body, which accepts only ExecutionPosition 0.
 * Service initialization reports back without reading anything from requiredServices.
 */
using CoDIA.Extension.Frameworks.DeviceApplicationModules.BaseModules;
#region  ; ;
using CoDIA.Services.AbstractService;
using System;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces.Attributes;
using CoDIA.Frameworks.DeviceApplicationModules.Functionality.Types.EventContexts;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.AsynchronousExecution.Implementation;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Services;
using CoDIA.Services.Application.DataAccess.BaseSubscriptionService;
using CoDIA.Services.Application.DataAccess.DataAccessService;
using CoDIA.Services.Application.DataAccess.DataSynchronizationService;
#endregion

namespace ZenbeFen.Components.CoDIA.DeviceModel
{
    [ProvidedService(typeof(IDataAccessServer), typeof(IDataAccessClient))]
    [RequiredService("t_DtmBusinessObject", "PORT_DATASYNCHRONIZATION","DataSync", typeof(IDataSynchronizationServer))]
    [PortDefinition("PORT_OFFLINENOLOCK", "OfflinePortNoLock")]
    [ProvidedService(typeof(IBaseSubscriptionServer), typeof(IBaseSubscriptionClient))]
    public class OfflinePortNoLock : DataAccessServerOfflinePortBase
    {

public OfflinePortNoLock() : base(false) {
		}

		protected override void Initialize() {
		}

		protected override void InitializeServicesRequest(RequiredServices requiredServices) {
			base.InitializeServicesResponse();
		}




		[SynchronousExecutionAllowed()]
		private void Sequence_ActivateOfflinePort_Impl_60a487b4(SequenceContext context) {
			// A negative position means the runner has not started this sequence, so the body
			// refuses to run.
			if (context.ExecutionPosition < 0) {
				throw new global::CoDIA.Infrastructure.AsynchronousExecution.Implementation.ExecutionNotStartedException();
			}
			// Running is set before the second check, so a context arriving with a position above
			// 0 is left in Running when ExecutionFinishedException is thrown. Example: position 0
			// goes to Running and then Finished, while position 1 goes to Running and then throws.
			context.ExecutionState = global::CoDIA.Infrastructure.AsynchronousExecution.SequenceContext.SequenceExecutionState.Running;

			if (context.ExecutionPosition > 0) {
				throw new global::CoDIA.Infrastructure.AsynchronousExecution.Implementation.ExecutionFinishedException();
			}
			context.ExecutionState = global::CoDIA.Infrastructure.AsynchronousExecution.SequenceContext.SequenceExecutionState.Finished;
		}
		/// <summary>
		/// The proxy is the delegate handed to the coroutine runner; activation takes no
		/// parameters, so it calls the body directly.
		/// </summary>
		[SequenceImplementationFound]
		[SynchronousExecutionAllowed()]
		private void Sequence_ActivateOfflinePort_Proxy_60a487b4(SequenceContext context) {
			this.Sequence_ActivateOfflinePort_Impl_60a487b4(context);
		}
		/// <summary>
		/// A null context is accepted by creating one here, but the caller then holds no reference
		/// to that context and cannot read its final state.
		/// </summary>
		protected override void Sequence_ActivateOfflinePort(SequenceContext context) {
			global::CoDIA.Infrastructure.AsynchronousExecution.Implementation.SequenceFunction func = new global::CoDIA.Infrastructure.AsynchronousExecution.Implementation.SequenceFunction(this.Sequence_ActivateOfflinePort_Proxy_60a487b4);
			if ((context == null)) {
				context = new SequenceContext();
			}
			if (context.IsDisposed()) {
				throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
			}
			// The proxy reaches the coroutine runner through the context rather than as an
			// argument to ExecuteSequence, so this assignment has to come first.
			context.ContextInformation.SequenceFunction = func;
			// The array is empty because the body takes no inputs besides the context.
			object[] sequenceParameters = new object[0];
			global::CoDIA.Infrastructure.AsynchronousExecution.CoRoutine.ExecuteSequence(context, sequenceParameters);
		}


		[SynchronousExecutionAllowed()]
		private void Sequence_DeactivateOfflinePort_Impl_f9ca9d0a(SequenceContext context) {
			// These are the same position checks as the activate body: negative throws
			// not-started, above 0 throws finished after the state is set to Running, and 0 ends
			// in Finished.
			if (context.ExecutionPosition < 0) {
				throw new global::CoDIA.Infrastructure.AsynchronousExecution.Implementation.ExecutionNotStartedException();
			}
			context.ExecutionState = global::CoDIA.Infrastructure.AsynchronousExecution.SequenceContext.SequenceExecutionState.Running;

			if (context.ExecutionPosition > 0) {
				throw new global::CoDIA.Infrastructure.AsynchronousExecution.Implementation.ExecutionFinishedException();
			}
			context.ExecutionState = global::CoDIA.Infrastructure.AsynchronousExecution.SequenceContext.SequenceExecutionState.Finished;

		}
		[SynchronousExecutionAllowed()]
		[SequenceImplementationFound]
		private void Sequence_DeactivateOfflinePort_Proxy_f9ca9d0a(SequenceContext context) {
			this.Sequence_DeactivateOfflinePort_Impl_f9ca9d0a(context);
		}
		/// <summary>
		/// Mirrors Sequence_ActivateOfflinePort step for step and differs only in the proxy it
		/// registers.
		/// </summary>
		protected override void Sequence_DeactivateOfflinePort(SequenceContext context) {
			global::CoDIA.Infrastructure.AsynchronousExecution.Implementation.SequenceFunction func = new global::CoDIA.Infrastructure.AsynchronousExecution.Implementation.SequenceFunction(this.Sequence_DeactivateOfflinePort_Proxy_f9ca9d0a);
			if ((context == null)) {
				context = new SequenceContext();
			}
			if (context.IsDisposed()) {
				throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
			}
			context.ContextInformation.SequenceFunction = func;
			object[] sequenceParameters = new object[0];
			global::CoDIA.Infrastructure.AsynchronousExecution.CoRoutine.ExecuteSequence(context, sequenceParameters);
		}
    }
}
