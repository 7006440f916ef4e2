/*
 * Theme names for form sections, grouped by position. For each of top, bottom, left and right it
 * gives the section container table, the attributes section table and the web component table,
 * twelve names in all.
 */
namespace GarmeLin.SELDAZO.Common.SettingInterfaces
{
    public interface IFormSectionTheme : ISettingsThemeElement
    {
        string TableFormSectionTopContainer { get; }

        string TableAttributesSectionTop { get; }

        string TableWebComponentTop { get; }

        string TableFormSectionBottomContainer { get; }

        string TableAttributesSectionBottom { get; }

        string TableWebComponentBottom { get; }

        string TableFormSectionLeftContainer { get; }

        string TableAttributesSectionLeft { get; }

        string TableWebComponentLeft { get; }

        string TableFormSectionRightContainer { get; }

        string TableAttributesSectionRight { get; }

        string TableWebComponentRight { get; }
    }
}
