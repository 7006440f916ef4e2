/*
 * Describes a grid node of a panel designer and generates from it the grid's layout markup, its
 * Load and DefaultAction event code, the variables those events need, and validation messages. The
 * GridType property classifies the grid by checking, in order, the SDT reference, the DataProvider
 * reference, the grid attributes and the grid variables. GenerateLoadMethod, GetVariables,
 * RequiresPagingVariables, GenerateGridConditionsPropertyValue and InternalValidateData all branch
 * on that type. Generated code names controls, variables and subroutines through
 * GetControlNameFromId, GetVariableNameFromId and GetEventNameFromId, using ids whose name
 * patterns appear in the class attributes, such as LoadCount_{InternalName}. Filter, order and
 * attribute child nodes are looked up again on each call, so the output follows the current node
 * tree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("GridSummary", ControlType_Enum.Grid, ControlVisibilityType_Enum.Internal, "GridSummary_{InternalName}")]
	[ControlDef("GridFilter", ControlType_Enum.Grid, ControlVisibilityType_Enum.Internal, "GridFilter_{InternalName}")]
	[ControlDef("Grid", ControlType_Enum.Grid, ControlVisibilityType_Enum.Internal, "{InternalName}")]
	[VariableDef("ItemSelected", VariableVisibilityType_Enum.Internal, "ItemSelected_{InternalName}", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Internal, "{InternalName}_SDT", true)]
	[MethodDef("SubLoadRowVars", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Public, "'U_LoadRowVars{InternalName}'")]
	[MethodDef("UserDefaultAction", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Public, "'U_GridDefaultAction{InternalName}'")]
	[VariableDef("LoadRow", VariableVisibilityType_Enum.Internal, "LoadRow_{InternalName}", true)]
	[VariableDef("LoadCount", VariableVisibilityType_Enum.Internal, "LoadCount_{InternalName}", true)]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Internal, "DP_SDT_ITEM_{InternalName}", true)]
	[MethodDef("Load", MethodType_Enum.Callback, MethodVisibilityType_Enum.Private, "{InternalName}.Load")]
	[MethodDef("DefaultAction", MethodType_Enum.Callback, MethodVisibilityType_Enum.Private, "'E_GridDefaultAction{InternalName}'")]
	public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
	{
		// Shows the node's InternalName as its caption. Only a null or empty InternalName falls
		// back to the base caption.
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(InternalName))
				{
					return base.InternalCaption;
				}
				else
				{
					return InternalName;
				}
			}
		}

        // Yields a single command, a new CommandChangeGridLayout on each enumeration.
        public System.Collections.Generic.IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandChangeGridLayout();
        }

        // Stored in the property bag under the key Page. The values listed in the attribute are
        // not checked here.
        [NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
        [DefaultValue("<default>")]
        public string Page
        {
            get
            {
                return this.GetPropertyValue<string>("Page");
            }
            set
            {
                this.SetPropertyValue("Page", value);
            }
        }

        // Semicolon-separated conditions. GetGridConditions splits them on ';' for the inferred
        // For each, while GenerateGridConditionsPropertyValue writes the text unsplit into the
        // grid data.
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        [DefaultValue("")]
        public ConditionType Conditions
        {
            get
            {
                return this.GetPropertyValue<ConditionType>("Conditions");
            }
            set
            {
                this.SetPropertyValue("Conditions", value);
            }
        }

        // Read through StrCode and split on ';' only by GetGridConditions. It therefore affects
        // inferred For each loads but not the conditions that GenerateGridConditionsPropertyValue
        // writes into the grid data.
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        [DefaultValue("")]
        public Code AdvancedConditions
        {
            get
            {
                return this.GetPropertyValue<Code>("AdvancedConditions");
            }
            set
            {
                this.SetPropertyValue("AdvancedConditions", value);
            }
        }

        // When its Data is non-empty, GenerateLoadMethodInferredForeach appends it as a defined by
        // clause of the generated For each.
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        public ParseAttributesList DefinedBy
        {
            get
            {
                return this.GetPropertyValue<ParseAttributesList>("DefinedBy");
            }
            set
            {
                this.SetPropertyValue("DefinedBy", value);
            }
        }

        [NodePropertyDefinition]
        [DefaultValue("100%")]
        public string ScrollHeight
        {
            get
            {
                return this.GetPropertyValue<string>("ScrollHeight");
            }
            set
            {
                this.SetPropertyValue("ScrollHeight", value);
            }
        }

        /******* DataProvider *******/
        /// <summary>
        ///  Gets or sets the Grid's (main) DataProvider
        /// </summary>
        [NodePropertyDefinition]
        [Category("Data Source")]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        public KBObjectReference DataProvider
        {
            // A non-null reference makes GridType DataProviderGrid unless GridSDT is also set, and
            // it hides BaseTrn in IsVisibleProperty.
            get { return this.GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { this.SetPropertyValue("DataProvider", value); }
        }

        /******* Base Trn *******/
        /// <summary>
        ///  Gets or sets the Grid's base transaction
        /// </summary>
        [NodePropertyDefinition]
        [Category("Data Source")]
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        [KBObjectReferenceSettings(typeof(Transaction))]
        public KBObjectReference BaseTrn
        {
            // Read only by the inferred For each load. When set, its fully qualified name follows
            // For each; when null, a bare For each is emitted.
            get { return this.GetPropertyValue<KBObjectReference>("BaseTrn"); }
            set { this.SetPropertyValue("BaseTrn", value); }
        }

        /******* GridSDT *******/
        /// <summary>
        ///  Gets or sets the Grid's SDT
        /// </summary>
        [NodePropertyDefinition]
        [Category("SDT")]
        [KBObjectReferenceSettings(typeof(SDT))]
        public KBObjectReference GridSDT
        {
            // Any non-null value makes GridType SDTGrid, which takes precedence over a
            // DataProvider.
            get { return this.GetPropertyValue<KBObjectReference>("GridSDT"); }
            set { this.SetPropertyValue("GridSDT", value); }
        }
        public SDT BasedOnSdtObject
        {
            get
            {
                // Resolves GridSDT in the form part's model. The result is null when GridSDT is
                // null or the resolved object is not an SDT; GetMainSDT uses it to name the SDT
                // element in its error.
                return this.GridSDT?.GetKBObject(this.FormDesignerPart.Model) as SDT;
            }
        }
        /// <summary>
        ///  Gets or sets the Grid's SDT level ID
        /// </summary>
        [NodePropertyDefinition]
        [Category("SDT")]
        public string LevelGridSDT
        {
            // An empty value makes the grid define its own SDT variable, as GridDefinesSDT
            // decides. A non-empty value is appended after a dot to the main SDT in
            // GetSDTCollection.
            get { return this.GetPropertyValue<string>("LevelGridSDT"); }
            set { this.SetPropertyValue("LevelGridSDT", value); }
        }
        /// <summary>
        ///  Gets or sets where the grid shows the summary
        /// </summary>
        [NodePropertyDefinition]
        [Category("Grid Summary")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public BaseGridNode.SummaryLocation_Enum SummaryLocation
        {
            // The load generators consult only Top and Bottom, and only when an AttributesNode
            // child exists.
            get { return (BaseGridNode.SummaryLocation_Enum)this.GetPropertyValue<BaseGridNode.SummaryLocation_Enum>("SummaryLocation"); }
            set { this.SetPropertyValue("SummaryLocation", (BaseGridNode.SummaryLocation_Enum)value); }
        }

		[NodePropertyDefinition]
		[Category("Refresh timeout")]
		public int Lapse
		{
			// Passed unchanged to BeginGridData in AppendGridData.
			get { return this.GetPropertyValue<int>("Lapse"); }
			set { this.SetPropertyValue("Lapse", (int)value); }
		}

        /// <summary>
        /// Visibility for grid properties (not visible for properties that do not apply)
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // BaseTrn only applies if there's no DataProvider and the grid has attributes
            if (propertyName == "BaseTrn")
            {
                // With a DataProvider set, GridType cannot be the inferred For each type, which is
                // the only load that reads BaseTrn. The property is hidden whatever the attributes
                // are.
                if (this.DataProvider != null)
                {
                    return false;
                }
                return !Jalnora.Common.Collections.Enumerable.IsEmpty(GridAttributes);
            }

            // SummaryLocation only applies if the grid has an attributes node
            if (propertyName == "SummaryLocation")
            {
                // Visible only when an AttributesNode child exists, because both summary
                // placements are generated only when such a child is present.
                return (this.GetChildByType<AttributesNode>() != null);
            }

            // Every property other than BaseTrn and SummaryLocation is visible.
            return true;
        }

        /// <summary>
        /// This method sets the layout of the node in the form (Filter + Grid)
        /// </summary>
        public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            // Filters get their own table row above the grid only when a FiltersNode exists, has
            // children and uses FixedPosition. OnDemand filters are instead listed in the grid
            // data search section by AppendGridData.
            var filtersNode = this.GetChildByType<FiltersNode>();
            if (filtersNode != null
                && !Jalnora.Common.Collections.Enumerable.IsEmpty<BaseDesignerNode>(filtersNode.Children)
                && filtersNode.VisualizationMode == VisualizationModeEnum.FixedPosition)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // The wrapping table takes the GridFilter control name; with the pattern
                // GridFilter_{InternalName}, a grid named Orders yields GridFilter_Orders.
                sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("GridFilter")));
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

        internal string GetSearchButtonLayout(System.Xml.XmlNode layoutRoot, LayoutSize s)
        {
            // Callers must ensure a FiltersNode child exists, since filtersNode is used directly.
            // The ShowFilters control and event names come from that child, and the image comes
            // from the designer settings.
            SDPanelDesignerSettings settings = (SDPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

            var filtersNode = this.GetChildByType<FiltersNode>();
            // Builds a high-priority action bar item that wraps a single action. The remaining
            // literal arguments are passed straight to SDLayoutHelper.Action.
            return SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) +
                   SDLayoutHelper.Action(
                        filtersNode.GetControlNameFromId("ShowFilters"),
                        filtersNode.GetEventNameFromId("ShowFilters"),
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

        private string GetGridLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            // When an AttributesNode exists, the content markup is parsed as XML, so it must be
            // well formed and contain a grid element.
            string layout = GetGridContentLayout(s, layoutRoot);

            AttributesNode attributesNode = this.GetChildByType<AttributesNode>();
            if (attributesNode == null)
                return layout;
            else
            {
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                doc.InnerXml = layout;
                var node = doc.SelectSingleNode("//grid");
                string summaryLayout = (attributesNode).GetLayout(s, layoutRoot);
                // Appending to InnerXml places the summary layout after the grid element's
                // existing children. Because the result is reparsed, summaryLayout must be valid
                // XML fragment text.
                node.InnerXml = node.InnerXml + summaryLayout;
                return doc.InnerXml;
            }
        }

        // Returns empty text, so the subroutine body is left to the user. The load generators emit
        // a Do on this subroutine's event name.
        [BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
        public string GenerateLoadRowVarsSubroutine()
        {
            return string.Empty;
        }

        [BaseDesignerNodeMethodImplementer("Load")]
        public string GenerateLoadMethod()
        {
            // Dispatches on GridType. A value not listed here falls through and returns null.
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
            }
            return null;
        }

        private string GenerateLoadMethodDataProviderGrid()
        {
            AttributesNode attributes = this.GetChildByType<AttributesNode>();
            SDForm form = this.FormDesignerPart.RootElement as SDForm;
            // The DataProvider reference is resolved in the form part's model. If the result is
            // not a DataProvider, generation stops with an SDPanelDesignerException.
            var dataprovider = this.DataProvider.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
            if (dataprovider == null)
            {
                throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);
            }

            StringBuilder sb = new StringBuilder();
            // LoadCount is reset at the start of every load and counts rows, including the top
            // summary row. This lets it be compared with the form's start and count paging
            // variables.
            sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId("LoadCount")));

            // Summary at the top: loaded only on the first page
            if (attributes != null && SummaryLocation == SummaryLocation_Enum.Top)
            {
                // Top summary: on the first page (&start = 0) the grid's ItemLayout switches to
                // the summary layout and one row is loaded. LoadCount is incremented so the
                // summary takes a slot in the page window.
                sb.AppendLine(string.Format("If &{0} = 0", form.GetVariableNameFromId("start")));
                sb.AppendLine(string.Format(@"{0}.ItemLayout = ""{1}""",
                                            GetControlNameFromId("Grid"),
                                            GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
                sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
                sb.AppendLine("EndIf");
            }

            // The generated loop iterates the data provider's Udp result, with arguments from
            // GenerateParameterOrdering. For a grid with InternalName Grid1, the loop variable is
            // DP_SDT_ITEM_Grid1.
            sb.AppendLine(string.Format("For &{0} in {1}.Udp({2})",
                                        this.GetVariableNameFromId("DataProviderSdtItem"),
                                        dataprovider.Name,
                                        this.GenerateParameterOrdering(dataprovider)));
            sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
            // LoadRow starts as True for every item. If it is False when checked after
            // SubLoadRowVars, LoadCount is decremented, so the skipped item takes no paging slot.
            sb.AppendLine(string.Format("&{0} = True", this.GetVariableNameFromId("LoadRow")));

            // Each grid variable node appends its own initialization text for the current grid
            // type.
            this.AppendInitializeInGridItemsCode(sb);

            ///=========================================================
            ///User section: optional initialization code, based on SDT
            ///=========================================================
            this.AppendSpecificLoadCode(sb);

            ///===========================================
            /// Call to the user method for loading rows
            ///===========================================
            Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper helper =
                new Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper("LoadRowVars");
            // An empty LoadRowVars user section followed by a Do of SubLoadRowVars. It is placed
            // after initialization so row variables are set before the row is loaded.
            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

            // With paging parameters, the data provider receives start and count through
            // GenerateParameterOrdering and every kept row is loaded. Otherwise the window test is
            // emitted here: with &start 10 and &count 10, rows with LoadCount 11 to 20 load, and
            // &count 0 loads every row.
            if (!ParametersHelper.ContainsPagingParameters(dataprovider))
            {
                ///	If &{LoadRow} = True
                sb.AppendLine(string.Format("If &{0} = True", this.GetVariableNameFromId("LoadRow")));
                ///		If (&{LoadCount} > &start and &{LoadCount} <= &start + &count) or &count = 0
                sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0",
                                            this.GetVariableNameFromId("LoadCount"),
                                            form.GetVariableNameFromId("start"),
                                            form.GetVariableNameFromId("count")));

                ///			Load
                sb.AppendLine("Load");
                ///		EndIf
                sb.AppendLine("EndIf");
                ///	Else
                sb.AppendLine("Else");
                ///		&LoadCount = &LoadCount - 1
                sb.AppendLine(string.Format("&{0} -= 1", this.GetVariableNameFromId("LoadCount")));
                ///	EndIf
                sb.AppendLine("EndIf");
            }
            else
            {
                ///	Load
                sb.AppendLine("Load");
            }

            ///EndFor
            sb.AppendLine("EndFor");

            // Summary at the bottom: loaded if the last page was not filled
            if (attributes != null && SummaryLocation == SummaryLocation_Enum.Bottom)
            {
                // Bottom summary: loaded only when LoadCount ends below &count. For example, with
                // &count 10 and 7 rows counted, the summary row is loaded.
                sb.AppendLine(string.Format("If &{0} < &{1}",
                                            this.GetVariableNameFromId("LoadCount"),
                                            form.GetVariableNameFromId("count")));
                sb.AppendLine(string.Format(@"{0}.ItemLayout = ""{1}""",
                                            GetControlNameFromId("Grid"),
                                            GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
                sb.AppendLine("EndIf");
            }

            return sb.ToString();
        }

        private void AppendInitializeInGridItemsCode(StringBuilder sb)
        {
            // GridType is read once before the loop because the property recomputes its result
            // from several properties on each read.
            GridType_Enum gridType = GridType;
            foreach (var varNode in this.GridVariables)
            {
                sb.Append(varNode.InitializeGridVariable(gridType, this));
            }
        }

        private string GenerateParameterOrdering(DataProvider dataprovider)
        {
            // Builds the argument list for the data provider's first signature, in parameter
            // order, skipping ReturnValue and parameters whose Object is null. The names orderby,
            // count and skip (any case) map to the form's OrderBy, count and start variables. Any
            // other name must match a FilterNode, or SDPanelDesignerException names the parameter.
            SDForm form = (SDForm)this.FormDesignerPart.RootElement;
            Signature sign = dataprovider.GetSignatures().FirstOrDefault();
            if (sign != null)
            {
                // One slot per parameter other than ReturnValue. The index i advances only for
                // parameters with a non-null Object.
                string[] B = new string[sign.ParametersCount - 1];
                int i = 0;
                foreach (var p in sign.Parameters.Where(p => p.Name != "ReturnValue"))
                {
                    if (p.Object != null)
                    {
                        string name = p.Name.ToLowerInvariant();
                        if (name == "orderby")  {
                            B[i] = string.Format("&{0}", (this.FormDesignerPart.RootElement as SDForm).GetVariableNameFromId("OrderBy"));
                        } else if (name == "count") {
                            B[i] = string.Format("&{0}", form.GetVariableNameFromId("count"));
                        } else if (name == "skip"){
                            B[i] = string.Format("&{0}", form.GetVariableNameFromId("start"));
                        } else {
                            FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
                            if (filtersNode != null) {
                                bool found = false;
                                // A filter matches when its InternalName equals either
                                // ParametersHelper.CandidateParameterName or the raw parameter
                                // name, ignoring case. The first match supplies its load-event
                                // variable.
                                var candidateParameterName = ParametersHelper.CandidateParameterName(p);
                                foreach (FilterNode f in filtersNode.GetChildrenByType<FilterNode>())
                                {
                                    if (f.InternalName.Equals(candidateParameterName, StringComparison.InvariantCultureIgnoreCase)
                                        || f.InternalName.Equals(p.Name, StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        B[i] = string.Format("&{0}", f.GetVariableNameForLoadEvent());
                                        found = true;
                                        break;
                                    }
                                }
                                if (!found) {
                                    throw new SDPanelDesignerException(string.Format(Messages.ParameterValueNotFoundForParameter, p.Name));
                                }
                            }
                        }
                        i++;
                    }
                }
                // Example: a signature of Skip, Count and ReturnValue yields two entries, the
                // start and count form variables, each prefixed with & and joined by a comma.
                return string.Join(",", B);
            }
            else
            {
                // With no signature, the data provider is called with an empty argument list.
                return string.Empty;
            }
        }

        private string GenerateLoadMethodSDTGrid()
        {
            // SDT grids emit no loop or paging: only the specific load code, the empty LoadRowVars
            // user section and the Do of SubLoadRowVars.
            StringBuilder sb = new StringBuilder();
            this.AppendSpecificLoadCode(sb);
            UserMethodGeneratorHelper helper =
                new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
            return sb.ToString();
        }

        private string GenerateLoadMethodNoBaseTable()
        {
            // Variable-only grids get a comment block listing the paging and search variables,
            // then the same user section and subroutine call. Loading the rows is left to user
            // code.
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("/* Usage tips:");
            sb.AppendLine("&SearchText: Contains the text placed in the search field");
            sb.AppendLine("&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields are used");
            sb.AppendLine("&start: Contains the index of the first record that should be loaded");
            sb.AppendLine("&count: Contains the amount of records that should be loaded");
            sb.AppendLine("&OrderedBy: Contains the order in which the records should be loaded");
            sb.AppendLine("*/");

            UserMethodGeneratorHelper helper =
                new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
            return sb.ToString();
        }

        private IEnumerable<string> GetGridConditions()
        {
            // Lazily yields, in order: the non-empty filter conditions, then each ';'-separated
            // part of Conditions, then each part of AdvancedConditions. Split parts are neither
            // trimmed nor filtered.
            FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
            if (filtersNode != null && !Jalnora.Common.Collections.Enumerable.IsEmpty<BaseDesignerNode>(filtersNode.Children))
            {
                IEnumerable<string> filters = filtersNode.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data).Where(c => !string.IsNullOrEmpty(c));
                foreach (var condition in filters)
                {
                    yield return condition;
                }
            }

            if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data))
            {
                string[] strings = this.Conditions.Data.Split(';');
                foreach (string condition in strings)
                {
                    yield return condition;
                }
            }

            if (this.AdvancedConditions != null && !string.IsNullOrEmpty(this.AdvancedConditions.StrCode))
            {
                string[] strings = this.AdvancedConditions.StrCode.Split(';');
                foreach (string condition in strings)
                {
                    yield return condition;
                }
            }
        }

        private string GenerateLoadMethodInferredForeach()
        {
            // Uses the same paging skeleton as the data provider load, but over a For each with
            // where clauses and an optional defined by. It also exits the loop early once the page
            // window is passed.
            SDForm form = FormDesignerPart.RootElement as SDForm;
            AttributesNode attributes = this.GetChildByType<AttributesNode>();
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId("LoadCount")));

            // Summary at the top: loaded only on the first page
            if (attributes != null && SummaryLocation == SummaryLocation_Enum.Top)
            {
                sb.AppendLine(string.Format("If &{0} = 0", form.GetVariableNameFromId("start")));
                sb.AppendLine(string.Format(@"{0}.ItemLayout = ""{1}""",
                                            GetControlNameFromId("Grid"),
                                            GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
                sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
                sb.AppendLine("EndIf");
            }

            if (BaseTrn != null)
            {
                // The leading line break puts For each on its own line after any summary block.
                sb.AppendLine(string.Format("\r\nFor each {0}", BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model)));
            }
            else
            {
                sb.AppendLine("\r\nFor each");
            }

            foreach (string condition in GetGridConditions())
            {
                // Each condition becomes its own where line. For example, 'Price > 0' and 'Stock >
                // 0' give two where lines.
                sb.AppendLine(string.Format("where {0}", condition));
            }

            if (DefinedBy != null && !string.IsNullOrEmpty(DefinedBy.Data))
            {
                sb.AppendLine(string.Format("\r\n\t\tdefined by {0}", DefinedBy.Data));
            }

            sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
            sb.AppendLine(string.Format("&{0} = True", this.GetVariableNameFromId("LoadRow")));

            AppendInitializeInGridItemsCode(sb);

            ///=========================================================
            ///User section: optional initialization code, based on SDT
            ///=========================================================
            this.AppendSpecificLoadCode(sb);

            ///===========================================
            /// Call to the user method for loading rows
            ///===========================================
            Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper helper =
                new Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

            ///	If &{LoadRow} = True
            sb.AppendLine(string.Format("If &{0} = True", this.GetVariableNameFromId("LoadRow")));
            ///		If (&{LoadCount} > &start and &{LoadCount} <= &start + &count) or &count = 0
            sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0",
                                        this.GetVariableNameFromId("LoadCount"),
                                        form.GetVariableNameFromId("start"),
                                        form.GetVariableNameFromId("count")));
            ///			Load
            sb.AppendLine("Load");
            // Rows outside the window are not loaded. Once LoadCount exceeds &start + &count, no
            // later row can fall inside, so the loop exits. With &start 0 and &count 20, it exits
            // at the 21st counted row.
            sb.AppendLine("Else");
            ///If  &LoadCount > &start + &count
            sb.AppendLine(string.Format("If  &{0} > &{1} + &{2}",
                                        this.GetVariableNameFromId("LoadCount"),
                                        form.GetVariableNameFromId("start"),
                                        form.GetVariableNameFromId("count")));
            sb.AppendLine("Exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndIf");
            ///	Else
            sb.AppendLine("Else");
            ///		&LoadCount = &LoadCount - 1
            sb.AppendLine(string.Format("&{0} -= 1", this.GetVariableNameFromId("LoadCount")));
            ///	EndIf
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");

            // Summary at the bottom: loaded if the last page was not filled
            if (attributes != null && SummaryLocation == SummaryLocation_Enum.Bottom)
            {
                // Here the bottom summary compares LoadCount with &count + &start, because
                // LoadCount counts from the first record. With start 20, count 10 and 25 rows
                // counted, the summary is loaded.
                sb.AppendLine(string.Format("If &{0} < &{1} + &{2}",
                                            this.GetVariableNameFromId("LoadCount"),
                                            form.GetVariableNameFromId("count"),
                                            form.GetVariableNameFromId("start")));
                sb.AppendLine(string.Format(@"{0}.ItemLayout = ""{1}""",
                                            GetControlNameFromId("Grid"),
                                            GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
                sb.AppendLine("EndIf");
            }

            return sb.ToString();
        }
        private string GenerateLoadMethodWithBaseTable()
        {
            // Base-table grids get no loop here. Their conditions and orders go into the grid data
            // written by AppendGridData, so the body holds only the specific load code and the
            // LoadRowVars call.
            StringBuilder sb = new StringBuilder();

            ///=========================================================
            ///User section: optional initialization code, based on SDT
            ///=========================================================
            this.AppendSpecificLoadCode(sb);

            ///===========================================
            /// Call to the user method for loading rows
            ///===========================================
            Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper helper =
                new Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
            return sb.ToString();
        }

        // Always true, so GenerateDefaultActionMethod always emits its body and never returns
        // null.
        public bool ShouldGenerateDefaultAction()
        {
            return true;
        }

        // Empty body left to the user. The DefaultAction callback calls it through the
        // UserDefaultAction event name.
        [BaseDesignerNodeMethodImplementer("UserDefaultAction")]
        public string GenerateDefaultActionUserMethod()
        {
            return string.Empty;
        }

        [BaseDesignerNodeMethodImplementer("DefaultAction")]
        public string GenerateDefaultActionMethod()
        {
            // Emits an empty DefaultAction user section and a Do of the subroutine patterned
            // 'U_GridDefaultAction{InternalName}'.
            if (ShouldGenerateDefaultAction())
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

        // Returns null for every method definition.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Returns false for every method definition.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        public GridType_Enum GridType
        {
            // Order matters: GridSDT wins over DataProvider, which wins over grid attributes.
            // Otherwise, a grid with no variables is WithoutBaseTable. One with variables is the
            // inferred For each type only if some variable is based on an attribute and has
            // LoadFromAttribute set.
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
                else if (!Jalnora.Common.Collections.Enumerable.IsEmpty(GridAttributes))
                {
                    return GridType_Enum.WithBaseTable;
                }
                else if (Jalnora.Common.Collections.Enumerable.IsEmpty(GridVariables))
                {
                    return GridType_Enum.WithoutBaseTable;
                }
                else
                {
                    if (GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.Attribute && varNode.LoadFromAttribute))
                    {
                        return GridType_Enum.WithoutBaseTableForEachInfered;
                    }
                    else
                    {
                        return GridType_Enum.WithoutBaseTable;
                    }
                }
            }
        }

        // Only WithBaseTable grids get conditions; the others return null. Each filter condition
        // is followed by ';' and a line break, then Conditions is appended as written. For
        // example, filter 'Price > 0' and Conditions 'Stock > 0' give 'Price > 0;' and 'Stock > 0'
        // on two lines.
        public string GenerateGridConditionsPropertyValue()
        {
            // only grids with a base table have conditions
            if (this.GridType != GridType_Enum.WithBaseTable)
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();

            FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
            if (filtersNode != null && filtersNode.GetChildrenByType<FilterNode>().Any())
            {
                foreach (var filter in filtersNode.GetChildrenByType<FilterNode>())
                {
                    if (!string.IsNullOrEmpty(filter.Condition.Data))
                    {
                        sb.AppendLine(filter.Condition.Data + ";");
                    }
                }
            }

            if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data))
            {
                sb.AppendLine(this.Conditions.Data);
            }

            return sb.ToString();
        }

        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // Lazily yields variable definitions tagged with the ids from the class's VariableDef
            // attributes. GridType is read once and reused for every check below.
            GridType_Enum gridType = this.GridType;

            if (gridType == GridType_Enum.DataProviderGrid)
            {
                var model = this.FormDesignerPart.Model;
                // The item variable's type follows the data provider's OutputSDT. When
                // OutputCollection is true it is defined on the SDT; otherwise it is defined on
                // the level named by the root's CollectionItemName.
                Jalnora.Genexus.Common.Objects.DataProvider dataProvider = (Jalnora.Genexus.Common.Objects.DataProvider)this.DataProvider.GetKBObject(model);
                Jalnora.Genexus.Common.Objects.SDT sdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as Jalnora.Genexus.Common.Objects.SDT;
                bool outputCollection = dataProvider.GetPropertyValue<bool>("OutputCollection");
                var variable = new Jalnora.Genexus.Common.Variable(varPart);
                if (outputCollection)
                {
                    Jalnora.SELDAZO.Common.Helpers.VariableDefinitionHelper.DefineVariableOnSDT(variable, sdt);
                }
                else
                {
                    string levelsdtname = sdt.SDTStructure.Root.CollectionItemName;
                    Jalnora.SELDAZO.Common.Helpers.VariableDefinitionHelper.DefineVariableOnSDTLevel(variable, sdt, levelsdtname);
                }
                yield return new FormVariable(variable, "DataProviderSdtItem");
            }

            // LoadCount and LoadRow are declared only for inferred and data provider grids.
            if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
            {
                // LoadCount is an integer and LoadRow a boolean, matching the += 1, -= 1 and =
                // True statements in the generated paging code.
                yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varPart) { Type = eDBType.INT }, "LoadCount");
                yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varPart) { Type = eDBType.Boolean }, "LoadRow");
            }

            // Only an SDT grid with no level declares the SDT variable. Grids with a level reach
            // their collection through GetMainSDT instead.
            if (this.GridDefinesSDT())
            {
                var variable = new Jalnora.Genexus.Common.Variable(varPart);
                Jalnora.Genexus.Common.Objects.SDT sdt = this.GridSDT.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
                Jalnora.SELDAZO.Common.Helpers.VariableDefinitionHelper.DefineVariableOnSDT(variable, sdt);
                yield return new FormVariable(variable, "SDTVariable");
            }

            if (this.ContainsSelectionVariableInLayout())
            {
                // ItemSelected is declared only when ContainsSelectionVariableInLayout returns
                // true.
                yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varPart) { Type = eDBType.Boolean }, "ItemSelected");
            }
        }

        // Paging variables are needed by base-table, inferred, variable-only and data provider grids.
        // SDT grids do not need them.
        public bool RequiresPagingVariables()
        {
            switch (GridType)
            {
                case GridType_Enum.WithBaseTable:
                case GridType_Enum.WithoutBaseTable:
                case GridType_Enum.WithoutBaseTableForEachInfered:
                case GridType_Enum.DataProviderGrid:
                    return true;
            }
            return false;
        }

        public bool RequiresSearchVariables()
        {
            // Search variables need OnDemand mode and at least one FilterNode.
            // RequiresSearchAction checks only the mode, so an OnDemand filters node with no
            // filters still gets the action.
            var filtersNode = GetChildByType<FiltersNode>();
            return filtersNode != null
                && filtersNode.VisualizationMode == VisualizationModeEnum.OnDemand
                && !Jalnora.Common.Collections.Enumerable.IsEmpty(filtersNode.GetChildrenByType<FilterNode>());
        }

        public bool RequiresSearchAction()
        {
            var filtersNode = GetChildByType<FiltersNode>();
            return filtersNode != null && filtersNode.VisualizationMode == VisualizationModeEnum.OnDemand;
        }

        internal void AppendGridData(System.Text.StringBuilder sb)
        {
            FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
            OrdersNode ordersNode = this.GetChildByType<OrdersNode>();

			// Grid data opens with the grid control name, the conditions text (null unless
			// WithBaseTable) and Lapse. The orders and search sections are always emitted, even
			// when empty.
			sb.Append(SDLayoutHelper.BeginGridData(this.GetControlNameFromId("Grid"), GenerateGridConditionsPropertyValue(), this.Lapse));

			sb.Append(SDLayoutHelper.BeginGridDataOrders());
			if (ordersNode != null)
			{
				// Each order option becomes an order named by its Description, with one attribute
				// entry per (attribute, ascending) pair in listed order.
				foreach (var orderOption in ordersNode.GecyviLorptions())
				{
					sb.Append(SDLayoutHelper.BeginGridDataOrder(orderOption.Description));
					foreach (var (attribute, ascending) in orderOption.Attributes)
					{
						sb.Append(SDLayoutHelper.GridDataOrderAttribute(attribute, ascending));
					}
					sb.Append(SDLayoutHelper.EndGridDataOrder());
				}
			}
			sb.Append(SDLayoutHelper.EndGridDataOrders());

            sb.Append(SDLayoutHelper.BeginGridDataSearch());
            // Lists each FilterNode's FilterVariable as &name, paired with the filter's Name, and
            // only for OnDemand filters. FixedPosition filters are laid out above the grid by
            // GetLayout instead.
            if (filtersNode != null
                && !Jalnora.Common.Collections.Enumerable.IsEmpty<BaseDesignerNode>(filtersNode.Children)
                && filtersNode.VisualizationMode == VisualizationModeEnum.OnDemand)
            {
                foreach (var f in filtersNode.GetChildrenByType<FilterNode>())
                {
                    sb.Append(SDLayoutHelper.GridDataAttribute(string.Format("&{0}", f.GetVariableNameFromId("FilterVariable")), f.Name));
                }
            }
            sb.Append(SDLayoutHelper.EndGridDataSearch());
            sb.Append(SDLayoutHelper.EndGridData());
        }

        internal string GetSDTCollection()
        {
            // Example: main SDT variable Grid1_SDT with LevelGridSDT Items gives &Grid1_SDT.Items;
            // with no level it gives &Grid1_SDT.
            string mainSDT = "&" + GetMainSDT();
            if (!string.IsNullOrEmpty(LevelGridSDT))
            {
                return mainSDT + "." + LevelGridSDT;
            }
            else
            {
                return mainSDT;
            }
        }

        internal string GetMainSDT()
        {
            // A grid that defines its SDT returns its own SDTVariable name. Otherwise it asks the
            // node from SDTHandlingHelper.GetSDTDefinerNode, recursing through enclosing grids or
            // taking an AttributesNode's level SDT. Any other result throws, naming the grid and
            // its SDT element.
            if (this.GridDefinesSDT())
            {
                return this.GridSDTVariableName();
            }
            else
            {
                BaseDesignerNode parentNode = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);
                if (parentNode is BaseGridNode)
                {
                    return (parentNode as BaseGridNode).GetMainSDT();
                }
                else if (parentNode is AttributesNode)
                {
                    return (parentNode as AttributesNode).GetLevelSDT();
                }
            }
            throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT,
                                                            this.InternalName, BaseDesignerNode.GetBasedOnSdtElementName(this.BasedOnSdtObject, this.LevelGridSDT)));
        }

        internal bool GridDefinesSDT()
        {
            // True only for SDT grids whose LevelGridSDT is null or empty.
            if (this.GridType != GridType_Enum.SDTGrid)
            {
                return false;
            }
            if (string.IsNullOrEmpty(this.LevelGridSDT))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        internal string GridSDTVariableName()
        {
            return this.GetVariableNameFromId("SDTVariable");
        }

        /// <summary>
        /// Validates data provider grids, and that only grids with a base table
        /// contain orders
        /// </summary>
        protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            // Data provider grids get only the member check and return its result directly, so the
            // orders rule is not applied to them. Other grids without a base table fail if they
            // contain an OrdersNode child.
            if (this.GridType == GridType_Enum.DataProviderGrid)
            {
                return ValidateDataProviderGrid(output);
            }
            else if (this.GridType != GridType_Enum.WithBaseTable && this.HasChildNodeType(typeof(OrdersNode)))
            {
                output.Add(new Jalnora.Common.Diagnostics.OutputError(Messages.OnlyGridsWithBaseTableCanContainOrdersInSD,
                        Jalnora.Common.Diagnostics.MessageLevel.Error, new Jalnora.Common.Location.IPosition[] { new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this) }));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Validates that grid variables match the data provider output members
        /// </summary>
        private bool ValidateDataProviderGrid(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            // Checks each variable flagged LoadFromDataProvider and adds one error per unmatched
            // name instead of stopping at the first. Matching uses case-sensitive List.Contains on
            // InternalName against the leaf item names.
            bool result = true;
            List<string> validNamesArray = this.GetValidNamesFromDataProvider();
            foreach (IGridVariableNode varNode in this.GridVariables)
            {
                if (!varNode.LoadFromDataProvider)
                {
                    continue;
                }

                if (!validNamesArray.Contains(varNode.InternalName))
                {
                    output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(Messages.VariableDoesNotMatchSDTMember, varNode.InternalName, this.DataProvider.GetFullQualifiedName(this.FormDesignerPart.Model))));
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Gets a list of valid variable names for a data provider grid
        /// </summary>
        private List<string> GetValidNamesFromDataProvider()
        {
            List<string> validNamesArray = new List<string>();
            Jalnora.Architecture.Common.Objects.KBModel kb = ((Jalnora.Architecture.Common.Objects.KBObjectPart)this.FormDesignerPart).Model;
            // Resolves the DataProvider, then its OutputSDT property, then walks the items
            // returned from that SDT's root. Only the names of leaf items are kept.
            foreach (Jalnora.Genexus.Common.Parts.SDT.SDTItem item in ((Jalnora.Genexus.Common.Objects.SDT)((Jalnora.Common.Properties.PropertiesObject)this.DataProvider.GetKBObject(kb)).GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject(kb)).SDTStructure.Root.GetItems<Jalnora.Genexus.Common.Parts.SDT.SDTItem>().Where(i => i.IsLeafItem))
            {
                validNamesArray.Add(item.Name);
            }
            return validNamesArray;
        }

        public override int GetHelpPageId()
        {
            // Fixed help page id returned for this node type.
            return 20912;
        }
    }
}
