/*
 * Maps items and instance elements to theme class names for tabular sections. The first five
 * methods take a parameter dictionary plus an item and cover required and standard variants of the
 * value, description and required-symbol classes. The next three take only the item and cover its
 * table container and its left and right texts. The rest take an instance element and cover the
 * group, the section component and line separators, including open and closed variants of
 * collapsible separators for the text block, content and section.
 */
using System.Collections.Generic;
namespace GarmeLin.SELDAZO.Common.Item
{
    public interface ITabularSectionThemeHelper
    {
        string RequiredDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item);
        string RequiredThemeClass(Dictionary<string, object> parameters, IBaseItem item);
        string RequiredSymbolThemeClass(Dictionary<string, object> parameters, IBaseItem item);
        string StandardDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item);
        string StandardThemeClass(Dictionary<string, object> parameters, IBaseItem item);

        string StandardTableContainerThemeClass(IBaseItem item);

        string StandardLeftTextThemeClass(IBaseItem item);

        string StandardRightTextThemeClass(IBaseItem item);

        string GroupThemeClass(IK2BInstanceElement intanceElement);

        string StandardLineSeparatorSectionThemClass(IK2BInstanceElement instanceElement);
        string StandardLineSeparatorTextBlockThemeClass(IK2BInstanceElement instanceElement);
        string StandardSectionTabularSectionComponent(IK2BInstanceElement instanceElement);
        string StandardLineSeparatorColapseOpenTextBlockThemeClass(IK2BInstanceElement instanceElement);
        string StandardLineSeparatorColapseCloseTextBlockThemeClass(IK2BInstanceElement instanceElement);
        string StandardLineSeparatorColapseContentOpenThemClass(IK2BInstanceElement instanceElement);
        string StandardLineSeparatorColapseContentCloseThemClass(IK2BInstanceElement instanceElement);
        string StandardLineSeparatorColapseOpenSectionThemClass(IK2BInstanceElement instanceElement);
        string StandardLineSeparatorColapseCloseSectionThemClass(IK2BInstanceElement instanceElement);
    }
}
