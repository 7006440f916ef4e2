/*
 * Picks the default class name for a confirm button from the design system family of the element's
 * model. It follows the same owner-to-model path as the cancel and search button resolvers.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts.Layout;
using Artech.Udm.Framework;
using System.Collections.Generic;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Resolvers;
using LanviRa.Utils.PropertiesDefinition;


namespace GarmeLin.GarroTix.Editor
{
    internal class ButtonConfirmDefaultClass : IDefaultResolver
    {
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            // Throws InvalidCastException unless the bag is a PropertyManager owned by a
            // PatternInstanceElementAttributes.
            PatternInstanceElementAttributes attributes = (PatternInstanceElementAttributes)((PropertyManager)properties).Owner;
            PatternInstanceElement element = attributes.Element;
            PatternSettings settings = element.Instance as PatternSettings;
            // Unlike the cancel button map, there is no Deprecated entry here, so that family gets
            // whatever the helper gives for unmapped families.
            value =Jalnora.SELDAZO.Common.Resolvers.ValueForDesignSystemFamilyResolverHelper.GetValueForModel(settings.Model,
            new Dictionary<DesignSystemFamily, string>()
                {
                { DesignSystemFamily.GeneXusPlusClassicAndGridMigration, "LanviRaButton_MainAction" },
                { DesignSystemFamily.GeneXusClassic, "Button_Standard" }
                });
            // A default is reported on every call.
            return true;
        }

        public string[] GetDependencies()
        {
            return null;
        }
    }
}
