/*
 * Builds the text of a grid's Load event for three kinds of grid source: a data provider, an SDT,
 * or no base table. For a data provider, the method resets a per-grid row counter and may emit a
 * summary row. It then maps filter edit controls onto the provider's parameters, runs a user hook,
 * and loops over the provider's items. Each item is copied into the grid variables and loaded
 * either unconditionally or inside the form's start/count window. All three variants emit the SDT
 * copy or a user LoadRowVars region followed by the SubLoadRowVars call. Helpers append to a
 * shared StringBuilder, and start and count are read through the root SDForm.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Model;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.SDUI.Actions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.SDPanelBuilderGen.Constants;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Enums;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.SDUI;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    // The names passed to PlaceHolder and Attribute below, such as LoadCount, LoadRow or
    // GridSummary, are the names declared in these attributes, whose templates embed
    // {InternalName} so that each grid gets its own variables and controls.
    [ControlDef("GridSummary", ControlType_Enum.SingleLine, ControlVisibilityType_Enum.Operational, "GridSummary_{InternalName}", false)]
    [MethodDef("Load", MethodType_Enum.Special, MethodVisibilityType_Enum.Operational, "{InternalName}.Load", false)]
    [ControlDef("Grid", ControlType_Enum.SingleLine, ControlVisibilityType_Enum.Operational, "{InternalName}", false)]
    [ControlDef("GridFilter", ControlType_Enum.SingleLine, ControlVisibilityType_Enum.Operational, "GridFilter_{InternalName}", false)]
    [MethodDef("DefaultAction", MethodType_Enum.Special, MethodVisibilityType_Enum.Operational, "'E_GridDefaultAction{InternalName}'", false)]
    [MethodDef("SubLoadRowVars", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_LoadRowVars{InternalName}'", false)]
    [MethodDef("UserDefaultAction", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_GridDefaultAction{InternalName}'", false)]
    [MethodDef("PrepareDataProvider", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_PrepareDataProvider({InternalName})'", true)]
    [VariableDef("LoadRow", VariableVisibilityType_Enum.Internal, "LoadRow_{InternalName}", true)]
    [VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Internal, "DP_SDT_ITEM_{InternalName}", true)]
    [VariableDef("LoadCount", VariableVisibilityType_Enum.Internal, "LoadCount_{InternalName}", true)]
    [VariableDef("ItemSelected", VariableVisibilityType_Enum.Internal, "ItemSelected_{InternalName}", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Internal, "{InternalName}_SDT", true)]
    public abstract partial class BaseGridNode :
        BaseDesignerNode,
        IMethodsGenerator,
        IVariablesGenerator,
        ISDLayoutGenerator,
        INodeIsVisibleProperty,
        IDynamicVariablesGenerator
    {
        // Emits the Load event for a grid fed by a data provider: an optional top summary,
        // parameter setup, a For loop over the provider's Udp result with per-row paging, and an
        // optional bottom summary.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string GenerateLoadMethodDataProviderGrid()
        {
            var attributes = GetChildByType<AttributesNode>();
            var form = ((IModelNode)this).Root as SDForm;
            // A DataProvider that is null or of another type ends generation with the exception
            // below, before anything is written.
            var dataprovider = Model.DataProvider as Jalnora.Genexus.Common.Objects.DataProvider;

            if (dataprovider == null)
                throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException("The data provider of the grid could not be found.");

            StringBuilder sb = new StringBuilder();
            // LoadCount is reset on every run and counts the rows accepted so far, including those
            // before the current page.
            AppendLine(sb, $"&{this.PlaceHolder("LoadCount")} = 0");

            if (attributes != null && this.SummaryLocation == SummaryLocation_Enum.Top)
            {
                // The top summary row is emitted only on the first page, where &start is 0. Its slot
                // is counted in LoadCount on every page, so with manual paging one data row fewer
                // fits into the first page.
                AppendLine(sb, $"If &{form.PlaceHolder("start")} = 0");
                AppendLine(sb, $"{this.Attribute("Grid")}.ItemLayout = \"{this.Attribute("GridSummary")}\"");
                AppendLine(sb, "Load");
                AppendLine(sb, "EndIf");
                AppendLine(sb, $"&{this.PlaceHolder("LoadCount")} += 1");
            }

            // The parameter variables must be assigned before the Udp call that reads them.
            AppendDataproviderFilterMapping(sb);

            // The PrepareDataProvider hook runs after the filter mapping, so it sees the filter
            // values already in the parameter variables.
            AppendLine(sb, $"Do {MethodParser.GenerateMethodCall(this, "PrepareDataProvider")}");

            AppendLine(sb, $"For &{this.PlaceHolder("DataProviderSdtItem")} in {dataprovider.Name}.Udp({GenerateParameterOrdering(dataprovider)})");

            AppendLine(sb, $"&{this.PlaceHolder("LoadCount")} += 1");

            // LoadRow is set to True before the user code and SubLoadRowVars run, so that code can
            // set it to False to drop the row.
            AppendLine(sb, $"&{this.PlaceHolder("LoadRow")} = True");

            AppendInitializeInGridItemsCode(sb);

            AppendSDTToGridItemsCode(sb);

            // Emits an empty LoadRowVars user region, marked only by its header and footer, after
            // the item has been copied into the grid variables.
            var userGenerator = new UserMethodGeneratorHelper("LoadRowVars");
            AppendLine(sb, userGenerator.GenerateHeaderCode());
            AppendLine(sb, userGenerator.GenerateFooterCode());

            AppendLine(sb, $"Do {MethodParser.GenerateMethodCall(this, "SubLoadRowVars")}");

            // When the data provider pages by itself, every row it returns belongs to the page, so
            // it is loaded without the start and count window. A &LoadRow of False still skips
            // the row on this branch.
            if (DataProviderHandlesPaging(dataprovider))
            {
                AppendLine(sb, $"If &{this.PlaceHolder("LoadRow")} = True");
                AppendLine(sb, "Load");
                AppendLine(sb, "EndIf");
                AppendLine(sb, "EndFor");
            }
            else
            {
                AppendLine(sb, $"If &{this.PlaceHolder("LoadRow")} = True");

                // With &start 10 and &count 10, only rows whose LoadCount is 11 through 20 are
                // loaded; a &count of 0 loads every row.
                AppendLine(sb, $"If (&{this.PlaceHolder("LoadCount")} > &{form.PlaceHolder("start")} and &{this.PlaceHolder("LoadCount")} <= &{form.PlaceHolder("start")} + &{form.PlaceHolder("count")}) or &{form.PlaceHolder("count")} = 0");

                AppendLine(sb, "Load");
                AppendLine(sb, "EndIf");
                AppendLine(sb, "Else");
                // A rejected row is uncounted again, so rows skipped through LoadRow do not shift
                // the paging window.
                AppendLine(sb, $"&{this.PlaceHolder("LoadCount")} -= 1");
                AppendLine(sb, "EndIf");
                AppendLine(sb, "EndFor");
            }

            if (attributes != null && this.SummaryLocation == SummaryLocation_Enum.Bottom)
            {
                // The bottom summary row is loaded when the final LoadCount stays below &count;
                // for example, 7 accepted rows with &count 10 give 7 < 10, so the summary is
                // added.
                AppendLine(sb, $"If &{this.PlaceHolder("LoadCount")} < &{form.PlaceHolder("count")}");
                AppendLine(sb, $"{this.Attribute("Grid")}.ItemLayout = \"{this.Attribute("GridSummary")}\"");
                AppendLine(sb, "Load");
                AppendLine(sb, "EndIf");
            }

            return sb.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void AppendDataproviderFilterMapping(StringBuilder sb)
        {
            // Only parameters that are not predefined get an assignment; the predefined ones are
            // passed as they are by GenerateParameterOrdering.
            foreach (var parameter in Jalnora.SELDAZO.Common.Helpers.Parameters.DataProviders.NotPredefinedParameters(Model.DataProvider as Jalnora.Genexus.Common.Objects.DataProvider))
            {
                var expectedParameterName = parameter.Name;
                var filtersNode = GetChildByType<FiltersNode>();
                FilterNode filter = null;
                if (filtersNode != null)
                    filter = filtersNode.GetChildrenByType<FilterNode>().FirstOrDefault(delegate (FilterNode filterNode) 
                        {
                            // A filter matches when its ColumnName equals the parameter name, and
                            // the first match wins.
                            return filterNode.PropertyGet(FilterProperty.ColumnName) == expectedParameterName;
                        });

                // Without a matching filter the parameter variable is emptied, so a value left
                // from an earlier run is not passed on.
                if (filter != null)
                    AppendLine(sb, $"&{this.PlaceHolder(parameter.ParmRule.ToString())} = &{filter.Attribute(ControlName_EditControl)}");
                else
                    AppendLine(sb, $"&{this.PlaceHolder(parameter.ParmRule.ToString())}.SetEmpty()");
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void AppendInitializeInGridItemsCode(StringBuilder sb)
        {
            // The grid type is read once and handed to every grid variable's generator.
            var gridType = GridType;

            foreach (var gridVariableNode in GridVariables)
            {
                // Append rather than AppendLine is used here, so each generated fragment goes in
                // exactly as returned.
                sb.Append(gridVariableNode.GenerateGridItemInitializationCode(gridType, this));
            }
        }
        // Builds the comma-separated argument list for the Udp call, with one argument for every
        // provider parameter, predefined ones included, in the order the helper returns them.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string GenerateParameterOrdering(Jalnora.Genexus.Common.Objects.DataProvider dataprovider)
        {
            // The direct cast throws if the root is not an SDForm, whereas the load method above
            // uses as.
            var form = (SDForm)((IModelNode)this).Root;

            return string.Join(", ", Jalnora.SELDAZO.Common.Helpers.Parameters.DataProviders.Parameters(dataprovider).Select(parameter => GetParameterArgument(parameter, form)));
        }

        // For an SDT grid, emits only the copy from the SDT into the grid items, the user region
        // and the SubLoadRowVars call, without filters, paging or summary rows.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string GenerateLoadMethodSDTGrid()
        {
            StringBuilder sb = new StringBuilder();
            AppendSDTToGridItemsCode(sb);

            var userGenerator = new UserMethodGeneratorHelper("LoadRowVars");
            AppendLine(sb, userGenerator.GenerateHeaderCode());

            AppendLine(sb, userGenerator.GenerateFooterCode());

            AppendLine(sb, $"Do {MethodParser.GenerateMethodCall(this, "SubLoadRowVars")}");

            return sb.ToString();
        }
        // For a grid with no base table, emits a comment block describing the paging and search
        // variables, followed by an empty user region and the SubLoadRowVars call.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        string GenerateLoadMethodNoBaseTable()
        {
            var sb = new StringBuilder();
            AppendLine(sb, "/* Usage tips:");
            AppendLine(sb, "&SearchText: Contains the text placed in the search field");
            AppendLine(sb, "&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields are used");
            AppendLine(sb, "&start: Contains the index of the first record that should be loaded");
            AppendLine(sb, "&count: Contains the amount of records that should be loaded");
            AppendLine(sb, "&OrderedBy: Contains the order in which the records should be loaded");
            AppendLine(sb, "*/");

            var userGenerator = new UserMethodGeneratorHelper("LoadRowVars");
            AppendLine(sb, userGenerator.GenerateHeaderCode());
            AppendLine(sb, userGenerator.GenerateFooterCode());

            AppendLine(sb, $"Do {MethodParser.GenerateMethodCall(this, "SubLoadRowVars")}");

            return sb.ToString();
        }

        // Yields lines of nested If/ElseIf conditions that compare data provider counts against
        // the row limit placeholder. Nothing runs until the sequence is enumerated, and the lines
        // always come in this fixed order.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private IEnumerable<string> GetGridConditions()
        {
            string footerMethodName = MethodParser.GenerateMethodCall(this, "FooterEvents");

            // The record-count variable's name has the FooterEvents call text embedded in it, so
            // it is tied to this grid's footer method.
            yield return $"If &DataProviderTotalCount>{this.PlaceHolder(PlaceHolders.DATAPROVIDER_ROWLIMIT_CONSTANT)}";
            yield return $"If &TotalRecords{footerMethodName}%RecordCount>{this.PlaceHolder(PlaceHolders.DATAPROVIDER_ROWLIMIT_CONSTANT)}";
            yield return $"If &TotalRecords{footerMethodName}%RecordCount<=&DataProviderTotalCount-{this.PlaceHolder(PlaceHolders.DATAPROVIDER_ROWLIMIT_CONSTANT)}";
            yield return $"EndIf";
            yield return $"ElseIf &DataProviderTotalRecords<={this.PlaceHolder(PlaceHolders.DATAPROVIDER_ROWLIMIT_CONSTANT)}";
            yield return $"Endif";
        }
    }
}
