// Its callers are the theme settings interfaces (ITitleTheme, IFormSectionTheme, IGridObjectTheme …) and the actions that read an object's theme.
namespace GarmeLin.SELDAZO.Common.SettingInterfaces
{
	public interface ISettingsThemeElement
	{
	}
}
