using ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.Support;

namespace ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.ProvidedService.ProtocolSpecific
{
    /// <summary>
    /// Modbus plugin (BusAddress 'ModbusTCP', 'ModbusSerial'). Holds no bus logic yet: the module
    /// starts with the tag as bus parameter and the FDT requests are answered "not implemented for
    /// ModbusTCP" or "... ModbusSerial".
    /// </summary>
    public class Modbus : PlainProtocolSpecifics
    {
        /// <summary>
        /// Physical form of the Modbus.
        /// </summary>
        public enum eModbusType
        {
            TCP,
            Serial
        };

        internal Modbus(eModbusType modbusType)
            : base("Modbus" + modbusType.ToString())
        {
        }
    }
}
