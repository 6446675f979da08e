/*
 * Declares the connection lifecycle states and a parameterless loop-trigger callback type.
 */
namespace DeviceModel.Functions.ProtocolMapping
{
    public enum Connectionstate
    {
        Idle,
        Active,
        Aborted,
        Disposed
    }

    public delegate void TriggerActivationLoop();
}
