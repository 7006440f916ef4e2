// Its callers are Helpers/Actions/GridImageAction (GridAction) and K2B Helpers/Actions/StandaloneImageAction (Action), and the pattern's theme settings elements implement it.
namespace GarmeLin.SELDAZO.Common.SettingInterfaces
{
	/// <summary>
	/// Theme class names of images used as actions, on their own and inside a grid.
	/// </summary>
	public interface IImageTheme : ISettingsThemeElement
	{
		string Action { get; }
		string GridAction { get; }
	}
}
