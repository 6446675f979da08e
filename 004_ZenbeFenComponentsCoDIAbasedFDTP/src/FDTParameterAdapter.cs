/*
 * Builds a main port module that picks a protocol-specific handler from its configuration, grafts
 * that handler's dataset under the module's own dataset tree, and manages two services obtained
 * through "DataAccessPort": a data access server and a base subscription server. Opening and
 * releasing those services run as resumable sequences on CoRoutine. Each Sequence_X wrapper binds
 * a proxy to a SequenceContext and starts it. The proxy unpacks the parameters, and the _Impl
 * method resumes at context.ExecutionPosition after every Yield. A shared lifecycle state and a
 * wait event make start requests that arrive during a release wait for it to finish. Release
 * begins with the state machine's release-ports request and ends by answering that request with
 * its stored id.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using CoDIA.Infrastructure;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.AsynchronousExecution.Implementation;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Infrastructure.Logging;

using CoDIA.Frameworks;
using CoDIA.Frameworks.BasicDataObjects;
using CoDIA.Frameworks.BasicDataObjects.Framework;
using CoDIA.Frameworks.DeviceApplicationModules.BasicBaseModules;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces.Attributes;

using CoDIA.Services.Application.DataAccess.BaseSubscriptionService;
using CoDIA.Services.Implementation.Clients.Application.DataAccess.BaseSubscriptionService;
using CoDIA.Services.Application.DataAccess.DataAccessService;
using CoDIA.Services.Implementation.Clients.Application.DataAccess.DataAccessService;
using CoDIA.Services.AbstractService;

using ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.ProvidedService.ProtocolSpecific.CommunicationDtm;
using ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.ProvidedService.ProtocolSpecific;
using ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.ProvidedService.ProtocolSpecific.FFH1;
using CoDIA.Services;


namespace ZenbeFen.Components.CoDIAbased.FDTParameterAdapter
{
    /// <summary>
    /// Both dynamic services are declared on the same "DataAccessPort"; the start sequence later
    /// fetches each of them by that port name and by its interface type.
    /// </summary>
    [StaticMainPortAttribute]
    [DynamicRequiredServiceAttribute("t_DeviceModel", "PORT_OFFLINENOLOCK", "DataAccessPort", typeof(IDataAccessServer))]
    [DynamicRequiredServiceAttribute("t_DeviceModel", "PORT_OFFLINENOLOCK", "DataAccessPort", typeof(IBaseSubscriptionServer))]
    public class FDTParameterAdapter : MainPortBase, IFDTParameterAdapterPort
    {
        /// <summary>
        /// Names of the config keys read in Initialize: DtmKind chooses between the two switch
        /// tables, and the bus key chooses the handler within that table.
        /// </summary>
        internal const string ConfigBus = "BusAddress";
        internal const string DtmKind = "DtmKind";
        internal const string DtmKind_DeviceDtm = "DeviceDtm";
        internal const string DtmKind_CommDtm = "CommunicationDtm";

        /// <summary>
        /// Lifecycle of the dynamic services: Closed, then Opening once the base request is sent,
        /// Opened once the services are stored, Closing once the base release is sent, and Closed
        /// again after the release completes.
        /// </summary>
        private enum eDynamicServicesState
        {
            Closed,
            Opening,
            Opened,
            Closing
        };

        /// <summary>
        /// Set at position 2 of the start sequence and reset to null at position 2 of the release
        /// sequence; HasConnection tests only this field.
        /// </summary>
        private IDataAccessServer _DataAccess;
        private IBaseSubscriptionServer _BaseSubscription;
        /// <summary>
        /// One instance for the module's lifetime, handed out for every base subscription client
        /// request.
        /// </summary>
        private readonly BaseSubscriptionClient _BaseSubscriptionClient;
        private eDynamicServicesState _DynamicRequiredServicesConnected;
        /// <summary>
        /// Countdown in seconds for a timed release. The start sequence sets it to 15,
        /// ReleaseDynamicServicesRequest sets it to 0, and the release delay loop lowers it by one
        /// per one-second delay.
        /// </summary>
        private int _DynamicRequiredServicesTimeout;
        /// <summary>
        /// Holds the ports registered through AddPort and RemovePort.
        /// </summary>
        private ArrayList _BusParameterPorts;
        /// <summary>
        /// Id of the pending state-machine release-ports request, or
        /// CoRoutine.UndefinedRequestIdentifier when none is pending. A defined id also ends a
        /// timed delay loop early.
        /// </summary>
        private int _releaseDynamicServicesId;
        /// <summary>
        /// True while one timed release is counting down. A second timed release then skips its own
        /// delay, and no release closes the services while the flag is set.
        /// </summary>
        private bool _waitForTimeout;
        /// <summary>
        /// Created on demand by a start sequence that finds the state Closing; the release sequence
        /// wakes its waiters when the close completes.
        /// </summary>
        private SequenceWaitEvent _WaitClosing;
        /// <summary>
        /// Chosen in Initialize from DtmKind and the bus key; its dataset container is merged into
        /// the module dataset.
        /// </summary>
        internal IProtocolSpecifics _ProtocolSpecific;

        /// <summary>
        /// Configuration mode.
        /// </summary>
        public string Configuration
        {
            get
            {
                // The "as" cast yields null when the key is missing or is not a string. The value
                // "always" starts the services during initialization, and "never" stops the start
                // sequence from requesting them.
                return ModuleConfig["DataConnection"] as string;             
            }
        }

        public IDataAccessServer DataAccess
        {
            get { return this._DataAccess;}
        }

        public IBaseSubscriptionServer BaseSubscription
        {
            get { return this._BaseSubscription; }
        }

        public BaseSubscriptionClient BaseSubscriptionClient
        {
            get { return this._BaseSubscriptionClient; }
        }

        public bool HasConnection
        {
            // True from the moment a start sequence stores the data access service until a release
            // clears it.
            get { return !(this.DataAccess == null); }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public FDTParameterAdapter() : base()
        {
            // The same client object is returned by GetServiceClient for every
            // IBaseSubscriptionServer request.
            this._BaseSubscriptionClient = new BaseSubscriptionClient();

            this._DynamicRequiredServicesConnected = eDynamicServicesState.Closed;
            this._DynamicRequiredServicesTimeout = 0;

            this._ProtocolSpecific = null;
            // Must exist before Initialize, because GetServiceClient adds to it; Dispose sets it
            // to null.
            this._disposeObjects = new ArrayList();
            this._BusParameterPorts = new ArrayList();

            // No release-ports request is pending at construction.
            this._releaseDynamicServicesId = CoRoutine.UndefinedRequestIdentifier;
            this._waitForTimeout = false;
            this._WaitClosing = null;
        }

        /// <summary>
        /// Initialisation object.
        /// </summary>
        protected override void Initialize()
        {
            // The obsolete key is only logged and has no other effect.
            if( this.ModuleConfig["DataAccess"] != null )
                Log.Emergency(this, "ignore obsolete configuration Attribute 'DataAccess' := " + this.ModuleConfig["DataAccess"]);

            // A null dtmKind matches neither branch and reaches the final DbC.Fail.
            string dtmKind = this.GetConfigAttribute(DtmKind);
            string busAddress = this.GetConfigAttribute(ConfigBus);

            // For a communication DTM only "HART" yields a handler. Every other value, the listed
            // names included, falls through to DbC.Fail.
            if ( dtmKind == DtmKind_CommDtm)
            {
                switch (busAddress)
                {
                    case "HART" : this._ProtocolSpecific = new HARTCommunicationDtm(); break;

                    case "PB" :
                    case "Profibus" :
                    case "CDI" :
                    case "FF" :
                    case "FoundationFieldbus":
                    case "AMI" :
                    case "ModbusTCP" :
                    case "ModbusSerial" :
                    default : DbC.Fail(this, "unknown value for ModuleConfig BusAddress := " + busAddress + "\nknown values are 'Profibus', 'PB', 'HART', 'FoundationFieldbus', 'FF', 'CDI', 'ModbusTCP', 'ModbusSerial'"); break;
                }

            }
            else if ( dtmKind == DtmKind_DeviceDtm)
            {
                switch ( busAddress)
                {
                    // Legacy values are logged as errors and mapped: this one to Profibus, and
                    // "SlaveAddress.slaveAddress" below to HART.
                    case "MasterSlaveBus.busAddress" : Log.Error(this, "interprete obsolete configuration value 'BusAddress := MasterSlaveBus.busAddress' as 'Profibus'");
                            this._ProtocolSpecific = new Profibus();
                        break;

                    case "PB" :
                    case "Profibus" : this._ProtocolSpecific = new Profibus(); break;

                    case "SlaveAddress.slaveAddress" : Log.Error(this, "interprete obsolete configuration value 'BusAddress := SlaveAddress.slaveAddress' as 'HART'");
                            this._ProtocolSpecific = new HART();
                        break;

                    case "HART" : this._ProtocolSpecific = new HART(); break;

                    case "CDI": this._ProtocolSpecific = new CDI(); break;

                    case "FF" :
                    case "FoundationFieldbus" : this._ProtocolSpecific = new FoundationFieldbus(); break;

                    case "AMI" : this._ProtocolSpecific = new CoDIAbased.FDTParameterAdapter.ProvidedService.ProtocolSpecific.AMI(); break;

                    case "ModbusTCP" : this._ProtocolSpecific = new Modbus(Modbus.eModbusType.TCP); break;
                    case "ModbusSerial" : this._ProtocolSpecific = new Modbus(Modbus.eModbusType.Serial); break;

                    // Unlike the other handlers, CIP receives the whole ModuleConfig.
                    case "CIP" : this._ProtocolSpecific = new CIP(this.ModuleConfig); break;

                    // A switch on a null string lands in default, so the null test here separates
                    // an unset key from an unknown value.
                    default :
                        if (busAddress == null)
                            DbC.Fail(this, "unset ModuleConfig: BusAddress" + "\nknown values are 'Profibus', 'PB', 'HART', 'FoundationFieldbus', 'FF', 'CDI', 'ModbusTCP', 'ModbusSerial'");
                        else
                            DbC.Fail(this, "unknown value for ModuleConfig BusAddress := " + busAddress + "\nknown values are 'Profibus', 'PB', 'HART', 'FoundationFieldbus', 'FF', 'CDI, 'ModbusTCP', 'ModbusSerial'");
                        break;
                }
            }
            else
            {
                 DbC.Fail(this, "unknown value for ModuleConfig DtmKind := " + dtmKind + "\nknown values are 'CommunicationDtm', 'DeviceDtm'.");
            }

            // Transfer GlobalDataset to the actual Dataset
            BasicDataObjectContainerBase fromContainer = this._ProtocolSpecific.GetDatasetContainer();
            // The handler's container treenode becomes a subnode of the module's top-level
            // treenode, which is reached by casting ModuleDataset to FDTParameterStore.
            IBasicDataObjectToplevelTreenode toTreenode = (this.ModuleDataset as FDTParameterStore).DataObjectContainer.ToplevelTreenode;
            // Decorating is switched on only for the single AddSubnode call and switched off right
            // after it.
            toTreenode.Decorating = true;
            toTreenode.AddSubnode(fromContainer.Treenode);
            toTreenode.Decorating = false;

            // Routes the state machine's release-ports request to ReleaseDynamicServicesRequest,
            // which stores the request id for the release sequence to answer.
            base.StatemachineContribution.ModuleReleasePortsRequest += new StateChangeRequestDelegate(ReleaseDynamicServicesRequest);
        }

        /// <summary>
        /// Implementation of InitializeServicesRequest service.
        /// </summary>
        protected override void InitializeServicesRequest(RequiredServices requiredServices)
        {
            // Runs on a fresh context. InitializeServicesResponse is sent by the sequence itself,
            // possibly after it has waited for the start sequence.
            Sequence_InitializeDynamicServices(null);
        }



        /// <summary> Sequence for Sequence_InitializeDynamicServices service. </summary>
        [SequenceImplementationFound]
        [SynchronousExecutionAllowed]
        private void Sequence_InitializeDynamicServices_Proxy_c855a0fe(SequenceContext context)
        {
            object[] __parameters = context.SequenceParameters;


            // CoRoutine calls this proxy on the first run and on every resumption; the Impl method
            // decides where to continue from ExecutionPosition.
            Sequence_InitializeDynamicServices_Impl_c855a0fe(context);
        }

        /// <summary>
        /// Position 0 runs the start code and position 1 is the resumption after a wait. With
        /// Configuration "always", position 0 runs the start sequence in a child context and
        /// suspends until it answers, then position 1 sends InitializeServicesResponse. Any other
        /// configuration sends the response at once.
        /// </summary>
        [SynchronousExecutionAllowed]
        private void Sequence_InitializeDynamicServices_Impl_c855a0fe(SequenceContext context)
        {
            // check for valid execution positions at runtime as  the execution may be interrupted
            if ( context.ExecutionPosition < 0 )
                throw new ExecutionNotStartedException();

            // save execution state for repetition in case of Yield statement
            context.ExecutionState = SequenceContext.SequenceExecutionState.INPROGRESS;

            // beginning of sequence
            if (context.ExecutionPosition != 1)
            {
                // Only positions 0 and 1 exist; a higher position means the sequence has already
                // finished.
                if (context.ExecutionPosition > 1)
                    throw new ExecutionFinishedException();

                // execute start code in first position
                if (this.Configuration == "always")
                {
                    this.Sequence_StartDynamicServices(new SequenceContext(context));
                    context.Yield();
                    // When this returns true the method returns, and the resumption arrives with
                    // position 1, skipping the start block.
                    if (context.WaitForResponse(1))
                        return;
                    // Reached when the child completed without suspending; execution then
                    // continues straight to the response.
                    context.BreakAfterYield = true;
                }
            }

            // response code
            this.InitializeServicesResponse();

            // set execution position to end of sequence
            context.ExecutionState = SequenceContext.SequenceExecutionState.FINISHED;
        }




        /// <summary>
        /// Creates a context when none is given, rejects a disposed one, binds the proxy to it, and
        /// runs the sequence with an empty parameter array. The other three wrappers follow the
        /// same pattern.
        /// </summary>
        private void Sequence_InitializeDynamicServices(SequenceContext context)
        {
            SequenceFunction __function = new SequenceFunction(Sequence_InitializeDynamicServices_Proxy_c855a0fe);
            if (context == null)
                context = new SequenceContext();

            if (context.IsDisposed() == true)
                throw new System.ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");

            context.ContextInformation.SequenceFunction = __function;


            object[] parameters = new object[] {};

            CoRoutine.ExecuteSequence(context, parameters);
        }

        /// <summary>
        /// The interface IAbstractService allows to request a service from other services. This method get invoked, if a service
        /// is requested. With the name of the port of the requesting service its default connection
        /// client and an typeof statement of the service the default connection client can be returned.
        /// </summary>
        /// <remarks>
        /// <b>Usage of service clients:</b>
        /// <example> 
        /// <code> 
        /// object client = this.GetServiceClient("DefaultPort", typeof(IService));
        /// this.AddObjectForDisposing(client as IDisposable);
        /// </code> 
        /// </example>
        /// </remarks>
        /// <param name="portAliasName"> Name of port of requesting service. </param>
        /// <param name="requestedService"> Type of the specific service connection client </param>
        /// <returns> Service client </returns>
        public override IAbstractClient GetServiceClient(string portAliasName, Type requestedService)
        {
            IAbstractClient client = null;
            // A data access request receives a new client each time; a base subscription request
            // receives the shared instance.
            if (requestedService == typeof(IDataAccessServer))
            {
                client = new DataAccessClient();
                // AddObjectForDisposing ignores null, so a client that does not implement
                // IDisposable, and turns null through "as", is simply not registered.
                this.AddObjectForDisposing(client as IDisposable);
            }
            else if (requestedService == typeof(IBaseSubscriptionServer))
            {
                client = this._BaseSubscriptionClient;
                this.AddObjectForDisposing(client as IDisposable);
            }
            else
            {
                // Every other service type is resolved through "DataAccessPort", whatever
                // portAliasName was passed.
                client = base.GetServiceClient("DataAccessPort", requestedService);
                this.AddObjectForDisposing(client as IDisposable);
            }
            return client;
        }

        /// <summary>
        /// Dispose all the registered objects in a certain order.
        /// </summary>
        /// <param name="disposing"> Indicates whether the NET framework is disposing </param>
        protected override void Dispose(bool disposing)
        {
            // The base is disposed first, then the registered clients in the order they were
            // added. Nulling the list makes a repeated Dispose skip the loop.
            base.Dispose(disposing);
            if( this._disposeObjects != null )
            {
                foreach (IDisposable o in this._disposeObjects)
                {
                    o.Dispose();
                }
                this._disposeObjects = null;
            }
        }

        /// <summary>
        /// Adds a service client to the list of objects to dispose at server end of life.
        /// </summary>
        /// <param name="obj"> Service client to add </param>
        protected void AddObjectForDisposing(IDisposable obj)
        {
            // Null is filtered here, so the Dispose loop can call Dispose on every entry without
            // checking.
            if (obj != null)
            {
                this._disposeObjects.Add(obj);
            }
        }

        private ArrayList _disposeObjects;

        //automatically created service
        public string Unit_Inch8
        {
            // Null when the config key is missing or its value is not a string.
            get { return this.ModuleConfig["UnitForDisplay_ft_in_8"] as string; }
        }

        //automatically created service
        public string Unit_Inch16
        {
            get { return this.ModuleConfig["UnitForDisplay_ft_in_16"] as string; }
        }




        /// <summary> Sequence for Sequence_StartDynamicServices service. </summary>
        [SequenceImplementationFound]
        [SynchronousExecutionAllowed]
        private void Sequence_StartDynamicServices_Proxy_96495d98(SequenceContext context)
        {
            object[] __parameters = context.SequenceParameters;


            Sequence_StartDynamicServices_Impl_96495d98(context);
        }

        /// <summary>
        /// Positions: 0 is the first run, 1 the resumption after waiting for a running release to
        /// close, and 2 the resumption after the base GetDynamicServices. Trace: state Closing at
        /// position 0 waits on _WaitClosing, resumes at 1 and resets the state to Closed, requests
        /// the services and suspends, then resumes at 2 and stores both services as Opened.
        /// </summary>
        [SynchronousExecutionAllowed]
        private void Sequence_StartDynamicServices_Impl_96495d98(SequenceContext context)
        {
            // declaration of temporary variables
            RequiredServices @requiredServices = default( RequiredServices );


            // check for valid execution positions at runtime as  the execution may be interrupted
            if ( context.ExecutionPosition < 0 )
                throw new ExecutionNotStartedException();

            // save execution state for repetition in case of Yield statement
            context.ExecutionState = SequenceContext.SequenceExecutionState.INPROGRESS;

            // reload parameters in case we yielded execution
            if (context.ExecutionPosition != 0)
            {
                // requiredServices is pushed before every suspension and popped on every
                // resumption, which keeps the context's object stack balanced.
                requiredServices = (RequiredServices) context.PopObject();
            }

            int position = context.ExecutionPosition;

            // Position 2 skips the request logic and goes straight to storing the result.
            if (position != 2)
            {
                if (position > 2)
                    throw new ExecutionFinishedException();

                // Starts as true so a run resumed at position 1 goes on to open; only position 0
                // consults Configuration.
                bool requestServices = true;

                if (position == 0)
                {
                    // With "never" nothing is requested, yet the sequence still finishes and still
                    // resets the release countdown.
                    requestServices = this.Configuration != "never";

                    // A start that arrives while a release is in flight has to wait for that
                    // release to end before opening again. It waits in a child context on the
                    // shared event, which is created if absent.
                    if ( requestServices && this._DynamicRequiredServicesConnected == eDynamicServicesState.Closing )
                    {
                        if ( this._WaitClosing == null )
                        {
                            _WaitClosing = new SequenceWaitEvent();
                        }

                        this._WaitClosing.Sequence_WaitOne(context.NewChild());
                        context.Yield();

                        if (context.WaitForResponse(1))
                        {
                            context.PushObject(requiredServices);
                            return;
                        }
                        context.BreakAfterYield = true;
                        // Reached without suspending, so the position is advanced by hand and the
                        // position-1 step runs next.
                        position = 1;
                    }
                }

                if (position == 1)
                {
                    // The first waiter to wake clears the event and resets the state, then opens
                    // below; later waiters of the same event find Opening or Opened and share it.
                    if (_WaitClosing != null)
                    {
                        // Only the first waiter to resume sees a non-null event, so the state
                        // reset happens once.
                        _WaitClosing = null;
                        this._DynamicRequiredServicesConnected = eDynamicServicesState.Closed;
                    }
                }

                // Only Closed starts an open. A sequence finding Opening or Opened finishes at
                // once, and HasConnection stays false until the sequence that owns the open
                // reaches position 2.
                if ( requestServices && this._DynamicRequiredServicesConnected == eDynamicServicesState.Closed )
                {
                    this._DynamicRequiredServicesConnected = eDynamicServicesState.Opening;
                    // delegate request to base class which waits for the response
                    base.Sequence_GetDynamicServices(new SequenceContext(context));
                    context.Yield();

                    // wait for the response
                    if (context.WaitForResponse(2))
                    {
                        // The stack must hold requiredServices on resumption, because the pop at
                        // the top runs for every non-zero position.
                        context.PushObject(requiredServices);
                        return;
                    }
                    context.BreakAfterYield = true;
                    // Completed without suspending, so the result is processed at once as position
                    // 2.
                    position = 2;
                }
            }

            if (position == 2)
            {
                // process result of asynchronous sequence
                requiredServices = context.ExecutionResult.Result.ToObject() as RequiredServices;
                // Both lookups use the port name and the types declared in the class attributes;
                // "as" leaves a field null if the result does not match.
                this._DataAccess = requiredServices.GetService("DataAccessPort", typeof(IDataAccessServer)) as IDataAccessServer ;
                this._BaseSubscription = requiredServices.GetService("DataAccessPort", typeof(IBaseSubscriptionServer)) as IBaseSubscriptionServer;
                this._DynamicRequiredServicesConnected = eDynamicServicesState.Opened;
            }

            // Every run resets the countdown to 15, whichever path it took. A later timed release
            // then waits for up to 15 one-second delays, unless a release-ports request arrives
            // first.
            this._DynamicRequiredServicesTimeout = 15; // in seconds

            // set execution position to end of sequence
            context.ExecutionState = SequenceContext.SequenceExecutionState.FINISHED;
        }





        internal void Sequence_StartDynamicServices(SequenceContext context)
        {
            SequenceFunction __function = new SequenceFunction(Sequence_StartDynamicServices_Proxy_96495d98);
            if (context == null)
                context = new SequenceContext();

            if (context.IsDisposed() == true)
                throw new System.ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");

            context.ContextInformation.SequenceFunction = __function;


            object[] parameters = new object[] {};

            CoRoutine.ExecuteSequence(context, parameters);
        }

        /// <summary> Sequence for Sequence_StopDynamicServices service. </summary>
        [SequenceImplementationFound]
        [SynchronousExecutionAllowed]
        private void Sequence_StopDynamicServices_Proxy_e55a4884(SequenceContext context)
        {
            object[] __parameters = context.SequenceParameters;


            Sequence_StopDynamicServices_Impl_e55a4884(context, (bool)__parameters[0]);
        }

        /// <summary>
        /// A single-step sequence. It starts the release with a null context, so the release runs
        /// as its own sequence, and this one finishes without waiting for it.
        /// </summary>
        [SynchronousExecutionAllowed]
        private void Sequence_StopDynamicServices_Impl_e55a4884(SequenceContext context, bool useTimeout)
        {
            // check for valid execution positions at runtime as  the execution may be interrupted
            if ( context.ExecutionPosition < 0 )
                throw new ExecutionNotStartedException();

            // save execution state for repetition in case of Yield statement
            context.ExecutionState = SequenceContext.SequenceExecutionState.INPROGRESS;

            // Only position 0 is valid, because this sequence never yields.
            if (context.ExecutionPosition > 0)
                throw new ExecutionFinishedException();

            this.Sequence_ReleaseDynamicServices(null, useTimeout);

            // set execution position to end of sequence
            context.ExecutionState = SequenceContext.SequenceExecutionState.FINISHED;
        }




        /// <summary>
        /// useTimeout travels as parameter 0 and is unboxed by the proxy on every run.
        /// </summary>
        internal void Sequence_StopDynamicServices(SequenceContext context, bool useTimeout)
        {
            SequenceFunction __function = new SequenceFunction(Sequence_StopDynamicServices_Proxy_e55a4884);
            if (context == null)
                context = new SequenceContext();

            if (context.IsDisposed() == true)
                throw new System.ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");

            context.ContextInformation.SequenceFunction = __function;


            object[] parameters = new object[] {useTimeout};

            CoRoutine.ExecuteSequence(context, parameters);
        }

        /// <summary> Sequence for Sequence_ReleaseDynamicServices service. </summary>
        [SequenceImplementationFound]
        [SynchronousExecutionAllowed]
        private void Sequence_ReleaseDynamicServices_Proxy_e271898c(SequenceContext context)
        {
            object[] __parameters = context.SequenceParameters;


            Sequence_ReleaseDynamicServices_Impl_e271898c(context, (bool)__parameters[0]);
        }

        /// <summary>
        /// Positions: 0 is the first run, 1 the resumption after a one-second delay, and 2 the
        /// resumption after the base release. A timed release with the countdown at 15 and no
        /// pending id delays about 15 seconds, then closes if Opened. Position 2 clears the
        /// services, sets the state Closed and wakes any start waiters, and the release-ports id is
        /// answered when one is pending and no waiters were woken.
        /// </summary>
        [SynchronousExecutionAllowed]
        private void Sequence_ReleaseDynamicServices_Impl_e271898c(SequenceContext context, bool useTimeout)
        {
            // declaration of temporary variables
            bool @isClosingQueued = default( bool );


            // check for valid execution positions at runtime as  the execution may be interrupted
            if ( context.ExecutionPosition < 0 )
                throw new ExecutionNotStartedException();

            // save execution state for repetition in case of Yield statement
            context.ExecutionState = SequenceContext.SequenceExecutionState.INPROGRESS;

            // reload parameters in case we yielded execution
            if (context.ExecutionPosition != 0)
            {
                // isClosingQueued is pushed before each suspension and popped here.
                // SequenceParameters[0] is rewritten before returning so the proxy can unbox
                // useTimeout again.
                isClosingQueued = (bool) context.PopObject();
            }

            int position = context.ExecutionPosition;

            if (position > 2)
                throw new ExecutionFinishedException();

            if (position != 2)
            {
                // either wait until timeout or wait until disposal of all published
                bool delaying = (position == 1);
                // Only the first timed release delays. An untimed release, or a timed one arriving
                // while the flag is set, goes straight to the close check.
                if (position == 0 && useTimeout && ! this._waitForTimeout)
                {
                    this._waitForTimeout = true;
                    delaying = true;
                }

                if (delaying)
                {
                    // Counts the delay that has just ended before the loop condition is checked
                    // again.
                    if (position == 1)
                        this._DynamicRequiredServicesTimeout--;

                    // Ends when the countdown reaches 0, or when ReleaseDynamicServicesRequest
                    // stores an id; it also sets the countdown to 0, so that release is not
                    // delayed further.
                    while ( this._DynamicRequiredServicesTimeout > 0 &&
                            this._releaseDynamicServicesId == CoRoutine.UndefinedRequestIdentifier)
                    {
                        // Asks the application server to resume this sequence after one second.
                        this.ApplicationServer.DelayRequest(context.RequestIdentifier, this.ModuleName, new TimeSpan(0,0,1));
                        context.Yield();

                        // wait for the response
                        if (context.WaitForResponse(1))
                        {
                            context.PushObject(isClosingQueued);
                            context.SequenceParameters[0] = useTimeout;
                            return;
                        }
                        context.BreakAfterYield = true;
                        // Same decrement as at position 1, used when the delay completed without
                        // suspending.
                        this._DynamicRequiredServicesTimeout--;
                    }
                    // Cleared before the close check, so the sequence that did the delay is the
                    // one that closes.
                    this._waitForTimeout = false;
                }


                // Reset on every pass; it becomes true only when position 2 wakes start waiters.
                isClosingQueued = false;

                // stop all connections of dependent services
                if ( this._DynamicRequiredServicesConnected == eDynamicServicesState.Opened && !this._waitForTimeout)
                {
                    // Only Opened is closed, and only when no timed delay is still counting. While
                    // a delay runs, that delaying sequence performs the close once its loop ends.
                    this._DynamicRequiredServicesConnected = eDynamicServicesState.Closing;
                    // delegate request to base class which waits for the response
                    base.Sequence_ReleaseDynamicServices(context.NewChild());
                    // The base release runs in a child context, and this sequence suspends until
                    // it answers.
                    context.Yield();

                    // wait for the response
                    if (context.WaitForResponse(2))
                    {
                        context.PushObject(isClosingQueued);
                        context.SequenceParameters[0] = useTimeout;
                        return;
                    }
                    context.BreakAfterYield = true;
                    // Completed without suspending, so the position-2 clean-up runs immediately.
                    position = 2;
                }
            }

            if (position == 2)
            {
                // Once these are null, HasConnection reports false.
                this._DataAccess = null;
                this._BaseSubscription = null;

                // remember state of close request because of timeout
                this._DynamicRequiredServicesConnected = eDynamicServicesState.Closed;

                // Waking start sequences marks isClosingQueued, and the pending release-ports id
                // is then left unanswered in this pass.
                if (this._WaitClosing != null)
                {
                    isClosingQueued = true;
                    this._WaitClosing.ContinueWaitingSequences();
                }
            }


            // close session if all services have been released
            if (this._DynamicRequiredServicesConnected == eDynamicServicesState.Closed &&
               !isClosingQueued &&
               this._releaseDynamicServicesId != CoRoutine.UndefinedRequestIdentifier)
            {
                // Answers the stored release-ports request with success and clears the id, so it
                // is answered only once. If the state was already Closed, an untimed release
                // reaches this at position 0 without calling the base release.
                this.StatemachineContribution.ModuleReleasePortsResponse(this._releaseDynamicServicesId, CoDIAException.Success);
                this._releaseDynamicServicesId = CoRoutine.UndefinedRequestIdentifier;
            }

            // set execution position to end of sequence
            context.ExecutionState = SequenceContext.SequenceExecutionState.FINISHED;
        }




        private void Sequence_ReleaseDynamicServices(SequenceContext context, bool useTimeout)
        {
            SequenceFunction __function = new SequenceFunction(Sequence_ReleaseDynamicServices_Proxy_e271898c);
            if (context == null)
                context = new SequenceContext();

            if (context.IsDisposed() == true)
                throw new System.ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");

            context.ContextInformation.SequenceFunction = __function;


            object[] parameters = new object[] {useTimeout};

            CoRoutine.ExecuteSequence(context, parameters);
        }

        /// <summary>
        /// Zeroing the countdown makes this release skip the delay and ends any running timed delay
        /// at its next check. The stop runs without a timeout, and the stored id is answered by
        /// whichever release sequence finishes the close.
        /// </summary>
        private void ReleaseDynamicServicesRequest(int id)
        {
            this._releaseDynamicServicesId = id;
            this._DynamicRequiredServicesTimeout = 0; // wait for Dispsoal of published services only.

            // wait for sigal that closing of publishedports is done
            this.Sequence_StopDynamicServices(null, false);
        }
 

        #region BusParameterPort Support

        internal void AddPort(BusParameterPort port)
        {
            // ArrayList.Add accepts duplicates, and Remove takes out only the first matching
            // entry; removing an absent port does nothing.
            this._BusParameterPorts.Add(port);
        }

        internal void RemovePort(BusParameterPort port)
        {
            this._BusParameterPorts.Remove(port);
        }
        #endregion
    }
}
