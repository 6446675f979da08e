// Stand-in for the CoDIA framework: CoDIA.Extension.Interfaces.Frameworks.DataObjects.Framework (members the parts call).

namespace CoDIA.Extension.Interfaces.Frameworks.DataObjects.Framework
{
    /// <summary>
    /// Finds a data object (a value object or a container) in a data object tree by its dotted
    /// path relative to this node, e.g. "Parameters.DeviceTag". Null when there is none.
    /// </summary>
    public interface IDataObjectNavigation
    {
        object FindDataObject(string path);
    }
}
