/*
 * Supplies the default security activity type for an action. When a related transaction is found
 * and its Security property is true, the type comes from StandardAction.SecurityActivityType
 * applied to the action name. Otherwise the fixed string "None" is returned.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils;
using System.Runtime.CompilerServices;

namespace GarmeLin.GarroTix.Editor
{
	internal class ActionStandardActivityTypeSecurityNameResolver : ActionSecurityAttributeResolver
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override object GetDefaultValueFromSettings(SettingsActionElement actionSettings, IPropertyBag properties, bool isInGridInterface)
		{
			PatternInstanceElement patternInstanceElement = GetPatternInstanceElement(properties);
			Transaction relatedTransactionForStandardAction = GetRelatedTransactionForStandardAction(properties);
			if (relatedTransactionForStandardAction != null && relatedTransactionForStandardAction.GetPropertyValue<bool>("Security"))
			{
				// The result of SecurityActivityType is passed through unchanged, whatever the
				// action name.
				return StandardAction.SecurityActivityType(GetActionName(patternInstanceElement));
			}
			return GetNonStandardDefaultValue(properties);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override object GetNonStandardDefaultValue(IPropertyBag properties)
		{
			return "None";
		}
	}
}
