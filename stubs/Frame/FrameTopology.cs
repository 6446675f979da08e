// Stand-in for the FDT frame's topology and DTM access services: the frame's project holds the gateway DTM
// with its channels HART_CH0..HART_CH3 and, in memory, the child DTMs under each channel with their FDT
// parameter documents.
using System;
using System.Collections.Generic;
using System.Linq;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services.AbstractService;
using CoDIA.Services.Extension.Fdt.Topology;
using CoDIA.Services.Extension.Fdt.Topology.DtmAccessService;
using CoDIA.Services.Extension.Fdt.Topology.TopologyManagementService;

namespace FdtFrame
{
    /// <summary>
    /// A child DTM in the frame's project: its reference, the channel it sits on, and its FDT
    /// parameter document.
    /// </summary>
    public class ChildDtm
    {
        public ChildDtm(string name, DtmChannel channel, string parameterDocument)
        {
            Name = name;
            Reference = new DtmReference(name);
            Channel = channel;
            ParameterDocument = parameterDocument;
        }

        public string Name { get; private set; }
        public DtmReference Reference { get; private set; }
        public DtmChannel Channel { get; private set; }
        public string ParameterDocument { get; set; }
    }

    /// <summary>
    /// The frame's project: the gateway DTM (DtmReference.CurrentDtmReference), its channels and
    /// the child DTMs.
    /// </summary>
    public class FrameTopology
    {
        public const string GatewayName = "Gateway";

        private readonly List<DtmChannel> _channels = new List<DtmChannel>();
        private readonly List<ChildDtm> _children = new List<ChildDtm>();

        public FrameTopology(int channelCount)
        {
            for (int i = 0; i < channelCount; i++)
            {
                _channels.Add(new DtmChannel(GatewayName + "/HART_CH" + i, "HART_CH" + i));
            }
        }

        public IList<DtmChannel> Channels
        {
            get { return _channels.AsReadOnly(); }
        }

        public IList<ChildDtm> Children
        {
            get { return _children; }
        }

        /// <summary>
        /// The channel with this identifier ("HART_CH2") or path, or null.
        /// </summary>
        public DtmChannel FindChannel(string name)
        {
            return _channels.FirstOrDefault(c => c.Identifier == name || c.ChannelPath == name);
        }

        public ChildDtm FindChild(DtmReference reference)
        {
            return _children.FirstOrDefault(c => c.Reference == reference || (reference != null && c.Name == reference.Name));
        }

        public IEnumerable<ChildDtm> ChildrenOf(DtmChannel channel)
        {
            return _children.Where(c => c.Channel.ChannelPath == channel.ChannelPath);
        }
    }

    public partial class FrameServices
    {
        private object GetTopologyService(Type serviceType, IAbstractClient client)
        {
            if (serviceType == typeof(IDtmAccessServer))
            {
                return new FrameDtmAccess(_frame, (IDtmAccessClient)client);
            }
            if (serviceType == typeof(ITopologyManagementServer))
            {
                return new FrameTopologyManagement(_frame, (ITopologyManagementClient)client);
            }
            return null;
        }
    }

    public class FrameDtmAccess : IDtmAccessServer
    {
        private readonly Frame _frame;
        private readonly IDtmAccessClient _client;

        public FrameDtmAccess(Frame frame, IDtmAccessClient client)
        {
            _frame = frame;
            _client = client;
        }

        private FrameTopology Topology
        {
            get { return _frame.Topology; }
        }

        public void AllocateDtmInstanceRequest(int requestId, NestedCallHandle nestedCallHandle, DtmReference dtmReference)
        {
            if (dtmReference == DtmReference.CurrentDtmReference || Topology.FindChild(dtmReference) != null)
            {
                DtmInstance instance = new DtmInstance(dtmReference);
                _frame.Dispatcher.Post(() => _client.AllocateDtmInstanceResponse(requestId, CoDIAException.Success, instance));
            }
            else
            {
                _frame.Dispatcher.Post(() => _client.AllocateDtmInstanceResponse(requestId, UnknownDtm(dtmReference), null));
            }
        }

        public void GetDtmChannelsRequest(int requestId, NestedCallHandle nestedCallHandle, DtmInstance dtmInstance)
        {
            DtmChannel[] channels = dtmInstance != null && dtmInstance.DtmReference == DtmReference.CurrentDtmReference
                ? Topology.Channels.ToArray()
                : new DtmChannel[0];
            _frame.Dispatcher.Post(() => _client.GetDtmChannelsResponse(requestId, CoDIAException.Success, channels));
        }

        public void GetDtmParametersRequest(int requestId, NestedCallHandle nestedCallHandle, DtmInstance dtmInstance, string documentType)
        {
            ChildDtm child = dtmInstance == null ? null : Topology.FindChild(dtmInstance.DtmReference);
            if (child == null)
            {
                _frame.Dispatcher.Post(() => _client.GetDtmParametersResponse(requestId, UnknownDtm(dtmInstance == null ? null : dtmInstance.DtmReference), null));
                return;
            }
            string document = child.ParameterDocument;
            _frame.Dispatcher.Post(() => _client.GetDtmParametersResponse(requestId, CoDIAException.Success, document));
        }

        public void SetDtmParametersRequest(int requestId, NestedCallHandle nestedCallHandle, DtmInstance dtmInstance, string fdtDtmParametersDocument)
        {
            ChildDtm child = dtmInstance == null ? null : Topology.FindChild(dtmInstance.DtmReference);
            if (child == null)
            {
                _frame.Dispatcher.Post(() => _client.SetDtmParametersResponse(requestId, UnknownDtm(dtmInstance == null ? null : dtmInstance.DtmReference)));
                return;
            }
            child.ParameterDocument = fdtDtmParametersDocument;
            _frame.Dispatcher.Post(() => _client.SetDtmParametersResponse(requestId, CoDIAException.Success));
        }

        public void ReleaseDtmInstanceRequest(int requestId, NestedCallHandle nestedCallHandle, DtmInstance dtmInstance)
        {
            _frame.Dispatcher.Post(() => _client.ReleaseDtmInstanceResponse(requestId, CoDIAException.Success));
        }

        private static CoDIAException UnknownDtm(DtmReference reference)
        {
            return new CoDIAException("The frame has no DTM '" + (reference == null ? null : reference.Name) + "'.");
        }
    }

    public class FrameTopologyManagement : ITopologyManagementServer
    {
        private readonly Frame _frame;
        private readonly ITopologyManagementClient _client;

        public FrameTopologyManagement(Frame frame, ITopologyManagementClient client)
        {
            _frame = frame;
            _client = client;
        }

        public void GetChildDtmsRequest(int requestId, NestedCallHandle nestedCallHandle, DtmChannel dtmChannel)
        {
            DtmReference[] children = dtmChannel == null
                ? new DtmReference[0]
                : _frame.Topology.ChildrenOf(dtmChannel).Select(c => c.Reference).ToArray();
            _frame.Dispatcher.Post(() => _client.GetChildDtmsResponse(requestId, CoDIAException.Success, children));
        }
    }
}
