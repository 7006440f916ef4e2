/*
 * Generates the layout, internal variables and event code for a grid node in a panel designer. The
 * GridType property classifies the grid from its SDT reference, data provider reference and
 * attribute and variable children. That classification chooses which Load generator runs, which
 * internal variables GetVariables yields, and whether paging variables are required. Layout is
 * assembled as XML text from the grid content, the attributes child and an optional table of
 * fixed-position filters. The DataProvider and inferred For each Load code uses the LoadCount and
 * LoadRow variables, and GetVariables declares those for the same two grid types.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.Helpers;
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
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    // Each definition gives an internal control, variable or method a name template that embeds
    // {InternalName}, so a grid whose InternalName is Grid1 gets the variable LoadCount_Grid1, the
    // summary control GridSummary_Grid1 and the grid control named Grid1 itself.
    [VariableDef("LoadCount", VariableVisibilityType_Enum.Internal, "LoadCount_{InternalName}", true)]
    [ControlDef("GridSummary", ControlType_Enum.DynamicControl, ControlVisibilityType_Enum.Internal, "GridSummary_{InternalName}", false)]
    [ControlDef("GridFilter", ControlType_Enum.DynamicControl, ControlVisibilityType_Enum.Internal, "GridFilter_{InternalName}", false)]
    [ControlDef("Grid", ControlType_Enum.DynamicControl, ControlVisibilityType_Enum.Internal, "{InternalName}", false)]
    [VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Internal, "DP_SDT_ITEM_{InternalName}", true)]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Internal, "{InternalName}_SDT", true)]
    [VariableDef("ItemSelected", VariableVisibilityType_Enum.Internal, "ItemSelected_{InternalName}", true)]
    [MethodDef("DefaultAction", MethodType_Enum.SimpleSubroutine, MethodVisibilityType_Enum.Hidden, "'E_GridDefaultAction{InternalName}'", false)]
    [MethodDef("Load", MethodType_Enum.SimpleSubroutine, MethodVisibilityType_Enum.Hidden, "{InternalName}.Load", false)]
    [VariableDef("LoadRow", VariableVisibilityType_Enum.Internal, "LoadRow_{InternalName}", true)]
    [MethodDef("SubLoadRowVars", MethodType_Enum.NonPublicSubroutine, MethodVisibilityType_Enum.SDLayoutErr, "'U_LoadRowVars{InternalName}'", false)]
    [MethodDef("UserDefaultAction", MethodType_Enum.NonPublicSubroutine, MethodVisibilityType_Enum.SDLayoutErr, "'U_GridDefaultAction{InternalName}'", false)]
    public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
    {
        // Falls back to the base caption while InternalName is null or empty, so an unnamed node
        // still shows a caption.
        public override string InternalCaption => string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
        // Lazily yields a single command, created anew on each enumeration.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandChangeGridLayout();
        }
        [NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
        [DefaultValue("<default>")]
        public string Page
        {
            get
            {
                return GetPropertyValue<string>("Page");
            }
            set
            {
                SetPropertyValue("Page", value);
            }
        }
        // Split on ';' into separate where clauses for the inferred For each grid, and emitted
        // whole into the conditions property for base-table grids.
        [BaseDesignerNodeVisibleResolver("")]
        [DefaultValue("")]
        [NodePropertyDefinition]
        public ConditionType Conditions
        {
            get
            {
                return GetPropertyValue<ConditionType>("Conditions");
            }
            set
            {
                SetPropertyValue("Conditions", value);
            }
        }
        // In this class it is read only by GetGridConditions, so it only affects the inferred For
        // each Load code and never the base-table conditions property.
        [BaseDesignerNodeVisibleResolver("")]
        [DefaultValue("")]
        [NodePropertyDefinition]
        public Code AdvancedConditions
        {
            get
            {
                return GetPropertyValue<Code>("AdvancedConditions");
            }
            set
            {
                SetPropertyValue("AdvancedConditions", value);
            }
        }
        // Emitted as a defined by clause only in the inferred For each Load code, and only when
        // its Data is not empty.
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        public ParseAttributesList DefinedBy
        {
            get
            {
                return GetPropertyValue<ParseAttributesList>("DefinedBy");
            }
            set
            {
                SetPropertyValue("DefinedBy", value);
            }
        }
        // Setting this makes the grid a DataProviderGrid, unless GridSDT is also set, because
        // GridType checks GridSDT first.
        [NodePropertyDefinition]
        [Category("Data Source")]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        public KBObjectReference DataProvider
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("DataProvider");
            }
            set
            {
                SetPropertyValue("DataProvider", value);
            }
        }

        [NodePropertyDefinition]
        [Category("Data Source")]
        [KBObjectReferenceSettings(typeof(Transaction))]
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        public KBObjectReference BaseTrn
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("BaseTrn");
            }
            set
            {
                SetPropertyValue("BaseTrn", value);
            }
        }
        // A non-null value takes precedence over every other source and makes GridType return
        // SDTGrid.
        [NodePropertyDefinition]
        [Category("SDT")]
        [KBObjectReferenceSettings(typeof(SDT))]
        public KBObjectReference GridSDT
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("GridSDT");
            }
            set
            {
                SetPropertyValue("GridSDT", value);
            }
        }

        // When empty, an SDT grid declares its own SDT variable; when set, it is appended as a
        // member path to the main SDT found through the definer node.
        [NodePropertyDefinition]
        [Category("SDT")]
        public string LevelGridSDT
        {
            get
            {
                return GetPropertyValue<string>("LevelGridSDT");
            }
            set
            {
                SetPropertyValue("LevelGridSDT", value);
            }
        }
        // Used only by the inferred For each and DataProvider Load generators, and only when an
        // AttributesNode child exists.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Grid Summary")]
        public SummaryLocation_Enum SummaryLocation
        {
            get
            {
                return GetPropertyValue<SummaryLocation_Enum>("SummaryLocation");
            }
            set
            {
                SetPropertyValue("SummaryLocation", value);
            }
        }
        // Hides properties that do not apply to the current configuration; any property not named
        // here stays visible.
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            if (propertyName == "BaseTrn")
            {
                // The base transaction is offered only when no data provider is set, for grids
                // that hold attributes and for the inferred For each grid, where it is used.
                return DataProvider == null && (!GridAttributes.IsEmpty() || GridType == GridType_Enum.WithoutBaseTableForEachInfered);
            }
            // The summary row reuses the attributes layout, so its location only matters when an
            // AttributesNode child exists.
            if (propertyName == "SummaryLocation")
            {
                return base.GetChildByType<AttributesNode>() != null;
            }
            return true;
        }
        // With fixed-position filters that have children, it wraps the output in a one-column
        // table named after the GridFilter control, with the filters row first and the grid row
        // second; otherwise it returns the grid layout alone.
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            FiltersNode filtersNode = base.GetChildByType<FiltersNode>();
            if (filtersNode != null && filtersNode.VisualizationMode == VisualizationModeEnum.FixedPosition && !filtersNode.Children.IsEmpty())
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(SDLayoutHelper.BeginTable(base.GetControlNameFromId("GridFilter"), null, null));
                sb.Append(SDLayoutHelper.BeginTableRow());
                sb.Append(SDLayoutHelper.BeginTableCell());
                sb.Append(filtersNode.GetLayout(s, layoutRoot));
                sb.Append(SDLayoutHelper.EndTableCell());
                sb.Append(SDLayoutHelper.EndTableRow());
                sb.Append(SDLayoutHelper.BeginTableRow());
                sb.Append(SDLayoutHelper.BeginTableCell());
                sb.Append(GetGridLayout(s, layoutRoot));
                sb.Append(SDLayoutHelper.EndTableCell());
                sb.Append(SDLayoutHelper.EndTableRow());
                sb.Append(SDLayoutHelper.EndTable());
                return sb.ToString();
            }
            else
            {
                return GetGridLayout(s, layoutRoot);
            }
        }
        // Builds one high-priority action bar item bound to the filters node's ShowFilters control
        // and event, with the image from the designer settings. It needs a FiltersNode child,
        // since it calls that node's methods directly.
        internal string GetSearchButtonLayout(XmlNode layoutRoot, LayoutSize s)
        {
            SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
            FiltersNode filters = base.GetChildByType<FiltersNode>();
            return
                SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) +
                SDLayoutHelper.Action(
                    filters.GetControlNameFromId("ShowFilters"),
                    filters.GetEventNameFromId("ShowFilters"),
                    0,
                    0,
                    string.Empty,
                    true,
                    InvisibleModeEnum.CollapseSpace,
                    true,
                    settings.ShowFiltersActionImage,
                    null,
                    ImagePositionEnum.AboveText,
                    null) +
                SDLayoutHelper.EndActionBarItem();
        }
        // Without an AttributesNode child, the grid content layout is returned unchanged.
        // Otherwise the attributes layout is merged into it.
        private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
        {
            string grid = GetGridContentLayout(s, layoutRoot);
            AttributesNode attributesNode = base.GetChildByType<AttributesNode>();
            if (attributesNode == null)
            {
                return grid;
            }
            XmlDocument doc = new XmlDocument();
            // The content layout must be well-formed XML with a single root, or XmlDocument throws
            // while parsing.
            doc.InnerXml = grid;
            XmlNode gridNode = doc.SelectSingleNode("//grid");
            string gridLayout = attributesNode.GetLayout(s, layoutRoot);
            // The attributes markup is appended after the existing children of the first grid
            // element found anywhere in the document, so it lands inside that grid.
            gridNode.InnerXml = gridNode.InnerXml + gridLayout;
            return doc.InnerXml;
        }
        // Returns an empty body for the SubLoadRowVars subroutine that every Load generator calls
        // after its user section.
        [BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
        public string GenerateLoadRowVarsSubroutine()
        {
            return string.Empty;

        }
        // Each grid type has its own generator; both base-table types share one. Any other enum
        // value yields null.
        [BaseDesignerNodeMethodImplementer("Load")]
        public string GenerateLoadMethod()
        {
            switch (GridType)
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
            }
            return null;
        }
        // Emits a For loop over the data provider's output and loads one grid row per item. It
        // adds an optional top or bottom summary row and pages in the loop itself unless the
        // provider takes paging parameters.
        private string GenerateLoadMethodDataProviderGrid()
        {
            SDForm parentForm = FormDesignerPart.RootElement as SDForm;
            DataProvider dataNode = (DataProvider.GetKBObject(FormDesignerPart.Model) as DataProvider);
            // The reference must resolve to a DataProvider object in the model, or generation
            // stops with a designer exception.
            if (dataNode == null)
            {
                throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);
            }
            StringBuilder grid_count_equal_zero = new StringBuilder();
            grid_count_equal_zero.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));
            AttributesNode summaryChildNode = base.GetChildByType<AttributesNode>();
            // The top summary is loaded only on the first page (&start = 0) and takes one
            // LoadCount slot. With start 0 and count 5, the summary makes LoadCount 1, so only
            // items counted 2 to 5 pass the paging test below, giving four data rows.
            if (summaryChildNode != null && SummaryLocation == SummaryLocation_Enum.Top)
            {
                grid_count_equal_zero.AppendLine(
                    string.Format("If &{0} = 0",
                    parentForm.GetVariableNameFromId("start")));
                grid_count_equal_zero.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
                grid_count_equal_zero.AppendLine("Load");
                grid_count_equal_zero.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
                grid_count_equal_zero.AppendLine("EndIf");
            }
            // The call arguments come from GenerateParameterOrdering, which maps the provider's
            // parameters to form and filter variables.
            grid_count_equal_zero.AppendLine(string.Format("For &{0} in {1}.Udp({2})", GetVariableNameFromId("DataProviderSdtItem"), dataNode.Name, GenerateParameterOrdering(dataNode)));
            grid_count_equal_zero.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
            // LoadRow is reset to True for every item, so code in SubLoadRowVars can set it to
            // False to keep that item out of the grid.
            grid_count_equal_zero.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("LoadRow")));

            // Grid variables are initialized from the current item before the subclass code and
            // the user section run, so both see the filled values.
            AppendInitializeInGridItemsCode(grid_count_equal_zero);
            AppendSpecificLoadCode(grid_count_equal_zero);

            // Emits an empty marked user section, then a call to the SubLoadRowVars subroutine,
            // the same tail used by every Load generator.
            UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
            grid_count_equal_zero.AppendLine(helper.GetUserSectionStart());
            grid_count_equal_zero.AppendLine(helper.GetUserSectionEnd());
            grid_count_equal_zero.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
			// Without paging parameters the loop pages itself. With start 10 and count 5, only
			// items counted 11 to 15 are loaded, and count 0 loads all of them. A skipped item
			// decrements LoadCount so it uses no slot. With paging parameters every returned item
			// is loaded.
			if (!Jalnora.SELDAZO.ObjectDesigner.ParametersHelper.ContainsPagingParameters(dataNode))
			{
				grid_count_equal_zero.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
				grid_count_equal_zero.AppendLine(
					string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0",
					GetVariableNameFromId("LoadCount"),
					parentForm.GetVariableNameFromId("start"),
					parentForm.GetVariableNameFromId("count")));
				grid_count_equal_zero.AppendLine("Load");
				grid_count_equal_zero.AppendLine("EndIf");
				grid_count_equal_zero.AppendLine("Else");
				grid_count_equal_zero.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
				grid_count_equal_zero.AppendLine("EndIf");
			}
			else
			{
				grid_count_equal_zero.AppendLine("Load");
			}
            grid_count_equal_zero.AppendLine("EndFor");


            if (summaryChildNode != null && SummaryLocation == SummaryLocation_Enum.Bottom)
            {
                // When rows are paged here, LoadCount counts from the first record and is compared
                // with start + count. Otherwise it is compared with &count alone. The bottom
                // summary is added only when the page came back short of a full count.
                if (!Jalnora.SELDAZO.ObjectDesigner.ParametersHelper.ContainsPagingParameters(dataNode))
                {
                    // With start 10 and count 5, a loop that ended with LoadCount 13 is below 15,
                    // so the summary row is added after the last item.
                    grid_count_equal_zero.AppendLine(string.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), parentForm.GetVariableNameFromId("count"), parentForm.GetVariableNameFromId("start")));
                }
                else
                {
                    grid_count_equal_zero.AppendLine(string.Format("If &{0} < &{1}", GetVariableNameFromId("LoadCount"), parentForm.GetVariableNameFromId("count")));
                }
                grid_count_equal_zero.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
                grid_count_equal_zero.AppendLine("Load");
                grid_count_equal_zero.AppendLine("EndIf");
            }
            return grid_count_equal_zero.ToString();
        }

        // GridType is read once and passed to each grid variable node, which returns its own
        // initialization code, appended in enumeration order.
        private void AppendInitializeInGridItemsCode(StringBuilder sb)
        {
            GridType_Enum gridType = GridType;
            foreach (IGridVariableNode varNode in GridVariables)
            {
                sb.Append(varNode.InitializeGridVariable(gridType, this));
            }
        }

        // Builds the comma-separated argument list for the data provider call from its first
        // signature, or returns an empty string when there is no signature.
        private string GenerateParameterOrdering(DataProvider dataprovider)
        {
            SDForm parentForm;
            Signature signature = dataprovider.GetSignatures().FirstOrDefault();
            if (signature == null)
            {
                return string.Empty;
            }

            // The array has one slot fewer than the signature has parameters, matching the
            // ReturnValue parameter filtered out of the loop below.
            string[] parameterList = new string[signature.ParametersCount - 1];

            int currentPosition = 0;
            parentForm = FormDesignerPart.RootElement as SDForm;
            foreach (Parameter p in signature.Parameters.Where(p => p.Name != "ReturnValue"))
            {
                // A parameter whose Object is null is skipped without taking a slot.
                if (p.Object != null)
                {
                    string parameterPropertyValue = p.Name;
                    // The names orderby, count and skip are matched exactly and case-sensitively,
                    // and are bound to the form's OrderBy, count and start variables.
                    if (parameterPropertyValue.Equals("orderby"))
                    {
                        parameterList[currentPosition] = string.Format("&{0}", parentForm.GetVariableNameFromId("OrderBy"));
                    }
                    else if (parameterPropertyValue.Equals("count"))
                    {
                        parameterList[currentPosition] = string.Format("&{0}", parentForm.GetVariableNameFromId("count"));
                    }
                    else if (parameterPropertyValue.Equals("skip"))
                    {
                        parameterList[currentPosition] = string.Format("&{0}", parentForm.GetVariableNameFromId("start"));
                    }
                    else
                    {
                        // Any other parameter must match a filter whose InternalName equals its
                        // candidate name, or generation throws. Without a FiltersNode child the
                        // slot stays null, and string.Join writes it as an empty argument.
                        FiltersNode filters = base.GetChildByType<FiltersNode>();
                        if (filters != null)
                        {
                            bool parameterFound = false;
                            string candidateParameterName = Jalnora.SELDAZO.ObjectDesigner.ParametersHelper.CandidateParameterName(p);
                            foreach (FilterNode f in filters.GetChildrenByType<FilterNode>())
                            {
                                if (f.InternalName == candidateParameterName)
                                {
                                    parameterList[currentPosition] = string.Format("&{0}", f.GetVariableNameForLoadEvent());
                                    parameterFound = true;
                                    break;
                                }
                            }
                            if (!parameterFound)
                            {
                                throw new SDPanelDesignerException(string.Format(Messages.ParameterValueNotFoundForParameter, p.Name));
                            }
                        }
                    }
                    currentPosition++;
                }
            }
            // For parameters declared as orderby, skip and count, the result is the form's
            // OrderBy, start and count variables, each prefixed with &, joined by commas in that
            // order.
            return string.Join(",", parameterList);
        }
        // An SDT grid gets no loop or paging code, only the subclass code, the user section and
        // the SubLoadRowVars call.
        private string GenerateLoadMethodSDTGrid()
        {

            StringBuilder grid_LoadRowVars = new StringBuilder();
            AppendSpecificLoadCode(grid_LoadRowVars);
            UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
            grid_LoadRowVars.AppendLine(helper.GetUserSectionStart());
            grid_LoadRowVars.AppendLine(helper.GetUserSectionEnd());
            grid_LoadRowVars.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
            return grid_LoadRowVars.ToString();
        }
        // No data source exists here, so it emits a comment block describing the search, paging
        // and order variables available to the user's loading code, then the user section and
        // SubLoadRowVars call.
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
            UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());
            sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
            return sb.ToString();
        }

        // Yields filter conditions first, then the Conditions entries and then the
        // AdvancedConditions entries, each split on ';'. Each yielded string becomes one where
        // clause.
        private IEnumerable<string> GetGridConditions()
        {
            FiltersNode filtersNode = base.GetChildByType<FiltersNode>();
            if (filtersNode != null && !filtersNode.Children.IsEmpty())
            {
                foreach (string condition in filtersNode.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data))
                {
                    yield return condition;
                }
            }
            if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data))
            {
                foreach (string s in Conditions.Data.Split(';'))
                {
                    yield return s;
                }
            }
            if (AdvancedConditions != null && !string.IsNullOrEmpty(AdvancedConditions.StrCode))
            {
                foreach (string s in AdvancedConditions.StrCode.Split(';'))
                {
                    yield return s;
                }
            }
        }

        // Emits a For each over the grid's attributes, with the same LoadCount and LoadRow
        // handling as the data provider grid. Paging always happens in the loop, and the loop
        // exits early once the page is full.
        private string GenerateLoadMethodInferredForeach()
        {
            SDForm parentForm = FormDesignerPart.RootElement as SDForm;
            AttributesNode summaryChildNode = base.GetChildByType<AttributesNode>();
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));
            if (summaryChildNode != null && SummaryLocation == SummaryLocation_Enum.Top)
            {
                sb.AppendLine(string.Format("If &{0} = 0", parentForm.GetVariableNameFromId("start")));
                sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
                sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
                sb.AppendLine("EndIf");
            }

            // With a base transaction the For each is qualified by its full name; otherwise a bare
            // For each is written.
            if (BaseTrn != null)
            {
                sb.AppendLine(string.Format("\r\nFor each {0}", BaseTrn.GetFullQualifiedName(FormDesignerPart.Model)));
            }
            else
            {
                sb.AppendLine("\r\nFor each");
            }
            foreach (string s in GetGridConditions())
            {
                sb.AppendLine(string.Format("where {0}", s));
            }
            if (DefinedBy != null && !string.IsNullOrEmpty(DefinedBy.Data))
            {
                // The defined by clause goes after the where clauses and before the loop body.
                sb.AppendFormat("\r\n\t\tdefined by {0}\r\n", DefinedBy.Data);
            }
            sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
            sb.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("LoadRow")));
            AppendInitializeInGridItemsCode(sb);
            AppendSpecificLoadCode(sb);

            UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());
            sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
            // With start 10 and count 5, items counted 11 to 15 are loaded, and the item counted
            // 16 hits the Exit so the rest of the table is not read. With count 0 the first test
            // is always true, so the Exit is never reached.
            sb.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
            sb.AppendLine(
                string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0",
                GetVariableNameFromId("LoadCount"),
                parentForm.GetVariableNameFromId("start"),
                parentForm.GetVariableNameFromId("count")));
            sb.AppendLine("Load");
            sb.AppendLine("Else");
            sb.AppendLine(
                string.Format("If  &{0} > &{1} + &{2}",
                GetVariableNameFromId("LoadCount"),
                parentForm.GetVariableNameFromId("start"),
                parentForm.GetVariableNameFromId("count")));
            sb.AppendLine("Exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndIf");
            sb.AppendLine("Else");
            // An item rejected through LoadRow is uncounted, so it neither fills a page slot nor
            // triggers the early exit.
            sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");

            // Here LoadCount is always compared with start + count, since this loop always pages
            // itself.
            if (summaryChildNode != null && SummaryLocation == SummaryLocation_Enum.Bottom)
            {
                sb.AppendLine(string.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), parentForm.GetVariableNameFromId("count"), parentForm.GetVariableNameFromId("start")));
                sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
                sb.AppendLine("EndIf");
            }
            return sb.ToString();

        }

        // Emits no loop or paging code, only the subclass code, the user section and the
        // SubLoadRowVars call.
        private string GenerateLoadMethodWithBaseTable()
        {
            StringBuilder sb = new StringBuilder();
            AppendSpecificLoadCode(sb);
            UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());
            sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
            return sb.ToString();
        }

        // Returns an empty body for the user default-action subroutine, which
        // GenerateDefaultActionMethod calls.
        [BaseDesignerNodeMethodImplementer("UserDefaultAction")]
        public string GenerateDefaultActionUserMethod()
        {
            return string.Empty;
        }
        // Always true here, so GenerateDefaultActionMethod never reaches its null branch in this
        // class.
        public bool ShouldGenerateDefaultAction()
        {
            return true;
        }
        // Emits an empty marked user section followed by a call to the UserDefaultAction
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
                sb.AppendLine("Do " + GetEventNameFromId("UserDefaultAction"));
                return sb.ToString();
            }
            return null;
        }

        // Generated methods take no parameters, and user-edited parameters are not kept.
        public string GetMethodParameters(MethodDefAttribute method) => null;
        public bool KeepUserParameters(MethodDefAttribute methodDef) => false;

        // Checks run in order of precedence. An SDT reference wins over a data provider, and both
        // win over attributes and variables. For example, a grid with attributes and no variables
        // is WithBaseTableOnlyAttributes, and adding one variable makes it
        // WithBaseTableWithVariables.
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
                if (GridAttributes.IsEmpty())
                {
                    if (GridVariables.IsEmpty())
                    {
                        return GridType_Enum.WithoutBaseTable;
                    }
                    // Without attributes, a For each is inferred only if some variable is based on
                    // an attribute and loads from it. Otherwise nothing ties the grid to a table,
                    // so it is WithoutBaseTable.
                    if (!GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.Attribute && varNode.LoadFromAttribute))
                    {
                        return GridType_Enum.WithoutBaseTable;
                    }
                    return GridType_Enum.WithoutBaseTableForEachInfered;
                }
                if (!GridVariables.IsEmpty())
                {
                    return GridType_Enum.WithBaseTableWithVariables;
                }
                return GridType_Enum.WithBaseTableOnlyAttributes;
            }
        }

        // Only base-table grids get a conditions property; every other type returns null.
        // Non-empty filter conditions each go on their own line ending in ';', and Conditions.Data
        // is appended unchanged after them.
        public string GenerateGridConditionsPropertyValue()
        {
            if (GridType == GridType_Enum.WithBaseTableOnlyAttributes || GridType == GridType_Enum.WithBaseTableWithVariables)
            {
                StringBuilder conditions = new StringBuilder();
                FiltersNode filtersNode = base.GetChildByType<FiltersNode>();
                if (filtersNode != null && filtersNode.GetChildrenByType<FilterNode>().Count() > 0)
                {
                    foreach (FilterNode filter in filtersNode.GetChildrenByType<FilterNode>())
                    {
                        if (!string.IsNullOrEmpty(filter.Condition.Data))
                        {
                            conditions.AppendLine(filter.Condition.Data + ";");
                        }
                    }
                }
                if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data))
                {
                    conditions.AppendLine(Conditions.Data);
                }
                return conditions.ToString();
            }
            return null;
        }

        // Yields variables lazily by grid type, so a caller gets nothing until it enumerates. Each
        // FormVariable pairs a new Variable with the definition id whose name template names it.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            Variable variable;
            GridType_Enum gridType = GridType;
            if (gridType == GridType_Enum.DataProviderGrid)
            {
                KBModel model = FormDesignerPart.Model;
                // The item variable takes its type from the provider's OutputSDT, and
                // OutputCollection decides how that type is applied.
                SDT dataProviderOutputCollection = ((((DataProvider)this.DataProvider.GetKBObject(model)).GetPropertyValue<KBObjectReference>("OutputSDT")).GetKBObject(model) as SDT);
                bool isCollection = this.DataProvider.GetKBObject(model).GetPropertyValue<bool>("OutputCollection");
                variable = new Variable(varsPart);
                if (isCollection)
                {
                    VariableDefinitionHelper.DefineVariableOnSDT(variable, dataProviderOutputCollection);
                }
                else
                {
                    // When the provider does not output a collection, the variable is defined on
                    // the level named by the SDT root's collection item name.
                    VariableDefinitionHelper.DefineVariableOnSDTLevel(variable, dataProviderOutputCollection, dataProviderOutputCollection.SDTStructure.Root.CollectionItemName);
                }
                yield return new FormVariable(variable, "DataProviderSdtItem");
            }
            // LoadCount is numeric and LoadRow is boolean, and both are declared only for the two
            // types whose Load code uses them.
            if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
            {
                variable = new Variable(varsPart);
                variable.Type = eDBType.NUMERIC;
                yield return new FormVariable(variable, "LoadCount");

                variable = new Variable(varsPart);
                variable.Type = eDBType.Boolean;
                yield return new FormVariable(variable, "LoadRow");
            }
            // Declared only when the grid owns its SDT, meaning an SDT grid with no level; level
            // grids use the SDT of a definer node.
            if (GridDefinesSDT())
            {
                variable = new Variable(varsPart);
                VariableDefinitionHelper.DefineVariableOnSDT(variable, GridSDT.GetKBObject(FormDesignerPart.Model) as SDT);
                yield return new FormVariable(variable, "SDTVariable");
            }

            // Declared only when the layout contains a selection variable.
            if (this.ContainsSelectionVariableInLayout())
            {
                variable = new Variable(varsPart);
                variable.Type = eDBType.Boolean;
                yield return new FormVariable(variable, "ItemSelected");
            }
        }

        // These are the grid types whose generated Load code pages itself or receives start and
        // count.
        public bool RequiresPagingVariables()
        {
            GridType_Enum gridType = GridType;
            return gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid;
        }

        // Search variables are needed only for filters in Fixed mode with at least one FilterNode
        // child.
        public bool RequiresSearchVariables()
        {
            FiltersNode filtersNode = base.GetChildByType<FiltersNode>();
            if (filtersNode == null || filtersNode.VisualizationMode != VisualizationModeEnum.Fixed)
            {
                return false;
            }
            return !filtersNode.GetChildrenByType<FilterNode>().IsEmpty();
        }

        // A search action is needed whenever filters are shown on demand, even with no filter
        // children.
        public bool RequiresSearchAction()
        {
            FiltersNode filtersNode = base.GetChildByType<FiltersNode>();
            return filtersNode != null && filtersNode.VisualizationMode == VisualizationModeEnum.OnDemand;
        }

        // Writes the grid data element with the conditions property, plus a search section that
        // lists each filter's variable and name, but only for Fixed mode.
        internal void AppendGridData(StringBuilder sb)
        {
            FiltersNode filtersNode = base.GetChildByType<FiltersNode>();
            sb.Append(SDLayoutHelper.BeginGridData(this.GetControlNameFromId("Grid"), GenerateGridConditionsPropertyValue()));
            sb.Append(SDLayoutHelper.BeginGridDataSearch());
            if (filtersNode != null && !filtersNode.Children.IsEmpty())
            {
                if (filtersNode.VisualizationMode == VisualizationModeEnum.Fixed)
                {
                    foreach (FilterNode filter in filtersNode.GetChildrenByType<FilterNode>())
                    {
                        sb.Append(SDLayoutHelper.GridDataAttribute(string.Format("&{0}", filter.GetVariableNameFromId("FilterVariable")), filter.Name));
                    }
                }
            }
            sb.Append(SDLayoutHelper.EndGridDataSearch());
            sb.Append(SDLayoutHelper.EndGridData());
        }

        // With main SDT Grid1_SDT and level Items, the result is &Grid1_SDT.Items; with an empty
        // level it is &Grid1_SDT.
        internal string GetSDTCollection()
        {
            string ret = string.Format("&{0}", GetMainSDT());
            if (!string.IsNullOrEmpty(LevelGridSDT))
            {
                return ret + "." + LevelGridSDT;
            }
            return ret;
        }

        // A grid that owns its SDT returns its own variable name; otherwise the definer node is
        // asked. A definer grid recurses, and an attributes definer returns its level SDT. Any
        // other definer makes generation throw.
        internal string GetMainSDT()
        {
            if (GridDefinesSDT())
            {
                return GridSDTVariableName();
            }
            BaseDesignerNode designerNode = SDTHandlingHelper.GetSDTDefinerNode(this);
            BaseGridNode baseGridNode = designerNode as BaseGridNode;
            if (baseGridNode != null)
            {
                return baseGridNode.GetMainSDT();
            }
            AttributesNode attributesNode = designerNode as AttributesNode;
            if (attributesNode != null)
            {
                return attributesNode.GetLevelSDT();
            }
            throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.Name));
        }

        // True only for an SDT grid with an empty LevelGridSDT.
        internal bool GridDefinesSDT()
        {
            if (GridType != GridType_Enum.SDTGrid)
            {
                return false;
            }
            if (string.IsNullOrEmpty(this.LevelGridSDT))
            {
                return true;
            }
            return false;
        }

        internal string GridSDTVariableName()
        {
            return GetVariableNameFromId("SDTVariable");
        }

        // Only data provider grids are validated here; every other type passes.
        protected override bool InternalValidateData(OutputMessages output)
        {
            return GridType != GridType_Enum.DataProviderGrid || ValidateDataProviderGrid(output);
        }

        // Checks every grid variable rather than stopping at the first mismatch, so all errors are
        // reported. Only variables that load from the provider must match a member name.
        private bool ValidateDataProviderGrid(OutputMessages output)
        {
            bool ret = true;
            List<string> dataProviderSDTItems = GetValidNamesFromDataProvider();
            foreach (IGridVariableNode varNode in base.GridVariables)
            {
                if (!dataProviderSDTItems.Contains(varNode.InternalName))
                {
                    if (varNode.LoadFromDataProvider)
                    {
                        ret = false;
                        output.Add(new OutputError(string.Format(Messages.VariableDoesNotMatchSDTMember, varNode.InternalName, this.DataProvider.GetFullQualifiedName(this.FormDesignerPart.Model))));
                    }
                }
            }
            return ret;
        }

        // Collects the names of leaf items in the provider's output SDT, found from the root
        // through GetItems and filtered by IsLeafItem. These are the names a loading variable may
        // use.
        private List<string> GetValidNamesFromDataProvider()
        {
            List<string> ret = new List<string>();
            KBModel model = FormDesignerPart.Model;
            foreach (SDTItem sdtItem in (((DataProvider)this.DataProvider.GetKBObject(model)).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT).SDTStructure.Root.GetItems<SDTItem>().Where(i => i.IsLeafItem))
            {
                ret.Add(sdtItem.Name);
            }
            return ret;
        }

        public override int GetHelpPageId()
        {
            return 20912;
        }
 }
}
