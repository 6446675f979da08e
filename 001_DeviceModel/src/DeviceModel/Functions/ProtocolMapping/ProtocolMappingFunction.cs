namespace DeviceModel.Functions.ProtocolMapping
{
    public enum Connectionstate
    {
        Idle,
        New = Idle, // the initial state, as ProtocolMappingService names it
        Active,
        Aborted,
        Disposed
    }

    public delegate void TriggerActivationLoop();
}
