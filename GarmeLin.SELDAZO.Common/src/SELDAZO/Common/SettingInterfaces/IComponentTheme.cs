/*
 * Extends the button theme with the bottom actions table and action attribute names.
 */
namespace GarmeLin.SELDAZO.Common.SettingInterfaces
{
    public interface IComponentTheme : IButtonTheme, ISettingsThemeElement
    {
        string TableActionsBottom { get; }

        string ActionAttribute { get; }
    }
}
