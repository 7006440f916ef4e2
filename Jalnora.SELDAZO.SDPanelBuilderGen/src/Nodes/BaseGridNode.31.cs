/*
 * Models a panel grid as a designer node: it exposes the grid's settings through the node's
 * property bag, classifies the grid by data source, and generates the grid's Load and
 * default-action event code, the form variables that code needs, and its XML layout. The GridType
 * property drives most of this. GenerateLoadMethod, GetVariables, RequiresPagingVariables,
 * GenerateGridConditionsPropertyValue and InternalValidateData all branch on it. The variables
 * GetVariables declares (LoadCount, LoadRow, DataProviderSdtItem, SDTVariable, ItemSelected) are
 * the same ids the generated load code refers to. Control, variable and event names come from the
 * ids in the class attributes, each templated with InternalName.
 */
using System;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Genexus.Common.Parts.SD;
using Jalnora.Common.Framework.ContextEvaluator;
using System.Collections.Generic;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common.Entities;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common.Exceptions;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.Common.Properties;
using System.Xml;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Collections;
using System.Linq;
using Jalnora.Genexus.Common.Parts.SDT;
using System.Text;
using Jalnora.Common.Location;
using Jalnora.Common.Framework.Diagnostics;
using Jalnora.Common.Framework;
using Jalnora.SELDAZO.SDPanelBuilderGen.Components;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.Load")]
    [MethodDef("DefaultAction", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_GridDefaultAction{InternalName}'")]
    [VariableDef("ItemSelected", VariableVisibilityType_Enum.Private, "ItemSelected_{InternalName}")]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT")]
    [VariableDef("LoadRow", VariableVisibilityType_Enum.Private, "LoadRow_{InternalName}")]
    [ControlDef("Grid", ControlType_Enum.Grid, ControlVisibilityType_Enum.Private, "{InternalName}")]
    [ControlDef("GridFilter", ControlType_Enum.Grid, ControlVisibilityType_Enum.Private, "GridFilter_{InternalName}")]
    [ControlDef("GridSummary", ControlType_Enum.Grid, ControlVisibilityType_Enum.Private, "GridSummary_{InternalName}")]
    [MethodDef("SubLoadRowVars", MethodType_Enum.Sub, MethodVisibilityType_Enum.Internal, "'U_LoadRowVars{InternalName}'")]
    [MethodDef("UserDefaultAction", MethodType_Enum.Sub, MethodVisibilityType_Enum.Internal, "'U_GridDefaultAction{InternalName}'")]
    [VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Private, "DP_SDT_ITEM_{InternalName}")]
    [VariableDef("LoadCount", VariableVisibilityType_Enum.Private, "LoadCount_{InternalName}")]
    public abstract partial class BaseGridNode : BaseDesignerNode,
        IMethodsGenerator,
        IVariablesGenerator,
        ISDLayoutGenerator,
        INodeIsVisibleProperty,
        IGetCommands
    {
        /// <summary>
        /// Gets the name to be shown on the tree in Genexus
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                // Falls back to the base caption while the node has no InternalName, so an unnamed
                // grid still shows a label in the tree.
                if (string.IsNullOrEmpty(this.InternalName))
                {
                    return base.InternalCaption;
                }

                return this.InternalName;
            }
        }

        /// <summary>
        /// Gets the toolbar commands
        /// </summary>
        /// <returns></returns>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandChangeGridLayout();
        }

        #region Properties

        // Each property reads and writes the node's property bag under a string key that must
        // equal the property name. The definition offers "<default>" and "<unlimited>" plus a "*"
        // entry.
        [DefaultValue("<default>")]
        [NodePropertyDefinition(Values="{<default>;<unlimited>;*}")]
        public string Page
        {
            get { return GetPropertyValue<string>("Page"); }
            set { SetPropertyValue("Page", value); }
        }

        // Conditions.Data is split on ';' into separate where clauses for the inferred for-each
        // load. For grids with a base table it is copied unchanged into the grid data condition.
        [NodePropertyDefinition]
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("")]        
        public ConditionType Conditions
        {
            get { return GetPropertyValue<ConditionType>("Conditions"); }
            set { SetPropertyValue("Conditions", value); }
        }

        // AdvancedConditions.StrCode is split on ';' the same way as Conditions, but only
        // GetGridConditions reads it.
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        [DefaultValue("")]        
        public Code AdvancedConditions
        {
            get { return GetPropertyValue<Code>("AdvancedConditions"); }
            set { SetPropertyValue("AdvancedConditions", value); }
        }

        // When its Data is not empty, this becomes a "defined by" clause inside the inferred
        // for-each load.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]        
        public ParseAttributesList DefinedBy
        {
            get { return GetPropertyValue<ParseAttributesList>("DefinedBy"); }
            set { SetPropertyValue("DefinedBy", value); }
        }

        [DefaultValue("100%")]
        [NodePropertyDefinition]
        public string ScrollHeight
        {
            get { return GetPropertyValue<string>("ScrollHeight"); }
            set { SetPropertyValue("ScrollHeight", value); }
        }

        // When set and GridSDT is not, GridType becomes DataProviderGrid and the Load event
        // iterates over this object's output.
        [Category("Data Source")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
        public KBObjectReference DataProvider
        {
            get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { SetPropertyValue("DataProvider", value); }
        }

        // Only visible when no DataProvider is set and the grid has attributes (see
        // IsVisibleProperty). When set, it names the base of the inferred for-each.
        [NodePropertyDefinition]
        [Category("Data Source")]
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        [KBObjectReferenceSettings(typeof(Transaction))]
        public KBObjectReference BaseTrn
        {
            get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
            set { SetPropertyValue("BaseTrn", value); }
        }

        // A set GridSDT wins over every other data source in GridType, making the grid an SDTGrid.
        [Category("SDT")]
        [KBObjectReferenceSettings(typeof(SDT))]
        [NodePropertyDefinition]
        public KBObjectReference GridSDT
        {
            get { return GetPropertyValue<KBObjectReference>("GridSDT"); }
            set { SetPropertyValue("GridSDT", value); }
        }

        public SDT BasedOnSdtObject
        {
            get
            {
                // Yields null when GridSDT is null or when the reference does not resolve to an
                // SDT in the current model.
                return GridSDT?.GetKBObject(FormDesignerPart.Model) as SDT;
            }
        }

        // An empty LevelGridSDT means the grid declares its own SDT variable (GridDefinesSDT).
        // Otherwise it is a member path appended to the main SDT. For example, main SDT
        // "Grid1_SDT" and level "Items" give "&Grid1_SDT.Items".
        [Category("SDT")]
        [NodePropertyDefinition]
        public string LevelGridSDT
        {
            get { return GetPropertyValue<string>("LevelGridSDT"); }
            set { SetPropertyValue("LevelGridSDT", value); }
        }

        // Top loads one GridSummary item before the data rows, and only on the first page. Bottom
        // loads it after the loop when the page was not filled. It is only shown when an
        // AttributesNode child exists.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Grid Summary")]
        public SummaryLocation_Enum SummaryLocation 
        {
            get { return GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }
            set { SetPropertyValue("SummaryLocation", value); }
        }

        #endregion

        #region Methods

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "BaseTrn")
            {
                // BaseTrn only makes sense for an attribute-based grid without a data provider, so
                // the editor hides it otherwise.
                return this.DataProvider == null && !this.GridAttributes.IsEmpty();
            }
            else if (propertyName == "SummaryLocation")
            {
                // SummaryLocation matters only when an AttributesNode child exists, because the
                // load generators check for that node before emitting summary code.
                return this.GetChildByType<AttributesNode>() != null;
            }

            return true;
        }

        #region ISDLayoutGenerator

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            //If there is a fixed filter, put it above the grid
            FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
            // The plain grid layout is used unless a FiltersNode exists, has children and is in
            // FixedPosition mode. In that case the filter and the grid are stacked as two one-cell
            // rows of a table named after the GridFilter control.
            if (filtersNode == null || filtersNode.Children.IsEmpty() || filtersNode.VisualizationMode != VisualizationModeEnum.FixedPosition)
            {
                return this.GetGridLayout(s, layoutRoot);
            }

            StringBuilder sb = new StringBuilder();
            sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("GridFilter")));
            sb.Append(SDLayoutHelper.BeginTableRow());
            sb.Append(SDLayoutHelper.BeginTableCell());
            sb.Append(filtersNode.GetLayout(s, layoutRoot));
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

        internal string GetSearchButtonLayout(XmlNode layoutRoot, LayoutSize s)
        {
            // Requires a FiltersNode child. The action's control and event names come from that
            // node's ShowFilters id, and the image comes from the panel designer settings.
            SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
            FiltersNode filtersNode = this.GetChildByType<FiltersNode>();

            // The action bar item is built by joining three fragments: begin item, a high-priority
            // action that has no fixed size and collapses its space when invisible, and end item.
            return SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) +

                        SDLayoutHelper.Action(
                            name: filtersNode.GetControlNameFromId("ShowFilters"),
                            eventName: filtersNode.GetEventNameFromId("ShowFilters"),
                            width: 0,
                            height: 0,
                            tooltip: string.Empty,
                            visible: true,
                            invisibleMode: InvisibleModeEnum.CollapseSpace,
                            enabled: true,
                            Image: settings.ShowFiltersActionImage,
                            cssClass: null,
                            imagePosition: ImagePositionEnum.AboveText,
                            codeBeforeImage: null) +

                    SDLayoutHelper.EndActionBarItem();
        }

        // With an AttributesNode child, the attribute layout is injected inside the grid element
        // so each row (for example in a card view) shows those attributes. Without one, the grid
        // content layout is returned unchanged.
        private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
        {
            //If the grid has attributes, include them in the grid. This is useful for the card view
            AttributesNode attributesNode = this.GetChildByType<AttributesNode>();
            if (attributesNode != null)
            {
                var grid = this.GetGridContentLayout(s, layoutRoot);
                XmlDocument document = new XmlDocument();
                document.InnerXml = grid;
                // The XPath "//grid" picks the first grid element anywhere in the generated XML.
                // The code relies on GetGridContentLayout producing at least one.
                var gridNode = document.SelectSingleNode("//grid");
                var attributesLayout = attributesNode.GetLayout(s, layoutRoot);
                // Assigning InnerXml re-parses the combined text, so the attributes layout must be
                // a well-formed XML fragment or the assignment throws.
                gridNode.InnerXml = gridNode.InnerXml + attributesLayout;
                
                return document.InnerXml;
            }

            return this.GetGridContentLayout(s, layoutRoot);
        }

        #endregion

        #region Specific Methods

        [BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
        public string GenerateLoadRowVarsSubroutine()
        {
            // The generated subroutine body is empty. Load code calls it with "Do" after the user
            // section markers.
            return string.Empty;
        }

        [BaseDesignerNodeMethodImplementer("Load")]
        public string GenerateLoadMethod()
        {
            // Dispatches on GridType. Each kind needs different load code: a loop over a data
            // provider, an inferred for-each, a tips comment for manual loading, or just the user
            // hooks for SDT and base-table grids.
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
                    // GridType only yields the five handled values, so null here means an
                    // unrecognised enum value.
                    return null;
            }
        }

        private string GenerateLoadMethodDataProviderGrid()
        {
            SDForm sdForm = this.FormDesignerPart.RootElement as SDForm;
            // The grid is only of this kind when DataProvider is non-null. The reference must
            // still resolve to a data provider in the model, or generation stops with an
            // exception.
            Jalnora.Genexus.Common.Objects.DataProvider dataprovider = this.DataProvider.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider;
            if (dataprovider == null)
            {
                throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);
            }

            StringBuilder sb = new StringBuilder();

            //Initialize the count variable to zero on load
            sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId("LoadCount")));
            AttributesNode attributesNode = this.GetChildByType<AttributesNode>();

            // LoadCount is reset to zero first. With a Top summary, the summary item is loaded
            // only when start is 0, using the GridSummary item layout. It is counted in LoadCount,
            // so it takes one slot of the first page.
            if (attributesNode != null && this.SummaryLocation == BaseGridNode.SummaryLocation_Enum.Top)
            {
                sb.AppendLine(string.Format("If &{0} = 0", sdForm.GetVariableNameFromId("start")));
                sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
                sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
                sb.AppendLine("EndIf");
            }

            //For each SDT
            sb.AppendLine(string.Format("For &{0} in {1}.Udp({2})", this.GetVariableNameFromId("DataProviderSdtItem"), dataprovider.Name, this.GenerateParameterOrdering(dataprovider)));

            //Increase load count
            sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
            // LoadRow is set to True for each item before the variable initialization and the user
            // subroutine run. User code can set it to False to drop that item from the grid.
            sb.AppendLine(string.Format("&{0} = True", this.GetVariableNameFromId("LoadRow")));

            //Initialize all variables that should be set to the attribute values
            this.AppendInitializeInGridItemsCode(sb);

            //Write the subroutine call to a specific procedure box
            this.AppendSpecificLoadCode(sb);

            //Invoke the subroutine to initialize all the variables
            UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
            // The empty user section markers come before the "Do" so user code placed between them
            // runs after the generated initialization of the row variables.
            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

            // If the data provider takes paging parameters, it receives start and count itself
            // (see GenerateParameterOrdering), so every returned item is loaded. Otherwise paging
            // is done here with LoadCount. For example, start 20 and count 10 load only the items
            // counted 21 to 30, and count 0 loads all of them.
            if (!dataprovider.ContainsPagingParameters())
            {
                //Load only if should be visible. 
                sb.AppendLine(string.Format("If &{0} = True", this.GetVariableNameFromId("LoadRow")));

                //Control the paging
                sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", this.GetVariableNameFromId("LoadCount"),
                    sdForm.GetVariableNameFromId("start"), sdForm.GetVariableNameFromId("count")));
                sb.AppendLine("Load");
                sb.AppendLine("EndIf");
                sb.AppendLine("Else");
                // A row rejected through LoadRow gives back its LoadCount slot, so skipped rows do
                // not shift the paging window.
                sb.AppendLine(string.Format("&{0} -= 1", this.GetVariableNameFromId("LoadCount")));
                sb.AppendLine("EndIf");
            }
            else
                sb.AppendLine("Load");


            //EndFor
            sb.AppendLine("EndFor");

            //Only do this for attributes and bottom
            if (attributesNode != null)
            {

                // After the loop, the Bottom summary is loaded only when LoadCount is below count.
                // For example, count 10 with 7 items returned adds the summary as an eighth item.
                if (this.SummaryLocation == BaseGridNode.SummaryLocation_Enum.Bottom)
                {
                    sb.AppendLine(string.Format("If &{0} < &{1}", this.GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("count")));
                    sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
                    sb.AppendLine("Load");
                    sb.AppendLine("EndIf");
                }
            }

            return sb.ToString();
        }

        private void AppendInitializeInGridItemsCode(StringBuilder sb)
        {
            // GridType is computed once and passed to each grid variable, which emits its own
            // initialization text for that grid kind.
            GridType_Enum GridType = this.GridType;

            foreach (IGridVariableNode varNode in this.GridVariables)
            {
                sb.Append(varNode.InitializeGridVariable(GridType, this));
            }
        }

        // Builds the comma-separated argument list for the data provider call, in the order of its
        // first signature. OrderBy, Count and Skip map to the panel's OrderBy, count and start
        // variables. Any other parameter is bound to the load-event variable of a filter whose
        // name matches it. With no signature, the call gets no arguments.
        private string GenerateParameterOrdering(Jalnora.Genexus.Common.Objects.DataProvider dataprovider)
        {
            SDForm sdForm = (SDForm)this.FormDesignerPart.RootElement;

            Jalnora.Genexus.Common.Objects.Signature signature = dataprovider.GetSignatures().FirstOrDefault();
            if (signature != null)
            {
                // One slot is reserved per parameter except the return value. For example, a
                // signature (Country, OrderBy, Count, Skip, ReturnValue) gives four slots.
                string[] parameters = new string[signature.ParametersCount - 1];

                int index = 0;
                foreach (Jalnora.Genexus.Common.Objects.Parameter parameter in signature.Parameters.Where(p => p.Name != "ReturnValue"))
                {
                    // Parameters without an Object neither fill a slot nor advance the index.
                    if (parameter.Object != null)
                    {
                        // Names are compared in lower case, so "OrderBy", "orderby" and "ORDERBY"
                        // all map to the panel's OrderBy variable.
                        string parameterName = parameter.Name.ToLowerInvariant();

                        //These can only be ordering and paging
                        if (parameterName == "orderby")
                            parameters[index] = "&" + sdForm.GetVariableNameFromId("OrderBy");
                        else if (parameterName == "count")
                            parameters[index] = "&" + sdForm.GetVariableNameFromId("count");
                        else if (parameterName == "skip")
                            parameters[index] = "&" + sdForm.GetVariableNameFromId("start");
                        else
                        {
                            //invoke search
                            FiltersNode filterNode = this.GetChildByType<FiltersNode>();
                            if (filterNode != null)
                            {
                                bool match = false;

                                // A filter matches, case-insensitively, either the parameter's
                                // candidate name or its raw name. The first matching filter wins.
                                string candidateMatch = parameter.CandidateParameterName();
                                foreach (FilterNode filter in filterNode.GetChildrenByType<FilterNode>())
                                {
                                    if (filter.InternalName.Equals(candidateMatch, System.StringComparison.InvariantCultureIgnoreCase)
                                     || filter.InternalName.Equals(parameter.Name, System.StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        parameters[index] = "&" + filter.GetVariableNameForLoadEvent();
                                        match = true;
                                        break;
                                    }
                                }

                                // When a FiltersNode exists but none of its filters matches,
                                // generation fails with an error naming the parameter.
                                if (!match)
                                    throw new SDPanelDesignerException(string.Format(Messages.ParameterValueNotFoundForParameter, parameter.Name));
                            }
                        }

                        index++;
                    }
                }

                // string.Join writes any slot left unset as an empty string between the commas.
                return string.Join(",", parameters);
            }

            return string.Empty;
        }
        // An SDT grid is filled from its SDT variable, so its load code is only the node-specific
        // code followed by the user hook and the call to the LoadRowVars subroutine.
        private string GenerateLoadMethodSDTGrid()
        {
            StringBuilder sb = new StringBuilder();
            this.AppendSpecificLoadCode(sb);

            UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

            return sb.ToString();
        }

        // A grid without a base table or data source is loaded by hand. The generated comment
        // lists the panel variables the user's code can read (search text, search field, start,
        // count and order), followed by the user hook.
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
            sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

            return sb.ToString();
        }

        // The iterator is lazy and yields raw condition strings in a fixed order: each filter's
        // condition, then the Conditions pieces, then the AdvancedConditions pieces.
        private IEnumerable<string> GetGridConditions()
        {
            BaseGridNode gridNode = this;

            FiltersNode filtersNode = gridNode.GetChildByType<FiltersNode>();
            // Filter conditions are read only when the FiltersNode exists and has children.
            if (filtersNode != null && !filtersNode.Children.IsEmpty())
            {
                foreach (string condition in filtersNode.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data))
                {
                    yield return condition;
                }
            }

            if (gridNode.Conditions != null && !string.IsNullOrEmpty(gridNode.Conditions.Data))
            {
                // Splitting on ';' keeps empty pieces, so "A > 1;B = 2;" yields "A > 1", "B = 2"
                // and an empty string.
                string[] conditions = gridNode.Conditions.Data.Split(';');
                for (int i = 0; i < conditions.Length; i++)
                {
                    yield return conditions[i];
                }
            }

            if (gridNode.AdvancedConditions != null && !string.IsNullOrEmpty(gridNode.AdvancedConditions.StrCode))
            {
                string[] conditions = gridNode.AdvancedConditions.StrCode.Split(';');
                for (int i = 0; i < conditions.Length; i++)
                {
                    yield return conditions[i];
                }
            }
        }
        // Generates a for-each loop whose table comes from BaseTrn or is inferred from the
        // attributes used inside. Paging uses LoadCount as in the data provider case, but the loop
        // exits early once the page is full.
        private string GenerateLoadMethodInferredForeach()
        {
            SDForm sdForm = this.FormDesignerPart.RootElement as SDForm;
            AttributesNode attributesNode = this.GetChildByType<AttributesNode>();

            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId("LoadCount")));
            // The same first-page summary logic as the data provider grid. The summary takes
            // LoadCount 1, so with start 0 and count 10 only nine data rows fit.
            if (attributesNode != null && this.SummaryLocation == BaseGridNode.SummaryLocation_Enum.Top)
            {
                sb.AppendLine(string.Format("If &{0} = 0", sdForm.GetVariableNameFromId("start")));
                sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
                sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
                sb.AppendLine("EndIf");
            }

            // Without BaseTrn the bare "For each" leaves the table to be inferred from the
            // attributes referenced in the body.
            if (this.BaseTrn != null)
                sb.AppendLine(string.Format("\r\nFor each {0}", BaseTrn.GetFullQualifiedName(FormDesignerPart.Model)));
            else
                sb.AppendLine("\r\nFor each");

            // Each condition gets its own where line, so the conditions combine as separate where
            // clauses of the same for-each.
            foreach (string condition in this.GetGridConditions())
                sb.AppendLine(string.Format("where {0}", condition));

            if (this.DefinedBy != null && !string.IsNullOrEmpty(this.DefinedBy.Data))
                sb.AppendFormat("\r\n\t\tdefined by {0}\r\n", this.DefinedBy.Data);

            // LoadCount counts rows reaching this point. LoadRow is set to True so the user
            // subroutine can veto the row.
            sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
            sb.AppendLine(string.Format("&{0} = True", this.GetVariableNameFromId("LoadRow")));
            this.AppendInitializeInGridItemsCode(sb);
            this.AppendSpecificLoadCode(sb);

            UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

            //Load only if should be visible, controlling the paging
            sb.AppendLine(string.Format("If &{0} = True", this.GetVariableNameFromId("LoadRow")));
            // The row is loaded when its LoadCount falls in the window start+1 to start+count, or
            // when count is 0, which means no limit.
            sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", this.GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("start"), sdForm.GetVariableNameFromId("count")));
            sb.AppendLine("Load");
            sb.AppendLine("Else");
            // Once LoadCount passes start + count, no later row can fall in the window, so Exit
            // stops scanning. For example, with start 0 and count 10 the loop ends at the eleventh
            // accepted row. When count is 0 this branch is never reached.
            sb.AppendLine(string.Format("If  &{0} > &{1} + &{2}", this.GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("start"), sdForm.GetVariableNameFromId("count")));
            sb.AppendLine("Exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndIf");
            sb.AppendLine("Else");
            // Rows vetoed through LoadRow give back their count so they do not consume page
            // positions.
            sb.AppendLine(string.Format("&{0} -= 1", this.GetVariableNameFromId("LoadCount")));
            sb.AppendLine("EndIf");

            sb.AppendLine("EndFor");
            if (attributesNode != null)
            {
                if (this.SummaryLocation == BaseGridNode.SummaryLocation_Enum.Bottom)
                {
                    // Here the Bottom summary test compares LoadCount with start + count. For
                    // example, start 10, count 10 and a last accepted row counted 15 add the
                    // summary.
                    sb.AppendLine(string.Format("If &{0} < &{1} + &{2}", this.GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("count"), sdForm.GetVariableNameFromId("start")));
                    sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
                    sb.AppendLine("Load");
                    sb.AppendLine("EndIf");
                }
            }


            return sb.ToString();
        }
        // A grid with a base table gets its rows from the grid data section built in
        // AppendGridData (conditions and orders). The Load event therefore holds only the
        // node-specific code and the user hook.
        private string GenerateLoadMethodWithBaseTable()
        {
            StringBuilder sb = new StringBuilder();
            this.AppendSpecificLoadCode(sb);

            UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

            return sb.ToString();
        }

        #region IMethodsGenerator

        public bool ShouldGenerateDefaultAction()
        {
            // Returning true makes GenerateDefaultActionMethod always emit the default action
            // body.
            return true;
        }

        [BaseDesignerNodeMethodImplementer("UserDefaultAction")]
        public string GenerateDefaultActionUserMethod()
        {
            return string.Empty;
        }

        // Emits the user section markers for the default action and then calls the
        // UserDefaultAction subroutine, whose generated body is empty.
        [BaseDesignerNodeMethodImplementer("DefaultAction")]
        public string GenerateDefaultActionMethod()
        {
            if (this.ShouldGenerateDefaultAction())
            {
                StringBuilder sb = new StringBuilder();
                UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("DefaultAction");
                sb.AppendLine(helper.GetUserSectionStart());
                sb.AppendLine(helper.GetUserSectionEnd());
                sb.AppendLine("Do " + this.GetEventNameFromId("UserDefaultAction"));

                return sb.ToString();
            }

            return null;
        }

        public string GetMethodParameters(MethodDefAttribute method) // IMethodsGenerator
        {
            // Neither generated method gets parameters. Returning false means user-edited
            // parameters are not kept.
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute methodDef) // IMethodsGenerator
        {
            return false;
        }

        #endregion

        // Checks run in priority order: SDT, data provider, attributes, no variables at all, then
        // variables. For example, a grid with no SDT, data provider or attributes, but with an
        // Item-based variable that has LoadFromAttribute, becomes WithoutBaseTableForEachInfered.
        // Any other variable mix is WithoutBaseTable.
        public GridType_Enum GridType
        {
            get
            {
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

                if (this.GridVariables.IsEmpty())
                {
                    return GridType_Enum.WithoutBaseTable;
                }

                if (this.GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.Item && varNode.LoadFromAttribute))
                {
                    return GridType_Enum.WithoutBaseTableForEachInfered;
                }

                return GridType_Enum.WithoutBaseTable;
            }
        }

        public string GenerateGridConditionsPropertyValue()
        {
            // Only grids with a base table take their conditions from the grid data section. Every
            // other kind gets null, and BeginGridData then receives a null condition.
            if (this.GridType != GridType_Enum.WithBaseTable)
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();
            FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
            // Each filter with a non-empty condition adds its own line ending in ';', followed by
            // Conditions.Data unchanged. For example, filters "A>1" and "B<2" with Conditions
            // "C=3" give three lines: "A>1;", "B<2;" and "C=3".
            if (filtersNode != null && filtersNode.GetChildrenByType<FilterNode>().Count() > 0)
            {
                foreach (FilterNode filterNode in filtersNode.GetChildrenByType<FilterNode>())
                {
                    if (filterNode.Condition != null && !string.IsNullOrEmpty(filterNode.Condition.Data))
                        sb.AppendLine(filterNode.Condition.Data + ";");                    
                }
            }

            if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data))
            {
                sb.AppendLine(this.Conditions.Data);
            }
            return sb.ToString();
        }
        #region IVariablesGenerator

        // Yields lazily only the variables the generated code for this grid kind refers to. Each
        // is tagged with the id from the class attributes, which gives its final name.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            GridType_Enum gridType = this.GridType;

            if (gridType == GridType_Enum.DataProviderGrid)
            {
                KBModel model = this.FormDesignerPart.Model;
                Jalnora.Genexus.Common.Objects.DataProvider dataProvider = (Jalnora.Genexus.Common.Objects.DataProvider)this.DataProvider.GetKBObject(model);
                // The item variable's type follows the data provider's OutputSDT. With
                // OutputCollection the variable takes the SDT itself. Otherwise it takes the level
                // named by the root's CollectionItemName.
                SDT outputSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
                bool outputCollection = dataProvider.GetPropertyValue<bool>("OutputCollection");

                Variable itemVariable = new Variable(varsPart);
                if (outputCollection)
                    VariableDefinitionHelper.DefineVariableOnSDT(itemVariable, outputSdt);
                else
                    VariableDefinitionHelper.DefineVariableOnSDTLevel(itemVariable, outputSdt, outputSdt.SDTStructure.Root.CollectionItemName);

                yield return new FormVariable(itemVariable, "DataProviderSdtItem");
            }

            // LoadCount (integer) and LoadRow (boolean) are declared exactly for the two kinds
            // whose load code counts and vetoes rows.
            if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
            {
                Variable loadCountVariable = new Variable(varsPart);
                loadCountVariable.Type = eDBType.INT;
                yield return new FormVariable(loadCountVariable, "LoadCount");

                Variable loadRowVariable = new Variable(varsPart);
                loadRowVariable.Type = eDBType.Boolean;
                yield return new FormVariable(loadRowVariable, "LoadRow");
            }

            // The SDT variable is declared only when the grid owns its SDT, that is an SDT grid
            // with no LevelGridSDT.
            if (this.GridDefinesSDT())
            {
                Variable sdtVariable = new Variable(varsPart);
                SDT gridSdt = this.GridSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
                VariableDefinitionHelper.DefineVariableOnSDT(sdtVariable, gridSdt);
                yield return new FormVariable(sdtVariable, "SDTVariable");
            }

            // ItemSelected is declared only when the layout contains the selection variable.
            if (this.ContainsSelectionVariableInLayout())
            {
                Variable itemSelectedVariable = new Variable(varsPart);
                itemSelectedVariable.Type = eDBType.Boolean;
                yield return new FormVariable(itemSelectedVariable, "ItemSelected");
            }
        }

        #endregion

        public bool RequiresPagingVariables()
        {
            GridType_Enum gridType = this.GridType;

            // These are the kinds whose generated or hand-written load code reads the panel's
            // start and count variables.
            return gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid;
        }

        public bool RequiresSearchVariables()
        {
            FiltersNode filtersNode = this.GetChildByType<FiltersNode>();

            // Search variables are needed only in AllVariablesForConditions mode with at least one
            // filter. That is also the only mode in which AppendGridData lists filter variables
            // for search.
            return filtersNode != null && filtersNode.VisualizationMode == VisualizationModeEnum.AllVariablesForConditions
                && !filtersNode.GetChildrenByType<FilterNode>().IsEmpty();
        }

        public bool RequiresSearchAction()
        {
            FiltersNode filtersNode = this.GetChildByType<FiltersNode>();

            // An OnDemand filter needs the ShowFilters action built by GetSearchButtonLayout.
            return filtersNode != null && filtersNode.VisualizationMode == VisualizationModeEnum.OnDemand;
        }

        internal void AppendGridData(StringBuilder sb)
        {
            // The grid data section names the Grid control as its data provider. Its condition is
            // null unless the grid has a base table.
            sb.Append(SDLayoutHelper.BeginGridData(dataProvider: this.GetControlNameFromId("Grid"), condition: this.GenerateGridConditionsPropertyValue()));

            // The orders block is always emitted, even when empty. Each order option from the
            // OrdersNode adds an entry holding its attribute pairs in option order.
            sb.Append(SDLayoutHelper.BeginGridDataOrders());
            OrdersNode ordersNode = this.GetChildByType<OrdersNode>();
            if (ordersNode != null)
            {
                foreach (OrderOption orderOption in ordersNode.GecyviLorptions())
                {
                    sb.Append(SDLayoutHelper.BeginGridDataOrder(orderOption.Description));
                    foreach (var attribute in orderOption.Attributes)
                    {
                        sb.Append(SDLayoutHelper.GridDataOrderAttribute(attribute.Item1, attribute.Item2));
                    }
                    sb.Append(SDLayoutHelper.EndGridDataOrder());
                }
            }
            sb.Append(SDLayoutHelper.EndGridDataOrders());


            FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
            // The search block is always emitted. It lists each filter's FilterVariable as "&name"
            // with the filter's Name only in AllVariablesForConditions mode.
            sb.Append(SDLayoutHelper.BeginGridDataSearch());
            if (filtersNode != null && !filtersNode.Children.IsEmpty())
            {
                if (filtersNode.VisualizationMode == VisualizationModeEnum.AllVariablesForConditions)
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

        internal string GetSDTCollection()
        {
            // Prefixes "&" to the main SDT name and appends LevelGridSDT as a member path when
            // set. For example, "Grid1_SDT" with no level gives "&Grid1_SDT".
            string mainSDT = "&" + this.GetMainSDT();
            if (!string.IsNullOrEmpty(this.LevelGridSDT))
            {
                return mainSDT + "." + this.LevelGridSDT;
            }
            return mainSDT;
        }

        // An SDT-owning grid returns its own variable name. Otherwise the lookup recurses to the
        // node that SDTHandlingHelper reports as defining the SDT: another grid repeats this
        // lookup, an AttributesNode gives its level SDT, and anything else throws with the grid
        // name and the based-on SDT element.
        internal string GetMainSDT()
        {
            if (this.GridDefinesSDT())
            {
                return this.GridSDTVariableName();
            }

            BaseDesignerNode parent = SDTHandlingHelper.GetSDTDefinerNode(this);
            if (parent is BaseGridNode)
            {
                return ((BaseGridNode)parent).GetMainSDT();
            }
            else if (parent is AttributesNode)
            {
                return ((AttributesNode)parent).GetLevelSDT();
            }
            else
            {
                throw new SDPanelDesignerException(
                    string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, 
                    this.InternalName, 
                    BaseDesignerNode.GetBasedOnSdtElementName(this.BasedOnSdtObject, this.LevelGridSDT)));
            }
        }

        internal bool GridDefinesSDT()
        {
            // True only for an SDTGrid with an empty LevelGridSDT. A grid with a level reuses a
            // parent's SDT instead of declaring one.
            if (this.GridType != GridType_Enum.SDTGrid)
            {
                return false;
            }
            else if (string.IsNullOrEmpty(this.LevelGridSDT))
            {
                return true;
            }

            return false;
        }

        internal string GridSDTVariableName()
        {
            return this.GetVariableNameFromId("SDTVariable");
        }

        #endregion
        #endregion

        #region Validation

        protected override bool InternalValidateData(OutputMessages output)
        {
            // Data provider grids are checked against the output SDT. Base-table grids always
            // pass. Any other kind fails if it has an OrdersNode child, with the error positioned
            // on this node.
            if (this.GridType == GridType_Enum.DataProviderGrid)
            {
                return this.ValidateDataProviderGrid(output);
            }

            if (this.GridType == GridType_Enum.WithBaseTable)
                return true;

            if (!this.HasChildNodeType(typeof(OrdersNode)))
                return true;

            output.Add(new OutputError(Messages.OnlyGridsWithBaseTableCanContainOrdersInSD, MessageLevel.Error, new FormDesignerPosition(this)));
            return false;
        }

        // Checks every variable marked LoadFromDataProvider and reports each mismatch instead of
        // stopping at the first. The result is false if any variable fails.
        private bool ValidateDataProviderGrid(OutputMessages output)
        {
            bool returnValue = true;

            //This is a grid based on a data provider
            List<string> validNames = this.GetValidNamesFromDataProvider();

            foreach (var v in this.GridVariables)
            {
                if (!v.LoadFromDataProvider)
                {
                    continue;
                }

                // List.Contains uses the default ordinal string comparison, so "CustomerName" does
                // not match a member named "customername".
                if (!validNames.Contains(v.InternalName))
                {
                    returnValue = false;
                    output.Add(new OutputError(string.Format(Messages.VariableDoesNotMatchSDTMember, v.InternalName,
                        this.DataProvider.GetFullQualifiedName(this.FormDesignerPart.Model)
                    )));
                }
            }

            return returnValue;
        }

        private List<string> GetValidNamesFromDataProvider()
        {
            List<string> list = new List<string>();
            KBModel model = this.FormDesignerPart.Model;

            // The valid names are those items from the output SDT's root GetItems that are leaves.
            // Group items cannot hold a variable's value.
            foreach (SDTItem item in (this.DataProvider.GetKBObject(model).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT).
                SDTStructure.Root.GetItems<SDTItem>().Where(i => i.IsLeafItem)
                )
            {
                list.Add(item.Name);
            }

            return list;
        }

        #endregion

        public override int GetHelpPageId()
        {
            return 20912;
        }
    }
}
