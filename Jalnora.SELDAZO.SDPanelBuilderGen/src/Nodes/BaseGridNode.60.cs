/*
 * Describes one grid in a panel designer and turns its settings into three outputs: layout markup,
 * generated variables, and the text of generated events. The GridType property decides which path
 * is taken. It is derived from GridSDT, DataProvider and the grid's attribute and variable
 * children. GenerateLoadMethod, GetVariables, GenerateGridConditionsPropertyValue and
 * RequiresPagingVariables all branch on it. Layout is built by GetLayout, which can wrap a
 * fixed-position filter block and the grid in a table; GetGridLayout then injects the summary
 * attributes into the grid element. Names of generated variables, controls and methods come from
 * the class attributes, resolved per node through the GetXNameFromId helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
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
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using System.ComponentModel;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// Each declaration pairs an id with a name template in which {InternalName} is replaced per
	// node. For example, a grid whose InternalName is Orders gets a private LoadCount_Orders
	// variable and a Load event named Orders.Load.
	[VariableDef("LoadCount", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "LoadCount_{InternalName}", true)]
	[VariableDef("LoadRow", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "LoadRow_{InternalName}", true)]
	[VariableDef("ItemSelected", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ItemSelected_{InternalName}", true)]
	[VariableDef("DataProviderSdtItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "DP_SDT_ITEM_{InternalName}", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]
	[ControlDef("Grid", ControlType_Enum.Grid, ControlVisibilityType_Enum.Public, "{InternalName}", false)]
	[ControlDef("GridSummary", ControlType_Enum.Grid, ControlVisibilityType_Enum.Public, "GridSummary_{InternalName}", false)]
	[ControlDef("GridFilter", ControlType_Enum.Grid, ControlVisibilityType_Enum.Public, "GridFilter_{InternalName}", false)]
	[MethodDef("DefaultAction", MethodType_Enum.Standard, MethodVisibilityType_Enum.Private, "'E_GridDefaultAction{InternalName}'", false)]
	[MethodDef("UserDefaultAction", MethodType_Enum.User, MethodVisibilityType_Enum.Default, "'U_GridDefaultAction{InternalName}'", false)]
	[MethodDef("SubLoadRowVars", MethodType_Enum.User, MethodVisibilityType_Enum.Default, "'U_LoadRowVars{InternalName}'", false)]
	[MethodDef("Load", MethodType_Enum.Standard, MethodVisibilityType_Enum.Private, "{InternalName}.Load", false)]
	public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
	{
        // These ids are the first arguments of the ControlDef, MethodDef and VariableDef
        // declarations above, and the code passes them to GetControlNameFromId, GetEventNameFromId
        // and GetVariableNameFromId. Changing an id on only one side breaks that lookup.
        internal const string GridEventName = "Grid";
        internal const string GridSummaryEventName = "GridSummary";
        internal const string GridFilterEventName = "GridFilter";
		internal const string GridDefaultActionEventName = "DefaultAction";
		// Unlike the other ids, this one matches no declaration; it is only used as the name of
		// the user section that UserMethodGeneratorHelper emits in the load code.
		internal const string GridLoadRowVarsEventName = "LoadRowVars";
		internal const string GridDefaultActionSubordinateName = "UserDefaultAction";
		internal const string GridLoadRowVarsSubordinateName = "SubLoadRowVars";

        internal const string GridSDTVarName = "SDTVariable";
        internal const string GridLoadCountVarName = "LoadCount";
        internal const string GridLoadRowVarName = "LoadRow";
        internal const string GridItemSelectedVarName = "ItemSelected";
        internal const string GridDataProviderSdtItemVarName = "DataProviderSdtItem";

		public override string InternalCaption
		{
			get 
			{
				// The node shows its InternalName as its caption, and falls back to the base
				// caption while no internal name is set.
				return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
			}
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Offers exactly one command for this node, which changes the grid layout.
			yield return new CommandChangeGridLayout ();
		}

		#region Grid - General Properties

		// Accepts the two literal choices shown or, through the "*" entry, any other text.
		[DefaultValue("<default>")]
		[NodePropertyDefinitionAttribute(Values = "{<default>;<unlimited>;*}")]
		public string Page
		{
			get { return this.GetPropertyValue<string>("Page"); }
			set { this.SetPropertyValue("Page", value); }
		}

		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue("")]
		[NodePropertyDefinitionAttribute]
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

		#endregion

		#region Grid - Data Source

		[System.ComponentModel.Category("Data Source")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		[System.ComponentModel.Category("Data Source")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Transaction))]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		public KBObjectReference BaseTrn
		{
			get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
			set { SetPropertyValue("BaseTrn", value); }
		}

		#endregion

		#region SDT

		[System.ComponentModel.Category("SDT")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDT))]
		public KBObjectReference GridSDT
		{
			get { return GetPropertyValue<KBObjectReference>("GridSDT"); }
			set { SetPropertyValue("GridSDT", value); }
		}

		[System.ComponentModel.Category("SDT")]
		[NodePropertyDefinition]
		public string LevelGridSDT
		{
			get { return GetPropertyValue<string>("LevelGridSDT"); }
			set { SetPropertyValue("LevelGridSDT", value); }
		}

		#endregion

		#region Summary

		[System.ComponentModel.Category("Grid Summary")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public SummaryLocation_Enum SummaryLocation
		{
			get { return GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }
			set { SetPropertyValue("SummaryLocation", value); }
		}
		#endregion

		#region Event Overrides

		// Hides BaseTrn once a data provider is chosen or when there are no grid attributes, and
		// hides SummaryLocation without an AttributesNode child; every other property stays
		// visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "BaseTrn":
					if (this.DataProvider != null)
						return false;
					return !Jalnora.Common.Collections.Enumerable.IsEmpty<IGridAttributeNode>(this.GridAttributes);
				case "SummaryLocation":
					return GetChildByType<AttributesNode>() != null;
			}

			return true;
		}

		// A filters node set to FixedPosition with at least one child produces a one-column table:
		// the filter layout goes in the first row and the grid in the second. In every other case,
		// including on-demand filters, only the grid layout is returned.
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			FiltersNode filters = GetChildByType<FiltersNode>();

			if ((filters != null) && !Jalnora.Common.Collections.Enumerable.IsEmpty<BaseDesignerNode>(filters.Children) && (filters.VisualizationMode == VisualizationModeEnum.FixedPosition))
			{
				StringBuilder sb = new StringBuilder();

				sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId(GridFilterEventName)));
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
			else
			{
				return this.GetGridLayout(s, layoutRoot);
			}
		}

		// Builds a single high-priority action bar item bound to the ShowFilters control and event
		// of the filters child, using the image from the designer settings. It expects a
		// FiltersNode child to exist.
		internal string GetSearchButtonLayout(XmlNode layoutRoot, LayoutSize s)
		{
			SDPanelDesignerSettings designerSettings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

			FiltersNode filters = GetChildByType<FiltersNode>();

			string actionlayout = SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) + 
					   SDLayoutHelper.Action
					   (
						 filters.GetControlNameFromId("ShowFilters"),
						 filters.GetEventNameFromId("ShowFilters"),
						 0, 0,
						 string.Empty,
						 true,
						 InvisibleModeEnum.CollapseSpace,
						 true,
						 designerSettings.ShowFiltersActionImage,
						 null,
						 ImagePositionEnum.AboveText
					   ) +
					   SDLayoutHelper.EndActionBarItem();

			return actionlayout;
		}

		// The content layout must be well-formed XML containing a grid element, because the
		// summary layout is appended as the last children of the first grid found by "//grid".
		private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
		{
			string gridLayout = this.GetGridContentLayout(s, layoutRoot);

			AttributesNode attrs = this.GetChildByType<AttributesNode>();

			if (attrs != null)
			{
				XmlDocument gridLayoutXml = new XmlDocument();
				gridLayoutXml.InnerXml = gridLayout;

				XmlNode gridContent = gridLayoutXml.SelectSingleNode("//grid");
				string summarylayout = attrs.GetLayout(s, layoutRoot);

				gridContent.InnerXml = gridContent.InnerXml + summarylayout;

				return gridLayoutXml.InnerXml;
			}

			return gridLayout;
		}

		// True for the two grid types without a base table and for data provider grids; the
		// base-table and SDT grid types return false.
		public bool RequiresPagingVariables()
		{
			GridType_Enum gridType = this.GridType;
			if (gridType == GridType_Enum.WithoutBaseTable)
				return true;
			if (gridType == GridType_Enum.WithoutBaseTableForEachInfered)
				return true;
			return gridType == GridType_Enum.DataProviderGrid;
		}

		// Search variables are needed only for fixed-position filters that contain at least one
		// FilterNode; on-demand filters need the search action instead (see RequiresSearchAction).
		public bool RequiresSearchVariables()
		{
			FiltersNode filters = GetChildByType<FiltersNode>();
			if (filters == null)
				return false;
			if (filters.VisualizationMode != VisualizationModeEnum.FixedPosition)
				return false;
			return !Jalnora.Common.Collections.Enumerable.IsEmpty<FilterNode>(filters.GetChildrenByType<FilterNode>());
		}

		public bool RequiresSearchAction()
		{
			FiltersNode filters = GetChildByType<FiltersNode>();
			return filters != null && filters.VisualizationMode == VisualizationModeEnum.OnDemand;
		}

		// Opens the grid data element with the grid control name and the base-table conditions,
		// which may be null for other grid types. It adds one search attribute per FilterNode only
		// when the filters are fixed-position and non-empty, so the search section stays empty
		// otherwise.
		internal void AppendGridData(StringBuilder sb)
		{
			FiltersNode filters = GetChildByType<FiltersNode>();

			sb.Append(SDLayoutHelper.BeginGridData(GetControlNameFromId(GridEventName), GenerateGridConditionsPropertyValue()));
			sb.Append(SDLayoutHelper.BeginGridDataSearch());

			if ((filters != null) && !Jalnora.Common.Collections.Enumerable.IsEmpty<BaseDesignerNode>(filters.Children) && (filters.VisualizationMode == VisualizationModeEnum.FixedPosition))
			{
				foreach (FilterNode filter in filters.GetChildrenByType<FilterNode>())
				{
					// Maps the filter's variable, prefixed with "&", to the filter's name. For
					// example, a filter named Name whose variable resolves to FilterName yields
					// "&FilterName" for Name.
					sb.Append(SDLayoutHelper.GridDataAttribute(string.Format("&{0}", filter.GetVariableNameFromId("FilterVariable")), filter.Name));
				}
			}

			sb.Append(SDLayoutHelper.EndGridDataSearch());
			sb.Append(SDLayoutHelper.EndGridData());
		}

		#endregion

		#region Generate Code

		// Supplies an empty body for the SubLoadRowVars user subroutine that every load variant
		// calls with Do.
		[BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
		public string GenerateLoadRowVarsSubroutine()
		{
			return string.Empty;
		}

		// Picks the load body by GridType. Both base-table types share one generator, and a
		// GridType outside the listed cases yields null.
		[BaseDesignerNodeMethodImplementer("Load")]
		public string GenerateLoadMethod()
		{
			switch (GridType)
			{
				case GridType_Enum.WithBaseTableWithVariables:
				case GridType_Enum.WithBaseTableOnlyAttributes:
					return this.GenerateLoadMethodWithBaseTable();
				case GridType_Enum.WithoutBaseTableForEachInfered:
					return this.GenerateLoadMethodInferredForeach();
				case GridType_Enum.WithoutBaseTable:
					return this.GenerateLoadMethodNoBaseTable();
				case GridType_Enum.SDTGrid:
					return this.GenerateLoadMethodSDTGrid();
				case GridType_Enum.DataProviderGrid:
					return this.GenerateLoadMethodDataProviderGrid();
			}
			return null;
		}

		// Generates a load loop over the data provider's output. The data provider reference must
		// resolve, otherwise an SDPanelDesignerException is thrown before any code is built.
		// LoadCount counts the rows the loop has accepted and drives paging. LoadRow lets the user
		// code reject the current row.
		private string GenerateLoadMethodDataProviderGrid()
		{
			AttributesNode attrs = this.GetChildByType<AttributesNode>();
			SDForm formPart = this.FormDesignerPart.RootElement as SDForm;
			Jalnora.Genexus.Common.Objects.DataProvider dataProviderObject = DataProvider.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider;
			if (dataProviderObject == null)
				throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);

			StringBuilder sb = new StringBuilder();

			sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GridLoadCountVarName)));

			// On the first page (start = 0) a single summary row is loaded first, using the
			// summary item layout, and counted. Every data row then sits one position later in the
			// count.
			if (attrs != null && this.SummaryLocation == SummaryLocation_Enum.Top)
			{
				sb.AppendLine(string.Format("If &{0} = 0", formPart.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId(GridEventName), GetControlNameFromId(GridSummaryEventName)));
				sb.AppendLine("Load");
				sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId(GridLoadCountVarName)));
				sb.AppendLine("EndIf");
			}

			// The arguments come from GenerateParameterOrdering, so every data provider parameter
			// must map to a form variable or a filter.
			sb.AppendLine(string.Format("For &{0} in {1}.Udp({2})", GetVariableNameFromId(GridDataProviderSdtItemVarName), dataProviderObject.Name, this.GenerateParameterOrdering(dataProviderObject)));
			sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId(GridLoadCountVarName)));
			sb.AppendLine(string.Format("&{0} = True", GetVariableNameFromId(GridLoadRowVarName)));

			this.AppendInitializeInGridItemsCode(sb);
			this.AppendSpecificLoadCode(sb);

			// After the per-row initialization and the type-specific code, the user section
			// markers are emitted and SubLoadRowVars is called. The user code can therefore still
			// set LoadRow to False before the row is loaded.
			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper(GridLoadRowVarsEventName);
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			sb.AppendLine(string.Format("Do {0}", this.GetEventNameFromId(GridLoadRowVarsSubordinateName)));

			// If the data provider takes no paging parameters, paging happens here: a row is
			// loaded only when LoadCount is in (start, start + count], or always when count = 0.
			// For example, start = 10 and count = 10 loads accepted rows 11 to 20. A rejected row
			// is uncounted, so it does not use up a slot.
			if (!ParametersHelper.ContainsPagingParameters(dataProviderObject))
			{

				sb.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId(GridLoadRowVarName)));
				sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId(GridLoadCountVarName), formPart.GetVariableNameFromId("start"), formPart.GetVariableNameFromId("count")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
				sb.AppendLine("Else");
				sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId(GridLoadCountVarName)));
				sb.AppendLine("EndIf");
			}
			else
			{
				// If the data provider pages itself through its skip and count parameters, every
				// accepted row is loaded.
				sb.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId(GridLoadRowVarName)));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
			}

			sb.AppendLine("EndFor");

			// When fewer rows than count were counted, a closing summary row is loaded. For
			// example, with count = 10 and 7 counted rows, the summary is added after the seventh.
			if (attrs != null && SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				sb.AppendLine(string.Format("If &{0} < &{1}", GetVariableNameFromId(GridLoadCountVarName), formPart.GetVariableNameFromId("count")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId(GridEventName), GetControlNameFromId(GridSummaryEventName)));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
			}

			return sb.ToString();
		}

		// Each grid variable contributes its own initialization code for the current grid type, in
		// the order GridVariables returns them.
		void AppendInitializeInGridItemsCode(StringBuilder sb)
		{
			GridType_Enum gridType = this.GridType;
			foreach (IGridVariableNode gridVariableNode in GridVariables)
			{
				sb.Append(gridVariableNode.InitializeGridVariable(gridType, this));
			}
		}

		// Builds the argument list for the first signature of the data provider, skipping
		// ReturnValue; the array is sized to leave it out. Parameters named orderby, count and
		// skip map to the form variables for OrderBy, count and start. Any other parameter must
		// match, by its candidate name, the InternalName of a FilterNode, otherwise an exception
		// is raised.
		private string GenerateParameterOrdering(Jalnora.Genexus.Common.Objects.DataProvider dataprovider)
		{
			SDForm formPart = (SDForm)this.FormDesignerPart.RootElement;
			Signature mainSignature= dataprovider.GetSignatures().FirstOrDefault();
			if (mainSignature != null)
			{
				// For example, parameters (skip, count, Name, ReturnValue) with a filter whose
				// InternalName is Name give "&start,&count,&" followed by that filter's load-event
				// variable, using the names the form resolves.
				string[] orderings = new string[mainSignature.ParametersCount - 1];
				int index = 0;

				foreach (Parameter parm in mainSignature.Parameters.Where(p=>p.Name!="ReturnValue"))
				{
					if (parm.Object != null)
					{
						string parameterName=parm.Name;
						if (parameterName == "orderby")
							orderings[index] = "&" + formPart.GetVariableNameFromId("OrderBy");
						else if (parameterName == "count")
							orderings[index] = "&" + formPart.GetVariableNameFromId("count");
						else if (parameterName == "skip")
							orderings[index] = "&" + formPart.GetVariableNameFromId("start");
						else
						{
							FiltersNode filters=this.GetChildByType<FiltersNode>();
							if(filters!=null)
							{
								bool exist = false;
								string parmname = ParametersHelper.CandidateParameterName(parm);
								foreach(FilterNode fn in filters.GetChildrenByType<FilterNode>())
								{
									if (fn.InternalName == parmname)
									{
										orderings[index] = "&" + fn.GetVariableNameForLoadEvent();
										exist = true;
										break;
									}
								}
								if (exist == false)
									throw new SDPanelDesignerException(string.Format(Messages.ParameterValueNotFoundForParameter, parm.Name));
							}
						}
						// The index advances only for parameters whose Object is set.
						index++;
					}
				}
				return string.Join(",", orderings);
			}
			// A data provider without signatures yields an empty argument list.
			return string.Empty;
		}

		// SDT grids generate no loop here: only the type-specific load code, the user section, and
		// the call to SubLoadRowVars.
		private string GenerateLoadMethodSDTGrid()
		{
			StringBuilder sb = new StringBuilder();
			this.AppendSpecificLoadCode(sb);
			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper(GridLoadRowVarsEventName);
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			sb.AppendLine(string.Format("Do {0}", this.GetEventNameFromId(GridLoadRowVarsSubordinateName)));
			return sb.ToString();
		}

		// Without a base table, no loop is generated. A comment block listing the available
		// search, paging and order variables is written into the code, so that the user can write
		// the load code in the user section.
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

			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper(GridLoadRowVarsEventName);
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			sb.AppendLine(string.Format("Do {0}", this.GetEventNameFromId(GridLoadRowVarsSubordinateName)));

			return sb.ToString();
		}

		// Lazily yields, in order, every non-empty filter condition, then each ';'-separated piece
		// of Conditions, then each piece of AdvancedConditions. The split pieces are passed on
		// unchanged, including empty ones. For example, Conditions "A > 1;B < 2" yields two
		// conditions.
		IEnumerable<string> GetGridConditions()
		{
			var filtersNode = GetChildByType<FiltersNode>();
			if ((filtersNode != null) && !Jalnora.Common.Collections.Enumerable.IsEmpty<BaseDesignerNode>(filtersNode.Children))
			{
				foreach (string filterCondition in filtersNode.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data))
				{
					if (!string.IsNullOrEmpty(filterCondition))
						yield return filterCondition;
				}
			}

			if (this.Conditions != null && string.IsNullOrEmpty(this.Conditions.Data) == false)
			{
				foreach (string condition in this.Conditions.Data.Split(';'))
				{
					yield return condition;
				}
			}

			if (this.AdvancedConditions != null && !string.IsNullOrEmpty(this.AdvancedConditions.StrCode))
			{
				foreach (string condition in this.AdvancedConditions.StrCode.Split(';'))
				{
					yield return condition;
				}
			}
		}

		// Generates a For each whose navigation is inferred from the variables loaded from
		// attributes. It uses the same LoadCount and LoadRow bookkeeping and the same first-page
		// summary as the data provider loop.
		private string GenerateLoadMethodInferredForeach()
		{
			SDForm formPart = this.FormDesignerPart.RootElement as SDForm;
			AttributesNode attrs = this.GetChildByType<AttributesNode>();

			StringBuilder sb = new StringBuilder();
			sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId(GridLoadCountVarName)));

			if (attrs != null && this.SummaryLocation == SummaryLocation_Enum.Top)
			{
				sb.AppendLine(string.Format("If &{0} = 0", formPart.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId(GridEventName), GetControlNameFromId(GridSummaryEventName)));
				sb.AppendLine("Load");
				sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId(GridLoadCountVarName)));
				sb.AppendLine("EndIf");
			}

			// With a base transaction, the loop is qualified by its full name; otherwise a bare
			// For each is emitted.
			if (BaseTrn != null)
			{
				sb.AppendLine(string.Format("\r\nFor each {0}", BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model)));
			}
			else
			{
				sb.AppendLine("\r\nFor each");
			}

			// Every condition from GetGridConditions becomes its own "where" line, so filters,
			// Conditions and AdvancedConditions all restrict this loop.
			foreach (string gridCondition in this.GetGridConditions())
			{
				sb.AppendLine(string.Format("where {0}", gridCondition));
			}

			if (DefinedBy != null && !string.IsNullOrEmpty(DefinedBy.Data))
			{
				sb.AppendLine(string.Format("\r\n\t\tdefined by {0}", DefinedBy.Data));
			}

			sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId(GridLoadCountVarName)));
			sb.AppendLine(string.Format("&{0} = True", GetVariableNameFromId(GridLoadRowVarName)));

			this.AppendInitializeInGridItemsCode(sb);
			this.AppendSpecificLoadCode(sb);

			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper(GridLoadRowVarsEventName);
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());

			sb.AppendLine(string.Format("Do {0}", this.GetEventNameFromId(GridLoadRowVarsSubordinateName)));

			// Accepted rows in (start, start + count] are loaded, and all rows are loaded when
			// count = 0. Once LoadCount passes start + count, Exit ends the loop early. For
			// example, start = 0 and count = 20 loads rows 1 to 20 and exits on row 21. Rejected
			// rows are uncounted.
			sb.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId(GridLoadRowVarName)));
			sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId(GridLoadCountVarName), formPart.GetVariableNameFromId("start"), formPart.GetVariableNameFromId("count")));
			sb.AppendLine("Load");
			sb.AppendLine("Else");
			sb.AppendLine(string.Format("If  &{0} > &{1} + &{2}", GetVariableNameFromId(GridLoadCountVarName), formPart.GetVariableNameFromId("start"), formPart.GetVariableNameFromId("count")));
			sb.AppendLine("Exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			sb.AppendLine("Else");
			sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId(GridLoadCountVarName)));
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");

			// The bottom summary is loaded when LoadCount is below start + count, which means the
			// data ran out before the page was full.
			if (attrs != null && SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				sb.AppendLine(string.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId(GridLoadCountVarName), formPart.GetVariableNameFromId("count"), formPart.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId(GridEventName), GetControlNameFromId(GridSummaryEventName)));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
			}

			return sb.ToString();
		}

		// For both base-table grid types the row loading comes from the grid itself, with its
		// conditions set through GenerateGridConditionsPropertyValue. Only the type-specific code,
		// the user section and the SubLoadRowVars call are emitted here.
		private string GenerateLoadMethodWithBaseTable()
		{
			StringBuilder sb = new StringBuilder();

			this.AppendSpecificLoadCode(sb);
			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper(GridLoadRowVarsEventName);
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			sb.AppendLine(string.Format("Do {0}", this.GetEventNameFromId(GridLoadRowVarsSubordinateName)));
			return sb.ToString();
		}

		#region Default Action
		// In this class it returns true unconditionally, so the default action body is always
		// generated and the null branch below is not taken here.
		public bool ShouldGenerateDefaultAction()
		{
			return true;
		}

		[BaseDesignerNodeMethodImplementer("UserDefaultAction")]
		public string GenerateDefaultActionUserMethod()
		{
			return string.Empty;
		}

		// The DefaultAction event body consists of the user section markers plus a call to the
		// UserDefaultAction subroutine, whose own body is empty.
		[BaseDesignerNodeMethodImplementer("DefaultAction")]
		public string GenerateDefaultActionMethod()
		{
			if (ShouldGenerateDefaultAction())
			{
				StringBuilder sb = new StringBuilder();
				UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper(GridDefaultActionEventName);
				sb.AppendLine(helper.GetUserSectionStart());
				sb.AppendLine(helper.GetUserSectionEnd());
				sb.AppendLine(string.Format("Do {0}", this.GetEventNameFromId(GridDefaultActionSubordinateName)));
				return sb.ToString();
			}
			return null;
		}

		#endregion

		// Null means the generated methods get no parameters, and the false below means no
		// parameters entered by the user are kept.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute methodDef)
		{
			return false;
		}
		#endregion

		// The grid type is decided by precedence: GridSDT, then DataProvider, then attribute
		// children (subdivided by whether variables also exist), then variables alone. Variables
		// alone give the inferred For each type only if one of them is based on an attribute and
		// loads from it. A grid with neither attributes nor variables is WithoutBaseTable.
		public GridType_Enum GridType
		{
			get
			{
				if (this.GridSDT != null)
				{
					return GridType_Enum.SDTGrid;
				}
				else if (this.DataProvider != null)
				{
					return GridType_Enum.DataProviderGrid;
				}
				else if (!Jalnora.Common.Collections.Enumerable.IsEmpty<IGridAttributeNode>(this.GridAttributes))
				{
					if (!Jalnora.Common.Collections.Enumerable.IsEmpty<IGridVariableNode>(this.GridVariables))
					{
						return GridType_Enum.WithBaseTableWithVariables;
					}
					return GridType_Enum.WithBaseTableOnlyAttributes;
				}
				else if (!Jalnora.Common.Collections.Enumerable.IsEmpty<IGridVariableNode>(this.GridVariables))
				{
					if (this.GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.Attribute && varNode.LoadFromAttribute))
					{
						return GridType_Enum.WithoutBaseTableForEachInfered;
					}
					return GridType_Enum.WithoutBaseTable;
				}

				return GridType_Enum.WithoutBaseTable;
			}
		}

		#region Gets the generated Grid conditions

		// Returns null for every type except the two base-table types. Otherwise each non-empty
		// filter condition is written on its own line ending in ';', followed by Conditions as
		// entered. AdvancedConditions is not included.
		public string GenerateGridConditionsPropertyValue()
		{
			StringBuilder sb = null;
			if (GridType == GridType_Enum.WithBaseTableOnlyAttributes || GridType == GridType_Enum.WithBaseTableWithVariables)
			{
				sb = new StringBuilder();
				var filtersNode = GetChildByType<FiltersNode> ();
				if ((filtersNode != null) && (filtersNode.GetChildrenByType<FilterNode> ().Count () > 0)) {
					foreach (var filter in filtersNode.GetChildrenByType<FilterNode> ()) {
						if (!String.IsNullOrEmpty (filter.Condition.Data))
							sb.AppendLine (filter.Condition.Data + ";");
					}
				}
				if (this.Conditions != null && !String.IsNullOrEmpty(this.Conditions.Data))
				{
					sb.AppendLine(this.Conditions.Data);
				}
			}
			else
            {
                return null;
            }

			return sb.ToString();
		}

		#endregion

		// Yields variables lazily in a fixed order. First comes the data provider item variable,
		// then LoadCount (integer) and LoadRow (boolean) for the two types that generate paging
		// loops. After those come the grid's own SDT variable and the ItemSelected flag, each only
		// when it applies.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			GridType_Enum gridType = this.GridType;
			Variable variable;

			if (gridType == GridType_Enum.DataProviderGrid)
			{
				KBModel model = this.FormDesignerPart.Model;
				Jalnora.Genexus.Common.Objects.DataProvider dataProviderObject = (Jalnora.Genexus.Common.Objects.DataProvider)DataProvider.GetKBObject(model);
				SDT outputSDT = dataProviderObject.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
				bool collection = dataProviderObject.GetPropertyValue<bool>("OutputCollection");

				variable = new Variable(varsPart);

				// A provider whose output is a collection gets a variable of the whole output SDT.
				// Otherwise the variable is typed on the root level's collection item.
				if (collection)
				{
					Jalnora.SELDAZO.Common.VariableGenerationHelper.DefineVariableOnSDT(variable, outputSDT);
				}
				else
				{
					var itemName = ((SDTLevel)outputSDT.SDTStructure.Root).CollectionItemName;
					Jalnora.SELDAZO.Common.VariableGenerationHelper.DefineVariableOnSDTLevel(variable, outputSDT, itemName);
				}

				yield return new FormVariable(variable, GridDataProviderSdtItemVarName);
			}

			if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.INT;

				yield return new FormVariable(variable, GridLoadCountVarName);

				variable = new Variable(varsPart);
				variable.Type = eDBType.BOOLEAN;

				yield return new FormVariable(variable, GridLoadRowVarName);
			}

			if (this.GridDefinesSDT())
			{
				var gridSDTObject = this.GridSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
				variable = new Variable(varsPart);
				Jalnora.SELDAZO.Common.VariableGenerationHelper.DefineVariableOnSDT(variable, gridSDTObject);
				yield return new FormVariable(variable, GridSDTVarName);
			}

			if (this.ContainsSelectionVariableInLayout())
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(variable, GridItemSelectedVarName);
			}
		}

		// True only for an SDT grid with no LevelGridSDT. A grid that points at a level uses an
		// SDT defined by another node instead.
		internal bool GridDefinesSDT()
		{
			if (this.GridType!=GridType_Enum.SDTGrid)
				return false;
			if (string.IsNullOrEmpty(this.LevelGridSDT))
				return true;
			return false;
		}

		internal string GridSDTVariableName()
		{
			return GetVariableNameFromId(GridSDTVarName);
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			bool dataIsOk = true;
			if (this.GridType == GridType_Enum.DataProviderGrid)
			{
				dataIsOk = this.ValidateDataProviderGrid(output);
			}

			return dataIsOk;
		}

        // Prefixes the main SDT variable with "&" and appends the level when one is set. For
        // example, main variable Orders_SDT with level Items gives "&Orders_SDT.Items".
        internal string GetSDTCollection()
        {
            string result = "&" + this.GetMainSDT();
            if(string.IsNullOrEmpty(this.LevelGridSDT)==false)
            {
                result = result+ "." + this.LevelGridSDT;
            }
            return result;
        }

        // Resolves recursively: a grid that defines its own SDT returns its variable. Otherwise
        // the defining node is asked, either another grid or an AttributesNode level. Any other
        // definer raises an exception naming this grid.
        internal string GetMainSDT()
        {
            if (this.GridDefinesSDT())
            {
                return this.GridSDTVariableName();
            }
            BaseDesignerNode node = SDTHandlingHelper.GetSDTDefinerNode(this);
            if (node is BaseGridNode)
            {
                return ((BaseGridNode)node).GetMainSDT();
            }
            else if (node is AttributesNode)
            {
                return ((AttributesNode)node).GetLevelSDT();
            }
            else
            {
                throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.Name));
            }
        }


		// Checks every variable marked LoadFromDataProvider against the leaf members of the
		// provider's output SDT. All mismatches are reported before it returns, so a single run
		// lists every bad variable.
		private bool ValidateDataProviderGrid(OutputMessages output)
		{
			bool dataIsOk = true;

			List<string> sdtMembers = this.GetValidNamesFromDataProvider();

			foreach (IGridVariableNode gridVariable in this.GridVariables)
			{
				if (gridVariable.LoadFromDataProvider)
				{
					// The match uses List.Contains with its default case-sensitive string
					// comparison, so the variable's InternalName must equal the member name
					// exactly.
					if (!sdtMembers.Contains(gridVariable.InternalName))
					{
						output.Add(new OutputError(string.Format(Messages.VariableDoesNotMatchSDTMember, gridVariable.InternalName, this.DataProvider.GetFullQualifiedName(this.FormDesignerPart.Model))));
						dataIsOk = false;
					}
				}
			}

			return dataIsOk;
		}

		// Only leaf items directly under the root of the output structure count as valid names.
		// Members of nested levels are not collected.
		private List<string> GetValidNamesFromDataProvider()
		{
			List<string> validNames = new List<string>();
			KBModel model = FormDesignerPart.Model;

			Jalnora.Genexus.Common.Objects.SDT structure = this.DataProvider.GetKBObject(model).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as Jalnora.Genexus.Common.Objects.SDT;

			foreach (SDTItem sdtItem in structure.SDTStructure.Root.GetItems<SDTItem>().Where(i => i.IsLeafItem))
			{
				validNames.Add(sdtItem.Name);
			}

			return validNames;
		}
		
		#region Help
		public override int GetHelpPageId()
		{
            return 20912;
		}
		#endregion		
	}
}
