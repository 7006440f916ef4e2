/*
 * Supplies the default user-activity name for an action's security setting. When a related
 * transaction is found and its Security property is true, the action name selects which of the
 * transaction's UserActivity properties (Delete, Display, Update or Insert) is returned. Otherwise
 * GetNonStandardDefaultValue supplies an empty string.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using System.Runtime.CompilerServices;

namespace GarmeLin.GarroTix.Editor
{
	internal class ActionActivityNameSecurityNameResolver : ActionSecurityAttributeResolver
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override object GetDefaultValueFromSettings(SettingsActionElement actionSettings, IPropertyBag properties, bool isInGridInterface)
		{
			PatternInstanceElement patternInstanceElement = GetPatternInstanceElement(properties);
			string actionName = GetActionName(patternInstanceElement);
			Transaction relatedTransactionForStandardAction = GetRelatedTransactionForStandardAction(properties);
			if (relatedTransactionForStandardAction != null && relatedTransactionForStandardAction.GetPropertyValue<bool>("Security"))
			{
				// Several names share one property: "Delete", "MultipleDelete" and
				// "LanviRa_TwoPaneDelete" all read UserActivityDelete, so a two-pane delete gets
				// the same activity as a plain delete.
				switch (actionName)
				{
				case "LanviRa_TwoPaneDelete":
					return relatedTransactionForStandardAction.GetPropertyValue<string>("UserActivityDelete");
				case "Delete":
					return relatedTransactionForStandardAction.GetPropertyValue<string>("UserActivityDelete");
				case "Display":
					return relatedTransactionForStandardAction.GetPropertyValue<string>("UserActivityDisplay");
				case "LanviRa_Reserved_DisplayDA":
					return relatedTransactionForStandardAction.GetPropertyValue<string>("UserActivityDisplay");
				case "LanviRa_TwoPaneUpdate":
					return relatedTransactionForStandardAction.GetPropertyValue<string>("UserActivityUpdate");
				case "Insert":
					return relatedTransactionForStandardAction.GetPropertyValue<string>("UserActivityInsert");
				case "Update":
					return relatedTransactionForStandardAction.GetPropertyValue<string>("UserActivityUpdate");
				case "MultipleDelete":
					return relatedTransactionForStandardAction.GetPropertyValue<string>("UserActivityDelete");
				}
			}
			// Reached when the transaction is missing, when Security is false, or when actionName
			// matches none of the cases above.
			return GetNonStandardDefaultValue(properties);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override object GetNonStandardDefaultValue(IPropertyBag properties)
		{
			// Returns an empty string rather than null, so callers receive a string value.
			return string.Empty;
		}
	}
}
