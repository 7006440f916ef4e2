/*
 * Grid theme element with four read-only strings and one integer resize value.
 */
namespace GarmeLin.SELDAZO.Common.SettingInterfaces
{
	public interface IGridTheme : ISettingsThemeElement
	{
		string Grid { get; }
		string AttributeInGrid { get; }
		string CheckBoxInGrid { get; }
		int FirstColumnResizeValue { get; }
		string GridSection { get; }
	}
}
