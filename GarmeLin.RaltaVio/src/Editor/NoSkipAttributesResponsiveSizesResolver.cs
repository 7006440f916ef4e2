/*
 * Computes default responsive sizes for an attributes section. The property is visible only when
 * generating responsive output. GetDefaultValue gathers the table elements under the owner element
 * and marks the filter attributes among them. It then asks TabularWebFormHelper for default sizes
 * and copies them into a new RaltaVioResponsiveSizes. No default is reported when the helper
 * returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Entities;
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using GarmeLin.RaltaVio.Helpers;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using GarmeLin.RaltaVio;
using Artech.Common.Collections;
using GarmeLin.SELDAZO.Common;
namespace GarmeLin.RaltaVio.Editor
{
	internal class NoSkipAttributesResponsiveSizesResolver : IDefaultResolver, IVisibleResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			value = null;
			PatternInstanceElementAttributes attribute = ((properties) as PropertyManager).Owner as PatternInstanceElementAttributes;
			IBaseCollection<IK2BInstanceElement> elements =TabularAbstractFormHelper.GetTableElements(attribute.Element);
			// The flags are updated as a side effect every time the default is computed, on the
			// same element collection the sizes are taken from.
			UpdateForceDisplayInProperty(attribute, elements);
			ResponsiveSizes layoutObject = TabularWebFormHelper.GetDefaultResponsiveSizesValueForAttributesSection(elements,attribute.Element.Instance.Model);

			if(layoutObject != null)
			{
				RaltaVioResponsiveSizes responsiveSizesValue = new RaltaVioResponsiveSizes();
				// The new object's Values are cleared before copying, so the result holds exactly
				// the helper's values and nothing the constructor may have added.
				responsiveSizesValue.Values.Clear();
				responsiveSizesValue.Values.AddRange(layoutObject.Values);
				value = responsiveSizesValue;
			}
			return value != null;
		}

		/// <summary>
		/// Walks up from the owner element to the nearest ancestor of type "Filter". If that
		/// ancestor's parent has a child of type "Attributes", every FilterAttributeElement in
		/// elements gets ForceDisplayInPropertyValidity set to true. Without a Filter ancestor
		/// nothing changes.
		/// </summary>
		private static void UpdateForceDisplayInProperty(PatternInstanceElementAttributes owner, IEnumerable<IK2BInstanceElement> elements)
		{
			var filter = owner.Element;
			while (filter != null && filter.Type != "Filter")
				filter = filter.Parent;
			if (filter != null)
			{
				bool isAttributesSectionSelected = filter.Parent.Children.Any(c => c.Type == "Attributes");
				if (isAttributesSectionSelected)
				{
					var filterAttributes = elements.OfType<FilterAttributeElement>();
					foreach (var filterAttribute in filterAttributes)
					{
						filterAttribute.ForceDisplayInPropertyValidity = true;
					}
				}
			}
		}

		public bool IsVisible(IPropertyBag properties)
		{
			return ResolversHelper.IsGeneratingResponsive(properties);
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}
}
