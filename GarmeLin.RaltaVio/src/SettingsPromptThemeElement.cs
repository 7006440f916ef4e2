// The prompt settings' theme classes (SettingsThemeElement.Prompt), in
// the form of the other settings elements (RaltaVioSettings.Objects.cs) with the attributes SettingsAttributes.PromptTheme
// names (theme class names, empty unless the settings set them).
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.RaltaVio
{
    /// <summary>
    /// Defines SettingsPromptThemeElement class (Element = PromptTheme)
    /// </summary>
    public class SettingsPromptThemeElement : IRaltaVioSettingsElement, GarmeLin.SELDAZO.Common.SettingInterfaces.IGridObjectTheme, GarmeLin.SELDAZO.Common.SettingInterfaces.IActionsTheme,
        GarmeLin.SELDAZO.Common.SettingInterfaces.IActionGroupTheme, GarmeLin.SELDAZO.Common.SettingInterfaces.IComboActionTheme, GarmeLin.SELDAZO.Common.SettingInterfaces.IFixedDataTheme,
        GarmeLin.SELDAZO.Common.SettingInterfaces.IFormSectionTheme, GarmeLin.SELDAZO.Common.SettingInterfaces.IImageTheme, GarmeLin.SELDAZO.Common.SettingInterfaces.ISearchButtonTheme
    {
        public SettingsPromptThemeElement() { Initialize(); }

        public void Initialize()
        {
            m_ElementName = "<Unknown>";
            m_ErrorViewer = "";
            m_IsErrorViewerDefault = true;
            m_Button = "";
            m_IsButtonDefault = true;
            m_BigButton = "";
            m_IsBigButtonDefault = true;
            m_BigButtonLength = 0;
            m_IsBigButtonLengthDefault = true;
            m_Grid = "";
            m_IsGridDefault = true;
            m_SearchButton = "";
            m_IsSearchButtonDefault = true;
            m_FirstColumnResizeValue = 0;
            m_IsFirstColumnResizeValueDefault = true;
            m_Title = "";
            m_IsTitleDefault = true;
            m_PageCount = "";
            m_IsPageCountDefault = true;
            m_OrderCaption = "";
            m_IsOrderCaptionDefault = true;
            m_FixedDataBottomDescription = "";
            m_IsFixedDataBottomDescriptionDefault = true;
            m_FilterAttributeDescription = "";
            m_IsFilterAttributeDescriptionDefault = true;
            m_FilterAttributeLeftText = "";
            m_IsFilterAttributeLeftTextDefault = true;
            m_FilterAttributeRightText = "";
            m_IsFilterAttributeRightTextDefault = true;
            m_AttributesSectionBottomDescription = "";
            m_IsAttributesSectionBottomDescriptionDefault = true;
            m_AttributesSectionBottomLeftText = "";
            m_IsAttributesSectionBottomLeftTextDefault = true;
            m_AttributesSectionBottomRightText = "";
            m_IsAttributesSectionBottomRightTextDefault = true;
            m_AttributesSectionTopDescription = "";
            m_IsAttributesSectionTopDescriptionDefault = true;
            m_AttributesSectionTopLeftText = "";
            m_IsAttributesSectionTopLeftTextDefault = true;
            m_AttributesSectionTopRightText = "";
            m_IsAttributesSectionTopRightTextDefault = true;
            m_LineSeparatorFilterTitle = "";
            m_IsLineSeparatorFilterTitleDefault = true;
            m_LineSeparatorFixedDataTitle = "";
            m_IsLineSeparatorFixedDataTitleDefault = true;
            m_LineSeparatorAttributesSectionTitle = "";
            m_IsLineSeparatorAttributesSectionTitleDefault = true;
            m_LineSeparatorColapseOpenFixedDataTitle = "";
            m_IsLineSeparatorColapseOpenFixedDataTitleDefault = true;
            m_LineSeparatorColapseCloseFixedDataTitle = "";
            m_IsLineSeparatorColapseCloseFixedDataTitleDefault = true;
            m_LineSeparatorColapseOpenFilterTitle = "";
            m_IsLineSeparatorColapseOpenFilterTitleDefault = true;
            m_LineSeparatorColapseCloseFilterTitle = "";
            m_IsLineSeparatorColapseCloseFilterTitleDefault = true;
            m_LineSeparatorColapseOpenAttributesSectionTitle = "";
            m_IsLineSeparatorColapseOpenAttributesSectionTitleDefault = true;
            m_LineSeparatorColapseCloseAttributesSectionTitle = "";
            m_IsLineSeparatorColapseCloseAttributesSectionTitleDefault = true;
            m_Action = "";
            m_IsActionDefault = true;
            m_GridAction = "";
            m_IsGridActionDefault = true;
            m_AttributeInFixedData = "";
            m_IsAttributeInFixedDataDefault = true;
            m_AttributeInBottomFixedData = "";
            m_IsAttributeInBottomFixedDataDefault = true;
            m_AttributeInFilter = "";
            m_IsAttributeInFilterDefault = true;
            m_DateAttributeInFilter = "";
            m_IsDateAttributeInFilterDefault = true;
            m_DateTimeAttributeInFilter = "";
            m_IsDateTimeAttributeInFilterDefault = true;
            m_OrderByComboBox = "";
            m_IsOrderByComboBoxDefault = true;
            m_ActionAttribute = "";
            m_IsActionAttributeDefault = true;
            m_AttributeInGrid = "";
            m_IsAttributeInGridDefault = true;
            m_ComboBoxInGrid = "";
            m_IsComboBoxInGridDefault = true;
            m_CheckBoxInGrid = "";
            m_IsCheckBoxInGridDefault = true;
            m_AttributesSectionBottomAttribute = "";
            m_IsAttributesSectionBottomAttributeDefault = true;
            m_AttributesSectionTopAttribute = "";
            m_IsAttributesSectionTopAttributeDefault = true;
            m_TableFirstRowFixedData = "";
            m_IsTableFirstRowFixedDataDefault = true;
            m_TableBottomFixedData = "";
            m_IsTableBottomFixedDataDefault = true;
            m_TableFixedDataNoSkipItems = "";
            m_IsTableFixedDataNoSkipItemsDefault = true;
            m_TableActionsLeft = "";
            m_IsTableActionsLeftDefault = true;
            m_TableActionsRight = "";
            m_IsTableActionsRightDefault = true;
            m_TableActionsTop = "";
            m_IsTableActionsTopDefault = true;
            m_TableActionsBottom = "";
            m_IsTableActionsBottomDefault = true;
            m_TableActionCombo = "";
            m_IsTableActionComboDefault = true;
            m_TablePagingLeft = "";
            m_IsTablePagingLeftDefault = true;
            m_TablePagingRight = "";
            m_IsTablePagingRightDefault = true;
            m_TableFilterNoSkipItems = "";
            m_IsTableFilterNoSkipItemsDefault = true;
            m_TableFilterContainer = "";
            m_IsTableFilterContainerDefault = true;
            m_TableFilterTabContainer = "";
            m_IsTableFilterTabContainerDefault = true;
            m_TableFormSectionTopContainer = "";
            m_IsTableFormSectionTopContainerDefault = true;
            m_TableAttributesSectionTop = "";
            m_IsTableAttributesSectionTopDefault = true;
            m_TableAttributesSectionTopNoSkipItems = "";
            m_IsTableAttributesSectionTopNoSkipItemsDefault = true;
            m_TableWebComponentTop = "";
            m_IsTableWebComponentTopDefault = true;
            m_TableFormSectionBottomContainer = "";
            m_IsTableFormSectionBottomContainerDefault = true;
            m_TableAttributesSectionBottom = "";
            m_IsTableAttributesSectionBottomDefault = true;
            m_TableAttributesSectionBottomNoSkipItems = "";
            m_IsTableAttributesSectionBottomNoSkipItemsDefault = true;
            m_TableWebComponentBottom = "";
            m_IsTableWebComponentBottomDefault = true;
            m_TableFormSectionLeftContainer = "";
            m_IsTableFormSectionLeftContainerDefault = true;
            m_TableAttributesSectionLeft = "";
            m_IsTableAttributesSectionLeftDefault = true;
            m_TableAttributesSectionLeftNoSkipItems = "";
            m_IsTableAttributesSectionLeftNoSkipItemsDefault = true;
            m_TableWebComponentLeft = "";
            m_IsTableWebComponentLeftDefault = true;
            m_TableFormSectionRightContainer = "";
            m_IsTableFormSectionRightContainerDefault = true;
            m_TableAttributesSectionRight = "";
            m_IsTableAttributesSectionRightDefault = true;
            m_TableAttributesSectionRightNoSkipItems = "";
            m_IsTableAttributesSectionRightNoSkipItemsDefault = true;
            m_TableWebComponentRight = "";
            m_IsTableWebComponentRightDefault = true;
            m_FilterGroup = "";
            m_IsFilterGroupDefault = true;
            m_FixedDataGroup = "";
            m_IsFixedDataGroupDefault = true;
            m_AttributesSectionTopGroup = "";
            m_IsAttributesSectionTopGroupDefault = true;
            m_AttributesSectionBottomGroup = "";
            m_IsAttributesSectionBottomGroupDefault = true;
            m_LineSeparatorFixedDataSection = "";
            m_IsLineSeparatorFixedDataSectionDefault = true;
            m_LineSeparatorFilterSection = "";
            m_IsLineSeparatorFilterSectionDefault = true;
            m_LineSeparatorAttributesSectionSection = "";
            m_IsLineSeparatorAttributesSectionSectionDefault = true;
            m_LineSeparatorColapseContentOpenFixedData = "";
            m_IsLineSeparatorColapseContentOpenFixedDataDefault = true;
            m_LineSeparatorColapseContentCloseFixedData = "";
            m_IsLineSeparatorColapseContentCloseFixedDataDefault = true;
            m_LineSeparatorColapseOpenFixedDataSection = "";
            m_IsLineSeparatorColapseOpenFixedDataSectionDefault = true;
            m_LineSeparatorColapseCloseFixedDataSection = "";
            m_IsLineSeparatorColapseCloseFixedDataSectionDefault = true;
            m_LineSeparatorColapseContentOpenFilter = "";
            m_IsLineSeparatorColapseContentOpenFilterDefault = true;
            m_LineSeparatorColapseContentCloseFilter = "";
            m_IsLineSeparatorColapseContentCloseFilterDefault = true;
            m_LineSeparatorColapseOpenFilterSection = "";
            m_IsLineSeparatorColapseOpenFilterSectionDefault = true;
            m_LineSeparatorColapseCloseFilterSection = "";
            m_IsLineSeparatorColapseCloseFilterSectionDefault = true;
            m_LineSeparatorColapseContentOpenAttributesSection = "";
            m_IsLineSeparatorColapseContentOpenAttributesSectionDefault = true;
            m_LineSeparatorColapseContentCloseAttributesSection = "";
            m_IsLineSeparatorColapseContentCloseAttributesSectionDefault = true;
            m_LineSeparatorColapseOpenAttributesSectionSection = "";
            m_IsLineSeparatorColapseOpenAttributesSectionSectionDefault = true;
            m_LineSeparatorColapseCloseAttributesSectionSection = "";
            m_IsLineSeparatorColapseCloseAttributesSectionSectionDefault = true;
            m_GridSection = "";
            m_IsGridSectionDefault = true;
            m_SectionFixedDataTabularSectionComponent = "";
            m_IsSectionFixedDataTabularSectionComponentDefault = true;
            m_SectionFilterTabularSectionComponent = "";
            m_IsSectionFilterTabularSectionComponentDefault = true;
            m_SectionAttributesSectionTabularSectionComponent = "";
            m_IsSectionAttributesSectionTabularSectionComponentDefault = true;
            m_RuntimeColumnSelectionButtonTheme = "";
            m_IsRuntimeColumnSelectionButtonThemeDefault = true;
        }

        public RaltaVioSettings Settings { get { return ((IRaltaVioSettingsElement)Parent).Settings; } }

        public SettingsThemeElement Parent
        {
            get { return m_Parent; }
            internal set { m_Parent = value; }
        }

        IRaltaVioSettingsElement IRaltaVioSettingsElement.Parent { get { return this.Parent; } }

        internal string ElementName { get { return m_ElementName; } }

        public string InternalPath
        {
            get { return m_InternalPath; }
            internal set { m_InternalPath = value; }
        }

        public string ErrorViewer
        {
            get { return m_ErrorViewer; }
            set { m_ErrorViewer = value; m_IsErrorViewerDefault = false; }
        }

        public string Button
        {
            get { return m_Button; }
            set { m_Button = value; m_IsButtonDefault = false; }
        }

        public string BigButton
        {
            get { return m_BigButton; }
            set { m_BigButton = value; m_IsBigButtonDefault = false; }
        }

        public int BigButtonLength
        {
            get { return m_BigButtonLength; }
            set { m_BigButtonLength = value; m_IsBigButtonLengthDefault = false; }
        }

        public string Grid
        {
            get { return m_Grid; }
            set { m_Grid = value; m_IsGridDefault = false; }
        }

        public string SearchButton
        {
            get { return m_SearchButton; }
            set { m_SearchButton = value; m_IsSearchButtonDefault = false; }
        }

        public int FirstColumnResizeValue
        {
            get { return m_FirstColumnResizeValue; }
            set { m_FirstColumnResizeValue = value; m_IsFirstColumnResizeValueDefault = false; }
        }

        public string Title
        {
            get { return m_Title; }
            set { m_Title = value; m_IsTitleDefault = false; }
        }

        public string PageCount
        {
            get { return m_PageCount; }
            set { m_PageCount = value; m_IsPageCountDefault = false; }
        }

        public string OrderCaption
        {
            get { return m_OrderCaption; }
            set { m_OrderCaption = value; m_IsOrderCaptionDefault = false; }
        }

        public string FixedDataBottomDescription
        {
            get { return m_FixedDataBottomDescription; }
            set { m_FixedDataBottomDescription = value; m_IsFixedDataBottomDescriptionDefault = false; }
        }

        public string FilterAttributeDescription
        {
            get { return m_FilterAttributeDescription; }
            set { m_FilterAttributeDescription = value; m_IsFilterAttributeDescriptionDefault = false; }
        }

        public string FilterAttributeLeftText
        {
            get { return m_FilterAttributeLeftText; }
            set { m_FilterAttributeLeftText = value; m_IsFilterAttributeLeftTextDefault = false; }
        }

        public string FilterAttributeRightText
        {
            get { return m_FilterAttributeRightText; }
            set { m_FilterAttributeRightText = value; m_IsFilterAttributeRightTextDefault = false; }
        }

        public string AttributesSectionBottomDescription
        {
            get { return m_AttributesSectionBottomDescription; }
            set { m_AttributesSectionBottomDescription = value; m_IsAttributesSectionBottomDescriptionDefault = false; }
        }

        public string AttributesSectionBottomLeftText
        {
            get { return m_AttributesSectionBottomLeftText; }
            set { m_AttributesSectionBottomLeftText = value; m_IsAttributesSectionBottomLeftTextDefault = false; }
        }

        public string AttributesSectionBottomRightText
        {
            get { return m_AttributesSectionBottomRightText; }
            set { m_AttributesSectionBottomRightText = value; m_IsAttributesSectionBottomRightTextDefault = false; }
        }

        public string AttributesSectionTopDescription
        {
            get { return m_AttributesSectionTopDescription; }
            set { m_AttributesSectionTopDescription = value; m_IsAttributesSectionTopDescriptionDefault = false; }
        }

        public string AttributesSectionTopLeftText
        {
            get { return m_AttributesSectionTopLeftText; }
            set { m_AttributesSectionTopLeftText = value; m_IsAttributesSectionTopLeftTextDefault = false; }
        }

        public string AttributesSectionTopRightText
        {
            get { return m_AttributesSectionTopRightText; }
            set { m_AttributesSectionTopRightText = value; m_IsAttributesSectionTopRightTextDefault = false; }
        }

        public string LineSeparatorFilterTitle
        {
            get { return m_LineSeparatorFilterTitle; }
            set { m_LineSeparatorFilterTitle = value; m_IsLineSeparatorFilterTitleDefault = false; }
        }

        public string LineSeparatorFixedDataTitle
        {
            get { return m_LineSeparatorFixedDataTitle; }
            set { m_LineSeparatorFixedDataTitle = value; m_IsLineSeparatorFixedDataTitleDefault = false; }
        }

        public string LineSeparatorAttributesSectionTitle
        {
            get { return m_LineSeparatorAttributesSectionTitle; }
            set { m_LineSeparatorAttributesSectionTitle = value; m_IsLineSeparatorAttributesSectionTitleDefault = false; }
        }

        public string LineSeparatorColapseOpenFixedDataTitle
        {
            get { return m_LineSeparatorColapseOpenFixedDataTitle; }
            set { m_LineSeparatorColapseOpenFixedDataTitle = value; m_IsLineSeparatorColapseOpenFixedDataTitleDefault = false; }
        }

        public string LineSeparatorColapseCloseFixedDataTitle
        {
            get { return m_LineSeparatorColapseCloseFixedDataTitle; }
            set { m_LineSeparatorColapseCloseFixedDataTitle = value; m_IsLineSeparatorColapseCloseFixedDataTitleDefault = false; }
        }

        public string LineSeparatorColapseOpenFilterTitle
        {
            get { return m_LineSeparatorColapseOpenFilterTitle; }
            set { m_LineSeparatorColapseOpenFilterTitle = value; m_IsLineSeparatorColapseOpenFilterTitleDefault = false; }
        }

        public string LineSeparatorColapseCloseFilterTitle
        {
            get { return m_LineSeparatorColapseCloseFilterTitle; }
            set { m_LineSeparatorColapseCloseFilterTitle = value; m_IsLineSeparatorColapseCloseFilterTitleDefault = false; }
        }

        public string LineSeparatorColapseOpenAttributesSectionTitle
        {
            get { return m_LineSeparatorColapseOpenAttributesSectionTitle; }
            set { m_LineSeparatorColapseOpenAttributesSectionTitle = value; m_IsLineSeparatorColapseOpenAttributesSectionTitleDefault = false; }
        }

        public string LineSeparatorColapseCloseAttributesSectionTitle
        {
            get { return m_LineSeparatorColapseCloseAttributesSectionTitle; }
            set { m_LineSeparatorColapseCloseAttributesSectionTitle = value; m_IsLineSeparatorColapseCloseAttributesSectionTitleDefault = false; }
        }

        public string Action
        {
            get { return m_Action; }
            set { m_Action = value; m_IsActionDefault = false; }
        }

        public string GridAction
        {
            get { return m_GridAction; }
            set { m_GridAction = value; m_IsGridActionDefault = false; }
        }

        public string AttributeInFixedData
        {
            get { return m_AttributeInFixedData; }
            set { m_AttributeInFixedData = value; m_IsAttributeInFixedDataDefault = false; }
        }

        public string AttributeInBottomFixedData
        {
            get { return m_AttributeInBottomFixedData; }
            set { m_AttributeInBottomFixedData = value; m_IsAttributeInBottomFixedDataDefault = false; }
        }

        public string AttributeInFilter
        {
            get { return m_AttributeInFilter; }
            set { m_AttributeInFilter = value; m_IsAttributeInFilterDefault = false; }
        }

        public string DateAttributeInFilter
        {
            get { return m_DateAttributeInFilter; }
            set { m_DateAttributeInFilter = value; m_IsDateAttributeInFilterDefault = false; }
        }

        public string DateTimeAttributeInFilter
        {
            get { return m_DateTimeAttributeInFilter; }
            set { m_DateTimeAttributeInFilter = value; m_IsDateTimeAttributeInFilterDefault = false; }
        }

        public string OrderByComboBox
        {
            get { return m_OrderByComboBox; }
            set { m_OrderByComboBox = value; m_IsOrderByComboBoxDefault = false; }
        }

        public string ActionAttribute
        {
            get { return m_ActionAttribute; }
            set { m_ActionAttribute = value; m_IsActionAttributeDefault = false; }
        }

        public string AttributeInGrid
        {
            get { return m_AttributeInGrid; }
            set { m_AttributeInGrid = value; m_IsAttributeInGridDefault = false; }
        }

        public string ComboBoxInGrid
        {
            get { return m_ComboBoxInGrid; }
            set { m_ComboBoxInGrid = value; m_IsComboBoxInGridDefault = false; }
        }

        public string CheckBoxInGrid
        {
            get { return m_CheckBoxInGrid; }
            set { m_CheckBoxInGrid = value; m_IsCheckBoxInGridDefault = false; }
        }

        public string AttributesSectionBottomAttribute
        {
            get { return m_AttributesSectionBottomAttribute; }
            set { m_AttributesSectionBottomAttribute = value; m_IsAttributesSectionBottomAttributeDefault = false; }
        }

        public string AttributesSectionTopAttribute
        {
            get { return m_AttributesSectionTopAttribute; }
            set { m_AttributesSectionTopAttribute = value; m_IsAttributesSectionTopAttributeDefault = false; }
        }

        public string TableFirstRowFixedData
        {
            get { return m_TableFirstRowFixedData; }
            set { m_TableFirstRowFixedData = value; m_IsTableFirstRowFixedDataDefault = false; }
        }

        public string TableBottomFixedData
        {
            get { return m_TableBottomFixedData; }
            set { m_TableBottomFixedData = value; m_IsTableBottomFixedDataDefault = false; }
        }

        public string TableFixedDataNoSkipItems
        {
            get { return m_TableFixedDataNoSkipItems; }
            set { m_TableFixedDataNoSkipItems = value; m_IsTableFixedDataNoSkipItemsDefault = false; }
        }

        public string TableActionsLeft
        {
            get { return m_TableActionsLeft; }
            set { m_TableActionsLeft = value; m_IsTableActionsLeftDefault = false; }
        }

        public string TableActionsRight
        {
            get { return m_TableActionsRight; }
            set { m_TableActionsRight = value; m_IsTableActionsRightDefault = false; }
        }

        public string TableActionsTop
        {
            get { return m_TableActionsTop; }
            set { m_TableActionsTop = value; m_IsTableActionsTopDefault = false; }
        }

        public string TableActionsBottom
        {
            get { return m_TableActionsBottom; }
            set { m_TableActionsBottom = value; m_IsTableActionsBottomDefault = false; }
        }

        public string TableActionCombo
        {
            get { return m_TableActionCombo; }
            set { m_TableActionCombo = value; m_IsTableActionComboDefault = false; }
        }

        public string TablePagingLeft
        {
            get { return m_TablePagingLeft; }
            set { m_TablePagingLeft = value; m_IsTablePagingLeftDefault = false; }
        }

        public string TablePagingRight
        {
            get { return m_TablePagingRight; }
            set { m_TablePagingRight = value; m_IsTablePagingRightDefault = false; }
        }

        public string TableFilterNoSkipItems
        {
            get { return m_TableFilterNoSkipItems; }
            set { m_TableFilterNoSkipItems = value; m_IsTableFilterNoSkipItemsDefault = false; }
        }

        public string TableFilterContainer
        {
            get { return m_TableFilterContainer; }
            set { m_TableFilterContainer = value; m_IsTableFilterContainerDefault = false; }
        }

        public string TableFilterTabContainer
        {
            get { return m_TableFilterTabContainer; }
            set { m_TableFilterTabContainer = value; m_IsTableFilterTabContainerDefault = false; }
        }

        public string TableFormSectionTopContainer
        {
            get { return m_TableFormSectionTopContainer; }
            set { m_TableFormSectionTopContainer = value; m_IsTableFormSectionTopContainerDefault = false; }
        }

        public string TableAttributesSectionTop
        {
            get { return m_TableAttributesSectionTop; }
            set { m_TableAttributesSectionTop = value; m_IsTableAttributesSectionTopDefault = false; }
        }

        public string TableAttributesSectionTopNoSkipItems
        {
            get { return m_TableAttributesSectionTopNoSkipItems; }
            set { m_TableAttributesSectionTopNoSkipItems = value; m_IsTableAttributesSectionTopNoSkipItemsDefault = false; }
        }

        public string TableWebComponentTop
        {
            get { return m_TableWebComponentTop; }
            set { m_TableWebComponentTop = value; m_IsTableWebComponentTopDefault = false; }
        }

        public string TableFormSectionBottomContainer
        {
            get { return m_TableFormSectionBottomContainer; }
            set { m_TableFormSectionBottomContainer = value; m_IsTableFormSectionBottomContainerDefault = false; }
        }

        public string TableAttributesSectionBottom
        {
            get { return m_TableAttributesSectionBottom; }
            set { m_TableAttributesSectionBottom = value; m_IsTableAttributesSectionBottomDefault = false; }
        }

        public string TableAttributesSectionBottomNoSkipItems
        {
            get { return m_TableAttributesSectionBottomNoSkipItems; }
            set { m_TableAttributesSectionBottomNoSkipItems = value; m_IsTableAttributesSectionBottomNoSkipItemsDefault = false; }
        }

        public string TableWebComponentBottom
        {
            get { return m_TableWebComponentBottom; }
            set { m_TableWebComponentBottom = value; m_IsTableWebComponentBottomDefault = false; }
        }

        public string TableFormSectionLeftContainer
        {
            get { return m_TableFormSectionLeftContainer; }
            set { m_TableFormSectionLeftContainer = value; m_IsTableFormSectionLeftContainerDefault = false; }
        }

        public string TableAttributesSectionLeft
        {
            get { return m_TableAttributesSectionLeft; }
            set { m_TableAttributesSectionLeft = value; m_IsTableAttributesSectionLeftDefault = false; }
        }

        public string TableAttributesSectionLeftNoSkipItems
        {
            get { return m_TableAttributesSectionLeftNoSkipItems; }
            set { m_TableAttributesSectionLeftNoSkipItems = value; m_IsTableAttributesSectionLeftNoSkipItemsDefault = false; }
        }

        public string TableWebComponentLeft
        {
            get { return m_TableWebComponentLeft; }
            set { m_TableWebComponentLeft = value; m_IsTableWebComponentLeftDefault = false; }
        }

        public string TableFormSectionRightContainer
        {
            get { return m_TableFormSectionRightContainer; }
            set { m_TableFormSectionRightContainer = value; m_IsTableFormSectionRightContainerDefault = false; }
        }

        public string TableAttributesSectionRight
        {
            get { return m_TableAttributesSectionRight; }
            set { m_TableAttributesSectionRight = value; m_IsTableAttributesSectionRightDefault = false; }
        }

        public string TableAttributesSectionRightNoSkipItems
        {
            get { return m_TableAttributesSectionRightNoSkipItems; }
            set { m_TableAttributesSectionRightNoSkipItems = value; m_IsTableAttributesSectionRightNoSkipItemsDefault = false; }
        }

        public string TableWebComponentRight
        {
            get { return m_TableWebComponentRight; }
            set { m_TableWebComponentRight = value; m_IsTableWebComponentRightDefault = false; }
        }

        public string FilterGroup
        {
            get { return m_FilterGroup; }
            set { m_FilterGroup = value; m_IsFilterGroupDefault = false; }
        }

        public string FixedDataGroup
        {
            get { return m_FixedDataGroup; }
            set { m_FixedDataGroup = value; m_IsFixedDataGroupDefault = false; }
        }

        public string AttributesSectionTopGroup
        {
            get { return m_AttributesSectionTopGroup; }
            set { m_AttributesSectionTopGroup = value; m_IsAttributesSectionTopGroupDefault = false; }
        }

        public string AttributesSectionBottomGroup
        {
            get { return m_AttributesSectionBottomGroup; }
            set { m_AttributesSectionBottomGroup = value; m_IsAttributesSectionBottomGroupDefault = false; }
        }

        public string LineSeparatorFixedDataSection
        {
            get { return m_LineSeparatorFixedDataSection; }
            set { m_LineSeparatorFixedDataSection = value; m_IsLineSeparatorFixedDataSectionDefault = false; }
        }

        public string LineSeparatorFilterSection
        {
            get { return m_LineSeparatorFilterSection; }
            set { m_LineSeparatorFilterSection = value; m_IsLineSeparatorFilterSectionDefault = false; }
        }

        public string LineSeparatorAttributesSectionSection
        {
            get { return m_LineSeparatorAttributesSectionSection; }
            set { m_LineSeparatorAttributesSectionSection = value; m_IsLineSeparatorAttributesSectionSectionDefault = false; }
        }

        public string LineSeparatorColapseContentOpenFixedData
        {
            get { return m_LineSeparatorColapseContentOpenFixedData; }
            set { m_LineSeparatorColapseContentOpenFixedData = value; m_IsLineSeparatorColapseContentOpenFixedDataDefault = false; }
        }

        public string LineSeparatorColapseContentCloseFixedData
        {
            get { return m_LineSeparatorColapseContentCloseFixedData; }
            set { m_LineSeparatorColapseContentCloseFixedData = value; m_IsLineSeparatorColapseContentCloseFixedDataDefault = false; }
        }

        public string LineSeparatorColapseOpenFixedDataSection
        {
            get { return m_LineSeparatorColapseOpenFixedDataSection; }
            set { m_LineSeparatorColapseOpenFixedDataSection = value; m_IsLineSeparatorColapseOpenFixedDataSectionDefault = false; }
        }

        public string LineSeparatorColapseCloseFixedDataSection
        {
            get { return m_LineSeparatorColapseCloseFixedDataSection; }
            set { m_LineSeparatorColapseCloseFixedDataSection = value; m_IsLineSeparatorColapseCloseFixedDataSectionDefault = false; }
        }

        public string LineSeparatorColapseContentOpenFilter
        {
            get { return m_LineSeparatorColapseContentOpenFilter; }
            set { m_LineSeparatorColapseContentOpenFilter = value; m_IsLineSeparatorColapseContentOpenFilterDefault = false; }
        }

        public string LineSeparatorColapseContentCloseFilter
        {
            get { return m_LineSeparatorColapseContentCloseFilter; }
            set { m_LineSeparatorColapseContentCloseFilter = value; m_IsLineSeparatorColapseContentCloseFilterDefault = false; }
        }

        public string LineSeparatorColapseOpenFilterSection
        {
            get { return m_LineSeparatorColapseOpenFilterSection; }
            set { m_LineSeparatorColapseOpenFilterSection = value; m_IsLineSeparatorColapseOpenFilterSectionDefault = false; }
        }

        public string LineSeparatorColapseCloseFilterSection
        {
            get { return m_LineSeparatorColapseCloseFilterSection; }
            set { m_LineSeparatorColapseCloseFilterSection = value; m_IsLineSeparatorColapseCloseFilterSectionDefault = false; }
        }

        public string LineSeparatorColapseContentOpenAttributesSection
        {
            get { return m_LineSeparatorColapseContentOpenAttributesSection; }
            set { m_LineSeparatorColapseContentOpenAttributesSection = value; m_IsLineSeparatorColapseContentOpenAttributesSectionDefault = false; }
        }

        public string LineSeparatorColapseContentCloseAttributesSection
        {
            get { return m_LineSeparatorColapseContentCloseAttributesSection; }
            set { m_LineSeparatorColapseContentCloseAttributesSection = value; m_IsLineSeparatorColapseContentCloseAttributesSectionDefault = false; }
        }

        public string LineSeparatorColapseOpenAttributesSectionSection
        {
            get { return m_LineSeparatorColapseOpenAttributesSectionSection; }
            set { m_LineSeparatorColapseOpenAttributesSectionSection = value; m_IsLineSeparatorColapseOpenAttributesSectionSectionDefault = false; }
        }

        public string LineSeparatorColapseCloseAttributesSectionSection
        {
            get { return m_LineSeparatorColapseCloseAttributesSectionSection; }
            set { m_LineSeparatorColapseCloseAttributesSectionSection = value; m_IsLineSeparatorColapseCloseAttributesSectionSectionDefault = false; }
        }

        public string GridSection
        {
            get { return m_GridSection; }
            set { m_GridSection = value; m_IsGridSectionDefault = false; }
        }

        public string SectionFixedDataTabularSectionComponent
        {
            get { return m_SectionFixedDataTabularSectionComponent; }
            set { m_SectionFixedDataTabularSectionComponent = value; m_IsSectionFixedDataTabularSectionComponentDefault = false; }
        }

        public string SectionFilterTabularSectionComponent
        {
            get { return m_SectionFilterTabularSectionComponent; }
            set { m_SectionFilterTabularSectionComponent = value; m_IsSectionFilterTabularSectionComponentDefault = false; }
        }

        public string SectionAttributesSectionTabularSectionComponent
        {
            get { return m_SectionAttributesSectionTabularSectionComponent; }
            set { m_SectionAttributesSectionTabularSectionComponent = value; m_IsSectionAttributesSectionTabularSectionComponentDefault = false; }
        }

        public string RuntimeColumnSelectionButtonTheme
        {
            get { return m_RuntimeColumnSelectionButtonTheme; }
            set { m_RuntimeColumnSelectionButtonTheme = value; m_IsRuntimeColumnSelectionButtonThemeDefault = false; }
        }

        internal void LoadFrom(PatternInstanceElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            this.InternalPath = element.InternalPath;
            if (element.Type != "PromptTheme")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'",
                    this.GetType().FullName, "PromptTheme"));

            this.Initialize();
            m_ElementName = element.Name;

            m_ErrorViewer = element.Attributes.GetPropertyValue<string>("ErrorViewer");
            m_IsErrorViewerDefault = element.Attributes.IsPropertyDefault("ErrorViewer");
            m_Button = element.Attributes.GetPropertyValue<string>("Button");
            m_IsButtonDefault = element.Attributes.IsPropertyDefault("Button");
            m_BigButton = element.Attributes.GetPropertyValue<string>("BigButton");
            m_IsBigButtonDefault = element.Attributes.IsPropertyDefault("BigButton");
            m_BigButtonLength = element.Attributes.GetPropertyValue<int>("BigButtonLength");
            m_IsBigButtonLengthDefault = element.Attributes.IsPropertyDefault("BigButtonLength");
            m_Grid = element.Attributes.GetPropertyValue<string>("Grid");
            m_IsGridDefault = element.Attributes.IsPropertyDefault("Grid");
            m_SearchButton = element.Attributes.GetPropertyValue<string>("SearchButton");
            m_IsSearchButtonDefault = element.Attributes.IsPropertyDefault("SearchButton");
            m_FirstColumnResizeValue = element.Attributes.GetPropertyValue<int>("FirstColumnResizeValue");
            m_IsFirstColumnResizeValueDefault = element.Attributes.IsPropertyDefault("FirstColumnResizeValue");
            m_Title = element.Attributes.GetPropertyValue<string>("Title");
            m_IsTitleDefault = element.Attributes.IsPropertyDefault("Title");
            m_PageCount = element.Attributes.GetPropertyValue<string>("PageCount");
            m_IsPageCountDefault = element.Attributes.IsPropertyDefault("PageCount");
            m_OrderCaption = element.Attributes.GetPropertyValue<string>("OrderCaption");
            m_IsOrderCaptionDefault = element.Attributes.IsPropertyDefault("OrderCaption");
            m_FixedDataBottomDescription = element.Attributes.GetPropertyValue<string>("FixedDataBottomDescription");
            m_IsFixedDataBottomDescriptionDefault = element.Attributes.IsPropertyDefault("FixedDataBottomDescription");
            m_FilterAttributeDescription = element.Attributes.GetPropertyValue<string>("FilterAttributeDescription");
            m_IsFilterAttributeDescriptionDefault = element.Attributes.IsPropertyDefault("FilterAttributeDescription");
            m_FilterAttributeLeftText = element.Attributes.GetPropertyValue<string>("FilterAttributeLeftText");
            m_IsFilterAttributeLeftTextDefault = element.Attributes.IsPropertyDefault("FilterAttributeLeftText");
            m_FilterAttributeRightText = element.Attributes.GetPropertyValue<string>("FilterAttributeRightText");
            m_IsFilterAttributeRightTextDefault = element.Attributes.IsPropertyDefault("FilterAttributeRightText");
            m_AttributesSectionBottomDescription = element.Attributes.GetPropertyValue<string>("AttributesSectionBottomDescription");
            m_IsAttributesSectionBottomDescriptionDefault = element.Attributes.IsPropertyDefault("AttributesSectionBottomDescription");
            m_AttributesSectionBottomLeftText = element.Attributes.GetPropertyValue<string>("AttributesSectionBottomLeftText");
            m_IsAttributesSectionBottomLeftTextDefault = element.Attributes.IsPropertyDefault("AttributesSectionBottomLeftText");
            m_AttributesSectionBottomRightText = element.Attributes.GetPropertyValue<string>("AttributesSectionBottomRightText");
            m_IsAttributesSectionBottomRightTextDefault = element.Attributes.IsPropertyDefault("AttributesSectionBottomRightText");
            m_AttributesSectionTopDescription = element.Attributes.GetPropertyValue<string>("AttributesSectionTopDescription");
            m_IsAttributesSectionTopDescriptionDefault = element.Attributes.IsPropertyDefault("AttributesSectionTopDescription");
            m_AttributesSectionTopLeftText = element.Attributes.GetPropertyValue<string>("AttributesSectionTopLeftText");
            m_IsAttributesSectionTopLeftTextDefault = element.Attributes.IsPropertyDefault("AttributesSectionTopLeftText");
            m_AttributesSectionTopRightText = element.Attributes.GetPropertyValue<string>("AttributesSectionTopRightText");
            m_IsAttributesSectionTopRightTextDefault = element.Attributes.IsPropertyDefault("AttributesSectionTopRightText");
            m_LineSeparatorFilterTitle = element.Attributes.GetPropertyValue<string>("LineSeparatorFilterTitle");
            m_IsLineSeparatorFilterTitleDefault = element.Attributes.IsPropertyDefault("LineSeparatorFilterTitle");
            m_LineSeparatorFixedDataTitle = element.Attributes.GetPropertyValue<string>("LineSeparatorFixedDataTitle");
            m_IsLineSeparatorFixedDataTitleDefault = element.Attributes.IsPropertyDefault("LineSeparatorFixedDataTitle");
            m_LineSeparatorAttributesSectionTitle = element.Attributes.GetPropertyValue<string>("LineSeparatorAttributesSectionTitle");
            m_IsLineSeparatorAttributesSectionTitleDefault = element.Attributes.IsPropertyDefault("LineSeparatorAttributesSectionTitle");
            m_LineSeparatorColapseOpenFixedDataTitle = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseOpenFixedDataTitle");
            m_IsLineSeparatorColapseOpenFixedDataTitleDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseOpenFixedDataTitle");
            m_LineSeparatorColapseCloseFixedDataTitle = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseCloseFixedDataTitle");
            m_IsLineSeparatorColapseCloseFixedDataTitleDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseCloseFixedDataTitle");
            m_LineSeparatorColapseOpenFilterTitle = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseOpenFilterTitle");
            m_IsLineSeparatorColapseOpenFilterTitleDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseOpenFilterTitle");
            m_LineSeparatorColapseCloseFilterTitle = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseCloseFilterTitle");
            m_IsLineSeparatorColapseCloseFilterTitleDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseCloseFilterTitle");
            m_LineSeparatorColapseOpenAttributesSectionTitle = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseOpenAttributesSectionTitle");
            m_IsLineSeparatorColapseOpenAttributesSectionTitleDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseOpenAttributesSectionTitle");
            m_LineSeparatorColapseCloseAttributesSectionTitle = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseCloseAttributesSectionTitle");
            m_IsLineSeparatorColapseCloseAttributesSectionTitleDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseCloseAttributesSectionTitle");
            m_Action = element.Attributes.GetPropertyValue<string>("Action");
            m_IsActionDefault = element.Attributes.IsPropertyDefault("Action");
            m_GridAction = element.Attributes.GetPropertyValue<string>("GridAction");
            m_IsGridActionDefault = element.Attributes.IsPropertyDefault("GridAction");
            m_AttributeInFixedData = element.Attributes.GetPropertyValue<string>("AttributeInFixedData");
            m_IsAttributeInFixedDataDefault = element.Attributes.IsPropertyDefault("AttributeInFixedData");
            m_AttributeInBottomFixedData = element.Attributes.GetPropertyValue<string>("AttributeInBottomFixedData");
            m_IsAttributeInBottomFixedDataDefault = element.Attributes.IsPropertyDefault("AttributeInBottomFixedData");
            m_AttributeInFilter = element.Attributes.GetPropertyValue<string>("AttributeInFilter");
            m_IsAttributeInFilterDefault = element.Attributes.IsPropertyDefault("AttributeInFilter");
            m_DateAttributeInFilter = element.Attributes.GetPropertyValue<string>("DateAttributeInFilter");
            m_IsDateAttributeInFilterDefault = element.Attributes.IsPropertyDefault("DateAttributeInFilter");
            m_DateTimeAttributeInFilter = element.Attributes.GetPropertyValue<string>("DateTimeAttributeInFilter");
            m_IsDateTimeAttributeInFilterDefault = element.Attributes.IsPropertyDefault("DateTimeAttributeInFilter");
            m_OrderByComboBox = element.Attributes.GetPropertyValue<string>("OrderByComboBox");
            m_IsOrderByComboBoxDefault = element.Attributes.IsPropertyDefault("OrderByComboBox");
            m_ActionAttribute = element.Attributes.GetPropertyValue<string>("ActionAttribute");
            m_IsActionAttributeDefault = element.Attributes.IsPropertyDefault("ActionAttribute");
            m_AttributeInGrid = element.Attributes.GetPropertyValue<string>("AttributeInGrid");
            m_IsAttributeInGridDefault = element.Attributes.IsPropertyDefault("AttributeInGrid");
            m_ComboBoxInGrid = element.Attributes.GetPropertyValue<string>("ComboBoxInGrid");
            m_IsComboBoxInGridDefault = element.Attributes.IsPropertyDefault("ComboBoxInGrid");
            m_CheckBoxInGrid = element.Attributes.GetPropertyValue<string>("CheckBoxInGrid");
            m_IsCheckBoxInGridDefault = element.Attributes.IsPropertyDefault("CheckBoxInGrid");
            m_AttributesSectionBottomAttribute = element.Attributes.GetPropertyValue<string>("AttributesSectionBottomAttribute");
            m_IsAttributesSectionBottomAttributeDefault = element.Attributes.IsPropertyDefault("AttributesSectionBottomAttribute");
            m_AttributesSectionTopAttribute = element.Attributes.GetPropertyValue<string>("AttributesSectionTopAttribute");
            m_IsAttributesSectionTopAttributeDefault = element.Attributes.IsPropertyDefault("AttributesSectionTopAttribute");
            m_TableFirstRowFixedData = element.Attributes.GetPropertyValue<string>("TableFirstRowFixedData");
            m_IsTableFirstRowFixedDataDefault = element.Attributes.IsPropertyDefault("TableFirstRowFixedData");
            m_TableBottomFixedData = element.Attributes.GetPropertyValue<string>("TableBottomFixedData");
            m_IsTableBottomFixedDataDefault = element.Attributes.IsPropertyDefault("TableBottomFixedData");
            m_TableFixedDataNoSkipItems = element.Attributes.GetPropertyValue<string>("TableFixedDataNoSkipItems");
            m_IsTableFixedDataNoSkipItemsDefault = element.Attributes.IsPropertyDefault("TableFixedDataNoSkipItems");
            m_TableActionsLeft = element.Attributes.GetPropertyValue<string>("TableActionsLeft");
            m_IsTableActionsLeftDefault = element.Attributes.IsPropertyDefault("TableActionsLeft");
            m_TableActionsRight = element.Attributes.GetPropertyValue<string>("TableActionsRight");
            m_IsTableActionsRightDefault = element.Attributes.IsPropertyDefault("TableActionsRight");
            m_TableActionsTop = element.Attributes.GetPropertyValue<string>("TableActionsTop");
            m_IsTableActionsTopDefault = element.Attributes.IsPropertyDefault("TableActionsTop");
            m_TableActionsBottom = element.Attributes.GetPropertyValue<string>("TableActionsBottom");
            m_IsTableActionsBottomDefault = element.Attributes.IsPropertyDefault("TableActionsBottom");
            m_TableActionCombo = element.Attributes.GetPropertyValue<string>("TableActionCombo");
            m_IsTableActionComboDefault = element.Attributes.IsPropertyDefault("TableActionCombo");
            m_TablePagingLeft = element.Attributes.GetPropertyValue<string>("TablePagingLeft");
            m_IsTablePagingLeftDefault = element.Attributes.IsPropertyDefault("TablePagingLeft");
            m_TablePagingRight = element.Attributes.GetPropertyValue<string>("TablePagingRight");
            m_IsTablePagingRightDefault = element.Attributes.IsPropertyDefault("TablePagingRight");
            m_TableFilterNoSkipItems = element.Attributes.GetPropertyValue<string>("TableFilterNoSkipItems");
            m_IsTableFilterNoSkipItemsDefault = element.Attributes.IsPropertyDefault("TableFilterNoSkipItems");
            m_TableFilterContainer = element.Attributes.GetPropertyValue<string>("TableFilterContainer");
            m_IsTableFilterContainerDefault = element.Attributes.IsPropertyDefault("TableFilterContainer");
            m_TableFilterTabContainer = element.Attributes.GetPropertyValue<string>("TableFilterTabContainer");
            m_IsTableFilterTabContainerDefault = element.Attributes.IsPropertyDefault("TableFilterTabContainer");
            m_TableFormSectionTopContainer = element.Attributes.GetPropertyValue<string>("TableFormSectionTopContainer");
            m_IsTableFormSectionTopContainerDefault = element.Attributes.IsPropertyDefault("TableFormSectionTopContainer");
            m_TableAttributesSectionTop = element.Attributes.GetPropertyValue<string>("TableAttributesSectionTop");
            m_IsTableAttributesSectionTopDefault = element.Attributes.IsPropertyDefault("TableAttributesSectionTop");
            m_TableAttributesSectionTopNoSkipItems = element.Attributes.GetPropertyValue<string>("TableAttributesSectionTopNoSkipItems");
            m_IsTableAttributesSectionTopNoSkipItemsDefault = element.Attributes.IsPropertyDefault("TableAttributesSectionTopNoSkipItems");
            m_TableWebComponentTop = element.Attributes.GetPropertyValue<string>("TableWebComponentTop");
            m_IsTableWebComponentTopDefault = element.Attributes.IsPropertyDefault("TableWebComponentTop");
            m_TableFormSectionBottomContainer = element.Attributes.GetPropertyValue<string>("TableFormSectionBottomContainer");
            m_IsTableFormSectionBottomContainerDefault = element.Attributes.IsPropertyDefault("TableFormSectionBottomContainer");
            m_TableAttributesSectionBottom = element.Attributes.GetPropertyValue<string>("TableAttributesSectionBottom");
            m_IsTableAttributesSectionBottomDefault = element.Attributes.IsPropertyDefault("TableAttributesSectionBottom");
            m_TableAttributesSectionBottomNoSkipItems = element.Attributes.GetPropertyValue<string>("TableAttributesSectionBottomNoSkipItems");
            m_IsTableAttributesSectionBottomNoSkipItemsDefault = element.Attributes.IsPropertyDefault("TableAttributesSectionBottomNoSkipItems");
            m_TableWebComponentBottom = element.Attributes.GetPropertyValue<string>("TableWebComponentBottom");
            m_IsTableWebComponentBottomDefault = element.Attributes.IsPropertyDefault("TableWebComponentBottom");
            m_TableFormSectionLeftContainer = element.Attributes.GetPropertyValue<string>("TableFormSectionLeftContainer");
            m_IsTableFormSectionLeftContainerDefault = element.Attributes.IsPropertyDefault("TableFormSectionLeftContainer");
            m_TableAttributesSectionLeft = element.Attributes.GetPropertyValue<string>("TableAttributesSectionLeft");
            m_IsTableAttributesSectionLeftDefault = element.Attributes.IsPropertyDefault("TableAttributesSectionLeft");
            m_TableAttributesSectionLeftNoSkipItems = element.Attributes.GetPropertyValue<string>("TableAttributesSectionLeftNoSkipItems");
            m_IsTableAttributesSectionLeftNoSkipItemsDefault = element.Attributes.IsPropertyDefault("TableAttributesSectionLeftNoSkipItems");
            m_TableWebComponentLeft = element.Attributes.GetPropertyValue<string>("TableWebComponentLeft");
            m_IsTableWebComponentLeftDefault = element.Attributes.IsPropertyDefault("TableWebComponentLeft");
            m_TableFormSectionRightContainer = element.Attributes.GetPropertyValue<string>("TableFormSectionRightContainer");
            m_IsTableFormSectionRightContainerDefault = element.Attributes.IsPropertyDefault("TableFormSectionRightContainer");
            m_TableAttributesSectionRight = element.Attributes.GetPropertyValue<string>("TableAttributesSectionRight");
            m_IsTableAttributesSectionRightDefault = element.Attributes.IsPropertyDefault("TableAttributesSectionRight");
            m_TableAttributesSectionRightNoSkipItems = element.Attributes.GetPropertyValue<string>("TableAttributesSectionRightNoSkipItems");
            m_IsTableAttributesSectionRightNoSkipItemsDefault = element.Attributes.IsPropertyDefault("TableAttributesSectionRightNoSkipItems");
            m_TableWebComponentRight = element.Attributes.GetPropertyValue<string>("TableWebComponentRight");
            m_IsTableWebComponentRightDefault = element.Attributes.IsPropertyDefault("TableWebComponentRight");
            m_FilterGroup = element.Attributes.GetPropertyValue<string>("FilterGroup");
            m_IsFilterGroupDefault = element.Attributes.IsPropertyDefault("FilterGroup");
            m_FixedDataGroup = element.Attributes.GetPropertyValue<string>("FixedDataGroup");
            m_IsFixedDataGroupDefault = element.Attributes.IsPropertyDefault("FixedDataGroup");
            m_AttributesSectionTopGroup = element.Attributes.GetPropertyValue<string>("AttributesSectionTopGroup");
            m_IsAttributesSectionTopGroupDefault = element.Attributes.IsPropertyDefault("AttributesSectionTopGroup");
            m_AttributesSectionBottomGroup = element.Attributes.GetPropertyValue<string>("AttributesSectionBottomGroup");
            m_IsAttributesSectionBottomGroupDefault = element.Attributes.IsPropertyDefault("AttributesSectionBottomGroup");
            m_LineSeparatorFixedDataSection = element.Attributes.GetPropertyValue<string>("LineSeparatorFixedDataSection");
            m_IsLineSeparatorFixedDataSectionDefault = element.Attributes.IsPropertyDefault("LineSeparatorFixedDataSection");
            m_LineSeparatorFilterSection = element.Attributes.GetPropertyValue<string>("LineSeparatorFilterSection");
            m_IsLineSeparatorFilterSectionDefault = element.Attributes.IsPropertyDefault("LineSeparatorFilterSection");
            m_LineSeparatorAttributesSectionSection = element.Attributes.GetPropertyValue<string>("LineSeparatorAttributesSectionSection");
            m_IsLineSeparatorAttributesSectionSectionDefault = element.Attributes.IsPropertyDefault("LineSeparatorAttributesSectionSection");
            m_LineSeparatorColapseContentOpenFixedData = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseContentOpenFixedData");
            m_IsLineSeparatorColapseContentOpenFixedDataDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseContentOpenFixedData");
            m_LineSeparatorColapseContentCloseFixedData = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseContentCloseFixedData");
            m_IsLineSeparatorColapseContentCloseFixedDataDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseContentCloseFixedData");
            m_LineSeparatorColapseOpenFixedDataSection = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseOpenFixedDataSection");
            m_IsLineSeparatorColapseOpenFixedDataSectionDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseOpenFixedDataSection");
            m_LineSeparatorColapseCloseFixedDataSection = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseCloseFixedDataSection");
            m_IsLineSeparatorColapseCloseFixedDataSectionDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseCloseFixedDataSection");
            m_LineSeparatorColapseContentOpenFilter = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseContentOpenFilter");
            m_IsLineSeparatorColapseContentOpenFilterDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseContentOpenFilter");
            m_LineSeparatorColapseContentCloseFilter = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseContentCloseFilter");
            m_IsLineSeparatorColapseContentCloseFilterDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseContentCloseFilter");
            m_LineSeparatorColapseOpenFilterSection = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseOpenFilterSection");
            m_IsLineSeparatorColapseOpenFilterSectionDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseOpenFilterSection");
            m_LineSeparatorColapseCloseFilterSection = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseCloseFilterSection");
            m_IsLineSeparatorColapseCloseFilterSectionDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseCloseFilterSection");
            m_LineSeparatorColapseContentOpenAttributesSection = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseContentOpenAttributesSection");
            m_IsLineSeparatorColapseContentOpenAttributesSectionDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseContentOpenAttributesSection");
            m_LineSeparatorColapseContentCloseAttributesSection = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseContentCloseAttributesSection");
            m_IsLineSeparatorColapseContentCloseAttributesSectionDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseContentCloseAttributesSection");
            m_LineSeparatorColapseOpenAttributesSectionSection = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseOpenAttributesSectionSection");
            m_IsLineSeparatorColapseOpenAttributesSectionSectionDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseOpenAttributesSectionSection");
            m_LineSeparatorColapseCloseAttributesSectionSection = element.Attributes.GetPropertyValue<string>("LineSeparatorColapseCloseAttributesSectionSection");
            m_IsLineSeparatorColapseCloseAttributesSectionSectionDefault = element.Attributes.IsPropertyDefault("LineSeparatorColapseCloseAttributesSectionSection");
            m_GridSection = element.Attributes.GetPropertyValue<string>("GridSection");
            m_IsGridSectionDefault = element.Attributes.IsPropertyDefault("GridSection");
            m_SectionFixedDataTabularSectionComponent = element.Attributes.GetPropertyValue<string>("SectionFixedDataTabularSectionComponent");
            m_IsSectionFixedDataTabularSectionComponentDefault = element.Attributes.IsPropertyDefault("SectionFixedDataTabularSectionComponent");
            m_SectionFilterTabularSectionComponent = element.Attributes.GetPropertyValue<string>("SectionFilterTabularSectionComponent");
            m_IsSectionFilterTabularSectionComponentDefault = element.Attributes.IsPropertyDefault("SectionFilterTabularSectionComponent");
            m_SectionAttributesSectionTabularSectionComponent = element.Attributes.GetPropertyValue<string>("SectionAttributesSectionTabularSectionComponent");
            m_IsSectionAttributesSectionTabularSectionComponentDefault = element.Attributes.IsPropertyDefault("SectionAttributesSectionTabularSectionComponent");
            m_RuntimeColumnSelectionButtonTheme = element.Attributes.GetPropertyValue<string>("RuntimeColumnSelectionButtonTheme");
            m_IsRuntimeColumnSelectionButtonThemeDefault = element.Attributes.IsPropertyDefault("RuntimeColumnSelectionButtonTheme");
        }

        internal void SaveTo(PatternInstanceElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            if (element.Type != "PromptTheme")
                throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'",
                    this.GetType().FullName, "PromptTheme"));

            element.Initialize();
            element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
            SaveAttribute(element, "ErrorViewer", m_ErrorViewer, m_IsErrorViewerDefault);
            SaveAttribute(element, "Button", m_Button, m_IsButtonDefault);
            SaveAttribute(element, "BigButton", m_BigButton, m_IsBigButtonDefault);
            SaveAttribute(element, "BigButtonLength", m_BigButtonLength, m_IsBigButtonLengthDefault);
            SaveAttribute(element, "Grid", m_Grid, m_IsGridDefault);
            SaveAttribute(element, "SearchButton", m_SearchButton, m_IsSearchButtonDefault);
            SaveAttribute(element, "FirstColumnResizeValue", m_FirstColumnResizeValue, m_IsFirstColumnResizeValueDefault);
            SaveAttribute(element, "Title", m_Title, m_IsTitleDefault);
            SaveAttribute(element, "PageCount", m_PageCount, m_IsPageCountDefault);
            SaveAttribute(element, "OrderCaption", m_OrderCaption, m_IsOrderCaptionDefault);
            SaveAttribute(element, "FixedDataBottomDescription", m_FixedDataBottomDescription, m_IsFixedDataBottomDescriptionDefault);
            SaveAttribute(element, "FilterAttributeDescription", m_FilterAttributeDescription, m_IsFilterAttributeDescriptionDefault);
            SaveAttribute(element, "FilterAttributeLeftText", m_FilterAttributeLeftText, m_IsFilterAttributeLeftTextDefault);
            SaveAttribute(element, "FilterAttributeRightText", m_FilterAttributeRightText, m_IsFilterAttributeRightTextDefault);
            SaveAttribute(element, "AttributesSectionBottomDescription", m_AttributesSectionBottomDescription, m_IsAttributesSectionBottomDescriptionDefault);
            SaveAttribute(element, "AttributesSectionBottomLeftText", m_AttributesSectionBottomLeftText, m_IsAttributesSectionBottomLeftTextDefault);
            SaveAttribute(element, "AttributesSectionBottomRightText", m_AttributesSectionBottomRightText, m_IsAttributesSectionBottomRightTextDefault);
            SaveAttribute(element, "AttributesSectionTopDescription", m_AttributesSectionTopDescription, m_IsAttributesSectionTopDescriptionDefault);
            SaveAttribute(element, "AttributesSectionTopLeftText", m_AttributesSectionTopLeftText, m_IsAttributesSectionTopLeftTextDefault);
            SaveAttribute(element, "AttributesSectionTopRightText", m_AttributesSectionTopRightText, m_IsAttributesSectionTopRightTextDefault);
            SaveAttribute(element, "LineSeparatorFilterTitle", m_LineSeparatorFilterTitle, m_IsLineSeparatorFilterTitleDefault);
            SaveAttribute(element, "LineSeparatorFixedDataTitle", m_LineSeparatorFixedDataTitle, m_IsLineSeparatorFixedDataTitleDefault);
            SaveAttribute(element, "LineSeparatorAttributesSectionTitle", m_LineSeparatorAttributesSectionTitle, m_IsLineSeparatorAttributesSectionTitleDefault);
            SaveAttribute(element, "LineSeparatorColapseOpenFixedDataTitle", m_LineSeparatorColapseOpenFixedDataTitle, m_IsLineSeparatorColapseOpenFixedDataTitleDefault);
            SaveAttribute(element, "LineSeparatorColapseCloseFixedDataTitle", m_LineSeparatorColapseCloseFixedDataTitle, m_IsLineSeparatorColapseCloseFixedDataTitleDefault);
            SaveAttribute(element, "LineSeparatorColapseOpenFilterTitle", m_LineSeparatorColapseOpenFilterTitle, m_IsLineSeparatorColapseOpenFilterTitleDefault);
            SaveAttribute(element, "LineSeparatorColapseCloseFilterTitle", m_LineSeparatorColapseCloseFilterTitle, m_IsLineSeparatorColapseCloseFilterTitleDefault);
            SaveAttribute(element, "LineSeparatorColapseOpenAttributesSectionTitle", m_LineSeparatorColapseOpenAttributesSectionTitle, m_IsLineSeparatorColapseOpenAttributesSectionTitleDefault);
            SaveAttribute(element, "LineSeparatorColapseCloseAttributesSectionTitle", m_LineSeparatorColapseCloseAttributesSectionTitle, m_IsLineSeparatorColapseCloseAttributesSectionTitleDefault);
            SaveAttribute(element, "Action", m_Action, m_IsActionDefault);
            SaveAttribute(element, "GridAction", m_GridAction, m_IsGridActionDefault);
            SaveAttribute(element, "AttributeInFixedData", m_AttributeInFixedData, m_IsAttributeInFixedDataDefault);
            SaveAttribute(element, "AttributeInBottomFixedData", m_AttributeInBottomFixedData, m_IsAttributeInBottomFixedDataDefault);
            SaveAttribute(element, "AttributeInFilter", m_AttributeInFilter, m_IsAttributeInFilterDefault);
            SaveAttribute(element, "DateAttributeInFilter", m_DateAttributeInFilter, m_IsDateAttributeInFilterDefault);
            SaveAttribute(element, "DateTimeAttributeInFilter", m_DateTimeAttributeInFilter, m_IsDateTimeAttributeInFilterDefault);
            SaveAttribute(element, "OrderByComboBox", m_OrderByComboBox, m_IsOrderByComboBoxDefault);
            SaveAttribute(element, "ActionAttribute", m_ActionAttribute, m_IsActionAttributeDefault);
            SaveAttribute(element, "AttributeInGrid", m_AttributeInGrid, m_IsAttributeInGridDefault);
            SaveAttribute(element, "ComboBoxInGrid", m_ComboBoxInGrid, m_IsComboBoxInGridDefault);
            SaveAttribute(element, "CheckBoxInGrid", m_CheckBoxInGrid, m_IsCheckBoxInGridDefault);
            SaveAttribute(element, "AttributesSectionBottomAttribute", m_AttributesSectionBottomAttribute, m_IsAttributesSectionBottomAttributeDefault);
            SaveAttribute(element, "AttributesSectionTopAttribute", m_AttributesSectionTopAttribute, m_IsAttributesSectionTopAttributeDefault);
            SaveAttribute(element, "TableFirstRowFixedData", m_TableFirstRowFixedData, m_IsTableFirstRowFixedDataDefault);
            SaveAttribute(element, "TableBottomFixedData", m_TableBottomFixedData, m_IsTableBottomFixedDataDefault);
            SaveAttribute(element, "TableFixedDataNoSkipItems", m_TableFixedDataNoSkipItems, m_IsTableFixedDataNoSkipItemsDefault);
            SaveAttribute(element, "TableActionsLeft", m_TableActionsLeft, m_IsTableActionsLeftDefault);
            SaveAttribute(element, "TableActionsRight", m_TableActionsRight, m_IsTableActionsRightDefault);
            SaveAttribute(element, "TableActionsTop", m_TableActionsTop, m_IsTableActionsTopDefault);
            SaveAttribute(element, "TableActionsBottom", m_TableActionsBottom, m_IsTableActionsBottomDefault);
            SaveAttribute(element, "TableActionCombo", m_TableActionCombo, m_IsTableActionComboDefault);
            SaveAttribute(element, "TablePagingLeft", m_TablePagingLeft, m_IsTablePagingLeftDefault);
            SaveAttribute(element, "TablePagingRight", m_TablePagingRight, m_IsTablePagingRightDefault);
            SaveAttribute(element, "TableFilterNoSkipItems", m_TableFilterNoSkipItems, m_IsTableFilterNoSkipItemsDefault);
            SaveAttribute(element, "TableFilterContainer", m_TableFilterContainer, m_IsTableFilterContainerDefault);
            SaveAttribute(element, "TableFilterTabContainer", m_TableFilterTabContainer, m_IsTableFilterTabContainerDefault);
            SaveAttribute(element, "TableFormSectionTopContainer", m_TableFormSectionTopContainer, m_IsTableFormSectionTopContainerDefault);
            SaveAttribute(element, "TableAttributesSectionTop", m_TableAttributesSectionTop, m_IsTableAttributesSectionTopDefault);
            SaveAttribute(element, "TableAttributesSectionTopNoSkipItems", m_TableAttributesSectionTopNoSkipItems, m_IsTableAttributesSectionTopNoSkipItemsDefault);
            SaveAttribute(element, "TableWebComponentTop", m_TableWebComponentTop, m_IsTableWebComponentTopDefault);
            SaveAttribute(element, "TableFormSectionBottomContainer", m_TableFormSectionBottomContainer, m_IsTableFormSectionBottomContainerDefault);
            SaveAttribute(element, "TableAttributesSectionBottom", m_TableAttributesSectionBottom, m_IsTableAttributesSectionBottomDefault);
            SaveAttribute(element, "TableAttributesSectionBottomNoSkipItems", m_TableAttributesSectionBottomNoSkipItems, m_IsTableAttributesSectionBottomNoSkipItemsDefault);
            SaveAttribute(element, "TableWebComponentBottom", m_TableWebComponentBottom, m_IsTableWebComponentBottomDefault);
            SaveAttribute(element, "TableFormSectionLeftContainer", m_TableFormSectionLeftContainer, m_IsTableFormSectionLeftContainerDefault);
            SaveAttribute(element, "TableAttributesSectionLeft", m_TableAttributesSectionLeft, m_IsTableAttributesSectionLeftDefault);
            SaveAttribute(element, "TableAttributesSectionLeftNoSkipItems", m_TableAttributesSectionLeftNoSkipItems, m_IsTableAttributesSectionLeftNoSkipItemsDefault);
            SaveAttribute(element, "TableWebComponentLeft", m_TableWebComponentLeft, m_IsTableWebComponentLeftDefault);
            SaveAttribute(element, "TableFormSectionRightContainer", m_TableFormSectionRightContainer, m_IsTableFormSectionRightContainerDefault);
            SaveAttribute(element, "TableAttributesSectionRight", m_TableAttributesSectionRight, m_IsTableAttributesSectionRightDefault);
            SaveAttribute(element, "TableAttributesSectionRightNoSkipItems", m_TableAttributesSectionRightNoSkipItems, m_IsTableAttributesSectionRightNoSkipItemsDefault);
            SaveAttribute(element, "TableWebComponentRight", m_TableWebComponentRight, m_IsTableWebComponentRightDefault);
            SaveAttribute(element, "FilterGroup", m_FilterGroup, m_IsFilterGroupDefault);
            SaveAttribute(element, "FixedDataGroup", m_FixedDataGroup, m_IsFixedDataGroupDefault);
            SaveAttribute(element, "AttributesSectionTopGroup", m_AttributesSectionTopGroup, m_IsAttributesSectionTopGroupDefault);
            SaveAttribute(element, "AttributesSectionBottomGroup", m_AttributesSectionBottomGroup, m_IsAttributesSectionBottomGroupDefault);
            SaveAttribute(element, "LineSeparatorFixedDataSection", m_LineSeparatorFixedDataSection, m_IsLineSeparatorFixedDataSectionDefault);
            SaveAttribute(element, "LineSeparatorFilterSection", m_LineSeparatorFilterSection, m_IsLineSeparatorFilterSectionDefault);
            SaveAttribute(element, "LineSeparatorAttributesSectionSection", m_LineSeparatorAttributesSectionSection, m_IsLineSeparatorAttributesSectionSectionDefault);
            SaveAttribute(element, "LineSeparatorColapseContentOpenFixedData", m_LineSeparatorColapseContentOpenFixedData, m_IsLineSeparatorColapseContentOpenFixedDataDefault);
            SaveAttribute(element, "LineSeparatorColapseContentCloseFixedData", m_LineSeparatorColapseContentCloseFixedData, m_IsLineSeparatorColapseContentCloseFixedDataDefault);
            SaveAttribute(element, "LineSeparatorColapseOpenFixedDataSection", m_LineSeparatorColapseOpenFixedDataSection, m_IsLineSeparatorColapseOpenFixedDataSectionDefault);
            SaveAttribute(element, "LineSeparatorColapseCloseFixedDataSection", m_LineSeparatorColapseCloseFixedDataSection, m_IsLineSeparatorColapseCloseFixedDataSectionDefault);
            SaveAttribute(element, "LineSeparatorColapseContentOpenFilter", m_LineSeparatorColapseContentOpenFilter, m_IsLineSeparatorColapseContentOpenFilterDefault);
            SaveAttribute(element, "LineSeparatorColapseContentCloseFilter", m_LineSeparatorColapseContentCloseFilter, m_IsLineSeparatorColapseContentCloseFilterDefault);
            SaveAttribute(element, "LineSeparatorColapseOpenFilterSection", m_LineSeparatorColapseOpenFilterSection, m_IsLineSeparatorColapseOpenFilterSectionDefault);
            SaveAttribute(element, "LineSeparatorColapseCloseFilterSection", m_LineSeparatorColapseCloseFilterSection, m_IsLineSeparatorColapseCloseFilterSectionDefault);
            SaveAttribute(element, "LineSeparatorColapseContentOpenAttributesSection", m_LineSeparatorColapseContentOpenAttributesSection, m_IsLineSeparatorColapseContentOpenAttributesSectionDefault);
            SaveAttribute(element, "LineSeparatorColapseContentCloseAttributesSection", m_LineSeparatorColapseContentCloseAttributesSection, m_IsLineSeparatorColapseContentCloseAttributesSectionDefault);
            SaveAttribute(element, "LineSeparatorColapseOpenAttributesSectionSection", m_LineSeparatorColapseOpenAttributesSectionSection, m_IsLineSeparatorColapseOpenAttributesSectionSectionDefault);
            SaveAttribute(element, "LineSeparatorColapseCloseAttributesSectionSection", m_LineSeparatorColapseCloseAttributesSectionSection, m_IsLineSeparatorColapseCloseAttributesSectionSectionDefault);
            SaveAttribute(element, "GridSection", m_GridSection, m_IsGridSectionDefault);
            SaveAttribute(element, "SectionFixedDataTabularSectionComponent", m_SectionFixedDataTabularSectionComponent, m_IsSectionFixedDataTabularSectionComponentDefault);
            SaveAttribute(element, "SectionFilterTabularSectionComponent", m_SectionFilterTabularSectionComponent, m_IsSectionFilterTabularSectionComponentDefault);
            SaveAttribute(element, "SectionAttributesSectionTabularSectionComponent", m_SectionAttributesSectionTabularSectionComponent, m_IsSectionAttributesSectionTabularSectionComponentDefault);
            SaveAttribute(element, "RuntimeColumnSelectionButtonTheme", m_RuntimeColumnSelectionButtonTheme, m_IsRuntimeColumnSelectionButtonThemeDefault);
            this.InternalPath = element.InternalPath;
            element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
        }

        private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
        {
            if (!isAttDefault && attValue != null)
                element.Attributes.SilentSetPropertyValue(attName, attValue);
        }

        public SettingsPromptThemeElement Clone()
        {
            SettingsPromptThemeElement cloned = new SettingsPromptThemeElement();
            if (!m_IsErrorViewerDefault) cloned.ErrorViewer = this.ErrorViewer;
            if (!m_IsButtonDefault) cloned.Button = this.Button;
            if (!m_IsBigButtonDefault) cloned.BigButton = this.BigButton;
            if (!m_IsBigButtonLengthDefault) cloned.BigButtonLength = this.BigButtonLength;
            if (!m_IsGridDefault) cloned.Grid = this.Grid;
            if (!m_IsSearchButtonDefault) cloned.SearchButton = this.SearchButton;
            if (!m_IsFirstColumnResizeValueDefault) cloned.FirstColumnResizeValue = this.FirstColumnResizeValue;
            if (!m_IsTitleDefault) cloned.Title = this.Title;
            if (!m_IsPageCountDefault) cloned.PageCount = this.PageCount;
            if (!m_IsOrderCaptionDefault) cloned.OrderCaption = this.OrderCaption;
            if (!m_IsFixedDataBottomDescriptionDefault) cloned.FixedDataBottomDescription = this.FixedDataBottomDescription;
            if (!m_IsFilterAttributeDescriptionDefault) cloned.FilterAttributeDescription = this.FilterAttributeDescription;
            if (!m_IsFilterAttributeLeftTextDefault) cloned.FilterAttributeLeftText = this.FilterAttributeLeftText;
            if (!m_IsFilterAttributeRightTextDefault) cloned.FilterAttributeRightText = this.FilterAttributeRightText;
            if (!m_IsAttributesSectionBottomDescriptionDefault) cloned.AttributesSectionBottomDescription = this.AttributesSectionBottomDescription;
            if (!m_IsAttributesSectionBottomLeftTextDefault) cloned.AttributesSectionBottomLeftText = this.AttributesSectionBottomLeftText;
            if (!m_IsAttributesSectionBottomRightTextDefault) cloned.AttributesSectionBottomRightText = this.AttributesSectionBottomRightText;
            if (!m_IsAttributesSectionTopDescriptionDefault) cloned.AttributesSectionTopDescription = this.AttributesSectionTopDescription;
            if (!m_IsAttributesSectionTopLeftTextDefault) cloned.AttributesSectionTopLeftText = this.AttributesSectionTopLeftText;
            if (!m_IsAttributesSectionTopRightTextDefault) cloned.AttributesSectionTopRightText = this.AttributesSectionTopRightText;
            if (!m_IsLineSeparatorFilterTitleDefault) cloned.LineSeparatorFilterTitle = this.LineSeparatorFilterTitle;
            if (!m_IsLineSeparatorFixedDataTitleDefault) cloned.LineSeparatorFixedDataTitle = this.LineSeparatorFixedDataTitle;
            if (!m_IsLineSeparatorAttributesSectionTitleDefault) cloned.LineSeparatorAttributesSectionTitle = this.LineSeparatorAttributesSectionTitle;
            if (!m_IsLineSeparatorColapseOpenFixedDataTitleDefault) cloned.LineSeparatorColapseOpenFixedDataTitle = this.LineSeparatorColapseOpenFixedDataTitle;
            if (!m_IsLineSeparatorColapseCloseFixedDataTitleDefault) cloned.LineSeparatorColapseCloseFixedDataTitle = this.LineSeparatorColapseCloseFixedDataTitle;
            if (!m_IsLineSeparatorColapseOpenFilterTitleDefault) cloned.LineSeparatorColapseOpenFilterTitle = this.LineSeparatorColapseOpenFilterTitle;
            if (!m_IsLineSeparatorColapseCloseFilterTitleDefault) cloned.LineSeparatorColapseCloseFilterTitle = this.LineSeparatorColapseCloseFilterTitle;
            if (!m_IsLineSeparatorColapseOpenAttributesSectionTitleDefault) cloned.LineSeparatorColapseOpenAttributesSectionTitle = this.LineSeparatorColapseOpenAttributesSectionTitle;
            if (!m_IsLineSeparatorColapseCloseAttributesSectionTitleDefault) cloned.LineSeparatorColapseCloseAttributesSectionTitle = this.LineSeparatorColapseCloseAttributesSectionTitle;
            if (!m_IsActionDefault) cloned.Action = this.Action;
            if (!m_IsGridActionDefault) cloned.GridAction = this.GridAction;
            if (!m_IsAttributeInFixedDataDefault) cloned.AttributeInFixedData = this.AttributeInFixedData;
            if (!m_IsAttributeInBottomFixedDataDefault) cloned.AttributeInBottomFixedData = this.AttributeInBottomFixedData;
            if (!m_IsAttributeInFilterDefault) cloned.AttributeInFilter = this.AttributeInFilter;
            if (!m_IsDateAttributeInFilterDefault) cloned.DateAttributeInFilter = this.DateAttributeInFilter;
            if (!m_IsDateTimeAttributeInFilterDefault) cloned.DateTimeAttributeInFilter = this.DateTimeAttributeInFilter;
            if (!m_IsOrderByComboBoxDefault) cloned.OrderByComboBox = this.OrderByComboBox;
            if (!m_IsActionAttributeDefault) cloned.ActionAttribute = this.ActionAttribute;
            if (!m_IsAttributeInGridDefault) cloned.AttributeInGrid = this.AttributeInGrid;
            if (!m_IsComboBoxInGridDefault) cloned.ComboBoxInGrid = this.ComboBoxInGrid;
            if (!m_IsCheckBoxInGridDefault) cloned.CheckBoxInGrid = this.CheckBoxInGrid;
            if (!m_IsAttributesSectionBottomAttributeDefault) cloned.AttributesSectionBottomAttribute = this.AttributesSectionBottomAttribute;
            if (!m_IsAttributesSectionTopAttributeDefault) cloned.AttributesSectionTopAttribute = this.AttributesSectionTopAttribute;
            if (!m_IsTableFirstRowFixedDataDefault) cloned.TableFirstRowFixedData = this.TableFirstRowFixedData;
            if (!m_IsTableBottomFixedDataDefault) cloned.TableBottomFixedData = this.TableBottomFixedData;
            if (!m_IsTableFixedDataNoSkipItemsDefault) cloned.TableFixedDataNoSkipItems = this.TableFixedDataNoSkipItems;
            if (!m_IsTableActionsLeftDefault) cloned.TableActionsLeft = this.TableActionsLeft;
            if (!m_IsTableActionsRightDefault) cloned.TableActionsRight = this.TableActionsRight;
            if (!m_IsTableActionsTopDefault) cloned.TableActionsTop = this.TableActionsTop;
            if (!m_IsTableActionsBottomDefault) cloned.TableActionsBottom = this.TableActionsBottom;
            if (!m_IsTableActionComboDefault) cloned.TableActionCombo = this.TableActionCombo;
            if (!m_IsTablePagingLeftDefault) cloned.TablePagingLeft = this.TablePagingLeft;
            if (!m_IsTablePagingRightDefault) cloned.TablePagingRight = this.TablePagingRight;
            if (!m_IsTableFilterNoSkipItemsDefault) cloned.TableFilterNoSkipItems = this.TableFilterNoSkipItems;
            if (!m_IsTableFilterContainerDefault) cloned.TableFilterContainer = this.TableFilterContainer;
            if (!m_IsTableFilterTabContainerDefault) cloned.TableFilterTabContainer = this.TableFilterTabContainer;
            if (!m_IsTableFormSectionTopContainerDefault) cloned.TableFormSectionTopContainer = this.TableFormSectionTopContainer;
            if (!m_IsTableAttributesSectionTopDefault) cloned.TableAttributesSectionTop = this.TableAttributesSectionTop;
            if (!m_IsTableAttributesSectionTopNoSkipItemsDefault) cloned.TableAttributesSectionTopNoSkipItems = this.TableAttributesSectionTopNoSkipItems;
            if (!m_IsTableWebComponentTopDefault) cloned.TableWebComponentTop = this.TableWebComponentTop;
            if (!m_IsTableFormSectionBottomContainerDefault) cloned.TableFormSectionBottomContainer = this.TableFormSectionBottomContainer;
            if (!m_IsTableAttributesSectionBottomDefault) cloned.TableAttributesSectionBottom = this.TableAttributesSectionBottom;
            if (!m_IsTableAttributesSectionBottomNoSkipItemsDefault) cloned.TableAttributesSectionBottomNoSkipItems = this.TableAttributesSectionBottomNoSkipItems;
            if (!m_IsTableWebComponentBottomDefault) cloned.TableWebComponentBottom = this.TableWebComponentBottom;
            if (!m_IsTableFormSectionLeftContainerDefault) cloned.TableFormSectionLeftContainer = this.TableFormSectionLeftContainer;
            if (!m_IsTableAttributesSectionLeftDefault) cloned.TableAttributesSectionLeft = this.TableAttributesSectionLeft;
            if (!m_IsTableAttributesSectionLeftNoSkipItemsDefault) cloned.TableAttributesSectionLeftNoSkipItems = this.TableAttributesSectionLeftNoSkipItems;
            if (!m_IsTableWebComponentLeftDefault) cloned.TableWebComponentLeft = this.TableWebComponentLeft;
            if (!m_IsTableFormSectionRightContainerDefault) cloned.TableFormSectionRightContainer = this.TableFormSectionRightContainer;
            if (!m_IsTableAttributesSectionRightDefault) cloned.TableAttributesSectionRight = this.TableAttributesSectionRight;
            if (!m_IsTableAttributesSectionRightNoSkipItemsDefault) cloned.TableAttributesSectionRightNoSkipItems = this.TableAttributesSectionRightNoSkipItems;
            if (!m_IsTableWebComponentRightDefault) cloned.TableWebComponentRight = this.TableWebComponentRight;
            if (!m_IsFilterGroupDefault) cloned.FilterGroup = this.FilterGroup;
            if (!m_IsFixedDataGroupDefault) cloned.FixedDataGroup = this.FixedDataGroup;
            if (!m_IsAttributesSectionTopGroupDefault) cloned.AttributesSectionTopGroup = this.AttributesSectionTopGroup;
            if (!m_IsAttributesSectionBottomGroupDefault) cloned.AttributesSectionBottomGroup = this.AttributesSectionBottomGroup;
            if (!m_IsLineSeparatorFixedDataSectionDefault) cloned.LineSeparatorFixedDataSection = this.LineSeparatorFixedDataSection;
            if (!m_IsLineSeparatorFilterSectionDefault) cloned.LineSeparatorFilterSection = this.LineSeparatorFilterSection;
            if (!m_IsLineSeparatorAttributesSectionSectionDefault) cloned.LineSeparatorAttributesSectionSection = this.LineSeparatorAttributesSectionSection;
            if (!m_IsLineSeparatorColapseContentOpenFixedDataDefault) cloned.LineSeparatorColapseContentOpenFixedData = this.LineSeparatorColapseContentOpenFixedData;
            if (!m_IsLineSeparatorColapseContentCloseFixedDataDefault) cloned.LineSeparatorColapseContentCloseFixedData = this.LineSeparatorColapseContentCloseFixedData;
            if (!m_IsLineSeparatorColapseOpenFixedDataSectionDefault) cloned.LineSeparatorColapseOpenFixedDataSection = this.LineSeparatorColapseOpenFixedDataSection;
            if (!m_IsLineSeparatorColapseCloseFixedDataSectionDefault) cloned.LineSeparatorColapseCloseFixedDataSection = this.LineSeparatorColapseCloseFixedDataSection;
            if (!m_IsLineSeparatorColapseContentOpenFilterDefault) cloned.LineSeparatorColapseContentOpenFilter = this.LineSeparatorColapseContentOpenFilter;
            if (!m_IsLineSeparatorColapseContentCloseFilterDefault) cloned.LineSeparatorColapseContentCloseFilter = this.LineSeparatorColapseContentCloseFilter;
            if (!m_IsLineSeparatorColapseOpenFilterSectionDefault) cloned.LineSeparatorColapseOpenFilterSection = this.LineSeparatorColapseOpenFilterSection;
            if (!m_IsLineSeparatorColapseCloseFilterSectionDefault) cloned.LineSeparatorColapseCloseFilterSection = this.LineSeparatorColapseCloseFilterSection;
            if (!m_IsLineSeparatorColapseContentOpenAttributesSectionDefault) cloned.LineSeparatorColapseContentOpenAttributesSection = this.LineSeparatorColapseContentOpenAttributesSection;
            if (!m_IsLineSeparatorColapseContentCloseAttributesSectionDefault) cloned.LineSeparatorColapseContentCloseAttributesSection = this.LineSeparatorColapseContentCloseAttributesSection;
            if (!m_IsLineSeparatorColapseOpenAttributesSectionSectionDefault) cloned.LineSeparatorColapseOpenAttributesSectionSection = this.LineSeparatorColapseOpenAttributesSectionSection;
            if (!m_IsLineSeparatorColapseCloseAttributesSectionSectionDefault) cloned.LineSeparatorColapseCloseAttributesSectionSection = this.LineSeparatorColapseCloseAttributesSectionSection;
            if (!m_IsGridSectionDefault) cloned.GridSection = this.GridSection;
            if (!m_IsSectionFixedDataTabularSectionComponentDefault) cloned.SectionFixedDataTabularSectionComponent = this.SectionFixedDataTabularSectionComponent;
            if (!m_IsSectionFilterTabularSectionComponentDefault) cloned.SectionFilterTabularSectionComponent = this.SectionFilterTabularSectionComponent;
            if (!m_IsSectionAttributesSectionTabularSectionComponentDefault) cloned.SectionAttributesSectionTabularSectionComponent = this.SectionAttributesSectionTabularSectionComponent;
            if (!m_IsRuntimeColumnSelectionButtonThemeDefault) cloned.RuntimeColumnSelectionButtonTheme = this.RuntimeColumnSelectionButtonTheme;
            return cloned;
        }

        IRaltaVioSettingsElement IRaltaVioSettingsElement.Clone() { return this.Clone(); }

        internal object GetElement(List<string> path)
        {
            if (path.Count == 0)
                return this;
            throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", path[0], this.GetType()));
        }

        public override string ToString()
        {
            return "Prompt";
        }

        private string m_ErrorViewer;
        private bool m_IsErrorViewerDefault;
        private string m_Button;
        private bool m_IsButtonDefault;
        private string m_BigButton;
        private bool m_IsBigButtonDefault;
        private int m_BigButtonLength;
        private bool m_IsBigButtonLengthDefault;
        private string m_Grid;
        private bool m_IsGridDefault;
        private string m_SearchButton;
        private bool m_IsSearchButtonDefault;
        private int m_FirstColumnResizeValue;
        private bool m_IsFirstColumnResizeValueDefault;
        private string m_Title;
        private bool m_IsTitleDefault;
        private string m_PageCount;
        private bool m_IsPageCountDefault;
        private string m_OrderCaption;
        private bool m_IsOrderCaptionDefault;
        private string m_FixedDataBottomDescription;
        private bool m_IsFixedDataBottomDescriptionDefault;
        private string m_FilterAttributeDescription;
        private bool m_IsFilterAttributeDescriptionDefault;
        private string m_FilterAttributeLeftText;
        private bool m_IsFilterAttributeLeftTextDefault;
        private string m_FilterAttributeRightText;
        private bool m_IsFilterAttributeRightTextDefault;
        private string m_AttributesSectionBottomDescription;
        private bool m_IsAttributesSectionBottomDescriptionDefault;
        private string m_AttributesSectionBottomLeftText;
        private bool m_IsAttributesSectionBottomLeftTextDefault;
        private string m_AttributesSectionBottomRightText;
        private bool m_IsAttributesSectionBottomRightTextDefault;
        private string m_AttributesSectionTopDescription;
        private bool m_IsAttributesSectionTopDescriptionDefault;
        private string m_AttributesSectionTopLeftText;
        private bool m_IsAttributesSectionTopLeftTextDefault;
        private string m_AttributesSectionTopRightText;
        private bool m_IsAttributesSectionTopRightTextDefault;
        private string m_LineSeparatorFilterTitle;
        private bool m_IsLineSeparatorFilterTitleDefault;
        private string m_LineSeparatorFixedDataTitle;
        private bool m_IsLineSeparatorFixedDataTitleDefault;
        private string m_LineSeparatorAttributesSectionTitle;
        private bool m_IsLineSeparatorAttributesSectionTitleDefault;
        private string m_LineSeparatorColapseOpenFixedDataTitle;
        private bool m_IsLineSeparatorColapseOpenFixedDataTitleDefault;
        private string m_LineSeparatorColapseCloseFixedDataTitle;
        private bool m_IsLineSeparatorColapseCloseFixedDataTitleDefault;
        private string m_LineSeparatorColapseOpenFilterTitle;
        private bool m_IsLineSeparatorColapseOpenFilterTitleDefault;
        private string m_LineSeparatorColapseCloseFilterTitle;
        private bool m_IsLineSeparatorColapseCloseFilterTitleDefault;
        private string m_LineSeparatorColapseOpenAttributesSectionTitle;
        private bool m_IsLineSeparatorColapseOpenAttributesSectionTitleDefault;
        private string m_LineSeparatorColapseCloseAttributesSectionTitle;
        private bool m_IsLineSeparatorColapseCloseAttributesSectionTitleDefault;
        private string m_Action;
        private bool m_IsActionDefault;
        private string m_GridAction;
        private bool m_IsGridActionDefault;
        private string m_AttributeInFixedData;
        private bool m_IsAttributeInFixedDataDefault;
        private string m_AttributeInBottomFixedData;
        private bool m_IsAttributeInBottomFixedDataDefault;
        private string m_AttributeInFilter;
        private bool m_IsAttributeInFilterDefault;
        private string m_DateAttributeInFilter;
        private bool m_IsDateAttributeInFilterDefault;
        private string m_DateTimeAttributeInFilter;
        private bool m_IsDateTimeAttributeInFilterDefault;
        private string m_OrderByComboBox;
        private bool m_IsOrderByComboBoxDefault;
        private string m_ActionAttribute;
        private bool m_IsActionAttributeDefault;
        private string m_AttributeInGrid;
        private bool m_IsAttributeInGridDefault;
        private string m_ComboBoxInGrid;
        private bool m_IsComboBoxInGridDefault;
        private string m_CheckBoxInGrid;
        private bool m_IsCheckBoxInGridDefault;
        private string m_AttributesSectionBottomAttribute;
        private bool m_IsAttributesSectionBottomAttributeDefault;
        private string m_AttributesSectionTopAttribute;
        private bool m_IsAttributesSectionTopAttributeDefault;
        private string m_TableFirstRowFixedData;
        private bool m_IsTableFirstRowFixedDataDefault;
        private string m_TableBottomFixedData;
        private bool m_IsTableBottomFixedDataDefault;
        private string m_TableFixedDataNoSkipItems;
        private bool m_IsTableFixedDataNoSkipItemsDefault;
        private string m_TableActionsLeft;
        private bool m_IsTableActionsLeftDefault;
        private string m_TableActionsRight;
        private bool m_IsTableActionsRightDefault;
        private string m_TableActionsTop;
        private bool m_IsTableActionsTopDefault;
        private string m_TableActionsBottom;
        private bool m_IsTableActionsBottomDefault;
        private string m_TableActionCombo;
        private bool m_IsTableActionComboDefault;
        private string m_TablePagingLeft;
        private bool m_IsTablePagingLeftDefault;
        private string m_TablePagingRight;
        private bool m_IsTablePagingRightDefault;
        private string m_TableFilterNoSkipItems;
        private bool m_IsTableFilterNoSkipItemsDefault;
        private string m_TableFilterContainer;
        private bool m_IsTableFilterContainerDefault;
        private string m_TableFilterTabContainer;
        private bool m_IsTableFilterTabContainerDefault;
        private string m_TableFormSectionTopContainer;
        private bool m_IsTableFormSectionTopContainerDefault;
        private string m_TableAttributesSectionTop;
        private bool m_IsTableAttributesSectionTopDefault;
        private string m_TableAttributesSectionTopNoSkipItems;
        private bool m_IsTableAttributesSectionTopNoSkipItemsDefault;
        private string m_TableWebComponentTop;
        private bool m_IsTableWebComponentTopDefault;
        private string m_TableFormSectionBottomContainer;
        private bool m_IsTableFormSectionBottomContainerDefault;
        private string m_TableAttributesSectionBottom;
        private bool m_IsTableAttributesSectionBottomDefault;
        private string m_TableAttributesSectionBottomNoSkipItems;
        private bool m_IsTableAttributesSectionBottomNoSkipItemsDefault;
        private string m_TableWebComponentBottom;
        private bool m_IsTableWebComponentBottomDefault;
        private string m_TableFormSectionLeftContainer;
        private bool m_IsTableFormSectionLeftContainerDefault;
        private string m_TableAttributesSectionLeft;
        private bool m_IsTableAttributesSectionLeftDefault;
        private string m_TableAttributesSectionLeftNoSkipItems;
        private bool m_IsTableAttributesSectionLeftNoSkipItemsDefault;
        private string m_TableWebComponentLeft;
        private bool m_IsTableWebComponentLeftDefault;
        private string m_TableFormSectionRightContainer;
        private bool m_IsTableFormSectionRightContainerDefault;
        private string m_TableAttributesSectionRight;
        private bool m_IsTableAttributesSectionRightDefault;
        private string m_TableAttributesSectionRightNoSkipItems;
        private bool m_IsTableAttributesSectionRightNoSkipItemsDefault;
        private string m_TableWebComponentRight;
        private bool m_IsTableWebComponentRightDefault;
        private string m_FilterGroup;
        private bool m_IsFilterGroupDefault;
        private string m_FixedDataGroup;
        private bool m_IsFixedDataGroupDefault;
        private string m_AttributesSectionTopGroup;
        private bool m_IsAttributesSectionTopGroupDefault;
        private string m_AttributesSectionBottomGroup;
        private bool m_IsAttributesSectionBottomGroupDefault;
        private string m_LineSeparatorFixedDataSection;
        private bool m_IsLineSeparatorFixedDataSectionDefault;
        private string m_LineSeparatorFilterSection;
        private bool m_IsLineSeparatorFilterSectionDefault;
        private string m_LineSeparatorAttributesSectionSection;
        private bool m_IsLineSeparatorAttributesSectionSectionDefault;
        private string m_LineSeparatorColapseContentOpenFixedData;
        private bool m_IsLineSeparatorColapseContentOpenFixedDataDefault;
        private string m_LineSeparatorColapseContentCloseFixedData;
        private bool m_IsLineSeparatorColapseContentCloseFixedDataDefault;
        private string m_LineSeparatorColapseOpenFixedDataSection;
        private bool m_IsLineSeparatorColapseOpenFixedDataSectionDefault;
        private string m_LineSeparatorColapseCloseFixedDataSection;
        private bool m_IsLineSeparatorColapseCloseFixedDataSectionDefault;
        private string m_LineSeparatorColapseContentOpenFilter;
        private bool m_IsLineSeparatorColapseContentOpenFilterDefault;
        private string m_LineSeparatorColapseContentCloseFilter;
        private bool m_IsLineSeparatorColapseContentCloseFilterDefault;
        private string m_LineSeparatorColapseOpenFilterSection;
        private bool m_IsLineSeparatorColapseOpenFilterSectionDefault;
        private string m_LineSeparatorColapseCloseFilterSection;
        private bool m_IsLineSeparatorColapseCloseFilterSectionDefault;
        private string m_LineSeparatorColapseContentOpenAttributesSection;
        private bool m_IsLineSeparatorColapseContentOpenAttributesSectionDefault;
        private string m_LineSeparatorColapseContentCloseAttributesSection;
        private bool m_IsLineSeparatorColapseContentCloseAttributesSectionDefault;
        private string m_LineSeparatorColapseOpenAttributesSectionSection;
        private bool m_IsLineSeparatorColapseOpenAttributesSectionSectionDefault;
        private string m_LineSeparatorColapseCloseAttributesSectionSection;
        private bool m_IsLineSeparatorColapseCloseAttributesSectionSectionDefault;
        private string m_GridSection;
        private bool m_IsGridSectionDefault;
        private string m_SectionFixedDataTabularSectionComponent;
        private bool m_IsSectionFixedDataTabularSectionComponentDefault;
        private string m_SectionFilterTabularSectionComponent;
        private bool m_IsSectionFilterTabularSectionComponentDefault;
        private string m_SectionAttributesSectionTabularSectionComponent;
        private bool m_IsSectionAttributesSectionTabularSectionComponentDefault;
        private string m_RuntimeColumnSelectionButtonTheme;
        private bool m_IsRuntimeColumnSelectionButtonThemeDefault;
        private SettingsThemeElement m_Parent;
        protected string m_ElementName;
        private string m_InternalPath;
    }
}
