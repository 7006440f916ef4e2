/*
 * Supplies the position property for a component: it defaults to "NewRow" and is visible only when
 * an entity manager element exists, generates its UI from components, and is not the element's
 * direct parent.
 */
using Artech.Common.Properties;
using Artech.Common.Framework.Commands;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using Artech.Architecture.Common.Descriptors;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Packages.Patterns;

namespace GarmeLin.GarroTix.Editor
{
	public class ComponentPositionResolver : ComponentsResolverBase, IVisibleResolver, IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			value = "NewRow";
			return true;
		}

		public string[] GetDependencies()
		{
			return new string[0];
		}

		public bool IsVisible(IPropertyBag properties)
		{
			PatternInstanceElement pattern = GetPatternElement(properties);
			PatternInstanceElement entityManager = GetEntityManagerElement(pattern);
			if (entityManager == null)
			{
				return false;
			}

			// A missing attribute, or any value other than "DefinedInComponents", hides the
			// property.
			if (entityManager.Attributes.GetPropertyValue<string>("componentsUIGeneration") != "DefinedInComponents")
			{
				return false;
			}

			// With the entity manager as the direct parent the property stays hidden; any other
			// parent shows it.
			return pattern.Parent != entityManager;
		}
	}
}
