/*
 * Links a WebPanel, used as the layout object, to its collection of layout rules.
 */
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;

namespace GarmeLin.SELDAZO.Common.SettingInterfaces
{
	public interface ISettingsObjectRulesLayoutElement
	{
		WebPanel LayoutObject { get; }
		IBaseCollection<ISettingsLayoutRuleElement> ILayoutRules { get; }
	}
}
