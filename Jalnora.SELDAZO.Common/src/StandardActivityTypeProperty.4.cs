/*
 * Holds a StandardActivityType property with one shared instance. Its nested resolver depends on
 * "gxobject" but ignores the bag and always returns StandardActivityType.None as the default.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
    public class StandardActivityTypeProperty : Property<StandardActivityType>
    {
        public static StandardActivityTypeProperty Instance { get; } = new StandardActivityTypeProperty();

        static readonly string[] dependencies = new string[] { "gxobject" };

        private class LocalDefaultResolver : IDefaultResolver
        {
            public string[] GetDependencies() => StandardActivityTypeProperty.dependencies;

            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                value = StandardActivityType.None;
                // Returning true means the default is always reported.
                return true;
            }
        }
    }
}
