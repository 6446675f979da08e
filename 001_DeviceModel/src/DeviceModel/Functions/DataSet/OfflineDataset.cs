using CoDIA.Extension.Frameworks.DataObjects.Attributes;
using CoDIA.Extension.Frameworks.DataObjects.DataObjects.Framework;
using CoDIA.Extension.Frameworks.DataObjects.Framework;
using CoDIA.Extension.Frameworks.DataObjects.ProtocolSpecific.CIP;
using CoDIA.Extension.Frameworks.DeviceApplicationModules.BaseModules;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces.Attributes;

namespace DeviceModel.Functions.DataSet
{
    /// <summary>
    /// This is the data container for offline dataset.
    /// Every dataset must therefore use a base class which defines
    /// a data container.
    /// This unique name (OfflineDataset) will be the identification string
    /// in the project administration tool.
    /// A class derived from DatasetBase<ContainerType> is also derived from IDataset.
    /// The server needs to have a list of all datasets in memory at run time.
    /// This can be a bit tricky because there are different galaxies you have to explore.
    /// Instead you have to add a list of data sets explicitly here. If this cs file is not
    /// touched, the server will not know the dataset.
    /// 
    /// Separation between Dataset, Parameter, Offline and Online is soley for
    /// documentation reasons.
    /// </summary>
    [DatasetAttribute]
    public class OfflineDataset : DataObjectContainerDatasetBase
    {
        /// <summary>
        /// Offline Device Tagname
        /// </summary>
        public const string DeviceTag = "Parameters.DeviceTag";

        /// <summary>
        /// Standard constructor.
        /// Every dataset must have a parameterless constructor, which
        /// links the data to form a data tree. This is normally done to
        /// allow an easy access of data in via CIP in-out request of the edd.
        /// </summary>
        public OfflineDataset()
            : base(new OfflineDeviceModelDataset(), 0)
        {
        }
    }

    /// <summary>
    /// Implementation of the used device model containered in a CIP container.
    /// </summary>
    public class OfflineDeviceModelDataset : CIPOfflineMasterBase
    {
        /// <summary>
        /// parameter container
        /// </summary>
        public readonly DatasetParameterContainer Parameters = new DatasetParameterContainer(CommonContainerAttrProviders.NoAttribute);
    }
}
