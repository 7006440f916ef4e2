/*
 * Theme element that exposes a single read-only Title string.
 */
namespace GarmeLin.SELDAZO.Common.SettingInterfaces
{
	public interface ITitleTheme : ISettingsThemeElement
	{
		string Title { get; }
	}
}
