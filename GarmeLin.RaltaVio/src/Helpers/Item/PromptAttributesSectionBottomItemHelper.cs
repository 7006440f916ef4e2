// The theme classes of the items of a form section placed below the grid,
// which RaltaVioInstance.GetItemHelper hands out; the twin of PromptAttributesSectionTopItemHelper with the
// prompt theme's bottom section classes (the line separators and groups are the sections' own).
using System.Collections.Generic;
using Artech.Packages.Patterns;
using LanviRa.Resources;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Item;

namespace GarmeLin.RaltaVio.Helpers.Item
{
    public class PromptAttributesSectionBottomItemHelper : ITabularSectionThemeHelper
    {
        private static PromptAttributesSectionBottomItemHelper _itemHelper;
        private PromptAttributesSectionBottomItemHelper() { }

        public static PromptAttributesSectionBottomItemHelper getInstance() => _itemHelper ?? (_itemHelper = new PromptAttributesSectionBottomItemHelper());

        private static SettingsPromptThemeElement Theme(IK2BInstanceElement element) => element.GetInstance<RaltaVioInstance>().Settings.Theme.Prompt;

        public string StandardDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            bool isPreviousWebFormsDefaults = ((item as IK2BInstanceElement).Instance as RaltaVioInstance).WebFormDefaults == "Previous versions compatible";
            bool above = item is IElementRelativePositionItem positioned && positioned.DescriptionLayout() == Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue.Top;
            return Theme(item as IK2BInstanceElement).AttributesSectionBottomDescription + (above && isPreviousWebFormsDefaults ? "_Block" : "");
        }

        public string StandardThemeClass(Dictionary<string, object> parameters, IBaseItem item) => Theme(item as IK2BInstanceElement).AttributesSectionBottomAttribute;
        public string StandardTableContainerThemeClass(IBaseItem item) => Theme(item as IK2BInstanceElement).TableAttributesSectionBottom;
        public string StandardLeftTextThemeClass(IBaseItem item) => Theme(item as IK2BInstanceElement).AttributesSectionBottomLeftText;
        public string StandardRightTextThemeClass(IBaseItem item) => Theme(item as IK2BInstanceElement).AttributesSectionBottomRightText;
        public string GroupThemeClass(IK2BInstanceElement intanceElement) => Theme(intanceElement).AttributesSectionBottomGroup;
        public string StandardLineSeparatorSectionThemClass(IK2BInstanceElement instanceElement) => Theme(instanceElement).LineSeparatorAttributesSectionSection;
        public string StandardLineSeparatorTextBlockThemeClass(IK2BInstanceElement instanceElement) => Theme(instanceElement).LineSeparatorAttributesSectionTitle;
        public string StandardSectionTabularSectionComponent(IK2BInstanceElement instanceElement) => Theme(instanceElement).SectionAttributesSectionTabularSectionComponent;
        public string StandardLineSeparatorColapseOpenTextBlockThemeClass(IK2BInstanceElement instanceElement) => Theme(instanceElement).LineSeparatorColapseOpenAttributesSectionTitle;
        public string StandardLineSeparatorColapseCloseTextBlockThemeClass(IK2BInstanceElement instanceElement) => Theme(instanceElement).LineSeparatorColapseCloseAttributesSectionTitle;
        public string StandardLineSeparatorColapseContentOpenThemClass(IK2BInstanceElement instanceElement) => Theme(instanceElement).LineSeparatorColapseContentOpenAttributesSection;
        public string StandardLineSeparatorColapseContentCloseThemClass(IK2BInstanceElement instanceElement) => Theme(instanceElement).LineSeparatorColapseContentCloseAttributesSection;
        public string StandardLineSeparatorColapseOpenSectionThemClass(IK2BInstanceElement instanceElement) => Theme(instanceElement).LineSeparatorColapseOpenAttributesSectionSection;
        public string StandardLineSeparatorColapseCloseSectionThemClass(IK2BInstanceElement instanceElement) => Theme(instanceElement).LineSeparatorColapseCloseAttributesSectionSection;

        // A required marker is never styled in this area.
        public string RequiredDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item) => throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
        public string RequiredThemeClass(Dictionary<string, object> parameters, IBaseItem item) => throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
        public string RequiredSymbolThemeClass(Dictionary<string, object> parameters, IBaseItem item) => throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
    }
}
