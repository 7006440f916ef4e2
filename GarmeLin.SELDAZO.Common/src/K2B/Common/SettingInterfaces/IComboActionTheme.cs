/*
 * Theme settings for combo actions: two string values, for the combo's table and its action
 * attribute.
 */
using Artech.Common.Collections;
using GarmeLin.SELDAZO.Common.SettingInterfaces;

namespace GarmeLin.SELDAZO.Common.SettingInterfaces
{
    public interface IComboActionTheme : ISettingsThemeElement
    {
        string TableActionCombo { get; }
        string ActionAttribute { get; }
    }
}
