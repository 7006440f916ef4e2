/*
 * A theme element that exposes the theme name for the error viewer.
 */
namespace GarmeLin.SELDAZO.Common.SettingInterfaces
{
    public interface IErrorViewerTheme : ISettingsThemeElement
    {
        string ErrorViewer { get; }
    }
}
