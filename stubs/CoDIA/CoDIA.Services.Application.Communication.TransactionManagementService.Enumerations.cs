// Stand-in for the CoDIA framework: CoDIA.Services.Application.Communication.TransactionManagementService.Enumerations (members the parts call).
using System;
using System.Xml.Serialization;

namespace CoDIA.Services.Application.Communication.TransactionManagementService.Enumerations
{
    /// <summary>
    /// Kind of an FDT level communication error (attribute communicationError of fdt:CommunicationError).
    /// </summary>
    [Serializable]
    public enum eCommunicationError
    {
        /// <summary>The channel cannot take the request now.</summary>
        [XmlEnum("Busy")]
        Busy,
        /// <summary>No answer within the time allowed.</summary>
        [XmlEnum("Timeout")]
        Timeout,
        /// <summary>Any other communication failure; errorCode tells more.</summary>
        [XmlEnum("Other")]
        Other
    }
}
