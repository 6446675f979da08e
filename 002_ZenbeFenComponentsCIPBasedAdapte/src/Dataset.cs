/*
 * Declares this adapter's dataset, a container dataset whose base is given a new
 * DeviceAddressDataset and the value 0.
 */
using CoDIA.Extension.Frameworks.DeviceApplicationModules.BaseModules;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces.Attributes;

namespace ZenbeFen.Components.CIPBasedAdapter
{
	[DatasetAttribute]
	public class Dataset : DataObjectContainerDatasetBase
	{
		public Dataset()
			: base(new ZenbeFen.Components.CIPBasedAdapter.DeviceAddressDataset(), 0)
		{}
	}
}
