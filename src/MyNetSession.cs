/*
 * Wraps each NewLife network session and forwards its events to an ISocketSessionHandler resolved
 * from the service provider. The constructor copies the client, remote address and session ID onto
 * the handler. After that, connect, disconnect and receive callbacks are passed on to it as they
 * arrive.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using NewLife.Data;
using NewLife.Net;

namespace Zalvotia.Abp.SocketServer.NewlifeNet
{
    
    internal class MyNetSession : NetSession
    {
        
        private readonly ISocketSessionHandler _sessionHandler;

        public MyNetSession(IServiceProvider serviceProvider, ISocketSession session)
        {
            // Each session resolves its own handler, so whether handlers share state depends on
            // how ISocketSessionHandler is registered.
            _sessionHandler = serviceProvider.GetService<ISocketSessionHandler>();
            _sessionHandler.Client = session.Client;
            _sessionHandler.Address = session.Remote.Address;
            _sessionHandler.SessionId = session.ID;
        }

        protected override void OnConnected()
        {
            base.OnConnected();
            // The base class finishes its connect handling before the handler is told.
            _sessionHandler.OnConnected();
        }

        protected override void OnDisconnected(string reason)
        {
            // The handler is notified before base teardown runs, while the session is still
            // intact.
            _sessionHandler.OnDisconnected();
            base.OnDisconnected(reason);
        }

        protected override void OnReceive(ReceivedEventArgs e)
        {
            // The array is sized by the packet's Total, so the whole payload is copied into a
            // standalone array for the handler.
            var bytes = new byte[e.Packet.Total];
            e.Packet.ReadBytes(bytes);
            _sessionHandler.OnReceive(bytes);
        }
    }
}
