/*
 * Supplies the default alternate text for a pattern action element, based on the element's name.
 * If Collection.IsDefined finds an action under that name, the action's own AlternateText is used.
 * Otherwise a switch maps the built-in names to fixed texts, and the plain, Tabular and TwoPane
 * variants of Update share one text, as do those of Delete.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.StandardAction;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix.Editor
{
	class AlternateTextResolver: IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			// properties must be a PropertyManager whose Owner is a
			// PatternInstanceElementAttributes; if either as-cast yields null, the member access
			// throws NullReferenceException.
			string actionName = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Name;
			value = null;

			ActionBase action = null;
			if (Collection.IsDefined(actionName, out action))
				value = action.AlternateText;
			else
			{
				switch (actionName)
				{
					case "Insert":
						value = "K2BT_InsertAction";
						break;
					case "Update":
					case "TabularUpdate":
					case "TwoPaneUpdate":
						value = "K2BT_UpdateAction";
						break;
					case "Delete":
					case "TabularDelete":
					case "TwoPaneDelete":
						value = "K2BT_DeleteAction";
						break;
					case "Refresh":
						value = "K2BT_RefreshAction";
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
					default:
						value = null;
						break;
				}
			}

			// True is returned even when no case matched and value stayed null.
			return true;
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}
}
