namespace Zalvotia.Abp.SocketServer
{
    /// <summary>
    /// Socket server that listens on a port.
    /// </summary>
    public interface ISocketServer
    {
        void Start(int port);

        void Start(string name, int port);
    }
}
