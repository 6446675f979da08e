// Stand-in for the CoDIA framework: CoDIA.Frameworks.DeviceApplicationModules.BasicBaseModules (members the parts call).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces.Attributes;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.AsynchronousExecution.Implementation;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Infrastructure.Localization;
using CoDIA.Infrastructure.Logging;
using CoDIA.Services.AbstractService;
using CoDIA.Services.Infrastructure.ApplicationService;

namespace CoDIA.Frameworks.DeviceApplicationModules.BasicBaseModules
{
    /// <summary>
    /// One module instance as the host builds it: its name and type, its settings (ModuleConfig),
    /// its dataset, the application server, and its ports (one main port, dynamic ports).
    /// The host creates the ports, adds them here, and then runs their life cycle through the
    /// ports' public Host... methods.
    /// </summary>
    public class DeviceApplicationModule
    {
        private readonly List<AbstractPort> _ports = new List<AbstractPort>();
        private readonly Hashtable _moduleConfig = new Hashtable();
        private readonly ModuleStatemachineContribution _statemachineContribution = new ModuleStatemachineContribution();

        public DeviceApplicationModule(string moduleName, string moduleType)
        {
            ModuleName = moduleName;
            ModuleType = moduleType;
            ResourceManager = new DefaultResourceManager();
        }

        public string ModuleName
        {
            get; set;
        }

        public string ModuleType
        {
            get; set;
        }

        /// <summary>
        /// Module settings: name to string value.
        /// </summary>
        public Hashtable ModuleConfig
        {
            get { return _moduleConfig; }
        }

        /// <summary>
        /// The module's dataset (an instance of its [Dataset] class).
        /// </summary>
        public object ModuleDataset
        {
            get; set;
        }

        public IApplicationServer ApplicationServer
        {
            get; set;
        }

        public IResourceManager ResourceManager
        {
            get; set;
        }

        public ModuleStatemachineContribution StatemachineContribution
        {
            get { return _statemachineContribution; }
        }

        public MainPortBase MainPort
        {
            get; private set;
        }

        public IList<AbstractPort> Ports
        {
            get { return _ports.AsReadOnly(); }
        }

        /// <summary>
        /// Answers Sequence_GetDynamicServices of the main port: the servers for the main port's
        /// [DynamicRequiredService] attributes (null: the request fails with an empty set).
        /// </summary>
        public Func<MainPortBase, DynamicRequiredServiceAttribute[], RequiredServices> DynamicServicesProvider
        {
            get; set;
        }

        /// <summary>
        /// Called by Sequence_ReleaseDynamicServices of the main port (may be null).
        /// </summary>
        public Action<MainPortBase> DynamicServicesReleaser
        {
            get; set;
        }

        /// <summary>
        /// Adds a port to the module; a MainPortBase becomes the module's main port.
        /// </summary>
        public void AddPort(AbstractPort port)
        {
            if (port.ModuleOrNull != null && port.ModuleOrNull != this)
            {
                port.ModuleOrNull.RemovePort(port);
            }
            if (!_ports.Contains(port))
            {
                _ports.Add(port);
            }
            port.Module = this;
            MainPortBase mainPort = port as MainPortBase;
            if (mainPort != null)
            {
                MainPort = mainPort;
                if (ModuleDataset == null && mainPort.DefaultDataset != null)
                {
                    ModuleDataset = mainPort.DefaultDataset;
                }
            }
        }

        public void RemovePort(AbstractPort port)
        {
            _ports.Remove(port);
            if (port == MainPort)
            {
                MainPort = null;
            }
            if (port.ModuleOrNull == this)
            {
                port.Module = null;
            }
        }
    }

    /// <summary>
    /// Module state machine hooks: the host raises the release-ports request; the module answers
    /// with ModuleReleasePortsResponse (also delivered to a sequence with that request id).
    /// </summary>
    public class ModuleStatemachineContribution
    {
        public event StateChangeRequestDelegate ModuleReleasePortsRequest;

        /// <summary>
        /// Raised when the module answers a release-ports request.
        /// </summary>
        public event Action<int, CoDIAException> ModuleReleasePortsResponded;

        /// <summary>
        /// Host side: asks the module to release its ports.
        /// </summary>
        public void RequestModuleReleasePorts(int requestId)
        {
            StateChangeRequestDelegate handler = ModuleReleasePortsRequest;
            if (handler != null)
            {
                handler(requestId);
            }
            else
            {
                ModuleReleasePortsResponse(requestId, CoDIAException.Success);
            }
        }

        public void ModuleReleasePortsResponse(int requestId, CoDIAException result)
        {
            Log.Debug(this, "ModuleReleasePortsResponse " + requestId + ": " + (result == null ? "Success" : result.ToString()));
            Action<int, CoDIAException> handler = ModuleReleasePortsResponded;
            if (handler != null)
            {
                handler(requestId, result);
            }
            CoRoutine.ContinueSequence(requestId, result ?? CoDIAException.Success);
        }
    }

    /// <summary>
    /// Base of all ports. Life cycle run by the host: constructor, HostInitialize (Initialize),
    /// GetServiceClient for every required service, HostInitializeServices
    /// (InitializeServicesRequest, which must end with InitializeServicesResponse), activation,
    /// deactivation, Dispose.
    /// </summary>
    public abstract class AbstractPort : IDisposable
    {
        private DeviceApplicationModule _module;
        private RequiredServices _requiredServices = new RequiredServices();

        protected AbstractPort()
        {
        }

        /// <summary>
        /// Raised when the port reports InitializeServicesResponse.
        /// </summary>
        public event EventHandler ServicesInitialized;

        /// <summary>
        /// The module the port belongs to (a module of its own is created on first use when the
        /// host set none).
        /// </summary>
        public DeviceApplicationModule Module
        {
            get
            {
                if (_module == null)
                {
                    new DeviceApplicationModule(GetType().Name, null).AddPort(this);
                }
                return _module;
            }
            internal set { _module = value; }
        }

        internal DeviceApplicationModule ModuleOrNull
        {
            get { return _module; }
        }

        public object ModuleDataset
        {
            get { return Module.ModuleDataset; }
        }

        /// <summary>
        /// The services bound for this port (set by HostInitializeServices).
        /// </summary>
        public RequiredServices RequiredServices
        {
            get { return _requiredServices; }
        }

        public bool IsServicesInitialized
        {
            get; private set;
        }

        public bool IsDisposed
        {
            get; private set;
        }

        protected virtual void Initialize()
        {
        }

        protected virtual void InitializeServicesRequest(RequiredServices requiredServices)
        {
            InitializeServicesResponse();
        }

        /// <summary>
        /// Reports that the port has taken its required services.
        /// </summary>
        protected void InitializeServicesResponse()
        {
            IsServicesInitialized = true;
            OnInitializeServicesResponse();
            EventHandler handler = ServicesInitialized;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        internal virtual void OnInitializeServicesResponse()
        {
        }

        /// <summary>
        /// The client object this port uses for the required service (null when it has none).
        /// </summary>
        public virtual IAbstractClient GetServiceClient(string portAliasName, Type requestedService)
        {
            return null;
        }

        protected virtual void Dispose(bool disposing)
        {
            IsDisposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Host entry point: Initialize().
        /// </summary>
        public void HostInitialize()
        {
            Initialize();
        }

        /// <summary>
        /// Host entry point: InitializeServicesRequest(requiredServices).
        /// </summary>
        public void HostInitializeServices(RequiredServices requiredServices)
        {
            _requiredServices = requiredServices ?? new RequiredServices();
            InitializeServicesRequest(_requiredServices);
        }

        /// <summary>
        /// Runs a one-step sequence on context that finishes with Success (the framework's default
        /// for activation hooks).
        /// </summary>
        protected static void FinishTrivially(SequenceContext context)
        {
            if (context == null)
            {
                context = new SequenceContext();
            }
            if (context.IsDisposed())
            {
                throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed.");
            }
            context.ContextInformation.SequenceFunction = new SequenceFunction(FinishTrivially_Impl);
            CoRoutine.ExecuteSequence(context, new object[0]);
        }

        private static void FinishTrivially_Impl(SequenceContext context)
        {
            if (context.ExecutionPosition > 0)
            {
                throw new ExecutionFinishedException();
            }
            context.SetSequenceResult(CoDIAException.Success);
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }
    }

    /// <summary>
    /// Base of a module's static main port: module settings, dataset, application server,
    /// dynamic services.
    /// </summary>
    public abstract class MainPortBase : AbstractPort
    {
        protected MainPortBase()
        {
        }

        /// <summary>
        /// A dataset the main port brings along; the module uses it when the host set none.
        /// </summary>
        internal object DefaultDataset
        {
            get; set;
        }

        /// <summary>
        /// Module settings (name to string value); a missing name gives null.
        /// </summary>
        public Hashtable ModuleConfig
        {
            get { return Module.ModuleConfig; }
        }

        public string ModuleName
        {
            get { return Module.ModuleName; }
        }

        public IApplicationServer ApplicationServer
        {
            get { return Module.ApplicationServer; }
        }

        public IResourceManager ResourceManager
        {
            get { return Module.ResourceManager; }
        }

        public ModuleStatemachineContribution StatemachineContribution
        {
            get { return Module.StatemachineContribution; }
        }

        /// <summary>
        /// The setting as text, or null when it is missing.
        /// </summary>
        public string GetConfigAttribute(string name)
        {
            object value = ModuleConfig[name];
            return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The setting as a number (invariant culture). Throws FormatException when it is
        /// missing or no number.
        /// </summary>
        public double GetDoubleConfigAttribute(string name)
        {
            string value = GetConfigAttribute(name);
            if (value == null)
            {
                throw new FormatException("Module attribute '" + name + "' is not defined");
            }
            return double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Requests the services of this class's [DynamicRequiredService] attributes from the
        /// host; the context finishes with (code, RequiredServices).
        /// </summary>
        protected void Sequence_GetDynamicServices(SequenceContext context)
        {
            if (context == null)
            {
                context = new SequenceContext();
            }
            context.ContextInformation.SequenceFunction = new SequenceFunction(Sequence_GetDynamicServices_Impl);
            CoRoutine.ExecuteSequence(context, new object[0]);
        }

        private void Sequence_GetDynamicServices_Impl(SequenceContext context)
        {
            if (context.ExecutionPosition > 0)
            {
                throw new ExecutionFinishedException();
            }
            DynamicRequiredServiceAttribute[] attributes = (DynamicRequiredServiceAttribute[])GetType().GetCustomAttributes(typeof(DynamicRequiredServiceAttribute), true);
            Func<MainPortBase, DynamicRequiredServiceAttribute[], RequiredServices> provider = Module.DynamicServicesProvider;
            if (provider == null)
            {
                Log.Error(this, "no dynamic services provider set by the host");
                context.SetSequenceResult(new CoDIAException("Dynamic services are not available"), new RequiredServices());
            }
            else
            {
                RequiredServices services = provider(this, attributes) ?? new RequiredServices();
                context.SetSequenceResult(CoDIAException.Success, services);
            }
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }

        /// <summary>
        /// Releases the dynamic services at the host; the context finishes with Success.
        /// </summary>
        protected void Sequence_ReleaseDynamicServices(SequenceContext context)
        {
            if (context == null)
            {
                context = new SequenceContext();
            }
            context.ContextInformation.SequenceFunction = new SequenceFunction(Sequence_ReleaseDynamicServices_Impl);
            CoRoutine.ExecuteSequence(context, new object[0]);
        }

        private void Sequence_ReleaseDynamicServices_Impl(SequenceContext context)
        {
            if (context.ExecutionPosition > 0)
            {
                throw new ExecutionFinishedException();
            }
            Action<MainPortBase> releaser = Module.DynamicServicesReleaser;
            if (releaser != null)
            {
                releaser(this);
            }
            context.SetSequenceResult(CoDIAException.Success);
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }
    }

    /// <summary>
    /// Base of a module's dynamic ports.
    /// </summary>
    public abstract class DynamicPortBase : AbstractPort
    {
        protected DynamicPortBase(bool portFlag)
        {
        }

        /// <summary>
        /// The main port of the module.
        /// </summary>
        public MainPortBase MainPort
        {
            get { return Module.MainPort; }
        }

        /// <summary>
        /// Activates the port; the default finishes the context with Success.
        /// </summary>
        protected virtual void Sequence_ActivatePort(SequenceContext context)
        {
            FinishTrivially(context);
        }

        /// <summary>
        /// Deactivates the port; the default finishes the context with Success.
        /// </summary>
        protected virtual void Sequence_DeactivatePort(SequenceContext context)
        {
            FinishTrivially(context);
        }

        /// <summary>
        /// Host entry point: Sequence_ActivatePort(context) (null: a new context).
        /// </summary>
        public void HostActivatePort(SequenceContext context)
        {
            Sequence_ActivatePort(context);
        }

        /// <summary>
        /// Host entry point: Sequence_DeactivatePort(context) (null: a new context).
        /// </summary>
        public void HostDeactivatePort(SequenceContext context)
        {
            Sequence_DeactivatePort(context);
        }
    }
}
