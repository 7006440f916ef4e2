// Stand-in for the host IDE SDK: a service a plug-in offers for physical (stored) attributes (registered with PluginServiceCoordinator).
namespace Artech.Architecture.Common.Services
{
    public interface IPhysicalAttributeService
    {
    }
}
