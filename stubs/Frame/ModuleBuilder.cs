// Stand-in for the framework's module builder: it creates each DTM module from its main port class, the
// [Dataset] class and the [PortDefinition] classes of the main port's assembly, gives the module its settings
// (ModuleConfig) and dataset, binds every required service by reading the ports' attributes
// ([RequiredService], [OptionallyRequiredService], [DynamicRequiredService] against [PortDefinition] and
// [ProvidedService]), and runs the life cycle in the framework's order: Initialize, GetServiceClient,
// InitializeServicesRequest, port activation; deactivation and Dispose at the end.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CoDIA.Extension.Frameworks.DeviceApplicationModules.BaseModules.ProtocolSpecific.CIP;
using CoDIA.Frameworks.DeviceApplicationModules.BasicBaseModules;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces.Attributes;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Services.AbstractService;

namespace FdtFrame
{
    /// <summary>
    /// One required service of a port, as its attribute names it.
    /// </summary>
    public class ServiceRequirement
    {
        public AbstractPort Port;
        public string ModuleType;
        public string PortName;
        public string Alias;
        public Type Service;
        public bool Dynamic;
    }

    /// <summary>
    /// Binds a requirement that no DTM module provides: returns the server for the client and
    /// names the provider.
    /// </summary>
    public delegate object OutsideServiceResolver(ServiceRequirement requirement, IAbstractClient client, out string provider);

    public class ModuleBuilder
    {
        private readonly Frame _frame;
        private readonly OutsideServiceResolver _outside;
        private readonly Func<string, string, KeyValuePair<string, string>> _redirect;
        private readonly List<DeviceApplicationModule> _modules = new List<DeviceApplicationModule>();
        private readonly Dictionary<AbstractPort, RequiredServices> _services = new Dictionary<AbstractPort, RequiredServices>();
        private readonly Dictionary<AbstractPort, List<SequenceContext>> _activations = new Dictionary<AbstractPort, List<SequenceContext>>();
        private readonly HashSet<AbstractPort> _failedStarts = new HashSet<AbstractPort>();
        private readonly Dictionary<DeviceApplicationModule, HashSet<DeviceApplicationModule>> _providers = new Dictionary<DeviceApplicationModule, HashSet<DeviceApplicationModule>>();

        /// <param name="redirect">maps a required (module type, port) to the one the frame binds instead</param>
        /// <param name="outside">binds what no DTM module provides (frame services, parent channel, gateway)</param>
        public ModuleBuilder(Frame frame, Func<string, string, KeyValuePair<string, string>> redirect, OutsideServiceResolver outside)
        {
            _frame = frame;
            _redirect = redirect;
            _outside = outside;
        }

        public IList<DeviceApplicationModule> Modules
        {
            get { return _modules.AsReadOnly(); }
        }

        public DeviceApplicationModule this[string moduleType]
        {
            get { return _modules.FirstOrDefault(m => m.ModuleType == moduleType); }
        }

        #region creation

        /// <summary>
        /// Creates a module of this type from its main port class: the dataset is the [Dataset]
        /// class and the dynamic ports are the [PortDefinition] classes of the main port's assembly.
        /// </summary>
        public DeviceApplicationModule Create(string moduleType, Type mainPortType, IEnumerable<KeyValuePair<string, string>> settings, CoDIA.Services.Infrastructure.ApplicationService.IApplicationServer applicationServer)
        {
            DeviceApplicationModule module = new DeviceApplicationModule(moduleType, moduleType);
            foreach (KeyValuePair<string, string> setting in settings)
            {
                module.ModuleConfig[setting.Key] = setting.Value;
            }
            module.ApplicationServer = applicationServer;
            Type[] types = mainPortType.Assembly.GetTypes();
            Type datasetType = types.FirstOrDefault(t => !t.IsAbstract && t.IsDefined(typeof(DatasetAttribute), false));
            if (datasetType != null)
            {
                module.ModuleDataset = Activator.CreateInstance(datasetType);
            }
            module.AddPort((AbstractPort)Activator.CreateInstance(mainPortType));
            foreach (Type portType in types.Where(t => !t.IsAbstract && typeof(DynamicPortBase).IsAssignableFrom(t) && t.IsDefined(typeof(PortDefinitionAttribute), false)))
            {
                module.AddPort((AbstractPort)Activator.CreateInstance(portType));
            }
            module.DynamicServicesProvider = ProvideDynamicServices;
            module.DynamicServicesReleaser = main => _frame.Print("release dynamic services of {0}", Name(main));
            _modules.Add(module);
            _frame.Print("module {0}: main port {1}, ports {2}, dataset {3}", moduleType, mainPortType.Name,
                string.Join(", ", module.Ports.Where(p => p != module.MainPort).Select(p => p.GetType().Name)),
                module.ModuleDataset == null ? "-" : module.ModuleDataset.GetType().Name);
            return module;
        }

        #endregion

        #region binding

        public static string Name(AbstractPort port)
        {
            return port.Module.ModuleType + "/" + port.GetType().Name;
        }

        /// <summary>
        /// The port of a module type with this [PortDefinition] port name, or null.
        /// </summary>
        public AbstractPort FindPort(string moduleType, string portName)
        {
            DeviceApplicationModule module = this[moduleType];
            if (module == null)
            {
                return null;
            }
            return module.Ports.FirstOrDefault(p =>
            {
                PortDefinitionAttribute definition = p.GetType().GetCustomAttribute<PortDefinitionAttribute>(false);
                return definition != null && definition.PortName == portName;
            });
        }

        /// <summary>
        /// The port's server for a service it provides ([ProvidedService]), bound to client: calls the
        /// port's public GetService(client interface).
        /// </summary>
        public static object Connect(AbstractPort provider, Type serviceType, object client)
        {
            ProvidedServiceAttribute provided = provider.GetType().GetCustomAttributes<ProvidedServiceAttribute>(false)
                .FirstOrDefault(a => a.ServerInterface == serviceType);
            if (provided == null)
            {
                throw new InvalidOperationException(provider.GetType().Name + " provides no " + serviceType.Name);
            }
            if (!provided.ClientInterface.IsInstanceOfType(client))
            {
                throw new InvalidOperationException("the client " + (client == null ? "null" : client.GetType().Name) + " is no " + provided.ClientInterface.Name);
            }
            MethodInfo getService = provider.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == "GetService" && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == provided.ClientInterface);
            if (getService == null)
            {
                throw new InvalidOperationException(provider.GetType().Name + " has no GetService(" + provided.ClientInterface.Name + ")");
            }
            try
            {
                return getService.Invoke(provider, new object[] { client });
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        private static IEnumerable<ServiceRequirement> Requirements(AbstractPort port)
        {
            Type type = port.GetType();
            IEnumerable<ServiceRequirementAttribute> attributes = type.GetCustomAttributes<RequiredServiceAttribute>(false)
                .Concat<ServiceRequirementAttribute>(type.GetCustomAttributes<OptionallyRequiredServiceAttribute>(false));
            foreach (ServiceRequirementAttribute a in attributes)
            {
                yield return new ServiceRequirement { Port = port, ModuleType = a.ModuleType, PortName = a.PortName, Alias = a.PortAlias, Service = a.ServiceInterface };
            }
        }

        /// <summary>
        /// Binds one requirement: GetServiceClient of the requiring port, then the provider's server
        /// for that client.
        /// </summary>
        private object Bind(ServiceRequirement requirement)
        {
            IAbstractClient client = requirement.Port.GetServiceClient(requirement.Alias, requirement.Service);
            KeyValuePair<string, string> target = _redirect(requirement.ModuleType, requirement.PortName);
            AbstractPort provider = FindPort(target.Key, target.Value);
            object server;
            string providerName;
            if (provider != null)
            {
                server = Connect(provider, requirement.Service, client);
                providerName = Name(provider);
                if (!requirement.Dynamic && provider.Module != requirement.Port.Module)
                {
                    ProvidersOf(requirement.Port.Module).Add(provider.Module);
                }
            }
            else
            {
                server = _outside(requirement, client, out providerName);
            }
            _frame.Print("  bind {0}{1} {2} ({3}) -> {4}", Name(requirement.Port), requirement.Dynamic ? " (dynamic)" : string.Empty,
                requirement.Alias, requirement.Service.Name, server == null ? "nothing" : providerName);
            return server;
        }

        private RequiredServices ProvideDynamicServices(MainPortBase main, DynamicRequiredServiceAttribute[] attributes)
        {
            RequiredServices services = new RequiredServices();
            foreach (DynamicRequiredServiceAttribute a in attributes)
            {
                services.Add(a.PortAlias, a.ServiceInterface, Bind(new ServiceRequirement
                {
                    Port = main, ModuleType = a.ModuleType, PortName = a.PortName, Alias = a.PortAlias, Service = a.ServiceInterface, Dynamic = true
                }));
            }
            return services;
        }

        #endregion

        #region life cycle

        private IEnumerable<AbstractPort> AllPorts()
        {
            // main port first, then the dynamic ports, module by module
            return _modules.SelectMany(m => m.Ports.OrderBy(p => p == m.MainPort ? 0 : 1));
        }

        private bool Step(AbstractPort port, string step, Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception e)
            {
                _frame.PrintError(Name(port) + " " + step, e);
                return false;
            }
        }

        /// <summary>
        /// Initialize() of every port; a port whose Initialize fails goes no further in its start.
        /// </summary>
        public void Initialize()
        {
            foreach (AbstractPort port in AllPorts().ToList())
            {
                if (!Step(port, "Initialize", port.HostInitialize))
                {
                    _failedStarts.Add(port);
                }
            }
        }

        /// <summary>
        /// Binds the required services of every port (GetServiceClient, provider's GetService).
        /// </summary>
        public void BindServices()
        {
            foreach (AbstractPort port in AllPorts().ToList())
            {
                RequiredServices services = new RequiredServices();
                foreach (ServiceRequirement requirement in Requirements(port))
                {
                    Step(port, "binding " + requirement.Alias, () => services.Add(requirement.Alias, requirement.Service, Bind(requirement)));
                }
                _services[port] = services;
            }
        }

        private HashSet<DeviceApplicationModule> ProvidersOf(DeviceApplicationModule module)
        {
            HashSet<DeviceApplicationModule> providers;
            if (!_providers.TryGetValue(module, out providers))
            {
                providers = new HashSet<DeviceApplicationModule>();
                _providers.Add(module, providers);
            }
            return providers;
        }

        /// <summary>
        /// The modules in start order, each one after the modules whose ports it is bound to (a module
        /// may use its services, e.g. register with its transaction manager, in InitializeServicesRequest).
        /// </summary>
        private List<DeviceApplicationModule> ProvidersFirst()
        {
            List<DeviceApplicationModule> order = new List<DeviceApplicationModule>();
            HashSet<DeviceApplicationModule> visiting = new HashSet<DeviceApplicationModule>();
            Action<DeviceApplicationModule> visit = null;
            visit = module =>
            {
                if (order.Contains(module) || !visiting.Add(module))
                {
                    return;
                }
                foreach (DeviceApplicationModule provider in _modules.Where(ProvidersOf(module).Contains))
                {
                    visit(provider);
                }
                order.Add(module);
            };
            _modules.ForEach(visit);
            return order;
        }

        /// <summary>
        /// InitializeServicesRequest of every port with its bound services, providers' modules first.
        /// </summary>
        public void InitializeServices()
        {
            foreach (AbstractPort port in ProvidersFirst().SelectMany(m => m.Ports.OrderBy(p => p == m.MainPort ? 0 : 1)).Where(p => !_failedStarts.Contains(p)).ToList())
            {
                RequiredServices services;
                _services.TryGetValue(port, out services);
                Step(port, "InitializeServicesRequest", () => port.HostInitializeServices(services ?? new RequiredServices()));
            }
        }

        /// <summary>
        /// Activates the modules: the device model's main port activates the module and its offline
        /// services (hooks that need not finish the context they get), every dynamic port runs its
        /// activation sequence, which must finish.
        /// </summary>
        public void Activate()
        {
            foreach (AbstractPort port in AllPorts().ToList())
            {
                List<SequenceContext> contexts = new List<SequenceContext>();
                EthernetIPDeviceModelStaticMainPortBase deviceModel = port as EthernetIPDeviceModelStaticMainPortBase;
                DynamicPortBase dynamicPort = port as DynamicPortBase;
                bool started = true;
                if (deviceModel != null)
                {
                    started = Step(port, "ActivateModule", () => deviceModel.HostActivateModule(new SequenceContext()))
                        && Step(port, "ActivateOfflineServices", () => deviceModel.HostActivateOfflineServices(new SequenceContext()));
                }
                else if (dynamicPort != null)
                {
                    SequenceContext context = new SequenceContext();
                    contexts.Add(context);
                    started = Step(port, "ActivatePort", () => dynamicPort.HostActivatePort(context));
                }
                if (started)
                {
                    _activations[port] = contexts;
                }
            }
        }

        /// <summary>
        /// True when the port has reported InitializeServicesResponse.
        /// </summary>
        public bool IsInitialized(AbstractPort port)
        {
            return port.IsServicesInitialized;
        }

        /// <summary>
        /// True when the port's activation went through (its activation sequence has finished).
        /// </summary>
        public bool IsActive(AbstractPort port)
        {
            List<SequenceContext> contexts;
            return _activations.TryGetValue(port, out contexts) && contexts.All(c => c.IsDisposed());
        }

        /// <summary>
        /// Deactivates the modules in reverse order: dynamic ports first, then the device model's
        /// offline services and module.
        /// </summary>
        public void Deactivate()
        {
            foreach (AbstractPort port in AllPorts().Reverse().ToList())
            {
                EthernetIPDeviceModelStaticMainPortBase deviceModel = port as EthernetIPDeviceModelStaticMainPortBase;
                DynamicPortBase dynamicPort = port as DynamicPortBase;
                if (deviceModel != null)
                {
                    Step(port, "DeactivateOfflineServices", () => deviceModel.HostDeactivateOfflineServices(new SequenceContext()));
                    Step(port, "DeactivateModule", () => deviceModel.HostDeactivateModule(new SequenceContext()));
                }
                else if (dynamicPort != null)
                {
                    Step(port, "DeactivatePort", () => dynamicPort.HostDeactivatePort(new SequenceContext()));
                }
                _activations.Remove(port);
            }
        }

        /// <summary>
        /// Disposes every port in reverse order.
        /// </summary>
        public void Dispose()
        {
            foreach (AbstractPort port in AllPorts().Reverse().ToList())
            {
                Step(port, "Dispose", port.Dispose);
            }
        }

        #endregion
    }
}
