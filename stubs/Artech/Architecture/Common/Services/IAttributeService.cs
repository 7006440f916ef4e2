// Stand-in for the host IDE SDK: a service a plug-in offers for attributes (registered with PluginServiceCoordinator).
namespace Artech.Architecture.Common.Services
{
    public interface IAttributeService
    {
    }
}
