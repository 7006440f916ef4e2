/*
 * Generates the code, layout markup, variables and checks for a grid node in a panel designer. The
 * GridType property picks one of five grid kinds from the node's own properties and its children,
 * and that kind drives almost everything else. For each kind GenerateLoadMethod builds a different
 * Load event body, GetVariables declares the variables that body uses, RequiresPagingVariables
 * says whether paging variables are needed, and InternalValidateData applies its checks. GetLayout
 * and AppendGridData turn the child Filters, Orders and Attributes nodes into layout markup:
 * filter bar, grid data block and summary row.
 */
using Artech.Architecture.Common;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Events;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Core.FileTypes.Attribute;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Diagnostics;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.SELDAZO.Common.SynergyPatterns;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Configuration;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Packages.Patterns.WorkWithDevices;
using Artech.Packages.Patterns.WorkWithDevices.Core;
using Artech.Packages.Patterns.WorkWithDevices.Core.Diagnostics;
using Artech.Packages.Patterns.WorkWithDevices.Helpers;
using Artech.Packages.Patterns.WorkWithDevices.UI;
using GarmeLin.WorkWithDevices.Common;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    // The ids declared here, such as Grid, GridSummary, LoadCount, LoadRow, DataProviderSdtItem
    // and SDTVariable, are the ones passed to GetControlNameFromId, GetVariableNameFromId and
    // GetEventNameFromId below. Each name template contains {InternalName}, so two grids on one
    // panel get different names for the same id. The methods marked with
    // BaseDesignerNodeMethodImplementer give the bodies for the MethodDef ids declared here.
    [ControlDef("Grid", ControlType_Enum.Grid, ControlVisibilityType_Enum.General, "{InternalName}")]
    [VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.General, "DP_SDT_ITEM_{InternalName}", true)]
    [ControlDef("GridFilter", ControlType_Enum.Grid, ControlVisibilityType_Enum.General, "GridFilter_{InternalName}")]
    [ControlDef("GridSummary", ControlType_Enum.Grid, ControlVisibilityType_Enum.General, "GridSummary_{InternalName}")]
    [VariableDef("ItemSelected", VariableVisibilityType_Enum.General, "ItemSelected_{InternalName}", true)]
    [VariableDef("LoadRow", VariableVisibilityType_Enum.General, "LoadRow_{InternalName}", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("SubLoadRowVars", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_LoadRowVars{InternalName}'")]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("DefaultAction", MethodType_Enum.External, MethodVisibilityType_Enum.Internal, "'E_GridDefaultAction{InternalName}'")]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("UserDefaultAction", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_GridDefaultAction{InternalName}'")]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.General, "{InternalName}_SDT", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Load", MethodType_Enum.External, MethodVisibilityType_Enum.Internal, "{InternalName}.Load")]
    [VariableDef("LoadCount", VariableVisibilityType_Enum.General, "LoadCount_{InternalName}", true)]
    public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
    {
        // Shows InternalName when it is set; for a null or empty InternalName it falls back to the
        // base caption.
        public override string InternalCaption
        {
            get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
        }

        // Offers a single command, which changes the grid layout.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandChangeGridLayout();
        }

        // The allowed values are the two fixed tokens <default> and <unlimited>, plus any other
        // text.
        [DefaultValue("<default>")]
        [NodePropertyDefinition(Values = @"{<default>;<unlimited>;*}")]
        public string Page
        {
            get { return GetPropertyValue<string>("Page"); }
            set { SetPropertyValue("Page", value); }
        }

        // Holds plain conditions separated by semicolons. GetGridConditions turns them into where
        // clauses, and GenerateGridConditionsPropertyValue copies them as they are.
        [DefaultValue("")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        public ConditionType Conditions
        {
            get { return GetPropertyValue<ConditionType>("Conditions"); }
            set { SetPropertyValue("Conditions", value); }
        }

        [DefaultValue("")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        public Code AdvancedConditions
        {
            get { return GetPropertyValue<Code>("AdvancedConditions"); }
            set { SetPropertyValue("AdvancedConditions", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        public ParseAttributesList DefinedBy
        {
            get { return GetPropertyValue<ParseAttributesList>("DefinedBy"); }
            set { SetPropertyValue("DefinedBy", value); }
        }

        // When set and GridSDT is not set, the grid becomes a DataProviderGrid, and the provider's
        // signature decides the arguments passed in the generated For loop.
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        [Category("Data Source")]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }

        // Used only by the inferred For each load, where it names the base transaction.
        // IsVisibleProperty hides it while a DataProvider is set.
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Transaction))]
        [Category("Data Source")]
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        public KBObjectReference BaseTrn
        {
            get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
            set { SetPropertyValue("BaseTrn", value); }
        }

        // When set, this has the highest precedence in GridType and makes the grid an SDTGrid,
        // even if DataProvider is also set.
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(SDT))]
        [Category("SDT")]
        public KBObjectReference GridSDT
        {
            get { return GetPropertyValue<KBObjectReference>("GridSDT"); }
            set { SetPropertyValue("GridSDT", value); }
        }

        // Resolves GridSDT against the designer part's model. It gives null when no SDT is
        // referenced or the reference does not resolve to an SDT.
        public SDT BasedOnSdtObject
        {
            get
            {
                return GridSDT?.GetKBObject(FormDesignerPart.Model) as SDT;
            }
        }

        // Names a level inside the grid SDT. When it is empty the grid itself defines the SDT
        // variable (see GridDefinesSDT); otherwise GetSDTCollection appends it to the main SDT
        // name.
        [NodePropertyDefinition]
        [Category("SDT")]
        public string LevelGridSDT
        {
            get { return GetPropertyValue<string>("LevelGridSDT"); }
            set { SetPropertyValue("LevelGridSDT", value); }
        }

        // Only has an effect when an AttributesNode child exists. Top loads the summary row before
        // the data rows, and Bottom loads it after them.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Grid Summary")]
        public SummaryLocation_Enum SummaryLocation
        {
            get {
                return GetPropertyValue<SummaryLocation_Enum>("SummaryLocation");
            }
            set
            {
                SetPropertyValue("SummaryLocation", value);
            }
        }

        // Any property not named here stays visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // BaseTrn is hidden while a DataProvider is set, and it is shown only when the grid
            // has grid attributes.
            if (propertyName == "BaseTrn")
            {
                if (DataProvider != null)
                {
                    return false;
                }
                return !GridAttributes.IsEmpty();
            }
            // A summary location makes sense only when there is an AttributesNode child, since
            // that child supplies the summary layout.
            if (propertyName == "SummaryLocation")
            {
                return GetChildByType<AttributesNode>() != null;
            }
            return true;
        }

        // Gives the grid layout alone when there are no filters or the filters are not in
        // FixedPosition mode. For fixed filters it gives a two-row table named after the
        // GridFilter control, with the filters in the first row and the grid in the second.
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            FiltersNode filtersNode = GetChildByType<FiltersNode>();
            if (filtersNode == null || filtersNode.Children.IsEmpty())
            {
                return GetGridLayout(s, layoutRoot);
            }
            else if (filtersNode.VisualizationMode == VisualizationModeEnum.FixedPosition)
            {
                // The filter row must come before the grid row, so the filters appear above the
                // grid.
                StringBuilder layout = new StringBuilder();
                layout.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridFilter")));
                layout.Append(SDLayoutHelper.BeginTableRow());
                layout.Append(SDLayoutHelper.BeginTableCell());
                layout.Append(filtersNode.GetLayout(s, layoutRoot));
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
            return GetGridLayout(s, layoutRoot);
        }

        // Expects a FiltersNode child, because the action is bound to that node's ShowFilters
        // control and event. The result is one high-priority action bar item, and its image comes
        // from the panel designer settings.
        internal string GetSearchButtonLayout(XmlNode layoutRoot, LayoutSize s)
        {
            SDPanelDesignerSettings panelDesignerSettings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
            FiltersNode filtersNode = GetChildByType<FiltersNode>();
            return SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High)
                + SDLayoutHelper.Action(filtersNode.GetControlNameFromId("ShowFilters"), filtersNode.GetEventNameFromId("ShowFilters"),
                0, 0, string.Empty,
                true,
                InvisibleModeEnum.CollapseSpace,
                true,
                panelDesignerSettings.ShowFiltersActionImage,
                null,
                ImagePositionEnum.AboveText,
                null)
            + SDLayoutHelper.EndActionBarItem();
        }

        // Adds the AttributesNode summary markup inside the grid element of the content layout.
        // The content layout must be well-formed XML that holds a grid element, and the summary
        // must be valid as inner XML.
        private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
        {
            string layout = (string)GetGridContentLayout(s, layoutRoot);
            AttributesNode attributesNode = GetChildByType<AttributesNode>();
            if (attributesNode == null)
            {
                return layout;
            }
            XmlDocument doc = new XmlDocument();
            doc.InnerXml = layout;
            // The //grid query picks the first grid element in document order, so the summary goes
            // into the outermost or earliest grid.
            XmlNode gridNode = doc.SelectSingleNode("//grid");
            string summary = (string)attributesNode.GetLayout(s, layoutRoot);
            // The summary is appended after the grid's existing children, so it ends up as the
            // grid's last content.
            gridNode.InnerXml = gridNode.InnerXml + summary;
            return doc.InnerXml;
        }

        [BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
        public string GenerateLoadRowVarsSubroutine()
        {
            return string.Empty;
        }

        // Chooses the Load body from GridType.
        [BaseDesignerNodeMethodImplementer("Load")]
        public string GenerateLoadMethod()
        {
            switch (GridType)
            {
                case GridType_Enum.WithBaseTable:
                    return GenerateLoadMethodWithBaseTable();
                case GridType_Enum.WithoutBaseTableForEachInfered:
                    return GenerateLoadMethodInferredForeach();
                case GridType_Enum.WithoutBaseTable:
                    return GenerateLoadMethodNoBaseTable();
                case GridType_Enum.SDTGrid:
                    return GenerateLoadMethodSDTGrid();
                case GridType_Enum.DataProviderGrid:
                    return GenerateLoadMethodDataProviderGrid();
                // Any GridType value not listed here gives null, meaning no Load body.
                default:
                    return null;
            }
        }

        #region GenerateLoadMethods

        // Builds a Load body that loops over the output of the configured data provider. LoadCount
        // numbers the rows, and when the provider has no paging parameters the generated code
        // itself keeps only the rows in the start/count window. It throws when DataProvider does
        // not resolve to a data provider.
        private string GenerateLoadMethodDataProviderGrid()
        {
            AttributesNode attributesNode = GetChildByType<AttributesNode>();
            SDForm sdForm = FormDesignerPart.RootElement as SDForm;

            DataProvider dataProvider = DataProvider.GetKBObject(FormDesignerPart.Model) as DataProvider;
            if (dataProvider == null)
            {
                throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);
            }
            StringBuilder sb = new StringBuilder();
            // LoadCount is reset to zero before any row so the window checks count from the first
            // row. LoadCount and LoadRow are declared by GetVariables for this grid type.
            sb.AppendLine($"&{GetVariableNameFromId("LoadCount")} = 0");

            // The summary row is loaded only on the first page (start = 0). It is counted in
            // LoadCount, so it takes one of the page's slots.
            if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Top)
            {
                sb.AppendLine($"If &{sdForm.GetVariableNameFromId("start")} = 0");
                sb.AppendLine($"{GetControlNameFromId("Grid")}.ItemLayout = \"{GetControlNameFromId("GridSummary")}\"");
                sb.AppendLine("Load");
                sb.AppendLine($"&{GetVariableNameFromId("LoadCount")} += 1");
                sb.AppendLine("EndIf");
            }

            // The provider's arguments come from GenerateParameterOrdering, so paging, order and
            // filter values are passed in the order of the provider's signature.
            sb.AppendLine($"For &{GetVariableNameFromId("DataProviderSdtItem")} in {dataProvider.Name}.Udp({GenerateParameterOrdering(dataProvider)})");
            sb.AppendLine($"&{GetVariableNameFromId("LoadCount")} += 1");
            // LoadRow starts True for each row. The user row-vars subroutine can set it False to
            // reject the row.
            sb.AppendLine($"&{GetVariableNameFromId("LoadRow")} = True");

            // Grid variables are initialised before the specific load code and the user section
            // run, so user code sees values that are already filled in.
            AppendInitializeInGridItemsCode(sb);
            AppendSpecificLoadCode(sb);

            // Emits an empty user section between the helper's start and end markers, then a Do
            // call to the row-vars subroutine.
            UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());
            sb.AppendLine($"Do {GetEventNameFromId("SubLoadRowVars")}");

            // Without paging parameters the provider returns every row, so the generated code
            // filters by window. With count = 0 every row loads. For example, start = 10 and count
            // = 5 load only the rows whose LoadCount is 11 to 15.
            if (!ParametersHelper.ContainsPagingParameters(dataProvider))
            {
                sb.AppendLine($"If &{GetVariableNameFromId("LoadRow")} = True");
                sb.AppendLine($"If (&{GetVariableNameFromId("LoadCount")} > &{sdForm.GetVariableNameFromId("start")} and &{GetVariableNameFromId("LoadCount")} <= &{sdForm.GetVariableNameFromId("start")} + &{sdForm.GetVariableNameFromId("count")}) or &{sdForm.GetVariableNameFromId("count")} = 0");
                sb.AppendLine("Load");
                sb.AppendLine("EndIf");
                sb.AppendLine("Else");
                // A rejected row gives back its LoadCount number, so it does not use up a slot in
                // the window.
                sb.AppendLine($"&{GetVariableNameFromId("LoadCount")} -= 1");
                sb.AppendLine("EndIf");
            }
            else
            {
                // With paging parameters the provider has already applied skip and count, so every
                // row that is not rejected is loaded.
                sb.AppendLine($"If &{GetVariableNameFromId("LoadRow")} = True");
                sb.AppendLine("Load");
                sb.AppendLine("EndIf");
            }

            sb.AppendLine("EndFor");

            // For Bottom, the summary is added only when fewer than count rows were counted, that
            // is, when the page was not filled.
            if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Bottom)
            {
                sb.AppendLine($"If &{GetVariableNameFromId("LoadCount")} < &{sdForm.GetVariableNameFromId("count")}");
                sb.AppendLine($"{GetControlNameFromId("Grid")}.ItemLayout = \"{GetControlNameFromId("GridSummary")}\"");
                sb.AppendLine("Load");
                sb.AppendLine("EndIf");
            }

            return sb.ToString();
        }

        // Each grid variable node adds its own initialisation code. GridType is read once before
        // the loop rather than for every variable.
        private void AppendInitializeInGridItemsCode(StringBuilder sb)
        {
            GridType_Enum gridType = GridType;
            foreach (IGridVariableNode originalVarNode in GridVariables)
            {
                sb.Append(originalVarNode.InitializeGridVariable(gridType, this));
            }
        }

        // Builds the comma-separated argument list for the provider's first signature, leaving out
        // the ReturnValue parameter. It gives an empty string when the provider has no signature.
        private string GenerateParameterOrdering(DataProvider dataprovider)
        {
            SDForm sDForm = FormDesignerPart.RootElement as SDForm;

            Signature signature = dataprovider.GetSignatures().FirstOrDefault();
            string[] parameterOrdering;
            if (signature != null)
            {
                // The array has one slot for each signature parameter apart from the return value.
                parameterOrdering = new string[signature.ParametersCount - 1];
                int i = 0;
                foreach (Parameter parameter in signature.Parameters.Where(p => p.Name != "ReturnValue"))
                {
                    // Only parameters with a non-null Object fill a slot and move the index on.
                    if (parameter.Object != null)
                    {
                        switch (parameter.Name.ToLowerInvariant())
                        {
                            // The parameter names orderby, count and skip are matched
                            // case-insensitively and map to the panel's OrderBy, count and start
                            // variables.
                            case "orderby":
                                parameterOrdering[i] = "&" + sDForm.GetVariableNameFromId("OrderBy");
                                break;

                            case "count":
                                parameterOrdering[i] = "&" + sDForm.GetVariableNameFromId("count");
                                break;

                            case "skip":
                                parameterOrdering[i] = "&" + sDForm.GetVariableNameFromId("start");
                                break;

                            default:
                                // Any other parameter is matched by its candidate name against the
                                // InternalName of each filter. The first filter that matches
                                // supplies its load-event variable.
                                FiltersNode filtersNode = GetChildByType<FiltersNode>();
                                if (filtersNode != null)
                                {
                                    bool matchingFilterFound = false;
                                    string candidateParameterName = ParametersHelper.CandidateParameterName(parameter);
                                    foreach (FilterNode filter in filtersNode.GetChildrenByType<FilterNode>())
                                    {
                                        if (string.Equals(filter.InternalName, candidateParameterName))
                                        {
                                            parameterOrdering[i] = "&" + filter.GetVariableNameForLoadEvent();
                                            matchingFilterFound = true;
                                            break;
                                        }
                                    }

                                    // When a FiltersNode exists but no filter matches, generation
                                    // stops with an error that names the parameter.
                                    if (!matchingFilterFound)
                                    {
                                        throw new SDPanelDesignerException(string.Format(Messages.ParameterValueNotFoundForParameter, parameter.Name));
                                    }
                                }
                                break;
                        }
                        i++;
                    }
                }
            }
            else
            {
                return string.Empty;
            }

            return string.Join(",", parameterOrdering);
        }

        // Writes the grid data block. Its conditions value is null unless the grid is
        // WithBaseTable. The orders and search sections are always written, even when they are
        // empty.
        internal void AppendGridData(StringBuilder sb)
        {
            FiltersNode filtersNode = GetChildByType<FiltersNode>();
            OrdersNode ordersNode = GetChildByType<OrdersNode>();
            sb.Append(SDLayoutHelper.BeginGridData(GetControlNameFromId("Grid"), GenerateGridConditionsPropertyValue()));
            sb.Append(SDLayoutHelper.BeginGridDataOrders());
            if (ordersNode != null)
            {
                // Each order option becomes one order entry, holding its attributes in sequence
                // with their ascending flags.
                foreach (OrderOption orderOption in ordersNode.GecyviLorptions())
                {
                    sb.Append(SDLayoutHelper.BeginGridDataOrder(orderOption.Description));
                    foreach (var item in orderOption.Attributes)
                    {
                        var attribute = item.Item1;
                        var ascending = item.Item2;
                        sb.Append(SDLayoutHelper.GridDataOrderAttribute(attribute, ascending));
                    }
                    sb.Append(SDLayoutHelper.EndGridDataOrder());
                }
            }
            sb.Append(SDLayoutHelper.EndGridDataOrders());
            sb.Append(SDLayoutHelper.BeginGridDataSearch());
            // Search attributes are written only for filters in the default visualization mode.
            // This is the same condition RequiresSearchVariables uses, so the filter variables
            // referenced here exist.
            if (filtersNode != null && !filtersNode.Children.IsEmpty() && filtersNode.VisualizationMode == default(VisualizationModeEnum))
            {
                foreach (FilterNode filter in filtersNode.GetChildrenByType<FilterNode>())
                {
                    sb.Append(SDLayoutHelper.GridDataAttribute($"&{filter.GetVariableNameFromId("FilterVariable")}", filter.Name));
                }
            }
            sb.Append(SDLayoutHelper.EndGridDataSearch());
            sb.Append(SDLayoutHelper.EndGridData());
        }

        // An SDT grid needs no loop of its own. The body is just the specific load code followed
        // by the user section and the call to the row-vars subroutine.
        private string GenerateLoadMethodSDTGrid()
        {
            StringBuilder sb = new StringBuilder();
            AppendSpecificLoadCode(sb);
            UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());
            sb.AppendLine($"Do {GetEventNameFromId("SubLoadRowVars")}");
            return sb.ToString();
        }

        // A grid with no base table has nothing to load automatically. The body is a tips comment
        // for the user, an empty user section and the subroutine call.
        private string GenerateLoadMethodNoBaseTable()
        {
            StringBuilder sb = new StringBuilder();

            #region Usage tips comment

            sb.AppendLine("/* Usage tips:");
            sb.AppendLine("&SearchText: Contains the text placed in the search field");
            sb.AppendLine("&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields are used");
            sb.AppendLine("&start: Contains the index of the first record that should be loaded");
            sb.AppendLine("&count: Contains the amount of records that should be loaded");
            sb.AppendLine("&OrderedBy: Contains the order in which the records should be loaded");
            sb.AppendLine("*/");

            #endregion Usage tips comment

            UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");

            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());

            sb.AppendLine($"Do {GetEventNameFromId("SubLoadRowVars")}");

            return sb.ToString();
        }

        // Yields each condition for the where clauses of the inferred For each, in this order:
        // filter conditions, plain Conditions, then advanced conditions. For example, Conditions
        // "A > 1;B = 2;" yields two clauses.
        private IEnumerable<string> GetGridConditions()
        {
            FiltersNode filtersNode = GetChildByType<FiltersNode>();
            if (filtersNode != null && !filtersNode.Children.IsEmpty())
            {
                // Empty filter conditions are skipped, as in
                // GenerateGridConditionsPropertyValue.
                foreach (string filterCondition in filtersNode.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data))
                {
                    if (string.IsNullOrEmpty(filterCondition))
                    {
                        continue;
                    }
                    yield return filterCondition;
                }
            }

            if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data))
            {
                // Conditions are separated by semicolons; empty pieces, such as one after a
                // trailing semicolon, are skipped.
                string[] conditions = Conditions.Data.Split(';');
                for (int i = 0; i < conditions.Length; ++i)
                {
                    if (string.IsNullOrWhiteSpace(conditions[i]))
                    {
                        continue;
                    }
                    yield return conditions[i];
                }
            }

            // Unlike plain Conditions, advanced conditions are split on semicolons without
            // dropping blank pieces, so a trailing semicolon yields an empty clause.
            if (AdvancedConditions != null && !string.IsNullOrEmpty(AdvancedConditions.StrCode))
            {
                string [] conditions = AdvancedConditions.StrCode.Split(';');
                for (int i = 0; i < conditions.Length; ++i)
                {
                    yield return conditions[i];
                }
            }
        }

        // Builds a For each loop, optionally over BaseTrn, with the grid conditions as where
        // clauses. The generated code applies the start/count window and exits the loop once past
        // it.
        private string GenerateLoadMethodInferredForeach()
        {
            SDForm sDForm = FormDesignerPart.RootElement as SDForm;

            AttributesNode attributesNode = GetChildByType<AttributesNode>();
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"&{GetVariableNameFromId("LoadCount")} = 0");
            // The summary row is loaded only on the first page and is counted, just as in the data
            // provider body.
            if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Top)
            {
                sb.AppendLine($"If &{sDForm.GetVariableNameFromId("start")} = 0");
                sb.AppendLine($"{GetControlNameFromId("Grid")}.ItemLayout = \"{GetControlNameFromId("GridSummary")}\"");
                sb.AppendLine("Load");
                sb.AppendLine($"&{GetVariableNameFromId("LoadCount")} += 1");
                sb.AppendLine("EndIf");
            }
            // With no BaseTrn the For each names no transaction.
            if (BaseTrn == null)
            {
                sb.AppendLine("\r\nFor each");
            }
            else
            {
                sb.AppendLine($"\r\nFor each {BaseTrn.GetFullQualifiedName(FormDesignerPart.Model)}");
            }
            
            // Each condition gets its own where line. When there are no conditions the loop is
            // unfiltered.
            foreach (string condition in GetGridConditions())
            {
                sb.AppendLine($"where {condition}");
            }
            if (DefinedBy != null && !string.IsNullOrEmpty(DefinedBy.Data))
            {
                // The defined by clause is written on its own line, so the next
                // appended line starts on a new line.
                sb.AppendLine(string.Format("\r\n\t\tdefined by {0}", DefinedBy.Data));
            }
            // LoadCount numbers each row the For each returns, and LoadRow lets the user
            // subroutine reject the row.
            sb.AppendLine($"&{GetVariableNameFromId("LoadCount")} += 1");
            sb.AppendLine($"&{GetVariableNameFromId("LoadRow")} = True");

            AppendInitializeInGridItemsCode(sb);
            AppendSpecificLoadCode(sb);

            UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());
            sb.AppendLine($"Do {GetEventNameFromId("SubLoadRowVars")}");
            sb.AppendLine($"If &{GetVariableNameFromId("LoadRow")} = True");
            // A row loads when its number falls in the window, or when count = 0, which means
            // unlimited.
            sb.AppendLine($"If (&{GetVariableNameFromId("LoadCount")} > &{sDForm.GetVariableNameFromId("start")} and &{GetVariableNameFromId("LoadCount")} <= &{sDForm.GetVariableNameFromId("start")} + &{sDForm.GetVariableNameFromId("count")}) or &{sDForm.GetVariableNameFromId("count")} = 0");
            sb.AppendLine("Load");
            sb.AppendLine("Else");
            // Once LoadCount passes start + count, no later row can be in the window, so the loop
            // exits early. Example: start = 0 and count = 10 with a Top summary; the summary takes
            // number 1, data rows 2 to 10 load, and the row numbered 11 triggers Exit.
            sb.AppendLine($"If  &{GetVariableNameFromId("LoadCount")} > &{sDForm.GetVariableNameFromId("start")} + &{sDForm.GetVariableNameFromId("count")}");
            sb.AppendLine("Exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndIf");
            sb.AppendLine("Else");
            // A rejected row gives its number back, so it does not shift the window.
            sb.AppendLine($"&{GetVariableNameFromId("LoadCount")} -= 1");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Bottom)
            {
                // Here the Bottom summary test compares against start + count. Example: start = 10
                // and count = 5 with 3 rows left; LoadCount ends at 13, which is less than 15, so
                // the summary loads.
                sb.AppendLine($"If &{GetVariableNameFromId("LoadCount")} < &{sDForm.GetVariableNameFromId("count")} + &{sDForm.GetVariableNameFromId("start")}");
                sb.AppendLine($"{GetControlNameFromId("Grid")}.ItemLayout = \"{GetControlNameFromId("GridSummary")}\"");
                sb.AppendLine("Load");
                sb.AppendLine("EndIf");
            }
            return sb.ToString();
        }

        // A grid with a base table relies on the specific load code for its rows, so only the user
        // section and the subroutine call are added.
        private string GenerateLoadMethodWithBaseTable()
        {
            StringBuilder sb = new StringBuilder();
            AppendSpecificLoadCode(sb);

            UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());

            sb.AppendLine($"Do {GetEventNameFromId("SubLoadRowVars")}");
            return sb.ToString();
        }
        #endregion GenerateLoadMethods

        #region DefaultAction Methods

        // Always true, so GenerateDefaultActionMethod always emits a body.
        public bool ShouldGenerateDefaultAction()
        {
            return true;
        }

        [BaseDesignerNodeMethodImplementer("UserDefaultAction")]
        public string GenerateDefaultActionUserMethod()
        {
            return string.Empty;
        }

        // Emits an empty user section named DefaultAction and then calls the UserDefaultAction
        // subroutine.
        [BaseDesignerNodeMethodImplementer("DefaultAction")]
        public string GenerateDefaultActionMethod()
        {
            if (ShouldGenerateDefaultAction())
            {
                StringBuilder sb = new StringBuilder();
                UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("DefaultAction");
                sb.AppendLine(helper.GetUserSectionStart());
                sb.AppendLine(helper.GetUserSectionEnd());
                sb.AppendLine($"Do {GetEventNameFromId("UserDefaultAction")}");
                return sb.ToString();
            }
            return null;
        }

        // Gives no parameters for any method, and KeepUserParameters gives false for every method.
        public string GetMethodParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute methodDef)
        {
            return false;
        }

        #endregion DefaultAction Methods
               
        // The checks run in order and the first match wins, so precedence is: GridSDT, then
        // DataProvider, then grid attributes, then the grid variables.
        public GridType_Enum GridType
        {
            get
            {
                if (GridSDT != null)
                {
                    return GridType_Enum.SDTGrid;
                }

                if (DataProvider != null)
                {
                    return GridType_Enum.DataProviderGrid;
                }

                if (!GridAttributes.IsEmpty())
                {
                    return GridType_Enum.WithBaseTable;
                }

                // A grid with no attributes and no variables has nothing to infer from.
                if (GridVariables.IsEmpty())
                {
                    return GridType_Enum.WithoutBaseTable;
                }

                // The grid needs an inferred For each only when at least one variable is based on
                // an attribute and loads from it. Otherwise the variables are left for user code
                // to fill.
                if (GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.Attribute && varNode.LoadFromAttribute))
                {
                    return GridType_Enum.WithoutBaseTableForEachInfered;
                }

                return GridType_Enum.WithoutBaseTable;
            }
        }

        public string GenerateGridConditionsPropertyValue()
        {
            // In case this is a standard grid with a base transaction we must specify the conditions that were defined for the 
            // Filters node in the grid.
            if (GridType != GridType_Enum.WithBaseTable)
            {
                return null;
            }

            // Each non-empty filter condition is written on its own line ending in a semicolon.
            // The plain Conditions text follows as it is. When there is nothing to write the
            // result is an empty string, not null.
            StringBuilder sb = new StringBuilder();
            FiltersNode filtersNode = GetChildByType<FiltersNode>();
            if (filtersNode != null && filtersNode.GetChildrenByType<FilterNode>().Count() > 0)
            {
                foreach (FilterNode filterNode in filtersNode.GetChildrenByType<FilterNode>())
                {
                    if (string.IsNullOrEmpty(filterNode.Condition.Data))
                    {
                        continue;
                    }
                    sb.AppendLine($"{filterNode.Condition.Data};");
                }
            }

            if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data))
            {
                sb.AppendLine(Conditions.Data);
            }
            
            return sb.ToString();
        }

        #region Variables Generation

        // Declares only the variables the generated code for the current grid kind refers to. The
        // ids match the VariableDef declarations on the class.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            BaseGridNode baseGrid = this;

            GridType_Enum gridType = baseGrid.GridType;
            // A data provider grid needs a loop variable, so DataProvider must resolve to a
            // provider that has an OutputSDT.
            if (gridType == GridType_Enum.DataProviderGrid)
            {
                KBModel kbModel = baseGrid.FormDesignerPart.Model;
                DataProvider dataProvider = baseGrid.DataProvider.GetKBObject(kbModel) as DataProvider;

                // When the provider's OutputCollection property is true, the loop variable is
                // based on the whole output SDT. Otherwise it is based on the level named by the
                // SDT root's CollectionItemName.
                bool outputCollection = dataProvider.GetPropertyValue<bool>("OutputCollection");

                SDT outputSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(kbModel) as SDT;

                Variable variable = new Variable(varsPart);
                if (outputCollection)
                {
                    VariableDefinitionHelper.DefineVariableOnSDT(variable, outputSdt);
                }
                else
                {
                    string collectionItemName = outputSdt.SDTStructure.Root.CollectionItemName;
                    VariableDefinitionHelper.DefineVariableOnSDTLevel(variable, outputSdt, collectionItemName);
                }

                yield return new FormVariable(variable, "DataProviderSdtItem");
            }

            // LoadCount (numeric) and LoadRow (boolean) are needed only by the inferred For each
            // and data provider Load bodies, which are the ones that refer to them.
            if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
            {
                yield return new FormVariable(new Variable(varsPart)
                {
                    Type = eDBType.NUMBER
                }, "LoadCount");

                yield return new FormVariable(new Variable(varsPart)
                {
                    Type = eDBType.BOOLEAN
                }, "LoadRow");
            }

            // The SDT variable is declared only when this grid owns the SDT, meaning an SDT grid
            // with no level. Grids bound to a level use another node's variable (see GetMainSDT).
            if (baseGrid.GridDefinesSDT())
            {
                Variable sdtVariable = new Variable(varsPart);
                SDT sdtObject = baseGrid.GridSDT.GetKBObject(baseGrid.FormDesignerPart.Model) as SDT;
                VariableDefinitionHelper.DefineVariableOnSDT(sdtVariable, sdtObject);

                yield return new FormVariable(sdtVariable, "SDTVariable");
            }

            // A boolean is added only when the layout holds a selection variable.
            if (baseGrid.ContainsSelectionVariableInLayout())
            {
                yield return new FormVariable(new Variable(varsPart)
                {
                    Type = eDBType.BOOLEAN
                }, "ItemSelected");
            }
        }

    #endregion Variables Generation

    #region Grid Layout

    public bool RequiresPagingVariables()
        {
            // Paging variables are required in the DataProvider grid since we call the DataProvider passing the paging
            // parameters and in some other grid cases where filtering is made from the coding and the grid may contain more
            // records than the ones loaded (For example grids with record selection)
            GridType_Enum gridType = GridType;
            return gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid;
        }

        // Search variables are needed only for filters in the default visualization mode that have
        // at least one FilterNode child.
        public bool RequiresSearchVariables()
        {
            FiltersNode filters = GetChildByType<FiltersNode>();
            return filters != null && filters.VisualizationMode == default(VisualizationModeEnum) && !filters.GetChildrenByType<FilterNode>().IsEmpty();
        }

        // OnDemand filters need an action that shows them.
        public bool RequiresSearchAction()
        {
            FiltersNode filtersNode = GetChildByType<FiltersNode>();
            return filtersNode != null && filtersNode.VisualizationMode == VisualizationModeEnum.OnDemand;
        }

        #endregion Grid Layout

        #region SDT Helper methods

        // Prefixes the main SDT variable with & and appends LevelGridSDT when it is set. For
        // example, main variable X with level Lines gives &X.Lines.
        internal string GetSDTCollection()
        {
            string mainSDT = "&" + GetMainSDT();
            if (!string.IsNullOrEmpty(LevelGridSDT))
            {
                return $"{mainSDT}.{LevelGridSDT}";
            }
            return mainSDT;
        }

        // Finds the variable holding the SDT that feeds this grid. It uses the grid's own variable
        // when it defines one, and otherwise follows the definer node from SDTHandlingHelper.
        internal string GetMainSDT()
        {
            if (GridDefinesSDT())
            {
                return GridSDTVariableName();
            }

            // A definer that is another grid is resolved recursively, and an AttributesNode gives
            // its own level SDT.
            BaseDesignerNode node = SDTHandlingHelper.GetSDTDefinerNode(this);
            if (node is BaseGridNode gridNode)
            {
                return gridNode.GetMainSDT();
            }
            else if (node is AttributesNode attributesNode)
            {
                return attributesNode.GetLevelSDT();
            }
            else
            {
                // Any other definer, or none, means no SDT source was found, and generation stops
                // with an error naming the grid and the SDT element.
                throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, InternalName, BaseDesignerNode.GetBasedOnSdtElementName(BasedOnSdtObject, LevelGridSDT)));
            }
        }

        // True only for an SDT grid with an empty LevelGridSDT. GetVariables and GetMainSDT use
        // this to decide whether the grid owns the SDT variable.
        internal bool GridDefinesSDT()
        {
            if (GridType != GridType_Enum.SDTGrid)
            {
                return false;
            }

            if (string.IsNullOrEmpty(LevelGridSDT))
            {
                return true;
            }
            return false;
        }

        internal string GridSDTVariableName()
        {
            return (string)GetVariableNameFromId("SDTVariable");
        }


        #endregion SDT Helper methods

        #region Diagnostics

        // A data provider grid is checked only against the provider's output members. For other
        // kinds, any grid that is not WithBaseTable is rejected when it has an OrdersNode child.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (GridType == GridType_Enum.DataProviderGrid)
            {
                return ValidateDataProviderGrid(output);
            }
            else if (GridType != GridType_Enum.WithBaseTable && this.HasChildNodeType(typeof(OrdersNode)))
            {
                output.Add(new OutputError(Messages.OnlyGridsWithBaseTableCanContainOrdersInSD, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            return true;
        }

        // Checks every grid variable marked LoadFromDataProvider and reports each one whose
        // InternalName is not a leaf member of the provider's output SDT. It returns false if any
        // is missing, and does not stop at the first.
        private bool ValidateDataProviderGrid(OutputMessages output)
        {
            bool valid = true;
            List<string> validNames = GetValidNamesFromDataProvider();

            foreach (IGridVariableNode gridVariable in GridVariables)
            {
                if (!gridVariable.LoadFromDataProvider)
                {
                    continue;
                }

                // The list lookup uses ordinal string equality, so the names must match with the
                // same case.
                if (!validNames.Contains(gridVariable.InternalName))
                {
                    valid = false;
                    output.Add(new OutputError(string.Format(Messages.VariableDoesNotMatchSDTMember, gridVariable.InternalName, DataProvider.GetFullQualifiedName(FormDesignerPart.Model))));
                }
            }
            return valid;
        }

        // Collects the names of the leaf items returned by the output SDT root's GetItems. Only
        // leaf members count, so a group name cannot match a grid variable.
        private List<string> GetValidNamesFromDataProvider()
        {
            List<string> validNames = new List<string>();
            KBModel kbModel = ((KBObjectPart)FormDesignerPart).Model;

            KBObject dataProvider = DataProvider.GetKBObject(kbModel);

            SDT outputSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(kbModel) as SDT;
            IEnumerable<SDTItem> sdtItems = outputSdt.SDTStructure.Root.GetItems<SDTItem>().Where(i => i.IsLeafItem);
            foreach (SDTItem sdtItem in sdtItems)
            {
                validNames.Add(sdtItem.Name);
            }

            return validNames;
        }
        #endregion Diagnostics

        public override int GetHelpPageId()
        {
            return 20912;
        }
    }
}
