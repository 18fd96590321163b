using System.Net;
using System.Net.Sockets;

namespace Zalvotia.Abp.SocketServer
{
    /// <summary>
    /// Supplied by the caller; one is resolved for each connection.
    /// </summary>
    public interface ISocketSessionHandler
    {
        Socket Client { get; set; }

        IPAddress Address { get; set; }

        int SessionId { get; set; }

        void OnConnected();

        void OnDisconnected();

        void OnReceive(byte[] data);
    }
}
