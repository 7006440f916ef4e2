/*
 * Decides whether a settings layout rule applies to an object. A pattern condition takes
 * precedence over a condition operator, and a rule with neither always applies.
 */
using Artech.Common.Properties;
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;

namespace GarmeLin.SELDAZO.Common.Helpers.ObjectLayout
{
	public abstract class BaseSettingsLayoutRuleElement
	{

		protected abstract GarmeLin.SELDAZO.Common.SettingInterfaces.ISettingsLayoutRuleElement ISettingsLayoutRuleElement { get; }

		public bool IsValid(BaseObjectLayoutHelper webFormHelper, IReplaceObjectLayoutObject baseAllObject)
		{
			GarmeLin.SELDAZO.Common.SettingInterfaces.ISettingsLayoutRuleElement settingsLayoutRuleElement = ISettingsLayoutRuleElement;
			// When both are set, only the pattern condition is checked.
			if (settingsLayoutRuleElement.IPatternCondition != null)
			{
				return settingsLayoutRuleElement.IPatternCondition.IsValid(webFormHelper, baseAllObject);
			}
			else if (settingsLayoutRuleElement.IConditionOp != null)
			{
				return settingsLayoutRuleElement.IConditionOp.IsValid(webFormHelper, baseAllObject);
			}
			else
			{
				// A rule without conditions applies unconditionally, so its transformations always
				// run.
				return true;
			}
		}

	}
}
