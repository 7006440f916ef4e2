/*
 * Models a grid in a panel designer and generates the grid's Load and default-action event code,
 * its variables, its XML layout and its grid-data XML. Design-time properties are held in the
 * node's property bag. GridType sorts the grid into one of five kinds by checking, in order,
 * GridSDT, DataProvider, grid attributes and grid variables. GenerateLoadMethod, GetVariables,
 * RequiresPagingVariables, GenerateGridConditionsPropertyValue, GridDefinesSDT and validation all
 * branch on that kind, so changing its order changes generated code and declared variables
 * together. Child FiltersNode, OrdersNode and AttributesNode nodes, when present, supply
 * conditions, parameter values, orders, search fields and summary rows.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using Artech.Architecture.Common.Collections;
    using Artech.Architecture.Common.Objects;
    using Artech.Architecture.Common.Services;
    using Artech.Architecture.UI.Framework.Explorer;
    using Artech.Common.Collections;
    using Artech.Common.Properties;
    using Artech.Core.UI;
    using LanviRa.Resources;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Nodes.KBEntityBind;
    using Jalnora.SELDAZO.ObjectDesigner.UDM.CoreProperties;
    using Jalnora.SELDAZO.ObjectDesigner.UDM.Events;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.ObjectDesigner.BasicProperties;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.LayoutProperties;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Parts;
    using Artech.Genexus.Common.Parts.SDT;
    using Artech.Genexus.Common.CustomTypes;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.ObjectDesigner.BasicProperties.Constants;
    using Jalnora.SELDAZO.Common.Types;
    using Jalnora.SELDAZO.ObjectDesigner.BasicProperties.Drawing;
    using Jalnora.SELDAZO.ObjectDesigner.Helpers;
    using Artech.Common.Diagnostics;
    using Jalnora.SELDAZO.ObjectDesigner.UDM.Variables;
    using Jalnora.SELDAZO.ObjectDesigner.Commands.Types;
    using Jalnora.SELDAZO.Common.Helpers;
    using System.Linq.Expressions;
    using Jalnora.SELDAZO.SDPanelBuilderGen.ImageExtension;

    // The ids declared here ("Grid", "GridFilter", "LoadCount", "LoadRow", "SubLoadRowVars" and
    // the rest) are the ones later passed to GetControlNameFromId, GetVariableNameFromId and
    // GetEventNameFromId. The last text argument is a name pattern containing {InternalName}, so
    // each grid instance gets its own control, variable and event names.
    [ControlDefAttribute("Grid", ControlType_Enum.General, ControlVisibilityType_Enum.General, "{InternalName}")]
    [ControlDefAttribute("GridFilter", ControlType_Enum.General, ControlVisibilityType_Enum.General, "GridFilter_{InternalName}")]
    [VariableDefAttribute("DataProviderSdtItem", VariableVisibilityType_Enum.General, "DP_SDT_ITEM_{InternalName}", true)]
    [VariableDefAttribute("LoadCount", VariableVisibilityType_Enum.General, "LoadCount_{InternalName}", true)]
    [MethodDefAttribute("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.IncludeInPurpose, "{InternalName}.Load")]
    [MethodDefAttribute("UserDefaultAction", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_GridDefaultAction{InternalName}'")]
    [MethodDefAttribute("DefaultAction", MethodType_Enum.Event, MethodVisibilityType_Enum.IncludeInPurpose, "'E_GridDefaultAction{InternalName}'")]
    [MethodDefAttribute("SubLoadRowVars", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_LoadRowVars{InternalName}'")]
    [VariableDefAttribute("SDTVariable", VariableVisibilityType_Enum.General, "{InternalName}_SDT", true)]
    [VariableDefAttribute("LoadRow", VariableVisibilityType_Enum.General, "LoadRow_{InternalName}", true)]
    [VariableDefAttribute("ItemSelected", VariableVisibilityType_Enum.General, "ItemSelected_{InternalName}", true)]
    [ControlDefAttribute("GridSummary", ControlType_Enum.General, ControlVisibilityType_Enum.General, "GridSummary_{InternalName}")]
    public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
    {
        public override string InternalCaption
        {
            // Falls back to the base caption when InternalName is null or empty, so an unnamed
            // grid still shows a caption.
            get { return string.IsNullOrEmpty(this.InternalName) ? (string)base.InternalCaption : (string)this.InternalName; }
        }

        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // The iterator is lazy and yields exactly one command, a fresh instance on each
            // enumeration.
            yield return new CommandChangeGridLayout();
        }

        [DefaultValue("<default>")]
        [NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
        public string Page
        {
            get { return this.GetPropertyValue<string>("Page"); }
            set { this.SetPropertyValue("Page", value); }
        }

        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        public ConditionType Conditions
        {
            get { return this.GetPropertyValue<ConditionType>("Conditions"); }
            set { this.SetPropertyValue("Conditions", value); }
        }

        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        public Code AdvancedConditions
        {
            get { return this.GetPropertyValue<Code>("AdvancedConditions"); }
            set { this.SetPropertyValue("AdvancedConditions", value); }
        }

        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        public ParseAttributesList DefinedBy
        {
            get { return this.GetPropertyValue<ParseAttributesList>("DefinedBy"); }
            set { this.SetPropertyValue("DefinedBy", value); }
        }
        
        [DefaultValue("100%")]
        [NodePropertyDefinition]
        public string ScrollHeight
        {
            get { return this.GetPropertyValue<string>("ScrollHeight"); }
            set { this.SetPropertyValue("ScrollHeight", value); }
        }

        [Category("Data Source")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        public KBObjectReference DataProvider
        {
            get { return this.GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { this.SetPropertyValue("DataProvider", value); }
        }

        [Category("Data Source")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        [KBObjectReferenceSettings(typeof(Transaction))]
        public KBObjectReference BaseTrn
        {
            get { return this.GetPropertyValue<KBObjectReference>("BaseTrn"); }
            set { this.SetPropertyValue("BaseTrn", value); }
        }

        [Category("SDT")]
        [KBObjectReferenceSettings(typeof(SDT))]
        [NodePropertyDefinition]
        public KBObjectReference GridSDT
        {
            get { return this.GetPropertyValue<KBObjectReference>("GridSDT"); }
            set { this.SetPropertyValue("GridSDT", value); }
        }

        public SDT BasedOnSdtObject
        {
            get
            {
                // Null when GridSDT is null or when the referenced object is not an SDT.
                return this.GridSDT?.GetKBObject(this.FormDesignerPart.Model) as SDT;
            }
        }

        [NodePropertyDefinition]
        [Category("SDT")]
        public string LevelGridSDT
        {
            get { return this.GetPropertyValue<string>("LevelGridSDT"); }
            set { this.SetPropertyValue("LevelGridSDT", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Grid Summary")]
        public SummaryLocation_Enum SummaryLocation
        {
            get { return this.GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }
            set { this.SetPropertyValue("SummaryLocation", value); }
        }

        [NodePropertyDefinition]
        [Category("Refresh timeout")]
        public int Lapse
        {
            get { return this.GetPropertyValue<int>("Lapse"); }
            set { this.SetPropertyValue("Lapse", value); }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "BaseTrn":
                    // BaseTrn is visible only when both conditions hold: no data provider and at
                    // least one grid attribute. Every other property name falls through to
                    // visible.
                    return this.DataProvider == null && !this.GridAttributes.IsEmpty();
                case "SummaryLocation":
                    return this.GetChildByType<AttributesNode>() != null;
                default:
                    return true;
            }
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            FiltersNode filters = this.GetChildByType<FiltersNode>();
            // Uses the wrapped form only when filters are shown in a fixed position and have at
            // least one child. Otherwise the grid layout is returned alone with no filter table.
            if (filters != null && filters.VisualizationMode == VisualizationModeEnum.FixedPosition && !filters.Children.IsEmpty())
            {
                StringBuilder sb = new StringBuilder();
                // Builds a one-column table named after the GridFilter control, with the filters
                // in the first row and the grid in the second. The filters therefore render above
                // the grid.
                sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("GridFilter")));
                sb.Append(SDLayoutHelper.BeginTableRow());
                sb.Append(SDLayoutHelper.BeginTableCell());
                sb.Append(filters.GetLayout(s, layoutRoot));
                sb.Append(SDLayoutHelper.EndTableCell());
                sb.Append(SDLayoutHelper.EndTableRow());
                sb.Append(SDLayoutHelper.BeginTableRow());
                sb.Append(SDLayoutHelper.BeginTableCell());
                sb.Append(this.GetGridLayout(s, layoutRoot));
                sb.Append(SDLayoutHelper.EndTableCell());
                sb.Append(SDLayoutHelper.EndTableRow());
                sb.Append(SDLayoutHelper.EndTable());
                return sb.ToString();
            }

            return this.GetGridLayout(s, layoutRoot);
        }

        internal string GetSearchButtonLayout(XmlNode layoutRoot, LayoutSize s)
        {
            // Reads the filter-button image from the panel designer settings.
            SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

            // Callers must ensure a FiltersNode child exists, because its control and event names
            // are read directly. The resulting item is a high-priority action bar entry bound to
            // the filters' ShowFilters control and event.
            FiltersNode filters = this.GetChildByType<FiltersNode>();
            return (string)(SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) + 
                            SDLayoutHelper.Action(filters.GetControlNameFromId("ShowFilters"), 
                                                  filters.GetEventNameFromId("ShowFilters"), 
                                                  0, 
                                                  0, 
                                                  String.Empty, 
                                                  true, 
                                                  InvisibleModeEnum.CollapseSpace, 
                                                  true, 
                                                  settings.ShowFiltersActionImage, 
                                                  null, 
                                                  ImagePositionEnum.AboveText) +
                            SDLayoutHelper.EndActionBarItem());
        }

        private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The content layout must be well-formed XML with a single root element, because it is
            // loaded into an XmlDocument whenever an AttributesNode child exists.
            string layout = this.GetGridContentLayout(s, layoutRoot);
            AttributesNode multilevel = this.GetChildByType<AttributesNode>();

            if (multilevel != null)
            {
                XmlDocument doc = new XmlDocument();
                doc.InnerXml = layout;

                // "//grid" selects the first grid element at any depth. The multilevel layout is
                // appended after that element's existing children, so nested levels come after the
                // grid's own items.
                var node = doc.SelectSingleNode("//grid");
                string innerLayout = multilevel.GetLayout(s, layoutRoot);
                node.InnerXml = node.InnerXml + innerLayout;

                return doc.InnerXml;
            }

            return layout;
        }

        [BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
        public string GenerateLoadRowVarsSubroutine()
        {
            // Returns empty so the subroutine is declared with no generated body. Row-variable
            // code comes from the user section emitted by the Load generators.
            return String.Empty;
        }

        [BaseDesignerNodeMethodImplementer("Load")]
        public string GenerateLoadMethod()
        {
            // Each case maps one GridType to its own generator. An unlisted value returns null,
            // meaning no Load body is produced.
            switch (this.GridType)
            {
                case GridType_Enum.WithBaseTable:
                    return this.GenerateLoadMethodWithBaseTable();
                case GridType_Enum.WithoutBaseTableForEachInfered:
                    return this.GenerateLoadMethodInferredForeach();
                case GridType_Enum.WithoutBaseTable:
                    return this.GenerateLoadMethodNoBaseTable();
                case GridType_Enum.SDTGrid:
                    return this.GenerateLoadMethodSDTGrid();
                case GridType_Enum.DataProviderGrid:
                    return this.GenerateLoadMethodDataProviderGrid();
                default:
                    return null;
            }
        }

        private string GenerateLoadMethodDataProviderGrid()
        {
            // The root element is expected to be an SDForm, which owns the start and count paging
            // variables used below.
            var formNode = this.FormDesignerPart.RootElement as SDForm;
            
            AttributesNode attributesNode = base.GetChildByType<AttributesNode>();
            // This path is reached only when DataProvider is set. The exception covers a reference
            // that does not resolve to a data provider.
            DataProvider dataprovider = this.DataProvider.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
            if (dataprovider == null)
                throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);

            StringBuilder sb = new StringBuilder();
            // LoadCount counts every row produced, including a top summary row. The paging test
            // below compares it against start and count.
            sb.AppendLine(String.Format("&{0} = 0", this.GetVariableNameFromId("LoadCount")));
            // A top summary is loaded only for the first page (start equal to 0). Because
            // LoadCount is incremented afterwards, the summary takes up one paging slot.
            if (attributesNode != null && this.SummaryLocation == SummaryLocation_Enum.Top)
            {
                sb.AppendLine(String.Format("If &{0} = 0", formNode.GetVariableNameFromId("start")));
                sb.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
                sb.AppendLine(String.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
                sb.AppendLine("EndIf");
            }
            // Iterates the data provider's output with arguments ordered by
            // GenerateParameterOrdering. Each item lands in the DataProviderSdtItem variable
            // declared by GetVariables.
            sb.AppendLine(String.Format("For &{0} in {1}.Udp({2})", GetVariableNameFromId("DataProviderSdtItem"), dataprovider.Name, this.GenerateParameterOrdering(dataprovider)));
            sb.AppendLine(String.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
            // LoadRow starts True for each item. The specific load code or the user's LoadRowVars
            // code can set it to False to drop the row.
            sb.AppendLine(String.Format("&{0} = True", this.GetVariableNameFromId("LoadRow")));
            this.AppendInitializeInGridItemsCode(sb);
            this.AppendSpecificLoadCode(sb);
            // Emits the start and end markers that UserMethodGeneratorHelper produces for the
            // LoadRowVars section, then a call to the SubLoadRowVars subroutine.
            UserMethodGeneratorHelper subHelper = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(subHelper.GetUserSectionStart());
            sb.AppendLine(subHelper.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
            // Without paging parameters the provider returns every row, so paging is done here.
            // For example, with start = 10 and count = 5, rows whose LoadCount is 11 to 15 are
            // loaded, and count = 0 loads all rows.
            if (!ParametersHelper.ContainsPagingParameters(dataprovider))
            {
                sb.AppendLine(String.Format("If &{0} = True", this.GetVariableNameFromId("LoadRow")));
                sb.AppendLine(String.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", this.GetVariableNameFromId("LoadCount"), formNode.GetVariableNameFromId("start"), formNode.GetVariableNameFromId("count")));
                sb.AppendLine("Load");
                sb.AppendLine("EndIf");
                sb.AppendLine("Else");
                // A rejected row gives its number back, so skipped rows do not use up a page slot.
                sb.AppendLine(String.Format("&{0} -= 1", this.GetVariableNameFromId("LoadCount")));
                sb.AppendLine("EndIf");
            }
            else
            {
                // With paging parameters the provider already received skip and count, so every
                // row kept by LoadRow is loaded.
                sb.AppendLine(String.Format("If &{0} = True", this.GetVariableNameFromId("LoadRow")));
                sb.AppendLine("Load");
                sb.AppendLine("EndIf");
            }
            sb.AppendLine("EndFor");
            if (attributesNode != null)
            {
                if (this.SummaryLocation == SummaryLocation_Enum.Bottom)
                {
                    // A bottom summary is added after the loop only when LoadCount stays below
                    // count, or below start + count when the provider does not page itself.
                    if (ParametersHelper.ContainsPagingParameters(dataprovider))
                        sb.AppendLine(String.Format("If &{0} < &{1}", this.GetVariableNameFromId("LoadCount"), formNode.GetVariableNameFromId("count")));
                    else
                        sb.AppendLine(String.Format("If &{0} < &{1} + &{2}", this.GetVariableNameFromId("LoadCount"), formNode.GetVariableNameFromId("count"), formNode.GetVariableNameFromId("start")));
                    // Switches the grid item layout to the summary control and loads one extra
                    // row.
                    sb.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
                    sb.AppendLine("Load");
                    sb.AppendLine("EndIf");
                }
            }

            return sb.ToString();
        }

        private void AppendInitializeInGridItemsCode(StringBuilder sb)
        {
            // GridType is computed once here and passed to every grid variable node, instead of
            // being recomputed on each iteration.
            GridType_Enum GridType = this.GridType;
            foreach (IGridVariableNode varNode in this.GridVariables)
            {
                sb.Append(varNode.InitializeGridVariable(GridType, this));
            }
        }


        private string GenerateParameterOrdering(DataProvider dataprovider)
        {
            var formNode = this.FormDesignerPart.RootElement as SDForm;
            // Only the first signature of the data provider is considered. Without one, the call
            // is generated with an empty argument list.
            Signature signature = dataprovider.GetSignatures().FirstOrDefault();

            if (signature == null)
                return String.Empty;

            // The array has one slot fewer than the signature's parameter count, matching the
            // ReturnValue parameter that the loop filters out.
            string[] parametersValues = new string[signature.ParametersCount - 1];
            int index = 0;

            foreach (Parameter p in signature.Parameters.Where(p => p.Name != "ReturnValue"))
            {
                // A parameter with a null Object is skipped without advancing index, so its slot
                // stays unfilled.
                if (p.Object != null)
                {
                    // Matching is case-insensitive. For example, parameters Skip, Count and CustId
                    // produce "&<start>,&<count>,&<CustId filter variable>".
                    string parameterType = p.Name.ToLowerInvariant();

                    switch (parameterType)
                    {
                        case "orderby":
                            {
                                // Writes the root form's OrderBy variable.
                                parametersValues[index] = "&" + (this.FormDesignerPart.RootElement as SDForm).GetVariableNameFromId("OrderBy");
                                break;
                            }
                        case "count":
                            {
                                parametersValues[index] = "&" + formNode.GetVariableNameFromId("count");
                                break;
                            }
                        case "skip":
                            {
                                parametersValues[index] = "&" + formNode.GetVariableNameFromId("start");
                                break;
                            }
                        default:
                            {
                                //Search for the parameter in filters
                                FiltersNode filters = this.GetChildByType<FiltersNode>();
                                // If there is no FiltersNode, nothing is thrown and the slot stays
                                // null, which String.Join renders as an empty argument.
                                if (filters != null)
                                {
                                    bool found = false;
                                    string candidateName = ParametersHelper.CandidateParameterName(p);
                                    // Each filter is tested against the candidate name and then
                                    // against the exact name before moving on. So an earlier
                                    // filter matching only by exact name wins over a later filter
                                    // matching by candidate name.
                                    foreach (FilterNode filter in filters.GetChildrenByType<FilterNode>())
                                    {
                                        //First try to search by the candidate name of the parameter
                                        if (filter.InternalName.Equals(candidateName, StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            parametersValues[index] = "&" + filter.GetVariableNameForLoadEvent();
                                            found = true;
                                            break;
                                        }

                                        //Now try to search by the same name as the parameter
                                        if (filter.InternalName.Equals(p.Name, StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            parametersValues[index] = "&" + filter.GetVariableNameForLoadEvent();
                                            found = true;
                                            break;
                                        }
                                    }

                                    // Filters exist, but none match this parameter by either name.
                                    if (!found)
                                    {
                                        throw new SDPanelDesignerException(String.Format(Messages.ParameterValueNotFoundForParameter, p.Name));
                                    }
                                }
                                break;
                            }
                    }
                    index++;
                }
            }

            return String.Join(",", parametersValues);
        }

        private string GenerateLoadMethodSDTGrid()
        {
            StringBuilder sb = new StringBuilder();
            // An SDT grid gets no loop here. Its body is only the specific load code followed by
            // the user section and the LoadRowVars call.
            this.AppendSpecificLoadCode(sb);
            UserMethodGeneratorHelper subHelper = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(subHelper.GetUserSectionStart());
            sb.AppendLine(subHelper.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

            return sb.ToString();
        }

        private string GenerateLoadMethodNoBaseTable()
        {
            StringBuilder sb = new StringBuilder();
            // The tip text is literal and names &start, &count and similar variables directly. It
            // is not resolved through GetVariableNameFromId.
            sb.AppendLine("/* Usage tips:");
            sb.AppendLine("&SearchText: Contains the text placed in the search field");
            sb.AppendLine("&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields are used");
            sb.AppendLine("&start: Contains the index of the first record that should be loaded");
            sb.AppendLine("&count: Contains the amount of records that should be loaded");
            sb.AppendLine("&OrderedBy: Contains the order in which the records should be loaded");
            sb.AppendLine("*/");
            UserMethodGeneratorHelper subHelper = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(subHelper.GetUserSectionStart());
            sb.AppendLine(subHelper.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

            return sb.ToString();
        }

        private IEnumerable<string> GetGridConditions()
        {
            // Filter conditions come first, each filter's Condition.Data once, with empty ones
            // dropped.
            FiltersNode filters = this.GetChildByType<FiltersNode>();
            if (filters != null && !filters.Children.IsEmpty())
            {
                foreach (string condition in filters.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data).Where(c => !String.IsNullOrEmpty(c)))
                {
                    yield return condition;
                }
            }

            // Pieces are yielded unfiltered, so "a;b;" yields "a", "b" and an empty string.
            if (this.Conditions != null && !String.IsNullOrEmpty(this.Conditions.Data))
            {
                foreach (string condition in this.Conditions.Data.Split(';'))
                {
                    yield return condition;
                }
            }

            if (this.AdvancedConditions != null && !String.IsNullOrEmpty(this.AdvancedConditions.StrCode))
            {
                foreach (string condition in this.AdvancedConditions.StrCode.Split(';'))
                {
                    yield return condition;
                }
            }
        }

        private string GenerateLoadMethodInferredForeach()
        {
            // The paging tests in this loop follow the same scheme as the data-provider grid, and
            // they add an early exit once the page is full.
            SDForm rootElement = this.FormDesignerPart.RootElement as SDForm;
            AttributesNode attributesNode = base.GetChildByType<AttributesNode>();
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(String.Format("&{0} = 0", this.GetVariableNameFromId("LoadCount")));
            // As in the data-provider grid, the top summary is loaded only when start is 0 and it
            // counts toward LoadCount.
            if (attributesNode != null && this.SummaryLocation == SummaryLocation_Enum.Top)
            {
                sb.AppendLine(String.Format("If &{0} = 0", rootElement.GetVariableNameFromId("start")));
                sb.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
                sb.AppendLine(String.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
                sb.AppendLine("EndIf");
            }

            // Without BaseTrn a bare "For each" is emitted. The where and defined by clauses then
            // determine the table. The leading line break leaves a blank line before the loop.
            if (this.BaseTrn != null)
            {
                sb.AppendLine(String.Format("\r\nFor each {0}", this.BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model)));
            }
            else
            {
                sb.AppendLine("\r\nFor each");
            }

            // Each condition becomes its own where line inside the For each.
            foreach (string condition in GetGridConditions())
            {
                sb.AppendLine(String.Format("where {0}", condition));
            }

            if (this.DefinedBy != null && !String.IsNullOrEmpty(this.DefinedBy.Data))
            {
                sb.AppendFormat("\r\n\t\tdefined by {0}", this.DefinedBy.Data);
                sb.AppendLine();
            }

            sb.AppendLine(String.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
            sb.AppendLine(String.Format("&{0} = True", this.GetVariableNameFromId("LoadRow")));
            this.AppendInitializeInGridItemsCode(sb);
            this.AppendSpecificLoadCode(sb);
            UserMethodGeneratorHelper subHelper = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(subHelper.GetUserSectionStart());
            sb.AppendLine(subHelper.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
            sb.AppendLine(String.Format("If &{0} = True", this.GetVariableNameFromId("LoadRow")));
            // Example with start = 10 and count = 5: rows numbered 11 to 15 are loaded. When
            // LoadCount reaches 16 the loop exits, so later rows are never read.
            sb.AppendLine(String.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", this.GetVariableNameFromId("LoadCount"), rootElement.GetVariableNameFromId("start"), rootElement.GetVariableNameFromId("count")));
            sb.AppendLine("Load");
            // The Exit applies only after the page is past its end. Rows before start are passed
            // over without loading, and count = 0 never reaches this branch.
            sb.AppendLine("Else");
            sb.AppendLine(String.Format("If  &{0} > &{1} + &{2}", this.GetVariableNameFromId("LoadCount"), rootElement.GetVariableNameFromId("start"), rootElement.GetVariableNameFromId("count")));
            sb.AppendLine("Exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndIf");
            sb.AppendLine("Else");
            // A row dropped through LoadRow does not count toward the page.
            sb.AppendLine(String.Format("&{0} -= 1", this.GetVariableNameFromId("LoadCount")));
            sb.AppendLine("EndIf");

            sb.AppendLine("EndFor");
            if (attributesNode != null && this.SummaryLocation == SummaryLocation_Enum.Bottom)
            {
                // The bottom summary is added only when fewer than start + count rows were
                // counted, meaning the page was not filled by data rows.
                sb.AppendLine(String.Format("If &{0} < &{1} + &{2}", this.GetVariableNameFromId("LoadCount"), rootElement.GetVariableNameFromId("count"), rootElement.GetVariableNameFromId("start")));
                sb.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
                sb.AppendLine("EndIf");
            }

            return sb.ToString();
        }

        private string GenerateLoadMethodWithBaseTable()
        {
            StringBuilder sb = new StringBuilder();
            // Conditions for this grid type are carried in the grid-data XML from
            // GenerateGridConditionsPropertyValue, not in the Load code.
            this.AppendSpecificLoadCode(sb);
            UserMethodGeneratorHelper subHelper = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(subHelper.GetUserSectionStart());
            sb.AppendLine(subHelper.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

            return sb.ToString();
        }

        public bool ShouldGenerateDefaultAction()
        {
            // Returns true unconditionally, so GenerateDefaultActionMethod as written always
            // produces a body.
            return true;
        }

        [BaseDesignerNodeMethodImplementer("UserDefaultAction")]
        public string GenerateDefaultActionUserMethod()
        {
            // Returns empty so the default-action subroutine has no generated body.
            return String.Empty;
        }

        [BaseDesignerNodeMethodImplementer("DefaultAction")]
        public string GenerateDefaultActionMethod()
        {
            // When generated, the event contains only the user section markers and a call to the
            // UserDefaultAction subroutine.
            if (this.ShouldGenerateDefaultAction())
            {
                StringBuilder sb = new StringBuilder();
                UserMethodGeneratorHelper subHelper = new UserMethodGeneratorHelper("DefaultAction");
                sb.AppendLine(subHelper.GetUserSectionStart());
                sb.AppendLine(subHelper.GetUserSectionEnd());
                sb.AppendLine("Do " + this.GetEventNameFromId("UserDefaultAction"));

                return sb.ToString();
            }

            return null;
        }

        public string GetMethodParameters(MethodDefAttribute method)
        {
            // Null means no parameter list is generated for any of this node's methods.
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        public GridType_Enum GridType
        {
            get
            {
                // Checks run in priority order. For example, a grid with both GridSDT and
                // DataProvider set is an SDTGrid, and one with attributes and variables is
                // WithBaseTable.
                if (this.GridSDT != null)
                {
                    return GridType_Enum.SDTGrid;
                }

                if (this.DataProvider != null)
                {
                    return GridType_Enum.DataProviderGrid;
                }

                if (!this.GridAttributes.IsEmpty())
                {
                    return GridType_Enum.WithBaseTable;
                }

                if (!this.GridVariables.IsEmpty())
                {
                    // No base table verification
                    if (this.GridVariables.Any(varNode => (varNode.BasedOn.BasedOn == BasedOnType.Attribute) && varNode.LoadFromAttribute))
                    {
                        return GridType_Enum.WithoutBaseTableForEachInfered;
                    }
                    else
                    {
                        return GridType_Enum.WithoutBaseTable;
                    }
                }

                return GridType_Enum.WithoutBaseTable;
            }
        }

        public string GenerateGridConditionsPropertyValue()
        {
            // Only base-table grids put conditions in the grid-data XML. Every other type returns
            // null.
            if (this.GridType != GridType_Enum.WithBaseTable)
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();

            FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
            if (filtersNode != null && filtersNode.GetChildrenByType<FilterNode>().Any())
            {
                // Each non-empty filter condition gets its own line ending in ';'. Conditions.Data
                // follows unchanged. For example, filters "A>1" and "" plus Conditions "B<2" give
                // "A>1;" and "B<2" on two lines.
                foreach (FilterNode filterNode in filtersNode.GetChildrenByType<FilterNode>())
                {
                    if (String.IsNullOrEmpty(filterNode.Condition.Data))
                        continue;

                    sb.AppendLine(filterNode.Condition.Data + ";");
                }
            }

            if (this.Conditions != null && !String.IsNullOrEmpty(this.Conditions.Data))
            {
                sb.AppendLine(this.Conditions.Data);
            }

            return sb.ToString();
        }



        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            GridType_Enum gridType = this.GridType;

            // For a data-provider grid, declares the variable that receives each provider item,
            // typed from the provider's OutputSDT.
            if (gridType == GridType_Enum.DataProviderGrid)
            {
                KBModel model = this.FormDesignerPart.Model;
                // The direct cast throws if the reference does not resolve to a DataProvider.
                DataProvider dp = (DataProvider)this.DataProvider.GetKBObject(model);
                SDT outputSdt = dp.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
                bool collectionOutput = dp.GetPropertyValue<bool>("OutputCollection");
                Variable sdtItemVar = new Variable(varPart);
                // With OutputCollection set, the variable is defined on the whole SDT. Otherwise
                // it is defined on the level named by the SDT root's CollectionItemName.
                if (collectionOutput)
                {
                    VariableDefinitionHelper.DefineVariableOnSDT(sdtItemVar, outputSdt);
                }
                else
                {
                    string levelDescription = outputSdt.SDTStructure.Root.CollectionItemName;
                    VariableDefinitionHelper.DefineVariableOnSDTLevel(sdtItemVar, outputSdt, levelDescription);
                }

                yield return new FormVariable(sdtItemVar, "DataProviderSdtItem");
            }

            // LoadCount and LoadRow are declared for exactly the two grid types whose Load code
            // increments and tests them.
            if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
            {
                //Load count
                Variable numberOfLoadedRowsVar = new Variable(varPart);
                numberOfLoadedRowsVar.Type = eDBType.NUMERIC;
                yield return new FormVariable(numberOfLoadedRowsVar, "LoadCount");

                Variable loadRowVar = new Variable(varPart);
                loadRowVar.Type = eDBType.BOOLEAN;
                yield return new FormVariable(loadRowVar, "LoadRow");
            }

            // The grid's own SDT variable exists only for an SDT grid without a level. Grids with
            // a level reach their SDT through GetMainSDT.
            if (this.GridDefinesSDT())
            {
                Variable sdtVarNode = new Variable(varPart);
                Jalnora.Genexus.Common.Objects.SDT gridSDT = this.GridSDT.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
                VariableDefinitionHelper.DefineVariableOnSDT(sdtVarNode, gridSDT);
                yield return new FormVariable(sdtVarNode, "SDTVariable");
            }

            // ItemSelected is declared only when the layout uses a selection variable, independent
            // of the grid type.
            if (this.ContainsSelectionVariableInLayout())
            {
                //Grid item selected
                Variable itemSelectedVar = new Variable(varPart);
                itemSelectedVar.Type = eDBType.BOOLEAN;
                yield return new FormVariable(itemSelectedVar, "ItemSelected");
            }
        }


        public bool RequiresPagingVariables()
        {
            GridType_Enum type = this.GridType;

            // The types that page themselves in Load code, and the data-provider type, need start
            // and count. Base-table and SDT grids do not.
            if (type == GridType_Enum.WithoutBaseTable || type == GridType_Enum.WithoutBaseTableForEachInfered)
            {
                return true;
            }

            if (type == GridType_Enum.DataProviderGrid)
            {
                return true;
            }

            return false;
        }

        public bool RequiresSearchVariables()
        {
            FiltersNode filters = this.GetChildByType<FiltersNode>();
            // Search variables are needed only for fixed-position filters that have at least one
            // FilterNode child. This matches the search section written in AppendGridData.
            if (filters == null || filters.VisualizationMode != VisualizationModeEnum.FixedPosition)
            {
                return false;
            }

            if (filters.GetChildrenByType<FilterNode>().IsEmpty())
            {
                return false;
            }

            return true;
        }

        public bool RequiresSearchAction()
        {
            FiltersNode filters = this.GetChildByType<FiltersNode>();
            // On-demand filters need the search action built by GetSearchButtonLayout.
            return (filters != null && filters.VisualizationMode == VisualizationModeEnum.OnDemand);
        }

        internal void AppendGridData(StringBuilder sb)
        {
            FiltersNode filters = this.GetChildByType<FiltersNode>();

            OrdersNode orders = this.GetChildByType<OrdersNode>();

            // The conditions argument is null for every grid type except WithBaseTable.
            sb.Append(SDLayoutHelper.BeginGridData(this.GetControlNameFromId("Grid"), this.GenerateGridConditionsPropertyValue(), this.Lapse));

            // The orders and search sections are always written, possibly empty, so the grid-data
            // element keeps the same structure.
            sb.Append(SDLayoutHelper.BeginGridDataOrders());
            if (orders != null)
            {
                foreach (OrderOption order in orders.GecyviLorptions())
                {
                    sb.Append(SDLayoutHelper.BeginGridDataOrder(order.Description));
                    // Each order option lists its attributes together with their ascending flag,
                    // in the option's own sequence.
                    foreach( (Jalnora.Genexus.Common.Objects.Attribute att, bool ascending) in order.Attributes )
                    {
                        sb.Append(SDLayoutHelper.GridDataOrderAttribute(att, ascending));
                    }
                    sb.Append(SDLayoutHelper.EndGridDataOrder());
                }
            }
            sb.Append(SDLayoutHelper.EndGridDataOrders());

            sb.Append(SDLayoutHelper.BeginGridDataSearch());
            // Only fixed-position filters add search attributes. Each entry pairs the filter's
            // FilterVariable with its name.
            if (filters != null && !filters.Children.IsEmpty() && filters.VisualizationMode == VisualizationModeEnum.FixedPosition)
            {
                foreach (FilterNode filter in filters.GetChildrenByType<FilterNode>())
                {
                    sb.Append(SDLayoutHelper.GridDataAttribute(String.Format("&{0}", filter.GetVariableNameFromId("FilterVariable")), filter.Name));
                }
            }
            sb.Append(SDLayoutHelper.EndGridDataSearch());

            sb.Append(SDLayoutHelper.EndGridData());
        }

        internal string GetSDTCollection()
        {
            // If GetMainSDT returns V and LevelGridSDT is L, the result is "&V.L". With no level
            // it is just "&V".
            string levelSdt = "&" + this.GetMainSDT();
            if (!String.IsNullOrEmpty(this.LevelGridSDT))
            {
                return levelSdt + "." + this.LevelGridSDT;
            }
            return levelSdt;
        }

        internal string GetMainSDT()
        {
            // A grid that declares its own SDT variable returns it. Otherwise the name is taken
            // from the node that defines the SDT.
            if (this.GridDefinesSDT())
            {
                return this.GridSDTVariableName();
            }

            BaseDesignerNode definingNode = SDTHandlingHelper.GetSDTDefinerNode(this);

            if (definingNode is BaseGridNode)
            {
                // The definer is a grid, so its main SDT is resolved recursively.
                return (string)(definingNode as BaseGridNode).GetMainSDT();
            }

            if (definingNode is AttributesNode)
            {
                return (string)(definingNode as AttributesNode).GetLevelSDT();
            }
            else
            {
                // Any other definer, or none, is an error naming this grid and its SDT element.
                throw new SDPanelDesignerException((string)String.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, BaseDesignerNode.GetBasedOnSdtElementName(this.BasedOnSdtObject, this.LevelGridSDT)));
            }
        }

        internal bool GridDefinesSDT()
        {
            // True only for an SDT grid with an empty level. GetVariables and GetMainSDT rely on
            // this same test.
            if (this.GridType != GridType_Enum.SDTGrid)
            {
                return false;
            }

            if (String.IsNullOrEmpty(this.LevelGridSDT))
            {
                return true;
            }

            return false;
        }

        internal string GridSDTVariableName()
        {
            return (string)this.GetVariableNameFromId("SDTVariable");
        }

        protected override bool InternalValidateData(OutputMessages output)
        {
            // Data-provider grids are validated only on member names. Orders are not checked for
            // them.
            if (this.GridType == GridType_Enum.DataProviderGrid)
            {
                return this.ValidateDataProviderGrid(output);
            }
            else if (this.GridType != GridType_Enum.WithBaseTable && this.HasChildNodeType(typeof(OrdersNode)))
            {
                output.Add(new OutputError(Messages.OnlyGridsWithBaseTableCanContainOrdersInSD,
                    MessageLevel.Warning, new FormDesignerPosition(this)));
                return false;
            }

            return true;
        }

        private bool ValidateDataProviderGrid(OutputMessages output)
        {
            bool valid = true;
            List<string> validNames = GetValidNamesFromDataProvider();
            // Every variable is checked and every mismatch is reported, so the output lists all
            // unmatched variables at once.
            foreach (IGridVariableNode v in GridVariables)
            {
                if (v.LoadFromDataProvider)
                {
                    // List.Contains is ordinal and case-sensitive, so a variable named "Name" does
                    // not match a member named "name".
                    if (!validNames.Contains(v.InternalName))
                    {
                        valid = false;
                        output.Add(new OutputError(String.Format(Messages.VariableDoesNotMatchSDTMember, v.InternalName, this.DataProvider.GetFullQualifiedName(this.FormDesignerPart.Model))));
                    }
                }
            }
            
            return valid;
        }

        private List<string> GetValidNamesFromDataProvider()
        {
            List<string> ret = new List<string>();

            DataProvider dataprovider = (DataProvider)DataProvider.GetKBObject(((Jalnora.Architecture.Common.Objects.KBObjectPart)base.FormDesignerPart).Model);
            SDT outputSDT = dataprovider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(((Jalnora.Architecture.Common.Objects.KBObjectPart)base.FormDesignerPart).Model) as SDT;

            // Only leaf items of the output SDT's root level are collected, so members inside
            // nested levels are not valid names.
            foreach (SDTItem item in outputSDT.SDTStructure.Root.GetItems<SDTItem>().Where(i => i.IsLeafItem))
            {
                ret.Add(((Jalnora.Common.Helpers.Structure.LeafItem<Jalnora.Genexus.Common.Parts.SDT.SDTItemEntity>)item).Name);
            }

            return ret;          
        }

        public override int GetHelpPageId()
        {
            return 20912;
        }
    }
}
