/*
 * Defaults the show-in-small flag of an action element to true, except for the element named
 * Export. Export's flag comes from GetValueForModel with true for Bootstrap3 and None and false
 * for NextGeneration, the same table as StandardActionShowInExtraSmallResolver. It reports success
 * whatever the result.
 */
using System.Collections.Generic;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.StandardAction;
using Jalnora.SELDAZO.Common.Resolvers;
using LanviRa.Utils.PropertiesDefinition;

namespace GarmeLin.GarroTix.Editor
{
    public class StandardActionShowInSmallResolver : IDefaultResolver
    {
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            // Every name other than Export keeps this true.
            value = true;
            var pm = properties as PropertyManager;
            var attributes = pm.Owner as PatternInstanceElementAttributes;

			if (attributes.Element.Name == "Export")
			{
				// The model is taken from the element's instance, and only once the name is known
				// to be Export.
				var model = attributes.Element.Instance.Model;
				value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel(model, new Dictionary<DesignSystemFamily, bool>
				{
					{DesignSystemFamily.Bootstrap3, true },
					{DesignSystemFamily.NextGeneration, false},
					{DesignSystemFamily.None, true }
				});
			}			

			return true;
        }

        public string[] GetDependencies()
        {
            return null;
        }
    }
}
