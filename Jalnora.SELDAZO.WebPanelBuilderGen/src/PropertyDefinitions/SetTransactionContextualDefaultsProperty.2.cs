/*
 * Declares the boolean SetTransactionContextualDefaults property. Its visibility resolver reports
 * it visible only when the property bag holds a non-null BaseTrn object reference.
 */
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Entities;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class SetTransactionContextualDefaultsProperty : LanviRa.Utils.Property<bool>
    {
        static SetTransactionContextualDefaultsProperty()
        {
            SetTransactionContextualDefaultsProperty.Instance = new SetTransactionContextualDefaultsProperty
            {
            };
        }

        private class MyResolvers : IVisibleResolver
        {
            private string[] dependencies;

            public MyResolvers()
            {
                // BaseTrn is listed because IsVisible reads that property.
                dependencies = new string[] { "BaseTrn" };
            }

            public string[] GetDependencies()
            {
                return dependencies;
            }

            public bool IsVisible(IPropertyBag properties)
            {
                // A null BaseTrn reference makes IsVisible return false.
                return properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("BaseTrn") != null;
            }
        }
    }
}
