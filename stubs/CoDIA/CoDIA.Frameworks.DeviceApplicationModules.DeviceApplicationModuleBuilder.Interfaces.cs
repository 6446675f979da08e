// Stand-in for the CoDIA framework: CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces (members the parts call).
using System;
using System.Collections.Generic;

namespace CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces
{
    /// <summary>
    /// A module state change request of the host (e.g. release ports), with the request id the
    /// answer must carry.
    /// </summary>
    public delegate void StateChangeRequestDelegate(int requestId);

    /// <summary>
    /// The servers bound to a port's required services, by port alias and service interface.
    /// The host fills it (Add) and hands it to InitializeServicesRequest.
    /// </summary>
    public class RequiredServices
    {
        private readonly Dictionary<string, object> _services = new Dictionary<string, object>();

        public RequiredServices()
        {
        }

        /// <summary>
        /// Binds server as the service of type serviceType under portAlias.
        /// </summary>
        public void Add(string portAlias, Type serviceType, object server)
        {
            _services[Key(portAlias, serviceType)] = server;
        }

        /// <summary>
        /// The server bound under portAlias for serviceType, or null when there is none.
        /// </summary>
        public object GetService(string portAlias, Type serviceType)
        {
            object server;
            return _services.TryGetValue(Key(portAlias, serviceType), out server) ? server : null;
        }

        /// <summary>
        /// As GetService(portAlias, serviceType); optional services may be missing (null).
        /// </summary>
        public object GetService(string portAlias, Type serviceType, bool optional)
        {
            object server = GetService(portAlias, serviceType);
            if (server == null && !optional)
            {
                CoDIA.Infrastructure.Logging.Log.Error(this, "required service not bound: " + portAlias + " / " + (serviceType == null ? "?" : serviceType.Name));
            }
            return server;
        }

        private static string Key(string portAlias, Type serviceType)
        {
            return (portAlias ?? string.Empty) + "|" + (serviceType == null ? string.Empty : serviceType.FullName);
        }
    }
}
