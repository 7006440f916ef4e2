/*
 * Generates the three pieces of a PDF list report for one grid element: the rules text, the
 * procedure source, and the print-block layout. Rules() writes the parm and Output_File lines.
 * Procedure() writes the source in a fixed order: an optional security If, initialization, title,
 * filters, a For Each loop that prints one row block per record plus continuation lines for
 * multiline columns, the footer, aggregation output and then subroutines. Layout() builds the
 * matching print blocks on a scratch procedure and returns its serialized layout. Both Procedure()
 * and Layout() read the same cached column list from GetRowElements() and take ids from one shared
 * counter, so variable names built from control ids agree between code and layout.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;

using Artech.Architecture.Common;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Kmw;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Layout;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Report;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers.Arg_Par;
using GarmeLin.SELDAZO.Common.Item;
using GarmeLin.GarroTix.Helpers.Parameters_Arguments.Arguments;
using GarmeLin.GarroTix.Helpers.Parameters_Arguments.Parameters;
using Artech.Packages.Patterns.WorkWithDevices.Objects;
using Artech.Udm.Framework;

using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using Artech.Architecture.BL.Framework.Services;
using Strings = LanviRa.Utils.Helpers.Strings;
using ItemHelper = GarmeLin.SELDAZO.Common.Helper.ItemHelper;

namespace GarmeLin.GarroTix
{

    /// <summary>
    /// One instance serves one grid element. It keeps per-instance state that is created once and
    /// then reused: the label and id counters, the cached column list, the report layout
    /// definition, and the scratch procedure.
    /// </summary>
    public class ReportObject : BaseReportObject
    {
        #region Constants
        /// <summary>
        /// Prefix of the description variable for an attribute column that is enumerated or
        /// boolean. For example, attribute Status becomes &amp;Grid_Status.
        /// </summary>
        private const string GridEnumeratedAttributeVariablePrefix = "&Grid_";
        /// <summary>
        /// Prefix for the same kind of description variable when the column is a variable. A
        /// variable named Status becomes &amp;Grid_VarStatus, which cannot clash with the attribute
        /// form.
        /// </summary>
        private const string GridEnumeratedVariableVariablePrefix = "&Grid_Var";
        /// <summary>
        /// Prefix of the variable that holds the current line of a multiline column. It is filled
        /// with GXGetMLi in the generated loop.
        /// </summary>
        private const string MultilineFieldPrefix = "&Multiline_";
        /// <summary>
        /// A single counter variable is used by both the multiline continuation loop and the
        /// aggregation loop. It is defined once when either feature is present.
        /// </summary>
        private const string CurrentMultilineRow = "&K2BT_CMR";
        /// <summary>
        /// Passed to AddVariable without an ampersand. The generated code refers to it as
        /// &amp;RowNo.
        /// </summary>
        private const string RowNumber = "RowNo";
        #endregion

        #region Constructor
        /// <summary>
        /// Counter for generated label names. The first name is K2BLabel0.
        /// </summary>
        int labelIndex = 0;
        /// <summary>
        /// Next control or print-block id. Every GetNextId call advances it, so ids depend on the
        /// order in which blocks and columns are built.
        /// </summary>
        int idIndex = 30;
        public const string LabelStartName = "K2BLabel";
        public ReportObject(IGridElement gridElement) : base(gridElement)
        {
        }
        #endregion

        #region Name generation
        /// <summary>
        /// Returns LabelStartName followed by the current counter value, then increments the
        /// counter. Successive calls give K2BLabel0, K2BLabel1, and so on.
        /// </summary>
        public string GetNextLabelName()
        {
            string result = string.Format("{0}{1}", LabelStartName, labelIndex);
            labelIndex++;
            return result;
        }

        /// <summary>
        /// Post-increment: the first call returns 30 and the next returns 31. Ids given to column
        /// attributes also name the multiline count variables.
        /// </summary>
        public int GetNextId()
        {
            return idIndex++;
        }
        #endregion

        /// <summary>
        /// Returns the template setting as it is, even when empty. GetUserActivityName is the
        /// variant that falls back to the grid's own list activity.
        /// </summary>
        public override string UserActivityType { get { return GridElement.Instance.Settings.Template.ReportUserActivityType; } }

        #region Generation
        /// <summary>
        /// The base-item overload accepts every item. The grid-item overload below adds the
        /// visibility and report-usage checks.
        /// </summary>
        protected override bool CanPutITypedItem(IBaseItem typedItem)
        {
            return true;
        }

        protected override bool CanPutITypedItem(IStandardGridItem gridItem)
        {
            // A grid item is put only when it is visible and flagged for the report. It must then
            // also pass the base-item check.
            return gridItem.GetVisible() && gridItem.IsUsedInReport && CanPutITypedItem((IBaseItem)gridItem);
        }

        /// <summary>
        /// Stops at the first item that can be put. An element with no items returns false.
        /// </summary>
        protected override bool CanPutAnyITypedItem(AttributesInFormSectionElement attributesElement)
        {
            foreach (IElementRelativePositionItem item in attributesElement.GetIItems())
                if (CanPutITypedItem(item)) return true;
            return false;
        }

        public override string GeneratedObjectName
        {
            get { return GridElement.GeneratedReportObjectName; }
        }

        public override Jalnora.SELDAZO.Common.BaseArguments ArgumentsHelper
        {
            // A new arguments object is built on every access from the grid's parameters, filter
            // and orders, so it reflects their current state.
            get
            {
                return new BaseReportObjectArguments(GridElement.ParametersHelper, GridElement.Filter, GridElement.Orders);
            }
        }

        /// <summary>
        /// Like ArgumentsHelper, this builds a new parameters object each time it is read.
        /// </summary>
        public override BaseParameters ParametersHelper{ get { return new BaseReportObjectParameters(GridElement.ParametersHelper, GridElement.Filter, GridElement.Orders); } }

        /// <summary>
        /// Returns an empty string when the report action is not generated. Otherwise it returns an
        /// optional parm line plus the output line. For example, an object named CustReport gives
        /// Output_File("CustReport_rpt", "PDF");.
        /// </summary>
        public string Rules()
        {
            StringBuilder result = new StringBuilder();
            if (ShouldBeGenerated)
            {
                string parametersCode = ParametersHelper.GenerateParameters(true, "in: ");
                // The parm rule is emitted only when at least one parameter produced text. A
                // report with no parameters gets only the output line.
                if (parametersCode != string.Empty)
                    result.AppendLine(string.Format("parm({0});", parametersCode));
                result.AppendLine(string.Format("Output_File(\"{0}_rpt\", \"PDF\");", GeneratedObjectName));
            }
            return result.ToString();
        }

        /// <summary>
        /// Order matters here. The BeforeInitialization hook runs first, then the context load,
        /// then the user's start code, then the AfterInitialization hook. HeaderBlock is printed
        /// last, inside a Header/End section.
        /// </summary>
        private void AppendInicializationCode(StringBuilder result, GarroTixInstance esInstance)
        {
            ReportLayoutDefinition.CallUserDefinedSubroutine(result, "'BeforeInitialization'");
            esInstance.Settings.Context.AppendContextLoadCode(result);
            this.AppendUserStartBeginCode(result);
            ReportLayoutDefinition.CallUserDefinedSubroutine(result, "'AfterInitialization'");
            result.AppendLine("Header");
            PrintPrintBlockIfInLayout(result, "HeaderBlock");
            result.AppendLine("End");
        }

        /// <summary>
        /// Builds the authorization call as a single expression. The entity security name, the
        /// related transaction name and the activity name are embedded as quoted literals, and
        /// &amp;PgmName is passed through unchanged.
        /// </summary>
        public static string GetReportSecurityCallCode(IGridElement iGridElement)
        {
            return "K2BIsAuthorizedActivityName(!\"" + iGridElement.EntitySecurityName + "\", !\"" + iGridElement.RelatedTransactionName + "\", K2BStandardActivityType.List, !\"" + ReportObject.GetUserActivityName(iGridElement) + "\", &PgmName)";
        }

        public static string GetUserActivityName(IGridElement gridElement)
        {
            string customActivityName = gridElement.Instance.Settings.Template.ReportUserActivityType;
            // Falls back to the grid's UserActivityList when the template setting is null, empty
            // or whitespace.
            return String.IsNullOrWhiteSpace(customActivityName) ? gridElement.UserActivityList : customActivityName;
        }

        /// <summary>
        /// Opens an If that is closed only by the EndIf which Procedure() appends after the footer.
        /// The NotAuthorizedBlock prints in the unauthorized branch, and everything after the Else
        /// runs only when authorization succeeds.
        /// </summary>
        private void AppendSecurityCode(StringBuilder result)
        {
            result.AppendLine("If not (" + GetReportSecurityCallCode(this.IGridElement) + ")");

            PrintPrintBlockIfInLayout(result, "NotAuthorizedBlock");

            result.AppendLine("Else");
        }

        private void AppendPrintFiltersCode(StringBuilder result)
        {
            // ReportFilters dereferences the filter element, so the whole filter section must be
            // skipped when the grid has none.
            if (this.IGridElement.Filter != null)
            {
                PrintPrintBlockIfInLayout(result, "BeforeFiltersBlock");
                this.AppendPrintDetailedFiltersCode(result);
                PrintPrintBlockIfInLayout(result, "AfterFiltersBlock");
            }
        }

        /// <summary>
        /// Used when the print block is both looked up and printed under the same name.
        /// </summary>
        private void PrintPrintBlockIfInLayout(StringBuilder result, string printBlockId)
        {
            PrintPrintBlockIfInLayout(result, printBlockId, printBlockId);
        }

        /// <summary>
        /// The id and the printed name differ only for filter rows: one FilterBlock definition is
        /// printed as FilterBlock1, FilterBlock2, and so on. When the layout lacks the block, a
        /// comment line is emitted instead of a Print statement.
        /// </summary>
        private void PrintPrintBlockIfInLayout(StringBuilder result, string printBlockId, string printBlockName)
        {
            if (ReportLayoutDefinition.GetPrintBlockDefinition(printBlockId) != null)
                result.AppendLine("Print " + printBlockName);
            else
                result.AppendLine("// Report layout does not have a printblock named '" + printBlockId + "'.");
        }

        /// <summary>
        /// Writes each filter's display value and groups the filters into rows of
        /// FilterColumnsByRow. Each row is printed only when at least one of its filters has a
        /// value. For example, 5 filters at 2 per row print FilterBlock1 (filters 1–2),
        /// FilterBlock2 (3–4) and FilterBlock3 (5), the same numbering CreateFiltersPrintBlocks
        /// uses. FilterColumnsByRow must be positive.
        /// </summary>
        private void AppendPrintDetailedFiltersCode(StringBuilder result)
        {
            SELDAZOGeneralSettings k2BSettings = SELDAZOGeneralSettings.Get(Model);
            int columnsFiltersByRow = GridElement.Modes.FilterColumnsByRow;
            // i is the 1-based number of the next filter row block. j counts the filters already
            // placed in the current row.
            int i = 1;
            int j = 0;

            List<string> conditions = new List<string>();

            foreach (FilterAttributeElement filter in ReportFilters)
            {
                j++;

                // Checkbox filter: the display variable always shows the configured checked text,
                // and the row condition tests the base item.
                if (this.IsBooleanCheckBox(filter))
                {
                    conditions.Add("not null(" + filter.GetBaseItemName() + ")");
                    result.AppendLine(FilterEnumeratedVariablePrefix + filter.Name + " = \"" + k2BSettings.GetPropertyValue<string>("CheckBoxCheckedDescription") + "\"");
                }
                else if (filter.IsCollection || filter.GetFilterType() == FilterType.MultipleSelection)
                {
                    ExportSpreadSheet.GenerateReportMultipleFilterVariableInicializationCode(result, filter);
                    conditions.Add("&" + filter.MultipleFilterSelectedItemsCollectionVariable + ".Count > 0");
                    ExportSpreadSheet.GenerateReportMultipleFilterVariableValueToShowCode(result, filter);
                }
                else if (filter.GetFilterType() == FilterType.DateRange || filter.GetFilterType() == FilterType.NumericRange)
                {
                    // Range filters count as set when either bound is set. The display variable
                    // becomes the from value, the configured separator surrounded by spaces, and
                    // the to value.
                    conditions.Add("not null(&" + filter.GetRangeFromVariableName() + ") or not null(&" + filter.GetRangeToVariableName() + ")");
                    result.AppendLine("&" + filter.GetDateRangeReportValueVariableName() + " = &" + filter.GetRangeFromVariableName() + ".ToString() + \" " + k2BSettings.GetPropertyValue<string>("DateRangeSeparatorText") + " \" + &" + filter.GetRangeToVariableName() + ".ToString()");
                }
                else if (ItemHelper.IsDynamicControlInfoWithDescription(filter) || filter.FilterHasControlInfoValues())
                {
                    conditions.Add("not null(" + filter.GetBaseItemName() + ")");
                    // Filters whose control info carries descriptions get their display text from
                    // GetFilterDescriptionValue.
                    GetFilterDescriptionValue(filter, result);
                }
                else if (EDBTypeHelper.IsBasedOnEnumeratedDomain(filter.BasedOn))
                {
                    conditions.Add("not null(" + filter.GetBaseItemName() + ")");
                    // Enumerated domains show the enumeration description of the current filter
                    // value.
                    result.AppendLine(FilterEnumeratedVariablePrefix + filter.Name + " = " + filter.GetBaseItemName() + ".EnumerationDescription()");
                }
                else
                {
                    string trueDescription;
                    string falseDescription;
                    // Boolean combo boxes with values return their two descriptions through the
                    // out parameters.
                    if (IsComboBoxBooleanWithValues(filter, out trueDescription, out falseDescription))
                    {
                        conditions.Add("not null(" + filter.GetBaseItemName() + ")");
                        result.AppendLine(FilterEnumeratedVariablePrefix + filter.Name + " = \"" + trueDescription + "\"");
                    }
                    else
                    {
                        // Plain filters need no display variable; the layout binds the base item
                        // directly.
                        conditions.Add("not null(" + filter.GetBaseItemName() + ")");
                    }
                }

                // Closes a row after every FilterColumnsByRow filters. i++ is post-increment, so
                // the first row prints as FilterBlock1. j and the condition list then start again
                // for the next row.
                if (j % columnsFiltersByRow == 0)
                {
                    result.AppendLine("if " + string.Join(" or ", conditions));
                    PrintPrintBlockIfInLayout(result, "FilterBlock", "FilterBlock" + i++);
                    result.AppendLine("EndIf");

                    j = 0;
                    conditions = new List<string>();
                }
            }

            // Prints the last, partly filled row. i already holds its number because it was
            // advanced after the previous row.
            if (j > 0)
            {
                result.AppendLine("if " + string.Join(" or ", conditions));
                PrintPrintBlockIfInLayout(result, "FilterBlock", "FilterBlock" + i);
                result.AppendLine("EndIf");
            }
        }

        /// <summary>
        /// Emits the search-collection setup that must run before the loop: one for the generic
        /// filter, if included, and one per specific filter. It then emits the For Each header with
        /// its clauses in this order: base transaction, order, unique, data selector and context
        /// conditions.
        /// </summary>
        private void AppendGridForEachCode(StringBuilder result)
        {
            result.AppendLine();

            FilterElement filterContext = GridElement?.Filter;

            if (filterContext != null)
            {
                // The generic filter's collection is initialized only when the grid includes the
                // generic filter.
                if (GridElement.Filters.IncludeGenericFilter)
                    ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(result, this.IGridElement.Instance.Model, this.IGridElement?.Filters?.GenericFilterVariableName, this.IGridElement?.Filters?.GenericFilterConditionAttributes);

                foreach (IFilterAttribute filter in GridElement.Filter.GetAllFilters().Where(f => f.FilterType == FilterType.SpecificFilter))
                    ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(result, this.IGridElement.Instance.Model, filter.Name, filter.ConditionAttributes);
            }

            result.AppendLine();

            // With a base transaction, for example Customer, the header reads For Each Customer.
            // Otherwise a plain For Each is emitted.
            if (GridElement.Attributes.GetUseBaseTrn())
                result.AppendFormat("\r\nFor Each {0}", GridElement.Attributes.BaseTrn);
            else
                result.AppendFormat("\r\nFor Each");
            result.AppendLine();

            if (this.IGridElement.Orders != null)
                result.AppendLine(this.IGridElement.Orders.GenerateOrderExpressionForForEach());

            UniqueHelper.AppendUniqueClauseIfNecessary(result, this.IGridElement.Unique);

            if (GridElement.Attributes.FormDataSelector != null)
            {
                var gAtt = GridElement.Attributes;
                // The data selector's parameter values are joined with ", ". For example, values
                // &A and &B with selector DS give using DS(&A, &B).
                string dataSelectorListOfIdsValues = string.Join(", ", gAtt.DataSelectorParameterValues);
                result.AppendLine((string.Format("using {0}({1})", gAtt.FormDataSelector.QualifiedName, dataSelectorListOfIdsValues)));
            }

            ConditionsHelper.AppendConditionsInForEach(result, this.IGridElement.AllContextConditions);

            result.AppendLine();
        }

        /// <summary>
        /// Emits the loop body. It sets display variables for each fitted column, prints the row
        /// (alternating blocks when the layout has even rows), prints continuation lines for
        /// multiline columns, closes the loop, and finally prints aggregation results. The columns
        /// come from GetRowElements, so only the columns that fit the page get code.
        /// </summary>
        private void AppendPrintGridAttributesCode(StringBuilder result, IGridElement gridElement)
        {
            this.AppendGridForEachCode(result);
            AppendUserGridLoadBeginCode(result);
            // PutVariablesCode is evaluated twice; its text is emitted only when it is not empty.
            if (!string.IsNullOrEmpty(PutVariablesCode()))
            {
                result.AppendLine();
                result.AppendLine(PutVariablesCode());
            }
            result.AppendLine();

            // A Header section that prints RowTitlesBlock. Procedure() also prints RowTitlesBlock
            // once, just before this loop code.
            result.AppendLine("Header");
            result.AppendLine("Print RowTitlesBlock");
            result.AppendLine("End");

            ReportLayoutDefinition.CallUserDefinedSubroutine(result, "'BeforeGridRow'");

            foreach (ReportItem reportElement in GetRowElements())
            {
                // Boolean columns are converted to text with iif. Checkboxes use the two
                // configured checkbox texts, and combo boxes use the column's own true and false
                // descriptions. The result goes into the &Grid_ display variable bound in the
                // layout.
                if (reportElement.IsBooleanCheckBox)
                {
                    SELDAZOGeneralSettings k2BSettings = SELDAZOGeneralSettings.Get(gridElement.Instance.Model);
                    result.AppendLine(reportElement.Attribute.AttributeReference.Name + " = iif(" + reportElement.SourceFieldName + ", \"" + k2BSettings.GetPropertyValue<string>("CheckBoxCheckedDescription") + "\", \"" + k2BSettings.GetPropertyValue<string>("CheckBoxUnchedkedDescription") + "\")");
                }
                else if (reportElement.IsBooleanComboBox)
                {
                    result.AppendLine(reportElement.Attribute.AttributeReference.Name + " = iif(" + reportElement.SourceFieldName + ", \"" + reportElement.TrueDescription + "\", \"" + reportElement.FalseDescription + "\")");
                }

                if (IsEnumerated(reportElement.BasedOn))
                {
                    // Enumerated columns print the enumeration description of the source field
                    // instead of the raw value.
                    result.AppendLine(reportElement.Attribute.AttributeReference.Name + " = " + reportElement.SourceFieldName + ".EnumerationDescription()");
                }
                else if (reportElement.IsMultiLine)
                {
                    result.AppendLine(string.Format("{0} = GXMLines({1}, {2})", reportElement.MultilineCountField, reportElement.SourceFieldName, reportElement.WidthInCharacters));
                    result.AppendLine(string.Format("{0} = GXGetMLi({1}, 1, {2})", reportElement.Attribute.AttributeReference.Name, reportElement.SourceFieldName, reportElement.WidthInCharacters));
                }
            }
            this.AppendUserGridLoadEndCode(result);

            PrintPrintBlockIfInLayout(result, "BeforeRowValuesBlock");

            // &RowNo is reset to 0 before the loop and incremented per record. The first record
            // (1) prints RowValuesBlock and the second prints EvenRowValuesBlock.
            if (ReportLayoutDefinition.HasEvenRow)
            {
                result.AppendLine("&RowNo += 1");
                result.AppendLine("If mod(&RowNo,2) = 0");
                result.AppendLine("Print EvenRowValuesBlock");
                result.AppendLine("Else");
                result.AppendLine("Print RowValuesBlock");
                result.AppendLine("Endif");
            }
            else
                result.AppendLine("Print RowValuesBlock");

            var multiLineConditions = GetRowElements().Where(x => x.IsMultiLine).Select(x => "&K2BT_CMR <= " + x.MultilineCountField);
            if (multiLineConditions.Any())
            {
                result.AppendLine("&K2BT_CMR = 2");
                result.AppendLine("Do While " + String.Join(" OR ", multiLineConditions));

                foreach (ReportItem reportItem in GetRowElements().Where(x => x.IsMultiLine))
                {
                    result.AppendLine("If &K2BT_CMR <= " + reportItem.MultilineCountField);
                    result.AppendLine(string.Format("{0} = GXGetMLi({1}, {2}, {3})", reportItem.Attribute.AttributeReference.Name, reportItem.SourceFieldName, CurrentMultilineRow, reportItem.WidthInCharacters));
                    result.AppendLine("Else");
                    result.AppendLine(reportItem.Attribute.AttributeReference.Name + ".SetEmpty()");
                    result.AppendLine("EndIf");
                }

                // Continuation lines reuse the record's &RowNo, so they take the same even or odd
                // block style as the row they belong to.
                if (ReportLayoutDefinition.HasEvenRow)
                {
                    result.AppendLine("If mod(&RowNo,2) = 0");
                    result.AppendLine("Print EvenMultiLineBlock");
                    result.AppendLine("Else");
                    result.AppendLine("Print MultiLineBlock");
                    result.AppendLine("Endif");
                }
                else
                    result.AppendLine("Print MultiLineBlock");

                result.AppendLine("&K2BT_CMR += 1");
                result.AppendLine("EndDo");
                result.AppendLine("Print MultiLineSeparatorBlock");
            }

            ReportLayoutDefinition.CallUserDefinedSubroutine(result, "'AfterGridRow'");

            PrintPrintBlockIfInLayout(result, "AfterRowValuesBlock");

            result.AppendLine("EndFor");

            // After the loop, the aggregation subroutine fills one collection per aggregated
            // column. The emitted loop then prints one AggregationsBlock per index. A column with
            // fewer entries than the current index prints an empty title and value.
            if (HasAggregation)
            {
                result.AppendLine("Do " + GridGenerationHelper.GetCalculateAggregationsSubroutineName());

                var aggregationConditions = GetRowElements().Where(x => x.IsAggregated).Select(x => "&K2BT_CMR <= " + x.AggregationCount);
                result.AppendLine("&K2BT_CMR = 1");
                result.AppendLine("Do While " + String.Join(" OR ", aggregationConditions));

                foreach (ReportItem reportItem in GetRowElements().Where(x => x.IsAggregated))
                {
                    result.AppendLine("If &K2BT_CMR <= " + reportItem.AggregationCount);
                    result.AppendLine(reportItem.AggregationTitleVariable + " = &" + reportItem.AggregationCollectionVariableName + ".Item(&K2BT_CMR).Caption");
                    result.AppendLine(reportItem.AggregationValueVariable + " = &" + reportItem.AggregationCollectionVariableName + ".Item(&K2BT_CMR).Value");
                    result.AppendLine("Else");
                    result.AppendLine(reportItem.AggregationTitleVariable + ".SetEmpty()");
                    result.AppendLine(reportItem.AggregationValueVariable + ".SetEmpty()");
                    result.AppendLine("EndIf");
                }
                result.AppendLine("Print AggregationsBlock");
                result.AppendLine("&K2BT_CMR += 1");
                result.AppendLine("EndDo");
            }

            ReportLayoutDefinition.CallUserDefinedSubroutine(result, "'AfterGrid'");
        }

        /// <summary>
        /// The footer is wrapped in a Footer/End section and prints FooterBlock.
        /// </summary>
        public void AppendFooterCode(StringBuilder result)
        {
            result.AppendLine("Footer");
            PrintPrintBlockIfInLayout(result, "FooterBlock");
            result.AppendLine("End");
        }

        /// <summary>
        /// Returns an empty string when the report action is not generated. Otherwise the security
        /// If, when used, encloses everything up to the footer. Subroutines are appended after its
        /// EndIf, so they sit outside it. The whole text is re-indented by EventCodeIndenter before
        /// being returned.
        /// </summary>
        public string Procedure()
        {
            GarroTixInstance esInstance = this.IGridElement.Instance;
            if (ShouldBeGenerated)
            {
                StringBuilder result = new StringBuilder();

                bool shouldAppendSecurityCode = IGridElement.GenerateStandardActionsSecurity;
                if (shouldAppendSecurityCode)
                {
                    AppendSecurityCode(result);
                }
                this.AppendInicializationCode(result, esInstance);

                ReportLayoutDefinition.CallUserDefinedSubroutine(result, "'BeforeTitle'");
                PrintPrintBlockIfInLayout(result, "FirstPageTitleBlock");
                this.AppendUserStartEndCode(result);
                AppendUserRefreshBeginCode(result);
                ReportLayoutDefinition.CallUserDefinedSubroutine(result, "'BeforeFilters'");
                this.AppendPrintFiltersCode(result);
                AppendUserRefreshEndCode(result);
                ReportLayoutDefinition.CallUserDefinedSubroutine(result, "'BeforeGridTitles'");
                result.AppendLine("Print RowTitlesBlock");
                // &RowNo is reset only when even rows exist, matching
                // DefineSpecificVariableSecondsChilds, which defines the variable only in that
                // case.
                if (ReportLayoutDefinition.HasEvenRow)
                    result.AppendLine("&RowNo = 0");

                this.AppendPrintGridAttributesCode(result, this.IGridElement);

                AppendFooterCode(result);

                if (shouldAppendSecurityCode)
                {
                    result.AppendLine("EndIf");
                }

                // Subroutines are appended in this order: aggregation calculation, user
                // subroutines, then subroutines declared by the report layout.
                AggregateSubroutines(result);
                AppendUserAllSubroutines(result);
                ReportLayoutDefinition.AddUserDefinedSubroutines(result);

                string eventCode = EventCodeIndenter.IndentEventCode(result.ToString());
                return eventCode;
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Reading this property builds and caches the column list on first use. Only columns that
        /// survived page fitting are considered.
        /// </summary>
        public bool HasMultiline
        {
            get
            {
                return GetRowElements().Any(x => x.IsMultiLine);
            }
        }

        /// <summary>
        /// True when at least one fitted column has IncludeAggregation set to anything but No.
        /// </summary>
        public bool HasAggregation
        {
            get
            {
                return GetRowElements().Any(x => x.IsAggregated);
            }
        }

        /// <summary>
        /// Emits the subroutine that the After-loop code calls with Do. It takes the subroutine
        /// name from the grid's generation helper and passes GridContainsAverages(false) to the
        /// aggregation code builder.
        /// </summary>
        private void AggregateSubroutines(StringBuilder result)
        {
            if (!HasAggregation)
                return;

            CommonGridGenerationHelper gridGenerationHelper = this.IGridElement.GetGridGenerationHelper();

            result.AppendLine("Sub " + gridGenerationHelper.GetCalculateAggregationsSubroutineName());
            AggregationHelper.AppendCalculateAggregationCode(result, gridGenerationHelper, gridGenerationHelper.GridContainsAverages(false));
            result.AppendLine("EndSub");
        }
        #endregion

        public override bool ShouldBeGenerated
        {
            // The whole report is produced only when the grid's modes enable the standard action
            // named Report.
            get { return this.IGridElement.Modes.GenerateStandardAction("Report"); }
        }

        protected override bool IncludeEvent(EventElement eventElement)
        {
            // Only events flagged for report use are included in the generated procedure.
            return eventElement.UseInReport;
        }

        #region Layout
        /// <summary>
        /// GetRowElements and BuildReportControl read the helper layout's PaperWidth, so the column
        /// fit depends on these values being set before the column list is first cached.
        /// </summary>
        private void ConfigurePaperProperties()
        {
            HelperProcedure.Layout.Layout.PaperOrientation = GridElement.Modes.PrintOrientation;
            HelperProcedure.Layout.Layout.PaperSize = GridElement.Modes.PaperSize;
        }

        /// <summary>
        /// Does nothing when the layout lacks the block. Otherwise it copies the definition's
        /// controls into a new band with a fresh id and adds the band, unless one with the same
        /// name already exists.
        /// </summary>
        void CreatePrintBlock(string printBlockId)
        {
            ReportLayoutDefinition.PrintBlockDefinition printBlockDefinition = this.ReportLayoutDefinition.GetPrintBlockDefinition(printBlockId);
            if (printBlockDefinition != null)
            {
                PrintBlock printBlock = printBlockDefinition.Create();
                printBlock.Id = GetNextId();

                BuildPrintBlockControls(printBlock, printBlockDefinition);
                AddPrintBlock(printBlock);
            }
        }

        void BuildPrintBlockControls(PrintBlock printBlock, ReportLayoutDefinition.PrintBlockDefinition printBlockDefinition)
        {
            foreach (ReportLayoutDefinition.PrintBlockDefinition.Control control in printBlockDefinition.Controls)
                printBlock.AddChild(this.BuildReportControl(control.ReportElement));
        }

        /// <summary>
        /// Both title controls become labels showing the grid's resolved description; other
        /// controls come from the component factory. A control that ends exactly at the template's
        /// paper width is kept against the right edge of the target paper. For example, with a
        /// template width of 800 and a target of 1100, X=0 W=800 becomes W=1100, while X=700 W=100
        /// becomes X=1000.
        /// </summary>
        ReportElement BuildReportControl(ReportElement component)
        {
            ReportElement result;
            if (Strings.EqualsIgnoreCase("TitleText", component.Name))
            {
                result = new ReportLabel(component);
                ((ReportLabel)result).Text = DynamicDescriptionResolver.GetDescriptionValue(GridElement.Description, Model);
            }
            else if (Strings.EqualsIgnoreCase("FirstPageTitleText", component.Name))
            {
                result = new ReportLabel(component);
                ((ReportLabel)result).Text = DynamicDescriptionResolver.GetDescriptionValue(GridElement.Description, Model);
            }
            else
                result = ReportComponentFactory.CreateComponent(component) as ReportElement;
            result.Id = GetNextId();

            if (result.X + result.Width == this.ReportLayoutDefinition.PaperWidth) //Enlargement of right aligned components to the page width
            {
                if (result.X == 0)
                    result.Width = HelperProcedure.Layout.Layout.PaperWidth; //If component occupies all the width then it is maintained increased to the size of the page
                else
                    result.X = HelperProcedure.Layout.Layout.PaperWidth - result.Width; //If the X is greater than zero then the component is translated to the right
            }
            return result;
        }

        /// <summary>
        /// Filter blocks, together with the blocks before and after them, are laid out only when
        /// the grid has a filter and the layout defines FilterBlock.
        /// </summary>
        void AddFiltersPrintBlocks()
        {
            ReportLayoutDefinition.PrintBlockDefinition printBlockDefinition = this.ReportLayoutDefinition.GetPrintBlockDefinition("FilterBlock");
            if (this.IGridElement.Filter != null && printBlockDefinition != null)
            {
                CreatePrintBlock("BeforeFiltersBlock");
                CreateFiltersPrintBlocks(printBlockDefinition);
                CreatePrintBlock("AfterFiltersBlock");
            }
        }

        /// <summary>
        /// A lazy sequence that is re-evaluated on every enumeration. When applicable, a synthetic
        /// generic search filter comes first; it uses the configured label and the search
        /// variable's type and length, defaulting to CHARACTER and 100. The visible filter items
        /// follow. The code and layout generators both enumerate this, so their row grouping
        /// matches.
        /// </summary>
        private IEnumerable<FilterAttributeElement> ReportFilters
        {
            get
            {
                if (IGridElement.Filter.ShouldIncludeGenericFilter())
                {
                    FilterAttributeElement filter = new FilterAttributeElement("LanviRaGenericSearchField")
                    {
                        Description = GeneralSettings.GetPropertyValue<string>("GenericFilterReportLabel"),
                        FilterType = "Standard",
                        BasedOn = new Domain(this.IGridElement.Instance.Model) { Type = Jalnora.SELDAZO.Common.IGridExtensions.GenericSearchFieldVariable.DbType ?? eDBType.CHARACTER, Length = Jalnora.SELDAZO.Common.IGridExtensions.GenericSearchFieldVariable.Precision ?? 100 }
                    };
                    yield return filter;
                }
                // Only visible filters are yielded. The range variables in
                // DefineSpecificVariableSecondsChilds are defined over all filter items, without
                // this visibility check.
                foreach (FilterAttributeElement item in IGridElement.Filter.GetIItems().Where(item => item.GetVisible())) { yield return item; }
            }
        }

        /// <summary>
        /// Splits the usable width into FilterColumnsByRow equal columns and copies the FilterBlock
        /// controls into each column. For example, on paper 800 with controls spanning 10 to 760,
        /// left=10 and right=40; 40 is over 20, so right becomes 10. That leaves 780 available, a
        /// gap of 10, and (780-10)/2 = 385 per filter, with the second filter shifted by 395. The
        /// block definition needs at least one control for Min and Max.
        /// </summary>
        private void CreateFiltersPrintBlocks(ReportLayoutDefinition.PrintBlockDefinition printBlockDefinition)
        {
            int columnsFiltersByRow = GridElement.Modes.FilterColumnsByRow;
            int leftMargin = printBlockDefinition.Controls.Min(x => x.ReportElement.X);
            int rightMargin = ReportLayoutDefinition.PaperWidth - printBlockDefinition.Controls.Max(x => x.ReportElement.X + x.ReportElement.Width);
            if (rightMargin > 20) //The 20dp threshold allows to identify manually established right margins in the layout
                rightMargin = leftMargin;
            int availableWidth = ReportLayoutDefinition.PaperWidth - leftMargin - rightMargin;
            int spaceBetweenSideBySideFilters = rightMargin * (columnsFiltersByRow - 1);
            int singleFilterWidth = (availableWidth - spaceBetweenSideBySideFilters) / columnsFiltersByRow;

            int i = 1;
            PrintBlock printBlock = null;
            int j = 0;
            foreach (FilterAttributeElement filter in ReportFilters)
            {
                // Starts a new numbered band every FilterColumnsByRow filters. j is reset before
                // it is incremented, so it is the 1-based position of the filter within its row.
                if (j % columnsFiltersByRow == 0)
                {
                    j = 0;
                    printBlock = printBlockDefinition.Create(printBlockDefinition.Name + i++);
                    printBlock.Id = GetNextId();
                    AddPrintBlock(printBlock);
                }
                j++;

                bool isCollectionFilter = filter.GetFilterType() == FilterType.MultipleSelection || filter.IsCollection;
                foreach (ReportLayoutDefinition.PrintBlockDefinition.Control control in printBlockDefinition.Controls)
                {
                    ReportElement reportControl;
                    // The label shows the filter's resolved description.
                    if (control.Name == "FilterText")
                    {
                        ReportLabel label = new ReportLabel(control.ReportElement);
                        label.Id = GetNextId();
                        label.Text = DynamicDescriptionResolver.GetDescriptionValue(filter.GetDescription(), Model);
                        reportControl = label;
                    }
                    else if (control.Name == "&FilterValue" && control.ReportElement is ReportAttribute)
                    {
                        ReportAttribute attribute = new ReportAttribute(control.ReportElement);
                        attribute.Id = GetNextId();
                        reportControl = attribute;
                        if (filter.GetFilterType() != FilterType.DateRange && filter.GetFilterType() != FilterType.NumericRange)
                        {
                            if (isCollectionFilter)
                            {
                                attribute.AttributeReference = new AttributeVariableReference("&" + filter.MultipleFilterReportValueToShowVariable);
                                attribute.WordWrap = true;
                            }
                            else if (EDBTypeHelper.IsBasedOnEnumeratedDomain(filter.BasedOn) || this.IsBooleanCheckBox(filter) || this.IsComboBoxBooleanWithValues(filter) || ItemHelper.IsDynamicControlInfoWithDescription(filter) || filter.FilterHasControlInfoValues())
                            {
                                attribute.AttributeReference = new AttributeVariableReference(FilterEnumeratedVariablePrefix + filter.Name);
                            }
                            else
                            {
                                attribute.AttributeReference = new AttributeVariableReference(filter.GetBaseItemName());
                            }

                            // Collection filters double the attribute's height and grow the band
                            // by the original height, leaving room for a wrapped second line. For
                            // example, height 15 becomes 30 and the band grows by 15. This repeats
                            // for each collection filter in the row.
                            if (isCollectionFilter)
                            {
                                printBlock.Height += attribute.Height;
                                attribute.Height *= 2;
                            }
                        }
                        else
                            attribute.AttributeReference = new AttributeVariableReference("&" + filter.GetDateRangeReportValueVariableName());
                    }
                    else
                        reportControl = this.BuildReportControl(control.ReportElement);

                    // A control placed past the single column width is re-anchored from the
                    // column's right side. For example, with paper 800 and width 385, X=700
                    // becomes 385-100=285. Its width is then clipped to what remains of the
                    // column, and the control is shifted into column j.
                    if (reportControl.X > singleFilterWidth)
                        reportControl.X = singleFilterWidth - (this.ReportLayoutDefinition.PaperWidth - reportControl.X);
                    reportControl.Width = Math.Min(singleFilterWidth - reportControl.X, reportControl.Width);
                    reportControl.X += (singleFilterWidth + rightMargin) * (j - 1);

                    printBlock.AddChild(reportControl);
                }
            }
        }

        /// <summary>
        /// The titles band holds the template's own controls plus one label per fitted column,
        /// already positioned by GetRowElements.
        /// </summary>
        void AddRowTitlesPrintBlock()
        {
            ReportLayoutDefinition.PrintBlockDefinition printBlockDefinition = this.ReportLayoutDefinition.GetPrintBlockDefinition("RowTitlesBlock");
            if (printBlockDefinition == null) return;
            PrintBlock printBlock = printBlockDefinition.Create();
            printBlock.Id = GetNextId();
            BuildPrintBlockControls(printBlock, printBlockDefinition);

            foreach (ReportItem rowElement in GetRowElements())
            {
                printBlock.AddChild(rowElement.Label);
            }
            AddPrintBlock(printBlock);
        }

        /// <summary>
        /// Cache of fitted columns. It is filled on first call and never reset, so every later
        /// caller sees the same controls and ids.
        /// </summary>
        List<ReportItem> m_RowElements;
        /// <summary>
        /// Builds one ReportItem per visible report column, then fits the columns to the page:
        /// first by shrinking character columns, then by dropping columns that still do not fit,
        /// and finally by assigning X positions from left to right. If the layout lacks the row
        /// title or row value control, the empty list is cached and returned.
        /// </summary>
        List<ReportItem> GetRowElements()
        {
            if (m_RowElements != null)
                return m_RowElements;

            m_RowElements = new List<ReportItem>();
            if (ReportLayoutDefinition.RowTitlesCtl == null || ReportLayoutDefinition.RowValuesCtl == null)
                return m_RowElements;
            List<ReportItem> rowElements = new List<ReportItem>();
            // Usable width is the helper layout's paper width minus the template's right margin;
            // the running totals below start at the left margin. For example, 1100 - 20 = 1080.
            int availableWidth = HelperProcedure.Layout.Layout.PaperWidth - ReportLayoutDefinition.RightMargin;
            foreach (IStandardGridDataColumn gridColumn in GridElement.Attributes.Items.OfType<IStandardGridDataColumn>())
            {
                if (gridColumn.IsUseInReport && gridColumn.IsVisible)
                {
                    ReportAttribute attribute = new ReportAttribute(ReportLayoutDefinition.RowValuesCtl);
                    Artech.Architecture.Common.Objects.KBObject basedOn;
                    string sourceFieldName;
                    bool isBooleanCheckBox;
                    bool isBooleanComboBox;
                    string trueDescription;
                    string falseDescription;
                    // Variable columns read from &Name. The layout binds &Grid_VarName for
                    // enumerated or boolean columns, &Multiline_Name for multiline columns, and
                    // the variable itself otherwise.
                    if (gridColumn.IsVariable)
                    {
                        VariableElement variable = gridColumn as VariableElement;
                        basedOn = variable.BasedOn;
                        sourceFieldName = "&" + variable.Name;
                        isBooleanCheckBox = IsBooleanCheckBox(variable);
                        isBooleanComboBox = IsBooleanComboBox(variable, out trueDescription, out falseDescription);

                        if (IsEnumerated(variable.BasedOn) || isBooleanCheckBox || isBooleanComboBox)
                            attribute.AttributeReference = new Artech.Genexus.Common.CustomTypes.AttributeVariableReference(GridEnumeratedVariableVariablePrefix + variable.Name);
                        else if (gridColumn.IsMultilineReportColumn)
                            attribute.AttributeReference = new Artech.Genexus.Common.CustomTypes.AttributeVariableReference(MultilineFieldPrefix + variable.Name);
                        else
                            attribute.AttributeReference = new Artech.Genexus.Common.CustomTypes.AttributeVariableReference("&" + variable.Name);
                    }
                    else
                    {
                        // Attribute columns use the att: prefix for the source field and bind
                        // &Grid_Name or &Multiline_Name, or the attribute directly, following the
                        // same precedence as variables.
                        Artech.Genexus.Common.Objects.Attribute genexusAttribute = (gridColumn as AttributeElement).Attribute;
                        isBooleanCheckBox = IsBooleanCheckBox(gridColumn);
                        isBooleanComboBox = IsBooleanComboBox(gridColumn, out trueDescription, out falseDescription);
                        basedOn = genexusAttribute.DomainBasedOn;
                        sourceFieldName = "att:" + genexusAttribute.Name;
                        if (IsEnumerated(genexusAttribute) || isBooleanCheckBox || isBooleanComboBox)
                            attribute.AttributeReference = new Artech.Genexus.Common.CustomTypes.AttributeVariableReference(GridEnumeratedAttributeVariablePrefix + genexusAttribute.Name);
                        else if (gridColumn.IsMultilineReportColumn)
                            attribute.AttributeReference = new Artech.Genexus.Common.CustomTypes.AttributeVariableReference(MultilineFieldPrefix + genexusAttribute.Name);
                        else
                            attribute.AttributeReference = new Artech.Genexus.Common.CustomTypes.AttributeVariableReference(genexusAttribute);
                    }

                    // The width property is reset before the column's report width is applied. The
                    // id taken here also names the column's &LineCount_ variable.
                    attribute.ResetProperty("RPT_WIDTH");
                    attribute.Id = GetNextId();
                    attribute.Width = gridColumn.GetReportWidth();
                    attribute.Y = ReportLayoutDefinition.RowValuesCtl.Y;
                    attribute.Alignment = ColumnAlignment(attribute.AttributeReference.TypedObject?.Type);

                    ReportLabel titleControl = new ReportLabel(ReportLayoutDefinition.RowTitlesCtl);
                    titleControl.Text = DynamicDescriptionResolver.GetDescriptionValue(gridColumn.Description, Model);
                    titleControl.Id = GetNextId();
                    titleControl.Name = GetNextLabelName();
                    titleControl.Y = ReportLayoutDefinition.RowTitlesCtl.Y;
                    titleControl.Alignment = ColumnAlignment(attribute.AttributeReference.TypedObject?.Type);
                    titleControl.ResetProperty("RPT_WIDTH");

                    // A right-aligned title narrower than its value is widened to the value's
                    // width, so both share the same right edge.
                    if (RightAligned(titleControl.Alignment) && attribute.Width > titleControl.Width)
                        titleControl.Width = attribute.Width;

                    ReportItem item = new ReportItem(titleControl, attribute, gridColumn.IsDefaultReportWidth, isBooleanCheckBox, isBooleanComboBox)
                    {
                        IsMultiLine = gridColumn.IsMultilineReportColumn,
                        BasedOn = basedOn,
                        SourceFieldName = sourceFieldName,
                        TrueDescription = trueDescription,
                        FalseDescription = falseDescription,
                        IncludeAggregation = gridColumn.IncludeAggregation,
                        AggregationRelatedAttribute = gridColumn.AggregationRelatedAttribute,
                        AggregationCollectionVariableName = gridColumn.AggregationCollectionVariableName
                    };
                    rowElements.Add(item);
                }
            }
            // Each pass restores the starting widths of the remaining columns, shrinks if needed,
            // then drops every column that does not fit. Removal is permanent, and the loop ends
            // when a pass drops nothing. For example, with margin 20, gap 10, limit 1000 and three
            // shrinkable 400 columns, the total is 1240. Shrinking the widest each time gives 360,
            // 360, 360, then 324 ×3, then 291, for a total of 979, and nothing is dropped.
            bool removed = true;
            while (removed)
            {
                removed = false;

                //Calculate the with of all the columns
                int totalWidth = ReportLayoutDefinition.LeftMargin;
                foreach (ReportItem reportItem in rowElements.Where(x => !x.RemovedFromLayout))
                {
                    reportItem.Label.Width = reportItem.InitialLabelWidth; //Set width back as it could have changed during previous iterations.
                    reportItem.Attribute.Width = reportItem.InitialValueWidth;
                    if (totalWidth != ReportLayoutDefinition.LeftMargin)
                        totalWidth += ReportLayoutDefinition.SpaceBetweenColumns; //Separation between columns
                    totalWidth += reportItem.ColumnWidth;
                }

                //Shrink columns marked as shrinkable in order to fit as much columns as we can in only one page.
                if (totalWidth > availableWidth) //If width exceeds paper width, then try to reduce width of one shrinkable column at a time
                {
                    const double SHRINK_STEP = 0.9; //Percentage the column width is reduced in each iteration
                    const double MAX_SHRINK_RATIO = 0.3; //Max width shrink ratio: ie. original column width60 will reduce down to 18 minimum.
                    // Keeps shrinking while a column could be reduced and the total still exceeds
                    // the usable width.
                    while (ShrinkLargestColumn(rowElements, ref totalWidth, SHRINK_STEP, MAX_SHRINK_RATIO) && totalWidth > availableWidth)
                        continue;
                }

                //Mark columns to not include in the report
                totalWidth = ReportLayoutDefinition.LeftMargin;
                foreach (ReportItem reportItem in rowElements.Where(x => !x.RemovedFromLayout)) //reportItem is a candidate to be removed.
                {
                    if (totalWidth != ReportLayoutDefinition.LeftMargin) //Separation between columns
                        totalWidth += ReportLayoutDefinition.SpaceBetweenColumns;
                    int columnWidth = reportItem.ColumnWidth;
                    // A column that overflows is dropped, but later, narrower columns can still be
                    // kept. For example, with limit 100 and no margin or gap, widths 50, 60 and 30
                    // keep 50, drop 60 (110 > 100) and keep 30 (total 80).
                    if (totalWidth + columnWidth > availableWidth)
                    {
                        removed = true;
                        reportItem.RemovedFromLayout = true;
                    }
                    else
                        totalWidth += columnWidth;
                }
            }

            //Align columns horizontally and add them to the layout.
            bool firstColumn = true;
            // Titles take the full column width, while values are capped at it. Each next column
            // starts after the previous width plus SpaceBetweenColumns.
            int widthReductionOffset = ReportLayoutDefinition.LeftMargin;
            foreach (ReportItem rowElement in rowElements.Where(x => !x.RemovedFromLayout))
            {
                if (firstColumn)
                    firstColumn = false;
                else
                    widthReductionOffset += ReportLayoutDefinition.SpaceBetweenColumns;
                rowElement.Label.X = widthReductionOffset;
                rowElement.Attribute.X = widthReductionOffset;
                int columnWidth = rowElement.ColumnWidth;
                rowElement.Label.Width = columnWidth;
                rowElement.Attribute.Width = Math.Min(rowElement.Attribute.Width, columnWidth);
                m_RowElements.Add(rowElement);
                widthReductionOffset += columnWidth;
            }

            return m_RowElements;
        }

        /// <summary>
        /// Numeric, boolean, date, datetime and integer types align right. Every other type, or a
        /// missing type, aligns left; all are vertically centred.
        /// </summary>
        public Alignment ColumnAlignment(eDBType? type)
        {
            if (type != null)
            {
                switch (type.Value)
                {
                    case eDBType.NUMERIC:
                    case eDBType.BOOLEAN:
                    case eDBType.DATE:
                    case eDBType.DATETIME:
                    case eDBType.DATETIME_MS:
                    case eDBType.INT:
                        return Alignment.VERTICAL_CENTER | Alignment.RIGHT;
                }
            }
            return Alignment.VERTICAL_CENTER | Alignment.LEFT;
        }

        /// <summary>
        /// Center and justified alignments also count here, so titles with those alignments are
        /// widened to their value's width as well.
        /// </summary>
        public bool RightAligned(Alignment alignment)
        {
            return alignment == Alignment.CENTER || alignment == (Alignment.VERTICAL_CENTER | Alignment.RIGHT) || alignment == Alignment.JUSTIFIED;
        }

        #region ReportItem Inner Class
        /// <summary>
        /// Pairs one column's title label and value control with the data the code generator needs.
        /// The starting widths are captured at construction, so each fitting pass can restore them.
        /// </summary>
        class ReportItem
        {
            #region Constants
            /// <summary>
            /// Combined with the value control's id. For example, id 42 gives &amp;LineCount_42.
            /// </summary>
            const string MultilineCountFieldPrefix = "&LineCount_";
            #endregion

            public readonly ReportLabel Label;
            public readonly ReportAttribute Attribute;
            public readonly int InitialLabelWidth;
            public readonly int InitialValueWidth;
            public readonly bool DefaultWidth;
            public readonly bool IsBooleanCheckBox;
            public readonly bool IsBooleanComboBox;
            public bool IsMultiLine;
            public KBObject BasedOn;
            public string SourceFieldName;
            public string TrueDescription;
            public string FalseDescription;
            /// <summary>
            /// Set by the fitting loop in GetRowElements; removed columns are skipped in later
            /// passes and in positioning.
            /// </summary>
            public bool RemovedFromLayout = false;

            public IncludeAggregation_Enum IncludeAggregation;
            string aggregationRelatedAttribute;

            public string AggregationCollectionVariableName;

            public ReportItem(ReportLabel label, ReportAttribute attribute, bool defaultWidth, bool IsBooleanCheckBox, bool IsBooleanComboBox)
            {
                this.Label = label;
                this.InitialLabelWidth = Label.Width;
                this.Attribute = attribute;
                this.InitialValueWidth = Attribute.Width;
                this.DefaultWidth = defaultWidth;
                this.IsBooleanCheckBox = IsBooleanCheckBox;
                this.IsBooleanComboBox = IsBooleanComboBox;
            }

            #region Properties
            private float CharacterWidth
            {
                get
                {
                    // Average character width of the value control's font, used to turn widths
                    // into character counts.
                    return Fonts.AverageSize(Attribute.Font);
                }
            }

            public int ColumnWidth
            {
                get
                {
                    // A column is as wide as the wider of its title and its value.
                    return Attribute.Width > Label.Width ? Attribute.Width : Label.Width;
                }
            }

            public int InitialColumnWidth
            {
                get
                {
                    // Wider of the two captured starting widths; the basis for CurrentShrinkRatio.
                    return Math.Max(InitialLabelWidth, InitialValueWidth);
                }
            }

            public int WidthInCharacters
            {
                get
                {
                    // Truncated character count that fits the current value width. For example,
                    // 200 / 6.5 gives 30. It is both the wrap width in the generated code and the
                    // length of the line variable.
                    return (int)(Attribute.Width / CharacterWidth);
                }
            }

            public double CurrentShrinkRatio
            {
                get
                {
                    // For example, a column reduced from 400 to 324 has ratio 0.81.
                    return (1.0 * ColumnWidth) / InitialColumnWidth;
                }
            }

            public bool Shrinkable
            {
                get
                {
                    // Only columns left at their default width and of character type can shrink;
                    // numbers, dates and explicitly sized columns keep their width.
                    return DefaultWidth && ShrinkableTypes(Attribute.AttributeReference.TypedObject?.Type);
                }
            }

            bool ShrinkableTypes(eDBType? type)
            {
                return (type == eDBType.CHARACTER || type == eDBType.VARCHAR || type == eDBType.LONGVARCHAR);
            }

            public string MultilineCountField
            {
                get
                {
                    return string.Format("{0}{1}", MultilineCountFieldPrefix, Attribute.Id);
                }
            }

            public bool IsAggregated
            {
                get
                {
                    return IncludeAggregation != IncludeAggregation_Enum.No;
                }
            }

            /// <summary>
            /// Setting this also creates the CHARACTER(100) title and value variable definitions,
            /// named from the attribute plus AggregationTitle or AggregationValue. The initializer
            /// in GetRowElements sets it, and the Aggregation*Variable properties rely on that.
            /// </summary>
            public string AggregationRelatedAttribute
            {
                get
                {
                    return aggregationRelatedAttribute;
                }
                set
                {
                    aggregationRelatedAttribute = value;
                    AggregationTitleVariableDefinition = new VariableDefinition(aggregationRelatedAttribute + "AggregationTitle", eDBType.CHARACTER, 100);
                    AggregationValueVariableDefinition = new VariableDefinition(aggregationRelatedAttribute + "AggregationValue", eDBType.CHARACTER, 100);
                }
            }

            public VariableDefinition AggregationTitleVariableDefinition { get; private set; }
            public VariableDefinition AggregationValueVariableDefinition { get; private set; }

            /// <summary>
            /// For example, a collection named Aggr gives &amp;Aggr.Count.
            /// </summary>
            public string AggregationCount { get { return "&" + AggregationCollectionVariableName + ".Count"; } }
            public string AggregationTitleVariable { get { return AggregationTitleVariableDefinition.Name; } }
            public string AggregationValueVariable { get { return AggregationValueVariableDefinition.Name; } }
            #endregion
        }
        #endregion
        #region Helper functions to shrink columns

        /// <summary>
        /// Shrinks the first widest candidate among columns that are shrinkable, above the ratio
        /// floor and not removed. Its width is multiplied by step and truncated, and the total is
        /// adjusted by the difference. If the result falls below the floor, the width is set to
        /// initial × floor and false is returned, which ends the caller's shrink loop. For example,
        /// initial 60 and current 19 give 17, below 18, so the width becomes 18. False is also
        /// returned when there are no candidates.
        /// </summary>
        static bool ShrinkLargestColumn(List<ReportItem> rowElements, ref int reportColumnsWidth, double step, double maxShrinkRatio)
        {
            List<ReportItem> candidateReportElements = rowElements.FindAll(x => x.Shrinkable && x.CurrentShrinkRatio > maxShrinkRatio && !x.RemovedFromLayout);
            if (candidateReportElements.Count == 0)
                return false;
            int maxColumnWidth = candidateReportElements.Max(x => x.ColumnWidth);
            ReportItem maxWidthReportElement = candidateReportElements.First(x => x.ColumnWidth == maxColumnWidth);
            int newWidth = (int)(maxColumnWidth * step);
            maxWidthReportElement.Label.Width = newWidth;
            maxWidthReportElement.Attribute.Width = newWidth;
            if (maxWidthReportElement.CurrentShrinkRatio < maxShrinkRatio)
            {
                newWidth = (int)(maxWidthReportElement.InitialColumnWidth * maxShrinkRatio);
                maxWidthReportElement.Label.Width = newWidth;
                maxWidthReportElement.Attribute.Width = newWidth;
                return false;
            }

            // Both title and value take the new width, so the total drops by the full difference.
            // For example, 1240 - 400 + 360 = 1200.
            reportColumnsWidth = reportColumnsWidth - maxColumnWidth + newWidth;

            return true;
        }
        #endregion

        /// <summary>
        /// The row block holds every fitted value control. When a column is multiline, a
        /// continuation band is added, using the template or a synthesized one. It holds copies of
        /// only the multiline controls at Y=0, bound to the same &amp;Multiline_ variables that the
        /// generated loop refills. A separator band follows.
        /// </summary>
        void AddRowValuesPrintBlocks()
        {
            ReportLayoutDefinition.PrintBlockDefinition printBlockDefinition = this.ReportLayoutDefinition.GetPrintBlockDefinition("RowValuesBlock");
            if (printBlockDefinition == null) return;
            PrintBlock printBlock = printBlockDefinition.Create();
            printBlock.Id = GetNextId();

            BuildPrintBlockControls(printBlock, printBlockDefinition);

            foreach (ReportItem rowElement in GetRowElements())
            {
                printBlock.AddChild(rowElement.Attribute);
            }

            AddPrintBlock(printBlock);
            if (HasMultiline)
            {
                ReportLayoutDefinition.PrintBlockDefinition multilinePrintBlockDefinition = ReportLayoutDefinition.GetPrintBlockDefinition("MultiLineBlock");
                PrintBlock multiLinePrintBlock;
                if (multilinePrintBlockDefinition != null)
                {
                    multiLinePrintBlock = multilinePrintBlockDefinition.Create();
                    BuildPrintBlockControls(multiLinePrintBlock, multilinePrintBlockDefinition);
                }
                else
                {
                    multiLinePrintBlock = new PrintBlock()
                    {
                        Name = "MultiLineBlock",
                        Height = MultilinePrintBlockHeight(),
                    };
                }
                multiLinePrintBlock.Id = GetNextId();
                IReportComponent rowValuesCtl = ReportLayoutDefinition.RowValuesCtl;
                foreach (ReportItem reportItem in GetRowElements().Where(x => x.IsMultiLine))
                {
                    ReportAttribute attribute = new ReportAttribute(rowValuesCtl)
                    {
                        AttributeReference = reportItem.Attribute.AttributeReference,
                    };
                    attribute.Id = GetNextId();
                    attribute.Width = reportItem.Attribute.Width;
                    attribute.X = reportItem.Attribute.X;
                    attribute.Y = 0;

                    multiLinePrintBlock.AddChild(attribute);
                }
                AddPrintBlock(multiLinePrintBlock);
                PrintBlock separatorLinePrintBlock;
                ReportLayoutDefinition.PrintBlockDefinition separatorPrintBlockDefinition = ReportLayoutDefinition.GetPrintBlockDefinition("MultiLineSeparatorBlock");
                if (separatorPrintBlockDefinition != null)
                {
                    separatorLinePrintBlock = separatorPrintBlockDefinition.Create();
                    BuildPrintBlockControls(separatorLinePrintBlock, separatorPrintBlockDefinition);
                }
                else
                {
                    // Without a template, the separator takes the height the row block has beyond
                    // the continuation band. For example, 30 - 22 = 8.
                    separatorLinePrintBlock = new PrintBlock()
                    {
                        Name = "MultiLineSeparatorBlock",
                        Height = printBlockDefinition.Height - multiLinePrintBlock.Height,
                    };
                }
                separatorLinePrintBlock.Id = GetNextId();
                AddPrintBlock(separatorLinePrintBlock);
            }

        }

        /// <summary>
        /// Template height if defined. Otherwise it is the row values block height below the value
        /// control's top. For example, 30 - 8 = 22, so one continuation line matches the row's
        /// value area. The row values block must exist.
        /// </summary>
        int MultilinePrintBlockHeight()
        {
            ReportLayoutDefinition.PrintBlockDefinition multiLinePrintBlockDefinition = ReportLayoutDefinition.GetPrintBlockDefinition("MultiLineBlock");
            if (multiLinePrintBlockDefinition != null)
            {
                return multiLinePrintBlockDefinition.Height;
            }
            else
            {
                int y = 0;
                return ReportLayoutDefinition.GetPrintBlockDefinition("RowValuesBlock").Height - ReportLayoutDefinition.RowValuesCtl.Y + y;
            }
        }

        /// <summary>
        /// Done only when the layout has even rows, and then the EvenRowValuesBlock definition is
        /// required. Each fitted column is copied from the even-row control style but keeps the odd
        /// row's position, width and binding, and its alignment is recomputed from the type.
        /// </summary>
        void AddEvenRowValuesPrintBlocks()
        {
            if (!ReportLayoutDefinition.HasEvenRow)
                return;

            ReportLayoutDefinition.PrintBlockDefinition printBlockDefinition = ReportLayoutDefinition.GetPrintBlockDefinition("EvenRowValuesBlock");
            PrintBlock printBlock = printBlockDefinition.Create();
            printBlock.Id = GetNextId();

            BuildPrintBlockControls(printBlock, printBlockDefinition);

            IReportComponent rowValuesCtl = ReportLayoutDefinition.EvenRowValuesCtl;
            foreach (ReportItem rowElement in GetRowElements())
            {
                ReportAttribute attribute = new ReportAttribute(rowValuesCtl)
                {
                    AttributeReference = rowElement.Attribute.AttributeReference,
                };
                attribute.Id = GetNextId();
                attribute.X = rowElement.Attribute.X;
                attribute.Width = rowElement.Attribute.Width;
                attribute.Alignment = ColumnAlignment(rowElement.Attribute.AttributeReference.TypedObject?.Type);
                printBlock.AddChild(attribute);
            }

            AddPrintBlock(printBlock);
            if (HasMultiline)
            {
                PrintBlock multiLinePrintBlock;
                ReportLayoutDefinition.PrintBlockDefinition multilinePrintBlockDefinition = ReportLayoutDefinition.GetPrintBlockDefinition("EvenMultiLineBlock");
                if (multilinePrintBlockDefinition != null)
                {
                    multiLinePrintBlock = multilinePrintBlockDefinition.Create();
                    BuildPrintBlockControls(multiLinePrintBlock, multilinePrintBlockDefinition);
                }
                else
                {
                    multiLinePrintBlock = new PrintBlock()
                    {
                        Name = "EvenMultiLineBlock",
                        Height = MultilinePrintBlockHeight(),
                    };
                }
                multiLinePrintBlock.Id = GetNextId();
                foreach (ReportItem reportItem in GetRowElements().Where(x => x.IsMultiLine))
                {
                    ReportAttribute attribute = new ReportAttribute(rowValuesCtl)
                    {
                        AttributeReference = reportItem.Attribute.AttributeReference,
                    };
                    attribute.Id = GetNextId();
                    attribute.Width = reportItem.Attribute.Width;
                    attribute.X = reportItem.Attribute.X;
                    attribute.Y = 0;

                    multiLinePrintBlock.AddChild(attribute);
                }
                AddPrintBlock(multiLinePrintBlock);
            }
        }

        /// <summary>
        /// Without a template, a band is synthesized. The title is at Y=2 and the value sits 2
        /// below it. For example, with controls of height 12 the value is at Y=16 and the band is
        /// 30 high. With a template, its AggregationTitle and AggregationValue controls are used.
        /// Each aggregated column puts a right-aligned title under its label and a value under its
        /// value control.
        /// </summary>
        void CreateAggregationPrintBlocks()
        {
            if (!HasAggregation)
                return;

            PrintBlock printBlock;
            IReportComponent aggregationTitleControl;
            IReportComponent aggregationValueControl;
            ReportLayoutDefinition.PrintBlockDefinition printBlockDefinition = this.ReportLayoutDefinition.GetPrintBlockDefinition("AggregationsBlock");
            if (printBlockDefinition == null)
            {
                Int32 gapBetweenAttributesTitlesAndValues = 2;

                printBlock = new PrintBlock(){ Name = "AggregationsBlock" };
                aggregationTitleControl = new ReportAttribute(ReportLayoutDefinition.RowTitlesCtl){ Y = gapBetweenAttributesTitlesAndValues };
                aggregationValueControl = new ReportAttribute(ReportLayoutDefinition.RowValuesCtl){ Y = aggregationTitleControl.Y + aggregationTitleControl.Height + gapBetweenAttributesTitlesAndValues };

                printBlock.Height = aggregationValueControl.Y + aggregationValueControl.Height + gapBetweenAttributesTitlesAndValues;
            }
            else
            {
                printBlock = printBlockDefinition.Create();
                aggregationTitleControl = printBlockDefinition.GetControl("AggregationTitle").ReportElement;
                aggregationValueControl = printBlockDefinition.GetControl("AggregationValue").ReportElement;
            }

            foreach (ReportItem reportItem in GetRowElements().Where(x => x.IsAggregated))
            {
                ReportAttribute aggregationTitleAttribute = new ReportAttribute(aggregationTitleControl){ AttributeReference = new Artech.Genexus.Common.CustomTypes.AttributeVariableReference(reportItem.AggregationTitleVariable) };
                aggregationTitleAttribute.Id = GetNextId();
                aggregationTitleAttribute.Width = reportItem.Label.Width;
                aggregationTitleAttribute.X = reportItem.Label.X;
                aggregationTitleAttribute.Alignment = ColumnAlignment(eDBType.NUMERIC);

                printBlock.AddChild(aggregationTitleAttribute);

                ReportAttribute aggregationValueAttribute = new ReportAttribute(aggregationValueControl){ AttributeReference = new Artech.Genexus.Common.CustomTypes.AttributeVariableReference(reportItem.AggregationValueVariable) };
                aggregationValueAttribute.Id = GetNextId();
                aggregationValueAttribute.Width = reportItem.Attribute.Width;
                aggregationValueAttribute.X = reportItem.Attribute.X;
                aggregationValueAttribute.Alignment = ColumnAlignment(eDBType.NUMERIC);

                printBlock.AddChild(aggregationValueAttribute);
            }

            AddPrintBlock(printBlock);
        }

        /// <summary>
        /// Clears the helper layout's bands and applies paper settings even when the report is not
        /// generated, then adds bands in print order. Layout-referenced blocks come last and are
        /// skipped by name if already present. The serialized text keeps everything except the span
        /// from the last &lt;Properties up to the last &lt;/Part&gt;; both markers must be present.
        /// </summary>
        public string Layout()
        {
            HelperProcedure.Layout.Layout.ClearBands();
            ConfigurePaperProperties();

            if (ShouldBeGenerated)
            {
                CreatePrintBlock("HeaderBlock");
                CreatePrintBlock("FirstPageTitleBlock");
                AddFiltersPrintBlocks();
                AddRowTitlesPrintBlock();
                CreatePrintBlock("BeforeRowValuesBlock");
                AddRowValuesPrintBlocks();
                AddEvenRowValuesPrintBlocks();
                CreatePrintBlock("AfterRowValuesBlock");
                CreateAggregationPrintBlocks();
                CreatePrintBlock("FooterBlock");
                CreatePrintBlock("NotAuthorizedBlock");
                foreach (string printBlockName in ReportLayoutDefinition.GetReferencedPrintBlocks())
                    CreatePrintBlock(printBlockName);
            }

            StringWriter stringWriter = new StringWriter();
            // Requests concrete listed metadata serialization for the helper procedure's layout
            // part.
            SerializationContext context = new SerializationContext { { "KBObjectSerializationMode", SerializationMode.CONCRETE_LISTED_METADATA } };
            Services.GetService<IKnowledgeManagerService>().Serialize(this.Model, HelperProcedure.Layout, stringWriter, context);

            string layoutContent = stringWriter.ToString();
            int begin = layoutContent.LastIndexOf("<Properties", StringComparison.InvariantCulture);
            int end = layoutContent.LastIndexOf("</Part>", StringComparison.InvariantCulture);
            return layoutContent.Remove(begin, end - begin);
        }
        #endregion

        /// <summary>
        /// Adds the title and value variables for each aggregated fitted column before the base
        /// definitions.
        /// </summary>
        protected override void DefineVariables(IDictionary<string, string> varDefinitions)
        {
            foreach (ReportItem itemHelper in GetRowElements().Where(x => x.IsAggregated))
            {
                varDefinitions.AddVariable(itemHelper.AggregationTitleVariableDefinition);
                varDefinitions.AddVariable(itemHelper.AggregationValueVariableDefinition);
            }
            base.DefineVariables(varDefinitions);
        }

        /// <summary>
        /// Defines the variables that the generated code uses. These are: the layout's own
        /// variables; &amp;RowNo as NUMERIC(7) for even rows; the shared NUMERIC(3) loop counter;
        /// and boolean or enumerated description variables sized to the longest text, so Yes and No
        /// give CHARACTER(3). It also defines the multiline count and line variables, and a
        /// CHARACTER(100) text variable for each range filter.
        /// </summary>
        protected override void DefineSpecificVariableSecondsChilds(IDictionary<string, string> varDefinitions)
        {
            foreach (VariableDefinition field in this.ReportLayoutDefinition.GetVariablesDefinition())
            {
                varDefinitions.AddVariable(field);
            }
            if (ReportLayoutDefinition.HasEvenRow)
                varDefinitions.AddVariable(RowNumber, null, eDBType.NUMERIC, 7);
            if(HasMultiline || HasAggregation)
                varDefinitions.AddVariable(CurrentMultilineRow, "Current multiline row", eDBType.NUMERIC, 3);
            foreach (ReportItem reportElement in GetRowElements())
            {
                if (reportElement.IsBooleanCheckBox)
                {
                    SELDAZOGeneralSettings k2BSettings = SELDAZOGeneralSettings.Get(GridElement.Instance.Model);
                    string varDescription = Artech.Genexus.Common.Helpers.Variables.Basic(reportElement.Attribute.AttributeReference.Name, LanviRa.Utils.Variables.DefaultDescription, eDBType.CHARACTER, Math.Max(k2BSettings.GetPropertyValue<string>("CheckBoxCheckedDescription").Length, k2BSettings.GetPropertyValue<string>("CheckBoxUnchedkedDescription").Length));
                    varDefinitions.AddVariable(reportElement.Attribute.AttributeReference.Name, varDescription);
                }
                else if (reportElement.IsBooleanComboBox)
                {
                    string varDescription = Artech.Genexus.Common.Helpers.Variables.Basic(reportElement.Attribute.AttributeReference.Name, LanviRa.Utils.Variables.DefaultDescription, eDBType.CHARACTER, Math.Max(reportElement.TrueDescription.Length, reportElement.FalseDescription.Length));
                    varDefinitions.AddVariable(reportElement.Attribute.AttributeReference.Name, varDescription);
                }
                else if (IsEnumerated(reportElement.BasedOn))
                {
                    string varDescription = Artech.Genexus.Common.Helpers.Variables.Basic(reportElement.Attribute.AttributeReference.Name, LanviRa.Utils.Variables.DefaultDescription, eDBType.CHARACTER, GetDomainDescriptionMaxLength(EDBTypeHelper.GetDomain(reportElement.BasedOn)));
                    varDefinitions.AddVariable(reportElement.Attribute.AttributeReference.Name, varDescription);
                }

                if (reportElement.IsMultiLine)
                {
                    // A NUMERIC(3) count limits the tracked line count to three digits.
                    varDefinitions.AddVariable(reportElement.MultilineCountField, "", eDBType.NUMERIC, 3);
                    varDefinitions.AddVariable(reportElement.Attribute.AttributeReference.Name, "", eDBType.CHARACTER, reportElement.WidthInCharacters);
                }
            }

            if (this.IGridElement.Filter != null)
            {
                foreach (FilterAttributeElement filter in this.IGridElement.Filter.GetIItems().OfType<FilterAttributeElement>())
                {
                    if (filter.FilterType == "DateRange" || filter.FilterType == "NumericRange")
                    {
                        varDefinitions.AddVariable(filter.GetDateRangeReportValueVariableName(), null, eDBType.CHARACTER, 100);
                    }
                }
            }
        }

        protected override void DefineParametersConditions(IBaseCollection<string> conditions)
        {
            // Delegates to a freshly built parameters object.
            ParametersHelper.defineParametersCondition(conditions);
        }

        #region Layournd helper variables
        Artech.Genexus.Common.Objects.Procedure m_ReportLayoutObject;
        /// <summary>
        /// The grid mode's layout wins; otherwise the instance's default report layout is used. The
        /// lookup is cached only when it yields a procedure, because a failed cast leaves the field
        /// null and the lookup is retried on the next access.
        /// </summary>
        Artech.Genexus.Common.Objects.Procedure ReportLayoutObject
        {
            get
            {
                if (m_ReportLayoutObject == null)
                {
                    EntityKey key;
                    if (GridElement.Modes.ReportLayout != null)
                        key = GridElement.Modes.ReportLayout.Key;
                    else
                        key =GridElement.Instance.Settings.StandardActions.Report.ReportLayout.Key;
                    
                    m_ReportLayoutObject = KBObject.Get(GridElement.Instance.Model, key) as Artech.Genexus.Common.Objects.Procedure;
                }
                return m_ReportLayoutObject;
            }
        }
        Jalnora.SELDAZO.Common.Report.ReportLayoutDefinition m_reportLayoutDefinition;
        /// <summary>
        /// Parsed once from the layout procedure and reused by both code and layout generation.
        /// </summary>
        private Jalnora.SELDAZO.Common.Report.ReportLayoutDefinition ReportLayoutDefinition
        {
            get
            {
                if (m_reportLayoutDefinition == null)
                    m_reportLayoutDefinition = Jalnora.SELDAZO.Common.Report.ReportLayoutDefinition.Get(ReportLayoutObject);
                return m_reportLayoutDefinition;
            }
        }
        private Artech.Genexus.Common.Objects.Procedure m_HelperProcedure;
        /// <summary>
        /// A new procedure used only as a scratch holder for the layout being built. Layout()
        /// clears its bands on every call.
        /// </summary>
        private Artech.Genexus.Common.Objects.Procedure HelperProcedure
        {
            get
            {
                if (m_HelperProcedure == null)
                    m_HelperProcedure = new Artech.Genexus.Common.Objects.Procedure(Model);

                return m_HelperProcedure;
            }
        }
        private void AddPrintBlock(Artech.Genexus.Common.Parts.Layout.IReportBand printBlock)
        {
            // Bands are unique by case-insensitive name, and the first one added wins. A later
            // block with the same name is ignored, although its id has already been consumed.
            if (HelperProcedure.Layout.Layout.ReportBands.FirstOrDefault(x => Strings.EqualsIgnoreCase(x.Name, printBlock.Name)) == null)
                HelperProcedure.Layout.Layout.AddBand(printBlock);
        }
        #endregion
    }
}
