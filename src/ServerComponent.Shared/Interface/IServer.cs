namespace ServerComponent.Shared.Interface
{
    /// <summary>
    /// A server component the service starts and stops (ConnectorService).
    /// </summary>
    public interface IServer
    {
        void Start();
        void Stop();
    }
}
