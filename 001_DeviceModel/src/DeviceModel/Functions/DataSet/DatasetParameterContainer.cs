using CoDIA.Extension.Frameworks.DataObjects.Attributes;
using CoDIA.Extension.Frameworks.DataObjects.DataObjects.Framework;
using CoDIA.Extension.Frameworks.DataObjects.Framework;
using CoDIA.Extension.Frameworks.EDDDataObjects;
using CoDIA.Extension.Frameworks.EDDDataObjects.Attributes;
using CoDIA.Extension.Frameworks.EDDDataObjects.DataObjects;

namespace DeviceModel.Functions.DataSet
{
    /// <summary>
    /// This is the interface between the edd and the device model.
    /// The CIP (EDD in comminucation) needs is structered in container. All data objects
    /// in one container are transferred with one CIP request.
    /// For this reason, container are very important when speeding up processes.
    /// </summary>
    /// <remarks>
    /// Please note that it is not allowed to access the communication channel or the
    /// communication manager in this sample. The communication manager and dispatcher
    /// are created by the device application module.
    /// </remarks>
    public class DatasetParameterContainer : DataObjectContainerBase
    {
        /// <summary>
        /// The default device tag parameter
        /// </summary>
        public EDDStringASCIIDataObject DeviceTag =
            new EDDStringASCIIDataObject(DeviceTag_Attrs);

        /// <summary>
        /// standard constructor, necessary for framework
        /// </summary>
        public DatasetParameterContainer()
        {
        }

        /// <summary>
        /// custom constructor for custom overwritten version of super container.
        /// </summary>
        public DatasetParameterContainer(AttributesProvider myAttributes)
            : base(myAttributes)
        {
        }

        /// <summary>
        /// The attributes are created per call, so each DeviceTag instance gets its own set.
        /// </summary>
        private static DataObjectDecoratorAttributeBase[] DeviceTag_Attrs()
        {
            // The default value is a string of spaces and the size is limited to 32, so the
            // parameter starts out as a blank tag rather than an empty string.
            return new DataObjectDecoratorAttributeBase[]
                       {
                           new DeviceReadableWritableAttribute(true, false),
                           new ConstantStringDefaultAttribute("                                "),
                           new EDDStringSizeAttribute(32)
                       };
        }
    }
}
