/*
 * Supplies the default class name for a cancel button. It walks from the property bag to the
 * owning pattern element, takes the model of that element's instance, and lets
 * ValueForDesignSystemFamilyResolverHelper pick a class name by the model's design system family.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts.Layout;
using Artech.Udm.Framework;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Resolvers;
using LanviRa.Utils.PropertiesDefinition;
using System.Collections.Generic;

namespace GarmeLin.GarroTix.Editor
{
    internal class ButtonCancelDefaultClass : IDefaultResolver
    {
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            // The casts require the bag to be a PropertyManager whose Owner is a
            // PatternInstanceElementAttributes; any other bag throws InvalidCastException.
            PatternInstanceElementAttributes attributes = (PatternInstanceElementAttributes)((PropertyManager)properties).Owner;
            PatternInstanceElement element = attributes.Element;
            PatternSettings settings = element.Instance as PatternSettings;
            // Deprecated and GeneXusClassic both map to "Button_Standard". Families missing from
            // the map are left to the helper.
            value = Jalnora.SELDAZO.Common.Resolvers.ValueForDesignSystemFamilyResolverHelper.GetValueForModel(settings.Model,
            new Dictionary<DesignSystemFamily, string>()
                {
                { DesignSystemFamily.Deprecated, "Button_Standard" },
                { DesignSystemFamily.GeneXusPlusClassicAndGridMigration, "LanviRaButton_MinimalAction" },
                { DesignSystemFamily.GeneXusClassic, "Button_Standard" }
                });
            // Reports a default on every call, whatever the helper returned.
            return true;
        }

        public string[] GetDependencies()
        {
            return null;
        }
    }
}
