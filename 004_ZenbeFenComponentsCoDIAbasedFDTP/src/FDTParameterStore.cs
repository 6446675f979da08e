using CoDIA.Extension.Frameworks.DataObjects.Framework;
using CoDIA.Extension.Frameworks.DeviceApplicationModules.BaseModules;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces.Attributes;

namespace ZenbeFen.Components.CoDIAbased.FDTParameterAdapter
{
    /// <summary>
    /// Dataset of the module. Its container starts empty; FDTParameterAdapter.Initialize attaches
    /// the dataset subtree of the protocol plugin ("BusParameters") to the top-level node, so the
    /// bus parameters are found under paths like "BusParameters.Tag".
    /// </summary>
    [DatasetAttribute]
    public class FDTParameterStore : DataObjectContainerDatasetBase
    {
        public FDTParameterStore()
            : base(new DataObjectContainerBase(), 0)
        {
        }
    }
}
