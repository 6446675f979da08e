using System;

using CoDIA.Extension.Frameworks.DeviceApplicationModules.BaseModules;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces.Attributes;
using CoDIA.Infrastructure.DesignByContract;

using CoDIA.Services.Application.DataAccess.BaseSubscriptionService;
using CoDIA.Services.Application.DataAccess.DataAccessService;

namespace ZenbeFen.Components.CoDIAbased.FDTParameterAdapter
{
    /// <summary>
    /// Port PORT_BUSPARAMETER. It serves the bus parameters of the module dataset ("BusParameters.*",
    /// e.g. "BusParameters.Tag", "BusParameters.CIPPath", "BusParameters.SerialNumber") through data
    /// access and subscription to the modules that require it (the device model and the CIP based
    /// adapter mirror them). The port registers itself at the main port while it lives.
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
        /// The main port of the module, which runs the protocol plugin.
        /// </summary>
        internal FDTParameterAdapter Main
        {
            get { return this._Main; }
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
