// Stand-in for the host IDE SDK: the references that property values of an entity make to objects.
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;

namespace Artech.Architecture.Common.Helpers
{
    public static class PropertyReferences
    {
        public static IEnumerable<EntityReference> GetReferences(KBModel model, EntityKey key, PropertiesObject properties) => KBObject.GetPropertiesReferences(model, key, properties);
    }
}
