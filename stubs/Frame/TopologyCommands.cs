// Stand-in for the FDT frame's topology actions on the gateway's channels: add and remove a child DTM (validated
// first, as a frame does) and hand over the children's addresses, through the device model's
// ChannelSubToplogyPort (ITopologyEventsServer, IChannelSubTopology2Server). Prints each answer and the child's
// FDT parameter document.
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services.Extension.Fdt.Topology;
using CoDIA.Services.Extension.Fdt.Topology.ChannelSubTopology2Service;
using CoDIA.Services.Extension.Fdt.Topology.TopologyEventsService;

namespace FdtFrame
{
    /// <summary>
    /// The frame as user of the device model's topology port: keeps the servers it got and prints
    /// and records the answers.
    /// </summary>
    public class FrameTopologyUser : ITopologyEventsClient, IChannelSubTopology2Client
    {
        public const string TopologyPort = "unknown";

        private static readonly ConditionalWeakTable<Frame, FrameTopologyUser> _users = new ConditionalWeakTable<Frame, FrameTopologyUser>();

        private readonly Frame _frame;
        private int _lastRequestId;

        private FrameTopologyUser(Frame frame)
        {
            _frame = frame;
            Events = (ITopologyEventsServer)frame.ConnectToPort(Frame.DeviceModelModule, TopologyPort, typeof(ITopologyEventsServer), this);
            SubTopology = (IChannelSubTopology2Server)frame.ConnectToPort(Frame.DeviceModelModule, TopologyPort, typeof(IChannelSubTopology2Server), this);
        }

        /// <summary>
        /// The frame's topology user, connected to the port on first use.
        /// </summary>
        public static FrameTopologyUser Of(Frame frame)
        {
            return _users.GetValue(frame, f => new FrameTopologyUser(f));
        }

        public ITopologyEventsServer Events { get; private set; }
        public IChannelSubTopology2Server SubTopology { get; private set; }

        /// <summary>
        /// The code of the last answer (null until one arrives).
        /// </summary>
        public CoDIAException LastResult { get; private set; }

        public int NextRequestId()
        {
            LastResult = null;
            return ++_lastRequestId;
        }

        public static string Describe(CoDIAException result)
        {
            return result == null ? "no answer" : result.IsSuccess() ? "Success" : result.GetType().Name + ": " + result.Message;
        }

        private void Answer(string name, int requestId, CoDIAException result, string more = null)
        {
            LastResult = result;
            _frame.Print("{0}({1}): {2}{3}", name, requestId, Describe(result), more == null ? string.Empty : ", " + more);
        }

        public void AddChildDtmResponse(int requestId, CoDIAException result)
        {
            Answer("AddChildDtmResponse", requestId, result);
        }

        public void ChildDtmParametersChangedResponse(int requestId, CoDIAException result)
        {
            Answer("ChildDtmParametersChangedResponse", requestId, result);
        }

        public void RemoveChildDtmResponse(int requestId, CoDIAException result)
        {
            Answer("RemoveChildDtmResponse", requestId, result);
        }

        public void ValidateAddChildDtmResponse(int requestId, CoDIAException result)
        {
            Answer("ValidateAddChildDtmResponse", requestId, result);
        }

        public void ValidateRemoveChildDtmResponse(int requestId, CoDIAException result)
        {
            Answer("ValidateRemoveChildDtmResponse", requestId, result);
        }

        public void SetChildrenAdressesResponse(int requestId, CoDIAException result, string dtmAddressList)
        {
            Answer("SetChildrenAdressesResponse", requestId, result, dtmAddressList);
        }
    }

    public static class TopologyCommands
    {
        /// <summary>
        /// A child DTM's FDT parameter document with its slave address, or without a BusInformation
        /// node.
        /// </summary>
        public static string ChildDocument(string slaveAddress)
        {
            string busInformation = slaveAddress == null ? string.Empty
                : "<BusInformation><SlaveAddress slaveAddress=\"" + slaveAddress + "\"/></BusInformation>";
            return "<?xml version=\"1.0\"?><FDT xmlns=\"x-schema:DTMParameterSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypeSchema.xml\">"
                + "<DtmDevice>" + busInformation + "</DtmDevice></FDT>";
        }

        private static DtmChannel Channel(Frame frame, string name)
        {
            DtmChannel channel = frame.Topology.FindChannel(name);
            if (channel == null)
            {
                throw new ArgumentException("the gateway has no channel " + name + " (" + string.Join(", ", frame.Topology.Channels.Select(c => c.Identifier)) + ")");
            }
            return channel;
        }

        private static void PrintChild(Frame frame, ChildDtm child)
        {
            frame.Print("child {0} on {1}: {2}", child.Name, child.Channel.Identifier, child.ParameterDocument);
        }

        [FrameCommand("child-add", "<channel> <child> [slave-address|nobus]")]
        private static void ChildAdd(Frame frame, string[] args)
        {
            if (args.Length < 2 || args.Length > 3)
            {
                throw new ArgumentException("child-add <channel> <child> [slave-address|nobus]");
            }
            DtmChannel channel = Channel(frame, args[0]);
            string address = args.Length < 3 ? "1" : args[2] == "nobus" ? null : args[2];
            ChildDtm child = new ChildDtm(args[1], channel, ChildDocument(address));
            FrameTopologyUser user = FrameTopologyUser.Of(frame);

            user.Events.ValidateAddChildDtmRequest(user.NextRequestId(), null, channel, child.Reference);
            frame.RunUntilIdle();
            if (user.LastResult == null || !user.LastResult.IsSuccess())
            {
                return;
            }
            frame.Topology.Children.Add(child);
            user.Events.AddChildDtmRequest(user.NextRequestId(), null, channel, child.Reference);
            frame.RunUntilIdle();
            PrintChild(frame, child);
        }

        [FrameCommand("child-remove", "<channel> <child>")]
        private static void ChildRemove(Frame frame, string[] args)
        {
            if (args.Length != 2)
            {
                throw new ArgumentException("child-remove <channel> <child>");
            }
            DtmChannel channel = Channel(frame, args[0]);
            FrameTopologyUser user = FrameTopologyUser.Of(frame);

            user.Events.ValidateRemoveChildDtmRequest(user.NextRequestId(), null, channel, new DtmReference(args[1]));
            frame.RunUntilIdle();
            if (user.LastResult == null || !user.LastResult.IsSuccess())
            {
                return;
            }
            ChildDtm child = frame.Topology.ChildrenOf(channel).FirstOrDefault(c => c.Name == args[1]);
            if (child == null)
            {
                frame.Print("frame: no child {0} on {1}", args[1], channel.Identifier);
                return;
            }
            frame.Topology.Children.Remove(child);
            user.Events.RemoveChildDtmRequest(user.NextRequestId(), null, channel, child.Reference);
            frame.RunUntilIdle();
            PrintChild(frame, child);
        }

        [FrameCommand("children-addresses", "<channel> <address list>")]
        private static void ChildrenAddresses(Frame frame, string[] args)
        {
            if (args.Length < 2)
            {
                throw new ArgumentException("children-addresses <channel> <address list>");
            }
            DtmChannel channel = Channel(frame, args[0]);
            FrameTopologyUser user = FrameTopologyUser.Of(frame);
            user.SubTopology.SetChildrenAdresses(user.NextRequestId(), null, channel, string.Join(" ", args.Skip(1)));
            frame.RunUntilIdle();
            foreach (ChildDtm child in frame.Topology.ChildrenOf(channel))
            {
                PrintChild(frame, child);
            }
        }
    }
}
