// Stand-in for the host IDE SDK: where plug-ins register the services they offer for entities and attributes (held in
// memory, in registration order).
using System.Collections.Generic;
using Artech.Architecture.Common.Services;

namespace Artech.Architecture.UI.Framework
{
    public static class PluginServiceCoordinator
    {
        public static List<IEntityService> EntityServices { get; } = new List<IEntityService>();
        public static List<IAttributeService> AttributeServices { get; } = new List<IAttributeService>();
        public static List<IPhysicalAttributeService> PhysicalAttributeServices { get; } = new List<IPhysicalAttributeService>();

        public static void RegisterServices(IEnumerable<IEntityService> entityServices, IEnumerable<IAttributeService> attributeServices, IEnumerable<IPhysicalAttributeService> physicalAttributeServices)
        {
            EntityServices.AddRange(entityServices);
            AttributeServices.AddRange(attributeServices);
            PhysicalAttributeServices.AddRange(physicalAttributeServices);
        }
    }
}
