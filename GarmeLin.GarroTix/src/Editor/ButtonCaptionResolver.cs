/*
 * Chooses the default caption for a pattern action element from its name. An action found by
 * Collection.IsDefined gives its own Caption. Otherwise a switch picks the text: Insert and the
 * Update and Delete families hand the model and a table keyed by DesignSystemFamily to
 * GetValueForModel, while the other listed names get one fixed text each. Names not listed leave
 * value null.
 */
using System.Collections.Generic;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.StandardAction;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix.Editor
{
	class ButtonCaptionResolver: IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			string actionName = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Name;
			// The model is obtained once here and used only by the three family-dependent branches
			// below.
			var model = Artech.Genexus.Common.Resolvers.ResolverHelper.GetModel(properties);

			value = null;

			ActionBase action = null;
			if (Collection.IsDefined(actionName, out action))
				value = action.Caption;
			else
			{
				switch (actionName)
				{
					case "Insert":
						// The table lists only NextGeneration and None; GetValueForModel is given
						// nothing but the model and this table to choose from.
						value = Jalnora.SELDAZO.Common.Resolvers.ValueForDesignSystemFamilyResolverHelper.GetValueForModel(model, new Dictionary<LanviRa.Utils.PropertiesDefinition.DesignSystemFamily, string>
						{
							{LanviRa.Utils.PropertiesDefinition.DesignSystemFamily.NextGeneration, "K2BT_InsertAction"},
							{LanviRa.Utils.PropertiesDefinition.DesignSystemFamily.None, "GXM_insert" }
						});
						break;
					case "Update":
					case "TabularUpdate":
					case "TwoPaneUpdate":
						value = Jalnora.SELDAZO.Common.Resolvers.ValueForDesignSystemFamilyResolverHelper.GetValueForModel(model, new Dictionary<LanviRa.Utils.PropertiesDefinition.DesignSystemFamily, string>
						{
							{LanviRa.Utils.PropertiesDefinition.DesignSystemFamily.NextGeneration, "K2BT_UpdateAction"},
							{LanviRa.Utils.PropertiesDefinition.DesignSystemFamily.None, "GXM_update" }
						});
						break;
					case "Delete":
					case "TabularDelete":
					case "TwoPaneDelete":
						// The None entry for Delete is GX_BtnDelete, not a GXM_ text like the
						// Insert and Update entries.
						value = Jalnora.SELDAZO.Common.Resolvers.ValueForDesignSystemFamilyResolverHelper.GetValueForModel(model, new Dictionary<LanviRa.Utils.PropertiesDefinition.DesignSystemFamily, string>
						{
							{LanviRa.Utils.PropertiesDefinition.DesignSystemFamily.NextGeneration, "K2BT_DeleteAction"},
							{LanviRa.Utils.PropertiesDefinition.DesignSystemFamily.None, "GX_BtnDelete" }
						});
						break;
					case "Display":
						value = "K2BT_DisplayAction";
						break;
					case "Export":
						value = "K2BT_ExportAction";
						break;
					case "Report":
						value = "K2BT_ReportAction";
						break;
					case "Refresh":
						value = "K2BT_RefreshAction";
						break;
					// ExportToCsv has a fixed caption here but has no case in
					// AlternateTextResolver's switch.
					case "ExportToCsv":
						value = "K2BT_ExportToCsvAction";
						break;
					default:
						value = null;
						break;
				}
			}

			// Reports true whether or not value was set.
			return true;
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}
}
