/*
 * Evaluates a settings condition operator against a layout helper and its object. "not" negates
 * the first pattern condition, "and" and "or" combine every item as an IValidateRule, and any
 * other operator throws PatternApplicationException.
 */
using System;

using Artech.Packages.Patterns;
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;

namespace GarmeLin.SELDAZO.Common.Helpers.ObjectLayout
{
	public abstract class BaseSettingsConditionOpElement
	{
		protected abstract GarmeLin.SELDAZO.Common.SettingInterfaces.ISettingsConditionOpElement ISettingsConditionOpElement { get; }
		

		public bool IsValid(BaseObjectLayoutHelper webFormHelper, IReplaceObjectLayoutObject baseAllObject)
		{
			GarmeLin.SELDAZO.Common.SettingInterfaces.ISettingsConditionOpElement conditionOp = ISettingsConditionOpElement;
			switch (conditionOp.Operator)
			{
				case "not":
					// At least one pattern condition is required, and only the first one is
					// evaluated.
					if (conditionOp.IPatternConditions.Count==0)
						throw new PatternApplicationException(LanviRa.Resources.Messages.ErrorLayoutRulesFormatOperationNotExceptionMessage);

					return (!conditionOp.IPatternConditions[0].IsValid(webFormHelper, baseAllObject));

				case "and":
					// Every item is evaluated with no short-circuit; an empty item list yields
					// true here and false for "or".
					bool andResult = true;
					foreach (object item in conditionOp.IItems)
					{
						IValidateRule validateRule = null;
						try
						{
							validateRule = item as IValidateRule;
						}
						catch (Exception)
						{
							throw new PatternApplicationException
								(LanviRa.Resources.Messages.LayoutRulesElementMustBeIValidateRuleExceptionMessage);
						}
						andResult &= validateRule.IsValid(webFormHelper, baseAllObject);
					}

					return andResult;

				case "or":
					bool orResult = false;
					foreach (object item in conditionOp.IItems)
					{
						IValidateRule validateRule = null;
						try
						{
							validateRule = item as IValidateRule;
						}
						catch (Exception)
						{
							throw new PatternApplicationException
								(LanviRa.Resources.Messages.LayoutRulesElementMustBeIValidateRuleExceptionMessage);
						}
						orResult |= validateRule.IsValid(webFormHelper, baseAllObject);
					}

					return orResult;

				default:
					// Operator names are matched exactly and case-sensitively, so "AND" also ends
					// up here.
					throw new PatternApplicationException();
			}
		}

	}
}
