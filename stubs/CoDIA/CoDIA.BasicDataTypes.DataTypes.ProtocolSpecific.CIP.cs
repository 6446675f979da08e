// Stand-in for the CoDIA framework: CoDIA.BasicDataTypes.DataTypes.ProtocolSpecific.CIP (members the parts call).
using System;
using CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP;

namespace CoDIA.BasicDataTypes.DataTypes.ProtocolSpecific.CIP
{
    /// <summary>
    /// A CIP path as a data object value.
    /// </summary>
    [Serializable]
    public class CIPPathValue
    {
        private readonly CIPPath _value;

        public CIPPathValue(CIPPath value)
        {
            _value = value;
        }

        public CIPPath Value
        {
            get { return _value; }
        }
    }
}
