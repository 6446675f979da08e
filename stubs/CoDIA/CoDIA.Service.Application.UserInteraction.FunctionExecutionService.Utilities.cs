// Stand-in for the CoDIA framework: CoDIA.Service.Application.UserInteraction.FunctionExecutionService.Utilities (members the parts call).
using System;
using CoDIA.Services.Application.UserInteraction.FunctionExecutionService;

namespace CoDIA.Service.Application.UserInteraction.FunctionExecutionService.Utilities
{
    /// <summary>
    /// A function instance handle that is identified by a hash value unique to the instance, so it can
    /// be used as a key and compared by value across copies (e.g. after serialization).
    /// </summary>
    [Serializable]
    public class FunctionHashHandle : FunctionInstanceHandle
    {
        private readonly Guid _hash;

        public FunctionHashHandle()
        {
            _hash = Guid.NewGuid();
        }

        public override bool Equals(object obj)
        {
            FunctionHashHandle other = obj as FunctionHashHandle;
            return other != null && other._hash == _hash;
        }

        public override int GetHashCode()
        {
            return _hash.GetHashCode();
        }

        public override string ToString()
        {
            return "FunctionHashHandle#" + _hash.ToString();
        }
    }
}
