/*
 * Supplies and gates the responsive-sizes property of a transaction's attributes section. The
 * default is computed by the tabular web-form helper from the section's table elements and copied
 * into a ValriRexResponsiveSizes, so the stored value has this pattern's own type; when the helper
 * gives null, no default is reported. The property is shown only when the instance's form is
 * responsive.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using GarmeLin.ValriRex.Helpers;
using System.Collections.Generic;

namespace GarmeLin.ValriRex.Editor
{
	public class NoSkipAttributesResponsiveSizesResolver : IDefaultResolver, IVisibleResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			value = null;
			PatternInstanceElementAttributes attributes = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;
			ResponsiveSizes defaultSizes = TabularWebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(TabularAbstractFormHelper.GetTableElements(attributes.Element), attributes.Element.Instance.Model);
			if (defaultSizes != null)
			{
				ValriRexResponsiveSizes result = new ValriRexResponsiveSizes();
				// Empties whatever the new object starts with, so the result holds exactly the
				// helper's values.
				result.Values.Clear();
				result.Values.AddRange(defaultSizes.Values);
				value = result;
			}
			return value != null;
		}

		public bool IsVisible(IPropertyBag properties)
		{
			PatternInstance instance = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance as PatternInstance;
			return ResponsivePropertiesVisibleResolverHelper.TrnFormInstanceIsResponsive(instance);
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}
}
