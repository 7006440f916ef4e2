/*
 * Collects theme class names as string constants, grouped by the screen element they style, so
 * callers refer to one name instead of repeating literals. Because these are const, C# copies each
 * value into every assembly that uses it, so a changed value takes effect there only after that
 * assembly is rebuilt.
 */
using Artech.Common.Helpers;

namespace Jalnora.SELDAZO.Common.ThemesManagment
{
	public static class ThemeClasses
	{
		//Tables
		public const string InvisibleSection = "Section_Invisible";
		public const string InputGroup = "input-group";
		public const string InputGroupButton = "input-group-btn";
		public const string PromptImageAndFieldContainer = "LanviRaSection_PromptImageAndFieldContainer";
		public const string PromptImageContainer = "LanviRaSection_PromptImageContainer";
		public const string ComponentTable100PerCent = "Table_Basic_Widht100Percent";
		public const string ComponentTitleWithIcon = "LanviRaTable_ComponentTitleWithIcon";
		/// <summary>
		/// Member names and values do not always match, as here and with
		/// CollapsibleImageTableContainer, so search by value when tracing a class back to its
		/// constant.
		/// </summary>
		public const string ComponentTitle = "TextBlock_Subtitle";
		public const string CollapsibleImageTableContainer = "LanviRaTable_FloatRight";
		
		//cards
		public const string BusinessAnalysisContainerTable = "LanviRaTable_BusinessAnalysisContainer";
		/// <summary>
		/// Prefixes vary within a group: this card value uses K2BT_ while the one above uses
		/// LanviRa.
		/// </summary>
		public const string PopOverComponentContainer = "K2BT_PopOverContainer";
		public const string CollapseCardImage = "K2BT_CollapseCardImage";
		
		//Freeze
		public const string GridVerticalScrollContainer = "K2BT_GridVerticalScrollContainer";
		public const string FreezeColumnTitles = "K2BT_FreezeColumnTitles";

		//Scroll
		public const string GridHorizontalScroll = "K2BT_GridScroll";

		//Pagination
		public const string LanviRaTable_PaginationContainer = "LanviRaTable_PaginationContainer";
		/// <summary>
		/// Three separate classes, one for each pagination item state: normal, disabled and
		/// current.
		/// </summary>
		public const string LanviRaTextBlock_PaginationNormal = "LanviRaTextBlock_PaginationNormal";
		public const string LanviRaTextBlock_PaginationDisabled = "LanviRaTextBlock_PaginationDisabled";
		public const string LanviRaTextBlock_PaginationCurrent = "LanviRaTextBlock_PaginationCurrent";

		//Actions
		public const string ActionTableCell = "LanviRaTableCell_ActionContainer";
		public const string ActionsTableLeftContainer = "LanviRaTableActionsLeftContainer";
		/// <summary>
		/// This value starts with "K2BTable", not the "LanviRaTable" prefix used by the left
		/// container.
		/// </summary>
		public const string ActionsTableRightContainer = "K2BTableActionsRightContainer";		
		public const string ActionImageGridView = "LanviRaImage_GridViewAction";

		//Rows
		public const string LanviRa_GridSelecting = "LanviRa_GridSelecting";
		public const string LanviRa_SelectedItem = "LanviRa_SelectedItem";
		public const string LanviRa_SelectableItem = "LanviRa_SelectableItem";

		//TextualActions
		public const string K2BT_TextAction = "K2BT_TextAction";

		//Tabs
		public const string VerticalTabs = "VerticalTabs";

		//Filters
		public const string GridColumnFilterSection = "K2BT_GridColumnFilterSection";
		/// <summary>
		/// SemanticRangeListContainer maps to a value ending in ListFilter, not Container.
		/// </summary>
		public const string SemanticRangeListContainer = "K2BT_SemanticRangeListFilter";
		public const string SemanticRangeManualFilter = "K2BT_SemanticRangeManualFilter";

		//Attributes
		public const string TabularComponentAttributesContainer = "K2BT_TabularComponentAttributesSection";

		/// <summary>
		/// Sits under the Attributes heading, yet its value follows the K2BT_ filter naming.
		/// </summary>
		public const string MultipleFilterItem = "K2BT_MultipleFilterItem";

		//Layouts And Windows
		public const string Table_ConditionalConfirm = "Table_ConditionalConfirm";
		public const string LanviRaTable_ModalWindow = "LanviRaTable_ModalWindow";
		public const string LanviRaTable_ModalWindow_Inner = "LanviRaTable_ModalWindow_Inner";
		public const string PopupTitle = "PopupTitle";

		//Buttons
		public const string LanviRaButton_ActionInGroup = "LanviRaButton_ActionInGroup";

		//Invisible
		public const string K2BT_InvisibleColumn = "K2BT_InvisibleColumn";

		//Column styling with CSS
		public const string ActionColumn = "ActionColumn";
		public const string ActionVisibleOnRowHover = "ActionVisibleOnRowHover";
	}
}
