/*
 * Validatable layout rule that pairs a condition operator and a pattern condition with the
 * transformations the rule carries.
 */
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;

namespace GarmeLin.SELDAZO.Common.SettingInterfaces
{
	public interface ISettingsLayoutRuleElement : IValidateRule
	{
		ISettingsConditionOpElement IConditionOp { get; }
		ISettingsPatternConditionElement IPatternCondition { get; }
		ISettingsTransformationsElement ITransformations { get; }
	}
}
