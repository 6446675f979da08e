// Stand-in for the FDT frame's services that the DTM's modules require (module type t_DtmBusinessObject and
// the other frame ports): messaging (prints the message and answers), progress information (prints),
// application server (DelayRequest), host data, data synchronization; DTM access and topology management
// are in FrameTopology.cs. Every answer is posted to the frame's message loop.
using System;
using CoDIA.Extension.Frameworks.DataObjects.Framework;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services.AbstractService;
using CoDIA.BasicDataTypes;
using CoDIA.Services.Application.DataAccess.BaseSubscriptionService;
using CoDIA.Services.Application.DataAccess.DataSynchronizationService;
using CoDIA.Services.Application.UserInteraction.MessagingService;
using CoDIA.Services.Application.UserInteraction.ProgressInformationService;
using CoDIA.Services.Implementation.Application.DataAccess;
using CoDIA.Services.Infrastructure.ApplicationService;

namespace FdtFrame
{
    /// <summary>
    /// The frame services. GetService hands out the server for one required service, bound to the
    /// client that the requiring port gave.
    /// </summary>
    public partial class FrameServices
    {
        private readonly Frame _frame;
        private readonly DataObjectContainerBase _hostData = new DataObjectContainerBase();

        public FrameServices(Frame frame)
        {
            _frame = frame;
            ApplicationServer = new FrameApplicationServer(frame.Dispatcher);
        }

        public FrameApplicationServer ApplicationServer { get; private set; }

        /// <summary>
        /// The server for serviceType bound to client, or null when the frame has no such service.
        /// </summary>
        public object GetService(Type serviceType, IAbstractClient client)
        {
            if (serviceType == typeof(IMessagingServer))
            {
                return new FrameMessaging(_frame, (IMessagingClient)client);
            }
            if (serviceType == typeof(IProgressInformationServer))
            {
                return new FrameProgress(_frame, (IProgressInformationClient)client);
            }
            if (serviceType == typeof(IBaseSubscriptionServer))
            {
                // host data: the frame keeps none, so every path is unknown
                return new DataObjectTreeServer(_hostData, (IBaseSubscriptionClient)client);
            }
            if (serviceType == typeof(IDataSynchronizationServer))
            {
                return new FrameDataSynchronization();
            }
            return GetTopologyService(serviceType, client);
        }
    }

    public class FrameMessaging : IMessagingServer
    {
        private readonly Frame _frame;
        private readonly IMessagingClient _client;

        public FrameMessaging(Frame frame, IMessagingClient client)
        {
            _frame = frame;
            _client = client;
        }

        public void ShowErrorMessageRequest(int requestId, LocalizedStringValue title, LocalizedStringValue message)
        {
            _frame.Print("message: {0}: {1}", title == null ? null : title.Text, message == null ? null : message.Text);
            _frame.Dispatcher.Post(() => _client.ShowErrorMessageResponse(requestId, CoDIAException.Success));
        }
    }

    public class FrameProgress : IProgressInformationServer
    {
        private readonly Frame _frame;
        private readonly IProgressInformationClient _client;

        public FrameProgress(Frame frame, IProgressInformationClient client)
        {
            _frame = frame;
            _client = client;
        }

        public void CreateProgressRequest(int requestId, LocalizedStringValue title)
        {
            ProgressInformationHandle handle = new ProgressInformationHandle();
            _frame.Print("progress: {0} ({1})", title == null ? null : title.Text, handle);
            _frame.Dispatcher.Post(() => _client.CreateProgressResponse(requestId, CoDIAException.Success, handle));
        }

        public void UpdateProgressRequest(int requestId, ProgressInformationHandle handle, LocalizedStringValue title, uint percent)
        {
            _frame.Print("progress: {0} {1}% ({2})", title == null ? null : title.Text, percent, handle);
            _frame.Dispatcher.Post(() => _client.UpdateProgressResponse(requestId, CoDIAException.Success));
        }

        public void CloseProgressRequest(int requestId, ProgressInformationHandle handle)
        {
            _frame.Print("progress: closed ({0})", handle);
            _frame.Dispatcher.Post(() => _client.CloseProgressResponse(requestId, CoDIAException.Success));
        }
    }

    /// <summary>
    /// The application server of the module host: DelayRequest resumes the sequence after the delay,
    /// through the frame's message loop.
    /// </summary>
    public class FrameApplicationServer : IApplicationServer
    {
        private readonly FrameDispatcher _dispatcher;

        public FrameApplicationServer(FrameDispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public int DelayRequestCount { get; private set; }

        /// <summary>
        /// Answers every delay at once (tests of timeouts).
        /// </summary>
        public bool AnswerAtOnce { get; set; }

        public void DelayRequest(int requestId, string moduleName, TimeSpan delay)
        {
            DelayRequestCount++;
            _dispatcher.PostDelayed(AnswerAtOnce ? TimeSpan.Zero : delay, () => CoRoutine.ContinueSequence(requestId, CoDIAException.Success));
        }
    }

    /// <summary>
    /// The host's data synchronization service (its interface has no members).
    /// </summary>
    public class FrameDataSynchronization : IDataSynchronizationServer
    {
    }
}
