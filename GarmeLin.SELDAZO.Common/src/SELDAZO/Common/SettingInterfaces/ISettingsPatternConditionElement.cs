/*
 * Validatable pattern condition held as one read-only string.
 */
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;

namespace GarmeLin.SELDAZO.Common.SettingInterfaces
{
	public interface ISettingsPatternConditionElement : IValidateRule
	{
		string Condition { get; }
	}
}
