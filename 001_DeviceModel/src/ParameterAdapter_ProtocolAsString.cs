/*
 * Converts to the fixed protocol name CIP whenever used as text.
 */
using CoDIA.BasicDataTypes;

public class ParameterAdapter_ProtocolAsString
{
    public override string ToString()
    {
        return "CIP";
    }
}
