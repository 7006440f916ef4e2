/*
 * Defines what a grid-settings generator reads from its caller. The caller supplies a layout, the
 * customizable columns, flags for which settings sections to include, and the names of the
 * controls, variables, events and subroutines to emit. It also supplies hooks that append
 * advanced-filter code into a shared StringBuilder. The file also holds the two event names of the
 * confirm dialog as constants.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using LanviRa.Utils;
using System.Collections.Generic;
using System.Text;

namespace Jalnora.SELDAZO.Common.CommonGenerationHelpers
{
    public static class ConfirmDialogEvents
    {
        /// <summary>
        /// These are const fields, so their values are compiled into every assembly that reads
        /// them; after a change, those assemblies must be rebuilt to see the new names.
        /// </summary>
        public const string OnOKClicked = "OnOKClicked";
        public const string OnCancelClicked = "OnCancelClicked";
    }

    public interface IGridSettingsCaller
    {
        LayoutObject GridSettingsLayout { get; }
        IEnumerable<ICustomizableColumn> ColumnsInfo { get; }

        /// <summary>
        /// These flags choose which optional parts of the settings panel are generated: ordering,
        /// rows per page, frozen column titles, saved grid views and saved grid state.
        /// </summary>
        bool IncludeOrderBy { get; }
        bool IncludeRowsPerPage { get; }
        bool IncludeFreezeColumnTitlesUI { get; }
        bool IncludeSavedGridViews { get; }
        bool HasSaveGridState { get; }

        string TitleText { get; }
        string ContentOuterTableControlName { get; }
        string CustomizationContentTableControlName { get; }
        string GridSettingsGlobalTableControlName { get; }

        string SaveCustomizationControlName { get; }

        string CustomizationTableControlName { get; }
        string OrderByContainerControlName { get; }
        string RowsPerPageContainerControlName { get; }
        string FreezeGridColumnTitles { get; }
        string ToggleControlName { get; }

        string GridViewsSectionControlName { get; }
        string GridViewsSaveActionControlName { get; }
        string GridViewsDeleteActionControlName { get; }
        string GridViewsGridControlName { get; }
        string SavedGridViewNameTextblockControlName { get; }
        string NoViewsSectionControlName { get; }
        string GridControlName { get; }
        string OrderByVariableName { get; }
        string RowsPerPageVariableName { get; }
        string FreezeGridColumnTitleVariableName { get; }
        string SavedGridViewIdVariableName { get; }
        string SavedGridViewNameVariableName { get; }
        string SaveGridViewDraftNameVariableName { get; }
        string GridViewVariableName { get; }
        string ToggleSettingsEvent { get; }
        string SaveSettingsEvent { get; }
        string SaveGridViewEventName { get; }
        string DeleteGridViewEventName { get; }
        string ApplyGridConfigurationSubroutineName { get; }
        string LoadGridStateSubroutineName { get; }
        string OrderByCaption { get; }
        string RowsPerPageCaption { get; }
        string GridStateKey { get; }
        string UnkownElementsPrefix { get; }

        /// <summary>
        /// The Append methods write generated code into the StringBuilder the generator passes in
        /// instead of returning a string. The text therefore lands wherever that builder currently
        /// ends, so the order of the calls decides the order of the output.
        /// </summary>
        bool HasAdvancedFilters();

        void AppendAdvancedFiltersInitialization(StringBuilder sb);
        void AppendAdvancedFiltersUpdateCode(StringBuilder sb);
    }

    /// <summary>
    /// Holds the data for one column the user can show or hide: its description, plus the names of
    /// the visibility variable and the container control generated for it.
    /// </summary>
    public interface ICustomizableColumn
    {
        string Description { get; }
        string IsVisibleColumnVariableName { get; }
        string GridSettingsAttributeContainerControlName { get; }
    }
}
