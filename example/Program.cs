/*
 * Starts an echo server on top of the ABP module system. The host is built with `EchoModule`, the
 * ABP application is initialized against the built service provider, and then the resolved
 * `ISocketServer` is started under the name "Echo". `EchoHandler` receives each session's events,
 * logs them to the console and writes every received packet back to the same client.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Volo.Abp;
using Volo.Abp.Modularity;
using Zalvotia.Abp.SocketServer;
using Zalvotia.Abp.SocketServer.NewlifeNet.Example;

var builder = Host.CreateApplicationBuilder(args);
var application = await builder.Services.AddApplicationAsync<EchoModule>();
var host = builder.Build();
await application.InitializeAsync(host.Services);
// The port is the first command-line argument, or 5000 when there are no arguments; a non-numeric
// argument makes `int.Parse` throw before the server starts.
host.Services.GetRequiredService<ISocketServer>().Start("Echo", args.Length > 0 ? int.Parse(args[0]) : 5000);
await host.RunAsync();

namespace Zalvotia.Abp.SocketServer.NewlifeNet.Example
{
    /// <summary>
    /// The caller's module: supplies the handler for each session.
    /// </summary>
    [DependsOn(typeof(SocketServerNewlifeNetModule))]
    public class EchoModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            // Transient registration gives each resolution a new `EchoHandler`, so a
            // per-connection handler keeps its own `Client`, `Address` and `SessionId`.
            context.Services.AddTransient<ISocketSessionHandler, EchoHandler>();
        }
    }

    /// <summary>
    /// Writes each event to the console and sends every packet back.
    /// </summary>
    public class EchoHandler : ISocketSessionHandler
    {
        public Socket Client { get; set; }

        public IPAddress Address { get; set; }

        public int SessionId { get; set; }

        public void OnConnected() => Console.WriteLine($"[{SessionId}] connected from {Address}");

        public void OnDisconnected() => Console.WriteLine($"[{SessionId}] disconnected");

        public void OnReceive(byte[] data)
        {
            Console.WriteLine($"[{SessionId}] received {Encoding.UTF8.GetString(data)}");
            // The whole received array is sent back unchanged on the session's own socket.
            Client.Send(data);
        }
    }
}
