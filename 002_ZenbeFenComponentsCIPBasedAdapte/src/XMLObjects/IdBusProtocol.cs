/*
 * XML-serializable holder for a bus protocol name; its constructor sets a fixed CIP EtherNet/IP
 * value.
 */
using System;
using System.Xml.Serialization;

namespace ZenbeFen.Components.CIPBasedAdapter.XMLObjects
{
    [Serializable()]
    public class IdBusProtocol
    {
        [XmlAttribute(Namespace = "x-schema:FDTCIPIdentSchema.xml")]
        public string busProtocol;

        public IdBusProtocol()
        {
            busProtocol = "protocol_CIP_EthernetIP";

        }
    }
}
