/*
 * Supplies the string keys under which generator settings are stored and read, grouped in nested
 * static classes, plus two enums for choosing how a range is entered. Callers write
 * SELDAZOProperties.GeneralProperties.X and get back the stored key. That key usually equals the
 * constant's name but in several places does not, so the constant, not a typed name, is the
 * reliable way to reach a setting. Each key is a const field, so its value is copied into every
 * assembly that uses it when that assembly is compiled, and a changed value reaches a caller only
 * after the caller is rebuilt.
 */
namespace Jalnora.SELDAZO.Common
{
    /// <summary>
    /// Names under which settings are stored. The constant names and the stored strings can differ,
    /// and changing a string value orphans saved settings.
    /// </summary>
    public static class SELDAZOProperties
    {
        /// <summary>
        /// Every member is a public const string, which lets these keys appear in switch case
        /// labels and attribute arguments, places that accept only compile-time constants.
        /// </summary>
        public static class GeneralProperties
        {
            /// <summary>
            /// The stored key is "Theme", not the constant's own name.
            /// </summary>
            public const string WebTheme = "Theme";

            /// <summary>
            /// The stored key equals the constant's name, so it is a different key from "Theme"
            /// above even though both names mention a theme.
            /// </summary>
            public const string SetObjectTheme = "SetObjectTheme";

            /// <summary>
            /// Settings for generating date and date-time filters, their labels and their default
            /// values.
            /// </summary>
            public const string GenerateDateFilters = "GenerateDateFilters";
            /// <summary>
            /// Date-time filters get their own switch, but the From and To labels and defaults that
            /// follow have no date-time counterparts in this class.
            /// </summary>
            public const string GenerateDateTimeFilters = "GenerateDateTimeFilters";
            public const string LabelDateFrom = "LabelDateFrom";
            public const string LabelDateTo = "LabelDateTo";
            /// <summary>
            /// DefaultDateFrom and DefaultDateTo are separate strings from
            /// DateRangeManualDefinitionDefaultDateFrom and DateRangeManualDefinitionDefaultDateTo
            /// further down, so editing one pair of keys leaves the other pair as it was.
            /// </summary>
            public const string DefaultDateFrom = "DefaultDateFrom";
            public const string DefaultDateTo = "DefaultDateTo";
            public const string StringSearch = "StringSearch";
            /// <summary>
            /// Open and collapse images are two keys, one for each state. In the same way,
            /// ComponentContainerCollapsedClass below is a key of its own beside
            /// ComponentContainerClass.
            /// </summary>
            public const string CollapsibleOpenImage = "CollapsibleOpenImage";
            public const string CollapsibleCollapseImage = "CollapsibleCollapseImage";
            public const string ComponentIconClass = "ComponentIconClass";
            public const string ComponentContainerClass = "ComponentContainerClass";
            public const string ComponentContainerCollapsedClass = "ComponentContainerCollapsedClass";
            public const string UseContextualTitleForDescriptions = "UseContextualTitleForDescriptions";
            public const string OrderedBy = "OrderedBy";
            public const string RecordNotFound = "RecordNotFound";
            /// <summary>
            /// Grid levels and free-style levels each have their own header title key.
            /// </summary>
            public const string GridLevelHeaderTitle = "GridLevelHeaderTitle";
            public const string FreeStyleLevelHeaderTitle = "FreeStyleLevelHeaderTitle";
            /// <summary>
            /// The image and the tooltip of the select action are kept under two keys, so each can
            /// be set without the other.
            /// </summary>
            public const string SelectActionInComboImage = "SelectActionInComboImage";
            public const string SelectActionInComboTooltip = "SelectActionInComboTooltip";
            /// <summary>
            /// Settings for row selection and the errors shown when zero rows, or more than one
            /// row, are selected.
            /// </summary>
            public const string RowSelectionScope = "RowSelectionScope";
            public const string ErrorMoreThanOneRowSelected = "ErrorMoreThanOneRowSelected";
            public const string ErrorNoneRowsSelected = "ErrorNoneRowsSelected";
            /// <summary>
            /// Captions for the confirm dialog. The matching classes appear further down.
            /// </summary>
            public const string ConfirmMessage = "ConfirmMessage";
            /// <summary>
            /// These keys hold captions. The events the dialog raises are named by
            /// ConfirmDialogEvents.OnOKClicked and ConfirmDialogEvents.OnCancelClicked, so a
            /// caption key and an event name are never interchangeable strings.
            /// </summary>
            public const string ConfirmOK = "ConfirmOK";
            public const string ConfirmCancel = "ConfirmCancel";
            /// <summary>
            /// Autoresize, width and height are three independent keys, and nothing in this class
            /// links the two size keys to the autoresize flag.
            /// </summary>
            public const string PopUpAutoresize = "PopUpAutoresize";
            public const string PopUpWidth = "PopUpWidth";
            public const string PopUpHeight = "PopUpHeight";
            public const string GenerateGridRowSettingsSlot = "GenerateGridRowSettingsSlot";
            public const string GenerateAutoLinksInTransaction = "GenerateAutoLinksInTransaction";
            public const string SearchButtonLayout = "SearchButtonLayout";
            public const string FiltersDescriptionsLayout = "FiltersDescriptionsLayout";
            /// <summary>
            /// The stored string is singular, "TransactionDescriptionsLayout".
            /// </summary>
            public const string TransactionsDescriptionsLayout = "TransactionDescriptionsLayout";
            public const string UseOldNoSkipLogic = "UseOldNoSkipLogic";
            public const string UniversalDefaultDataSelector = "UniversalDefaultDataSelector";
            /// <summary>
            /// Two separate keys concern the permission prefix, one naming all objects and one
            /// naming the entity security name, and neither key string contains the other.
            /// </summary>
            public const string SetPermissionPrefixInAllObjects = "SetPermissionPrefixInAllObjects";
            public const string EntitySecurityNameAsPermissionPrefix = "EntitySecurityNameAsPermissionPrefix";
            public const string HideSearchButton = "HideSearchButton";

            /// <summary>
            /// Paging and general grid behavior settings.
            /// </summary>
            public const string UseGenexusPaging = "UseGenexusPaging";
            public const string WebUserExperience = "WebUserExperience";
            public const string DefaultActionRefreshInGridValue = "DefaultActionRefreshInGridValue";
            public const string ActivateSortablePropery = "ActivateSortablePropery";
            public const string UseBaseTrn = "UseBaseTrn";
            public const string NoResultsLabel = "NoResultsLabel";

            public const string ShowActionsOnlyIfAvailable = "ShowActionsOnlyIfAvailable";
            public const string ExecuteComboActionOnClick= "ExecuteComboActionOnClick";
            public const string AddStartEndCaptionInComboActions = "AddStartEndCaptionInComboActions";
            /// <summary>
            /// Settings for the grid settings panel.
            /// </summary>
            public const string GenerateGridSettings = "GenerateGridSettings";
            /// <summary>
            /// Label and expand symbol keys for the grid settings panel whose control, variable and
            /// event names come from IGridSettingsCaller.
            /// </summary>
            public const string GridSettingsLabel = "GridSettingsLabel";
            public const string GridSettingsExpandSymbol = "GridSettingsExpandSymbol";
            public const string UsePaginationBar = "UseNewPagination";//To support upgrade do not change this property.
            /// <summary>
            /// Next and previous page captions form a pair, but only this one's stored key equals
            /// its constant name.
            /// </summary>
            public const string PageNextCaption = "PageNextCaption";
            /// <summary>
            /// The stored key is "PageLastCaption".
            /// </summary>
            public const string PagePreviousCaption = "PageLastCaption";
            public const string HidePagingBarIfOnePage = "HidePagingBarIfOnePage";
            public const string GenerateMessageQueueDisplayCode = "GenerateMessageQueueDisplayCode";
            public const string RowsPerPage = "RowsPerPage";
            public const string FreezeColumnTitles = "FreezeColumnTitles";
            public const string HorizontalScroll = "HorizontalScroll";
            public const string PersistSelectedRows = "PersistSelectedRows";
            /// <summary>
            /// The stored string is "CheckBoxColumnClass", which differs from the constant's name.
            /// </summary>
            public const string ChecBoxColumnClass = "CheckBoxColumnClass";
            /// <summary>
            /// The stored string carries a "Grid" prefix that the constant name lacks.
            /// </summary>
            public const string CheckAllClass = "GridCheckAllClass";
            /// <summary>
            /// This is a separate key from the stored "GridCheckAllClass" above, and its string
            /// carries no Grid prefix.
            /// </summary>
            public const string CheckAllAndGridContainerClass = "CheckAllAndGridContainerClass";
            public const string NoSkipResponsiveSizesDefault = "NoSkipResponsiveSizesDefault";


            /// <summary>
            /// Advanced filter panel texts, classes and add/remove actions.
            /// </summary>
            public const string AdvancedFiltersTitle = "AdvancedFiltersTitle";
            public const string AdvancedFiltersEmptyStateText = "AdvancedFiltersEmptyStateText";
            public const string AdvancedFilterGroupClass = "AdvancedFilterGroupClass";
            public const string AdvancedFiltersEmptyStateClass = "AdvancedFiltersEmptyStateClass";
            public const string AdvancedFilterRowClass = "AdvancedFilterRowClass";
            public const string AdvancedFilterComboClass = "AdvancedFilterComboClass";
            /// <summary>
            /// The add action has five keys with the suffixes Caption, Image, Class, Tooltip and
            /// AlternateText, and the remove action below repeats the same five. For example, the
            /// remove action's tooltip is stored as "RemoveFilterActionTooltip".
            /// </summary>
            public const string AddFilterActionCaption = "AddFilterActionCaption";
            public const string AddFilterActionImage = "AddFilterActionImage";
            public const string AddFilterActionClass = "AddFilterActionClass";
            public const string AddFilterActionTooltip = "AddFilterActionTooltip";
            public const string AddFilterActionAlternateText = "AddFilterActionAlternateText";
            public const string RemoveFilterActionCaption = "RemoveFilterActionCaption";
            public const string RemoveFilterActionImage = "RemoveFilterActionImage";
            public const string RemoveFilterActionClass = "RemoveFilterActionClass";
            public const string RemoveFilterActionTooltip = "RemoveFilterActionTooltip";
            public const string RemoveFilterActionAlternateText = "RemoveFilterActionAlternateText";
            public const string AdvancedFilterComboEmptyItemText = "AdvancedFilterComboEmptyItemText";
            public const string GenerateListPrograms = "GenerateListPrograms";

            /// <summary>
            /// Settings for the multiple-selection combo filter.
            /// </summary>
            public const string MultipleFiltersComboSummaryMaxVisibleItems = "MultipleFiltersComboSummaryMaxVisibleItems";
            public const string MultipleFiltersComboAllowSearchInList = "MultipleFiltersComboAllowSearchInList";
            public const string MultipleFiltersComboSearchInListInviteMessage = "MultipleFiltersComboSearchInListInviteMessage";

            /// <summary>
            /// Keys for the clear-selection action do not share one prefix. The flag and caption
            /// start with MultipleFiltersCombo, the image with MultipleFilters, and the class,
            /// tooltip and alternate text with MultipleFilter. A search by prefix alone misses some
            /// of them, so search for the exact constant.
            /// </summary>
            public const string MultipleFiltersComboGenerateClearSelectionAction = "MultipleFiltersComboGenerateClearSelectionAction";
            public const string MultipleFiltersComboGenerateClearSelectionActionCaption = "MultipleFiltersComboGenerateClearSelectionActionCaption";
            public const string MultipleFiltersGenerateClearSelectionActionImage = "MultipleFiltersGenerateClearSelectionActionImage";
            public const string MultipleFiltersComboExpandLabelCaption = "MultipleFiltersComboExpandLabelCaption";
            public const string MultipleFilterGenerateClearSelectionActionClass = "MultipleFilterGenerateClearSelectionActionClass";
            public const string MultipleFilterGenerateClearSelectionActionTooltip = "MultipleFilterGenerateClearSelectionActionTooltip";
            public const string MultipleFilterGenerateClearSelectionActionAlternateText = "MultipleFilterGenerateClearSelectionActionAlternateText";
            /// <summary>
            /// Every key from here to the end of the group begins with MultipleFiltersCombo and
            /// ends in Class.
            /// </summary>
            public const string MultipleFiltersComboMainTableClass = "MultipleFiltersComboMainTableClass";
            public const string MultipleFiltersComboTableContainerClass = "MultipleFiltersComboTableContainerClass";
            public const string MultipleFiltersComboTableFilterTitleClass = "MultipleFiltersComboTableFilterTitleClass";
            public const string MultipleFiltersComboTitleClass = "MultipleFiltersComboTitleClass";
            public const string MultipleFiltersComboListContainerClass = "MultipleFiltersComboListContainerClass";
            public const string MultipleFiltersComboListFilterVariableClass = "MultipleFiltersComboListFilterVariableClass";
            public const string MultipleFiltersComboGridClass = "MultipleFiltersComboGridClass";
            public const string MultipleFiltersComboTableItemsToSelectContainerClass = "MultipleFiltersComboTableItemsToSelectContainerClass";
            public const string MultipleFiltersComboLabelItemToSelectClass = "MultipleFiltersComboLabelItemToSelectClass";

            /// <summary>
            /// Settings for the tags-style multiple filter.
            /// </summary>
            public const string MultipleFiltersTagsInviteMessage = "MultipleFiltersTagsInviteMessage";
            public const string MultipleFiltersTagsColumns = "MultipleFiltersTagsColumns";

            /// <summary>
            /// The add and remove tag actions use the same five suffixes as the advanced filter
            /// actions, Caption, Image, Class, Tooltip and AlternateText, under the prefixes
            /// AddMultipleFilterTagsAction and RemoveMultipleFilterTagsAction.
            /// </summary>
            public const string AddMultipleFilterTagsActionCaption = "AddMultipleFilterTagsActionCaption";
            public const string AddMultipleFilterTagsActionImage = "AddMultipleFilterTagsActionImage";
            public const string AddMultipleFilterTagsActionClass = "AddMultipleFilterTagsActionClass";
            public const string AddMultipleFilterTagsActionTooltip = "AddMultipleFilterTagsActionTooltip";
            public const string AddMultipleFilterTagsActionAlternateText = "AddMultipleFilterTagsActionAlternateText";
            public const string RemoveMultipleFilterTagsActionCaption = "RemoveMultipleFilterTagsActionCaption";
            public const string RemoveMultipleFilterTagsActionImage = "RemoveMultipleFilterTagsActionImage";
            public const string RemoveMultipleFilterTagsActionClass = "RemoveMultipleFilterTagsActionClass";
            public const string RemoveMultipleFilterTagsActionTooltip = "RemoveMultipleFilterTagsActionTooltip";
            public const string RemoveMultipleFilterTagsActionAlternateText = "RemoveMultipleFilterTagsActionAlternateText";
            /// <summary>
            /// Every key from here to the end of the group begins with MultipleFiltersTags and ends
            /// in Class.
            /// </summary>
            public const string MultipleFiltersTagsTableContainerClass = "MultipleFiltersTagsTableContainerClass";
            public const string MultipleFiltersTagsGridContainerClass = "MultipleFiltersTagsGridContainerClass";
            public const string MultipleFiltersTagsGridClass = "MultipleFiltersTagsGridClass";
            public const string MultipleFiltersTagsResponsiveTableInsideGridClass = "MultipleFiltersTagsResponsiveTableInsideGridClass";
            public const string MultipleFiltersTagsTableAllItemsClass = "MultipleFiltersTagsTableAllItemsClass";
            public const string MultipleFiltersTagsTableSelectedItemsContainerClass = "MultipleFiltersTagsTableSelectedItemsContainerClass";
            public const string MultipleFiltersTagsSelectedDescriptionVariableClass = "MultipleFiltersTagsSelectedDescriptionVariableClass";
            public const string MultipleFiltersTagsInvisibleSelectedValueClass = "MultipleFiltersTagsInvisibleSelectedValueClass";
            public const string MultipleFiltersTagsItemsToSelectClass = "MultipleFiltersTagsItemsToSelectClass";
            public const string MultipleFiltersTagsVariableClass = "MultipleFiltersTagsVariableClass";
            /// <summary>
            /// Settings for date range filters, including the separator and the manual definition
            /// defaults.
            /// </summary>
            public const string UseDateRangeFiltersInGridGeneration = "UseDateRangeFiltersInGridGeneration";
            public const string DefaultSemanticDateRanges = "DefaultSemanticDateRanges";
            public const string DateRangeFilterMainTableClass = "DateRangeFilterMainTableClass";
            public const string DateRangeFilterManualDefinitionTableClass = "DateRangeFilterManualDefinitionTableClass";
            public const string DateRangeSeparatorClass = "DateRangeSeparatorClass";
            /// <summary>
            /// The separator has both a class key and a text key, so its styling and its wording
            /// are set separately.
            /// </summary>
            public const string DateRangeSeparatorText = "DateRangeSeparatorText";
            public const string DateRangeManualDefinitionOptionText = "DateRangeManualDefinitionOptionText";
            public const string DateRangeManualDefinitionDefaultDateFrom = "DateRangeManualDefinitionDefaultDateFrom";
            public const string DateRangeManualDefinitionDefaultDateTo = "DateRangeManualDefinitionDefaultDateTo";
            public const string DateRangeManualInputType = "DateRangeManualInputType";
            public const string GenerateColumnHeaderSortingInServer = "GenerateColumnHeaderSortingInServer";

            /// <summary>
            /// Order captions shown for each data type, in ascending and descending pairs.
            /// </summary>
            public const string NumericAscendingOrderCaption = "NumericAscendingOrderCaption";
            /// <summary>
            /// The eight caption keys follow one pattern: the type prefix Numeric, Character, Date
            /// or OtherType, then Ascending or Descending, then OrderCaption. Descending dates, for
            /// example, are stored under "DateDescendingOrderCaption".
            /// </summary>
            public const string NumericDescendingOrderCaption = "NumericDescendingOrderCaption";
            public const string CharacterAscendingOrderCaption = "CharacterAscendingOrderCaption";
            public const string CharacterDescendingOrderCaption = "CharacterDescendingOrderCaption";
            public const string DateAscendingOrderCaption = "DateAscendingOrderCaption";
            public const string DateDescendingOrderCaption = "DateDescendingOrderCaption";
            public const string OtherTypeAscendingOrderCaption = "OtherTypeAscendingOrderCaption";
            public const string OtherTypeDescendingOrderCaption = "OtherTypeDescendingOrderCaption";

            public const string CheckBoxCheckedDescription = "CheckBoxCheckedDescription";
            public const string CheckBoxUnchedkedDescription = "CheckBoxUnchedkedDescription";
            public const string AvailableConditionalClasses = "AvailableConditionalClasses";
            public const string GenerateCollapsibleAdvancedFilters = "GenerateCollapsibleAdvancedFilters";
            public const string CollapsibleAdvancedFiltersStartState = "CollapsibleAdvancedFiltersStartState";
            /// <summary>
            /// Style keys for the confirm dialog buttons whose captions are stored under ConfirmOK
            /// and ConfirmCancel above.
            /// </summary>
            public const string ConfirmOKClass = "ConfirmOKClass";
            public const string ConfirmCancelClass = "ConfirmCancelClass";

            public const string DefaultSummaryGenerator = "DefaultSummaryGenerator";

            public const string ImageActionColumnWidth = "ImageActionColumnWidth";
            public const string ShowOrderByWhenOnlySimpleOrders = "ShowOrderByWhenOnlySimpleOrders";

            /// <summary>
            /// Settings for the generic filter and the filter summary.
            /// </summary>
            public const string IncludeGenericFilter = "IncludeGenericFilter";
            public const string GenericFilterInviteMessage = "GenericFilterInviteMessage";

            public const string GenericFilterReportLabel = "GenericFilterReportLabel";

            /// <summary>
            /// The filter summary has two keys here, this empty-state message and
            /// FilterSummaryRender, which are placed apart in the list.
            /// </summary>
            public const string FilterSummaryEmptyStateMessage= "FilterSummaryEmptyStateMessage";

            public const string RecordCountCaption = "RecordCountCaption";

            public const string GridActionsVisibility = "GridActionsVisibility";

            /// <summary>
            /// The clean filters action has a behavior key and an include key, and the two are
            /// separate strings.
            /// </summary>
            public const string CleanFiltersActionBehavior = "CleanFiltersActionBehavior";
            public const string IncludeCleanFiltersAction = "IncludeCleanFiltersAction";
            /// <summary>
            /// This template key is separate from StringSearch near the top of the class, so the
            /// two are stored independently of each other.
            /// </summary>
            public const string GenericFilterStringSearchTemplate= "GenericFilterStringSearchTemplate";
            public const string FilterSummaryRender = "FilterSummaryRender";

        }

        /// <summary>
        /// Settings read from the panel settings group.
        /// </summary>
        public static class SELDAZOPanelSettingsProperties
        {
            /// <summary>
            /// The stored key carries a "PanelBuilder" prefix.
            /// </summary>
            public const string LayoutObject = "PanelBuilderLayoutObject";
        }
    }

    /// <summary>
    /// How a range is chosen, as a combo or as a list.
    /// </summary>
    public enum RangeSelectorControl_Enum
    {
        /// <summary>
        /// Members take implicit values by position, starting at 0. Combo is therefore 0, and it is
        /// what default(RangeSelectorControl_Enum) or an unassigned field of this type holds.
        /// </summary>
        Combo,
        List,
        Ascending,
        /// <summary>
        /// Counting from Combo at 0, NativeControl is 3, None is 4, RangeSlider is 5 and
        /// UserControl is 6.
        /// </summary>
        NativeControl,
        None,
        RangeSlider,
        UserControl,
        /// <summary>
        /// SELDAZORangeSelectorUserControl is 7 and Ranges is 8. Inserting a member above any of
        /// them shifts every later value by one, so Ranges would become 9.
        /// </summary>
        SELDAZORangeSelectorUserControl,
        // Ranges: used by the validator of part 009 (GarmeLin.GarroTix).
        Ranges
    }

    /// <summary>
    /// Input used for a manually defined range, either two fields or a slider.
    /// </summary>
    public enum ManualInputType_Enum
    {
        /// <summary>
        /// TwoFields is 0 by position, so it is the value an unset field of this enum holds.
        /// </summary>
        TwoFields,
        /// <summary>
        /// Slider is 1, and placing a new member before it would change that number.
        /// </summary>
        Slider
    }
}
