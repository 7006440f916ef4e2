/*
 * Supplies the default layout for an action element: it walks from the property manager to the
 * owning element attributes, reads the element's name and its settings instance's model, and for
 * Insert asks the design-family helper to pick from a per-family table.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Resolvers;
using GarmeLin.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils.PropertiesDefinition;
using System.Collections.Generic;

namespace GarmeLin.RaltaVio.Editor
{
    /// <summary>
    /// Only the Insert action gets a layout default per design family. Other actions and unlisted
    /// families leave the property unresolved.
    /// </summary>
    internal class ActionLayoutSettingsResolver : IDefaultResolver
    {
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            // Throws if the bag is not a PropertyManager or its owner is not element attributes.
            PatternInstanceElementAttributes att = ((properties) as PropertyManager).Owner as PatternInstanceElementAttributes;
            string elementName = att.Element.Name;
            var model = (att.Element.Instance as PatternSettings).Model;
            value = null;

            if (elementName == "Insert")
            {
                value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel(model, new Dictionary<DesignSystemFamily, string>
                {
                    {DesignSystemFamily.EvoSentillo, "Top (Right)"},
                    {DesignSystemFamily.Unanimo, "Grid-Associated (Left)" },
                    {DesignSystemFamily.Legacy, "Top (Right)"}
                });
            }

            // True only when the helper produced a value.
            return value != null;
        }

        public string[] GetDependencies()
        {
            return null;
        }
    }
}
