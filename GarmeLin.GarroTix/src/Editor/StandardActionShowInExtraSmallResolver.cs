/*
 * Defaults the show-in-extra-small flag of an action element to true. The exception is the element
 * named Export, whose flag comes from GetValueForModel with true for Bootstrap3 and None and false
 * for NextGeneration. It reports success in every case.
 */
using System.Collections.Generic;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.StandardAction;
using Jalnora.SELDAZO.Common.Resolvers;
using LanviRa.Utils.PropertiesDefinition;

namespace GarmeLin.GarroTix.Editor
{
    public class StandardActionShowInExtraSmallResolver : IDefaultResolver
    {
        #region IDefaultResolver Members

        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            // true is the starting value, kept for every name other than Export.
            value = true;
            var pm = properties as PropertyManager;
			var attributes = pm.Owner as PatternInstanceElementAttributes;
            
			if (attributes.Element.Name == "Export")
            {
				// The model is read straight from the element's instance, not through
				// ResolverHelper.GetModel, and only on the Export path.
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

        #endregion
    }
}
