/*
 * Tracks how many child DTMs sit on each channel of the current DTM and answers topology events
 * for validating, adding and removing them. Validation requests build the per-channel count map on
 * first use. They allocate the current DTM instance, list its channels, ask topology management
 * for each channel's children and then release the instance. An add is refused once the configured
 * limit is reached, and a remove is refused on a channel with no counted child. Add and remove
 * requests adjust the counts, and each add also tries to set the new child's bus slave address to
 * 0 in its FDT parameters. Multi-step work runs as resumable sequences: when a step must wait, the
 * method saves its locals and parameters into the SequenceContext and returns, and is later
 * re-entered with ExecutionPosition equal to the number passed to WaitForResponse.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CoDIA.BasicDataTypes;
using CoDIA.Services.Extension.Fdt.Topology;
using CoDIA.Services.Extension.Fdt.Topology.ChannelSubTopology2Service;
using CoDIA.Infrastructure;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Infrastructure.Logging;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.AsynchronousExecution.Implementation;
using System.Xml;
using CoDIA.Services.Implementation.Clients.Extension.Fdt.Topology.ChannelSubTopology2Service;
using CoDIA.Services.Extension.Fdt.Topology.TopologyManagementService;
using CoDIA.Services.Extension.Fdt.Topology.TopologyEventsService;
using CoDIA.Services.Extension.Fdt.Topology.DtmAccessService;
using CoDIA.Services.Implementation.Clients.Extension.Fdt.Topology.DtmAccessService;
using CoDIA.Services.Implementation.Clients.Extension.Fdt.Topology.TopologyManagementService;
using CoDIA.Services.Application.UserInteraction.MessagingService;

using DeviceModel.Localization;
using System.IO;

using DtmAccessClientData = CoDIA.Services.Implementation.Clients.Extension.Fdt.Topology.DtmAccessService.DtmAccessClientData;
using TopologyManagementClientData = CoDIA.Services.Implementation.Clients.Extension.Fdt.Topology.TopologyManagementService.TopologyManagementClientData;

namespace DeviceModel.Functions.ChannelSubTopology
{
    /// <summary>
    /// Implements the channel subtopology module service.
    /// The number of child DTMs per channel is limited by AllowedChildDTMsPerChannel 
    /// (a negative value means no limit) and the slave address of every added child DTM is set to 0.
    /// </summary>
    public class ChannelSubTopologyServer :
        CoDIA.Services.Implementation.ServiceBase,
        CoDIA.Services.Extension.Fdt.Topology.TopologyEventsService.ITopologyEventsServer,
        CoDIA.Services.Extension.Fdt.Topology.ChannelSubTopology2Service.IChannelSubTopology2Server
    {
        /// <summary>
        /// Collaborators are assigned from outside through the public setters and read only inside
        /// this class; all of them must be set before the first request arrives.
        /// </summary>
        public ITopologyManagementServer TopologyManagementServer { private get; set; }
        public IDtmAccessServer DTMAccessServer { private get; set; }
        public IMessagingServer MessagingServer { private get; set; }
        public ITopologyEventsClient TopologyEventsClient { private get; set; }
        public IChannelSubTopology2Client ChannelSubTopology2Client { private get; set; }
        /// <summary>
        /// A value of 0 or more is a limit checked during add validation, so 0 refuses every add,
        /// while the default of -1 skips the check.
        /// </summary>
        public long AllowedChildDTMsPerChannel { private get; set; } = -1;

        /// <summary>
        /// Maps a channel's ChannelPath to its number of child DTMs. It stays null until the first
        /// validation request fills it, and the refresh and the remove handler keep only positive
        /// counts, so a missing key means zero children.
        /// </summary>
        private Dictionary<string, long> ChildDtmsPerChannel;

        /// <summary>
        /// Constructor of ChannelSubTopologyServer
        /// </summary>
        public ChannelSubTopologyServer()
            : base()
        {

        }

        #region Clean-up methods

        /// <summary>
        /// See <see cref="DisposeService"/>
        /// </summary>
        protected override void DisposeService()
        {
            // Dropping the map returns it to the null state that the validation sequences treat as
            // not yet counted.
            if (ChildDtmsPerChannel != null) ChildDtmsPerChannel.Clear();
            ChildDtmsPerChannel = null;
            TopologyManagementServer = null;
            DTMAccessServer = null;
            MessagingServer = null;
            TopologyEventsClient = null;
            ChannelSubTopology2Client = null;
            base.DisposeService();
        }

        #endregion

        #region CoDIA Service Implementations

        /// <summary>
        /// Counts the new child on its channel first and then starts the address-setting sequence,
        /// so the count rises whatever that sequence later reports. For example, a channel at 2
        /// becomes 3, and an unknown channel gets an entry of 1.
        /// </summary>
        void CoDIA.Services.Extension.Fdt.Topology.TopologyEventsService.ITopologyEventsServer.AddChildDtmRequest(int requestId, NestedCallHandle nestedCallHandle, DtmChannel dtmChannel, DtmReference dtmReference)
        {
            LogTrace.Method.Enter(this, "AddChildDtmRequest");

            if (this.ChildDtmsPerChannel.ContainsKey(dtmChannel.ChannelPath))
                this.ChildDtmsPerChannel[dtmChannel.ChannelPath]++;
            else
                this.ChildDtmsPerChannel.Add(dtmChannel.ChannelPath, 1);

            // A null context makes StartSequence create a fresh SequenceContext, and the
            // AddChildDtmResponse is sent from inside the sequence, not here.
            Sequence_AddChildDtmResponse(null, requestId, nestedCallHandle, dtmChannel, dtmReference);

            LogTrace.Method.TerminateNormally(this, "AddChildDtmRequest");
        }

        void CoDIA.Services.Extension.Fdt.Topology.TopologyEventsService.ITopologyEventsServer.ChildDtmParametersChangedRequest(int requestId, NestedCallHandle nestedCallHandle, DtmReference dtmReference)
        {
            LogTrace.Method.Enter(this, "ChildDtmParametersChangedRequest");

            // The change is acknowledged as successful without inspecting the DTM or touching the
            // counts.
            TopologyEventsClient.ChildDtmParametersChangedResponse(requestId, CoDIAException.Success);

            LogTrace.Method.TerminateNormally(this, "ChildDtmParametersChangedRequest");
        }

        void CoDIA.Services.Extension.Fdt.Topology.TopologyEventsService.ITopologyEventsServer.RemoveChildDtmRequest(int requestId, NestedCallHandle nestedCallHandle, DtmChannel dtmChannel, DtmReference dtmReference)
        {
            LogTrace.Method.Enter(this, "RemoveChildDtmRequest");

            CoDIAException ex = CoDIAException.Success;

            // Decrementing to zero removes the entry, so absence keeps meaning zero. For example,
            // a count of 1 drops to 0 and the key is deleted, and a second removal on that channel
            // is answered with InvalidChannelException.
            if (this.ChildDtmsPerChannel.ContainsKey(dtmChannel.ChannelPath))
            {
                this.ChildDtmsPerChannel[dtmChannel.ChannelPath]--;
                if (this.ChildDtmsPerChannel[dtmChannel.ChannelPath] <= 0) this.ChildDtmsPerChannel.Remove(dtmChannel.ChannelPath);
            }
            else
                ex = new CoDIA.Services.Extension.Fdt.Topology.TopologyEventsService.InvalidChannelException(string.Format("Channel {0} has no children to be removed.", dtmChannel.Identifier));

            // The reply is sent in both cases; only ex tells the caller whether the channel had a
            // counted child.
            TopologyEventsClient.RemoveChildDtmResponse(requestId, ex);

            LogTrace.Method.TerminateNormally(this, "RemoveChildDtmRequest");
        }

        /// <summary>
        /// Responsible for checking if a new child DTM can be added to this gateway. 
        /// </summary>
        void CoDIA.Services.Extension.Fdt.Topology.TopologyEventsService.ITopologyEventsServer.ValidateAddChildDtmRequest(int requestId, NestedCallHandle nestedCallHandle, DtmChannel dtmChannel, DtmReference dtmReference)
        {
            LogTrace.Method.Enter(this, "ValidateAddChildDtmRequest");

            // Runs as a sequence with a fresh context because the reply may have to wait for the
            // count refresh and for a user message.
            Sequence_ValidateAddChildDtmRequest(null, requestId, nestedCallHandle, dtmChannel, dtmReference);

            LogTrace.Method.TerminateNormally(this, "ValidateAddChildDtmRequest");
        }

        /// <summary>
        /// Resumable body of the add validation. Position 0 is the first entry, 1 is re-entry after
        /// the count refresh and 2 is re-entry after the limit message. On re-entry ex is popped
        /// from the context stack where SuspendSequence pushed it.
        /// </summary>
        private void Sequence_ValidateAddChildDtmRequest_Impl_19dd1a1a(
            SequenceContext context,
            int requestId, NestedCallHandle nestedCallHandle, DtmChannel dtmChannel, DtmReference dtmReference)
        {
            CoDIAException ex = default(CoDIAException);
            int position = context.ExecutionPosition;

            // A negative position means the context was never started, and anything above 2 lies
            // past the last point this method can wait at. Both cases are rejected with the
            // infrastructure's exceptions.
            if (position < 0) throw new CoDIA.Infrastructure.AsynchronousExecution.Implementation.ExecutionNotStartedException();
            context.ExecutionState = SequenceContext.SequenceExecutionState.Running;

            if (position != 0)
            {
                // Getting back the values stored before the sequence was suspended
                ex = (CoDIAException)context.PopObject();
            }
            if (position > 2) throw new CoDIA.Infrastructure.AsynchronousExecution.Implementation.ExecutionFinishedException();

            if (position == 0)
            {
                LogTrace.Method.Enter(this, "Sequence_ValidateAddChildDtmRequest",

                            new string[] {
                            nameof(requestId),
                            nameof(nestedCallHandle),
                            nameof(dtmChannel),
                            nameof(dtmReference)
                                },

                            new object[] {
                            requestId,
                            nestedCallHandle,
                            dtmChannel,
                            dtmReference
                                });

                ex = CoDIAException.Success;

                // The map is created before the refresh runs so the child sequence can write into
                // it. A request that arrives while the refresh is still waiting finds the map
                // non-null and does not start another refresh.
                if (this.ChildDtmsPerChannel == null)
                {
                    // Collect the current number of connected child DTMs from each channel.
                    this.ChildDtmsPerChannel = new Dictionary<string, long>();
                    // The refresh runs in a child context. If it has to wait, this sequence saves
                    // ex and returns, and it is re-entered at position 1 once the child is done.
                    Sequence_RefreshChildDtmCount(context.NewChild());
                    context.Yield();
                    if (context.WaitForResponse(1))
                    {
                        SuspendSequence(context, new object[] { ex }, requestId, nestedCallHandle, dtmChannel, dtmReference);
                        return;
                    }
                    // Reached when WaitForResponse returned false, so execution goes on in this
                    // same call without suspending.
                    context.BreakAfterYield = true;
                }
            }

            // Re-entry at 2 means the limit message has already been shown, so the refusal is kept
            // without counting again. At position 0 or 1 the count is checked now.
            bool limitReached = position == 2;
            if (position < 2)
            {
                // The check holds when a limit is set (0 or more) and the count has reached it; a
                // channel without an entry counts 0. For example, a limit of 3 with 3 children
                // counted refuses the request, while 2 children counted allows it.
                limitReached = this.AllowedChildDTMsPerChannel >= 0 && (this.ChildDtmsPerChannel.ContainsKey(dtmChannel.ChannelPath) ? this.ChildDtmsPerChannel[dtmChannel.ChannelPath] : 0) >= this.AllowedChildDTMsPerChannel;
                if (limitReached)
                {
                    // The user is told about the refused add before the reply is sent. Waiting for
                    // that message is why position 2 exists.
                    this.MessagingServer.ShowErrorMessageRequest(context.RequestIdentifier, LocalizedStrings.ChannelSubTopology_AddChild_Title, LocalizedStrings.ChannelSubTopology_AddChild_LimitReached(this.AllowedChildDTMsPerChannel, dtmChannel.Identifier));
                    context.Yield();
                    if (context.WaitForResponse(2))
                    {
                        SuspendSequence(context, new object[] { ex }, requestId, nestedCallHandle, dtmChannel, dtmReference);
                        return;
                    }
                    context.BreakAfterYield = true;
                }
            }

            // The refusal wraps the default text of the same localized message shown to the user
            // in CannotAddDtmException; otherwise ex stays Success.
            if (limitReached)
                ex = new CoDIA.Services.Extension.Fdt.Topology.TopologyEventsService.CannotAddDtmException(LocalizedStrings.ChannelSubTopology_AddChild_LimitReached(this.AllowedChildDTMsPerChannel, dtmChannel.Identifier).DefaultText);

            TopologyEventsClient.ValidateAddChildDtmResponse(requestId, ex);

            LogTrace.Method.TerminateNormally(this, "Sequence_ValidateAddChildDtmRequest", context.RequestIdentifier);
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }

        [SequenceImplementationFound]
        private void Sequence_ValidateAddChildDtmRequest_Proxy_19dd1a1a(SequenceContext context)
        {
            object[] parameters = context.SequenceParameters;
            // Unpacks SequenceParameters by index in the order the starter method packed them. The
            // casts depend on that order and on SuspendSequence writing the values back in the
            // same order.
            Sequence_ValidateAddChildDtmRequest_Impl_19dd1a1a(context, (int)parameters[0], (NestedCallHandle)parameters[1], (DtmChannel)parameters[2], (DtmReference)parameters[3]);
        }

        private void Sequence_ValidateAddChildDtmRequest(
            SequenceContext context,
            int requestId, NestedCallHandle nestedCallHandle, DtmChannel dtmChannel, DtmReference dtmReference)
        {
            // Packs the arguments into the array the proxy reads back by index, then hands the
            // proxy to StartSequence.
            StartSequence(context, new SequenceFunction(Sequence_ValidateAddChildDtmRequest_Proxy_19dd1a1a),
                new object[] { requestId, nestedCallHandle, dtmChannel, dtmReference });
        }

        void CoDIA.Services.Extension.Fdt.Topology.TopologyEventsService.ITopologyEventsServer.ValidateRemoveChildDtmRequest(int requestId, NestedCallHandle nestedCallHandle, DtmChannel dtmChannel, DtmReference dtmReference)
        {
            LogTrace.Method.Enter(this, "ValidateRemoveChildDtmRequest");

            Sequence_ValidateRemoveChildDtmRequest(null, requestId, nestedCallHandle, dtmChannel, dtmReference);

            LogTrace.Method.TerminateNormally(this, "ValidateRemoveChildDtmRequest");
        }

        /// <summary>
        /// Same structure as the add validation, but with only one wait point, the count refresh at
        /// position 1, so positions above 1 are rejected.
        /// </summary>
        private void Sequence_ValidateRemoveChildDtmRequest_Impl_ccd23c40(
            SequenceContext context,
            int requestId, NestedCallHandle nestedCallHandle, DtmChannel dtmChannel, DtmReference dtmReference)
        {
            CoDIAException ex = default(CoDIAException);
            int position = context.ExecutionPosition;

            if (position < 0) throw new CoDIA.Infrastructure.AsynchronousExecution.Implementation.ExecutionNotStartedException();
            context.ExecutionState = SequenceContext.SequenceExecutionState.Running;

            if (position != 0)
            {
                // Getting back the values stored before the sequence was suspended
                ex = (CoDIAException)context.PopObject();
            }
            if (position > 1) throw new CoDIA.Infrastructure.AsynchronousExecution.Implementation.ExecutionFinishedException();

            if (position == 0)
            {
                LogTrace.Method.Enter(this, "Sequence_ValidateRemoveChildDtmRequest",

                            new string[] {
                            nameof(requestId),
                            nameof(nestedCallHandle),
                            nameof(dtmChannel),
                            nameof(dtmReference)
                                },

                            new object[] {
                            requestId,
                            nestedCallHandle,
                            dtmChannel,
                            dtmReference
                                });

                ex = CoDIAException.Success;

                if (this.ChildDtmsPerChannel == null)
                {
                    // Collect the current number of connected child DTMs from each channel.
                    this.ChildDtmsPerChannel = new Dictionary<string, long>();
                    Sequence_RefreshChildDtmCount(context.NewChild());
                    context.Yield();
                    if (context.WaitForResponse(1))
                    {
                        SuspendSequence(context, new object[] { ex }, requestId, nestedCallHandle, dtmChannel, dtmReference);
                        return;
                    }
                    context.BreakAfterYield = true;
                }
            }

            // Only the presence of a key is checked. A channel counted at 1 or more passes, and
            // one never counted or counted down to zero gets InvalidChannelException.
            if (!this.ChildDtmsPerChannel.ContainsKey(dtmChannel.ChannelPath))
                ex = new CoDIA.Services.Extension.Fdt.Topology.TopologyEventsService.InvalidChannelException(string.Format("Channel {0} has no children to be removed.", dtmChannel.Identifier));

            TopologyEventsClient.ValidateRemoveChildDtmResponse(requestId, ex);

            LogTrace.Method.TerminateNormally(this, "Sequence_ValidateRemoveChildDtmRequest", context.RequestIdentifier);
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }

        [SequenceImplementationFound]
        private void Sequence_ValidateRemoveChildDtmRequest_Proxy_ccd23c40(SequenceContext context)
        {
            object[] parameters = context.SequenceParameters;
            Sequence_ValidateRemoveChildDtmRequest_Impl_ccd23c40(context, (int)parameters[0], (NestedCallHandle)parameters[1], (DtmChannel)parameters[2], (DtmReference)parameters[3]);
        }

        private void Sequence_ValidateRemoveChildDtmRequest(
            SequenceContext context,
            int requestId, NestedCallHandle nestedCallHandle, DtmChannel dtmChannel, DtmReference dtmReference)
        {
            StartSequence(context, new SequenceFunction(Sequence_ValidateRemoveChildDtmRequest_Proxy_ccd23c40),
                new object[] { requestId, nestedCallHandle, dtmChannel, dtmReference });
        }

        /// <summary>
        /// Acknowledges the given address list without changing any address.
        /// </summary>
        void CoDIA.Services.Extension.Fdt.Topology.ChannelSubTopology2Service.IChannelSubTopology2Server.SetChildrenAdresses(int requestId, NestedCallHandle nestedCallHandle, DtmChannel dtmChannel, string dtmAddressList)
        {
            LogTrace.Method.Enter(this, "SetChildrenAdresses");

            // The given list is passed back unchanged as the response's address list.
            ChannelSubTopology2Client.SetChildrenAdressesResponse(requestId, CoDIAException.Success, dtmAddressList);

            LogTrace.Method.TerminateNormally(this, "SetChildrenAdresses");
        }

        #endregion

        /// <summary>
        /// Fills ChildDtmsPerChannel from the topology in four wait points: allocate an instance of
        /// the current DTM (1), read its channels (2), run a child sequence per channel to fetch
        /// its children (3), and release the instance (4). Seven locals survive suspension by being
        /// pushed in declaration order and popped here in reverse.
        /// </summary>
        private void Sequence_RefreshChildDtmCount_Impl_a86731fa(SequenceContext context)
        {
            DtmAccessClientData.AllocateDtmInstanceResponse dtmInstanceResponse = default(DtmAccessClientData.AllocateDtmInstanceResponse);
            DtmAccessClientData.GetDtmChannelsResponse dtmChannelsResponse = default(DtmAccessClientData.GetDtmChannelsResponse);
            DtmChannel[] channels = default(DtmChannel[]);
            int counter = default(int);
            DtmChannel channel = default(DtmChannel);
            TopologyManagementClientData.GetChildDtmsResponse childDtmsResponse = default(TopologyManagementClientData.GetChildDtmsResponse);
            long count = default(long);
            int position = context.ExecutionPosition;

            if (position < 0) throw new CoDIA.Infrastructure.AsynchronousExecution.Implementation.ExecutionNotStartedException();
            context.ExecutionState = SequenceContext.SequenceExecutionState.Running;

            // Pops run in the reverse of the push order, because the context stores them as a
            // stack. Adding a local means changing every push array and this list together.
            if (position != 0)
            {
                // Getting back the values stored before the sequence was suspended
                count = (long)context.PopObject();
                childDtmsResponse = (TopologyManagementClientData.GetChildDtmsResponse)context.PopObject();
                channel = (DtmChannel)context.PopObject();
                counter = (int)context.PopObject();
                channels = (DtmChannel[])context.PopObject();
                dtmChannelsResponse = (DtmAccessClientData.GetDtmChannelsResponse)context.PopObject();
                dtmInstanceResponse = (DtmAccessClientData.AllocateDtmInstanceResponse)context.PopObject();
            }
            if (position > 4) throw new CoDIA.Infrastructure.AsynchronousExecution.Implementation.ExecutionFinishedException();

            // Re-entry at 4 means the release already finished, so it must not run again. Re-entry
            // at 3 means the child sequence for channels[counter] has finished and the loop must
            // resume with its result.
            bool releaseInstance = position < 4;
            bool countChildDtms = position == 3;

            if (position == 0)
            {
                LogTrace.Method.Enter(this, "Sequence_RefreshChildDtmCount", new object[] { });

                // The current DTM is allocated with no nested call handle. Its instance is needed
                // for the channel query and is released at the end.
                this.DTMAccessServer.AllocateDtmInstanceRequest(context.RequestIdentifier, null, DtmReference.CurrentDtmReference);
                context.Yield();
                if (context.WaitForResponse(1))
                {
                    SuspendSequence(context, new object[] { dtmInstanceResponse, dtmChannelsResponse, channels, counter, channel, childDtmsResponse, count });
                    return;
                }
                context.BreakAfterYield = true;
            }

            if (position <= 1)
            {
                // If the allocation failed there is no instance to release, so releaseInstance is
                // cleared. The channel and count steps are skipped as well, because position stays
                // below 2.
                if (!context.ExecutionResult.IsSuccessful())
                    releaseInstance = false; // Skip server requests as long as anything fails
                else
                {
                    dtmInstanceResponse = context.ExecutionResult.Result as DtmAccessClientData.AllocateDtmInstanceResponse;
                    if (dtmInstanceResponse != null)
                    {
                        this.DTMAccessServer.GetDtmChannelsRequest(context.RequestIdentifier, null, dtmInstanceResponse.DtmInstance);
                        context.Yield();
                        if (context.WaitForResponse(2))
                        {
                            SuspendSequence(context, new object[] { dtmInstanceResponse, dtmChannelsResponse, channels, counter, channel, childDtmsResponse, count });
                            return;
                        }
                        context.BreakAfterYield = true;
                        // Setting position to 2 lets the channel reply be handled below in this
                        // call, the same way it is on re-entry at 2.
                        position = 2;
                    }
                }
            }

            // A failed or non-matching channel reply leaves countChildDtms false, so no channel is
            // counted but the instance is still released.
            if (position == 2 && context.ExecutionResult.IsSuccessful())
            {
                dtmChannelsResponse = context.ExecutionResult.Result as DtmAccessClientData.GetDtmChannelsResponse;
                if (dtmChannelsResponse != null)
                {
                    channels = dtmChannelsResponse.Channels;
                    counter = 0;
                    countChildDtms = true;
                }
            }

            if (countChildDtms)
            {
                bool resultPending = position == 3;
                // resultPending makes the first pass after re-entry at 3 process the finished
                // child's result instead of sending a new request; counter, restored from the
                // stack, still points at that channel. With three channels, after the second child
                // finishes, the loop resumes at counter 1, stores its count and moves on to
                // counter 2.
                while (resultPending || counter < channels.Length)
                {
                    if (!resultPending)
                    {
                        channel = channels[counter];
                        Sequence_GetChildDTMsFromChannel(context.NewChild(), channel);
                        context.Yield();
                        if (context.WaitForResponse(3))
                        {
                            SuspendSequence(context, new object[] { dtmInstanceResponse, dtmChannelsResponse, channels, counter, channel, childDtmsResponse, count });
                            return;
                        }
                        context.BreakAfterYield = true;
                    }
                    resultPending = false;

                    // Skip count calculation if anything fails
                    if (context.ExecutionResult.IsSuccessful())
                    {
                        // A failed child lookup leaves that channel without an entry, which counts
                        // as zero children.
                        childDtmsResponse = context.ExecutionResult.Result as TopologyManagementClientData.GetChildDtmsResponse;
                        if (childDtmsResponse != null)
                        {
                            count = childDtmsResponse.ChildDtms.LongCount();
                            // Only positive counts are stored, which keeps a missing key equal to
                            // zero. An existing entry is overwritten, not added to.
                            if (count > 0) this.ChildDtmsPerChannel[channel.ChannelPath] = count;
                        }
                    }
                    counter++;
                }
            }

            // Skipped when the allocation failed or when re-entered after the release. Otherwise
            // it runs even if the channel or child queries failed.
            if (releaseInstance)
            {
                this.DTMAccessServer.ReleaseDtmInstanceRequest(context.RequestIdentifier, null, dtmInstanceResponse.DtmInstance);
                context.Yield();
                if (context.WaitForResponse(4))
                {
                    SuspendSequence(context, new object[] { dtmInstanceResponse, dtmChannelsResponse, channels, counter, channel, childDtmsResponse, count });
                    return;
                }
                context.BreakAfterYield = true;
            }

            LogTrace.Method.TerminateNormally(this, "Sequence_RefreshChildDtmCount", context.RequestIdentifier);
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }

        [SequenceImplementationFound]
        private void Sequence_RefreshChildDtmCount_Proxy_a86731fa(SequenceContext context)
        {
            Sequence_RefreshChildDtmCount_Impl_a86731fa(context);
        }

        private void Sequence_RefreshChildDtmCount(SequenceContext context)
        {
            // The sequence takes no parameters, so an empty array is passed; the validation
            // sequences start it with a child context.
            StartSequence(context, new SequenceFunction(Sequence_RefreshChildDtmCount_Proxy_a86731fa), new object[0]);
        }

        /// <summary>
        /// Sends one GetChildDtmsRequest for the channel and finishes once the reply arrives. It
        /// reads nothing itself; the parent reads the GetChildDtmsResponse from
        /// context.ExecutionResult when it resumes at 3.
        /// </summary>
        private void Sequence_GetChildDTMsFromChannel_Impl_f7f03e07(
            SequenceContext context,
            DtmChannel currentChannel)
        {
            int position = context.ExecutionPosition;

            if (position < 0) throw new CoDIA.Infrastructure.AsynchronousExecution.Implementation.ExecutionNotStartedException();
            context.ExecutionState = SequenceContext.SequenceExecutionState.Running;

            // There are no locals to restore, so only position 0 (send) and position 1 (reply
            // arrived) are valid.
            if (position > 1) throw new CoDIA.Infrastructure.AsynchronousExecution.Implementation.ExecutionFinishedException();

            if (position == 0)
            {
                LogTrace.Method.Enter(this, "Sequence_GetChildDTMsFromChannel",

                            new string[] {
                            nameof(currentChannel)
                                },

                            new object[] {
                            currentChannel
                                });

                this.TopologyManagementServer.GetChildDtmsRequest(context.RequestIdentifier, null, currentChannel);
                context.Yield();
                if (context.WaitForResponse(1))
                {
                    // An empty locals array is pushed, and only the channel is written back as the
                    // sequence parameter.
                    SuspendSequence(context, new object[0], currentChannel);
                    return;
                }
                context.BreakAfterYield = true;
            }

            LogTrace.Method.TerminateNormally(this, "Sequence_GetChildDTMsFromChannel", context.RequestIdentifier);
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }

        [SequenceImplementationFound]
        private void Sequence_GetChildDTMsFromChannel_Proxy_f7f03e07(SequenceContext context)
        {
            object[] parameters = context.SequenceParameters;
            Sequence_GetChildDTMsFromChannel_Impl_f7f03e07(context, (DtmChannel)parameters[0]);
        }

        private void Sequence_GetChildDTMsFromChannel(
            SequenceContext context,
            DtmChannel currentChannel)
        {
            StartSequence(context, new SequenceFunction(Sequence_GetChildDTMsFromChannel_Proxy_f7f03e07), new object[] { currentChannel });
        }

        /// <summary>
        /// Sets the newly added child's slave address to 0 through its FDT parameters. Wait points:
        /// 1 allocated, 2 allocation-failure message, 3 parameters read, 4 read-failure message, 5
        /// missing-address message, 6 parameters written, 7 write-failure message, 8 instance
        /// released. Every failure shows the same SetAddressFailed message.
        /// </summary>
        private void Sequence_AddChildDtmResponse_Impl_44a0aa06(
            SequenceContext context,
            int requestId, NestedCallHandle nestedCallHandle, DtmChannel dtmChannel, DtmReference dtmReference)
        {
            DtmAccessClientData.AllocateDtmInstanceResponse dtmInstanceResponse = default(DtmAccessClientData.AllocateDtmInstanceResponse);
            string fdtDtmParametersDocument = default(string);
            // Position at which the sequence continues
            int position = context.ExecutionPosition;

            if (position < 0) throw new CoDIA.Infrastructure.AsynchronousExecution.Implementation.ExecutionNotStartedException();
            context.ExecutionState = SequenceContext.SequenceExecutionState.Running;

            if (position != 0)
            {
                // Getting back the values stored before the sequence was suspended
                fdtDtmParametersDocument = (string)context.PopObject();
                dtmInstanceResponse = (DtmAccessClientData.AllocateDtmInstanceResponse)context.PopObject();
            }
            if (position > 8) throw new CoDIA.Infrastructure.AsynchronousExecution.Implementation.ExecutionFinishedException();

            if (position <= 1)
            {
                if (position == 0)
                {
                    LogTrace.Method.Enter(this, "Sequence_AddChildDtmResponse",

                                new string[] {
                                nameof(requestId),
                                nameof(nestedCallHandle),
                                nameof(dtmChannel),
                                nameof(dtmReference)
                                    },

                                new object[] {
                                requestId,
                                nestedCallHandle,
                                dtmChannel,
                                dtmReference
                                    });

                    // The child is allocated with the request's nestedCallHandle, unlike the later
                    // calls on this instance, which pass null.
                    this.DTMAccessServer.AllocateDtmInstanceRequest(context.RequestIdentifier, nestedCallHandle, dtmReference);
                    context.Yield();
                    if (context.WaitForResponse(1))
                    {
                        SuspendSequence(context, new object[] { dtmInstanceResponse, fdtDtmParametersDocument }, requestId, nestedCallHandle, dtmChannel, dtmReference);
                        return;
                    }
                    context.BreakAfterYield = true;
                }

                // The allocation failed, so there is no instance. After the message the code falls
                // through to the response without releasing, because position stays at 0, 1 or 2,
                // outside the release range of 4 to 7.
                if (!context.ExecutionResult.IsSuccessful())
                {
                    this.MessagingServer.ShowErrorMessageRequest(context.RequestIdentifier, LocalizedStrings.ChannelSubTopology_AddChild_Title, LocalizedStrings.ChannelSubTopology_AddChild_SetAddressFailed);
                    context.Yield();
                    if (context.WaitForResponse(2))
                    {
                        SuspendSequence(context, new object[] { dtmInstanceResponse, fdtDtmParametersDocument }, requestId, nestedCallHandle, dtmChannel, dtmReference);
                        return;
                    }
                    context.BreakAfterYield = true;
                }
                else
                {
                    dtmInstanceResponse = context.ExecutionResult.Result as DtmAccessClientData.AllocateDtmInstanceResponse;
                    // The returned FdtDtmParametersDocument is the XML that is edited below and
                    // written back.
                    this.DTMAccessServer.GetDtmParametersRequest(context.RequestIdentifier, null, dtmInstanceResponse.DtmInstance, "FDT");
                    context.Yield();
                    if (context.WaitForResponse(3))
                    {
                        SuspendSequence(context, new object[] { dtmInstanceResponse, fdtDtmParametersDocument }, requestId, nestedCallHandle, dtmChannel, dtmReference);
                        return;
                    }
                    context.BreakAfterYield = true;
                    // Setting position to 3 lets the parameter reply be handled in this call, just
                    // as it is on re-entry at 3.
                    position = 3;
                }
            }

            if (position == 3)
            {
                if (!context.ExecutionResult.IsSuccessful())
                {
                    this.MessagingServer.ShowErrorMessageRequest(context.RequestIdentifier, LocalizedStrings.ChannelSubTopology_AddChild_Title, LocalizedStrings.ChannelSubTopology_AddChild_SetAddressFailed);
                    context.Yield();
                    if (context.WaitForResponse(4))
                    {
                        SuspendSequence(context, new object[] { dtmInstanceResponse, fdtDtmParametersDocument }, requestId, nestedCallHandle, dtmChannel, dtmReference);
                        return;
                    }
                    context.BreakAfterYield = true;
                    // Moving position to 4, 5 or 6 after a step that finished without waiting
                    // routes the flow exactly as a re-entry at that position would; 4 and 5 lead
                    // straight to the release.
                    position = 4;
                }
                else
                {
                    fdtDtmParametersDocument = (context.ExecutionResult.Result as DtmAccessClientData.GetDtmParametersResponse).FdtDtmParametersDocument;
                    // The slave address is set to "0". A null result means the document has no
                    // SlaveAddress element, which is reported like the other failures.
                    fdtDtmParametersDocument = this.UpdateParametersXmlwithChildAddress(fdtDtmParametersDocument, "0");

                    if (fdtDtmParametersDocument == null)
                    {
                        this.MessagingServer.ShowErrorMessageRequest(context.RequestIdentifier, LocalizedStrings.ChannelSubTopology_AddChild_Title, LocalizedStrings.ChannelSubTopology_AddChild_SetAddressFailed);
                        context.Yield();
                        if (context.WaitForResponse(5))
                        {
                            SuspendSequence(context, new object[] { dtmInstanceResponse, fdtDtmParametersDocument }, requestId, nestedCallHandle, dtmChannel, dtmReference);
                            return;
                        }
                        context.BreakAfterYield = true;
                        position = 5;
                    }
                    else
                    {
                        // The edited document is written back to the same instance, and its reply
                        // is checked at position 6.
                        this.DTMAccessServer.SetDtmParametersRequest(context.RequestIdentifier, null, dtmInstanceResponse.DtmInstance, fdtDtmParametersDocument);
                        context.Yield();
                        if (context.WaitForResponse(6))
                        {
                            SuspendSequence(context, new object[] { dtmInstanceResponse, fdtDtmParametersDocument }, requestId, nestedCallHandle, dtmChannel, dtmReference);
                            return;
                        }
                        context.BreakAfterYield = true;
                        position = 6;
                    }
                }
            }

            if (position == 6)
            {
                if (!context.ExecutionResult.IsSuccessful())
                {
                    this.MessagingServer.ShowErrorMessageRequest(context.RequestIdentifier, LocalizedStrings.ChannelSubTopology_AddChild_Title, LocalizedStrings.ChannelSubTopology_AddChild_SetAddressFailed);
                    context.Yield();
                    if (context.WaitForResponse(7))
                    {
                        SuspendSequence(context, new object[] { dtmInstanceResponse, fdtDtmParametersDocument }, requestId, nestedCallHandle, dtmChannel, dtmReference);
                        return;
                    }
                    context.BreakAfterYield = true;
                }
                // Whether the write succeeded or not, position becomes 7 so the instance is
                // released next.
                position = 7;
            }

            // Positions 4 to 7 are exactly the paths on which an instance was allocated. Re-entry
            // at 8 skips this block because the release already finished.
            if (position >= 4 && position <= 7)
            {
                this.DTMAccessServer.ReleaseDtmInstanceRequest(context.RequestIdentifier, null, dtmInstanceResponse.DtmInstance);
                context.Yield();
                if (context.WaitForResponse(8))
                {
                    SuspendSequence(context, new object[] { dtmInstanceResponse, fdtDtmParametersDocument }, requestId, nestedCallHandle, dtmChannel, dtmReference);
                    return;
                }
                context.BreakAfterYield = true;
            }

            // Success is reported on every path, so a failed address update reaches only the user,
            // through the messages above.
            TopologyEventsClient.AddChildDtmResponse(requestId, CoDIAException.Success);

            LogTrace.Method.TerminateNormally(this, "Sequence_AddChildDtmResponse", context.RequestIdentifier);
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }

        [SequenceImplementationFound]
        private void Sequence_AddChildDtmResponse_Proxy_44a0aa06(SequenceContext context)
        {
            object[] parameters = context.SequenceParameters;
            Sequence_AddChildDtmResponse_Impl_44a0aa06(context, (int)parameters[0], (NestedCallHandle)parameters[1], (DtmChannel)parameters[2], (DtmReference)parameters[3]);
        }

        private void Sequence_AddChildDtmResponse(
            SequenceContext context,
            int requestId, NestedCallHandle nestedCallHandle, DtmChannel dtmChannel, DtmReference dtmReference)
        {
            StartSequence(context, new SequenceFunction(Sequence_AddChildDtmResponse_Proxy_44a0aa06),
                new object[] { requestId, nestedCallHandle, dtmChannel, dtmReference });
        }

        #region Private

        /// <summary>
        /// A null context starts a new sequence with a fresh SequenceContext, while a disposed
        /// context cannot be reused and throws. CoRoutine.ExecuteSequence then runs the stored
        /// function with the packed parameters.
        /// </summary>
        private static void StartSequence(SequenceContext context, SequenceFunction sequenceFunction, object[] parameters)
        {
            if (context == null) context = new SequenceContext();
            if (context.IsDisposed())
                throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");

            context.ContextInformation.SequenceFunction = sequenceFunction;
            CoRoutine.ExecuteSequence(context, parameters);
        }

        /// <summary>
        /// Saves state before a sequence returns to wait. Locals are pushed in array order, so the
        /// Impl methods pop them in reverse, and parameter values overwrite SequenceParameters by
        /// index, so their order must match what the proxy unpacks.
        /// </summary>
        private static void SuspendSequence(SequenceContext context, object[] localValues, params object[] parameterValues)
        {
            foreach (object localValue in localValues)
                context.PushObject(localValue);

            object[] sequenceParameters = context.SequenceParameters;
            for (int index = 0; index < parameterValues.Length; index++)
                sequenceParameters[index] = parameterValues[index];
        }

        private string UpdateParametersXmlwithChildAddress(string xml, string childAddress)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, LoadXml does not fetch external resources such as DTDs referenced
            // by the document. Malformed XML still makes LoadXml throw, and nothing here catches
            // it.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(xml);

            XmlElement rootElement = xmlDoc.DocumentElement;

            XmlNamespaceManager ns = new XmlNamespaceManager(xmlDoc.NameTable);
            // The prefixes are bound so the XPath below matches elements in that namespace. If the
            // document uses other namespace URIs, the node is not found and null is returned.
            ns.AddNamespace("par", "x-schema:DTMParameterSchema.xml");
            ns.AddNamespace("fdt", "x-schema:FDTDataTypeSchema.xml");

            String parametersPath = "/par:FDT/par:DtmDevice/par:BusInformation/par:SlaveAddress";

            //Select the Slave Address node with namespace resolution 
            XmlNode addressNode = rootElement.SelectSingleNode(parametersPath, ns);
            // Null tells the caller that the address could not be set, and the caller then shows
            // an error instead of writing parameters.
            if (addressNode == null) return null;

            // Only the slaveAddress attribute's value changes; the rest of the document is
            // serialized as loaded.
            addressNode.Attributes["slaveAddress"].Value = childAddress;
            return XmlToString(xmlDoc);
        }

        /// <summary>
        /// Serializes the node to a string through an XmlTextWriter over a StringWriter. No
        /// Formatting is set, so no indentation is added.
        /// </summary>
        private string XmlToString(XmlNode doc)
        {
            using (StringWriter sw = new StringWriter())
            {
                using (XmlTextWriter tx = new XmlTextWriter(sw))
                {
                    doc.WriteTo(tx);
                    return sw.ToString();
                }
            }
        }

        #endregion
    }
}
