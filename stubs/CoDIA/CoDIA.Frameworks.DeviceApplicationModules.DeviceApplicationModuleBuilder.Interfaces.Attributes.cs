// Stand-in for the CoDIA framework: CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces.Attributes (members the parts call).
using System;

namespace CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces.Attributes
{
    /// <summary>
    /// Marks the static main port class of a module.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class StaticMainPortAttribute : Attribute
    {
        public StaticMainPortAttribute()
        {
        }
    }

    /// <summary>
    /// Marks the dataset class of a module.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class DatasetAttribute : Attribute
    {
        public DatasetAttribute()
        {
        }
    }

    /// <summary>
    /// Marks a dynamic port class: the port name other modules require it by.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class PortDefinitionAttribute : Attribute
    {
        public PortDefinitionAttribute(string portName, string portClassName)
        {
            PortName = portName;
        }

        public string PortName
        {
            get; private set;
        }
    }

    /// <summary>
    /// A service the port provides: the host calls the port's public GetService(client) with a
    /// client of type ClientInterface and hands the returned server (ServerInterface) to the
    /// requiring port.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class ProvidedServiceAttribute : Attribute
    {
        public ProvidedServiceAttribute(Type serverInterface, Type clientInterface)
        {
            ServerInterface = serverInterface;
            ClientInterface = clientInterface;
        }

        public Type ServerInterface
        {
            get; private set;
        }

        public Type ClientInterface
        {
            get; private set;
        }
    }

    /// <summary>
    /// What a required service attribute names: port PortName of a module of type ModuleType,
    /// known to the requiring port as PortAlias, with the service interface.
    /// </summary>
    public abstract class ServiceRequirementAttribute : Attribute
    {
        protected ServiceRequirementAttribute(string moduleType, string portName, string portAlias, Type serviceInterface)
        {
            ModuleType = moduleType;
            PortName = portName;
            PortAlias = portAlias;
            ServiceInterface = serviceInterface;
        }

        public string ModuleType
        {
            get; private set;
        }

        public string PortName
        {
            get; private set;
        }

        public string PortAlias
        {
            get; private set;
        }

        public Type ServiceInterface
        {
            get; private set;
        }
    }

    /// <summary>
    /// A service the port requires: from port PortName of a module of type ModuleType, known to
    /// the port as PortAlias.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class RequiredServiceAttribute : ServiceRequirementAttribute
    {
        public RequiredServiceAttribute(string moduleType, string portName, string portAlias, Type serviceInterface)
            : base(moduleType, portName, portAlias, serviceInterface)
        {
        }
    }

    /// <summary>
    /// A required service that may be missing.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class OptionallyRequiredServiceAttribute : ServiceRequirementAttribute
    {
        public OptionallyRequiredServiceAttribute(string moduleType, string portName, string portAlias, Type serviceInterface)
            : base(moduleType, portName, portAlias, serviceInterface)
        {
        }

        public OptionallyRequiredServiceAttribute(string portAlias, Type serviceInterface)
            : this(null, null, portAlias, serviceInterface)
        {
        }
    }

    /// <summary>
    /// A service the main port requests at run time (Sequence_GetDynamicServices) and releases
    /// again (Sequence_ReleaseDynamicServices).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class DynamicRequiredServiceAttribute : ServiceRequirementAttribute
    {
        public DynamicRequiredServiceAttribute(string moduleType, string portName, string portAlias, Type serviceInterface)
            : base(moduleType, portName, portAlias, serviceInterface)
        {
        }
    }
}
