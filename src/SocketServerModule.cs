using Volo.Abp.Modularity;

namespace Zalvotia.Abp.SocketServer
{
    /// <summary>
    /// Socket服务端模块
    /// </summary>
    public class SocketServerModule : AbpModule
    {
    }
}
