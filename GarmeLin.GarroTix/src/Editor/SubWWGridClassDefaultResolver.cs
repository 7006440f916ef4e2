/*
 * Supplies the default grid class for an element. It maps the design system family of the
 * instance's model to a class name through ValueForDesignSystemFamilyResolverHelper.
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
    public class SubWWGridClassDefaultResolver : IDefaultResolver
    {
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            PatternInstanceElementAttributes attributes = (PatternInstanceElementAttributes)((PropertyManager)properties).Owner;
            // Reads the model through PatternInstance, whereas the button resolvers go through
            // PatternSettings.
            KBModel targetModel = (attributes.Element.Instance as PatternInstance).Model;

            // Deprecated maps to "Grid_WorkWith" and GeneXusClassic to "Grid_SubWorkWith". Other
            // families are left to the helper.
            value = Jalnora.SELDAZO.Common.Resolvers.ValueForDesignSystemFamilyResolverHelper.GetValueForModel(targetModel,
                   new Dictionary<DesignSystemFamily, string>()
                      {
                        { DesignSystemFamily.Deprecated, "Grid_WorkWith" },
                        { DesignSystemFamily.GeneXusClassic, "Grid_SubWorkWith" }
                      });

            // Reports a default on every call.
            return true;
        }

        public string[] GetDependencies()
        {
            return null;
        }
    }
}
