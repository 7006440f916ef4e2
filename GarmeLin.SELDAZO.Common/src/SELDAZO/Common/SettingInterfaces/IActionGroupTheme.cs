/*
 * Theme names for an action group: the action combo table and the action attribute.
 */
namespace GarmeLin.SELDAZO.Common.SettingInterfaces
{
    public interface IActionGroupTheme : ISettingsThemeElement
    {
        string TableActionCombo
        {
            get;
        }

        string ActionAttribute
        {
            get;
        }
    }
}
