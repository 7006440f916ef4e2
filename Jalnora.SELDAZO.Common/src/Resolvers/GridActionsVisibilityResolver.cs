/*
 * Supplies both the default and the visibility of a grid actions setting from the design system
 * family.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Utils.PropertiesDefinition;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.Common.Resolvers
{
    internal class GridActionsVisibilityResolver : IDefaultResolver, IVisibleResolver
    {
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            // Bootstrap, and Modern3_2_0 through the fallback chain, get OnRowHover; SELDAZOModern
            // falls back to Legacy and gets Always.
            value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel(ResolverHelper.GetModel(properties), new Dictionary<DesignSystemFamily, GridActionsVisibility>
            {
                [DesignSystemFamily.Bootstrap] = GridActionsVisibility.OnRowHover,
                [DesignSystemFamily.Legacy] = GridActionsVisibility.Always,
            });

            return value != null;
        }

        public string[] GetDependencies()
        {
            // Lists the family property, since the visibility check reads it.
            return new string[] { DesignSystemFamilyProperty.Instance.Name };
        }

        /// <summary>
        /// Hidden for Legacy and when the family property holds no DesignSystemFamily; any other
        /// family shows it.
        /// </summary>
        public bool IsVisible(IPropertyBag properties)
        {
            return DesignSystemFamilyProperty.Instance.GetValue(properties) is DesignSystemFamily family && family != DesignSystemFamily.Legacy;
        }
    }
}
