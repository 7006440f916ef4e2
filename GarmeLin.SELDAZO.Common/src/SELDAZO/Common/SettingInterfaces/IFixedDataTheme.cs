/*
 * Theme names for fixed data: the first-row table, the bottom table and the attribute.
 */
namespace GarmeLin.SELDAZO.Common.SettingInterfaces
{
    public interface IFixedDataTheme : ISettingsThemeElement
    {
        string TableFirstRowFixedData { get; }

        string TableBottomFixedData { get; }

        string AttributeInFixedData { get; }
    }
}
