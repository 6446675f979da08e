// Stand-in for the CoDIA framework: CoDIA.Services.Extension.Fdt.Topology (members the parts call).
namespace CoDIA.Services.Extension.Fdt.Topology
{
    /// <summary>
    /// Handle of a nested frame call; the parts only pass it on (null when there is none).
    /// </summary>
    public class NestedCallHandle
    {
    }

    /// <summary>
    /// A channel of a DTM in the FDT topology.
    /// </summary>
    public class DtmChannel
    {
        public DtmChannel(string channelPath, string identifier)
        {
            ChannelPath = channelPath;
            Identifier = identifier;
        }

        /// <summary>
        /// Path of the channel in the topology, unique per channel.
        /// </summary>
        public string ChannelPath { get; private set; }

        /// <summary>
        /// Identifier of the channel within its DTM, e.g. "HART_CH2".
        /// </summary>
        public string Identifier { get; private set; }
    }

    /// <summary>
    /// Reference to a DTM in the FDT topology.
    /// </summary>
    public class DtmReference
    {
        private static readonly DtmReference _currentDtmReference = new DtmReference(string.Empty);

        public DtmReference(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Name of the referenced DTM.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The DTM the calling code belongs to.
        /// </summary>
        public static DtmReference CurrentDtmReference
        {
            get { return _currentDtmReference; }
        }
    }
}
