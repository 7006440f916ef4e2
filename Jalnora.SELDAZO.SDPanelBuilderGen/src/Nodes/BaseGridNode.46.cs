/*
 * Builds the generated layout, variable declarations and event code for a grid control in a
 * smart-device panel designer. The GridType property classifies the grid from its properties and
 * children: SDT reference, data provider, attributes or variables. Load generation, variable
 * declaration, grid conditions, paging support and validation all branch on that classification.
 * Layout generation wraps the grid in a filter table when fixed-position filters exist, and it
 * splices the attributes node's layout into the grid element. For data-provider and inferred For
 * each grids, the load code counts rows in LoadCount and compares them with the root form's start
 * and count variables, so only the requested page is loaded, with an optional summary row at the
 * top or bottom.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Udm.Framework;
using System.Xml;
using System.Linq;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common.Helpers;
using System.Text;
using Artech.Common.Controls;
using Artech.Architecture.Common.Entities;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Actions;
using Artech.Common;
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Services;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [ControlDef("Grid", ControlType_Enum.Standard, ControlVisibilityType_Enum.Any, "{InternalName}")]
    [VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Any, "DP_SDT_ITEM_{InternalName}", true)]
    [ControlDef("GridFilter", ControlType_Enum.Standard, ControlVisibilityType_Enum.Any, "GridFilter_{InternalName}")]
    [ControlDef("GridSummary", ControlType_Enum.Standard, ControlVisibilityType_Enum.Any, "GridSummary_{InternalName}")]
    [VariableDef("ItemSelected", VariableVisibilityType_Enum.Any, "ItemSelected_{InternalName}", true)]
    [VariableDef("LoadRow", VariableVisibilityType_Enum.Any, "LoadRow_{InternalName}", true)]
    [MethodDef("SubLoadRowVars", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_LoadRowVars{InternalName}'")]
    [MethodDef("DefaultAction", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_GridDefaultAction{InternalName}'")]
    [MethodDef("UserDefaultAction", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_GridDefaultAction{InternalName}'")]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Any, "{InternalName}_SDT", true)]
    [MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "{InternalName}.Load")]
    [VariableDef("LoadCount", VariableVisibilityType_Enum.Any, "LoadCount_{InternalName}", true)]

    public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
    {
        #region Implementation protected to derived nodes

        /// <summary>
        /// Falls back to the base caption only when InternalName is null or empty, so a named grid
        /// shows its own name in the designer.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                return String.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
            }
        }

        /// <summary>
        /// Produces exactly one designer command, lazily through yield, so each enumeration creates
        /// a new CommandChangeGridLayout.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandChangeGridLayout();
        }

        /// <summary>
        /// Kept in the property bag under "Page". The definition attribute lists &lt;default&gt;
        /// and &lt;unlimited&gt; next to a * entry.
        /// </summary>
        [DefaultValue("<default>")]
        [NodePropertyDefinitionAttribute(Values = "{<default>;<unlimited>;*}")]
        public string Page
        {
            get { return GetPropertyValue<string>("Page"); }
            set { SetPropertyValue("Page", value); }
        }

        /// <summary>
        /// Holds semicolon-separated conditions. GetGridConditions splits Data on ';' for the
        /// inferred For each, while GenerateGridConditionsPropertyValue copies Data unchanged for
        /// base-table grids.
        /// </summary>
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        public ConditionType Conditions
        {
            get { return GetPropertyValue<ConditionType>("Conditions"); }
            set { SetPropertyValue("Conditions", value); }
        }

        /// <summary>
        /// Its StrCode is split on ';' by GetGridConditions, so each piece becomes a separate where
        /// line in the inferred For each load code.
        /// </summary>
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        public Code AdvancedConditions
        {
            get { return GetPropertyValue<Code>("AdvancedConditions"); }
            set { SetPropertyValue("AdvancedConditions", value); }
        }

        /// <summary>
        /// Used only by the inferred For each load code, which emits a "defined by" clause when
        /// Data is not empty.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        public ParseAttributesList DefinedBy
        {
            get { return GetPropertyValue<ParseAttributesList>("DefinedBy"); }
            set { SetPropertyValue("DefinedBy", value); }
        }

        /// <summary>
        /// A non-null reference makes GridType DataProviderGrid unless GridSDT is also set, because
        /// GridSDT is checked first. It also hides BaseTrn in IsVisibleProperty.
        /// </summary>
        [KBObjectReferenceSettings(typeof(DataProvider))]
        [Category("Data Source")]
        [NodePropertyDefinition]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }

        /// <summary>
        /// When set, the inferred For each names this transaction's fully qualified name; otherwise
        /// a bare "For each" is emitted.
        /// </summary>
        [Category("Data Source")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        [KBObjectReferenceSettings(typeof(Transaction))]
        public KBObjectReference BaseTrn
        {
            get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
            set { SetPropertyValue("BaseTrn", value); }
        }

        /// <summary>
        /// GridType checks this first, so any non-null reference makes the grid an SDTGrid whatever
        /// DataProvider or attributes say.
        /// </summary>
        [NodePropertyDefinition]
        [Category("SDT")]
        [KBObjectReferenceSettings(typeof(SDT))]
        public KBObjectReference GridSDT
        {
            get { return GetPropertyValue<KBObjectReference>("GridSDT"); }
            set { SetPropertyValue("GridSDT", value); }
        }

        /// <summary>
        /// Resolves GridSDT against the designer model. The result is null both when GridSDT is
        /// null and when the referenced object is not an SDT.
        /// </summary>
        public SDT BasedOnSdtObject
        {
            get
            {
                return GridSDT?.GetKBObject(FormDesignerPart.Model) as SDT;
            }
        }

        /// <summary>
        /// Empty means the grid declares its own SDT variable (see GridDefinesSDT). A non-empty
        /// value is appended after a dot in GetSDTCollection, so the grid iterates that member of
        /// the main SDT.
        /// </summary>
        [Category("SDT")]
        [NodePropertyDefinition]
        public string LevelGridSDT
        {
            get { return GetPropertyValue<string>("LevelGridSDT"); }
            set { SetPropertyValue("LevelGridSDT", value); }
        }

        /// <summary>
        /// Has effect only when an AttributesNode child exists. Top or Bottom adds one extra Load
        /// with the summary item layout before or after the row loop in the data-provider and
        /// inferred load code.
        /// </summary>
        [Category("Grid Summary")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public SummaryLocation_Enum SummaryLocation
        {
            get { return GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }
            set { SetPropertyValue("SummaryLocation", value); }
        }

        /// <summary>
        /// Decides designer visibility by property name; any name not listed below stays visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "BaseTrn":
                    // BaseTrn is hidden whenever a data provider is set; otherwise it is shown
                    // only while GridAttributes has entries.
                    if (DataProvider != null)
                    {
                        return false;
                    }
                    else
                    {
                        return !GridAttributes.IsEmpty();
                    }
                case "SummaryLocation":
                    // Shown only when an AttributesNode child exists, which matches the load code
                    // ignoring SummaryLocation otherwise.
                    return GetChildByType<AttributesNode>() != null;
                default:
                    return true;
            }
        }

        #endregion

        /// <summary>
        /// Wraps the grid only when the filters node has children and uses fixed positions. The
        /// result is a table named after the GridFilter control: its first row holds the filters
        /// layout and its second row holds the grid layout. In every other case the grid layout is
        /// returned alone.
        /// </summary>
        public string GetLayout(Interop.LayoutSize s, XmlNode layoutRoot)
        {
            // If has Filters, must be rendered within a table to left align them (in a div width of 100% alignment is not conserved...)
            var filters = GetChildByType<FiltersNode>();
            if (filters != null && filters.Children.Any() && filters.VisualizationMode == VisualizationModeEnum.FixedPosition)
            {
                var sb = new StringBuilder();
                sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridFilter"), null, null));
                sb.Append(SDLayoutHelper.BeginTableRow());
                sb.Append(SDLayoutHelper.BeginTableCell());
                sb.Append(filters.GetLayout(s, layoutRoot));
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

            return GetGridLayout(s, layoutRoot);
        }
        /// <summary>
        /// Returns a high-priority action bar item bound to the filters node's ShowFilters control
        /// and event, using the show-filters image from the designer settings. The FiltersNode
        /// child is used without a null check, so callers must call this only when that child
        /// exists.
        /// </summary>
        internal string GetSearchButtonLayout(XmlNode layoutRoot, Interop.LayoutSize s)
        {
            SDPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
            FiltersNode filtersNode = GetChildByType<FiltersNode>();
            return SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) +
                SDLayoutHelper.Action(filtersNode.GetControlNameFromId("ShowFilters"), filtersNode.GetEventNameFromId("ShowFilters"), 0, 0, string.Empty, true,
                    InvisibleModeEnum.CollapseSpace, true, settings.ShowFiltersActionImage, null, ImagePositionEnum.AboveText, null) + 
                SDLayoutHelper.EndActionBarItem();
        }

        /// <summary>
        /// Requires the content layout to be one well-formed XML root that contains a grid element
        /// whenever an AttributesNode child exists. The attributes layout is then added inside the
        /// first grid element found at any depth.
        /// </summary>
        private string GetGridLayout(Interop.LayoutSize s, XmlNode layoutRoot)
        {
            var content = GetGridContentLayout(s, layoutRoot);
            var attributesNode = GetChildByType<AttributesNode>();

            if (attributesNode == null)
                return content;

            var doc = new XmlDocument();
            // Setting InnerXml parses the string, so content that is not a single well-formed root
            // element makes this throw.
            doc.InnerXml = content;
            var gridNode = doc.SelectSingleNode("//grid");
            var attributesLayout = attributesNode.GetLayout(s, layoutRoot);
            // The attributes layout goes after any existing children of the grid element, and the
            // whole document is serialized again as the result.
            gridNode.InnerXml = gridNode.InnerXml + attributesLayout;
            return doc.InnerXml;
        }

        /// <summary>
        /// Gives the 'U_LoadRowVars' user subroutine an empty generated body. Every load variant
        /// below ends with a Do of this subroutine, so user code there runs once per load.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
        public string GenerateLoadRowVarsSubroutine()
        {
            return string.Empty;
        }

        [BaseDesignerNodeMethodImplementer("Load")]
        public string GenerateLoadMethod()
        {
            // Picks the load generator from GridType; any enum value not listed yields null.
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
                default:
                    return null;
            }
        }

        /// <summary>
        /// Reached through GenerateLoadMethod only when DataProvider is set. The reference must
        /// still resolve to a DataProvider object, or generation stops with a designer exception.
        /// </summary>
        private string GenerateLoadMethodDataProviderGrid()
        {
            AttributesNode attributesNode = GetChildByType<AttributesNode>();
            SDForm rootForm = FormDesignerPart.RootElement as SDForm;
            DataProvider dp = DataProvider.GetKBObject(FormDesignerPart.Model) as DataProvider;
            if (dp == null)
                throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);

            StringBuilder sb = new StringBuilder();
            // Resets LoadCount on every Load event, so the page arithmetic counts from the first
            // item the data provider returns.
            sb.AppendLine($"&{GetVariableNameFromId("LoadCount")} = 0");
            if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Top)
            {
                // The top summary is emitted only on the first page (start = 0), and it counts as
                // a row. With start 0 and count 10, the summary makes LoadCount 1, so data rows at
                // LoadCount 2 to 10 are loaded: 9 data rows plus the summary fill 10 items.
                sb.AppendLine($"If &{rootForm.GetVariableNameFromId("start")} = 0");
                // Switching ItemLayout to the GridSummary control before Load makes that single
                // item render with the summary layout.
                sb.AppendLine($"{GetControlNameFromId("Grid")}.ItemLayout = \"{GetControlNameFromId("GridSummary")}\"");
                sb.AppendLine($"Load");
                sb.AppendLine($"&{GetVariableNameFromId("LoadCount")} += 1");
                sb.AppendLine($"EndIf");
            }

            // Iterates the data provider output, binding each item to the DataProviderSdtItem
            // variable. The arguments come from GenerateParameterOrdering.
            sb.AppendLine($"For &{GetVariableNameFromId("DataProviderSdtItem")} in {dp.Name}.Udp({GenerateParameterOrdering(dp)})");
            sb.AppendLine($"&{GetVariableNameFromId("LoadCount")} += 1");
            // LoadRow starts True for each item. User code in the LoadRowVars section can set it
            // False to skip that item.
            sb.AppendLine($"&{GetVariableNameFromId("LoadRow")} = True");
            // Generate code to load each grid variable in the grid itself
            AppendInitializeInGridItemsCode(sb);

            AppendSpecificLoadCode(sb);

            // Emits an empty user section named LoadRowVars followed by a Do of the LoadRowVars
            // subroutine, after all generated per-row code.
            UserMethodGeneratorHelper sub = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(sub.GetUserSectionStart());
            sb.AppendLine(sub.GetUserSectionEnd());
            sb.AppendLine($"Do {GetEventNameFromId("SubLoadRowVars")}");

            // Without paging parameters, paging happens in the generated loop. A row loads only
            // when LoadCount is in (start, start + count], or always when count is 0. With start
            // 20 and count 10, rows 21 to 30 load. Skipped rows decrement LoadCount so they do not
            // take a page slot.
            if (!ParametersHelper.ContainsPagingParameters(dp))
            {
                sb.AppendLine($"If &{GetVariableNameFromId("LoadRow")} = True");
                sb.AppendLine($"If (&{GetVariableNameFromId("LoadCount")} > &{rootForm.GetVariableNameFromId("start")} and &{GetVariableNameFromId("LoadCount")} <= &{rootForm.GetVariableNameFromId("start")} + &{rootForm.GetVariableNameFromId("count")}) or &{rootForm.GetVariableNameFromId("count")} = 0");
                sb.AppendLine("Load");
                sb.AppendLine("EndIf");
                sb.AppendLine("Else");
                sb.AppendLine($"&{GetVariableNameFromId("LoadCount")} -= 1");
                sb.AppendLine("EndIf");
            }
            else
            {
                // Here start and count reach the data provider as skip and count arguments, so the
                // loop loads every item it yields.
                sb.AppendLine("Load");
            }

            sb.AppendLine("EndFor");

            // The bottom summary is added only when fewer than count rows were counted; for
            // example, count 10 with 7 counted rows appends it. With count 0, LoadCount is never
            // below count, so no bottom summary is emitted.
            if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Bottom)
            {
                sb.AppendLine($"If &{GetVariableNameFromId("LoadCount")} < &{rootForm.GetVariableNameFromId("count")}");
                sb.AppendLine($"{GetControlNameFromId("Grid")}.ItemLayout = \"{GetControlNameFromId("GridSummary")}\"");
                sb.AppendLine("Load");
                sb.AppendLine("EndIf");
            }

            return sb.ToString();
        }


        /// <summary>
        /// Computes GridType once and appends each grid variable's own initialization code for that
        /// type. Append adds no line break, so each snippet must supply its own.
        /// </summary>
        private void AppendInitializeInGridItemsCode(StringBuilder sb)
        {
            GridType_Enum gridType = GridType;
            foreach (IGridVariableNode varNode in GridVariables)
            {
                sb.Append(varNode.InitializeGridVariable(gridType, this));
            }
        }

        /// <summary>
        /// Builds the comma-separated argument list for the first signature. Lowercased names
        /// orderby, count and skip map to the root form's OrderBy, count and start variables, and
        /// other names map to a matching filter variable. With parameters (orderby, skip, count)
        /// the result is the three variables in that order. Without any signature the result is
        /// empty.
        /// </summary>
        private string GenerateParameterOrdering(DataProvider dataprovider)
        {
            SDForm rootForm = FormDesignerPart.RootElement as SDForm;

            Signature signature = dataprovider.GetSignatures().FirstOrDefault();
            if (signature != null)
            {
                // Gives one slot to each parameter other than ReturnValue, which the loop below
                // skips.
                string[] parameters = new string[signature.ParametersCount - 1];
                int idx = 0;
                foreach (var p in signature.Parameters.Where(p => p.Name != "ReturnValue"))
                {
                    // A parameter with no Object leaves its slot null. String.Join renders it as
                    // empty, and idx still advances, so later arguments keep their positions.
                    if (p.Object != null)
                    {
                        var objParm = p.Name.ToLowerInvariant();
                        // Lowercasing makes the three paging names match in any letter case.
                        if (objParm == "orderby")
                        {
                            parameters[idx] = $"&{(FormDesignerPart.RootElement as SDForm).GetVariableNameFromId("OrderBy")}";
                        }
                        else if (objParm == "count")
                        {
                            parameters[idx] = $"&{rootForm.GetVariableNameFromId("count")}";
                        }
                        else if (objParm == "skip")
                        {
                            parameters[idx] = $"&{rootForm.GetVariableNameFromId("start")}";
                        }
                        else
                        {
                            // When there is no FiltersNode child, the slot stays null and becomes
                            // an empty argument instead of raising an error.
                            var filterNodes = GetChildByType<FiltersNode>();
                            if (filterNodes != null)
                            {
                                bool found = false;
                                // The filter must have exactly this InternalName; ParametersHelper
                                // derives the name from the parameter.
                                string candidateName = ParametersHelper.CandidateParameterName(p);
                                foreach (var f in filterNodes.GetChildrenByType<FilterNode>())
                                {
                                    if (f.InternalName == candidateName)
                                    {
                                        parameters[idx] = $"&{f.GetVariableNameForLoadEvent()}";
                                        found = true;
                                        break;
                                    }
                                }

                                // The error is raised only when a FiltersNode exists but none of
                                // its FilterNode children matches.
                                if (!found)
                                    throw new SDPanelDesignerException(String.Format(Messages.ParameterValueNotFoundForParameter, p.Name));
                            }
                        }

                    }

                    idx++;
                }

                return String.Join(",", parameters);
            }

            return String.Empty;
        }

        /// <summary>
        /// Adds no loop or paging code. The load consists of the specific load code plus the user
        /// section and the LoadRowVars call.
        /// </summary>
        private string GenerateLoadMethodSDTGrid()
        {
            StringBuilder sb = new StringBuilder();
            AppendSpecificLoadCode(sb);

            UserMethodGeneratorHelper sub = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(sub.GetUserSectionStart());
            sb.AppendLine(sub.GetUserSectionEnd());
            sb.AppendLine($"Do {GetEventNameFromId("SubLoadRowVars")}");
            return sb.ToString();

        }

        /// <summary>
        /// Generates no data access. It writes a usage-tips comment block into the event for the
        /// user's own loading code, then adds the user section and the LoadRowVars call.
        /// </summary>
        private string GenerateLoadMethodNoBaseTable()
        {
            var sb = new StringBuilder();
            sb.AppendLine("/* Usage tips:");
            sb.AppendLine("&SearchText: Contains the text placed in the search field");
            sb.AppendLine("&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields are used");
            sb.AppendLine("&start: Contains the index of the first record that should be loaded");
            sb.AppendLine("&count: Contains the amount of records that should be loaded");
            sb.AppendLine("&OrderedBy: Contains the order in which the records should be loaded");
            sb.AppendLine("*/");
            UserMethodGeneratorHelper sub = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(sub.GetUserSectionStart());
            sb.AppendLine(sub.GetUserSectionEnd());
            sb.AppendLine($"Do {GetEventNameFromId("SubLoadRowVars")}");
            return sb.ToString();
        }

        /// <summary>
        /// Lazily yields the where conditions in a fixed order: each FilterNode condition, then the
        /// pieces of Conditions, then the pieces of AdvancedConditions. Filter conditions are
        /// yielded even when their Data is empty.
        /// </summary>
        private IEnumerable<string> GetGridConditions()
        {
            FiltersNode filtersNode = GetChildByType<FiltersNode>();
            if (filtersNode != null && filtersNode.Children.Any())
            {
                foreach (var filterCondition in filtersNode.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data))
                {
                    yield return filterCondition;
                }
            }

            if (Conditions != null && !String.IsNullOrEmpty(Conditions.Data))
            {
                foreach (var cond in Conditions.Data.Split(';'))
                {
                    yield return cond;
                }
            }

            if (AdvancedConditions != null && !String.IsNullOrEmpty(AdvancedConditions.StrCode))
            {
                foreach (var adv in AdvancedConditions.StrCode.Split(';'))
                {
                    yield return adv;
                }
            }
        }

        /// <summary>
        /// Emits a For each that counts rows and pages them with the root form's start and count.
        /// It exits the loop once past the page, so rows beyond start + count are not read.
        /// </summary>
        private string GenerateLoadMethodInferredForeach()
        {
            SDForm rootForm = FormDesignerPart.RootElement as SDForm;
            AttributesNode attributesNode = GetChildByType<AttributesNode>();
            StringBuilder sb = new StringBuilder();

            sb.AppendLine($"&{GetVariableNameFromId("LoadCount")} = 0");
            // Same top-summary rule as the data-provider load: emitted only when start is 0, and
            // counted in LoadCount.
            if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Top)
            {
                sb.AppendLine($"If &{rootForm.GetVariableNameFromId("start")} = 0");
                sb.AppendLine($"{GetControlNameFromId("Grid")}.ItemLayout = \"{GetControlNameFromId("GridSummary")}\"");
                sb.AppendLine($"Load");
                sb.AppendLine($"&{GetVariableNameFromId("LoadCount")} += 1");
                sb.AppendLine($"EndIf");
            }

            if (BaseTrn != null)
            {
                // The leading line break puts the For each on a fresh line after any summary
                // block.
                sb.AppendLine($"\r\nFor each {BaseTrn.GetFullQualifiedName(FormDesignerPart.Model)}");
            }
            else
            {
                sb.AppendLine("\r\nFor each");
            }

            // Each condition becomes its own where line, in the order GetGridConditions yields
            // them.
            foreach (var cond in GetGridConditions())
            {
                sb.AppendLine($"where {cond}");
            }
            if (DefinedBy != null && !String.IsNullOrEmpty(DefinedBy.Data))
                sb.AppendLine(String.Format("\r\n\t\tdefined by {0}", DefinedBy.Data));

            sb.AppendLine($"&{GetVariableNameFromId("LoadCount")} += 1");
            sb.AppendLine($"&{GetVariableNameFromId("LoadRow")} = True");

            AppendInitializeInGridItemsCode(sb);

            AppendSpecificLoadCode(sb);

            UserMethodGeneratorHelper sub = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(sub.GetUserSectionStart());
            sb.AppendLine(sub.GetUserSectionEnd());
            sb.AppendLine($"Do {GetEventNameFromId("SubLoadRowVars")}");

            // A rejected row (LoadRow False) is not counted. An accepted row loads when LoadCount
            // is in (start, start + count], or always when count is 0.
            sb.AppendLine($"If &{GetVariableNameFromId("LoadRow")} = True");
            sb.AppendLine($"If (&{GetVariableNameFromId("LoadCount")} > &{rootForm.GetVariableNameFromId("start")} and &{GetVariableNameFromId("LoadCount")} <= &{rootForm.GetVariableNameFromId("start")} + &{rootForm.GetVariableNameFromId("count")}) or &{rootForm.GetVariableNameFromId("count")} = 0");
            sb.AppendLine("Load");
            sb.AppendLine("Else");
            // With start 0 and count 10, the eleventh accepted row has LoadCount 11 > 10, so Exit
            // ends the loop. When count is 0, the first branch is always taken and Exit is never
            // reached.
            sb.AppendLine($"If  &{GetVariableNameFromId("LoadCount")} > &{rootForm.GetVariableNameFromId("start")} + &{rootForm.GetVariableNameFromId("count")}");
            sb.AppendLine("Exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndIf");
            sb.AppendLine("Else");
            // Undoes the increment above, so skipped rows do not shift the page window.
            sb.AppendLine($"&{GetVariableNameFromId("LoadCount")} -= 1");
            sb.AppendLine("EndIf");

            sb.AppendLine("EndFor");

            // Adds the bottom summary when the data ran out before the page end. With start 10 and
            // count 10 but only 15 rows, LoadCount 15 < 20, so the summary is loaded.
            if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Bottom)
            {
                sb.AppendLine($"If &{GetVariableNameFromId("LoadCount")} < &{rootForm.GetVariableNameFromId("count")} + &{rootForm.GetVariableNameFromId("start")}");
                sb.AppendLine($"{GetControlNameFromId("Grid")}.ItemLayout = \"{GetControlNameFromId("GridSummary")}\"");
                sb.AppendLine("Load");
                sb.AppendLine("EndIf");
            }

            return sb.ToString();
        }

        /// <summary>
        /// No For each or paging code is emitted here. For base-table grids the filters and
        /// conditions go to the grid data through GenerateGridConditionsPropertyValue and
        /// AppendGridData.
        /// </summary>
        private string GenerateLoadMethodWithBaseTable()
        {
            StringBuilder sb = new StringBuilder();
            AppendSpecificLoadCode(sb);
            UserMethodGeneratorHelper sub = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(sub.GetUserSectionStart());
            sb.AppendLine(sub.GetUserSectionEnd());
            sb.AppendLine($"Do {GetEventNameFromId("SubLoadRowVars")}");
            return sb.ToString();
        }



        /// <summary>
        /// Returns true unconditionally, so GenerateDefaultActionMethod always produces the event
        /// body.
        /// </summary>
        public bool ShouldGenerateDefaultAction()
        {
            return true;
        }

        /// <summary>
        /// Gives the 'U_GridDefaultAction' user method an empty generated body; the generated
        /// default action event calls it with Do.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("UserDefaultAction")]
        public string GenerateDefaultActionUserMethod()
        {
            return string.Empty;
        }

        /// <summary>
        /// Produces the default action event: an empty user section named DefaultAction, then a
        /// call to the user default action method.
        /// </summary>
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

        /// <summary>
        /// Returns no parameter text for any method this node declares.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Returns false for every method definition, so user-edited parameters are not kept.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        /// <summary>
        /// Classifies the grid by precedence: GridSDT set, then DataProvider set, then any grid
        /// attributes. Next come three cases: no variables, at least one variable loaded from a
        /// data-source attribute, or none that qualifies. For example, a grid with only variables,
        /// one of which is based on a data-source attribute with LoadFromAttribute set, is
        /// WithoutBaseTableForEachInfered.
        /// </summary>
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
                else if (!GridAttributes.IsEmpty())
                {
                    return GridType_Enum.WithBaseTable;
                }
                else if (GridVariables.IsEmpty())
                {
                    return GridType_Enum.WithoutBaseTable;
                }
                else if (GridVariables.Any((IGridVariableNode varNode) => varNode.BasedOn.BasedOn == BasedOnType.DataSourceAttribute && varNode.LoadFromAttribute))
                {
                    return GridType_Enum.WithoutBaseTableForEachInfered;
                }
                else
                {
                    return GridType_Enum.WithoutBaseTable;
                }
            }
        }

        /// <summary>
        /// Returns null for every grid type except WithBaseTable. Non-empty filter conditions come
        /// first, each ending in ';' on its own line, and Conditions follows unchanged. Filters "A
        /// &gt; &amp;x" and "B = 1" with Conditions "C &lt;&gt; 0" give three lines: "A &gt;
        /// &amp;x;", "B = 1;" and "C &lt;&gt; 0".
        /// </summary>
        public string GenerateGridConditionsPropertyValue()
        {
            StringBuilder sb = null;
            switch (GridType)
            {
                case GridType_Enum.WithBaseTable:
                    sb = new StringBuilder();
                    FiltersNode filtersNode = GetChildByType<FiltersNode>();
                    if (filtersNode != null && filtersNode.GetChildrenByType<FilterNode>().Count() > 0)
                    {
                        foreach (FilterNode filterNode in filtersNode.GetChildrenByType<FilterNode>())
                        {
                            if (!string.IsNullOrEmpty(filterNode.Condition.Data))
                            {
                                sb.AppendLine(filterNode.Condition.Data + ";");
                            }
                        }
                    }
                    if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data))
                    {
                        sb.AppendLine(Conditions.Data);
                    }
                    break;
                default:
                    break;
            }
            return sb == null ? null : sb.ToString();
        }

        /// <summary>
        /// Lazily yields variable definitions keyed by the ids declared in the class's VariableDef
        /// attributes, so callers must enumerate the result to get them. GridType is computed once,
        /// at the start of enumeration.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            GridType_Enum gridType = GridType;

            // The item variable is typed from the data provider's OutputSDT. With OutputCollection
            // true it is defined on the whole SDT; otherwise it is defined on the level named by
            // the root's CollectionItemName.
            if (gridType == GridType_Enum.DataProviderGrid)
            {
                var model = FormDesignerPart.Model;
                DataProvider dp = DataProvider.GetKBObject(model) as DataProvider;
                Jalnora.Genexus.Common.Objects.SDT dataProviderSDT = dp.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as Jalnora.Genexus.Common.Objects.SDT;
                bool outputIsCollection = dp.GetPropertyValue<bool>("OutputCollection");
                Variable dataProviderGridVariable = new Variable(varsPart);
                if (outputIsCollection)
                {
                    VariableDefinitionHelper.DefineVariableOnSDT(dataProviderGridVariable, dataProviderSDT);
                }
                else
                {
                    VariableDefinitionHelper.DefineVariableOnSDTLevel(dataProviderGridVariable, dataProviderSDT, dataProviderSDT.SDTStructure.Root.CollectionItemName);
                }

                yield return new FormVariable(dataProviderGridVariable, "DataProviderSdtItem");
            }

            // LoadCount is declared for base-table, data-provider and inferred For each grids.
            if (gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.DataProviderGrid || gridType == GridType_Enum.WithoutBaseTableForEachInfered)
            {
                Variable loadCountVariable = new Variable(varsPart) { Type = eDBType.NUMERIC };
                yield return new FormVariable(loadCountVariable, "LoadCount");
            }

            // LoadRow is declared for every grid type.
            Variable loadRowVariable = new Variable(varsPart) { Type = eDBType.Boolean };
            yield return new FormVariable(loadRowVariable, "LoadRow");

            // Declares the grid's own SDT variable only when GridDefinesSDT holds, which is an SDT
            // grid with no LevelGridSDT.
            if (GridDefinesSDT())
            {
                Variable sdtVariable = new Variable(varsPart);
                Jalnora.Genexus.Common.Objects.SDT gridSdtObject = GridSDT.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
                VariableDefinitionHelper.DefineVariableOnSDT(sdtVariable, gridSdtObject);
                yield return new FormVariable(sdtVariable, "SDTVariable");
            }

            // ItemSelected is declared only when the layout contains a selection variable.
            if (ContainsSelectionVariableInLayout())
            {
                Variable itemSelectedVariable = new Variable(varsPart) { Type = eDBType.Boolean };
                yield return new FormVariable(itemSelectedVariable, "ItemSelected");
            }
        }
        #region "Paging Support" 
        /// <summary>
        /// True for WithoutBaseTable, WithBaseTable and DataProviderGrid; false for SDT grids and
        /// inferred For each grids.
        /// </summary>
        public bool RequiresPagingVariables()
        {
            GridType_Enum gridType = GridType;
            return gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.DataProviderGrid;
        }
        #endregion
        #region Search Support"
        /// <summary>
        /// True only for AsYouType filters with at least one FilterNode child.
        /// </summary>
        public bool RequiresSearchVariables()
        {
            FiltersNode filtersNode = GetChildByType<FiltersNode>();
            return filtersNode != null && !filtersNode.GetChildrenByType<FilterNode>().IsEmpty() && filtersNode.VisualizationMode == VisualizationModeEnum.AsYouType;

        }

        /// <summary>
        /// True for OnDemand filters even when the filters node has no children.
        /// </summary>
        public bool RequiresSearchAction()
        {
            FiltersNode filtersNode = GetChildByType<FiltersNode>();
            return filtersNode != null && filtersNode.VisualizationMode == VisualizationModeEnum.OnDemand;
        }

        #endregion

        /// <summary>
        /// Writes the grid data block: the conditions value (null unless the grid has a base
        /// table), the order options, and the search attributes. The orders and search sections are
        /// always opened and closed, even when they stay empty.
        /// </summary>
        internal void AppendGridData(StringBuilder sb)
        {
            FiltersNode filtersNode = GetChildByType<FiltersNode>();
            OrdersNode ordersNode = GetChildByType<OrdersNode>();

            sb.Append(SDLayoutHelper.BeginGridData(
                GetControlNameFromId("Grid"),
                GenerateGridConditionsPropertyValue()));

            // Orders

            sb.Append(SDLayoutHelper.BeginGridDataOrders());
            if (ordersNode != null)
            {
                // Each option from GecyviLorptions becomes one named order whose attributes keep
                // their listed order and direction.
                foreach (OrderOption option in ordersNode.GecyviLorptions())
                {
                    sb.Append(SDLayoutHelper.BeginGridDataOrder(option.Description));
                    foreach((Jalnora.Genexus.Common.Objects.Attribute Attribute, bool Ascending) order in option.Attributes)
                    {
                        sb.Append(SDLayoutHelper.GridDataOrderAttribute(order.Attribute, order.Ascending));
                    }
                    sb.Append(SDLayoutHelper.EndGridDataOrder());
                }
            }
            sb.Append(SDLayoutHelper.EndGridDataOrders());
            // SearchBy: Filters

            sb.Append(SDLayoutHelper.BeginGridDataSearch());
            // The search section is filled only for AsYouType filters. Each FilterNode contributes
            // its FilterVariable with the filter's Name.
            if (filtersNode != null && filtersNode.Children.Any() && filtersNode.VisualizationMode == VisualizationModeEnum.AsYouType)
            {
                foreach (FilterNode filterNode in filtersNode.GetChildrenByType<FilterNode>())
                {
                    sb.Append(SDLayoutHelper.GridDataAttribute(String.Format("&{0}", filterNode.GetVariableNameFromId("FilterVariable")), filterNode.Name));
                }
            }
            sb.Append(SDLayoutHelper.EndGridDataSearch());

            sb.Append(SDLayoutHelper.EndGridData());
        }
        /// <summary>
        /// Prefixes the main SDT variable with '&amp;' and appends LevelGridSDT after a dot when it
        /// is set. For example, main SDT "Grid1_SDT" with level "Items" gives
        /// "&amp;Grid1_SDT.Items".
        /// </summary>
        internal string GetSDTCollection()
        {
            string sdtCollection = "&" + GetMainSDT();
            if (!String.IsNullOrEmpty(LevelGridSDT))
            {
                return sdtCollection + "." + LevelGridSDT;
            }
            return sdtCollection;
        }

        /// <summary>
        /// Uses the grid's own SDT variable when it defines one. Otherwise it asks
        /// SDTHandlingHelper for the defining node: a grid recurses into GetMainSDT, an attributes
        /// node returns its level SDT, and any other node raises a designer exception.
        /// </summary>
        internal string GetMainSDT()
        {
            if (GridDefinesSDT())
            {
                return GridSDTVariableName();
            }

            BaseDesignerNode node = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);
            if (node is BaseGridNode gridNode)
            {
                return gridNode.GetMainSDT();
            }

            if (node is AttributesNode attributesNode)
            {
                return attributesNode.GetLevelSDT();
            }
            throw new SDPanelDesignerException(String.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, InternalName, BaseDesignerNode.GetBasedOnSdtElementName(BasedOnSdtObject, LevelGridSDT)));
        }
        /// <summary>
        /// True only for an SDT grid with an empty LevelGridSDT. A level name means the SDT is
        /// defined by another node.
        /// </summary>
        internal bool GridDefinesSDT()
        {
            if (GridType != GridType_Enum.SDTGrid) { return false; }
            if (String.IsNullOrEmpty(LevelGridSDT)) { return true; }
            return false;
        }

        /// <summary>
        /// Resolves the SDTVariable id, whose VariableDef template on the class is
        /// {InternalName}_SDT.
        /// </summary>
        internal string GridSDTVariableName()
        {
            return GetVariableNameFromId("SDTVariable");
        }
        /// <summary>
        /// Data-provider grids are checked against the provider's output, and base-table grids
        /// always pass. Any other grid fails when it has an OrdersNode child, and the error is
        /// placed on this node.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (GridType == GridType_Enum.DataProviderGrid)
            {
                return ValidateDataProviderGrid(output);
            }
            if (GridType == GridType_Enum.WithBaseTable) { return true; }
            if (HasChildNodeType(typeof(OrdersNode)))
            {
                output.Add(new OutputError(Messages.OnlyGridsWithBaseTableCanContainOrdersInSD, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks only variables loaded from the data provider. Each one must have a name that
        /// exactly matches a leaf item of the output SDT, and every mismatch is reported rather
        /// than stopping at the first.
        /// </summary>
        private bool ValidateDataProviderGrid(OutputMessages output)
        {
            bool res = true;
            List<string> validNames = GetValidNamesFromDataProvider();
            foreach (var v in GridVariables)
            {
                if (!v.LoadFromDataProvider)
                {
                    // No need to check variables which do no have any value asigned by the DataProvider
                    continue;
                }
                if (!(validNames.Contains(v.InternalName)))
                {
                    output.Add(new OutputError(String.Format(Messages.VariableDoesNotMatchSDTMember, v.InternalName, DataProvider.GetFullQualifiedName(FormDesignerPart.Model))));
                    res = false;
                }
            }
            return res;
        }

        /// <summary>
        /// Collects the names of the leaf items that GetItems returns for the root of the data
        /// provider's OutputSDT. These are the only names ValidateDataProviderGrid accepts.
        /// </summary>
        private List<string> GetValidNamesFromDataProvider()
        {
            var result = new List<string>();
            var model = FormDesignerPart.Model;
            Jalnora.Genexus.Common.Objects.SDT sdtObject = DataProvider.GetKBObject(model).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as Jalnora.Genexus.Common.Objects.SDT;
            foreach (SDTItem leafItem in sdtObject.SDTStructure.Root.GetItems<SDTItem>().Where(i => i.IsLeafItem))
            {
                result.Add(leafItem.Name);
            }

            return result;
        }

        /// <summary>
        /// Returns a fixed help page identifier for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20912;
        }
    }
}
