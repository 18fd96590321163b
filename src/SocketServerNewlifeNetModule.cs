/*
 * Declares the ABP module for the NewLife-backed socket server. DependsOn makes ABP configure
 * SocketServerModule first. ConfigureServices reads the configuration and the singleton host
 * environment from the service collection.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using NewLife.Net;
using Volo.Abp.Modularity;

namespace Zalvotia.Abp.SocketServer.NewlifeNet
{
    /// <summary>
    /// Socket服务端NewlifeNet模块
    /// </summary>
    [DependsOn(typeof(SocketServerModule))]
    public class SocketServerNewlifeNetModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            var configuration = context.Services.GetConfiguration();
            var hostEnvironment = context.Services.GetSingletonInstance<IHostEnvironment>();
        }
    }
}
