/*
 * Theme names for a grid object, built on the grid, component and button themes. It adds filter
 * tab and filter containers, left and right paging tables, and top, right and left action tables.
 * It also adds page count, order caption, filter attributes for plain, date and date-time values,
 * the order-by combo box and the runtime column selection button. TableActionsBottom comes from
 * IComponentTheme, so all four action table positions are covered.
 */
namespace GarmeLin.SELDAZO.Common.SettingInterfaces
{
    public interface IGridObjectTheme : IGridTheme, ISettingsThemeElement, IComponentTheme, IButtonTheme
    {

        string TableFilterTabContainer
        {
            get;
        }

        string TableFilterContainer
        {
            get;
        }

        string TablePagingLeft
        {
            get;
        }

        string TablePagingRight
        {
            get;
        }

        string TableActionsTop
        {
            get;
        }

        string TableActionsRight
        {
            get;
        }

        string TableActionsLeft
        {
            get;
        }

        string PageCount
        {
            get;
        }

        string OrderCaption
        {
            get;
        }

        string AttributeInFilter
        {
            get;
        }

        string DateAttributeInFilter
        {
            get;
        }

        string DateTimeAttributeInFilter
        {
            get;
        }

        string OrderByComboBox
        {
            get;
        }
        
        string RuntimeColumnSelectionButtonTheme
        {
            get;
        }
    }
}
