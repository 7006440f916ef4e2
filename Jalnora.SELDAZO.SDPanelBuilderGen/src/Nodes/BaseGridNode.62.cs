/*
 * Describes one grid in a panel designer and turns its settings into generated event code,
 * variable definitions and XML layout. The GridType getter drives most of the output: it chooses
 * the grid kind from the SDT reference, the data provider, the attribute children and the variable
 * children. GenerateLoadMethod, GetVariables, RequiresPagingVariables,
 * GenerateGridConditionsPropertyValue and InternalValidateData all branch on that kind, so the
 * load code, the variables it uses and the validation always change together. The counted load
 * variants share one shape: reset a counter, add an optional summary row, loop over the rows, run
 * the per-row hooks and then check the paging window. Layout is assembled as strings, and
 * GetGridLayout parses the grid content as XML so the attribute layout can be added inside it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using LanviRa.Resources;
using LanviRa.Utils;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [MethodDef("DefaultAction", MethodType_Enum.Generated, MethodVisibilityType_Enum.StartOfSource, "'E_GridDefaultAction{InternalName}'")]
    [MethodDef("UserDefaultAction", MethodType_Enum.UserSection, MethodVisibilityType_Enum.SameAsUC, "'U_GridDefaultAction{InternalName}'")]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.StartOfSource, "{InternalName}_SDT", true)]
    [MethodDef("SubLoadRowVars", MethodType_Enum.UserSection, MethodVisibilityType_Enum.SameAsUC, "'U_LoadRowVars{InternalName}'")]
    [MethodDef("Load", MethodType_Enum.Generated, MethodVisibilityType_Enum.StartOfSource, "{InternalName}.Load")]
    [ControlDef("Grid", ControlType_Enum.Grid, ControlVisibilityType_Enum.StartOfSource, "{InternalName}")]
    [ControlDef("GridFilter", ControlType_Enum.Grid, ControlVisibilityType_Enum.StartOfSource, "GridFilter_{InternalName}")]
    [ControlDef("GridSummary", ControlType_Enum.Grid, ControlVisibilityType_Enum.StartOfSource, "GridSummary_{InternalName}")]
    [VariableDef("LoadCount", VariableVisibilityType_Enum.StartOfSource, "LoadCount_{InternalName}", true)]
    [VariableDef("LoadRow", VariableVisibilityType_Enum.StartOfSource, "LoadRow_{InternalName}", true)]
    [VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.StartOfSource, "DP_SDT_ITEM_{InternalName}", true)]
    [VariableDef("ItemSelected", VariableVisibilityType_Enum.StartOfSource, "ItemSelected_{InternalName}", true)]
    public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
    {
        // Shows InternalName when it has text, and falls back to the base caption when
        // InternalName is null or empty.
        public override string InternalCaption => string.IsNullOrEmpty(base.InternalName) ? base.InternalCaption : base.InternalName;

        // A lazy iterator, so each enumeration creates a new layout-change command; it is the only
        // command this node offers.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandChangeGridLayout();
        }

        // Stored in the property bag under "Page", with "<default>" as its default; the editor is
        // given the listed values to choose from.
        [NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
        [DefaultValue("<default>")]
        public string Page
        {
            get { return GetPropertyValue<string>("Page"); }
            set { SetPropertyValue("Page", value); }
        }

        // Split on ';' by GetGridConditions for the inferred For each, and appended unsplit by
        // GenerateGridConditionsPropertyValue for base-table grids.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [DefaultValue("")]
        public ConditionType Conditions
        {
            get { return GetPropertyValue<ConditionType>("Conditions"); }
            set { SetPropertyValue("Conditions", value); }
        }

        // Used only by GetGridConditions, which splits StrCode on ';', so it affects only the
        // inferred For each load and never the grid conditions property value.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [DefaultValue("")]
        public Code AdvancedConditions
        {
            get { return GetPropertyValue<Code>("AdvancedConditions"); }
            set { SetPropertyValue("AdvancedConditions", value); }
        }

        // When Data has text, it is written as a "defined by" clause after the where lines of the
        // inferred For each; no other load variant reads it.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        public ParseAttributesList DefinedBy
        {
            get { return GetPropertyValue<ParseAttributesList>("DefinedBy"); }
            set { SetPropertyValue("DefinedBy", value); }
        }

        // A non-null reference makes GridType return DataProviderGrid unless GridSDT is also set,
        // and it hides BaseTrn in the property grid.
        [Category("Data Source")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(global::Jalnora.Genexus.Common.Objects.DataProvider))]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }

        // Shown only when no data provider is set and the grid has attributes; the inferred load
        // names it after "For each".
        [Category("Data Source")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(global::Jalnora.Genexus.Common.Objects.Transaction))]
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        public KBObjectReference BaseTrn
        {
            get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
            set { SetPropertyValue("BaseTrn", value); }
        }

        // Checked first in GridType, so setting it makes the grid an SDT grid whatever the data
        // provider, attributes or variables are.
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(global::Jalnora.Genexus.Common.Objects.SDT))]
        [Category("SDT")]
        public KBObjectReference GridSDT
        {
            get { return GetPropertyValue<KBObjectReference>("GridSDT"); }
            set { SetPropertyValue("GridSDT", value); }
        }

        // Empty means this grid owns its SDT variable (see GridDefinesSDT); any text is used as a
        // member path appended after the main SDT in GetSDTCollection.
        [NodePropertyDefinition]
        [Category("SDT")]
        public string LevelGridSDT
        {
            get { return GetPropertyValue<string>("LevelGridSDT"); }
            set { SetPropertyValue("LevelGridSDT", value); }
        }

        // Only Top and Bottom are acted on by the counted load variants, and only when an
        // AttributesNode child exists, which is also the rule for showing it.
        [NodePropertyDefinition]
        [Category("Grid Summary")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public SummaryLocation_Enum SummaryLocation
        {
            get { return GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }
            set { SetPropertyValue(nameof(SummaryLocation), (object)value); }
        }

        // BaseTrn is hidden while a data provider is set and otherwise shown only if grid
        // attributes exist; SummaryLocation needs an AttributesNode child; every other property
        // stays visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "BaseTrn")
            {
                if (DataProvider != null)
                {
                    return false;
                }
                return !GridAttributes.IsEmpty();
            }
            else if (propertyName == nameof(SummaryLocation))
            {
                return GetChildByType<AttributesNode>() != null;
            }

            return true;
        }

        // The table wrapper is added only when a FiltersNode has children and uses FixedPosition
        // mode. In that case the table is named after the GridFilter control, with the filters in
        // the first row and the grid in the second. In every other case the bare grid layout is
        // returned.
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            if (GetChildByType<FiltersNode>() is FiltersNode filters && !filters.Children.IsEmpty() && filters.VisualizationMode == VisualizationModeEnum.FixedPosition)
            {
                System.Text.StringBuilder layout = new System.Text.StringBuilder();
                layout.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridFilter")));
                layout.Append(SDLayoutHelper.BeginTableRow());
                layout.Append(SDLayoutHelper.BeginTableCell());
                layout.Append(filters.GetLayout(s, layoutRoot));
                layout.Append(SDLayoutHelper.EndTableCell());
                layout.Append(SDLayoutHelper.EndTableRow());
                layout.Append(SDLayoutHelper.BeginTableRow());
                layout.Append(SDLayoutHelper.BeginTableCell());
                layout.Append(GetGridLayout(s, layoutRoot));
                layout.Append(SDLayoutHelper.EndTableCell());
                layout.Append(SDLayoutHelper.EndTableRow());
                layout.Append(SDLayoutHelper.EndTable());
                return layout.ToString();
            }
            else
                return GetGridLayout(s, layoutRoot);
        }

        // Needs a FiltersNode child, because it reads the ShowFilters control and event names from
        // it; the result is a single high-priority action bar item using the image from the panel
        // settings.
        internal string GetSearchButtonLayout(XmlNode layoutRoot, LayoutSize s)
        {
            SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
            FiltersNode filters = GetChildByType<FiltersNode>();

            return SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High)
                + SDLayoutHelper.Action(filters.GetControlNameFromId("ShowFilters"), filters.GetEventNameFromId("ShowFilters"), 0, 0, string.Empty, true, InvisibleModeEnum.CollapseSpace, true, settings.ShowFiltersActionImage, null, ImagePositionEnum.AboveText, null)
                + SDLayoutHelper.EndActionBarItem();
        }

        // With attributes, the content layout must parse as one XML document holding a grid
        // element. The attribute layout is appended after that grid's existing children, and the
        // re-serialized document is returned. Without attributes, the content layout is returned
        // as it is.
        private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
        {
            if (GetChildByType<AttributesNode>() != null)
            {

                string gridLayout = GetGridContentLayout(s, layoutRoot);

                XmlDocument doc = new System.Xml.XmlDocument();
                // Assigning InnerXml throws XmlException if the content layout is not well-formed
                // XML, so every GetGridContentLayout result has to be a single rooted fragment.
                doc.InnerXml = gridLayout;

                // "//grid" matches the first grid element anywhere in document order, so nested
                // grids inside the content would not be chosen.
                var gridNode = doc.SelectSingleNode("//grid");

                string attributesLayout = GetChildByType<AttributesNode>().GetLayout(s, layoutRoot);
                gridNode.InnerXml = gridNode.InnerXml + attributesLayout;
                return doc.InnerXml;
            }
            else
            {
                return GetGridContentLayout(s, layoutRoot);
            }
        }

        // Produces an empty body; the LoadRowVars user section emitted by each load variant is
        // where the per-row code is expected to go.
        [BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
        public string GenerateLoadRowVarsSubroutine()
        {
            return string.Empty;
        }

        [BaseDesignerNodeMethodImplementer("Load")]
        public string GenerateLoadMethod()
        {
            // Every value the GridType getter can return has a case, so the null default is
            // reached only if that getter gains a new kind.
            switch (this.GridType)
            {
                case GridType_Enum.WithBaseTableWithVariables:
                case GridType_Enum.WithBaseTableOnlyAttributes:
                    return GenerateLoadMethodWithBaseTable();
                case GridType_Enum.WithoutBaseTableForEachInfered:
                    return GenerateLoadMethodInferredForeach();
                case GridType_Enum.WithoutBaseTable:
                    return GenerateLoadMethodNoBaseTable();
                case GridType_Enum.SDTGrid:
                    return GenerateLoadMethodSDTGrid();
                case GridType_Enum.DataProviderGrid:
                    return GenerateLoadMethodDataProviderGrid();
                default:
                    return null;
            }
        }

        // Only reached for DataProviderGrid, which GridType returns only when DataProvider is
        // non-null. The throw covers a reference that does not resolve to a data provider in the
        // current model.
        private string GenerateLoadMethodDataProviderGrid()
        {
            AttributesNode attributesNode = GetChildByType<AttributesNode>();
            SDForm form = FormDesignerPart.RootElement as SDForm;
            var dataProvider = DataProvider.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider;

            if (dataProvider is null)
                throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);

            StringBuilder sb = new StringBuilder();
            // The counter restarts at zero on every Load, so paging is worked out again on each
            // request.
            sb.AppendLine($"&{GetVariableNameFromId("LoadCount")} = 0");

            // The top summary row is added only on the first page (start = 0) and counts toward
            // LoadCount. With start 0 and count 10, the summary takes position 1, so data rows 2
            // to 10 pass the window: the page holds nine rows plus the summary.
            if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Top)
            {
                sb.AppendLine($"If &{form.GetVariableNameFromId("start")} = 0");
                sb.AppendLine($"{GetControlNameFromId("Grid")}.ItemLayout = \"{GetControlNameFromId("GridSummary")}\"");
                sb.AppendLine($"Load");
                sb.AppendLine($"&{GetVariableNameFromId("LoadCount")} += 1");
                sb.AppendLine($"EndIf");
            }

            // Loops over the items returned by the data provider's Udp call, with arguments built
            // by GenerateParameterOrdering from the first signature.
            sb.AppendLine($"For &{GetVariableNameFromId("DataProviderSdtItem")} in {dataProvider.Name}.Udp({GenerateParameterOrdering(dataProvider)})");
            sb.AppendLine($"&{GetVariableNameFromId("LoadCount")} += 1");
            // LoadRow starts True for each row; the generated paging block counts a row only if
            // LoadRow is still True after the user section and the LoadRowVars subroutine.
            sb.AppendLine($"&{GetVariableNameFromId("LoadRow")} = True");
            AppendInitializeInGridItemsCode(sb);
            AppendSpecificLoadCode(sb);

            UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(userMethodHelper.GetUserSectionStart());
            sb.AppendLine(userMethodHelper.GetUserSectionEnd());
            sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));

            // Without paging parameters, every row comes back and the window is applied here. With
            // start 20 and count 10, rows whose LoadCount is 21 to 30 are loaded, and count 0
            // loads every row. A rejected row decrements LoadCount, so it uses no page slot.
            if (!ParametersHelper.ContainsPagingParameters(dataProvider))
            {
                sb.AppendLine($"If &{GetVariableNameFromId("LoadRow")} = True");
                sb.AppendLine($"If (&{GetVariableNameFromId("LoadCount")} > &{form.GetVariableNameFromId("start")} and &{GetVariableNameFromId("LoadCount")} <= &{form.GetVariableNameFromId("start")} + &{form.GetVariableNameFromId("count")}) or &{form.GetVariableNameFromId("count")} = 0");
                sb.AppendLine($"Load");
                sb.AppendLine($"EndIf");
                sb.AppendLine($"Else");
                sb.AppendLine($"&{GetVariableNameFromId("LoadCount")} -= 1");
                sb.AppendLine($"EndIf");
            }
            else
            {
                sb.AppendLine($"Load");
            }

            sb.AppendLine("EndFor");

            if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Bottom)
            {
                // A data provider that pages returns at most count rows, so the limit is count.
                // Otherwise LoadCount runs past start and the limit is start plus count. Example:
                // with count 10 and 7 rows returned, 7 is below 10, so the bottom summary appears
                // as the short last page ends.
                string pageEnd = ParametersHelper.ContainsPagingParameters(dataProvider) ? $"&{form.GetVariableNameFromId("count")}" : $"&{form.GetVariableNameFromId("count")} + &{form.GetVariableNameFromId("start")}";
                sb.AppendLine($"If &{GetVariableNameFromId("LoadCount")} < {pageEnd}");
                sb.AppendLine($"{GetControlNameFromId("Grid")}.ItemLayout = \"{GetControlNameFromId("GridSummary")}\"");
                sb.AppendLine($"Load");
                sb.AppendLine($"EndIf");
            }

            return sb.ToString();
        }

        // Each grid variable node writes its own initialization text for the current grid kind, in
        // GridVariables order, before the specific load code runs.
        private void AppendInitializeInGridItemsCode(StringBuilder sb)
        {
            GridType_Enum gridType = this.GridType;

            foreach (IGridVariableNode varNode in this.GridVariables)
            {
                if (varNode is IGridVariableNode grVar)
                {
                    sb.Append(grVar.InitializeGridVariable(gridType, this));
                }
            }
        }

        // Builds the argument list from the first signature only. The array has one slot fewer
        // than ParametersCount, and slots are filled in order from the parameters other than
        // "ReturnValue" whose Object is set. Parameters with no Object neither fill a slot nor
        // advance the index. With no signature the result is empty.
        private string GenerateParameterOrdering(Jalnora.Genexus.Common.Objects.DataProvider dataprovider)
        {
            Jalnora.Genexus.Common.Objects.Signature signature = dataprovider.GetSignatures().FirstOrDefault();
            if (signature is { })
            {
                string[] parameters = new string[signature.ParametersCount - 1];//there's one parameter always, the SDT collection. We skip generating that one.

                int i = 0;
                SDForm gridform = (SDForm)FormDesignerPart.RootElement;
                foreach (Parameter param in signature.Parameters.Where(p => p.Name != "ReturnValue"))
                {
                    if (param.Object is { })
                    {
                        string paramValue = param.Name;
                        // orderby, count and skip map to the form's OrderBy, count and start
                        // variables. For a signature whose matched parameters are orderby, skip
                        // and count, the list becomes those three form variables joined with
                        // commas.
                        if (paramValue == "orderby")
                        {
                            parameters[i] = $"&{(FormDesignerPart.RootElement as SDForm).GetVariableNameFromId("OrderBy")}";
                        }
                        else if (paramValue == "count")
                        {
                            parameters[i] = $"&{gridform.GetVariableNameFromId("count")}";
                        }
                        else if (paramValue == "skip")
                        {
                            parameters[i] = $"&{gridform.GetVariableNameFromId("start")}";
                        }
                        else
                        {
                            // Any other parameter is matched to a filter whose InternalName equals
                            // the candidate name, and the filter's load-event variable is passed.
                            // A missing filter throws. With no FiltersNode at all, the slot stays
                            // null, and string.Join writes it as an empty argument.
                            FiltersNode filters = this.GetChildByType<FiltersNode>();
                            if (filters is { })
                            {
                                bool foundParameter = false;
                                string parameterName = ParametersHelper.CandidateParameterName(param);
                                foreach (FilterNode filter in filters.GetChildrenByType<FilterNode>())
                                {
                                    if (filter.InternalName == parameterName)
                                    {
                                        parameters[i] = $"&{filter.GetVariableNameForLoadEvent()}";
                                        foundParameter = true;
                                        break;
                                    }
                                }
                                if (!foundParameter)
                                    throw new SDPanelDesignerException(string.Format(Messages.ParameterValueNotFoundForParameter, param.Name));
                            }
                        }
                        i++;
                    }
                }
                return string.Join(",", parameters);
            }
            return string.Empty;
        }

        // An SDT grid gets no counter, loop or paging code; only the specific load code, the
        // LoadRowVars user section and the subroutine call.
        private string GenerateLoadMethodSDTGrid()
        {
            StringBuilder sb = new StringBuilder();
            this.AppendSpecificLoadCode(sb);
            UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(userMethodHelper.GetUserSectionStart());
            sb.AppendLine(userMethodHelper.GetUserSectionEnd());
            sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
            return sb.ToString();
        }

        // Emits a usage-tips comment block into the generated code. The variable names in it are
        // literal text, not resolved through GetVariableNameFromId, so they can differ from the
        // form's real variable names.
        private string GenerateLoadMethodNoBaseTable()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("/* Usage tips:");
            sb.AppendLine("&SearchText: Contains the text placed in the search field");
            sb.AppendLine("&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields are used");
            sb.AppendLine("&start: Contains the index of the first record that should be loaded");
            sb.AppendLine("&count: Contains the amount of records that should be loaded");
            sb.AppendLine("&OrderedBy: Contains the order in which the records should be loaded");
            sb.AppendLine("*/");

            UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(userMethodHelper.GetUserSectionStart());
            sb.AppendLine(userMethodHelper.GetUserSectionEnd());

            sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));

            return sb.ToString();
        }

        // Yields filter conditions first, then the pieces of Conditions, then the pieces of
        // AdvancedConditions. Empty pieces, such as the one after a trailing ';', are yielded too,
        // and the caller drops the blank ones.
        private IEnumerable<string> GetGridConditions()
        {
            FiltersNode filters = this.GetChildByType<FiltersNode>();
            if (filters != null && !filters.Children.IsEmpty())
            {
                foreach (string condition in filters.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data))
                {
                    yield return condition;
                }
            }

            if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data))
            {
                //Each condition in the list must be delimitered by a ;
                string[] conditions = Conditions.Data.Split(';');
                foreach (var item in conditions)
                {
                    yield return item;
                }
            }

            if (AdvancedConditions != null && !string.IsNullOrEmpty(AdvancedConditions.StrCode))
            {
                string[] conditions = AdvancedConditions.StrCode.Split(';');
                foreach (var item in conditions)
                {
                    yield return item;
                }
            }
        }

        // Used for grids with no attributes in which some variable is based on an attribute and
        // loads from it; the generated For each reads the rows itself and applies paging in code.
        private string GenerateLoadMethodInferredForeach()
        {
            SDForm form = FormDesignerPart.RootElement as SDForm;
            AttributesNode attributesNode = GetChildByType<AttributesNode>();

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine($"&{GetVariableNameFromId("LoadCount")} = 0");

            if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Top)
            {
                sb.AppendLine($"If &{form.GetVariableNameFromId("start")} = 0");
                sb.AppendLine($"{GetControlNameFromId("Grid")}.ItemLayout = \"{GetControlNameFromId("GridSummary")}\"");
                sb.AppendLine($"Load");
                sb.AppendLine($"&{GetVariableNameFromId("LoadCount")} += 1");
                sb.AppendLine($"EndIf");
            }

            // A set BaseTrn is written by its fully qualified name; without it, the bare For each
            // carries no explicit base.
            if (BaseTrn != null)
            {
                sb.AppendLine($"\r\nFor each {BaseTrn.GetFullQualifiedName(FormDesignerPart.Model)}");
            }
            else
            {
                sb.AppendLine("\r\nFor each");
            }

            // Each non-blank condition becomes its own where line, in the order GetGridConditions
            // yields them.
            foreach (string clause in GetGridConditions().Where(c => !string.IsNullOrWhiteSpace(c)))
            {
                sb.AppendLine($"where {clause}");
            }

            if (DefinedBy != null && !string.IsNullOrEmpty(DefinedBy.Data))
            {
                sb.AppendLine(string.Format("\r\n\t\tdefined by {0}", DefinedBy.Data));
            }

            sb.AppendLine($"&{GetVariableNameFromId("LoadCount")} += 1");
            sb.AppendLine($"&{GetVariableNameFromId("LoadRow")} = True");

            this.AppendInitializeInGridItemsCode(sb);
            this.AppendSpecificLoadCode(sb);

            UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(userMethodHelper.GetUserSectionStart());
            sb.AppendLine(userMethodHelper.GetUserSectionEnd());
            sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));

            // Rows before start are skipped without loading, rows inside the window are loaded,
            // and the first counted row after the window ends the loop with Exit. With start 0 and
            // count 10, rows 1 to 10 load and row 11 exits; with count 0 the first test always
            // passes, so Exit is never reached.
            sb.AppendLine($"If &{GetVariableNameFromId("LoadRow")} = True");
            {
                sb.AppendLine($"If (&{GetVariableNameFromId("LoadCount")} > &{form.GetVariableNameFromId("start")} and &{GetVariableNameFromId("LoadCount")} <= &{form.GetVariableNameFromId("start")} + &{form.GetVariableNameFromId("count")}) or &{form.GetVariableNameFromId("count")} = 0");
                sb.AppendLine($"Load");
                sb.AppendLine($"Else");
                sb.AppendLine($"If  &{GetVariableNameFromId("LoadCount")} > &{form.GetVariableNameFromId("start")} + &{form.GetVariableNameFromId("count")}");
                sb.AppendLine($"Exit");
                sb.AppendLine($"EndIf");
                sb.AppendLine($"EndIf");
            }
            sb.AppendLine($"Else");
            // A row the user code rejected by setting LoadRow to False gives back its count, so it
            // does not shift the paging window.
            sb.AppendLine($"&{GetVariableNameFromId("LoadCount")} -= 1");
            sb.AppendLine($"EndIf");

            sb.AppendLine("EndFor");

            if (attributesNode != null)
            {
                // Unlike the data provider variant, there is no server-side paging here, so the
                // limit is always start plus count.
                if (SummaryLocation == SummaryLocation_Enum.Bottom)
                {
                    sb.AppendLine($"If &{GetVariableNameFromId("LoadCount")} < &{form.GetVariableNameFromId("count")} + &{form.GetVariableNameFromId("start")}");
                    sb.AppendLine($"{GetControlNameFromId("Grid")}.ItemLayout = \"{GetControlNameFromId("GridSummary")}\"");
                    sb.AppendLine($"Load");
                    sb.AppendLine($"EndIf");
                }
            }

            return sb.ToString();
        }

        // Emits no loop, counter or paging code, unlike the inferred and data provider variants;
        // only the specific load code and the LoadRowVars hook.
        private string GenerateLoadMethodWithBaseTable()
        {
            StringBuilder sb = new StringBuilder();

            this.AppendSpecificLoadCode(sb);

            UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(userMethodHelper.GetUserSectionStart());
            sb.AppendLine(userMethodHelper.GetUserSectionEnd());

            sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));

            return sb.ToString();
        }

        // Always true, so GenerateDefaultActionMethod in this class never takes its null branch.
        public bool ShouldGenerateDefaultAction()
        {
            return true;
        }

        // Generated empty; the DefaultAction user section emitted by GenerateDefaultActionMethod
        // holds the user's code instead.
        [BaseDesignerNodeMethodImplementer("UserDefaultAction")]
        public string GenerateDefaultActionUserMethod()
        {
            return string.Empty;
        }

        // Emits the DefaultAction user section, then calls the UserDefaultAction subroutine, whose
        // name comes from the class-level method definition.
        [BaseDesignerNodeMethodImplementer("DefaultAction")]
        public string GenerateDefaultActionMethod()
        {
            if (ShouldGenerateDefaultAction())
            {
                StringBuilder sb = new StringBuilder();
                UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("DefaultAction");
                sb.AppendLine(userMethodHelper.GetUserSectionStart());
                sb.AppendLine(userMethodHelper.GetUserSectionEnd());
                sb.AppendLine("Do " + GetEventNameFromId("UserDefaultAction"));
                return sb.ToString();
            }
            else
            {
                return null;
            }
        }

        // Null for every method, so none of the generated methods declares parameters here.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // False for every method definition, so user-edited parameters are not kept on
        // regeneration.
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        // Precedence: an SDT reference, then a data provider, then grid attributes (split by
        // whether variables also exist), then no variables at all. Example: no attributes and two
        // variables, one based on an attribute with LoadFromAttribute set, give
        // WithoutBaseTableForEachInfered; if neither loads from an attribute, the result is
        // WithoutBaseTable.
        public GridType_Enum GridType
        {
            get
            {
                if (GridSDT != null)
                {
                    return GridType_Enum.SDTGrid;
                }
                else if (DataProvider != null)
                {
                    return GridType_Enum.DataProviderGrid;
                }
                else if (!this.GridAttributes.IsEmpty())
                {
                    if (!this.GridVariables.IsEmpty())
                    {
                        return GridType_Enum.WithBaseTableWithVariables;
                    }
                    else
                    {
                        return GridType_Enum.WithBaseTableOnlyAttributes;
                    }
                }
                else if (this.GridVariables.IsEmpty())
                {
                    return GridType_Enum.WithoutBaseTable;
                }
                else if (this.GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.Attribute && varNode.LoadFromAttribute))
                {
                    return GridType_Enum.WithoutBaseTableForEachInfered;
                }
                else
                {
                    return GridType_Enum.WithoutBaseTable;
                }
            }
        }

        // Only base-table grids get a value; every other kind returns null. Each non-empty filter
        // condition is written on its own line ending in ';', followed by Conditions exactly as
        // entered. The result goes to BeginGridData in AppendGridData.
        public string GenerateGridConditionsPropertyValue()
        {
            if (this.GridType == GridType_Enum.WithBaseTableOnlyAttributes || this.GridType == GridType_Enum.WithBaseTableWithVariables)
            {
                StringBuilder sb = new StringBuilder();

                FiltersNode filters = this.GetChildByType<FiltersNode>();
                if (filters is { } && filters.GetChildrenByType<FilterNode>().Count() > 0)
                {
                    foreach (FilterNode filter in filters.GetChildrenByType<FilterNode>())
                    {
                        if (!string.IsNullOrEmpty(filter.Condition.Data))
                        {
                            sb.AppendLine(filter.Condition.Data + ";");
                        }
                    }
                }

                if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data))
                {
                    sb.AppendLine(Conditions.Data);
                }

                return sb.ToString();
            }
            else
            {
                return null;
            }
        }

        // Yields variables lazily. Each FormVariable id matches a VariableDef id on the class
        // (DataProviderSdtItem, LoadCount, LoadRow, SDTVariable, ItemSelected), which ties each
        // variable to its templated name.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            GridType_Enum gridType = this.GridType;

            if (gridType == GridType_Enum.DataProviderGrid)
            {
                KBModel model = FormDesignerPart.Model;
                // The row variable is typed from the data provider's OutputSDT. With
                // OutputCollection set it takes the SDT itself; otherwise it takes the root's
                // collection item level.
                SDT outputSdt = DataProvider.GetKBObject(model).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
                bool outputCollection = DataProvider.GetKBObject(model).GetPropertyValue<bool>("OutputCollection");
                Variable sdtItemVariable = new Variable(varsPart);
                if (outputCollection)
                {
                    VariableGenerationHelper.DefineVariableOnSDT(sdtItemVariable, outputSdt);
                }
                else
                {
                    string levelName = outputSdt.SDTStructure.Root.CollectionItemName;
                    VariableGenerationHelper.DefineVariableOnSDTLevel(sdtItemVariable, outputSdt, levelName);
                }
                yield return new FormVariable(sdtItemVariable, "DataProviderSdtItem");
            }

            // LoadCount and LoadRow are created only for the two kinds whose load code reads and
            // writes them.
            if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
            {
                Variable loadCountVariable = new Variable(varsPart);
                loadCountVariable.Type = eDBType.NUMERIC;
                yield return new FormVariable(loadCountVariable, "LoadCount");

                Variable loadRowVariable = new Variable(varsPart);
                loadRowVariable.Type = eDBType.Boolean;
                yield return new FormVariable(loadRowVariable, "LoadRow");
            }

            // A grid that owns its SDT gets a variable typed on the referenced SDT; grids with a
            // level name use the SDT of their definer instead.
            if (this.GridDefinesSDT())
            {
                Variable sdtVariable = new Variable(varsPart);
                SDT gridSdt = GridSDT.GetKBObject(FormDesignerPart.Model) as SDT;
                VariableGenerationHelper.DefineVariableOnSDT(sdtVariable, gridSdt);
                yield return new FormVariable(sdtVariable, "SDTVariable");
            }

            if (this.ContainsSelectionVariableInLayout())
            {
                Variable itemSelectedVariable = new Variable(varsPart);
                itemSelectedVariable.Type = eDBType.Boolean;
                yield return new FormVariable(itemSelectedVariable, "ItemSelected");
            }
        }

        // True for the three kinds whose load is not handled by a base table; base-table and SDT
        // grids need no start or count variables.
        public bool RequiresPagingVariables()
        {
            GridType_Enum gridType = this.GridType;
            return gridType == GridType_Enum.WithoutBaseTable
                || gridType == GridType_Enum.WithoutBaseTableForEachInfered
                || gridType == GridType_Enum.DataProviderGrid;
        }

        // Search variables are needed only in Search mode and only if at least one filter exists;
        // an empty FiltersNode returns false.
        public bool RequiresSearchVariables()
        {
            FiltersNode filters = this.GetChildByType<FiltersNode>();
            if (filters != null && filters.VisualizationMode == VisualizationModeEnum.Search)
            {
                return !filters.GetChildrenByType<FilterNode>().IsEmpty();
            }
            return false;
        }

        // Depends only on OnDemand mode, so it is true even when the FiltersNode has no filters.
        public bool RequiresSearchAction()
        {
            FiltersNode filters = this.GetChildByType<FiltersNode>();
            return filters != null && filters.VisualizationMode == VisualizationModeEnum.OnDemand;
        }

        // The grid data element carries the base-table conditions, which may be null. Its search
        // block is always emitted and lists each filter's variable only in Search mode with at
        // least one filter, so in other modes the block is empty.
        internal void AppendGridData(StringBuilder sb)
        {
            FiltersNode filters = this.GetChildByType<FiltersNode>();
            sb.Append(SDLayoutHelper.BeginGridData(GetControlNameFromId("Grid"), GenerateGridConditionsPropertyValue()));
            sb.Append(SDLayoutHelper.BeginGridDataSearch());

            if (filters != null && !filters.Children.IsEmpty() && filters.VisualizationMode == VisualizationModeEnum.Search)
            {
                foreach (FilterNode filter in filters.GetChildrenByType<FilterNode>())
                {
                    sb.Append(SDLayoutHelper.GridDataAttribute(string.Format("&{0}", filter.GetVariableNameFromId("FilterVariable")), filter.Name));
                }
            }

            sb.Append(SDLayoutHelper.EndGridDataSearch());
            sb.Append(SDLayoutHelper.EndGridData());
        }

        // Builds the collection expression for this grid: with main SDT M and level L it returns
        // "&M.L", and with no level it returns "&M".
        internal string GetSDTCollection()
        {
            string sdt = "&" + GetMainSDT();
            if (!string.IsNullOrEmpty(LevelGridSDT))
            {
                return sdt + "." + this.LevelGridSDT;
            }
            else
            {
                return sdt;
            }
        }

        // A grid that owns its SDT returns its own variable. Otherwise it asks SDTHandlingHelper
        // for the defining node: a grid definer is resolved the same way, recursively, and an
        // attributes definer supplies its level SDT. A missing or other definer throws.
        internal string GetMainSDT()
        {
            if (GridDefinesSDT())
            {
                return GridSDTVariableName();
            }

            BaseDesignerNode definer = SDTHandlingHelper.GetSDTDefinerNode(this);

            if (definer == null)
            {
                throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.Name));
            }
            else
            {
                if (definer is BaseGridNode)
                {
                    return (definer as BaseGridNode).GetMainSDT();
                }
                else if (definer is AttributesNode)
                {
                    return (definer as AttributesNode).GetLevelSDT();
                }
                else
                {
                    throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.Name));
                }
            }
        }

        // True only for an SDT grid with no level name; an SDT grid with a level reads its data
        // from an enclosing definer instead.
        internal bool GridDefinesSDT()
        {
            if (this.GridType == GridType_Enum.SDTGrid && string.IsNullOrEmpty(this.LevelGridSDT))
                return true;
            else
                return false;
        }


        // Resolves the name declared by the SDTVariable definition on the class.
        internal string GridSDTVariableName() =>  (string)GetVariableNameFromId("SDTVariable");

        // Only data provider grids are validated here; every other kind passes.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (this.GridType == GridType_Enum.DataProviderGrid)
            {
                return ValidateDataProviderGrid(output);
            }

            return true;
        }

        // Checks every variable rather than stopping at the first mismatch, so one run reports all
        // variables flagged LoadFromDataProvider whose name matches no leaf of the output SDT.
        private bool ValidateDataProviderGrid(OutputMessages output)
        {
            bool valid = true;
            var names = GetValidNamesFromDataProvider();

            foreach (var varNode in GridVariables)
            {
                if (varNode.LoadFromDataProvider && !names.Contains(varNode.InternalName))
                {
                    output.Add(new OutputError(string.Format(Messages.VariableDoesNotMatchSDTMember, varNode.InternalName, DataProvider.GetFullQualifiedName(FormDesignerPart.Model))));
                    valid = false;
                }
            }

            return valid;
        }

        // Collects the names of the leaf items that GetItems returns from the output SDT's root;
        // List.Contains then compares them with ordinal, case-sensitive string equality.
        private List<string> GetValidNamesFromDataProvider()
        {
            var names = new List<string>();
            var sdt = DataProvider
                .GetKBObject(((KBObjectPart)FormDesignerPart).Model)
                .GetPropertyValue<KBObjectReference>("OutputSDT")
                .GetKBObject(((KBObjectPart)FormDesignerPart).Model) as SDT;
            var leafItems = sdt.SDTStructure.Root.GetItems<SDTItem>().Where(i => i.IsLeafItem);

            foreach (var item in leafItems)
            {
                names.Add(item.Name);
            }

            return names;
        }

        public override int GetHelpPageId()
        {
            return 20912;
        }
    }
}
