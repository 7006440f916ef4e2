/*
 * Chooses the default class name for a search button by mapping the design system family of the
 * element's model through ValueForDesignSystemFamilyResolverHelper. It reads the model in the same
 * way as the other button resolvers.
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
    internal class ButtonSearchDefaultClass : IDefaultResolver
    {
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            PatternInstanceElementAttributes attributes = (PatternInstanceElementAttributes)((PropertyManager)properties).Owner;
            PatternInstanceElement element = attributes.Element;
            // The instance must be a PatternSettings. Otherwise the `as` gives null and reading
            // Model throws NullReferenceException.
            KBModel model = (element.Instance as PatternSettings).Model;

            // Of the three button maps, only this one has a GeneXusWorks entry. It uses
            // "LanviRaButton_MainAction", the class the confirm button uses for
            // GeneXusPlusClassicAndGridMigration.
            value = Jalnora.SELDAZO.Common.Resolvers.ValueForDesignSystemFamilyResolverHelper.GetValueForModel(model,
            new Dictionary<DesignSystemFamily, string>()
                {
                { DesignSystemFamily.GeneXusWorks, "LanviRaButton_MainAction" },
                { DesignSystemFamily.GeneXusPlusClassicAndGridMigration, "LanviRaButton_GridSearch" },
                { DesignSystemFamily.GeneXusClassic, "Button_Standard" }
                });

            // Reports a default unconditionally.
            return true;
        }

        public string[] GetDependencies()
        {
            return null;
        }
    }
}
