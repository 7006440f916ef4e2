/*
 * Emits the GeneXus source that drives a pattern-generated grid: variable definitions, Refresh and
 * Load event bodies, paging, aggregation, grid-state and grid-settings subroutines, and
 * abstract-layout or HTML fragments for the paging controls. Each decision is derived on demand
 * from the wrapped IGridObjectElement, its attributes or layout content, and the model's general
 * settings, so nothing is cached between calls. The pieces talk to each other only through the
 * generated variables and controls named in Constants. DefineVariablesRelatedToGrid must therefore
 * declare, under the same conditions, every variable the Append methods later reference. A boolean
 * passed through most methods separates the primary grid from a secondary layout view, which gets
 * a reduced feature set, and the explicit IGridSettingsCaller members give GridSettingsHelper the
 * names and flags it needs for the settings panel and saved views.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Helpers.IO;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.BasicLayout;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.PropertyDefinitions.GeneralSettings;
using Artech.Packages.Patterns;
using GarmeLin.SELDAZO.Common.Helpers.Actions;
using GarmeLin.SELDAZO.Common.Item;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using Artech.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers.Attribute_Variable;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Variables = LanviRa.Utils.Variables;
using WebForm = Artech.Genexus.Common.Helpers.WebForm;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
    /// <summary>
    /// Holds only the element reference. Every predicate and getter below asks the element again
    /// instead of caching, so the same question asked twice during one generation gives the same
    /// answer only as long as the element's settings stay unchanged.
    /// </summary>
    public class CommonGridGenerationHelper : IGridSettingsCaller, IGridWithAggregations
    {
        #region Members

        /// <summary>
        /// Source of every setting this helper uses: attributes, layout content, actions, filters,
        /// orders, model and instance. Most methods reach it through thin private wrappers such as
        /// GetAttributes and GetLayoutContent, which may return null when the grid has no such
        /// part.
        /// </summary>
        private readonly IGridObjectElement m_element;

        #endregion

        #region Constructor

        public CommonGridGenerationHelper(IGridObjectElement element)
        {
            // No null check is made, so a null element surfaces as a NullReferenceException on the
            // first method that reads it rather than here.
            m_element = element;
        }

        #endregion

        #region Fields

        /// <summary>
        /// The name of the hide/show columns subroutine
        /// </summary>
        public const string HideShowColumnsSubroutineName = "'HideShowColumns'";
        /// <summary>
        /// These subroutine names carry their single quotes because user-defined subroutines are
        /// quoted in generated code, so callers can emit "Do " plus the constant directly, as the
        /// Refresh event does for the grid configuration subroutine.
        /// </summary>
        public const string ApplyGridConfigurationSubroutineName = "'ApplyGridConfiguration'";
        public const string ApplyFreezeColumnTitlesSubroutineName = "'ApplyFreezeColumnTitles'";
        public const string LoadGridStateSubroutineName = "'LoadGridState'";
        /// <summary>
        /// Control names used by the grid settings panel; they are not emitted here but handed to
        /// GridSettingsHelper through the IGridSettingsCaller members at the end of the class, so
        /// the panel layout and the events refer to the same controls.
        /// </summary>
        const string RowsPerPageContainerControlName = "RowsPerPageContainer";
        const string FreezeGridColumnTitlesContainerControlName = "FreezeGridColumnTitlesContainer";
        const string OrderByContainerControlName = "OrderByContainer";
        const string GridCustomizationContainer = "GridCustomizationContainer";
        const string GridViewsSectionControlName = "GridViewsSection";
        const string GridViewsSaveActionControlName = "GridViewsSaveAction";
        const string GridViewsDeleteActionControlName = "GridViewsDeleteAction";
        const string GridViewsGridControlName = "GridViewsGrid";
        const string GridViewNameTextblockControlName = "GridViewNameTextblock";
        const string NoGridViewsSectionControlName = "NoGridViewsSection";
        /// <summary>
        /// Variable names for saved grid views. DefineGridViewPersistenceVariables declares them
        /// and GridSettingsHelper generates code that uses them, so a rename here must keep both
        /// sides in step.
        /// </summary>
        const string SavedGridViewIdVariableName = "SavedGridViewId";
        const string SavedGridViewNameVariableName = "SavedGridViewName";
        const string SaveGridViewDraftNameVariableName = "SaveGridViewDraftName";
        const string SavedGridViewVariableName = "SavedGridView";
        /// <summary>
        /// Name of the record-count textblock control. It is the same text as
        /// Constants.RecordCountVariableName, but in generated code the variable carries an
        /// ampersand prefix and the control does not, so the two never clash.
        /// </summary>
        private readonly string GridRecordCountTextblockControlName = "GridRecordCount";


        /// <summary>
        /// Already quoted, so it is emitted as is after "Event"; the save and delete view event
        /// names further down are bare and get their quotes added where they are emitted.
        /// </summary>
        public const string ToggleGridSettingsTableEventName = "'ToggleGridSettingsTable'";
        public const string SELDAZOGridSettingsContentOuterTable = "SELDAZOGridSettingsContentOuterTable";
        public const string GridSettingsTable_Content = "GridSettingsTable_Content";
        public const string SELDAZOGridSettingsLabel = "SELDAZOGridSettingsLabel";
        const string SaveGridViewEventName = "SaveGridView";
        const string DeleteGridViewEventName = "DeleteGridView";

        /// <summary>
        /// Names of generated variables and controls that tie the variable definitions, the Refresh
        /// and Load code, the paging events and the layout fragments together. Changing one value
        /// changes every generated reference to it at once.
        /// </summary>
        public static class Constants
        {
            /// <summary>
            /// Page number the grid shows. Paging events set it and then move the grid, and the
            /// record-count caption and the paging bar read it.
            /// </summary>
            public const string CurrentPageVariable = "CurrentPage";

            public const string NoResultsFoundTableName = "NoResultsFoundTable";
            public const string SELDAZOPageCount = "SELDAZOPageCount";
            /// <summary>
            /// Variable holding the total page count, filled from the grid's PageCount or, for
            /// grids without a base table, from the page count subroutine that counts rows.
            /// </summary>
            public const string MaxPages = "SELDAZOMaxPages";

            public const string PreviousPageButtonTextBlock = "PreviousPageButtonTextBlock";
            public const string FirstPageTextBlock = "FirstPageTextBlock";
            public const string PreviousPageTextBlock = "PreviousPageTextBlock";
            public const string CurrentPageTextBlock = "CurrentPageTextBlock";
            public const string NextPageTextBlock = "NextPageTextBlock";
            public const string LastPageTextBlock = "LastPageTextBlock";
            public const string NextPageButtonTextBlock = "NextPageButtonTextBlock";
            public const string SpacingLeftTextBlock = "SpacingLeftTextBlock";
            public const string SpacingRightTextBlock = "SpacingRightTextBlock";

            public const string PagingContainerTable = "LanviRaPagingContainerTable";
            public const string GridSettingsContainerTable = "SELDAZOGridSettingsTable";
            /// <summary>
            /// Same literal that GetGridName returns; both are used to name the generated grid
            /// control.
            /// </summary>
            public const string GridName = "Grid";

            /// <summary>
            /// Set only when the page count is not displayed; the Load code raises it when a row
            /// count reaches a page boundary, and it drives the Next button condition.
            /// </summary>
            public const string HasNextPageVarName = "HasNextPage";
            /// <summary>
            /// Counts the rows loaded in the current refresh. It is reset in the Refresh event and
            /// incremented once per row in the Load event.
            /// </summary>
            public const string LoadCountVarName = "LoadCount";
            public const string GridSettingsRowsPerPageVariable = "GridSettingsRowsPerPageVariable";
            public const string RowsPerPageVariable = "RowsPerPageVariable";
            public const string FreezeColumnTitlesVariableName = "FreezeColumnTitles";
            public const string RowsPerPageLoadedVariable = "RowsPerPageLoaded";

            public const string GridStatePartKey = "GridStateKey";
            public const string GridStateVariable = "GridState";
            public const string FilterValuesSDTLevelVariable = "GridStateFilterValue";
            public const string RecordCountVariableName = "GridRecordCount";
            public const string ClassCollectionVarName = "ClassCollection";
            
        }
        /// <summary>
        /// Holds the paging subroutine name without quotes; the generated code itself writes the
        /// call with quotes.
        /// </summary>
        public static class EventNames
        {
            public const string DisplayPagingButtonsSubName = "DisplayPagingButtons";
        }

        #endregion

        #region Methods

        #region Configuration helpers

        /// <summary>
        /// Turns the comma-separated page options into value:description pairs for the
        /// rows-per-page control, sorted ascending. Example: "50,10,20" parses to [50,10,20], sorts
        /// to [10,20,50], and returns "10:10,20:20,50:50". Duplicates are kept, so "10,10" yields
        /// "10:10,10:10". Any failure, including a null string, an empty entry from "10,,20" or a
        /// non-integer such as "ten", is caught and rethrown as one PatternApplicationException
        /// with the non-integer message.
        /// </summary>
        public static string GetRowsPerPageVariableValues(string pageOptions)
        {
            try
            {
                List<string> pageOptionsArray = new List<string>();
                List<int> sortedPageOptionsList = pageOptions.Split(',').Select(s => int.Parse(s)).ToList();
                sortedPageOptionsList.Sort();
                // Converting back to text after the numeric sort normalises each entry, so "010"
                // becomes "10" and then "10:10", and ordering is numeric rather than textual ("5"
                // comes before "10").
                string[] sortedStringList = sortedPageOptionsList.Select(i => i.ToString()).ToArray();

                for (int i = 0; i < sortedStringList.Count(); i++)
                {
                    string sortedItem = sortedStringList[i];
                    // Value and description are the same number, so the control shows the row
                    // count itself as its label.
                    pageOptionsArray.Add($"{sortedItem}:{int.Parse(sortedItem)}");
                }
                return String.Join(",", pageOptionsArray.ToArray());
            }
            catch (Exception)
            {
                throw new PatternApplicationException(LanviRa.Resources.Messages.PageOptionsContainsNonIntegerExceptionMessage);
            }
        }

        /// <summary>
        /// Builds the rows-per-page variable of the settings panel. Its length 4 and 0 decimals
        /// match RowsPerPageVariable, so the two can be assigned to each other when settings load
        /// and save.
        /// </summary>
        public string GetGridSettingsRowsPerPageVariable()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>()
                                                        {
                                                        //We use radiobuttons instead of the default combobox because the combobox triggers events
                    //when opening and using the arrow keys to navigate options
                    {"ControlType", Artech.Genexus.Common.Helpers.Variables.ControlType.VariableListRadioButton},
                    {"ControlValues", GetRowsPerPageVariableValues()}

                                                        };
            return Artech.Genexus.Common.Helpers.Variables.Basic(CommonGridGenerationHelper.Constants.GridSettingsRowsPerPageVariable,
                                    Variables.DefaultDescription,
                                    eDBType.TINYINT,
                                    4,
                                    0,
                                    false,
                                    properties);
        }

        #endregion

        #region Methods related to grid variable definition

        /// <summary>
        /// Defines the variables related to grid
        /// </summary>
        public void DefineVariablesRelatedToGrid(IDictionary<string, string> varDefinitions, bool isGeneratingSecondaryGrid)
        {
            #region Common variables defined with grid

            // Declares, through Helper.AddVariable, every variable the generated grid code may
            // reference. Each block uses the same predicate that later decides whether code
            // referring to the variable is emitted, so the two sides must stay aligned.
            var gridMetadataVariables = m_element.DefineGridMetadataVariables(GetModel());

            // Without attributes the null-conditional chain yields null, and the coalesce
            // substitutes an empty sequence so the loop below still declares the grid metadata
            // variables.
            var attributeDefinedVars = GetAttributes()?.GetAttributes()?.SelectMany(a => a.DefineVariables()) ??
                                       Enumerable.Empty<VariableDefinition>();
            // Union drops definitions that compare equal, so a variable offered both by the
            // element metadata and by an attribute is added only once here.
            foreach (VariableDefinition varDef in gridMetadataVariables.Union(attributeDefinedVars))
            {
                Helper.AddVariable(varDefinitions, varDef);
            }

            // HasNextPage replaces page counting: it is needed only when paging is generated and
            // the total page count is not shown.
            if (ShouldGeneratePaging(isGeneratingSecondaryGrid) &&
                !GetDisplayPageCount())
            {
                Helper.AddVariable(varDefinitions,
                                   Constants.HasNextPageVarName,
                                   Artech.Genexus.Common.Helpers.Variables.Basic(Constants.HasNextPageVarName,
                                                                  Variables.DefaultDescription,
                                                                  eDBType.BOOLEAN));
            }

            // LoadCount serves both the no-page-count paging test and the check-all logic, so it
            // is declared when either one needs it; see ShouldGenerateLoadCountVariable.
            if (ShouldGenerateLoadCountVariable(isGeneratingSecondaryGrid))
            {
                Helper.AddVariable(varDefinitions,
                                   Constants.LoadCountVarName,
                                   Artech.Genexus.Common.Helpers.Variables.Basic(Constants.LoadCountVarName,
                                                                  "LoadCount",
                                                                  eDBType.TINYINT));
            }

            DefinePagingVariables(varDefinitions, isGeneratingSecondaryGrid);

            GetAttributes()?.DefineVariablesInGridView(varDefinitions,
                                                       ShouldGenerateGridSettings(),
                                                       isGeneratingSecondaryGrid
                                                       );

            #region gridsetting variable

            // The settings-panel copy of rows per page needs paging, the settings panel, and
            // non-empty page options; ShouldGenerateRowsPerPage already checks the last two
            // together with responsive generation.
            if (ShouldGeneratePaging(isGeneratingSecondaryGrid) && ShouldGenerateGridSettings() && ShouldGenerateRowsPerPage())
            {
                Helper.AddVariable(varDefinitions, Constants.GridSettingsRowsPerPageVariable,
                   GetGridSettingsRowsPerPageVariable());
            }

            #endregion

            // Declared whenever paging is generated, because the Skip/Count clause, the page count
            // subroutine and the rows-per-page load code all read these two variables.
            if (ShouldGeneratePaging(isGeneratingSecondaryGrid))
            {
                Helper.AddVariable(varDefinitions, Constants.RowsPerPageVariable,
                               Artech.Genexus.Common.Helpers.Variables.Basic(Constants.RowsPerPageVariable,
                                                                     Variables.DefaultDescription,
                                                                     eDBType.TINYINT,
                                                                     4,
                                                                     0));

                Helper.AddVariable(varDefinitions, Constants.RowsPerPageLoadedVariable,
                                                   Artech.Genexus.Common.Helpers.Variables.Basic(Constants.RowsPerPageLoadedVariable,
                                                                     "RowsPerPageLoaded",
                                                                     eDBType.BOOLEAN));
            }

            // Grid state is saved only for the primary grid; the key, the state structure and its
            // filter-value item are used by the SaveGridState and LoadGridState subroutines.
            if (m_element.GetIGridSettings().SaveGridState && !isGeneratingSecondaryGrid)
            {
                Helper.AddVariable(varDefinitions, Constants.GridStatePartKey,
                                   Artech.Genexus.Common.Helpers.Variables.Basic(Constants.GridStatePartKey,
                                                            null,
                                                            eDBType.CHARACTER));

                Helper.AddVariable(varDefinitions, Constants.GridStateVariable,
                                   Artech.Genexus.Common.Helpers.Variables.Sdt(Constants.GridStateVariable, "SELDAZOGridState"));

                Helper.AddVariable(varDefinitions, Constants.FilterValuesSDTLevelVariable,
                                   Artech.Genexus.Common.Helpers.Variables.Sdt(Constants.FilterValuesSDTLevelVariable,
                                                                        "SELDAZOGridState.FilterValue"));
            }

            // Layout content contributes its own variables only when it is the primary grid or
            // when the secondary view is being generated, which is the same test the Load code
            // uses before emitting layout code.
            if (GetLayoutContent() != null && (GetLayoutContent().IsPrimaryGrid() || isGeneratingSecondaryGrid))
            {
                GetLayoutContent().DefineVariablesInGridView(varDefinitions);
            }

            // Length 15 leaves room for the grid's RecordCount value that the Refresh event
            // assigns to this variable.
            if (ShouldGenerateRecordCount(isGeneratingSecondaryGrid))
            {
                Helper.AddVariable(varDefinitions, Constants.RecordCountVariableName,
                                                   Artech.Genexus.Common.Helpers.Variables.Basic(Constants.RecordCountVariableName, 
                                                                           Variables.DefaultDescription, 
                                                                           eDBType.TINYINT, 15));
            }

            #region Aggregations

            DefineAggregateVariables(varDefinitions, isGeneratingSecondaryGrid);

            #endregion

            // Declared after the aggregation variables; for grids without a base table this adds
            // one in-grid variable per attribute, which the Load event fills row by row.
            DefineVariablesForGridAttributes(varDefinitions, isGeneratingSecondaryGrid);

            DefineGridViewPersistenceVariables(varDefinitions);

            // Runtime container classes need a string collection variable plus an item variable of
            // the same type to walk it.
            if (ShouldSetGridContainerClassesInRuntime(isGeneratingSecondaryGrid))
            {
                Dictionary<string, object> properties = new Dictionary<string, object>()
                                                            {
                                                            {"AttCollection", true}
                                                            };
                Helper.AddVariable(varDefinitions, Constants.ClassCollectionVarName,
                                   Artech.Genexus.Common.Helpers.Variables.Basic(Constants.ClassCollectionVarName, Constants.ClassCollectionVarName,
                                                           eDBType.VARCHAR, null, null, null, properties));
                // The item the container's classes are walked with (GridContainerClassesHelper.SetClassesToGridContainer).
                Helper.AddVariable(varDefinitions, Constants.ClassCollectionVarName + "Item",
                                   Artech.Genexus.Common.Helpers.Variables.Basic(Constants.ClassCollectionVarName + "Item", Constants.ClassCollectionVarName, eDBType.VARCHAR));

            }


            #endregion
        }

        /// <summary>
        /// Declares the variables behind grid totals: one aggregation collection per grid, a count
        /// variable only if some column averages, and, for each aggregated column, a numeric total
        /// variable plus its own collection. Nothing is declared for a secondary grid, since
        /// GridContainsAggregations is false there.
        /// </summary>
        public void DefineAggregateVariables(IDictionary<string, string> varDefinitions,
                                             bool isGeneratingSecondaryGrid)
        {
            if (GridContainsAggregations(isGeneratingSecondaryGrid))
            {
                Helper.AddVariable(varDefinitions, GetAggregationCollectionVariableName(),
                                   Artech.Genexus.Common.Helpers.Variables.Sdt(GetAggregationCollectionVariableName(),
                                                         "K2BT_ExtendedGridMetadata.Column.Aggregation"));

                if (GridContainsAverages(isGeneratingSecondaryGrid))
                {
                    Helper.AddVariable(varDefinitions, GetAggregationCountVariableName(),
                                       Artech.Genexus.Common.Helpers.Variables.Basic(GetAggregationCountVariableName(),
                                                               Variables.DefaultDescription, eDBType.TINYINT, 15, 0));
                }

                // Only columns whose IncludeAggregation is not None get variables, so a grid whose
                // columns all use None declares just the collection and possibly the count
                // variable.
                foreach (CommonAttribute att in GetAttributes().GetAttributes().Where(a => a.IncludeAggregation != IncludeAggregation_Enum.None))
                {
                    Dictionary<string, object> properties = new Dictionary<string, object>();

                    Attribute att_or_dom = att.GetAttribute();
                    // Picture properties come from the domain when the attribute is based on one,
                    // otherwise from the attribute itself, so the total is formatted like the
                    // column it sums.
                    IPropertyBag properties_holder = att_or_dom.DomainBasedOn != null ? att_or_dom.DomainBasedOn : att_or_dom;
                    properties["idTHOUSANDSEP"] = ATT.GetThousandSeparator(properties_holder);
                    properties["idNUMNUMBERS"] = ATT.GetLeftFill(properties_holder);
                    // The prefix property is set only when non-empty, so the variable otherwise
                    // keeps its default rather than an empty prefix.
                    if (!String.IsNullOrEmpty(ATT.GetPrefix(properties_holder)))
                        properties["idNUMPREFIX"] = ATT.GetPrefix(properties_holder);


                    // Length is the model's MAX_NUMERIC_LEN rather than the attribute's length, so
                    // a sum of many rows does not overflow the column's own length; decimals and
                    // sign still follow the attribute.
                    Helper.AddVariable(varDefinitions, att.AggregationVariableName,
                                   Artech.Genexus.Common.Helpers.Variables.Basic(att.AggregationVariableName, 
                                                           Variables.DefaultDescription, 
                                                           eDBType.TINYINT,
                                                           GetModel().KB.Properties.GetPropertyValue<int>("MAX_NUMERIC_LEN"),
                                                           att.GetAttribute().Decimals,
                                                           att.GetAttribute().Signed,
                                                           properties));

                    // A fresh dictionary is used so the collection variable gets only the
                    // collection flag and none of the picture properties set for the total.
                    properties = new Dictionary<string, object>() { {"AttCollection", true} };

                    Helper.AddVariable(varDefinitions, att.AggregationCollectionVariableName,
                                   Artech.Genexus.Common.Helpers.Variables.Sdt(att.AggregationCollectionVariableName,
                                                         "K2BT_ExtendedGridMetadata.Column.Aggregation",
                                                         properties));
                }
            }
        }

        /// <summary>
        /// Defines variables for grid related to Grid Attributes
        /// </summary>
        /// <param name="varDefinitions">Dictionary containing the variables in the object</param>
        /// <param name="isGeneratingSecondaryView">Flag to determine if this is a secondary view</param>
        void DefineVariablesForGridAttributes(IDictionary<string, string> varDefinitions,
                                              bool isGeneratingSecondaryView)
        {
            // Generate 'In Grid' variables only for main grids
            if (m_element.ShouldGenerateGridWithoutBaseTable() && !isGeneratingSecondaryView)
            {
                // Each attribute gets a variable based on it, which the Load event assigns from
                // the attribute and disables, because a grid without a base table loads rows from
                // variables instead of bound attributes.
                foreach (CommonAttribute att in GetAttributes().GetAttributes())
                {
                    Helper.AddVariable(varDefinitions, att.GetInGridVariableName(),
                                            Artech.Genexus.Common.Helpers.Variables.BasedOnAttribute(att.GetInGridVariableName(),
                                                                               att.GetAttribute()));
                }
            }
        }

        #endregion

        #region Methods used to build code

        /// <summary>
        /// Emits the column order changed handler only for the primary grid with attributes and
        /// only when full reordering is effective; any other reorder value generates no event at
        /// all.
        /// </summary>
        public void AppendGridEventHandling(StringBuilder sb, bool isGeneratingSecondaryView)
        {
            if (GetAttributes() != null && ! isGeneratingSecondaryView)
            {
                if (m_element.GetAllowRuntimeColumnOrderCustomizationEffectiveValue() == RuntimeColumnReorderValue.FullReordering)
                {
                    sb.AppendLine("Event ExtendedGridUC.ColumnOrderChanged");
                    m_element.AppendColumnOrderChangedEventCode(sb);
                    sb.AppendLine($"EndEvent");
                }
            }
        }

        /// <summary>
        /// The id and name variables are based on the shared large-id and name domains, looked up
        /// in the model by qualified name each time this runs; the draft name uses the name domain
        /// too.
        /// </summary>
        void DefineGridViewPersistenceVariables(IDictionary<string, string> varDefinitions)
        {
            if (ShouldGenerateGridViewPersistence())
            {
                Helper.AddVariable(varDefinitions, SavedGridViewIdVariableName, Artech.Genexus.Common.Helpers.Variables.BasedOnDomain(SavedGridViewIdVariableName, Domain.Get(GetModel(), new QualifiedName("LanviRa.K2BT_LargeId"))));
                Helper.AddVariable(varDefinitions, SavedGridViewNameVariableName, Artech.Genexus.Common.Helpers.Variables.BasedOnDomain(SavedGridViewNameVariableName, Domain.Get(GetModel(), new QualifiedName("LanviRa.K2BT_Name"))));
                Helper.AddVariable(varDefinitions, SaveGridViewDraftNameVariableName, Artech.Genexus.Common.Helpers.Variables.BasedOnDomain(SaveGridViewDraftNameVariableName, Domain.Get(GetModel(), new QualifiedName("LanviRa.K2BT_Name"))));
                Helper.AddVariable(varDefinitions, SavedGridViewVariableName, Artech.Genexus.Common.Helpers.Variables.Sdt(SavedGridViewVariableName, "LanviRa.IntegrationProcedures.SavedGridViewSDT"));
            }
        }

        /// <summary>
        /// Defines the variables related to paging
        /// </summary>
        /// <param name="varDefinitions">the variable definition collection</param>
        /// <param name="isGeneratingSecondaryGrid">a flag indicating if its generating a secondary grid</param>
        public void DefinePagingVariables(IDictionary<string, string> varDefinitions,
                                          bool isGeneratingSecondaryGrid)
        {
            // Declares the current page (length 5) and the signed max pages variable (length 18, 0
            // decimals). Both are declared together because the paging code always reads them as a
            // pair.
            if (ShouldGeneratePaging(isGeneratingSecondaryGrid))
            {
                Helper.AddVariable(varDefinitions, Constants.CurrentPageVariable,
                                           Artech.Genexus.Common.Helpers.Variables.Basic(Constants.CurrentPageVariable,
                                                                                 Variables.DefaultDescription,
                                                                                 eDBType.TINYINT,
                                                                                 5));

                Helper.AddVariable(varDefinitions, Constants.MaxPages,
                                Artech.Genexus.Common.Helpers.Variables.Basic(Constants.MaxPages,
                                                                      Variables.DefaultDescription,
                                                                      eDBType.TINYINT,
                                                                      18,
                                                                      0,
                                                                      true));
            }
        }

        /// <summary>
        /// Returns the additional controls that are related to the grid
        /// </summary>
        public IBaseCollection<string> GridRelatedControls(bool isGeneratingSecondaryGrid)
        {
            // Lists extra controls belonging to the grid: the paging container, the settings
            // table, the actions tables for grid-associated left and right layouts, and the record
            // count textblock, each only when its feature is generated.
            var controls = new BaseCollection<string>();

            if (ShouldGeneratePaging(isGeneratingSecondaryGrid))
            {
                controls.Add(Constants.PagingContainerTable);
            }

            if (ShouldGenerateGridSettings())
            {
                controls.Add(Constants.GridSettingsContainerTable);
            }

            if (GetActions() != null)
            {
                // An actions table is named only if at least one action uses that layout, so a
                // grid with only right-side actions gets just the right table.
                if (GetActions().GetActions().Any(action => action.GetLayout() == "Grid-Associated (Left)"))
                {
                    controls.Add(ActionLayoutHelper.GetActionsTableControlName("Grid-Associated (Left)"));
                }

                if (GetActions().GetActions().Any(action => action.GetLayout() == "Grid-Associated (Right)"))
                {
                    controls.Add(ActionLayoutHelper.GetActionsTableControlName("Grid-Associated (Right)"));
                }
            }

            if (ShouldGenerateRecordCount(isGeneratingSecondaryGrid))
            {
                controls.Add(this.GridRecordCountTextblockControlName);                
            }

            return controls;
        }

        /// <summary>
        /// Uses the primary-grid paging test, so the paging buttons are redrawn when the view
        /// becomes active only for the main grid.
        /// </summary>
        public void AppendOnActiveViewCode(StringBuilder sb)
        {
            if (ShouldGeneratePaging(false))
            {
                sb.AppendLine("Do 'DisplayPagingButtons'");
            }
        }

        #region Aggregations

        /// <summary>
        /// True only for the primary grid with attributes whose GridHasAggregation reports any; it
        /// gates the variables, the calculate subroutine and its call in Refresh.
        /// </summary>
        public bool GridContainsAggregations(bool isGeneratingSecondaryGrid)
        {
            CommonAttributes attributes = GetAttributes();
            return !isGeneratingSecondaryGrid && attributes != null && attributes.GridHasAggregation();
        }

        /// <summary>
        /// Averages additionally need a count variable, so this is checked separately from general
        /// aggregation.
        /// </summary>
        public bool GridContainsAverages(bool isGeneratingSecondaryGrid)
        {
            CommonAttributes attributes = GetAttributes();
            return !isGeneratingSecondaryGrid &&
                attributes != null &&
                attributes.GetAttributes()
                .Any(ca => ca.IncludeAggregation == IncludeAggregation_Enum.Average);
        }

        #endregion

        /// <summary>
        /// Appends the code generated when the grid loads
        /// </summary>
        /// <param name="sb">the StringBuilder object where to append the code</param>
        /// <param name="isGeneratingSecondaryGrid">a flag indicating if its generating a secondary grid</param>
        /// <param name="shouldGenerateGridWithoutBaseTable"></param>
        public void AppendGridLoadEvents(StringBuilder sb,
                                        bool isGeneratingSecondaryGrid,
                                        bool shouldGenerateGridWithoutBaseTable)
        {
            // Smooth UX decides whether a Refresh event is generated at all; without it
            // AppendGridRefreshEvent emits nothing.
            bool hasSmoothUX = SELDAZOGeneralSettings.Get(GetModel()).HasSmoothUX();

            // Paging initialization
            AppendGridRefreshEvent(sb, isGeneratingSecondaryGrid, hasSmoothUX, shouldGenerateGridWithoutBaseTable);

            // Order matters only for readability of the output: Refresh first, then Load, then the
            // aggregation subroutine, layout events and the attributes' grid methods.
            AppendGridLoadEvent(sb, isGeneratingSecondaryGrid);

            AppendGridAggregationSubroutines(sb, isGeneratingSecondaryGrid);

            if (GetLayoutContent() != null)
            {
                GetLayoutContent().AppendLayoutEvents(sb);
            }

            if (!isGeneratingSecondaryGrid && GetAttributes() != null)
            {
                GetAttributes().AppendMethodsRelatedToGrid(sb);
            }

        }

        /// <summary>
        /// Wraps the calculation code in a subroutine named after the grid, passing this helper so
        /// AggregationHelper can call back for the For Each headers and the aggregated columns.
        /// </summary>
        void AppendGridAggregationSubroutines(StringBuilder sb,
                                             bool isGeneratingSecondaryGrid)
        {
            if (GridContainsAggregations(isGeneratingSecondaryGrid))
            {
                sb.AppendLine("Sub " + GetCalculateAggregationsSubroutineName());

                AggregationHelper.AppendCalculateAggregationCode(sb, this, GridContainsAverages(isGeneratingSecondaryGrid));

                sb.AppendLine("EndSub");
            }
        }

        /// <summary>
        /// Starts the main For Each used to compute aggregations. Example: att "Amount" with a base
        /// transaction Invoice gives "For Each Invoice order Amount"; an empty att gives "For Each
        /// Invoice " with a trailing space. Without a base transaction the table is inferred. The
        /// same data selector, unique clause and context conditions as the grid are then applied.
        /// </summary>
        public void AggregationAppendMainForEach(StringBuilder sb, string att)
        {

            string order = string.Empty;
            if (!string.IsNullOrEmpty(att))
            {
                order = "order " + att;
            }

            if (m_element.GetAttributes().GetUseBaseTrn())
            {
                sb.AppendLine("For Each " + m_element.GetAttributes().BaseTrn + " " + order); 
            }
            else
            {
                //for each order attribute
                sb.AppendLine("For Each " + order);
            }

            AppendConditionsForForEach(sb);

        }

        /// <summary>
        /// The nested For Each uses the base transaction name whenever one is set, tested by
        /// BaseTrn not being null, and adds no conditions, unlike the main For Each.
        /// </summary>
        public void AggregationAppendSecondaryForEach(StringBuilder sb)
        {
            if (m_element.GetAttributes().BaseTrn != null)
            {
                sb.AppendLine("For Each " + m_element.GetAttributes().BaseTrn);
            }
            else
            {
                sb.AppendLine("For Each");
            }
        }

        public IEnumerable<IStandardGridDataColumn> GetAllGridItems()
        {
            // Casts every attribute, aggregated or not, to the data column interface the
            // aggregation helper expects.
            return GetAttributes().GetAttributes().Cast<IStandardGridDataColumn>();
        }

        /// <summary>
        /// Simple aggregations are those with an aggregation and no AggregateBy, so grouped totals
        /// are left out of this list.
        /// </summary>
        public IEnumerable<IStandardGridDataColumn> GetSimpleAggregationCollectionItem()
        {
            return GetAttributes().GetAttributes()
                .Where(att => att.IncludeAggregation != IncludeAggregation_Enum.None && att.AggregateBy == null)
                .Cast<IStandardGridDataColumn>();
        }

        public bool ShouldGenerateGridTotalsUserControl(bool isGeneratingSecondaryGrid)
        {
            return GridContainsAggregations(isGeneratingSecondaryGrid);
        }

        /// <summary>
        /// Emits the clauses that restrict a For Each to the grid's own rows. Example: a selector
        /// with parameters &amp;A and &amp;B gives "using &lt;selector&gt;(&amp;A, &amp;B)". The
        /// unique clause and context conditions follow, so aggregates and rows counted here match
        /// what the grid shows.
        /// </summary>
        private void AppendConditionsForForEach(StringBuilder sb)
        {

            if (GetAttributes().FormDataSelector != null)
            {
                sb.AppendLine($"using {GetAttributes().FormDataSelector.QualifiedName}({String.Join(", ", GetAttributes().DataSelectorParameterValues)})");
            }

            UniqueHelper.AppendUniqueClauseIfNecessary(sb, GetAttributes().GetUnique());
            ConditionsHelper.AppendConditionsInForEach(sb, GetAttributes().GetAllContextConditions());
        }

        /// <summary>
        /// Gets the subroutine name that calculates aggregations
        /// </summary>
        /// <returns></returns>
        public string GetCalculateAggregationsSubroutineName()
        {
            // The grid name is always "Grid", so this yields 'CalculateAggregations_Grid'; the
            // Refresh event calls it by the same method, keeping both names equal.
            return $"'CalculateAggregations_{GetGridName()}'";
        }

        string GetCalculatePageCountSubrountineName()
        {
            return $"'CalculatePageCount_{GetGridName()}'";
        }
        /// <summary>
        /// Gets the variable name that collects the amount of non null values for each row of the grid.
        /// </summary>
        public string GetAggregationCountVariableName()
        {
            // With the fixed grid name this is "AggregationCount_Grid", the variable declared only
            // when averages exist.
            return $"AggregationCount_{GetGridName()}";
        }

        public string GetAggregationCollectionVariableName()
        {
            return $"Aggregations_{GetGridName()}";
        }

        /// <summary>
        /// Appends the code to the grid load event
        /// </summary>
        /// <param name="sb">the StringBuilder object where to append the code</param>
        /// <param name="isGeneratingSecondaryGrid">a flag indicating if its generating a secondary grid</param>
        void AppendGridLoadEvent(StringBuilder sb,
                                      bool isGeneratingSecondaryGrid)
        {
            // For a grid without a base table the whole event body runs inside a generated For
            // Each with paging and ordering. Each iteration copies attribute values into the
            // in-grid variables, runs the load code, and then calls Grid.Load() to add that row.
            // With a base table the event is the plain per-row Load event.
            sb.AppendLine("Event " + GetGridName() + ".Load");

            if (m_element.ShouldGenerateGridWithoutBaseTable())
            {
                AppendGridInferredForEachNavigationStart(sb, ShouldGeneratePaging(isGeneratingSecondaryGrid), true);
                foreach (CommonAttribute col in GetAttributes().GetAttributes())
                {
                    // Use inferred load control for attributes without matching field
                    sb.AppendLine("&" + col.GetInGridVariableName() + " = " + col.GetAttributeName());
                    // In-grid variables show data only, so each is disabled for every row to keep
                    // it read-only like a bound attribute.
                    sb.AppendLine("&" + col.GetInGridVariableName() + ".Enabled = False");
                }
            }

            m_element.ItemsLoadCode(sb);

            AppendGridLoadCode(sb, isGeneratingSecondaryGrid);

            if (!isGeneratingSecondaryGrid)
            {
                // Pill post-processing runs only for the primary grid; with no attributes the
                // null-conditional falls back to an empty sequence, so no code is added.
                foreach(var att in GetAttributes()?.GetItemsWithPills()??Enumerable.Empty<IDataItemWithPills>())
                {
                    att.AppendLoadEventAfterAttributePillLoad(sb);
                }
            }

            if (m_element.ShouldGenerateGridWithoutBaseTable())
            {
                // Grid.Load() must come after all per-row code so the row is added with its final
                // values, and EndFor must come last to close the For Each opened above.
                sb.AppendLine(GetGridName() + ".Load()");

                AppendGridInferredForEachNavigationEnd(sb);
            }

            sb.AppendLine("EndEvent");
            sb.AppendLine();
        }


        static void AppendGridInferredForEachNavigationEnd(StringBuilder sb)
        {
            sb.AppendLine("EndFor");
        }


        /// <summary>
        /// Opens the For Each for grids without a base table, using the base transaction only if
        /// the element says to. Paging is done in the query: with CurrentPage 3 and RowsPerPage 10
        /// the line becomes "Skip (3-1)*10 Count 10", reading rows 21 to 30. The page count
        /// subroutine passes false for paging and ordering, so it scans every matching row.
        /// </summary>
        void AppendGridInferredForEachNavigationStart(StringBuilder sb, bool includePaging, bool includeOrders)
        {
            string baseTable = m_element.ShouldUseBaseTrn() ? m_element.GetBaseTrn().Name : string.Empty;
            sb.AppendLine("For Each " + baseTable);

            if (includePaging)
            {
                sb.AppendLine("Skip (&" + Constants.CurrentPageVariable + "-1) * &" + Constants.RowsPerPageVariable + " Count &" + Constants.RowsPerPageVariable);
            }

            var orders = GetOrders();
            // The null test uses the local orders, but the expression is generated from a second
            // GetOrders call, which returns the same element data.
            if (includeOrders && orders != null)
            {
                GetOrders().GenerateOrderExpressionForForEach(sb);
            }

            AppendConditionsForForEach(sb);
        }

        /// <summary>
        /// Appends the load event of the grid
        /// </summary>
        /// <param name="sb">the StringBuilder object where to append the code</param>
        void AppendGridRefreshEvent(StringBuilder sb, bool isGeneratingSecondaryGrid,
                                    bool hasSmoothUX, bool shouldGenerateGridWithoutBaseTable)
        {
            // Without smooth UX no Refresh event is emitted, so all the paging, selection and
            // record-count updates below are skipped.
            if (hasSmoothUX)
            {
                sb.AppendLine("Event " + GetGridName() + ".Refresh");

                // Context values are loaded first so the filters, paging and actions code that
                // follow can use them.
                m_element.GetISettingsContext().AppendContextLoadCode(sb);

                IGridSettings gridSettings = m_element.GetIGridSettings();

                if (!isGeneratingSecondaryGrid)
                {
                    InitializeGridActions(sb);
                }

                AppendFilterGridRefreshInitializationCode(sb, isGeneratingSecondaryGrid);

                IPaginationLabelsSettings pageLabels = m_element.GetPaginationLabelsSettings();

                // LoadCount is reset to 0 before each refresh, because the Load code counts rows
                // from here and compares the count with the page size.
                AppendLoadCountInitializationCode(sb, isGeneratingSecondaryGrid);

                // Paging refresh clamps the current page, resets HasNextPage and redraws the
                // paging controls before the rows load.
                AppendPagingRefreshCode(sb, pageLabels.UseDeprecatedTranslationScheme, pageLabels.Page, pageLabels.Of, isGeneratingSecondaryGrid);

                AppendNoResultsFoundVisibleCode(sb);

                if (!isGeneratingSecondaryGrid)
                {
                    m_element.GridRefreshCode(sb);

                    m_element.PopOverGridRefreshCode(sb);

                    CommonAttributes attributes = GetAttributes();
                    if (attributes != null)
                    {
                        attributes.LinkInitializationSecurityCode(sb);

                        if (attributes.ShouldGenerateOrderByUserControl())
                        {
                            // Keeps the order-by user control's variable in step with the active
                            // order before each refresh.
                            sb.AppendLine("&UC_OrderedBy = &OrderedBy");
                        }

                        if (attributes.ShouldGenerateGridConfiguration())
                        {
                            sb.AppendLine($"Do {ApplyGridConfigurationSubroutineName}");
                        }

                        // Row class setup needs to know whether row selection is on and whether
                        // rows come from in-grid variables.
                        attributes.AppendConditionalRowClassesInitializationCode(sb, ShouldGenerateMultirow(), shouldGenerateGridWithoutBaseTable);
                    }

                    if (gridSettings.SaveGridState)
                    {
                        sb.AppendLine("Do 'SaveGridState'");
                    }

                    // BackColorStyle is set unconditionally for the primary grid on each refresh.
                    sb.AppendLine("Grid.BackColorStyle = 3"); //Could be defined per Theme
                    CommonActions actions = GetActions();
                    // Selection UI updates are generated only with the current row selection
                    // scheme and only when selected-click handling is generated.
                    if (actions != null && !actions.ShouldGenerateDeprecatedRowSelection(GetIK2BInstance().Model))
                    {
                        if (actions.GenerateSelectedClick(GetIK2BInstance().Model))
                        {
                            AppendGridSelectionUIUpdate(sb);
                            AppendUpdateSelectionCount(sb, isGeneratingSecondaryGrid);
                        }
                    }
                }

                // Record count runs after the grid refresh code for both grid kinds, so it reads
                // the grid's RecordCount as now filtered.
                AppendUpdateRecordCountInvokation(sb, isGeneratingSecondaryGrid);

                // These next calls are required here because this event is called before displaying the grid. 
                // If the event is not generated, it will show up an empty screen.  
                if (isGeneratingSecondaryGrid)
                {
                    // This branch relies on layout content being present for a secondary grid; its
                    // in-grid slots and pop-overs are initialised here.
                    var layoutContent = GetLayoutContent();

                    if(layoutContent.ContainsInGridActionSlots() &&
                        GetActions() != null &&
                        GetActions().HasInGridAction())
                    { 
                        sb.AppendLine("Do 'DisplayInGridActions'");
                    }

                    PopOverHelper.AppendPopOverGridRefresh(sb, layoutContent);

                    CommonPopOver.AppendPopOverSecurityInitialization(sb, layoutContent);
                }

                // Aggregations are recalculated on each refresh so totals follow the current
                // filters.
                AppendGridRefreshAggregationCode(sb, isGeneratingSecondaryGrid);

                // Grid metadata is loaded last, only for the primary grid with attributes.
                if (!isGeneratingSecondaryGrid && GetAttributes() != null)
                    GridExtensionsHelper.AppendLoadGridMetadataCode(m_element, sb, GetModel());

                sb.AppendLine("EndEvent");
                sb.AppendLine();
            }
        }

        public void AppendContainerGridClasses(StringBuilder sb, bool isGeneratingSecondaryGrid)
        {
            if (ShouldSetGridContainerClassesInRuntime(isGeneratingSecondaryGrid))
            {
                // Passes whether horizontal scrolling is full and whether column titles are always
                // frozen, so the helper can build the static classes for the container.
                GridContainerClassesHelper.GetGridContainerStaticClassesForRunTime(sb, GetGridTheme(), GetHorizontalScroll() == HorizontalScrollEnum.FullScrool, GetEffectiveFreezeColumnTitles() == FreezeColumnTitlesEnum.Always, Constants.ClassCollectionVarName);
            }
        }

        /// <summary>
        /// Method that flags if the previous value filters and method 'SetFiltersToPreviousGridValue' should be generated
        /// </summary>
        public bool ShouldGeneratePreviuosValueFilters()
        {
            // Previous-value filters are needed only when paging runs without a page count and
            // filters refresh automatically, so the HasNextPage-based paging is reset when a
            // filter value really changes.
            return ShouldGeneratePaging(false) && !GetDisplayPageCount() && HasAutomaticRefresh();
        }

        /// <summary>
        /// Append Grid filters refresh generation code
        /// </summary>
        /// <param name="sb">Stringbulider used for the code generation</param>
        public void AppendRefreshEventCode(StringBuilder sb)
        {
            // No filters means no refresh code at all.
            CommonFilter filters = GetFilters();

            if (filters != null)
            {
                filters.AppendRefreshEventCode(sb, ShouldGeneratePreviuosValueFilters());
            }
        }

        public void SetClassesToGridContainerCode(StringBuilder sb, bool isGeneratingSecondaryGrid)
        {
            if (ShouldSetGridContainerClassesInRuntime(isGeneratingSecondaryGrid))
            {
                // Emits the assignment of the collected classes to the container; the collection
                // itself is prepared by AppendContainerGridClasses under the same condition.
                GridContainerClassesHelper.SetClassesToGridContainer(sb, GetContainerTableName(), Constants.ClassCollectionVarName);
            }
        }

        /// <summary>
        /// Appends the aggregation code to the grid load
        /// </summary>
        /// <param name="sb"></param>
        void AppendGridRefreshAggregationCode(StringBuilder sb,
                                              bool isGeneratingSecondaryGrid)
        {
            if (GridContainsAggregations(isGeneratingSecondaryGrid))
            {
                sb.AppendLine("Do " + GetCalculateAggregationsSubroutineName());
            }
        }

        /// <summary>
        /// Gets the expression that calculates the size of the current página
        /// </summary>
        /// <param name="isGeneratingSecondaryGrid">Is the grid generating a secondary view?</param>
        /// <returns></returns>
        string GetPageSizeExpression(bool isGeneratingSecondaryGrid)
        {

            //For main grid views
            if (GetAttributes() != null && !isGeneratingSecondaryGrid)
            {
                // Gives the number of items per page as generated text. For the primary grid it is
                // "Grid.Rows". For a secondary view, where each row holds several items, it is
                // "(Grid.Rows * n)" with n the layout's large-screen column count, for example
                // "(Grid.Rows * 3)".
                return $"{GetGridName()}.Rows";
            }
            else //For secondary view grids
            {
                return $"({GetGridName()}.Rows * {m_element.GetLayoutContent().GetColumnsLarge()})";
            }
        }

        /// <summary>
        /// Verifies if the grid record count textblock should be generated
        /// </summary>
        /// <param name="isGeneratingSecondaryGrid">Boolean flag indicating if the method is generating a secondary grid</param>
        /// <returns></returns>
        public bool ShouldGenerateRecordCount(bool isGeneratingSecondaryGrid)
        {
            // All four conditions must hold: responsive generation, a layout with a record count
            // textblock, a shown page count, no infinite scrolling, no grid without a base table,
            // and the element's own flag. Any missing one disables the record count variable,
            // control and code together.
            if (GetIK2BInstance().IsGeneratingResponsive)
            {
                var layout = m_element.GetLayoutObject();
                if (layout != null)
                {
                    if (layout.HasRecordCountTextblock && m_element.GetDisplayPageCount() &&
                        !HasInfiniteScrolling(isGeneratingSecondaryGrid) &&
                        !m_element.ShouldGenerateGridWithoutBaseTable() &&
                        m_element.GenerateRecordCountTextblock)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool ShouldGenerateSelectionCount()
        {
            if (GetIK2BInstance().IsGeneratingResponsive)
            {
                var layout = m_element.GetLayoutObject();
                if (layout != null)
                {
                    // Needs responsive generation, a layout with a selection-count textblock and
                    // row selection on the element.
                    if (layout.HasMultirowSelectionCountTextblock && m_element.ShouldIncludeRowSelection())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        bool HasInfiniteScrolling(bool isGeneratingSecondaryGrid)
        {
            // For a secondary view only the layout content's paging mode counts. For the primary
            // grid the attributes' mode counts, falling back to the layout content only when there
            // are no attributes. A secondary call assumes layout content is present.
            return (isGeneratingSecondaryGrid && GetLayoutContent().GetPagingMode() == "InfiniteScrolling")
                            || ((!isGeneratingSecondaryGrid) &&
                                ((GetAttributes() != null && GetAttributes().GetPagingMode() == "InfiniteScrolling")
                                   || (GetAttributes() == null && GetLayoutContent() != null && GetLayoutContent().GetPagingMode() == "InfiniteScrolling")));
        }

        public void AppendUpdateSelectionCount(StringBuilder sb,
                                        bool isGeneratingSecondaryGrid)
        {
            if (ShouldGenerateSelectionCount())
            {
                // Generated caption logic: hidden with no selected rows, the single-item text for
                // exactly one, otherwise the count text formatted with the number of selected
                // rows.
                sb.AppendLine("If &AllSelectedRows.Count > 0");
                sb.AppendLine("GridSelectionCount.Visible = True");
                sb.AppendLine("If &AllSelectedRows.Count = 1");
                sb.AppendLine("GridSelectionCount.Caption = format(\"K2BT_OneItemSelected\")");
                sb.AppendLine("Else");
                sb.AppendLine("GridSelectionCount.Caption = format(\"K2BT_NItemsSelected\", &AllSelectedRows.Count)");
                sb.AppendLine("EndIf");
                sb.AppendLine("Else");
                sb.AppendLine("GridSelectionCount.Visible = False");
                sb.AppendLine("EndIf");
            }
        }

        /// <summary>
        /// Generate the code that updates the record count textblock
        /// </summary>
        /// <param name="sb">Where to append the code</param>
        /// <param name="isGeneratingSecondaryGrid">Boolean flag indicating if the method is generating a secondary grid</param>
        void AppendUpdateRecordCountInvokation(StringBuilder sb, 
                                               bool isGeneratingSecondaryGrid)
        {
            if (ShouldGenerateRecordCount(isGeneratingSecondaryGrid)) {
                // The grid's RecordCount is copied first so the caption formula below reads one
                // stable value.
                sb.AppendLine($"&{Constants.RecordCountVariableName} = {GetGridName()}.RecordCount");
                if (ShouldGeneratePaging(isGeneratingSecondaryGrid))
                {
                    // Caption arguments are total, first and last item on the page. Example: 45
                    // records, page 3, 20 rows per page: first is (3-1)*20+1 = 41, last is 3*20 =
                    // 60, which is not below 45, so 45, giving "41 to 45 of 45". Page 0 shows a
                    // first value of 0.
                    sb.AppendLine($"{GridRecordCountTextblockControlName}.Caption = format(\"" + m_element.RecordCountCaption + $"\", &{Constants.RecordCountVariableName}, iif(&{Constants.CurrentPageVariable} = 0, 0, (&{Constants.CurrentPageVariable} - 1) * {GetPageSizeExpression(isGeneratingSecondaryGrid)} + 1), iif(&{Constants.CurrentPageVariable} * {GetPageSizeExpression(isGeneratingSecondaryGrid)} < &{Constants.RecordCountVariableName}, &{Constants.CurrentPageVariable} * {GetPageSizeExpression(isGeneratingSecondaryGrid)}, &{Constants.RecordCountVariableName}))");
                }
                else
                {
                    // Without paging every record is on one page, so the range is 1 to the total.
                    sb.AppendLine($"{GridRecordCountTextblockControlName}.Caption = format(\"" + m_element.RecordCountCaption + $"\", &{Constants.RecordCountVariableName}, 1, &{Constants.RecordCountVariableName})");
                }
            }
        }

        /// <summary>
        /// Append filter grid refresh initialization code
        /// </summary>
        /// <param name="sb">Stringbuilder where to generate the code</param>
        /// <param name="isGeneratingSecondaryView">Flag indicating if this is generated for a secondary view</param>
        void AppendFilterGridRefreshInitializationCode(StringBuilder sb, bool isGeneratingSecondaryView)
        {
            var filters = GetFilters();
            if (filters != null)
            {
                // The primary grid runs the filters' refresh code, while a secondary view only
                // updates the string search domain; the two cases exclude each other.
                if (!isGeneratingSecondaryView)
                {
                    filters.AppendGridRefreshCode(sb);
                }

                if (isGeneratingSecondaryView)
                {
                    filters.AppendStringSearchDomainUpdateCode(sb);
                }
            }
        }

        void InitializeGridActions(StringBuilder sb)
        {
            CommonActions actions = GetActions();

            if (actions != null)
            {
                // Nothing is initialised when there are no actions and no action groups, which
                // also skips row-related actions.
                if (actions.GetActions().Count > 0 || actions.GetActionGroups().Count > 0)
                {
                    actions.InitializeActions(sb);

                    actions.LoadCodeActionGroups(sb, "all");

                    InitializeRowRelatedActions(sb, false);
                }
            }
        }

        /// <summary>
        /// Called from the Refresh event with calledFromMainRefresh false. The deprecated row
        /// selection uses a single 'RefreshGridActions' subroutine; otherwise actions are shown per
        /// row according to persisted selection and paging mode, which defaults to "OnePageAtATime"
        /// when the grid has no attributes.
        /// </summary>
        public void InitializeRowRelatedActions(StringBuilder sb, bool calledFromMainRefresh)
        {
            CommonActions actions = GetActions();

            if (actions != null && actions.GetAllActions().Any())
            {
                if (actions.ShouldGenerateDeprecatedRowSelection(GetModel()))
                {
                    sb.AppendLine("Do 'RefreshGridActions'");
                }
                else
                {
                    var pagingMode = GetAttributes() == null ? "OnePageAtATime" : GetAttributes().GetPagingMode();
                    actions.InitializeShowInGridRefreshActions(sb, m_element.GetPersistSelectedRows(), calledFromMainRefresh, GetModel(), pagingMode);
                }
            }
        }

        public void HiddenPagingVariables(StringBuilder sb)
        {
            // Hides the paging variables on the primary grid so they live on the form only to keep
            // their values.
            if (ShouldGeneratePaging(false))
            {
                sb.AppendLine("&" + Constants.CurrentPageVariable + ".Visible = False");
                sb.AppendLine("&" + Constants.MaxPages + ".Visible = False");
            }
        }

        #region Methods that generate the grid controls

        /// <summary>
        /// Appends the method of the grid load
        /// </summary>
        /// <param name="sb">the StringBuilder object where to append the code</param>
        /// <param name="isSecondaryGrid">the flag indicating if it should generated for a secondary grid</param>
        public void AppendGridLoadCode(StringBuilder sb, bool isSecondaryGrid)
        {
            if (ShouldGenerateShowNoResultsLabel())
            {
                // The no-results table is shown at refresh and hidden here as soon as one row
                // loads, so it stays visible only when nothing loads.
                sb.AppendLine("NoResultsFoundTable.Visible = False");
            }

            if (ShouldGenerateLoadCountVariable(isSecondaryGrid))
            {
                sb.AppendLine("&" + Constants.LoadCountVarName + " += 1");
            }

            if (!isSecondaryGrid && GenerateCheckAll())
            {
                // LoadCount is 1 only on the first row of a refresh, so CheckAll starts as true
                // and the row selection code can clear it for a row that is not selected.
                sb.AppendLine("If &" + Constants.LoadCountVarName + " = 1");
                sb.AppendLine("&CheckAll = True");
                sb.AppendLine("EndIf");
            }


            // Detects a next page by counting rows against the page size. Example with page size
            // 10: the 1st row gives mod 1 and sets HasNextPage false; the 10th gives mod 0 and
            // sets it true; an 11th would give mod 1 and set it false again. A page with fewer
            // than 10 rows therefore ends with false. Each change redraws the paging buttons.
            if (!GetDisplayPageCount() && ShouldGeneratePaging(isSecondaryGrid))
            {
                string pageSize = GetPageSize(isSecondaryGrid).ToString();

                // For the primary grid with the runtime rows-per-page option, the user's current
                // value replaces the fixed page size.
                if (ShouldGenerateRowsPerPage() && !isSecondaryGrid)
                {
                    pageSize = "&" + Constants.RowsPerPageVariable;
                }

                sb.AppendLine("Do Case");
                sb.AppendLine("Case mod(&" + Constants.LoadCountVarName +
                                     ", " + pageSize + ")=0");
                sb.AppendLine("&" + Constants.HasNextPageVarName + " = True");
                sb.AppendLine("Do 'DisplayPagingButtons'");
                sb.AppendLine("Case mod(&" + Constants.LoadCountVarName +
                                     ", " + pageSize + ")=1");
                sb.AppendLine("&" + Constants.HasNextPageVarName + " = False");
                sb.AppendLine("Do 'DisplayPagingButtons'");
                sb.AppendLine("EndCase");
            }

            if (GetAttributes() != null && !isSecondaryGrid)
            {
                // Conditional row classes and link expressions are primary-grid features.
                GetAttributes().AppendConditionalClassesGridLoadCode(sb, ShouldGenerateMultirow(), m_element.ShouldGenerateGridWithoutBaseTable());
                GetAttributes().LinkExpressions(sb, m_element.ShouldGenerateGridWithoutBaseTable());
            }

            if (!isSecondaryGrid)
            {
                m_element.PopOverGridLoadCode(sb);
            }

            CommonLayoutContent layoutContent = GetLayoutContent();
            // Runs for a primary-grid layout or a secondary view; the secondary case relies on
            // layout content being present.
            if ((layoutContent != null && layoutContent.IsPrimaryGrid()) || isSecondaryGrid)
            {
                layoutContent.AppendVariablesInFormSectionLoadCode(sb);
                layoutContent.AppendLayoutStandardEventCode(sb, "Load");
            }

            if (isSecondaryGrid)
            {
                PopOverHelper.AppendPopOverPlainCode(sb, layoutContent, true);
            }

            CommonActions actions = GetActions();
            if (actions != null)
            {
                // A secondary view loads grid actions only when its layout has in-grid action
                // slots.
                if (!isSecondaryGrid || layoutContent.ContainsInGridActionSlots())
                { 
                    actions.LoadCodeGridActions(sb, isSecondaryGrid);

                    if(!actions.ShouldGenerateDeprecatedRowSelection(GetIK2BInstance().Model)
                       && actions.GenerateSelectedClick(GetIK2BInstance().Model)
                       && !isSecondaryGrid)
                    {
                        // Persisting selected rows and the item's selection classes are
                        // primary-grid features, and only with the current selection scheme and
                        // selected-click handling.
                        actions.GridLoadPersistRowsAndUpdateActions(sb, GenerateCheckAll(), m_element.ShouldGenerateGridWithoutBaseTable());
                        AppendItemUIUpdateAfterSelectionUpdate(sb);
                    }
                }
            }
        }

        /// <summary>
        /// Appends the code generated when a paging refresh is done
        /// </summary>
        /// <param name="sb">the StringBuilder object where to append the code</param>
        /// <param name="useDeprecatedTranslationScheme">the flag indicating if we should use deprecated translation scheme</param>
        /// <param name="pageCaption">The old SELDAZO Tools translation key for "Page"</param>
        /// <param name="ofCaption">The old SELDAZO Tools translation key for "Of"</param>
        /// <param name="isGeneratingSeconrdaryView">Indicates isGenerating a secondry view</param>
        public void AppendPagingRefreshCode(StringBuilder sb, bool useDeprecatedTranslationScheme, string pageCaption, string ofCaption,
                                            bool isGeneratingSeconrdaryView)
        {
            if (ShouldGeneratePaging(isGeneratingSeconrdaryView))
            {
                KBModel model = GetIK2BInstance().Model;
                // The new pagination bar replaces the caption and clamping code only in responsive
                // generation; both helpers below check that themselves.
                bool usePaginationBar = SELDAZOGeneralSettings.Get(model).GetPropertyValue<bool>("UseNewPagination");
                AppendUpdatePaginationVariableValuesCode(usePaginationBar, sb);

                //If we're not showing the number of pages, show the next record link
                if (!GetDisplayPageCount())
                {
                    // HasNextPage starts false on each refresh; the Load code sets it true once a
                    // full page of rows loads.
                    sb.AppendLine("&" + Constants.HasNextPageVarName + " = False");
                }

                AppendUpdateUICode(sb, usePaginationBar, useDeprecatedTranslationScheme, pageCaption, ofCaption);

                sb.AppendLine("Do 'DisplayPagingButtons'");
            }
        }

        void AppendUpdateUICode(StringBuilder sb,
                                bool usePaginationBar, 
                                bool useDeprecatedTranslationScheme,
                                string pageCaption,
                                string ofCaption)
        {
            // The page caption belongs to the classic controls, so it is skipped when the
            // pagination bar is in use in responsive generation. The deprecated scheme formats the
            // caption without the translated "Page" and "Of" texts.
            if (!usePaginationBar || !GetIK2BInstance().IsGeneratingResponsive)
            {
                if (useDeprecatedTranslationScheme)
                {
                    sb.AppendLine(Constants.SELDAZOPageCount + ".Caption = SELDAZOGetPageCountCaption.Udp(&" + Constants.CurrentPageVariable + ", &" + Constants.MaxPages + ")");
                }
                else
                {
                    sb.AppendLine($"{Constants.SELDAZOPageCount}.Caption = SELDAZOGetLocalizedPageCountCaption.Udp(&{Constants.CurrentPageVariable}, &{Constants.MaxPages},\"{pageCaption}\",\"{ofCaption}\")");
                }
            }
        }

        private void AppendUpdatePaginationVariableValuesCode(bool usePaginationBar, StringBuilder sb)
        {
            if (!usePaginationBar || !GetIK2BInstance().IsGeneratingResponsive)
            {
                if (GetDisplayPageCount())
                {
                    // Clamping needs the page count, so it runs only when the count is displayed.
                    AppendGetMaxPagesLoadCode(sb);

                    // Generated clamping: a page count equal to the no-page constant also sets the
                    // current page to it. Otherwise a count below 1 becomes 1. Then a current page
                    // above the count drops to it (page 7 of 5 becomes 5), and a page below the
                    // first-page constant is raised to it.
                    sb.AppendLine($"If &{Constants.MaxPages} = SELDAZOPage.NoPage");
                    sb.AppendLine($"&{Constants.CurrentPageVariable} = SELDAZOPage.NoPage");
                    sb.AppendLine("Else");
                    sb.AppendLine($"If &{Constants.MaxPages} < 1");
                    sb.AppendLine($"&{Constants.MaxPages} = 1");
                    sb.AppendLine("EndIf");
                    sb.AppendLine($"If &{Constants.CurrentPageVariable} > &{Constants.MaxPages} And &{Constants.MaxPages} > 0");
                    sb.AppendLine($"&{Constants.CurrentPageVariable} = &{Constants.MaxPages}");
                    sb.AppendLine("Else");
                    sb.AppendLine($"If &{Constants.CurrentPageVariable} < SELDAZOPage.FirstPage");
                    sb.AppendLine($"&{Constants.CurrentPageVariable} = SELDAZOPage.FirstPage");
                    sb.AppendLine("EndIf");
                    sb.AppendLine("EndIf");
                    sb.AppendLine("EndIf");
                }
            }
        }

        void AppendGetMaxPagesLoadCode(StringBuilder sb)
        {
            // A grid with a base table reports its own PageCount; a grid without one has its pages
            // counted by the CalculatePageCount subroutine.
            if (!m_element.ShouldGenerateGridWithoutBaseTable())
            {
                sb.AppendLine($"&{Constants.MaxPages} = {GetGridName()}.PageCount");
            }
            else
            {
                sb.AppendLine($"Do {GetCalculatePageCountSubrountineName()}");
            }
        }

        /// <summary>
        /// Appends the grid settings container init code
        /// </summary>
        /// <param name="sb">the StringBuilder object where to append the code</param>
        public void GenerateGridSettingsInitializationCode(StringBuilder sb)
        {
            if (ShouldGenerateGridSettings())
            {
                //Hide the GridSettings table
                sb.AppendLine("SELDAZOGridSettingsContentOuterTable.Visible = False");

                SELDAZOGeneralSettings settings = SELDAZOGeneralSettings.Get(GetIK2BInstance().Model);
                // The label caption is rewritten only when an expand symbol is set and the layout
                // uses a textblock as toggle; it becomes the label text, a space and the symbol.
                if (!string.IsNullOrEmpty(settings.GetPropertyValue<string>("GridSettingsExpandSymbol")) && GetGridSettingsLayout().GridSettingsToggleIsTextblock)
                {
                    sb.AppendLine("SELDAZOGridSettingsLabel.Caption = \"" + settings.GetPropertyValue<string>("GridSettingsLabel") +
                                           "\" + !\" " + settings.GetPropertyValue<string>("GridSettingsExpandSymbol") + "\"");
                }
            }
        }

        /// <summary>
        /// Appends the paging subroutines and events to StringBuilder
        /// </summary>
        /// <param name="sb">the StringBuilder object where to append the code</param>
        /// <param name="isGeneratingSecondaryGrid">a flag indicating if its generating in a secondary grid</param>
        public void ToEventsPagingSubAndEvents(StringBuilder sb, bool isGeneratingSecondaryGrid)
        {
            // Emits the DisplayPagingButtons subroutine and the First, Previous, Next, optional
            // Last and optional GoToPage handlers. usePaginationBar adds a redraw of the buttons
            // inside each handler.
            if (ShouldGeneratePaging(isGeneratingSecondaryGrid))
            {
                SELDAZOGeneralSettings settings = SELDAZOGeneralSettings.Get(GetIK2BInstance().Model);
                bool usePaginationBar = settings.GetPropertyValue<bool>("UseNewPagination") && GetIK2BInstance().IsGeneratingResponsive;

                GenerateDisplayPagingButtonsSub(sb, settings, isGeneratingSecondaryGrid);
                
                // With the paging bar user control the handlers listen to the control's own page
                // events; otherwise they are user events that the web form bar items trigger by
                // name.
                var useUserControlPagingBar =
                    PagingBarUserControlProperty.ShouldUseUserControlPagingBar(
                        GetModel(),
                        m_element.IsGeneratingResponsive());

                sb.Append(Environment.NewLine);
                if (!useUserControlPagingBar)
                {
                    sb.AppendLine("Event 'DoFirst'");
                }
                else
                {
                    sb.AppendLine($"Event {Constants.PagingContainerTable}.FirstPage");
                }

                AppendSpecificDoFirstCode(sb, usePaginationBar);

                sb.AppendLine("EndEvent");

                sb.Append(Environment.NewLine);
                if (!useUserControlPagingBar)
                {
                    sb.AppendLine("Event 'DoPrevious'");
                }
                else
                {
                    sb.AppendLine($"Event {Constants.PagingContainerTable}.PreviousPage");
                }

                AppendSpecificDoPreviousCode(sb, usePaginationBar);
                sb.AppendLine("EndEvent");

                sb.Append(Environment.NewLine);
                if (!useUserControlPagingBar)
                {
                    sb.AppendLine("Event 'DoNext'");
                }
                else
                {
                    sb.AppendLine($"Event {Constants.PagingContainerTable}.NextPage");
                }

                AppendSpecificDoNextCode(sb, usePaginationBar);
                sb.AppendLine("EndEvent");

                sb.Append(Environment.NewLine);
                // Last page and the page count subroutine only make sense when the total page
                // count is known.
                if (GetDisplayPageCount())
                {
                    if (!useUserControlPagingBar)
                    {
                        sb.AppendLine("Event 'DoLast'");
                    }
                    else
                    {
                        sb.AppendLine($"Event {Constants.PagingContainerTable}.LastPage");
                    }
                    AppendSpecificDoLastCode(sb, usePaginationBar);
                    sb.AppendLine("EndEvent");
                    sb.AppendLine();

                    if (m_element.ShouldGenerateGridWithoutBaseTable())
                    {
                        // Counts pages for a grid without a base table: load rows per page if not
                        // yet set, count the matching rows, then round up. Example: 45 rows at 20
                        // per page gives Int((45+20-1)/20) = Int(3.2) = 3. No rows gives 0, which
                        // is raised to 1 so the grid always has one page.
                        sb.AppendLine("Sub " + GetCalculatePageCountSubrountineName());
                        sb.AppendLine("if &" + Constants.RowsPerPageVariable + ".IsEmpty()");
                        AppendRowsPerPageCode(sb);
                        sb.AppendLine("EndIf");
                        sb.AppendLine($"&{Constants.MaxPages} = 0");
                        AppendGridInferredForEachNavigationStart(sb, false, false);
                        sb.AppendLine($"&{Constants.MaxPages} += 1");
                        AppendGridInferredForEachNavigationEnd(sb);
                        sb.AppendLine("&" + Constants.MaxPages + " = Int((&" + Constants.MaxPages + " + &" + Constants.RowsPerPageVariable + " - 1) / &" + Constants.RowsPerPageVariable + ")");
                        sb.AppendLine("If &" + Constants.MaxPages + " = 0");
                        sb.AppendLine("&" + Constants.MaxPages + " = 1");
                        sb.AppendLine("EndIf");
                        sb.AppendLine("EndSub");
                    }
                }

                sb.Append(Environment.NewLine);
                // GoToPage is generated only when PagingBarUserControlProperty asks for it; the
                // handler reads the page number from the paging container.
                if (PagingBarUserControlProperty.ShouldGenerateGoToPageEvent(
                        GetModel(),
                        m_element.IsGeneratingResponsive()))
                {
                    sb.AppendLine($"Event LanviRaPagingContainerTable.GoToPage");
                    AppendSpecificGoToPageCode(sb, usePaginationBar);
                    sb.AppendLine("EndEvent");
                }
            }
        }

        /// <summary>
        /// Jumps to the last page: load the page count, set the current page to it, then move the
        /// grid. A grid without a base table is refreshed, because its For Each pages by
        /// CurrentPage itself.
        /// </summary>
        public void AppendSpecificDoLastCode(StringBuilder sb, bool usePaginationBar)
        {
            AppendGetMaxPagesLoadCode(sb);

            sb.AppendLine("&" + Constants.CurrentPageVariable + " = &" + Constants.MaxPages);
            if (m_element.ShouldGenerateGridWithoutBaseTable())
            {
                sb.AppendLine(GetGridName() + ".Refresh()");
            }
            else
            {
                sb.AppendLine(GetGridName() + ".LastPage()");
            }

            if (usePaginationBar)
            {
                sb.AppendLine("Do 'DisplayPagingButtons'");
            }
        }

        public void AppendSpecificDoNextCode(StringBuilder sb, bool usePaginationBar)
        {
            // With a page count, Next is allowed only while the current page differs from the
            // count; without one it depends on HasNextPage. Both branches open an If that the
            // shared EndIf at the end closes, so the redraw is inside it.
            if (GetDisplayPageCount())
            {
                AppendGetMaxPagesLoadCode(sb);

                sb.AppendLine("If &" + Constants.CurrentPageVariable + " <> &" + Constants.MaxPages);
                sb.AppendLine("&" + Constants.CurrentPageVariable + " = &" +
                              Constants.CurrentPageVariable + " + 1");

                if (m_element.ShouldGenerateGridWithoutBaseTable())
                {
                    sb.AppendLine(GetGridName() + ".Refresh()");
                }
                else
                {
                    sb.AppendLine(String.Format("{0}.NextPage()", GetGridName()));
                }
            }
            else
            {
                sb.AppendLine("If &" + Constants.HasNextPageVarName);
                sb.AppendLine("&" + Constants.CurrentPageVariable + " = &" +
                                Constants.CurrentPageVariable + " + 1");

                if (m_element.ShouldGenerateGridWithoutBaseTable())
                {
                    sb.AppendLine(GetGridName() + ".Refresh()");
                }
                else
                {
                    // Without a page count the grid is moved to the new page number by GoToPage.
                    sb.AppendLine(GetGridName() + ".GoToPage(&" +
                                    Constants.CurrentPageVariable + ")");
                }
            }

            if (usePaginationBar)
            {
                sb.AppendLine("Do 'DisplayPagingButtons'");
            }
            sb.AppendLine("EndIf");
        }

        public void AppendSpecificDoPreviousCode(StringBuilder sb, bool usePaginationBar)
        {
            // Previous does nothing on page 1, so the page number never drops below 1 from this
            // event.
            sb.AppendLine("If &" + Constants.CurrentPageVariable + " > 1");
            sb.AppendLine("&" + Constants.CurrentPageVariable + " = &" +
                                Constants.CurrentPageVariable + " - 1");

            if (m_element.ShouldGenerateGridWithoutBaseTable())
            {
                sb.AppendLine(GetGridName() + ".Refresh()");
            }
            else if (GetDisplayPageCount())
            {
                sb.AppendLine(String.Format("{0}.PreviousPage()", GetGridName()));
            }
            else
            {
                sb.AppendLine(GetGridName() + ".GoToPage(&" +
                                Constants.CurrentPageVariable + ")");
            }

            if (usePaginationBar)
            {
                sb.AppendLine("Do 'DisplayPagingButtons'");
            }

            sb.AppendLine("EndIf");
        }

        public void AppendSpecificGoToPageCode(StringBuilder sb, bool usePaginationBar)
        {
            
            // Takes the page chosen in the paging container, then moves the grid, or refreshes it
            // when the grid has no base table.
            sb.AppendLine(String.Format("&{0} = LanviRaPagingContainerTable.CurrentPageNumber", Constants.CurrentPageVariable));

            if (m_element.ShouldGenerateGridWithoutBaseTable())
            {
                sb.AppendLine(GetGridName() + ".Refresh()");
            }
            else
            {
                sb.AppendLine(string.Format("{0}.GoToPage(&{1})", GetGridName(), Constants.CurrentPageVariable));
            }

            if (usePaginationBar)
            {
                sb.AppendLine("Do 'DisplayPagingButtons'");
            }
        }

        public void AppendSpecificDoFirstCode(StringBuilder sb, bool usePaginationBar)
        {
            // Page 1 is set without a check, so First also works when the current page is empty.
            sb.AppendLine("&" + Constants.CurrentPageVariable + " = 1");
            if (m_element.ShouldGenerateGridWithoutBaseTable())
            {
                sb.AppendLine(GetGridName() + ".Refresh()");
            }
            else if (GetDisplayPageCount())
            {
                sb.AppendLine(String.Format("{0}.FirstPage()", GetGridName()));
            }
            else
            {
                sb.AppendLine(GetGridName() + ".GoToPage(&" +
                                Constants.CurrentPageVariable + ")");
            }

            if (usePaginationBar)
            {
                sb.AppendLine("Do 'DisplayPagingButtons'");
            }
        }

        private void GenerateDisplayPagingButtonsSub(StringBuilder sb,
                                                            SELDAZOGeneralSettings settings,
                                                            bool isGeneratingSecondaryGrid)
        {
            sb.AppendLine("Sub 'DisplayPagingButtons'");
            AppendSpecificDisplayPagingButtonsCode(sb, settings, isGeneratingSecondaryGrid);
            sb.AppendLine("EndSub");
        }

        public void AppendSpecificDisplayPagingButtonsCode(StringBuilder sb, SELDAZOGeneralSettings settings, bool isGeneratingSecondaryGrid)
        {
            // When the element has a grid view without paging, the button code is guarded by the
            // element's condition for the current view, so the buttons are drawn only for views
            // that page.
            bool isWrappedInHiddenSection = m_element.GetHasNoPagingGridView() && ! isGeneratingSecondaryGrid;

            if (isWrappedInHiddenSection)
            {
                sb.AppendLine("If " + m_element.GetCurrentGridViewHasPagingCondition());
            }

            if (!settings.GetPropertyValue<bool>("UseNewPagination") || !GetIK2BInstance().IsGeneratingResponsive) //Only Classic ToGo has separate paging tables for each button
            {
                //Generate the code for the paging buttons
                this.GetPagingButton("First").LoadAction(sb);
                this.GetPagingButton("Previous").LoadAction(sb);
                this.GetPagingButton("Next").LoadAction(sb);
                if (GetDisplayPageCount())
                {
                    this.GetPagingButton("Last").LoadAction(sb);
                }
            }
            else
            {
                // The pagination bar gets the grid name and the standard variable names; the
                // HasNextPage name is passed but the bar code writes &HasNextPage directly.
                GeneratePaginationBarUpdateCode(sb, GetDisplayPageCount(), GetGridName(), GetHidePagingBarIfOnePage(), Constants.HasNextPageVarName, Constants.CurrentPageVariable, Constants.MaxPages);
                
            }
            if (isWrappedInHiddenSection)
                sb.AppendLine("EndIf");
        }

        /// <summary>
        /// Builds a paging button from the grid settings' images, captions and tooltips. Its
        /// Condition sets when it is enabled: First and Previous need the page above the first
        /// page; Next needs a page below the count, or HasNextPage without a count. Last exists
        /// only with a page count and throws otherwise, and any other name throws a
        /// PatternApplicationException.
        /// </summary>
        public IActionImplementation GetPagingButton(string name)
        {
            IGridSettings gridSettings = m_element.GetIGridSettings();

            SELDAZOActionElement element;

            switch (name)
            {
                case "First":
                    element = new SELDAZOActionElement(GetIK2BInstance(), "First")
                    {
                         Parent = GetActions() as IK2BInstanceElement,
                         EventAlreadyDefined = true,
                         Image = gridSettings.FirstButtonImage,
                         DisabledImage = gridSettings.FirstButtonDisableImage,
                         Caption = gridSettings.FirstButtonCaption,
                         Tooltip = gridSettings.FirstButtonTooltip,
                         AlternateText = gridSettings.FirstButtonTooltip,
                         ImageClass = "Image_PagingLefts",
                         Condition = $"&{Constants.CurrentPageVariable} > SELDAZOPage.FirstPage"
                     };
                    break;
                case "Previous":
                    element = new SELDAZOActionElement(GetIK2BInstance(), "Previous")
                    {
                        Parent = GetActions() as IK2BInstanceElement,
                        EventAlreadyDefined = true,
                        Image = gridSettings.PreviousButtonImage,
                        DisabledImage = gridSettings.PreviousButtonDisableImage,
                        Caption = gridSettings.PreviousButtonCaption,
                        Tooltip = gridSettings.PreviousButtonTooltip,
                        AlternateText = gridSettings.PreviousButtonTooltip,
                        ImageClass = "Image_PagingLefts",
                        Condition = $"&{Constants.CurrentPageVariable} > SELDAZOPage.FirstPage"
                    };
                    break;
                case "Next":
                    element = new SELDAZOActionElement(GetIK2BInstance(), "Next")
                    {
                        Parent = GetActions() as IK2BInstanceElement,
                        EventAlreadyDefined = true,
                        Image = gridSettings.NextButtonImage,
                        DisabledImage = gridSettings.NextButtonDisableImage,
                        Caption = gridSettings.NextButtonCaption,
                        Tooltip = gridSettings.NextButtonTooltip,
                        AlternateText = gridSettings.NextButtonTooltip,
                        ImageClass = "Image_PagingRights",
                    };
                    if (GetDisplayPageCount())
                    {
                        element.Condition = $"&{Constants.CurrentPageVariable} < &{Constants.MaxPages}";
                    }
                    else
                    {
                        element.Condition = $"&{Constants.HasNextPageVarName}";
                    }
                    break;
                case "Last":
                    if (GetDisplayPageCount())
                    {
                        element = new SELDAZOActionElement(GetIK2BInstance(), "Last")
                        {
                            Parent = GetActions() as IK2BInstanceElement,
                            EventAlreadyDefined = true,
                            Image = gridSettings.LastButtonImage,
                            DisabledImage = gridSettings.LastButtonDisableImage,
                            Caption = gridSettings.LastButtonCaption,
                            Tooltip = gridSettings.LastButtonTooltip,
                            AlternateText = gridSettings.LastButtonTooltip,
                            ImageClass = "Image_PagingRights",
                            Condition = $"&{Constants.CurrentPageVariable} < &{Constants.MaxPages}"
                        };
                    }
                    else
                    {
                        throw new PatternApplicationException(LanviRa.Resources.Messages.LastPageCannotBeGeneratedWithNoPageCountNotAvailableExceptionMessage);
                    }
                    break;
                default:
                    throw new PatternApplicationException(String.Format(LanviRa.Resources.Messages.PagingButtonNotAvailableExceptionMessage, name));
            }
            return element.GetImplementation();
        }

        /// <summary>
        /// Updates the new pagination bar. With a shown count the current page is first clamped
        /// against the page count. Then either the web form bar's captions and visibility are
        /// rewritten, or the paging user control's properties are set. The two bar kinds need
        /// completely different code.
        /// </summary>
        public void GeneratePaginationBarUpdateCode(StringBuilder sb,
                                                    bool displayPageCount, 
                                                    string gridName, 
                                                    bool hidePagingBarIfOnepage, 
                                                    string hasNextPageVariableName,
                                                    string currentPageVariableName,
                                                    string maxPageVariableName)
        {
            if (displayPageCount)
            {
                GenerateUpdateCurrentPageCode(sb, gridName, currentPageVariableName, maxPageVariableName);
            }

            if (!PagingBarUserControlProperty.ShouldUseUserControlPagingBar(GetModel(), true))
            {
                GeneratePagingBarCaptionUpdateCode(sb, displayPageCount, currentPageVariableName, maxPageVariableName);
                GenerateLeftSideBarVisibilityUpdateCode(sb, currentPageVariableName);
                GenerateRightSideBarVisibilityUpdateCode(sb, displayPageCount, currentPageVariableName, maxPageVariableName);
                if (hidePagingBarIfOnepage)
                {
                    GenerateHidePageMaxAvailable(sb, displayPageCount, currentPageVariableName, maxPageVariableName);
                }
            }
            else
            {
                // The user control gets the current page and hide flag. Without a page count,
                // LastPageNumber is -1 and HasNextPage is passed on, so the control cannot show
                // the total.
                sb.AppendLine("LanviRaPagingContainerTable.CurrentPageNumber = &" + currentPageVariableName);
                sb.AppendLine($"{Constants.PagingContainerTable}.HideIfOnePage = {(hidePagingBarIfOnepage ? "True" : "False")}");
                if (!displayPageCount)
                {
                    sb.AppendLine("LanviRaPagingContainerTable.LastPageNumber = -1");
                    sb.AppendLine("LanviRaPagingContainerTable.HasNextPage = &HasNextPage");
                }
                else
                {
                    sb.AppendLine("LanviRaPagingContainerTable.LastPageNumber = &" + maxPageVariableName);
                }
            }
        }

        /// <summary>
        /// Loads the page count, then clamps. A current page above a positive count goes to the
        /// last page and refreshes; a count of 0 resets the page to 1. Otherwise a grid with a base
        /// table takes the grid's CurrentPage, and a grid without one only raises pages at or below
        /// 0 to 1.
        /// </summary>
        public void GenerateUpdateCurrentPageCode(StringBuilder sb, 
                                                  string gridName, 
                                                  string currentPageVariableName, 
                                                  string maxPageVariableName)
        {
            AppendGetMaxPagesLoadCode(sb);
            // Copies the page count into the caller's variable, so a different max-page variable
            // name also gets the value; with the standard name it is a self-assignment.
            sb.AppendLine("&" + maxPageVariableName + " =  &" + Constants.MaxPages);

            sb.AppendLine("If &" + currentPageVariableName + " > &" + maxPageVariableName + " and &" + maxPageVariableName + " > 0");
            sb.AppendLine("&" + currentPageVariableName + " = &" + maxPageVariableName);
            if (!m_element.ShouldGenerateGridWithoutBaseTable())
            {
                sb.AppendLine(gridName + ".LastPage()");
            }
            sb.AppendLine("Refresh");
            sb.AppendLine("EndIf");
            sb.AppendLine("If &" + Constants.MaxPages + " = 0");
            sb.AppendLine("&" + currentPageVariableName + " = 1");
            sb.AppendLine("Else");
            if (m_element.ShouldGenerateGridWithoutBaseTable())
            {
                sb.AppendLine("If &" + currentPageVariableName + " <= 0");
                sb.AppendLine("&" + currentPageVariableName + " = 1");
                sb.AppendLine("EndIf");
            }
            else
            {
                sb.AppendLine("&" + currentPageVariableName + " = " + gridName + ".CurrentPage");
            }
            sb.AppendLine("EndIf");
        }

        /// <summary>
        /// Hides the whole paging container when there is nothing to page: on page 1 or less with
        /// at most one page when the count is shown, or on page 1 or less with no next page
        /// otherwise.
        /// </summary>
        public static void GenerateHidePageMaxAvailable(StringBuilder sb,
                                                        bool displayPageCount, 
                                                        string currentPageVariableName, 
                                                        string maxPageVariableName)
        {
            if (displayPageCount)
            {
                sb.AppendLine("If &" + currentPageVariableName + " <= 1 and &" + maxPageVariableName + " <= 1");
            }
            else
            {
                sb.AppendLine("If &" + currentPageVariableName + " <= 1 and &HasNextPage = False");
            }

            sb.AppendLine(Constants.PagingContainerTable + ".Visible= False");
            sb.AppendLine("Else");
            sb.AppendLine(Constants.PagingContainerTable + ".Visible= True");
            sb.AppendLine("EndIf");
        }

        /// <summary>
        /// Shows the items to the right of the current page. Example with page 5 of 8: Next ("6")
        /// shows, 5 is not 7 so the Last ("8") shows, and 5 is not 6 so the "..." spacing shows,
        /// giving "5 6 ... 8". On page 7 of 8 the last and spacing are hidden because Next is
        /// already 8. Without a count, Next and the spacing follow HasNextPage.
        /// </summary>
        public static void GenerateRightSideBarVisibilityUpdateCode(StringBuilder sb, 
                                                                            bool displayPageCount, 
                                                                            string currentPageVariableName, 
                                                                            string maxPageVariableName)
        {
            if (displayPageCount)
            {
                sb.AppendLine("If &" + currentPageVariableName + " = &" + maxPageVariableName);
                sb.AppendLine("NextPageButtonTextBlock.Class = StyleClass:LanviRaTextBlock_PaginationDisabled");
                sb.AppendLine($"{Constants.LastPageTextBlock}.Visible = False");
                sb.AppendLine($"{Constants.SpacingRightTextBlock}.Visible = False");
                sb.AppendLine($"{Constants.NextPageTextBlock}.Visible = False");
                sb.AppendLine("Else");
                sb.AppendLine($"{Constants.NextPageTextBlock}.Visible = True");
                sb.AppendLine("If &" + currentPageVariableName + " = &" + maxPageVariableName + "- 1");
                sb.AppendLine($"{Constants.LastPageTextBlock}.Visible = False");
                sb.AppendLine($"{Constants.SpacingRightTextBlock}.Visible = False");
                sb.AppendLine("Else");
                sb.AppendLine($"{Constants.LastPageTextBlock}.Visible = True");
                sb.AppendLine("If &" + currentPageVariableName + " = &" + maxPageVariableName + "- 2");
                sb.AppendLine($"{Constants.SpacingRightTextBlock}.Visible = False");
                sb.AppendLine("Else");
                sb.AppendLine($"{Constants.SpacingRightTextBlock}.Visible = True");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndIf");
            }
            else
            {
                sb.AppendLine($"If &{Constants.HasNextPageVarName} = False");
                sb.AppendLine($"{Constants.NextPageButtonTextBlock}.Class = StyleClass:LanviRaTextBlock_PaginationDisabled");
                sb.AppendLine($"{Constants.SpacingRightTextBlock}.Visible = False");
                sb.AppendLine($"{Constants.NextPageTextBlock}.Visible = False");
                sb.AppendLine("Else");
                sb.AppendLine($"{Constants.NextPageTextBlock}.Visible = True");
                sb.AppendLine($"{Constants.SpacingRightTextBlock}.Visible = True");
                sb.AppendLine("EndIf");

            }
        }

        /// <summary>
        /// Shows the items to the left of the current page. Example: page 1 or empty hides First,
        /// the spacing and Previous and disables the previous button. Page 2 shows Previous ("1")
        /// only, page 3 adds First without spacing, and page 4 or more shows "1 ... 3 4".
        /// </summary>
        public static void GenerateLeftSideBarVisibilityUpdateCode(StringBuilder sb, 
                                                                         string currentPageVariableName)
        {
            sb.AppendLine("If &" + currentPageVariableName + ".IsEmpty() or &" + currentPageVariableName + " <= 1");
            sb.AppendLine($"{Constants.PreviousPageButtonTextBlock}.Class = StyleClass:LanviRaTextBlock_PaginationDisabled");
            sb.AppendLine($"{Constants.FirstPageTextBlock}.Visible = False");
            sb.AppendLine($"{Constants.SpacingLeftTextBlock}.Visible = False");
            sb.AppendLine($"{Constants.PreviousPageTextBlock}.Visible = False");
            sb.AppendLine("Else");
            sb.AppendLine($"{Constants.PreviousPageTextBlock}.Visible = True");
            sb.AppendLine("If &" + currentPageVariableName + " = 2");
            sb.AppendLine($"{Constants.FirstPageTextBlock}.Visible = False");
            sb.AppendLine($"{Constants.SpacingLeftTextBlock}.Visible = False");
            sb.AppendLine("Else");
            sb.AppendLine($"{Constants.FirstPageTextBlock}.Visible = True");
            sb.AppendLine("If &" + currentPageVariableName + " = 3");
            sb.AppendLine($"{Constants.SpacingLeftTextBlock}.Visible = False");
            sb.AppendLine("Else");
            sb.AppendLine($"{Constants.SpacingLeftTextBlock}.Visible = True");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndIf");
        }

        /// <summary>
        /// Rewrites the bar's texts from the current page: First is always "1", Previous is page -
        /// 1, Current the page, Next page + 1, and Last the count only when it is shown. Both arrow
        /// buttons are reset to the normal class, and the visibility code that follows may disable
        /// them again.
        /// </summary>
        static void GeneratePagingBarCaptionUpdateCode(StringBuilder sb,
                                                       bool displayPageCount,
                                                       string currentPageVariableName,
                                                       string maxPageVariableName)
        {
            sb.AppendLine($"{Constants.FirstPageTextBlock}.Caption = !\"1\"");
            sb.AppendLine($"{Constants.PreviousPageTextBlock}.Caption = str(&" + currentPageVariableName + "- 1)");
            sb.AppendLine($"{Constants.CurrentPageTextBlock}.Caption = &" + currentPageVariableName + ".ToString()");
            sb.AppendLine($"{Constants.NextPageTextBlock}.Caption = str(&" + currentPageVariableName + "+1)");
            if (displayPageCount)
            {
                sb.AppendLine($"{Constants.LastPageTextBlock}.Caption = &" + maxPageVariableName + ".ToString()");
            }
            sb.AppendLine($"{Constants.PreviousPageButtonTextBlock}.Class = StyleClass:LanviRaTextBlock_PaginationNormal");
            sb.AppendLine($"{Constants.NextPageButtonTextBlock}.Class = StyleClass:LanviRaTextBlock_PaginationNormal");
        }

        /// <summary>
        /// Appends the code that initializes the load count
        /// </summary>
        /// <param name="sb">The StringBuilder object where to append the code</param>
        /// <param name="isGeneratingSecondaryView">Flag to determine if this is a secondary view</param>
        public void AppendLoadCountInitializationCode(StringBuilder sb, bool isGeneratingSecondaryView)
        {
            if (ShouldGenerateLoadCountVariable(isGeneratingSecondaryView))
            {
                // Resets the row counter that the Load code increments, in the same cases where
                // the variable is declared.
                sb.AppendLine("&" + Constants.LoadCountVarName + " = 0");
            }
        }

        public void AppendRowsPerPageCode(StringBuilder sb)
        {
            // Reads the rows per page stored for this program and the "Grid" key. If none was
            // stored, the loaded flag stays false and the primary grid's fixed page size is used
            // instead.
            sb.AppendLine($"SELDAZOLoadRowsPerPage.Call(&PgmName, !\"Grid\", &{Constants.RowsPerPageVariable}, &{Constants.RowsPerPageLoadedVariable})");
            sb.AppendLine("If not &" + Constants.RowsPerPageLoadedVariable);
            sb.AppendLine("&" + Constants.RowsPerPageVariable + " = " + GetPageSize(false));
            sb.AppendLine("EndIf");
        }

        /// <summary>
        /// Appends the paging initialization code
        /// </summary>
        /// <param name="sb">the StringBuilder object where to append the code</param>
        /// <param name="isGeneratingSecondaryView">Flag to determine if this is a secondary view</param>
        public void AppendPagingInitializationCode(StringBuilder sb, bool isGeneratingSecondaryView)
        {
            // Paging Variable Initialization - always required to init paging variables, grid may be paged out of the box
            if (ShouldGeneratePaging(false) && !isGeneratingSecondaryView)
            {
                // Rows per page is loaded and, for a grid with a base table, applied to the grid's
                // Rows before the first load, so the first page already has the user's size.
                AppendRowsPerPageCode(sb);

                if (ShouldGenerateGridSettings() && ShouldGenerateRowsPerPage())
                {
                    // The settings panel variable starts with the current value, so opening the
                    // panel shows the size in use.
                    sb.AppendLine("&" + Constants.GridSettingsRowsPerPageVariable + " = &" + Constants.RowsPerPageVariable);
                }

                if (!m_element.ShouldGenerateGridWithoutBaseTable())
                {
                    sb.AppendLine(GetGridName() + ".Rows = &" + Constants.RowsPerPageVariable);
                }
            }

            // Without a page count the current page starts at 1 on each initialisation, for the
            // primary grid and for a secondary view.
            if (ShouldGeneratePaging(isGeneratingSecondaryView) && !GetDisplayPageCount())
            {
                sb.AppendLine("&" + Constants.CurrentPageVariable + " = 1");
            }
        }

        /// <summary>
        /// Appends the code that initializes the NoResultsFoundHtmlable
        /// </summary>
        /// <param name="sb">The StringBuilder object where to append the code</param>
        public void AppendNoResultsFoundVisibleCode(StringBuilder sb)
        {
            if (ShouldGenerateShowNoResultsLabel())
            {
                sb.AppendLine("NoResultsFoundTable.Visible = True");
            }
        }

        /// <summary>
        /// Appends the code generated when a the search or clear filters button is pressed
        /// </summary>
        /// <param name="sb">the StringBuilder object where to append the code</param>
        /// <param name="searchClickEvent">the name of the event to generate</param>
        public void SearchClickCode(StringBuilder sb, string searchClickEvent)
        {
            // Searching or clearing filters sends a paged grid back to the first page; an unpaged
            // grid is refreshed only with smooth UX, otherwise the event body stays empty.
            bool hasSmoothUX = SELDAZOGeneralSettings.Get(GetIK2BInstance().Model).HasSmoothUX();


            sb.AppendFormat("Event {0}", searchClickEvent);
            sb.AppendLine();
            if (ShouldGeneratePaging(false))
            {
                sb.AppendLine("&" + Constants.CurrentPageVariable + " = SELDAZOPage.FirstPage");
                sb.AppendLine(string.Format("{0}.FirstPage()", GetGridName()));
            }
            else if (hasSmoothUX)
            {
                sb.AppendLine(string.Format("{0}.Refresh()", GetGridName()));
            }
            sb.AppendLine("EndEvent");
            sb.AppendLine();
        }

        #endregion

        public void GenerateGridSettingsEvents(StringBuilder sb)
        {
            // Emits the toggle, save settings and saved-view events in that order; the view events
            // exist only when grid view persistence is generated.
            GenerateToggleSettingsEvent(sb);
            GenerateSaveSettingsEvent(sb);
            AppendGridViewsPersistenceEvents(sb);
        }

        void AppendGridViewsPersistenceEvents(StringBuilder sb)
        {
            if (ShouldGenerateGridViewPersistence())
            {
                // Save and delete are user events, so their bare names are quoted here; the view
                // list grid gets a Load event from GridSettingsHelper.
                sb.AppendLine($"Event '{SaveGridViewEventName}'");

                GridSettingsHelper.GetSaveGridViewEvent(sb, this);

                sb.AppendLine($"EndEvent");

                sb.AppendLine($"Event '{DeleteGridViewEventName}'");

                GridSettingsHelper.GetDeleteGridViewEvent(sb, this);

                sb.AppendLine($"EndEvent");

                sb.AppendLine($"Event {GridViewsGridControlName}.Load");

                GridSettingsHelper.GetSavedGridViewsGridLoadEvent(sb, this);

                sb.AppendLine($"EndEvent");

                // A saved view can be opened by clicking its name either as a textblock or as a
                // variable, depending on what the settings layout contains; both get the same load
                // code.
                if (GetGridSettingsLayout().ContainsSavedGridViewNameTextblock)
                {
                    sb.AppendLine($"Event {GridViewNameTextblockControlName}.Click");

                    GridSettingsHelper.GetLoadGridViewEvent(sb, this);

                    sb.AppendLine($"EndEvent");
                }

                if (GetGridSettingsLayout().ContainsSavedGridViewNameVariable)
                {
                    sb.AppendLine($"Event &{SavedGridViewNameVariableName}.Click");

                    GridSettingsHelper.GetLoadGridViewEvent(sb, this);

                    sb.AppendLine($"EndEvent");
                }
            }
        }

        /// <summary>
        /// Generates the code needed to toggle the display of the GridSettingsTable
        /// </summary>
        /// <param name="sb">the StringBuilder object where to append the code</param>
        void GenerateToggleSettingsEvent(StringBuilder sb)
        {
            // A plain visibility toggle of the settings content table; the save event hides the
            // table again after applying settings.
            sb.AppendLine($"Event {ToggleGridSettingsTableEventName}");
            sb.AppendLine($"If {SELDAZOGridSettingsContentOuterTable}.Visible = False");
            sb.AppendLine($"{SELDAZOGridSettingsContentOuterTable}.Visible = True");
            sb.AppendLine("Else");
            sb.AppendLine($"{SELDAZOGridSettingsContentOuterTable}.Visible = False");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndEvent");
            sb.AppendLine();
        }

        /// <summary>
        /// Generates the code for the GridSettingsTable save event
        /// </summary>
        /// <param name="sb">the StringBuilder object where to append the code</param>
        void GenerateSaveSettingsEvent(StringBuilder sb)
        {
            sb.AppendLine("Event 'SaveGridSettings'");

            // Column selection is saved first; the null-conditional skips it when the grid has no
            // attributes.
            GetAttributes()?.AppendSettingsSaveCodeForRuntimeColumnSelection(sb);

            CommonOrders orders = GetOrders();
            if (orders != null)
            {
                // Order changes are copied only when there is a choice of orders: from the
                // settings panel variable when the order UI is generated, then on to the order-by
                // user control when there is one.
                if (orders.NeedsChoice)
                {
                    if (ShouldGenerateOrderByUI())
                    {
                        sb.AppendLine("&OrderedBy = &GridSettingsOrderedBy");
                    }

                    if (GetAttributes() != null && GetAttributes().ShouldGenerateOrderByUserControl())
                    {
                        sb.AppendLine("&UC_OrderedBy = &OrderedBy");
                    }
                }
            }

            if (ShouldGenerateRowsPerPage())
            {
                // Rows per page is applied only if it changed: the grid's Rows is updated for a
                // grid with a base table, the value is stored for the program, and the grid
                // returns to page 1 so the current page is not beyond the new last page.
                sb.AppendLine("If &" + Constants.RowsPerPageVariable + " <> &" +
                                Constants.GridSettingsRowsPerPageVariable);
                sb.AppendLine("&" + Constants.RowsPerPageVariable + " = &" +
                                Constants.GridSettingsRowsPerPageVariable);
                if (!m_element.ShouldGenerateGridWithoutBaseTable())
                {
                    sb.AppendLine(GetGridName() + ".Rows = &" +
                                Constants.RowsPerPageVariable);
                }
                sb.AppendLine(String.Format("SELDAZOSaveRowsPerPage(&PgmName, !\"Grid\", &{0})", Constants.RowsPerPageVariable));
                sb.AppendLine("&" + Constants.CurrentPageVariable + " = 1");
                if (!m_element.ShouldGenerateGridWithoutBaseTable())
                {
                    sb.AppendLine(GetGridName() + ".FirstPage()");
                }
                sb.AppendLine("EndIf");
            }

            //Always attempt a refresh, in case grid sort order has changed
            sb.AppendLine(GetGridName() + ".Refresh()");
            sb.AppendLine($"{SELDAZOGridSettingsContentOuterTable}.Visible = false");
            
            sb.AppendLine("EndEvent");
            sb.AppendLine();
        }

        /// <summary>
        /// Start-event setup. For the primary grid it maps columns to order options for the
        /// order-by user control, fills the order combo, and initialises grid extensions and the
        /// row detail control; layout content then adds its own Start code.
        /// </summary>
        public void AppendStartEventInitializationCode(StringBuilder sb, bool isGeneratingSecondaryView)
        {
            if (!isGeneratingSecondaryView)
            {
                if (GetAttributes() != null && GetAttributes().ShouldGenerateOrderByUserControl() && !GetIK2BInstance().IsGeneratingResponsive)
                {
                    sb.AppendLine($"{CommonOrders.GetSELDAZOOrderByUserControlControlName()}.GridControlName = {GetAttributes().GridName}.InternalName");
                    sb.AppendLine($"&{CommonOrders.GetGridOrdersVariableName()} = new()");
                    int currentIndex = 0;
                    foreach (CommonAttribute col in GetAttributes().GetAttributes())
                    {
                        // Finds each column's ascending and descending option by attribute key; -1
                        // means no such option. Example: options [A asc, A desc, B asc] and
                        // columns A, C, B: A gets 0 and 1 with index 1, C is skipped, B gets 2 and
                        // -1 with index 2. The index counts only columns that have an order, not
                        // grid positions.
                        int ascendingIndex = GetOrders().GecyviLorptions()
                            .FindIndex(o => o.Attribute != null &&
                                            o.Attribute.Key == col.GetAttribute().Key &&
                                            o.Ascending);

                        int descendingIndex = GetOrders().GecyviLorptions()
                            .FindIndex(o => o.Attribute != null &&
                                            o.Attribute.Key == col.GetAttribute().Key &&
                                            !o.Ascending);

                        if (ascendingIndex != -1 || descendingIndex != -1)
                        {
                            currentIndex++;
                            sb.AppendLine($"&{CommonOrders.GetGridOrderVariableName()} = new()");
                            sb.AppendLine($"&{CommonOrders.GetGridOrderVariableName()}.AscendingOrder = {ascendingIndex}");
                            sb.AppendLine($"&{CommonOrders.GetGridOrderVariableName()}.DescendingOrder = {descendingIndex}");
                            sb.AppendLine($"&{CommonOrders.GetGridOrderVariableName()}.GridColumnIndex = {currentIndex}");
                            sb.AppendLine($"&{CommonOrders.GetGridOrdersVariableName()}.Add(&{CommonOrders.GetGridOrderVariableName()})");
                        }
                    }
                }

                if (ShouldGenerateOrderByUI())
                {
                    // With the settings panel the combo lives there, so the settings copy of the
                    // order is filled; otherwise the grid's own order variable is.
                    string orderByVariableName = "OrderedBy";
                    if (ShouldGenerateGridSettings())
                    {
                        orderByVariableName = "GridSettingsOrderedBy";
                    }

                    //Fill combo with the different options
                    CommonOrders orders = GetOrders();

                    // The combo is cleared first so items are not repeated when the Start event
                    // runs again.
                    sb.AppendLine("&" + orderByVariableName + ".Clear()");

                    List<OrderOption> options = orders.GecyviLorptions();
                    for (int i = 0; i < options.Count; i++)
                    {
                        // The item values are the positions in GecyviLorptions, so OrderedBy holds
                        // the index of the chosen option.
                        sb.AppendLine($"&{orderByVariableName}.AddItem({i}, {options[i].DescriptionExpression})");
                    }
                }

                m_element.AppendGridExtensionsInitializationCode(sb);

                // The row detail helper receives the attributes through the row detail container
                // interface.
                IRowDetailWebComponentContainer attributes = GetAttributes();
                if (attributes != null)
                {
                    RowDetailWebComponentHelper.AppendRowDetailUCInitialization(attributes, sb);
                }
            }

            // Same layout-content test as in the Load code: primary-grid layout or a secondary
            // view.
            if ((GetLayoutContent() != null && GetLayoutContent().IsPrimaryGrid()) || isGeneratingSecondaryView)
            {
                GetLayoutContent().AppendLayoutStandardEventCode(sb, "Start");
            }
        }

        public void AppendForceRefresh(StringBuilder sb)
        {
            sb.AppendLine(GetGridName() + ".Refresh()");
        }

        #region GridSettings form generation code

        LayoutObject GetGridSettingsLayout()
        {
            // Resolves the settings layout referenced by the element's layout object through the
            // layout cache, by its entity key and the instance's model.
            return LayoutObjectCache.GetLayoutObject(m_element.GetLayoutObject().GridSettingsLayout?.EntityKey,m_element.GetInstance().Model);
        }

        public string GridSettingsAbstractFormCode()
        {
            if (ShouldGenerateGridSettings())
            {
                // Returns null rather than an empty form when grid settings are not generated.
                return  GridSettingsHelper.GenerateGridSettingsWebForm(this);
            }
            else
            {
                return null;
            }
        }

        IEnumerable<ICustomizableColumn> GetRuntimeColumnSelectionColumns()
        {
            // Runtime column selection columns are offered to the settings panel only when the
            // attributes allow selection at run time; otherwise an empty list.
            if (GetAttributes() != null && GetAttributes().GetEffectiveAllowRunTimeColumnSelection())
            {
                return GetAttributes().GetRuntimeColumnSelectionColumns();
            }
            else
            {
                return Enumerable.Empty<ICustomizableColumn>();
            }
        }
        #endregion

        #region Generation of the grid as it appears in the abstract layout

        /// <summary>
        /// The page caption textblock uses the theme's page count class and is empty without
        /// paging, so callers can always concatenate it.
        /// </summary>
        public string ToAbstractLayoutPagingCaption()
        {
            if (ShouldGeneratePaging(false))
            {
                IGridObjectTheme theme = GetIGridObjectTheme();
                return WebLayoutHelper.TextBlock("SELDAZOPageCount", theme.PageCount, "SELDAZOPageCount");
            }

            return String.Empty;
        }

        /// <summary>
        /// First and Previous buttons in one row of a table; unlike the HTML version it does not
        /// check for paging.
        /// </summary>
        public string ToAbstractLayoutPagingLeft()
        {
            IGridObjectTheme theme = GetIGridObjectTheme();

            StringBuilder sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginTable("SELDAZOTablePagingLeftContainer", theme.TablePagingLeft));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(this.GetPagingButton("First").ToAbstractLayout());
            sb.Append(this.GetPagingButton("Previous").ToAbstractLayout());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndResponsiveTable());

            return sb.ToString();
        }

        public string ToAbstractLayoutPagingRight()
        {
            IGridObjectTheme theme = GetIGridObjectTheme();

            StringBuilder sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginTable("SELDAZOTablePagingRightContainer", theme.TablePagingLeft));
            sb.Append(WebLayoutHelper.BeginTableRow());
            // Last is included only with a page count, since GetPagingButton throws for Last
            // otherwise.
            sb.Append(this.GetPagingButton("Next").ToAbstractLayout());
            if (GetDisplayPageCount())
            {
                sb.Append(this.GetPagingButton("Last").ToAbstractLayout());
            }
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndResponsiveTable());
            return sb.ToString();
        }

        /// <summary>
        /// Classic paging layout: left buttons, page caption and right buttons in three cells of
        /// the paging container.
        /// </summary>
        public string ToAbstractLayoutPaginationWithoutBar()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginTable("LanviRaPagingContainerTable", "LanviRaTable_FloatRight"));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(this.ToAbstractLayoutPagingLeft());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(this.ToAbstractLayoutPagingCaption());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(this.ToAbstractLayoutPagingRight());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            return sb.ToString();
        }

        /// <summary>
        /// A paging user control is used when the settings name one and it resolves to a user
        /// control in the model; otherwise the bar is built from textblocks.
        /// </summary>
        public string ToAbstractLayoutPaginationBar()
        {
            //For Modern GeneXus, should return just UserControl defined in the grid control.
            var pagingBar = SELDAZOGeneralSettings.Get(GetModel()).PagingBarUserControl;
            Artech.Genexus.Common.Objects.UserControl uc = pagingBar?.GetKBObject(GetModel()) as Artech.Genexus.Common.Objects.UserControl;
            if (uc != null)
            {
                return GetAbstractLayoutForPaginationBarInUC(uc);
            }
            else
            {
                return GetAbstractLayoutForPaginationBarInWebForm();
            }
        }

        private string GetAbstractLayoutForPaginationBarInUC(Artech.Genexus.Common.Objects.UserControl pagingBar)
        {
            // The control is named like the paging container, so the runtime events and properties
            // addressed to that name reach the user control.
            return WebLayoutHelper.UserControl(GetModel(), Constants.PagingContainerTable, pagingBar.QualifiedNameString);
        }
        /// <summary>
        /// Builds the bar from textblocks in display order: previous button, "1", "...", previous
        /// page, current page, next page, "...", last page (only with a page count) and next
        /// button. The "#" captions are placeholders that the caption update code replaces on each
        /// refresh, and each clickable item raises the matching Do event.
        /// </summary>
        private string GetAbstractLayoutForPaginationBarInWebForm()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginSection(Constants.PagingContainerTable, "LanviRaTable_PaginationContainer"));
            sb.Append(WebLayoutHelper.BeginSectionItem());

            Dictionary<string, object> properties = new Dictionary<string, object>() { { "Event", "'DoPrevious'" } };
            sb.Append(WebLayoutHelper.TextBlock(Constants.PreviousPageButtonTextBlock, "LanviRaTextBlock_PaginationNormal", String.Empty, properties));
            sb.Append(WebLayoutHelper.EndSectionItem());

            sb.Append(WebLayoutHelper.BeginSectionItem());
            properties = new Dictionary<string, object>() { { "Event", "'DoFirst'" }, };
            sb.Append(WebLayoutHelper.TextBlock(Constants.FirstPageTextBlock, "LanviRaTextBlock_PaginationNormal", "1", properties));
            sb.Append(WebLayoutHelper.EndSectionItem());

            sb.Append(WebLayoutHelper.BeginSectionItem());
            properties = new Dictionary<string, object>();
            sb.Append(WebLayoutHelper.TextBlock(Constants.SpacingLeftTextBlock, "LanviRaTextBlock_PaginationDisabled", "...", properties));
            sb.Append(WebLayoutHelper.EndSectionItem());

            sb.Append(WebLayoutHelper.BeginSectionItem());
            properties = new Dictionary<string, object>() { { "Event", "'DoPrevious'" }, };
            sb.Append(WebLayoutHelper.TextBlock(Constants.PreviousPageTextBlock, "LanviRaTextBlock_PaginationNormal", "#", properties));
            sb.Append(WebLayoutHelper.EndSectionItem());

            sb.Append(WebLayoutHelper.BeginSectionItem());
            properties = new Dictionary<string, object>();
            sb.Append(WebLayoutHelper.TextBlock(Constants.CurrentPageTextBlock, "LanviRaTextBlock_PaginationCurrent", "#", properties));
            sb.Append(WebLayoutHelper.EndSectionItem());

            sb.Append(WebLayoutHelper.BeginSectionItem());
            properties = new Dictionary<string, object>() { { "Event", "'DoNext'" }, };
            sb.Append(WebLayoutHelper.TextBlock(Constants.NextPageTextBlock, "LanviRaTextBlock_PaginationNormal", "#", properties));
            sb.Append(WebLayoutHelper.EndSectionItem());

            sb.Append(WebLayoutHelper.BeginSectionItem());
            properties = new Dictionary<string, object>();
            sb.Append(WebLayoutHelper.TextBlock(Constants.SpacingRightTextBlock, "LanviRaTextBlock_PaginationDisabled", "...", properties));
            sb.Append(WebLayoutHelper.EndSectionItem());

            if (GetDisplayPageCount())
            {
                sb.Append(WebLayoutHelper.BeginSectionItem());
                properties = new Dictionary<string, object>() { { "Event", "'DoLast'" }, };
                sb.Append(WebLayoutHelper.TextBlock(Constants.LastPageTextBlock, "LanviRaTextBlock_PaginationNormal", "1", properties));
                sb.Append(WebLayoutHelper.EndSectionItem());
            }

            sb.Append(WebLayoutHelper.BeginSectionItem());
            properties = new Dictionary<string, object>() { { "Event", "'DoNext'" }, };
            sb.Append(WebLayoutHelper.TextBlock(Constants.NextPageButtonTextBlock, "LanviRaTextBlock_PaginationNormal", String.Empty, properties));
            sb.Append(WebLayoutHelper.EndSectionItem());
            sb.Append(WebLayoutHelper.EndSection());
            return sb.ToString();
        }

        #endregion

        #region Abstract Layout Helper Methods

        /// <summary>
        /// Without attributes the grid is treated as fixed width.
        /// </summary>
        internal HorizontalScrollEnum GetHorizontalScroll()
        {
            if (m_element.GetAttributes() != null)
            {
                return m_element.GetAttributes().GetHorizontalScroll();
            }
            return HorizontalScrollEnum.FixedWidth;
        }

        internal string GetGridTheme()
        {
            // "Table" is the fallback grid section class when there are no attributes.
            String theme = "Table";
            if (m_element.GetAttributes() != null)
            {
                theme = m_element.GetAttributes().GetIGridTheme().GridSection;
            }
            return theme;
        }

        internal void AppendGridSelectionUIUpdate(StringBuilder sb)
        {
            if (GetIK2BInstance().IsGeneratingResponsive)
            {
                // In responsive generation the container's classes are updated to reflect whether
                // any row is selected, using the all-selected-rows collection.
                GridContainerClassesHelper.AppendIsSelectingInRuntime(sb, "AllSelectedRows", Constants.ClassCollectionVarName);
            }

        }
       
        internal void AppendItemUIUpdateAfterSelectionUpdate(StringBuilder sb)
        {
            if (GetIK2BInstance().IsGeneratingResponsive)
            {
                var layoutContent = GetLayoutContent();
                if (layoutContent != null && layoutContent.IsPrimaryGrid())
                {
                    // Builds the class expression for the free-style item root. Example with root
                    // classes X and Y: selected gives "StyleClass:X + !\" \" + StyleClass:Y" plus
                    // the selectable and selected item classes, unselected gives the same without
                    // the selected class.
                    var itemClasses = layoutContent.GetFreeStyleGridItemRootClasses();
                    sb.AppendLine("If &Selected");
                    sb.AppendLine($"{layoutContent.GetFreeStyleGridItemRootControlName()}.Class = {String.Join(" + !\" \" + ", itemClasses.Append("LanviRa_SelectableItem").Append("LanviRa_SelectedItem").Select(c => "StyleClass:" + c))}");
                    sb.AppendLine("Else");
                    sb.AppendLine($"{layoutContent.GetFreeStyleGridItemRootControlName()}.Class = {String.Join(" + !\" \" + ", itemClasses.Append("LanviRa_SelectableItem").Select(c => "StyleClass:" + c))}");
                    sb.AppendLine("EndIf");
                }
            }
        }


        public void FormHiddenBottomItems(StringBuilder sb)
        {
            // The paging variables must be on the form to keep their values between events; only
            // the main grid gets them.
            if (ShouldGeneratePaging(false))
            {
                // Used in main view Grid. Definied for modal and in-page
                sb.Append(WebForm.Variable(CommonGridGenerationHelper.Constants.CurrentPageVariable));
                sb.Append(WebForm.Variable(CommonGridGenerationHelper.Constants.MaxPages));
            }
        }

        /// <summary>
        /// Uses WebForm methods to return the current page caption ("1 of 10")
        /// </summary>
        public string ToHtmlPagingCaption()
        {
            // ---------------------------
            // SELDAZOPageCount
            // ---------------------------
            if (ShouldGeneratePaging(false))
            {
                // Same caption as the abstract layout version, as web form markup, and empty
                // without paging.
                IGridObjectTheme theme = GetIGridObjectTheme();
                return WebForm.TextBlock(CommonGridGenerationHelper.Constants.SELDAZOPageCount,
                                         theme.PageCount,
                                         CommonGridGenerationHelper.Constants.SELDAZOPageCount);
            }

            return string.Empty;
        }

        public string ToHtmlPagingLeft()
        {
            // HTML version of the left buttons; returns an empty string without paging.
            if (ShouldGeneratePaging(false))
            {
                IGridObjectTheme theme = GetIGridObjectTheme();
                StringBuilder sb = new StringBuilder();
                sb.Append(WebForm.BeginTable("SELDAZOTablePagingLeftContainer", theme.TablePagingLeft, 0, 0));
                sb.Append("<TR><TD>");
                sb.Append(this.GetPagingButton("First").ToHtml());
                sb.Append(this.GetPagingButton("Previous").ToHtml());
                sb.Append("</TD></TR>");
                sb.Append(WebForm.EndTable());
                return sb.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        public string ToHtmlPagingRight()
        {
            if (ShouldGeneratePaging(false))
            {
                StringBuilder sb = new StringBuilder();
                IGridObjectTheme theme = GetIGridObjectTheme();
                // The right table uses the theme's right paging class, and Last is added only with
                // a page count.
                sb.Append(WebForm.BeginTable("SELDAZOTablePagingRightContainer", theme.TablePagingRight, 0, 0));
                sb.Append("<TR><TD>");
                sb.Append(this.GetPagingButton("Next").ToHtml());
                if (GetDisplayPageCount())
                {
                    sb.Append(this.GetPagingButton("Last").ToHtml());
                }
                sb.Append("</TD></TR>");
                sb.Append(WebForm.EndTable());
                return sb.ToString();
            }
            return string.Empty;
        }


        #endregion

        #region Persistence

        /// <summary>
        /// Generates the load and save GridState subroutines
        /// </summary>

        public void AppendSaveGridStateSubroutine(StringBuilder sb)
        {
            // Loads the stored state first and then overwrites the current page, order and filter
            // values, so fields not written here keep their stored values. The filter values are
            // cleared before the filters append theirs, so filters removed since the last save do
            // not linger.
            sb.AppendLine("Sub 'SaveGridState'");
            sb.AppendLine(Artech.Genexus.Common.Helpers.Variables.VariableName(Constants.GridStatePartKey) + " = " + m_element.GetGridStateKey());
            sb.AppendLine("SELDAZOLoadGridState.Call(&PgmName, " + Artech.Genexus.Common.Helpers.Variables.VariableName(Constants.GridStatePartKey) + " , &" + Constants.GridStateVariable + ")");
            if (ShouldGeneratePaging(false))
            {
                sb.AppendLine($"&{Constants.GridStateVariable}.CurrentPage = &{Constants.CurrentPageVariable}");
            }
            if (GetOrders() != null && GetOrders().NeedsChoice)
            {
                sb.AppendLine($"&{Constants.GridStateVariable}.OrderedBy = &OrderedBy");
            }
            sb.AppendLine($"&{Constants.GridStateVariable}.FilterValues.Clear()");
            GetFilters()?.AppendSaveFiltersStateCode(sb);
            sb.AppendLine("SELDAZOSaveGridState.Call(&PgmName, " +
                                        Artech.Genexus.Common.Helpers.Variables.VariableName(Constants.GridStatePartKey) + ", &" + Constants.GridStateVariable + ")");

            sb.AppendLine("EndSub");
        }
        /// <summary>
        /// Restores state at start. Advanced filters are initialised, the stored state is read, and
        /// the order is copied to every order variable in use. Filter values are then loaded and
        /// advanced filters updated, and the page is restored last.
        /// </summary>
        public void AppendLoadGridStateSubroutine(StringBuilder sb)
        {
            sb.AppendLine("Sub 'LoadGridState'");

            ((IGridSettingsCaller)this).AppendAdvancedFiltersInitialization(sb);
            
            sb.AppendLine($"{Artech.Genexus.Common.Helpers.Variables.VariableName(Constants.GridStatePartKey)} = {m_element.GetGridStateKey()}");
            sb.AppendLine($"SELDAZOLoadGridState.Call(&PgmName, {Artech.Genexus.Common.Helpers.Variables.VariableName(Constants.GridStatePartKey)}, &{Constants.GridStateVariable})");
            if (GetOrders() != null && GetOrders().NeedsChoice)
            {
                sb.AppendLine($"&OrderedBy = &{Constants.GridStateVariable}.OrderedBy");
                if (ShouldGenerateOrderByUI() && ShouldGenerateGridSettings())
                {
                    sb.AppendLine($"&GridSettingsOrderedBy = &{Constants.GridStateVariable}.OrderedBy");
                }

                if (GetAttributes() != null && GetAttributes().ShouldGenerateOrderByUserControl())
                {
                    sb.AppendLine($"&UC_OrderedBy = &{Constants.GridStateVariable}.OrderedBy");
                }
            }

            GetFilters()?.AppendLoadFilterStateCode(sb);

            ((IGridSettingsCaller)this).AppendAdvancedFiltersUpdateCode(sb);

            // A stored page is used only when the count is shown and the page lies between 1 and
            // the current count. Example: stored page 4 with 3 pages left after new data is
            // ignored, and the grid stays on its current page.
            if (ShouldGeneratePaging(false) && GetDisplayPageCount())
            {
                AppendGetMaxPagesLoadCode(sb);

                sb.AppendLine($"If &{Constants.GridStateVariable}.CurrentPage > 0 and &{Constants.GridStateVariable}.CurrentPage <= &{Constants.MaxPages}");
                sb.AppendLine($"&{Constants.CurrentPageVariable} = &{Constants.GridStateVariable}.CurrentPage");
                if (!m_element.ShouldGenerateGridWithoutBaseTable())
                {
                    sb.AppendLine($"{GetGridName()}.GoToPage(&{Constants.CurrentPageVariable})");
                }

                sb.AppendLine("EndIf");
            }


            sb.AppendLine("EndSub");
        }

        #endregion

        public bool GridContainsPillsInColumns()
        {
            return GetAttributes().ContainsPillsInColumns();
        }

        /// <summary>
        /// Attributes take precedence over layout content; with neither, the name is null.
        /// </summary>
        public string GetContainerTableName()
        {
            if (GetAttributes() != null)
            {
                return GetAttributes().GetContainerControlName();
            }

            if (GetLayoutContent() != null)
            {
                return GetLayoutContent().GetContainerControlName();
            }

            return null;
        }

        public bool ShouldGenerateMultirow()
        {
            var actions = GetActions();
            // Any multiple or single row selection counts as multirow, which adds selection
            // variables and row classes.
            return actions != null && (actions.HasRowSelection("Multiple") || actions.HasRowSelection("Single"));
        }

        public IEnumerable<IGenericGridItem> GetGridItems()
        {            
            if (GetAttributes() != null)
            {
                // Attributes take precedence; with layout content only its variables are
                // considered, and only items that are generic grid items are kept.
                return GetAttributes().IItems.Where(a => a is IGenericGridItem).Cast<IGenericGridItem>();
            }
            else if (GetLayoutContent() != null)
            { 
                return GetLayoutContent().GetLayoutVariables().Where(a => a is IGenericGridItem).Cast<IGenericGridItem>();
            }
            else
            {
                return Enumerable.Empty<IGenericGridItem>();
            }
        }

        KBModel GetModel()
        {            
            return m_element.GetModel();
        }

        public bool ShouldGenerateOrderByLogic()
        {
            return GetOrders() != null && GetOrders().NeedsChoice;
        }

        public IEnumerable<BaseItemElement> FieldColumns
        {
            get
            {
                // Lazily yields the attribute and variable items of the grid, skipping any other
                // kind; it needs attributes to be present when enumerated.
                foreach (IK2BInstanceElement item in GetAttributes().IItems)
                {
                    CommonAttribute att = item as CommonAttribute;
                    if (att != null)
                    {
                        yield return att;
                    }
                    else
                    {
                        CommonVariable var = item as CommonVariable;
                        if (var != null)
                        {
                            yield return var;
                        }
                    }
                }
            }
        }

        public bool ShouldGenerateOrderByUI()
        {
            var settings = SELDAZOGeneralSettings.Get(GetIK2BInstance().Model);

            bool isOrderUIVisible = false;
            var orders = GetOrders();
            // The order UI is considered only when a choice of orders exists. It is shown when:
            // the grid has no attributes to sort by, the setting asks for it anyway, there are
            // compound orders, or an order attribute lies on a hidden column while more than one
            // order attribute matches a column. Because && binds tighter than ||, the last two
            // form one condition.
            if (orders != null && orders.NeedsChoice)
            {
                //We will not generate the OrderBy combo only if all order criterias are included in the grid and not...
                bool hasndlesOrderSelection = HandlesOrderSelectionInGrid();

                //...we want to show it anyway...
                bool showOrderByWhenOnlySimpleOrders = settings.GetPropertyValue<bool>("ShowOrderByWhenOnlySimpleOrders");

                //...or we have compound orders
                bool hasCompoundOrders = orders.ContainsCompoundOrders();

                //... or there are defined order combos...
                bool hasOrderAttributeOutsideTheGrid = orders.GecyviLorptions().Any(ov =>
                                                                            ov.Attribute != null && FieldColumns.Any(gi =>
                                                                                !gi.GetVisible() && gi.BasedOnAttDom?.Key == ov.Attribute.Key));

                //...and they're more than one...
                bool moreThanOneAttributeDefined = orders.GecyviLorptions().Count(ov => ov.Attribute != null && FieldColumns.Any(gi => gi.BasedOnAttDom?.Key == ov.Attribute.Key)) > 1;

                //...then generate the UI for order selection as combo
                isOrderUIVisible = !hasndlesOrderSelection || showOrderByWhenOnlySimpleOrders || hasCompoundOrders || hasOrderAttributeOutsideTheGrid && moreThanOneAttributeDefined;
            }
            return isOrderUIVisible;
        }

        public bool ShouldSetGridContainerClassesInRuntime(bool isGeneratingSecondaryView)
        {
            // Runtime container classes are used only in responsive generation for the primary
            // grid, and only when row selection exists or column titles freeze at start.
            return GetIK2BInstance().IsGeneratingResponsive && (!isGeneratingSecondaryView && ((ShouldGenerateMultirow() || GetEffectiveFreezeColumnTitles() == FreezeColumnTitlesEnum.Freezeatstart)));

        }
        public bool ShouldGenerateGridSettings()
        {
            // Grid settings need responsive generation and the element's generate flag; most
            // settings features chain off this test.
            return GetIK2BInstance().IsGeneratingResponsive && m_element.GetGenerateGridSettings();
        }

        public CommonAttributes GetAttributes()
        {
            return m_element.GetAttributes();
        }

        public string GetGridName()
        {
            // Fixed grid name; every generated reference such as "Grid.Rows" and the suffixes of
            // generated subroutines depend on it.
            return "Grid";
        }

        string GetPagingMode(bool isSecondaryGrid)
        {
            // Primary grids use the attributes' paging mode, secondary views and attribute-less
            // grids the layout content's, and with neither the mode is "OnePageAtATime".
            if (GetAttributes() != null && !isSecondaryGrid)
            {
                return GetAttributes().GetPagingMode();
            }
            else if (GetLayoutContent() != null)
            {
                return GetLayoutContent().GetPagingMode();
            }
            else
            {
                return "OnePageAtATime";
            }
            
        }
        
        int GetPageSize(bool isSecondaryGrid)
        {
            // Same precedence as the paging mode, but with neither attributes nor layout content
            // it throws NotImplementedException. Code that calls ShouldGeneratePaging in that case
            // throws too unless GeneXus paging is enabled.
            if (GetAttributes() != null && ! isSecondaryGrid)
            { 
                return GetAttributes().GetPageSize();
            }
            else if (GetLayoutContent() != null)
            { 
                return GetLayoutContent().GetPageSize();
            }

            throw new NotImplementedException(LanviRa.Resources.Messages.PageSizeCannotBeFoundExceptionMessage);
        }

        string GetPageOptions()
        {
            // Page options always prefer attributes, even when the secondary flag would be set,
            // and throw when neither source exists.
            if (GetAttributes() != null)
            {
                return GetAttributes().GetPageOptions();
            }
            else if (GetLayoutContent() != null)
            {
                return GetLayoutContent().GetPageOptions();
            }
            throw new NotImplementedException(LanviRa.Resources.Messages.PageOptionsCannotBeFoundExceptionMessage);
        }

        CommonLayoutContent GetLayoutContent()
        {
            return m_element.GetLayoutContent();
        }

        public bool GetDisplayPageCount()
        {
            return m_element.GetDisplayPageCount();
        }

        public bool ShouldGenerateShowNoResultsLabel()
        {
            // The no-results table needs a label text and responsive generation.
            return !string.IsNullOrEmpty(m_element.GetNoResultsLabel()) &&
                    GetIK2BInstance().IsGeneratingResponsive;
        }

        public bool ShouldGenerateLoadCountVariable(bool isGeneratingSecondaryView)
        {
            // Example: paging without page count needs LoadCount for HasNextPage; paging with a
            // page count needs it only if check-all is generated.
            return (ShouldGeneratePaging(isGeneratingSecondaryView) && !m_element.GetDisplayPageCount()) ||
                        GenerateCheckAll();
        }

        public bool GenerateCheckAll()
        {
            CommonActions actions = m_element.GetActions();
            // New check-all logic needs attributes and actions, and the actions decide based on
            // the model and the paging mode.
            return GetAttributes() != null && actions != null && actions.ShouldGenerateNewCheckAll(m_element.GetModel(), GetAttributes().GetPagingMode());
        }

        public bool ShouldGeneratePaging(bool isGeneratingSecondaryView)
        {
            // Generated paging is off when GeneXus paging is used, when the page size is 0 (which
            // means no paging), or when infinite scrolling is set. The short-circuit matters: with
            // GeneXus paging on, GetPageSize is never called and so cannot throw.
            return !SELDAZOGeneralSettings.Get(m_element.GetModel()).GetPropertyValue<bool>("UseGenexusPaging") &&
                   GetPageSize(isGeneratingSecondaryView) != 0 &&
            GetPagingMode(isGeneratingSecondaryView) != "InfiniteScrolling";
        }

        public bool ShouldGenerateRowsPerPage()
        {
            // Rows per page needs the settings panel, non-empty page options and primary-grid
            // paging; the responsive check repeats what ShouldGenerateGridSettings already
            // requires.
            return ShouldGenerateGridSettings() && !string.IsNullOrEmpty(GetPageOptions())
                                                && GetIK2BInstance().IsGeneratingResponsive && ShouldGeneratePaging(false);
        }

        public FreezeColumnTitlesEnum GetEffectiveFreezeColumnTitles()
        {
            if (GetAttributes() != null)
            {
                // Attributes decide whether titles freeze; without them the data column default
                // applies.
                return GetAttributes().GetEffectiveFreezeColumnTitles();
            }
            else
            {
                return StandardGridDataColumn.DefaultFreezeColumnTitles;
            }
        }
        public bool ShouldGenerateGridViewPersistence()
        {
            // Saved views need the element's permission, the settings panel, and a settings layout
            // that supports views; the layout check runs last, only when the first two hold.
            return m_element.GetAllowGridViewPersistence() 
                    && ShouldGenerateGridSettings() 
                    && GetGridSettingsLayout().GridSettingsSupportsGridViews;
        }

        IK2BInstance GetIK2BInstance()
        {
            return m_element.GetInstance();
        }

        CommonActions GetActions()
        {
            return m_element.GetActions();
        }

        CommonFilter GetFilters()
        {
            return m_element.GetFilters();
        }

        CommonOrders GetOrders()
        {
            return m_element.GetOrders();
        }

        bool HandlesOrderSelectionInGrid()
        {
            // Orders can be chosen by clicking column titles only when the grid has attributes.
            return GetAttributes() != null;
        }

        public bool HasAutomaticRefresh()
        {
            return m_element.HasAutomaticRefresh();
        }

        bool GetHidePagingBarIfOnePage()
        {
            return m_element.GetHidePagingBarIfOnePage();
        }

        public string GetRowsPerPageVariableValues()
        {
            
                    // Passes the grid's page options to the static parser, so an invalid option
                    // list raises the same non-integer exception here.
                    return GetRowsPerPageVariableValues(GetPageOptions());
               

        }
        IGridObjectTheme GetIGridObjectTheme()
        {
            return m_element.GetIGridObjectTheme();
        }
        #endregion

        #endregion


        #region IGridSettingsCaller
        /// <summary>
        /// Read by GridSettingsHelper to build the settings form and events; each member maps to a
        /// predicate or name defined above, so the panel and the generated code use the same names
        /// and conditions.
        /// </summary>
        LayoutObject IGridSettingsCaller.GridSettingsLayout => GetGridSettingsLayout(); 

        IEnumerable<ICustomizableColumn> IGridSettingsCaller.ColumnsInfo => GetRuntimeColumnSelectionColumns();
        bool IGridSettingsCaller.IncludeOrderBy => ShouldGenerateOrderByUI();

        bool IGridSettingsCaller.IncludeRowsPerPage => ShouldGenerateRowsPerPage();

        /// <summary>
        /// The freeze titles control is offered only when titles freeze at start, which is the same
        /// condition used for runtime container classes.
        /// </summary>
        bool IGridSettingsCaller.IncludeFreezeColumnTitlesUI =>  GetEffectiveFreezeColumnTitles() == FreezeColumnTitlesEnum.Freezeatstart;  

        bool IGridSettingsCaller.IncludeSavedGridViews => ShouldGenerateGridViewPersistence();

        bool IGridSettingsCaller.HasSaveGridState => m_element.GetIGridSettings().SaveGridState;

        string IGridSettingsCaller.TitleText => SELDAZOGeneralSettings.Get(GetModel()).GetPropertyValue<string>("GridSettingsLabel");
        string IGridSettingsCaller.ContentOuterTableControlName => SELDAZOGridSettingsContentOuterTable;
        string IGridSettingsCaller.CustomizationContentTableControlName => GridSettingsTable_Content;

        string IGridSettingsCaller.GridSettingsGlobalTableControlName => Constants.GridSettingsContainerTable;

        string IGridSettingsCaller.SaveCustomizationControlName => "SELDAZOGridSettingsSave";

        string IGridSettingsCaller.CustomizationTableControlName => GridCustomizationContainer;
        string IGridSettingsCaller.OrderByContainerControlName => OrderByContainerControlName;

        string IGridSettingsCaller.RowsPerPageContainerControlName => RowsPerPageContainerControlName;

        string IGridSettingsCaller.FreezeGridColumnTitles => FreezeGridColumnTitlesContainerControlName;
        string IGridSettingsCaller.ToggleControlName => SELDAZOGridSettingsLabel;

        string IGridSettingsCaller.GridViewsSectionControlName => GridViewsSectionControlName;
        string IGridSettingsCaller.GridViewsSaveActionControlName => GridViewsSaveActionControlName;
        string IGridSettingsCaller.GridViewsDeleteActionControlName => GridViewsDeleteActionControlName;
        string IGridSettingsCaller.GridViewsGridControlName => GridViewsGridControlName;
        string IGridSettingsCaller.SavedGridViewNameTextblockControlName => GridViewNameTextblockControlName;
        string IGridSettingsCaller.NoViewsSectionControlName => NoGridViewsSectionControlName;

        string IGridSettingsCaller.GridControlName => GetGridName();
        /// <summary>
        /// The panel always binds the settings copy of the order, which the save event copies into
        /// OrderedBy.
        /// </summary>
        string IGridSettingsCaller.OrderByVariableName => "GridSettingsOrderedBy";

        string IGridSettingsCaller.RowsPerPageVariableName => Constants.GridSettingsRowsPerPageVariable;

        string IGridSettingsCaller.FreezeGridColumnTitleVariableName => Constants.FreezeColumnTitlesVariableName;

        string IGridSettingsCaller.SavedGridViewIdVariableName => SavedGridViewIdVariableName;
        string IGridSettingsCaller.SavedGridViewNameVariableName => SavedGridViewNameVariableName;
        string IGridSettingsCaller.SaveGridViewDraftNameVariableName => SaveGridViewDraftNameVariableName;
        string IGridSettingsCaller.GridViewVariableName=>SavedGridViewVariableName;


        string IGridSettingsCaller.ToggleSettingsEvent => ToggleGridSettingsTableEventName;
        /// <summary>
        /// Must match the event name emitted by GenerateSaveSettingsEvent.
        /// </summary>
        string IGridSettingsCaller.SaveSettingsEvent => $"'SaveGridSettings'";

        string IGridSettingsCaller.SaveGridViewEventName => SaveGridViewEventName;
        string IGridSettingsCaller.DeleteGridViewEventName => DeleteGridViewEventName;

        string IGridSettingsCaller.ApplyGridConfigurationSubroutineName => ApplyGridConfigurationSubroutineName;

        string IGridSettingsCaller.LoadGridStateSubroutineName => LoadGridStateSubroutineName;
        string IGridSettingsCaller.OrderByCaption => SELDAZOGeneralSettings.Get(GetModel()).GetPropertyValue<string>("OrderedBy");
        string IGridSettingsCaller.RowsPerPageCaption => SELDAZOGeneralSettings.Get(GetModel()).GetPropertyValue<string>("RowsPerPage");

        string IGridSettingsCaller.UnkownElementsPrefix => string.Empty;

        string IGridSettingsCaller.GridStateKey => m_element.GetGridStateKey();

        bool IGridSettingsCaller.HasAdvancedFilters()
        {
            // True when the filters expose advanced filters; with no filters the null-conditional
            // gives null and the answer is false.
            return GetFilters()?.GetAdvancedFilters()!=null;
        }

        void IGridSettingsCaller.AppendAdvancedFiltersInitialization(StringBuilder sb)
        {
            var filters = GetFilters()?.GetAdvancedFilters();
            if(filters != null)
            {
                // Emitted at the start of LoadGridState, before the stored state is read.
                sb.AppendLine(filters.GenerateAdvancedFiltersInitialization());
            }

        }

        void IGridSettingsCaller.AppendAdvancedFiltersUpdateCode(StringBuilder sb)
        {
            var filters = GetFilters()?.GetAdvancedFilters();
             if(filters == null)
            {
                return;
            }

            // Runs after the filter state is loaded, so advanced filters reflect the restored
            // values.
            filters.AppendAdvancedFiltersAfterFilterValueChangeCode(sb);
        }

        public bool ValidateGridSettings()
        {
            // The settings panel is worth generating if at least one of its sections has content:
            // saved views, rows per page, order selection, freeze titles at start, or runtime
            // column selection. Missing attributes count as no column selection.
            return ShouldGenerateGridViewPersistence() || ShouldGenerateRowsPerPage()||ShouldGenerateOrderByUI() ||
                GetEffectiveFreezeColumnTitles() == FreezeColumnTitlesEnum.Freezeatstart ||
                GetAttributes()?.GetEffectiveAllowRunTimeColumnSelection()==true;
        }
        #endregion
    }
}
