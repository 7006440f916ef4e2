/*
 * Picks the default button class for a pattern action element. A registered action computes it
 * with ButtonClass(model). Otherwise the element's name selects a table keyed by
 * DesignSystemFamily that is handed to GetValueForModel. Names outside the switch, including plain
 * Update and Delete, get null.
 */
using System.Collections.Generic;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.StandardAction;
using Jalnora.SELDAZO.Common.Resolvers;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils.PropertiesDefinition;

namespace GarmeLin.GarroTix.Editor
{
	class ButtonClassResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			string actionName = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Name;
			var model = ResolverHelper.GetModel(properties);

			value = null;

			ActionBase action = null;
			if (Collection.IsDefined(actionName, out action))
				value = action.ButtonClass(model);
			else
			{
				switch (actionName)
				{
					case "Insert":
						// Insert is the only case listing three families; its None entry is an
						// empty string, a value distinct from the null that unmatched names get.
						value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel(model, new Dictionary<DesignSystemFamily, string>
						{
							{DesignSystemFamily.Bootstrap3, "LanviRaAction_AddNew"},
							{DesignSystemFamily.NextGeneration, "LanviRaButton_MainAction"},
							{DesignSystemFamily.None, "" }
						});
						break;
					case "Export":
					case "Report":
						// Export and Report share one table whose None entry is null rather than a
						// class name.
						value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel(model, new Dictionary<DesignSystemFamily, string>
						{
							{DesignSystemFamily.Bootstrap3, "Button_Standard"},
							{DesignSystemFamily.None, null }
						});
						break;
					//Two pane actions do not use button
					case "TabularUpdate":
					case "TabularDelete":
					case "TwoPaneUpdate":
					case "TwoPaneDelete":
						// The entries are the reverse of Export's: Bootstrap3 maps to an empty
						// string and None maps to Button_Standard.
						value = ValueForDesignSystemFamilyResolverHelper.GetValueForModel(model, new Dictionary<DesignSystemFamily, string>
						{
							{DesignSystemFamily.Bootstrap3, ""},
							{DesignSystemFamily.None, "Button_Standard" }
						});
						break;
					default:
						value = null;
						break;
				}
			}

			// True is returned even when value is null.
			return true;
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}
}
