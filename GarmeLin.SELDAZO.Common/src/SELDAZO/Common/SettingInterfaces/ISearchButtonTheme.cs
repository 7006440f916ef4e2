/*
 * Search button theme that joins the button theme with one extra string entry.
 */
namespace GarmeLin.SELDAZO.Common.SettingInterfaces
{
	public interface ISearchButtonTheme : IButtonTheme, ISettingsThemeElement
	{
		string SearchButton { get; }
	}
}
