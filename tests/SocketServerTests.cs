/*
 * Integration tests that run the socket server module inside a generic host and record what
 * handlers see. `InitializeAsync` builds and initializes a fresh host before each test, and
 * `DisposeAsync` disposes it afterwards. Every handler event pushes a `(handler, text)` pair into
 * one shared `Recorder` queue. The tests connect `TcpClient`s on loopback and pull those pairs in
 * order with `Next`, checking both the text and which handler instance produced it. Each test uses
 * its own port.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Volo.Abp;
using Volo.Abp.Modularity;
using Xunit;

namespace Zalvotia.Abp.SocketServer.NewlifeNet.Tests
{
    public class SocketServerTests : IAsyncLifetime
    {
        /// <summary>
        /// Subclassing gives the queue its own type, so it can be registered as a singleton and
        /// injected into handlers by constructor.
        /// </summary>
        public class Recorder : BlockingCollection<(RecordingHandler, string)>;

        /// <summary>
        /// No `Equals` override here, so tuple comparisons in the tests match handlers by
        /// reference.
        /// </summary>
        public class RecordingHandler(Recorder recorder) : ISocketSessionHandler
        {
            public Socket Client { get; set; }
            public IPAddress Address { get; set; }
            public int SessionId { get; set; }
            public void OnConnected() => recorder.Add((this, "connected"));
            public void OnDisconnected() => recorder.Add((this, "disconnected"));
            /// <summary>
            /// Decodes the payload as ASCII, which fits the ASCII-only payloads the tests send.
            /// </summary>
            public void OnReceive(byte[] data) => recorder.Add((this, Encoding.ASCII.GetString(data)));
        }

        [DependsOn(typeof(SocketServerNewlifeNetModule))]
        public class TestModule : AbpModule
        {
            public override void ConfigureServices(ServiceConfigurationContext context)
            {
                context.Services.AddSingleton<Recorder>();
                // Transient registration means two sessions yield two distinct handler instances,
                // which `Start_ResolvesOneHandlerPerSession` depends on.
                context.Services.AddTransient<ISocketSessionHandler, RecordingHandler>();
            }
        }

        private IHost _host;

        public async Task InitializeAsync()
        {
            var builder = Host.CreateApplicationBuilder();
            var application = await builder.Services.AddApplicationAsync<TestModule>();
            _host = builder.Build();
            await application.InitializeAsync(_host.Services);
        }

        public Task DisposeAsync()
        {
            _host.Dispose();
            return Task.CompletedTask;
        }

        [Fact]
        public async Task NamedStart_DeliversOneSessionsLife()
        {
            _host.Services.GetRequiredService<ISocketServer>().Start("Test", 15061);
            var (client, handler) = await ConnectAsync(15061);
            Assert.True(handler.SessionId > 0);
            Assert.Equal(IPAddress.Loopback, handler.Address);
            Assert.NotNull(handler.Client);
            client.GetStream().Write("hello"u8);
            // Waiting for "hello" before writing "world" keeps the two writes as separate receive
            // events.
            Assert.Equal((handler, "hello"), Next());
            client.GetStream().Write("world"u8);
            Assert.Equal((handler, "world"), Next());
            client.Close();
            Assert.Equal((handler, "disconnected"), Next());
        }

        [Fact]
        public async Task Start_ResolvesOneHandlerPerSession()
        {
            _host.Services.GetRequiredService<ISocketServer>().Start(15062);
            var (first, firstHandler) = await ConnectAsync(15062);
            var (second, secondHandler) = await ConnectAsync(15062);
            Assert.NotEqual(firstHandler.SessionId, secondHandler.SessionId);
            second.GetStream().Write("two"u8);
            // Sending on the second connection first shows that data is routed to the handler of
            // the connection that sent it.
            Assert.Equal((secondHandler, "two"), Next());
            first.GetStream().Write("one"u8);
            Assert.Equal((firstHandler, "one"), Next());
        }

        private async Task<(TcpClient, RecordingHandler)> ConnectAsync(int port)
        {
            var client = new TcpClient();
            await client.ConnectAsync(IPAddress.Loopback, port);
            // The handler is taken from the "connected" event, so connections must be made one at
            // a time to pair each client with its handler.
            var (handler, e) = Next();
            Assert.Equal("connected", e);
            return (client, handler);
        }

        private (RecordingHandler, string) Next()
        {
            // Times out after 5000 ms, so a missing event fails the test instead of blocking it
            // forever.
            Assert.True(_host.Services.GetRequiredService<Recorder>().TryTake(out var item, 5000));
            return item;
        }
    }
}
