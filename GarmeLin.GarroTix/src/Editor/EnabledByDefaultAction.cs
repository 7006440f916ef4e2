/*
 * Decides whether an action element starts enabled and adjusts how that property is labelled.
 * GetDefaultValue takes EnabledByDefault from a registered action. Otherwise Refresh and Display
 * take a per-family bool, and every other name gets true. The definition-taking IsVisible always
 * returns true but renames the property for elements whose Type is ActionDisplay. The other
 * overload just returns true.
 */
using System;
using System.Collections.Generic;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.StandardAction;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Resolvers;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils.PropertiesDefinition;

namespace GarmeLin.GarroTix.Editor
{
	class EnabledByDefaultAction: IDefaultResolver, IVisibleResolver2, IVisibleResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			string actionName = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Name;

			var model = ResolverHelper.GetModel(properties);

			value = null;

			ActionBase action = null;
			if (Collection.IsDefined(actionName, out action))
				value = action.EnabledByDefault;
			else
			{
				switch (actionName)
				{
					// Special cases
					case "Refresh":
						// Refresh and Display use identical tables: false for NextGeneration and
						// true for None.
						value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel(model, new Dictionary<DesignSystemFamily, bool>
						{
							{DesignSystemFamily.NextGeneration, false },
							{DesignSystemFamily.None, true }
						});
						break;
					case "Display":
						value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel(model, new Dictionary<DesignSystemFamily, bool>
						{
							{DesignSystemFamily.NextGeneration, false },
							{DesignSystemFamily.None, true }
						});
						break;
					default:
						// Any unlisted name, known or not, is enabled by default.
						value = true;
						break;
				}
			}

			// Unlike most sibling resolvers, the result depends on value; since the default branch
			// sets true, that path always returns true.
			return value != null;
		}

		public string[] GetDependencies()
		{
			return null;
		}

		public bool IsVisible(IPropertyBag properties, PropDefinition definition)
		{
			var pm = properties as PropertyManager;
			var attributes = pm.Owner as Artech.Packages.Patterns.Objects.PatternInstanceElementAttributes;
			// This branches on the element's Type, not on its Name as GetDefaultValue does.
			string actionType = attributes.Element.Type;
			if (actionType == "ActionDisplay")
			{
				// The label is changed on the definition object passed in; the property stays
				// visible for every type.
				definition.DisplayName = "Enabled by Default (Standalone display action)";
			}

			return true;
		}

		public bool IsVisible(IPropertyBag properties)
		{
			return true;
		}
	}
}
