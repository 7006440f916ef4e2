/*
 * Chooses by design system family whether the session stack is used by default. It maps the
 * element's model through ValueForDesignSystemFamilyResolverHelper: false for
 * GeneXusPlusClassicAndGridMigration and true for GeneXusClassic.
 */
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Resolvers;
using LanviRa.Utils.PropertiesDefinition;

namespace GarmeLin.GarroTix.Editor
{
    public class UseSessionStackResolver : IDefaultResolver
    {
        #region IDefaultResolver Members

        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            PatternInstanceElementAttributes attributes = (PatternInstanceElementAttributes)((PropertyManager)properties).Owner;
            PatternInstanceElement element = attributes.Element;
            // The instance must be a PatternSettings, since Model is read from it without a null
            // check.
            PatternSettings settings = element.Instance as PatternSettings;
            KBModel model = settings.Model;
            // The map holds bool values, so the helper's result is unboxed and then boxed again
            // into value.
            value = (bool)Jalnora.SELDAZO.Common.Resolvers.ValueForDesignSystemFamilyResolverHelper.GetValueForModel(model,
                        new Dictionary<DesignSystemFamily, bool>()
                           {
                        { DesignSystemFamily.GeneXusPlusClassicAndGridMigration, false },
                        { DesignSystemFamily.GeneXusClassic, true }
                        });

            // A boxed bool is never null, so this returns true whenever the line above completes.
            return (value != null);
        }

        public string[] GetDependencies()
        {
            return null;
        }


        #endregion
    }
}
