/*
 * Recursive, validatable condition node that applies an operator over nested condition operators,
 * pattern conditions and untyped items. Because the items are typed as object, this interface
 * fixes none of their element types.
 */
using Artech.Common.Collections;
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;

namespace GarmeLin.SELDAZO.Common.SettingInterfaces
{
	public interface ISettingsConditionOpElement : IValidateRule
	{
		string Operator { get; }
		IBaseCollection<ISettingsConditionOpElement> IConditionOps { get; }
		IBaseCollection<ISettingsPatternConditionElement> IPatternConditions { get; }
		IBaseCollection<object> IItems { get; }
	}
}
