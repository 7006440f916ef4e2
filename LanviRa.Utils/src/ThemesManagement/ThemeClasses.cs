/*
 * Holds theme class names as string constants, grouped in regions by the UI feature that uses
 * them, such as prompts, collapsible containers, grids, pagination, tabs, filters and modal
 * windows. Because they are const, other assemblies get the values copied in at compile time, so
 * changing a value needs those assemblies rebuilt. The values mix several prefixes (LanviRa, K2BT,
 * SELDAZO, Bootstrap-style and unprefixed), so each string is written out in full rather than
 * built from a shared prefix.
 */
using System;

namespace LanviRa.Utils.ThemesManagement
{
    public static class ThemeClasses
    {
        public const string InvisibleSection = "Section_Invisible";

        /// <summary>
        /// Bootstrap input group classes: InputGroupButton wraps a button placed inside an element
        /// carrying InputGroup.
        /// </summary>
        public const string InputGroup = "input-group";
        public const string InputGroupButton = "input-group-btn";

        #region Prompt

        public const string PromptImageAndFieldContainer = "LanviRaSection_PromptImageAndFieldContainer";
        public const string PromptImageContainer = "LanviRaSection_PromptImageContainer";
        #endregion Prompt

        #region CollapsibleComponentContainer

        /// <summary>
        /// The emitted class is the value string, so renaming this constant leaves the rendered
        /// class unchanged, while editing the value changes the name the theme must define.
        /// </summary>
        public const string ComponentTable100PerCent = "Table_Basic_Widht100Percent";
        public const string ComponentTitleWithIcon = "LanviRaTable_ComponentTitleWithIcon";

        
        /// <summary>
        /// Its value is a general subtitle text-block class, not a component-specific one, so any
        /// theme rule for it is shared with other uses of that class.
        /// </summary>
        public const string ComponentTitle = "TextBlock_Subtitle";
        /// <summary>
        /// The value is the float-right table class, so the container is styled by that class
        /// rather than by a collapsible-specific one.
        /// </summary>
        public const string CollapsibleImageTableContainer = "LanviRaTable_FloatRight";
        #endregion CollapsibleComponentContainer
        #region PopOverComponent

        public const string BusinessAnalysisContainerTable = "LanviRaTable_BusinessAnalysisContainer";
        public const string PopOverComponentContainer = "K2BT_PopOverContainer";
        public const string CollapseCardImage = "K2BT_CollapseCardImage";
        #endregion PopOverComponent

        #region Grid

        public const string GridVerticalScrollContainer = "K2BT_GridVerticalScrollContainer";
        public const string FreezeColumnTitles = "K2BT_FreezeColumnTitles";
        /// <summary>
        /// Only the value is emitted, so this maps to K2BT_GridScroll even though the constant name
        /// is longer.
        /// </summary>
        public const string GridHorizontalScroll = "K2BT_GridScroll";
        #endregion Grid

        #region PaginationStrip

        public const string LanviRaTable_PaginationContainer = "LanviRaTable_PaginationContainer";
        /// <summary>
        /// Normal, Disabled and Current are three separate text-block classes, each named the same
        /// as its constant.
        /// </summary>
        public const string LanviRaTextBlock_PaginationNormal = "LanviRaTextBlock_PaginationNormal";
        public const string LanviRaTextBlock_PaginationDisabled = "LanviRaTextBlock_PaginationDisabled";
        public const string LanviRaTextBlock_PaginationCurrent = "LanviRaTextBlock_PaginationCurrent";

        #endregion PaginationStrip


        #region GridInteractiveHoverActions

        public const string ActionTableCell = "LanviRaTableCell_ActionContainer";
        public const string ActionsTableLeftContainer = "LanviRaTableActionsLeftContainer";
        /// <summary>
        /// Uses the SELDAZO prefix, unlike its LanviRa left-side pair, so the stylesheet must
        /// define the class under this exact name.
        /// </summary>
        public const string ActionsTableRightContainer = "SELDAZOTableActionsRightContainer";
        public const string ActionImageGridView = "LanviRaImage_GridViewAction";
        #endregion


        #region GridInteractiveSelecting

        /// <summary>
        /// The grid-level selecting class and the per-item selected and selectable classes are
        /// three distinct names.
        /// </summary>
        public const string LanviRa_GridSelecting = "LanviRa_GridSelecting";
        public const string LanviRa_SelectedItem = "LanviRa_SelectedItem";
        public const string LanviRa_SelectableItem = "LanviRa_SelectableItem";
        #endregion GridInteractiveSelecting

        #region Tabs
        public const string K2BT_TextAction = "K2BT_TextAction";
        public const string VerticalTabs = "VerticalTabs";
        #endregion Tabs

        #region Semantic Range 
        /// <summary>
        /// Semantic range filter classes: a column filter section, the list and manual filter
        /// variants, and a container for tabular component attributes.
        /// </summary>
        public const string GridColumnFilterSection = "K2BT_GridColumnFilterSection";
        public const string SemanticRangeListContainer = "K2BT_SemanticRangeListFilter";
        public const string SemanticRangeManualFilter = "K2BT_SemanticRangeManualFilter";
        public const string TabularComponentAttributesContainer = "K2BT_TabularComponentAttributesSection";

        public const string MultipleFilterItem = "K2BT_MultipleFilterItem";
        #endregion Semantic Range
        #region Confirm 

        public const string Table_ConditionalConfirm = "Table_ConditionalConfirm";

        #endregion Confirm
        #region ModalWindows
        public const string LanviRaTable_ModalWindow = "LanviRaTable_ModalWindow";
        public const string LanviRaTable_ModalWindow_Inner = "LanviRaTable_ModalWindow_Inner";
        public const string PopupTitle = "PopupTitle";
        public const string LanviRaButton_ActionInGroup = "LanviRaButton_ActionInGroup";
        #endregion

        #region TabularComponents
        public const string K2BT_InvisibleColumn = "K2BT_InvisibleColumn";
        public const string ActionColumn = "ActionColumn";
        public const string ActionVisibleOnRowHover = "ActionVisibleOnRowHover";

        #endregion

        #region EditableForm

        public const string EditableForm = "K2BT_EditableForm";

        #endregion

        /// <summary>
        /// Plain class name with no prefix, matching its constant name exactly.
        /// </summary>
        public const string Table = "Table";

        public const string K2BT_HorizontalFlowContainer = "K2BT_HorizontalFlowContainer";
        public const string CollectionViewContentsContainer = "K2BT_CollectionViewContentsContainer";
    }
}
