// Stand-in for the CoDIA framework: CoDIA.Services.Application.UserInteraction.FunctionExecutionService (members the parts call).
using System;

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
}
