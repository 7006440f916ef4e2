// Stand-in for the host IDE SDK: a service a plug-in offers for entities (registered with PluginServiceCoordinator).
namespace Artech.Architecture.Common.Services
{
    public interface IEntityService
    {
    }
}
