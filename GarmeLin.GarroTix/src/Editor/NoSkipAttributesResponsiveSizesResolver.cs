using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers;
using GarmeLin.GarroTix.Helpers;
using System.Collections.Generic;
using System.Linq;

namespace GarmeLin.GarroTix.Editor
{
	/// <summary>
	/// Defaults the responsive sizes of the attributes section, copying the sizes computed from the
	/// table elements into a K2BESResponsiveSizes.
	/// </summary>
	class NoSkipAttributesResponsiveSizesResolver : IDefaultResolver, IResolver, IVisibleResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			value = null;
			PatternInstanceElementAttributes attributes = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;
			IEnumerable<IK2BInstanceElement> tableElements = TabularAbstractFormHelper.GetTableElements(attributes.Element);

			// BI108948: set the forceDisplayInProperty property from the filter (NextButtonAndPreviousButtonFromFilter.htm)
			UpdateForceDisplayInProperty(attributes, tableElements);

			Artech.Genexus.Common.CustomTypes.ResponsiveSizes responsiveSizes = GarmeLin.SELDAZO.Common.Helpers.Form.TabularWebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(tableElements, attributes.Element.Instance.Model);

			if (responsiveSizes != null)
			{
				K2BESResponsiveSizes resultSizes = new K2BESResponsiveSizes();
				// The new object's own initial values are cleared so only the computed sizes
				// remain.
				resultSizes.Values.Clear();
				resultSizes.Values.AddRange(responsiveSizes.Values);
				value = resultSizes;
			}

			return value != null;
		}

		private static void UpdateForceDisplayInProperty(PatternInstanceElementAttributes owner, IEnumerable<IK2BInstanceElement> elements)
		{
			// BI108948: set the forceDisplayInProperty property from the filter (NextButtonAndPreviousButtonFromFilter.htm)
			PatternInstanceElement filterElement = owner.Element;
			// Walks up from the owner to the nearest Filter ancestor; none found means nothing is
			// changed.
			while (filterElement != null && filterElement.Type != "Filter")
				filterElement = filterElement.Parent;

			// Applies only when the Filter's parent also has an Attributes child.
			if ((filterElement != null) && (filterElement.Parent.Children.Any(c => c.Type == "Attributes")))
			{
				foreach (FilterAttributeElement el in elements.OfType<FilterAttributeElement>()) // set get the filter atts, since they can be in multiple parts (when there are tabs)
					el.ForceDisplayInPropertyValidity = true; // managing the individual validity, instead of a single filter element validity only
			}
		}

		public bool IsVisible(IPropertyBag properties)
		{
			return GarmeLin.SELDAZO.Common.Helpers.ResolversHelper.IsGeneratingResponsive(properties);
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}
}
