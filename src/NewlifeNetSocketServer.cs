/*
 * Runs a TCP server on NewLife's NetServer and registers it with ABP as a transient service. Each
 * accepted connection gets a MyNetSession, which uses the stored service provider to resolve its
 * own handler. The Start overloads set the port, and optionally the name, before the base Start
 * binds the listener. A successful start is logged with the name, protocol and port.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using NewLife.Net;
using Volo.Abp.DependencyInjection;

namespace Zalvotia.Abp.SocketServer.NewlifeNet
{
    public class NewlifeNetSocketServer : NetServer, ISocketServer, ITransientDependency
    {
        #region 服务开启

        private readonly IServiceProvider _serviceProvider;
        private readonly ILogger<NewlifeNetSocketServer> _logger;
        
        public NewlifeNetSocketServer(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
            _logger = serviceProvider.GetService<ILogger<NewlifeNetSocketServer>>();
            ProtocolType = NetType.Tcp;
        }

        protected override void OnStart()
        {
            base.OnStart();
            // This runs only after base.OnStart returns, so it is logged only once startup has
            // succeeded.
            _logger.LogInformation("[Socket启动成功] Name={0}, ProtocolType={1}, Port={2}", Name, ProtocolType, Port);
        }

        protected override INetSession CreateSession(ISocketSession session) => new MyNetSession(_serviceProvider, session);

        private MyNetSession GetSession(int id)
        {
            // Zero or negative IDs return null without a lookup; a session that is not a
            // MyNetSession also yields null.
            if (id <= 0) return null;
            return base.GetSession(id) as MyNetSession;
        }
        #endregion
        
        public void Start(int port)
        {
            Port = port;
            // Port is assigned first because the base Start reads it when it opens the listener.
            Start();
        }

        public void Start(string name, int port)
        {
            Name = name;
            Port = port;
            Start();
        }
    }
}
