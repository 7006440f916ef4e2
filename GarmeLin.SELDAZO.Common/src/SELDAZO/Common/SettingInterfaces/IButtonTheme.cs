/*
 * Theme names for a button and a big button, plus a big button length.
 */
namespace GarmeLin.SELDAZO.Common.SettingInterfaces
{
    public interface IButtonTheme : ISettingsThemeElement
    {
        string Button { get; }

        string BigButton { get; }

        int BigButtonLength { get; }
    }
}
