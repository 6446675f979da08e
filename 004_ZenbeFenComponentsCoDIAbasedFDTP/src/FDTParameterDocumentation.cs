/*
 * Connects the FDT documentation base class to an FDTParameterAdapter port. The data access and
 * subscription servers are read from the port, and finished documents go back to the sequence that
 * asked for them. A caller that wants the result passes a FunctionHandle holding its
 * SequenceContext, and DocumentNotification then gives that context the result code and the
 * document text. Progress reports are dropped, and menu items pass the filter only when their
 * Validity flag is set.
 */
using System;
using CoDIA;
using CoDIA.Infrastructure.LogAndTrace;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Services.Application;
using CoDIA.Service.Application.UserInteraction.FunctionExecutionService.Utilities;
using CoDIA.Extension.EDDDataTypes.ListItem;
using CoDIA.Services.Application.DataAccess;
using CoDIA.Services.Application.DataAccess.DataAccessService;
using CoDIA.Services.Application.UserInteraction.FunctionExecutionService;
using CoDIA.Services.Application.DataAccess.BaseSubscriptionService;
using CoDIA.Infrastructure.Text.xml;
using TemplateBasedXmlBuilder = CoDIA.Infrastructure.Text.xml.TemplateBasedXmlBuilder;

namespace ZenbeFen.Components.CoDIAbased.FDTParameterAdapter
{
    [Serializable]
    public class FDTParameterDocumentation : FDTDocumentation
    {
        [Serializable]
        public class FunctionHandle : FunctionHashHandle
        {
            private SequenceContext _Context;
            public FunctionHandle(SequenceContext context)
            {
                _Context = context;
            }
            public SequenceContext Context
            {
                get { return _Context; }
            }
        }
        /// <summary>
        /// Kept because the DataAccess and BaseSubscription overrides read from it; it is assigned
        /// only after base(port) has run.
        /// </summary>
        FDTParameterAdapter _Port;

        protected override IDataAccessServer DataAccess
        {
            get { return _Port.DataAccess; }
        }

        protected override IBaseSubscriptionServer BaseSubscription
        {
            get { return _Port.BaseSubscription; }
        }

        public FDTParameterDocumentation(FDTParameterAdapter port) : base(port)
        {
            _Port = port;
        }

        protected override void DocumentNotification(CoDIAException code, FunctionInstanceHandle handle, TemplateBasedXmlBuilder.XMLDocument document)
        {
            // Handles of any other FunctionInstanceHandle type get no result, so a document
            // reaches a sequence only through a FunctionHandle.
            if (handle is FunctionHandle)
            {
                ((FunctionHandle)handle).Context.SetSequenceResult(code, new object[] { document.ToString() });
            }
        }

        protected override void ProgressNotification(FunctionInstanceHandle handle, UInt32 mul, UInt32 div)
        {
        }

        /// <summary>
        /// special filter actions
        /// </summary>
        protected override bool Check(MenuListItem item)
        {
            return item.Validity;
        }
    }
}
