// Stand-in for the CoDIA framework: CoDIA.Services.Application.UserInteraction.FunctionExecutionService (members the parts call).
using System;
using CoDIA.Extension.EDDDataTypes.ListItem;
using CoDIA.Frameworks.DeviceApplicationModules.BasicBaseModules;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.AsynchronousExecution.Implementation;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Infrastructure.Logging;
using CoDIA.Infrastructure.Text.xml.TemplateBasedXmlBuilder;
using CoDIA.Services.Application.DataAccess.BaseSubscriptionService;
using CoDIA.Services.Application.DataAccess.DataAccessService;

namespace CoDIA.Services.Application.UserInteraction.FunctionExecutionService
{
    /// <summary>
    /// Identifies one running instance of a function (e.g. a documentation run). Function
    /// implementations derive their own handle classes to carry their context.
    /// </summary>
    [Serializable]
    public abstract class FunctionInstanceHandle
    {
        protected FunctionInstanceHandle()
        {
        }
    }

    /// <summary>
    /// An item of a parameter documentation: a data object (path) with the value read through data
    /// access. Validity is false when the value could not be read.
    /// </summary>
    public class FDTDocumentationItem : MenuListItem
    {
        public FDTDocumentationItem(string path, object value)
        {
            Path = path;
            Value = value;
            Label = path;
            Validity = value != null;
        }

        /// <summary>
        /// Dotted path of the data object, e.g. "Parameters.DeviceTag".
        /// </summary>
        public string Path
        {
            get; private set;
        }

        public object Value
        {
            get; private set;
        }
    }

    /// <summary>
    /// Base of the FDT parameter documentation of a module. Sequence_CreateDocumentation reads the
    /// given data objects through <see cref="DataAccess"/>, keeps the items that <see cref="Check"/>
    /// lets through, reports the progress per item and hands the finished document
    /// (&lt;Documentation module="..."&gt;&lt;Parameter label path value/&gt;...) to
    /// <see cref="DocumentNotification"/> together with the handle of the run.
    /// </summary>
    [Serializable]
    public abstract class FDTDocumentation
    {
        private readonly MainPortBase _port;

        protected FDTDocumentation(MainPortBase port)
        {
            _port = port;
        }

        /// <summary>
        /// Data access to the documented parameters (null while there is none).
        /// </summary>
        protected abstract IDataAccessServer DataAccess
        {
            get;
        }

        /// <summary>
        /// Subscription to the documented parameters (null while there is none).
        /// </summary>
        protected abstract IBaseSubscriptionServer BaseSubscription
        {
            get;
        }

        /// <summary>
        /// Receives the finished document (code Success) or the error of the run.
        /// </summary>
        protected abstract void DocumentNotification(CoDIAException code, FunctionInstanceHandle handle, XMLDocument document);

        /// <summary>
        /// Progress of the run: mul of div items are done.
        /// </summary>
        protected abstract void ProgressNotification(FunctionInstanceHandle handle, UInt32 mul, UInt32 div);

        /// <summary>
        /// Filter: true keeps the item in the document.
        /// </summary>
        protected abstract bool Check(MenuListItem item);

        /// <summary>
        /// Documents the data objects at paths. The run is identified by handle in the
        /// notifications; its result goes out through DocumentNotification only (a handle that
        /// carries a context sets that context's result there).
        /// </summary>
        public void Sequence_CreateDocumentation(SequenceContext context, FunctionInstanceHandle handle, string[] paths)
        {
            if (context == null)
            {
                context = new SequenceContext();
            }
            if (context.IsDisposed())
            {
                throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed.");
            }
            context.ContextInformation.SequenceFunction = new SequenceFunction(Sequence_CreateDocumentation_Impl);
            CoRoutine.ExecuteSequence(context, new object[] { handle, paths ?? new string[0] });
        }

        private void Sequence_CreateDocumentation_Impl(SequenceContext context)
        {
            if (context.ExecutionPosition < 0)
            {
                throw new ExecutionNotStartedException();
            }
            if (context.ExecutionPosition > 1)
            {
                throw new ExecutionFinishedException();
            }
            context.ExecutionState = SequenceContext.SequenceExecutionState.Running;
            FunctionInstanceHandle handle = (FunctionInstanceHandle)context.SequenceParameters[0];
            string[] paths = (string[])context.SequenceParameters[1];

            if (context.ExecutionPosition == 0)
            {
                IDataAccessServer dataAccess = DataAccess;
                if (dataAccess == null)
                {
                    CoDIAException error = new CoDIAException("Documentation: no data access to the parameters");
                    Log.Error(this, error.Message);
                    DocumentNotification(error, handle, new XMLDocument(string.Empty));
                    context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
                    return;
                }
                dataAccess.ReadRequest(context.RequestIdentifier, paths);
                if (context.WaitForResponse(1))
                {
                    return;
                }
            }

            // A path that cannot be read gives no value; its item is then not valid.
            AsyncResult response = context.ExecutionResult.Result;
            object[] values = response != null ? response.ToObject() as object[] : null;

            XmlFragment documentation = new XmlFragment("Documentation");
            documentation.Attributes.Add("module", _port != null ? _port.ModuleName : string.Empty);
            for (int i = 0; i < paths.Length; i++)
            {
                FDTDocumentationItem item = new FDTDocumentationItem(paths[i], values != null && i < values.Length ? values[i] : null);
                if (Check(item))
                {
                    XmlFragment parameter = new XmlFragment("Parameter");
                    parameter.Attributes.Add("label", item.Label);
                    parameter.Attributes.Add("path", item.Path);
                    parameter.Attributes.Add("value", item.Value);
                    documentation.AddElement(parameter);
                }
                ProgressNotification(handle, (UInt32)(i + 1), (UInt32)paths.Length);
            }

            XMLDocument document = new XMLDocument("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + documentation.ToString());
            DocumentNotification(CoDIAException.Success, handle, document);
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }
    }
}
