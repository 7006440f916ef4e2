/*
 * Defines the abstract designer node for a grid on a panel form. It keeps its settings in the
 * node's property bag and generates the grid's layout markup, its Load and default-action event
 * code as text, and the form variables that code needs. The GridType getter is computed on every
 * read from which data source is set. GridType drives most of the rest: GenerateLoadMethod uses it
 * to pick a code generator, GetVariables uses it to declare LoadCount, LoadRow and the data
 * provider item, and validation uses it to pick its checks. Layout generation wraps the filters
 * and an optional summary around the grid content.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Linq;

using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Collections;
using Artech.Common;
using Artech.Common.Properties;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

using LanviRa.Utils;

using LanviRa.Resources;
using Artech.Architecture.UI.Utils;

using Artech.Common.Diagnostics;

using System.ComponentModel;

using Jalnora.SELDAZO.Common;
using Artech.Common.Helpers.Structure;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;

using Artech.Genexus.Common.Parts.SDT;

using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Entities;

using Jalnora.SELDAZO.ObjectDesigner.Types.Settings;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Types;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// The first string of each attribute is the id that GetControlNameFromId,
	// GetVariableNameFromId and GetEventNameFromId take below, such as "Grid", "LoadCount" or
	// "SubLoadRowVars". The name templates all contain {InternalName}, so two grids on one form
	// get different generated names.
	[ControlDef("Grid", ControlType_Enum.Grid, ControlVisibilityType_Enum.RunTimeAndDesigner, "{InternalName}", false)]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.RunTimeAndDesigner, "DP_SDT_ITEM_{InternalName}", true)]
	[ControlDef("GridFilter", ControlType_Enum.Grid, ControlVisibilityType_Enum.RunTimeAndDesigner, "GridFilter_{InternalName}", false)]
	[ControlDef("GridSummary", ControlType_Enum.Grid, ControlVisibilityType_Enum.RunTimeAndDesigner, "GridSummary_{InternalName}", false)]
	[VariableDef("ItemSelected", VariableVisibilityType_Enum.RunTimeAndDesigner, "ItemSelected_{InternalName}", true)]
	[VariableDef("LoadRow", VariableVisibilityType_Enum.RunTimeAndDesigner, "LoadRow_{InternalName}", true)]
	[MethodDef("SubLoadRowVars", MethodType_Enum.UserMethodOnly, MethodVisibilityType_Enum.Event, "'U_LoadRowVars{InternalName}'", false)]
	[MethodDef("DefaultAction", MethodType_Enum.EventOnly, MethodVisibilityType_Enum.InterfaceMethod, "'E_GridDefaultAction{InternalName}'", false)]
	[MethodDef("UserDefaultAction", MethodType_Enum.UserMethodOnly, MethodVisibilityType_Enum.Event, "'U_GridDefaultAction{InternalName}'", false)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.RunTimeAndDesigner, "{InternalName}_SDT", true)]
	[MethodDef("Load", MethodType_Enum.EventOnly, MethodVisibilityType_Enum.InterfaceMethod, "{InternalName}.Load", false)]
	[VariableDef("LoadCount", VariableVisibilityType_Enum.RunTimeAndDesigner, "LoadCount_{InternalName}", true)]
	public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
	{
		// Uses the grid's InternalName as its caption, and falls back to the base caption when
		// that name is null or empty.
		public override string InternalCaption =>
			(String.IsNullOrEmpty(InternalName)) ?
				(string)base.InternalCaption :
				(string)this.InternalName;

        // Iterator method, so the single change-layout command is created only when a caller
        // enumerates the result.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new Commands.CommandChangeGridLayout();
        }

		#region Properties

		// Stored in the node's property bag under the key "Page"; the attribute limits the values
		// offered to the three listed options.
		[DefaultValue("<default>")]
        [NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
        public string Page
        {
            get { return this.GetPropertyValue<string>("Page"); }
            set { this.SetPropertyValue("Page", value); }
        }

		// Its Data text is split on ';' by GetGridConditions for the inferred For each.
		// GenerateGridConditionsPropertyValue copies it unchanged into the grid data conditions of
		// base-table grids.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue("")]
        public ConditionType Conditions
        {
            get { return this.GetPropertyValue<ConditionType>("Conditions"); }
            set { this.SetPropertyValue("Conditions", value); }
        }

		// Its StrCode is split on ';' and only feeds the where clauses of the inferred For each;
		// GenerateGridConditionsPropertyValue does not include it.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue("")]
        public Code AdvancedConditions
        {
            get { return this.GetPropertyValue<Code>("AdvancedConditions"); }
            set { this.SetPropertyValue("AdvancedConditions", value); }
        }

		// When its Data is non-empty it becomes a "defined by" clause, but only in the code of the
		// WithoutBaseTableForEachInfered Load method.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public ParseAttributesList DefinedBy
		{
			get { return this.GetPropertyValue<ParseAttributesList>("DefinedBy"); }
			set { this.SetPropertyValue("DefinedBy", value); }
		}

		// Setting this makes GridType DataProviderGrid unless GridSDT is also set. The referenced
		// object's OutputSDT and OutputCollection properties decide how DataProviderSdtItem is
		// typed in GetVariables.
		[NodePropertyDefinition]
		[Category("Data Source")]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		public KBObjectReference DataProvider
		{
			get { return this.GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { this.SetPropertyValue("DataProvider", value); }
		}

		// IsVisibleProperty shows this only while no DataProvider is set and the grid has
		// attribute nodes. When set, it names the For each's base in the inferred Load code.
		[NodePropertyDefinition]
		[Category("Data Source")]
		[KBObjectReferenceSettings(typeof(Transaction))]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		public KBObjectReference BaseTrn
		{
			get { return this.GetPropertyValue<KBObjectReference>("BaseTrn"); }
			set { this.SetPropertyValue("BaseTrn", value); }
		}

		// Takes precedence over every other source in GridType: any non-null reference here makes
		// the grid an SDTGrid.
		[NodePropertyDefinition]
		[Category("SDT")]
		[KBObjectReferenceSettings(typeof(SDT))]
		public KBObjectReference GridSDT
		{
			get { return this.GetPropertyValue<KBObjectReference>("GridSDT"); }
			set { this.SetPropertyValue("GridSDT", value); }
		}

		// Resolves GridSDT against the designer part's model. It yields null when GridSDT is null
		// or when the referenced object is not an SDT, because of the "as" cast.
		public Jalnora.Genexus.Common.Objects.SDT BasedOnSdtObject
		{
			get
			{
				KBObjectReference gridSDT = this.GridSDT;
				return gridSDT?.GetKBObject(this.FormDesignerPart.Model) as SDT;
			}
		}

		// An empty value means the grid declares its own SDT variable (GridDefinesSDT). A
		// non-empty value is appended after a dot to the main SDT in GetSDTCollection.
		[NodePropertyDefinition]
		[Category("SDT")]
		public string LevelGridSDT
		{
			get { return this.GetPropertyValue<string>("LevelGridSDT"); }
			set { this.SetPropertyValue("LevelGridSDT", value); }
		}

		// Only shown when the grid has an AttributesNode child. Top and Bottom make the inferred
		// and data-provider Load methods emit an extra item using the GridSummary layout.
		[NodePropertyDefinition]
		[Category("Grid Summary")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public SummaryLocation_Enum SummaryLocation
		{
			get { return this.GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }
			set { this.SetPropertyValue("SummaryLocation", value); }
		}
		
		#endregion Properties

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "SummaryLocation":
					// The summary position only matters when an AttributesNode can supply the
					// summary item.
					return (this.GetChildByType<AttributesNode>() != null);
				case "BaseTrn":
					// GridAttributes is an enumerable of attribute nodes, and IsEmpty checks it
					// for any element.
					return (this.DataProvider == null) && !this.GridAttributes.IsEmpty<IGridAttributeNode>();
				default:
					return true;
			}
		}

		// Returns the grid layout on its own, unless a FiltersNode child is in FixedPosition mode
		// and has children. In that case it returns a table named after the GridFilter control,
		// with the filters in the first row and the grid in the second.
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
            FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
            if (filtersNode != null && filtersNode.VisualizationMode == VisualizationModeEnum.FixedPosition && !((IEnumerable<BaseDesignerNode>)filtersNode.Children).IsEmpty())
            {
                StringBuilder sb = new StringBuilder();

                // We'll generate a table to layout the grid portion on the page
                sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("GridFilter"), null, null));

                sb.Append(SDLayoutHelper.BeginTableRow());
                sb.Append(SDLayoutHelper.BeginTableCell());

                // Filters content
                sb.Append(filtersNode.GetLayout(s, layoutRoot));

                sb.Append(SDLayoutHelper.EndTableCell());
                sb.Append(SDLayoutHelper.EndTableRow());

                sb.Append(SDLayoutHelper.BeginTableRow());
                sb.Append(SDLayoutHelper.BeginTableCell());

                // Grid content
                sb.Append(GetGridLayout(s, layoutRoot));

                sb.Append(SDLayoutHelper.EndTableCell());
                sb.Append(SDLayoutHelper.EndTableRow());

                sb.Append(SDLayoutHelper.EndTable());

                return sb.ToString();
            }

            return GetGridLayout(s, layoutRoot);
        }

        // Builds a high-priority action bar item for the filters node's ShowFilters control and
        // event, using the image from the designer settings. It expects this grid to have a
        // FiltersNode child, since both names are taken from that node.
        internal string GetSearchButtonLayout(XmlNode layoutRoot, LayoutSize s)
        {
            SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

            FiltersNode filtersNode = this.GetChildByType<FiltersNode>();

            return
                SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) +
                    SDLayoutHelper.Action(
                        filtersNode.GetControlNameFromId("ShowFilters"),
                        filtersNode.GetEventNameFromId("ShowFilters"),
                        0,
                        0,
                        String.Empty,
                        true,
                        InvisibleModeEnum.CollapseSpace,
                        true,
                        settings.ShowFiltersActionImage,
                        null,
                        ImagePositionEnum.AboveText,
                        null) +
                SDLayoutHelper.EndActionBarItem();
        }

        // The content layout must be a well-formed XML fragment with one root that contains a grid
        // element. It is parsed so the summary markup can be inserted inside the first grid
        // element found anywhere in the document.
        private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
        {
            string layout = this.GetGridContentLayout(s, layoutRoot);

            AttributesNode attrNode = this.GetChildByType<AttributesNode>();

            if (attrNode != null)
            {
                XmlDocument contentWrapper = new XmlDocument();
                contentWrapper.InnerXml = layout;

                XmlNode grid = contentWrapper.SelectSingleNode("//grid");
                string summLayout = attrNode.GetLayout(s, layoutRoot);
                // Appends the summary markup after the grid's existing children, so the summary
                // elements come last inside the grid.
                grid.InnerXml = grid.InnerXml + summLayout;

                layout = contentWrapper.InnerXml;
            }

            return layout;
        }

        // Returns an empty body for the LoadRowVars subroutine; the generated Load code calls it
        // with Do after the LoadRowVars user section.
        [BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
        public string GenerateLoadRowVarsSubroutine()
        {
            // Simple empty method, that will be filled by the user with the loading of row variables
            return String.Empty;
        }

        // Picks the Load code generator from GridType. Any grid type not listed here gets a null
        // body.
        [BaseDesignerNodeMethodImplementer("Load")]
        public string GenerateLoadMethod()
        {
            switch(this.GridType)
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

        // Generates a Load event that loops over the data provider's output, counts rows in
        // LoadCount and pages them. Trace without paging parameters and with a Top summary, where
        // start=0 and count=10: the summary item makes LoadCount 1, so data rows are counted from
        // 2. Rows with LoadCount 2 through 10 are loaded, which gives 9 data rows plus the
        // summary, 10 items in all.
        private string GenerateLoadMethodDataProviderGrid()
        {
            SDForm form = this.FormDesignerPart.RootElement as SDForm;
            StringBuilder strVars = new StringBuilder();

            // The data provider reference must resolve to a DataProvider in the model; otherwise
            // generation stops with a designer exception.
            DataProvider dataprovider = this.DataProvider.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
            if (dataprovider == null)
            {
                throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);
            }
            
            strVars = new StringBuilder();

            // The generated code resets the counter at the start of every Load run, so paging is
            // measured from zero on each call.
            strVars.AppendLine($"&{this.GetVariableNameFromId("LoadCount")} = 0");

            if (this.GetChildByType<AttributesNode>() != null && this.SummaryLocation == SummaryLocation_Enum.Top)
            {
                // The top summary is emitted only for the first page (start = 0) and is counted as
                // one loaded item.
                strVars.AppendLine($"If &{form.GetVariableNameFromId("start")} = 0");
                strVars.AppendLine($"{this.GetControlNameFromId("Grid")}.ItemLayout = \"{this.GetControlNameFromId("GridSummary")}\"");
                strVars.AppendLine("Load");
                strVars.AppendLine($"&{this.GetVariableNameFromId("LoadCount")} += 1");
                strVars.AppendLine("EndIf");
            }

            // The call's arguments come from GenerateParameterOrdering, in the order of the data
            // provider's first signature.
            strVars.AppendLine($"For &{this.GetVariableNameFromId("DataProviderSdtItem")} in {dataprovider.Name}.Udp({GenerateParameterOrdering(dataprovider)})");
            strVars.AppendLine($"&{this.GetVariableNameFromId("LoadCount")} += 1");
            // LoadRow is set to True before the user section and the LoadRowVars call. User code
            // can set it to False to drop the current row.
            strVars.AppendLine($"&{this.GetVariableNameFromId("LoadRow")} = True");

            // Grid variable initialization runs first, then the subclass's specific load code,
            // then the user section and the subroutine call. The user code therefore sees
            // variables that are already initialized.
            AppendInitializeInGridItemsCode(strVars);
            AppendSpecificLoadCode(strVars);

            UserMethodGeneratorHelper loadRowHelp = new UserMethodGeneratorHelper("LoadRowVars");

            strVars.AppendLine(loadRowHelp.GetUserSectionStart());
            strVars.AppendLine(loadRowHelp.GetUserSectionEnd());
            strVars.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

            // When the data provider takes paging parameters, it already receives start and count,
            // so every returned row is loaded. Otherwise the generated code pages locally: with
            // start=20 and count=10, only rows with LoadCount 21 to 30 are loaded, and count = 0
            // loads every row.
            if (!ParametersHelper.ContainsPagingParameters(dataprovider))
            {
                strVars.AppendLine($"If &{this.GetVariableNameFromId("LoadRow")} = True");
                strVars.AppendLine($"If (&{this.GetVariableNameFromId("LoadCount")} > &{form.GetVariableNameFromId("start")} and &{this.GetVariableNameFromId("LoadCount")} <= &{form.GetVariableNameFromId("start")} + &{form.GetVariableNameFromId("count")}) or &{form.GetVariableNameFromId("count")} = 0");
                strVars.AppendLine("Load");
                strVars.AppendLine("EndIf");
                strVars.AppendLine("Else");
                // A row rejected through LoadRow is uncounted again, so it does not use up a
                // position on the page.
                strVars.AppendLine($"&{this.GetVariableNameFromId("LoadCount")} -= 1");
                strVars.AppendLine("EndIf");
            }
            else
            {
                strVars.AppendLine("Load");
            }

            strVars.AppendLine("EndFor");

            if (this.GetChildByType<AttributesNode>() != null && this.SummaryLocation == SummaryLocation_Enum.Bottom)
            {
                // With the summary at the bottom, it is added only when LoadCount stays below the
                // end of the page (count, or start+count when paging is done here). This means
                // the data ran out on this page.
                string summaryLimit = ParametersHelper.ContainsPagingParameters(dataprovider) ? $"&{form.GetVariableNameFromId("count")}" : $"&{form.GetVariableNameFromId("count")} + &{form.GetVariableNameFromId("start")}";
                // With paging parameters, count=10 and 7 rows returned, LoadCount ends at 7, which
                // is below 10, so the summary is loaded. With 10 rows returned it is not loaded.
                strVars.AppendLine($"If &{this.GetVariableNameFromId("LoadCount")} < {summaryLimit}");
                strVars.AppendLine($"{this.GetControlNameFromId("Grid")}.ItemLayout = \"{this.GetControlNameFromId("GridSummary")}\"");
                strVars.AppendLine("Load");
                strVars.AppendLine("EndIf");
            }

            return strVars.ToString();
        }

        // Appends the initialization code of each grid variable node. GridType is read once and
        // passed in, so every node sees the same type.
        private void AppendInitializeInGridItemsCode(StringBuilder sb)
        {
            GridType_Enum gridType = this.GridType;

            foreach (IGridVariableNode varNode in this.GridVariables)
            {
                sb.Append(varNode.InitializeGridVariable(gridType, this));
            }
        }

        // Builds the argument list for the data provider call from its first signature, or returns
        // an empty string when it has none. The array holds one slot fewer than ParametersCount,
        // which leaves out a parameter named "ReturnValue". Parameters whose Object is null take
        // no slot and do not move the counter. Slots never filled stay null, and String.Join
        // writes them as empty text.
        private string GenerateParameterOrdering(DataProvider dataprovider)
        {
            Signature signature = dataprovider.GetSignatures().FirstOrDefault();

            if (signature != null)
            {
                SDForm form = (SDForm)this.FormDesignerPart.RootElement;

                string[] parmChildrens = new string [signature.ParametersCount - 1];
                int parmCounter = 0;
                foreach (Parameter parm in from p in signature.Parameters where (p.Name != "ReturnValue") select p)
                {
                    if (parm.Object != null)
                    {
                        // Names are compared in lower case, so "OrderBy", "orderby" and "ORDERBY"
                        // all map to the form's OrderBy variable. For example, OrderBy, Count and
                        // Skip become the form's OrderBy, count and start variables, in that
                        // order.
                        string parameterName = parm.Name.ToLowerInvariant();

                        if (parameterName == "orderby")
                        {
                            parmChildrens[parmCounter] = ("&" + form.GetVariableNameFromId("OrderBy"));
                        }
                        else if (parameterName == "count")
                        {
                            parmChildrens[parmCounter] = ("&" + form.GetVariableNameFromId("count"));
                        }
                        else if (parameterName == "skip")
                        {
                            parmChildrens[parmCounter] = ("&" + form.GetVariableNameFromId("start"));
                        }
                        else
                        {
                            // Any other parameter must match a filter node through
                            // ParametersHelper.CandidateParameterName. If there is no FiltersNode
                            // at all, its slot is left null.
                            FiltersNode filters = this.GetChildByType<FiltersNode>();
                            if (!(filters is null))
                            {
                                bool found = false;

                                string candidateFilterName = ParametersHelper.CandidateParameterName(parm);
                                foreach (FilterNode filterNode in filters.GetChildrenByType<FilterNode>())
                                {
                                    
                                    // The first filter whose InternalName equals the candidate
                                    // name wins, and its load-event variable is passed. If no
                                    // filter matches, generation stops with an exception naming
                                    // the parameter.
                                    if (filterNode.InternalName == candidateFilterName)
                                    {
                                        parmChildrens[parmCounter] = "&" + filterNode.GetVariableNameForLoadEvent();
                                        found = true;
                                        break;
                                    }
                                }

                                if (!found)
                                {
                                    throw new SDPanelDesignerException(String.Format(Messages.ParameterValueNotFoundForParameter, parm.Name));
                                }
                            }
                        }
                        parmCounter += 1;
                    }
                }

                return String.Join(",", parmChildrens);
            }

            return string.Empty;
        }

        // For SDT grids the Load body has no loop, counter or paging. It holds only the specific
        // load code, the LoadRowVars user section and the subroutine call.
        private string GenerateLoadMethodSDTGrid()
        {
            StringBuilder GeneratedLoadMethodWithBaseTable = new StringBuilder();
            this.AppendSpecificLoadCode(GeneratedLoadMethodWithBaseTable);

            UserMethodGeneratorHelper LoadRowVarsHelper = new UserMethodGeneratorHelper("LoadRowVars");

            GeneratedLoadMethodWithBaseTable.AppendLine(LoadRowVarsHelper.GetUserSectionStart());
            GeneratedLoadMethodWithBaseTable.AppendLine(LoadRowVarsHelper.GetUserSectionEnd());
            GeneratedLoadMethodWithBaseTable.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
            return GeneratedLoadMethodWithBaseTable.ToString();
        }

        // Writes a usage-tip comment block into the generated code, describing the paging and
        // search variables the user's code is expected to read. It is followed by the LoadRowVars
        // user section and subroutine call.
        private string GenerateLoadMethodNoBaseTable()
        {
            StringBuilder GeneratedLoadMethodNoBaseTable = new StringBuilder();
            GeneratedLoadMethodNoBaseTable.AppendLine("/* Usage tips:");
            GeneratedLoadMethodNoBaseTable.AppendLine("&SearchText: Contains the text placed in the search field");
            GeneratedLoadMethodNoBaseTable.AppendLine("&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields are used");
            GeneratedLoadMethodNoBaseTable.AppendLine("&start: Contains the index of the first record that should be loaded");
            GeneratedLoadMethodNoBaseTable.AppendLine("&count: Contains the amount of records that should be loaded");
            GeneratedLoadMethodNoBaseTable.AppendLine("&OrderedBy: Contains the order in which the records should be loaded");
            GeneratedLoadMethodNoBaseTable.AppendLine("*/");
            UserMethodGeneratorHelper LoadRowVarsHelper = new UserMethodGeneratorHelper("LoadRowVars");
            GeneratedLoadMethodNoBaseTable.AppendLine(LoadRowVarsHelper.GetUserSectionStart());
            GeneratedLoadMethodNoBaseTable.AppendLine(LoadRowVarsHelper.GetUserSectionEnd());
            GeneratedLoadMethodNoBaseTable.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
            return GeneratedLoadMethodNoBaseTable.ToString();
        }

        // Lazily yields conditions in this order: filter node conditions, the Conditions pieces
        // split on ';', then the AdvancedConditions pieces. Empty pieces can be yielded, for
        // example after a trailing ';', so callers must skip blank entries.
        private IEnumerable<string> GetGridConditions()
        {
            FiltersNode filters = this.GetChildByType<FiltersNode>();

            if (filters != null && !((IEnumerable<BaseDesignerNode>)filters.Children).IsEmpty())
            {
                foreach (string condition in filters.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data))
                {
                    yield return condition;
                }
            }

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

        /// <summary>
        /// This method returns a string with the code necessary to load the grid inside a 
        /// For each over the BaseTrn, applying the grid conditions and paging the loaded rows.
        /// </summary>
        private string GenerateLoadMethodInferredForeach()
        {
            // Without paging parameters, the generated loop skips rows up to start, loads the next
            // count rows and leaves the loop early. For example, with start=10 and count=5, rows 1
            // to 10 are counted but not loaded, rows 11 to 15 are loaded, and row 16 reaches Exit.
            SDForm form = this.FormDesignerPart.RootElement as SDForm;
            StringBuilder strVars = new StringBuilder();
            AttributesNode attrNode = this.GetChildByType<AttributesNode>();

            strVars = new StringBuilder();
            strVars.AppendLine($"&{this.GetVariableNameFromId("LoadCount")} = 0");

            if (attrNode != null && this.SummaryLocation == SummaryLocation_Enum.Top)
            {
                strVars.AppendLine($"If &{form.GetVariableNameFromId("start")} = 0");
                strVars.AppendLine($"{this.GetControlNameFromId("Grid")}.ItemLayout = \"{this.GetControlNameFromId("GridSummary")}\"");
                strVars.AppendLine("Load");
                strVars.AppendLine($"&{this.GetVariableNameFromId("LoadCount")} += 1");
                strVars.AppendLine("EndIf");
            }

            // With BaseTrn set, the For each names the transaction through its fully qualified
            // name. Otherwise the statement is written with no explicit base.
            if (this.BaseTrn != null)
            {
                strVars.AppendLine($"\r\nFor each {this.BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model)}");
            }
            else
            {
                strVars.AppendLine("\r\nFor each");
            }

            // Each non-blank condition becomes its own where line, which skips the empty pieces
            // that GetGridConditions can yield.
            foreach (string condition in GetGridConditions())
            {
                if (!String.IsNullOrWhiteSpace(condition))
                {
                    strVars.AppendLine($"where {condition}");
                }
            }

            // The defined-by clause goes after all where lines and before the loop body.
            if (this.DefinedBy != null && !String.IsNullOrEmpty(this.DefinedBy.Data))
            {
                // The defined-by clause is ended with a line break, so the next statement starts
                // on its own line.
                strVars.AppendFormat("\r\n\t\tdefined by {0}", this.DefinedBy.Data).AppendLine();
            }

            // Counting happens inside the loop after the where clauses, so only rows that pass the
            // conditions count toward paging.
            strVars.AppendLine($"&{this.GetVariableNameFromId("LoadCount")} += 1");
            strVars.AppendLine($"&{this.GetVariableNameFromId("LoadRow")} = True");

            AppendInitializeInGridItemsCode(strVars);
            this.AppendSpecificLoadCode(strVars);

            UserMethodGeneratorHelper LoadRowVarsHelper = new UserMethodGeneratorHelper("LoadRowVars");
            strVars.AppendLine(LoadRowVarsHelper.GetUserSectionStart());
            strVars.AppendLine(LoadRowVarsHelper.GetUserSectionEnd());
            strVars.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

            strVars.AppendLine($"If &{this.GetVariableNameFromId("LoadRow")} = True");
            strVars.AppendLine($"If (&{this.GetVariableNameFromId("LoadCount")} > &{form.GetVariableNameFromId("start")} and &{this.GetVariableNameFromId("LoadCount")} <= &{form.GetVariableNameFromId("start")} + &{form.GetVariableNameFromId("count")}) or &{form.GetVariableNameFromId("count")} = 0");
            strVars.AppendLine("Load");
            strVars.AppendLine("Else");
            // This inner check sits in the branch for rows outside the page window. Rows before
            // start just fall through, and the first row past start+count ends the loop.
            strVars.AppendLine($"If  &{this.GetVariableNameFromId("LoadCount")} > &{form.GetVariableNameFromId("start")} + &{form.GetVariableNameFromId("count")}");
            strVars.AppendLine("Exit");
            strVars.AppendLine("EndIf");
            strVars.AppendLine("EndIf");
            strVars.AppendLine("Else");
            // A row rejected through LoadRow is uncounted, as in the data-provider variant.
            strVars.AppendLine($"&{this.GetVariableNameFromId("LoadCount")} -= 1");
            strVars.AppendLine("EndIf");
            strVars.AppendLine("EndFor");

            // This is the same bottom-summary rule as the data-provider loop without paging
            // parameters. The summary is added only when fewer rows than start+count were counted.
            if (attrNode != null && this.SummaryLocation == SummaryLocation_Enum.Bottom)
            {
                strVars.AppendLine($"If &{this.GetVariableNameFromId("LoadCount")} < &{form.GetVariableNameFromId("count")} + &{form.GetVariableNameFromId("start")}");
                strVars.AppendLine($"{this.GetControlNameFromId("Grid")}.ItemLayout = \"{this.GetControlNameFromId("GridSummary")}\"");
                strVars.AppendLine("Load");
                strVars.AppendLine("EndIf");
            }

            return strVars.ToString();
        }

        // For grids with a base table, the Load body has no loop. Their conditions and orders
        // reach the grid through AppendGridData instead.
        private string GenerateLoadMethodWithBaseTable()
        {
            StringBuilder strVars = new StringBuilder();
            this.AppendSpecificLoadCode(strVars);

            UserMethodGeneratorHelper LoadRowVarsHelper = new UserMethodGeneratorHelper("LoadRowVars");
            strVars.AppendLine(LoadRowVarsHelper.GetUserSectionStart());
            strVars.AppendLine(LoadRowVarsHelper.GetUserSectionEnd());
            strVars.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

            return strVars.ToString();
        }

        // This always returns true, so GenerateDefaultActionMethod always produces a handler body.
        public bool ShouldGenerateDefaultAction()
        {
            return true;
        }

        [BaseDesignerNodeMethodImplementer("UserDefaultAction")]
        public string GenerateDefaultActionUserMethod()
        {
            return string.Empty;
        }

        // The default-action event body is an empty DefaultAction user section followed by a Do of
        // the UserDefaultAction event. GenerateDefaultActionUserMethod produces an empty body for
        // that event.
        [BaseDesignerNodeMethodImplementer("DefaultAction")]
        public string GenerateDefaultActionMethod()
        {
            if (this.ShouldGenerateDefaultAction())
            {
                StringBuilder actionHandler = new StringBuilder();

                UserMethodGeneratorHelper actionHelp = new UserMethodGeneratorHelper("DefaultAction");

                actionHandler.AppendLine(actionHelp.GetUserSectionStart());
                actionHandler.AppendLine(actionHelp.GetUserSectionEnd());
                actionHandler.AppendLine("Do " + this.GetEventNameFromId("UserDefaultAction"));

                return actionHandler.ToString();
            }

            return null;
        }

        // Returns null for every method definition, so no generated method gets a parameter list
        // from this node.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Returns false for every method definition, so no parameters written by the user are
        // kept.
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        // Checked in this order: GridSDT, DataProvider, attribute nodes, then variable nodes. For
        // example, a grid with both GridSDT and DataProvider set is an SDTGrid. A grid with only
        // variables, one of them based on an attribute with LoadFromAttribute true, is
        // WithoutBaseTableForEachInfered. A grid with no attributes and no variables is
        // WithoutBaseTable. Nothing is cached, so each read evaluates the rules again.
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

                if (!this.GridAttributes.IsEmpty<IGridAttributeNode>())
                {
                    return GridType_Enum.WithBaseTable;
                }

                if (this.GridVariables.IsEmpty<IGridVariableNode>())
                {
                    return GridType_Enum.WithoutBaseTable;
                }

                if (this.GridVariables.Any(varNode =>
                    (varNode.BasedOn.BasedOn == BasedOnType.Attribute)
                    && (varNode.LoadFromAttribute == true)))
                {
                    return GridType_Enum.WithoutBaseTableForEachInfered;
                }
                
                return GridType_Enum.WithoutBaseTable;
                
            }
        }


        #region IGridItemNode Members

        // Returns null unless the grid has a base table. Each non-empty filter condition is
        // written with ';' and a line break, and Conditions.Data is appended as it stands. For
        // example, filters "A>1" and "B<2" with Conditions "C=3" give "A>1;", "B<2;" and "C=3",
        // each on its own line.
        public string GenerateGridConditionsPropertyValue()
        {
            if (this.GridType != GridType_Enum.WithBaseTable)
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();

            FiltersNode filters = this.GetChildByType<FiltersNode>();

            if (filters != null)
            {
                foreach (FilterNode f in filters.GetChildrenByType<FilterNode>())
                {
                    if (!String.IsNullOrEmpty(f.Condition.Data))
                    {
                        sb.AppendLine(f.Condition.Data + ";");
                    }
                }
            }

            if (this.Conditions != null && !String.IsNullOrEmpty(this.Conditions.Data))
            {
                sb.AppendLine(this.Conditions.Data);
            }

            return sb.ToString();
        }

        #endregion

        #region IVariablesGenerator Members

        // Lazily declares the form variables that this grid's generated code uses. The yielded ids
        // match the ids that the Load generators pass to GetVariableNameFromId.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            GridType_Enum gridType = this.GridType;

            if (gridType == GridType_Enum.DataProviderGrid)
            {
                KBModel model = this.FormDesignerPart.Model;
                // The data provider's OutputSDT and OutputCollection properties are read through
                // the PropertiesObject property bag. When OutputCollection is true the item
                // variable is defined on the whole SDT; otherwise it is defined on the level named
                // by the root's CollectionItemName.
                SDT sdt = ((PropertiesObject)this.DataProvider.GetKBObject(model)).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
                bool outputCollection = ((PropertiesObject)this.DataProvider.GetKBObject(model)).GetPropertyValue<bool>("OutputCollection");

                Variable dataProviderSdtItem = new Variable(varsPart);
                if (outputCollection)
                {
                    Jalnora.SELDAZO.Common.Helpers.VariableDefinitionHelper.DefineVariableOnSDT(dataProviderSdtItem, sdt);
                }
                else
                {
                    Jalnora.SELDAZO.Common.Helpers.VariableDefinitionHelper.DefineVariableOnSDTLevel(dataProviderSdtItem, sdt, sdt.SDTStructure.Root.CollectionItemName);
                }
                yield return new FormVariable(dataProviderSdtItem, "DataProviderSdtItem");
            }

            // These are exactly the two grid types whose Load generators emit LoadCount and
            // LoadRow code. LoadCount is numeric and LoadRow is boolean.
            if ((gridType == GridType_Enum.WithoutBaseTableForEachInfered) || (gridType == GridType_Enum.DataProviderGrid))
            {
                var loadCountVariable = new Variable(varsPart);
                loadCountVariable.Type = eDBType.NUMERIC;
                yield return new FormVariable(loadCountVariable, "LoadCount");

                var loadRowVariable = new Variable(varsPart);
                loadRowVariable.Type = eDBType.BOOLEAN;
                yield return new FormVariable(loadRowVariable, "LoadRow");
            }

            // Only a top-level SDT grid, with no LevelGridSDT, declares its own SDT variable.
            // Grids on a level reuse the SDT of the node found by GetMainSDT.
            if (this.GridDefinesSDT())
            {
                var GridSDTVariable = new Variable(varsPart);
                Jalnora.SELDAZO.Common.Helpers.VariableDefinitionHelper.DefineVariableOnSDT(GridSDTVariable, this.GridSDT.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT);
                yield return new FormVariable(GridSDTVariable, "SDTVariable");
            }

            if (this.ContainsSelectionVariableInLayout())
            {
                Variable varItemSelected = new Variable(varsPart);
                varItemSelected.Type = eDBType.BOOLEAN;

                yield return new FormVariable(varItemSelected, "ItemSelected");
            }
        }

        #endregion

        #region IPagedLoadControlNode Members

        // Paging variables are needed by the grid types whose Load code reads start and count. The
        // two inferred or data-provider loops do so directly, and WithoutBaseTable does so through
        // the user's code described in its usage tips.
        public bool RequiresPagingVariables()
        {
            GridType_Enum gridType = this.GridType;

            if ((gridType == GridType_Enum.WithoutBaseTable) || (gridType == GridType_Enum.WithoutBaseTableForEachInfered) || (gridType == GridType_Enum.DataProviderGrid))
            {
                return true;
            }

            return false;
        }

        #endregion

        #region ISearchControlNode Members

        /// <summary>
        /// Indicates whether this grid has a special search filter area or not
        /// </summary>
        /// <returns></returns>
        public bool RequiresSearchVariables()
        {
            FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
            // This uses the same NotVisibleInDesigner mode in which AppendGridData writes the
            // filter variables into the grid data search section.
            return (filtersNode != null) && (filtersNode.VisualizationMode == VisualizationModeEnum.NotVisibleInDesigner) && !filtersNode.GetChildrenByType<FilterNode>().IsEmpty();
        }

        // True for the OnDemand mode, the case in which the ShowFilters action built by
        // GetSearchButtonLayout applies.
        public bool RequiresSearchAction()
        {
            FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
            return (filtersNode != null) && (filtersNode.VisualizationMode == VisualizationModeEnum.OnDemand);
        }

        #endregion

        #region Common load methods

        // Writes the grid data block: the conditions from GenerateGridConditionsPropertyValue,
        // then one order entry per order option with its attributes and ascending flags, then the
        // search attributes. The orders and search sections are always opened and closed, even
        // when they are empty.
        internal void AppendGridData(StringBuilder sb)
        {
            FiltersNode filters = this.GetChildByType<FiltersNode>();

            OrdersNode orders = this.GetChildByType<OrdersNode>();

            sb.Append(SDLayoutHelper.BeginGridData($"{this.GetControlNameFromId("Grid")}", this.GenerateGridConditionsPropertyValue()));

            sb.Append(SDLayoutHelper.BeginGridDataOrders());
            if (orders != null)
            {
                foreach (OrderOption orderOption in orders.GecyviLorptions())
                {
                    sb.Append(SDLayoutHelper.BeginGridDataOrder(orderOption.Description));
                    foreach ((Jalnora.Genexus.Common.Objects.Attribute att, bool ascending) in orderOption.Attributes)
                    {
                        sb.Append(SDLayoutHelper.GridDataOrderAttribute(att, ascending));
                    }
                    sb.Append(SDLayoutHelper.EndGridDataOrder());
                }
            }
            sb.Append(SDLayoutHelper.EndGridDataOrders());

            sb.Append(SDLayoutHelper.BeginGridDataSearch());
            if (filters != null)
            {
                if (!((IEnumerable<BaseDesignerNode>)filters.Children).IsEmpty()
                        && filters.VisualizationMode == VisualizationModeEnum.NotVisibleInDesigner)
                {
                    // Each filter adds its FilterVariable variable, prefixed with '&', under the
                    // filter's Name.
                    foreach(FilterNode f in filters.GetChildrenByType<FilterNode>())
                    {
                        sb.Append(SDLayoutHelper.GridDataAttribute($"&{f.GetVariableNameFromId("FilterVariable")}", f.Name));
                    }
                }                    
            }
            sb.Append(SDLayoutHelper.EndGridDataSearch());

            sb.Append(SDLayoutHelper.EndGridData());
        }

        #endregion

        #region Ayuda interna

        // Builds the SDT expression for the grid's rows. For example, a main SDT variable X with
        // LevelGridSDT "Items" gives "&X.Items", and an empty level gives "&X".
        internal string GetSDTCollection()
        {
            string mainSDT = "&" + this.GetMainSDT();
            if (!String.IsNullOrEmpty(this.LevelGridSDT))
                return mainSDT + "." + this.LevelGridSDT;

            return mainSDT;
        }

        // Returns this grid's own SDT variable when it defines one. Otherwise it asks the node
        // found by SDTHandlingHelper.GetSDTDefinerNode: a grid answers by calling this method
        // itself, and an attributes node answers with its level SDT. Any other kind of node raises
        // a designer exception naming this grid and its SDT element.
        internal string GetMainSDT()
        {
            if (this.GridDefinesSDT())
                return this.GridSDTVariableName();

            BaseDesignerNode node = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);

            if (node is BaseGridNode)
                return ((BaseGridNode)node).GetMainSDT();
            else if (node is AttributesNode)
                return ((AttributesNode)node).GetLevelSDT();

            throw new SDPanelDesignerException(String.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT,
                this.InternalName, BaseDesignerNode.GetBasedOnSdtElementName(this.BasedOnSdtObject, this.LevelGridSDT)));
        }

        // True only for an SDTGrid whose LevelGridSDT is null or empty.
        internal bool GridDefinesSDT()
        {
            if (this.GridType != GridType_Enum.SDTGrid)
                return false;
            if (String.IsNullOrEmpty(this.LevelGridSDT))
                return true;

            return false;
        }

        internal string GridSDTVariableName()
        {
            return GetVariableNameFromId("SDTVariable");
        }
        #endregion

        #region IValidationErrorsProvider Members
        // Data-provider grids are checked only against their output SDT and return right away, so
        // the orders rule below is never applied to them.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (this.GridType == GridType_Enum.DataProviderGrid)
            {
                return this.ValidateDataProviderGrid(output);
            }

            // Only grids with a base table may hold an OrdersNode. Any other type reports one
            // error at this node and fails validation.
            if (this.GridType != GridType_Enum.WithBaseTable)
            {
                if (this.HasChildNodeType(typeof(OrdersNode)))
                {
                    output.Add(new OutputError(Messages.OnlyGridsWithBaseTableCanContainOrdersInSD, MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }
            }

            return true;
        }

        // Checks every variable that loads from the data provider and reports each mismatch,
        // rather than stopping at the first one. A variable fails when its InternalName is not
        // among the leaf names of the output SDT, compared with case-sensitive string equality.
        private bool ValidateDataProviderGrid(OutputMessages output)
        {
            bool isValid = true;

            List<string> validNames = this.GetValidNamesFromDataProvider();
            
            foreach (IGridVariableNode configVariable in this.GridVariables)
            {
                if (configVariable.LoadFromDataProvider)
                {
                    if (!validNames.Contains(configVariable.InternalName))
                    {
                        output.Add(new OutputError(String.Format(Messages.VariableDoesNotMatchSDTMember, configVariable.InternalName, DataProvider.GetFullQualifiedName(this.FormDesignerPart.Model))));
                        isValid = false;
                    }
                }
            }

            return isValid;

        }

        // Collects the names of the leaf items among the items returned by the output SDT root's
        // GetItems. These names are what ValidateDataProviderGrid compares variable names against.
        private List<string> GetValidNamesFromDataProvider()
        {
            List<string> validNames = new List<string>();

            KBModel model = this.FormDesignerPart.Model;

            DataProvider dataprovider = (DataProvider)this.DataProvider.GetKBObject(model);
            
            SDT outputSDT = ((PropertiesObject)dataprovider).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
            IEnumerable<SDTItem> enumer = outputSDT.SDTStructure.Root.GetItems<SDTItem>();

            foreach (SDTItem i in enumer.Where(i => i.IsLeafItem))
            {
                validNames.Add(((LeafItem<SDTItemEntity>)i).Name);
            }

            return validNames;
        }

        #endregion

        // Returns a fixed help page id for this node.
        public override int GetHelpPageId()
        {
            return 20912;
        }
    }
}
