/*
 * Builds a designer grid node and, from its settings, produces the grid's layout XML, its helper
 * variables, the source text of its Load and default action events, and its validation messages.
 * The GridType property picks one mode from the settings: an SDT, a DataProvider, grid attributes
 * or grid variables. GenerateLoadMethod, GetVariables, RequiresPagingVariables,
 * GenerateGridConditionsPropertyValue and InternalValidateData all branch on that mode. Child
 * nodes (FiltersNode, AttributesNode, OrdersNode) are looked up again on every call, so adding or
 * removing a child changes the output at once. The generated text takes the grid's own names from
 * GetVariableNameFromId, GetControlNameFromId and GetEventNameFromId, and takes the shared start,
 * count and OrderBy variables from the SDForm root element.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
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
using Artech.Architecture.Common.Objects;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// NodeDefinition of GridNode.
	/// </summary>
	[ControlDef("Grid", ControlType_Enum.Grid, ControlVisibilityType_Enum.Auxiliary, "{InternalName}", false)]
	[ControlDef("GridFilter", ControlType_Enum.Grid, ControlVisibilityType_Enum.Auxiliary, "GridFilter_{InternalName}", false)]
	[ControlDef("GridSummary", ControlType_Enum.Grid, ControlVisibilityType_Enum.Auxiliary, "GridSummary_{InternalName}", false)]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Auxiliary, "DP_SDT_ITEM_{InternalName}", true)]
	[VariableDef("ItemSelected", VariableVisibilityType_Enum.Auxiliary, "ItemSelected_{InternalName}", true)]
	[VariableDef("LoadRow", VariableVisibilityType_Enum.Auxiliary, "LoadRow_{InternalName}", true)]
	[VariableDef("LoadCount", VariableVisibilityType_Enum.Auxiliary, "LoadCount_{InternalName}", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Auxiliary, "{InternalName}_SDT", true)]
	[MethodDef("SubLoadRowVars", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_LoadRowVars{InternalName}'")]
	[MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.Designer, "{InternalName}.Load")]
	[MethodDef("DefaultAction", MethodType_Enum.Event, MethodVisibilityType_Enum.Designer, "'E_GridDefaultAction{InternalName}'")]
	[MethodDef("UserDefaultAction", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'U_GridDefaultAction{InternalName}'")]
	public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
	{
		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption while the node has no internal name, so an
				// unnamed grid still shows a label.
				return (string.IsNullOrEmpty(InternalName)) ? base.InternalCaption : InternalName;
			}
		}

		// The change-layout command is the only command this node offers.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandChangeGridLayout();
		}

		#region Page Property:Page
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
				this.SetPropertyValue("Page", value);
			}
		}
		#endregion

		#region Conditions Property:Conditions
		[NodePropertyDefinition]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("")]
		public ConditionType Conditions
		{
			get
			{
				return GetPropertyValue<ConditionType>("Conditions");
			}
			set
			{
				this.SetPropertyValue("Conditions", value);
			}
		}
		#endregion

		#region AdvancedConditions Property:AdvancedConditions
		[NodePropertyDefinition]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("")]
		public Code AdvancedConditions
		{
			get
			{
				return GetPropertyValue<Code>("AdvancedConditions");
			}
			set
			{
				this.SetPropertyValue("AdvancedConditions", value);
			}
		}
		#endregion

		#region DefinedBy Property: DefinedBy
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public ParseAttributesList DefinedBy
		{
			get
			{
				return GetPropertyValue<ParseAttributesList>("DefinedBy");
			}
			set
			{
				this.SetPropertyValue("DefinedBy", value);
			}
		}
		#endregion

		#region DataProvider Property: DataProvider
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
				this.SetPropertyValue("DataProvider", value);
			}
		}
		#endregion

		#region BaseTrn Property: BaseTrn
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
				this.SetPropertyValue("BaseTrn", value);
			}
		}
		#endregion

		#region SDT Property:SDT
		[NodePropertyDefinition]
		[Category("SDT")]
		[KBObjectReferenceSettings(typeof(SDT))]
		public KBObjectReference GridSDT
		{
			get
			{
				return this.GetPropertyValue<KBObjectReference>("GridSDT");
			}
			set
			{
				this.SetPropertyValue("GridSDT", value);
			}
		}
		#endregion

		public SDT BasedOnSdtObject
		{
			get
			{ 
				// The result is null when no SDT reference is set or when the reference does not
				// resolve to an SDT in the model.
				return GridSDT?.GetKBObject(FormDesignerPart.Model) as SDT; 
			}
		}

		#region LevelGridSDT Property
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
				this.SetPropertyValue("LevelGridSDT", value);
			}
		}
		#endregion

		#region SummaryLocation Property
		[NodePropertyDefinition]
		[Category("Grid Summary")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public SummaryLocation_Enum SummaryLocation
		{
			get
			{
				return GetPropertyValue<SummaryLocation_Enum>("SummaryLocation");
			}
			set
			{
				this.SetPropertyValue("SummaryLocation", value);
			}
		}
		#endregion

		#region Interface Implementations
		// Hides properties that the generators would ignore in the current configuration. Any
		// other property name stays visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// The base transaction is only offered when no DataProvider is set and the grid has
			// attributes. With a DataProvider set, GridType becomes DataProviderGrid and the base
			// transaction has no effect.
			if (propertyName == "BaseTrn")
				return DataProvider == null && !GridAttributes.IsEmpty();
			// The summary location only matters when an AttributesNode child exists, because both
			// the inferred for-each and the DataProvider load code emit the summary only in that
			// case.
			if (propertyName == "SummaryLocation")
				return this.GetChildByType<AttributesNode>() != null;
			return true;
		}

		// When filters are shown in a fixed position, wraps the filters and the grid in a
		// one-column table with the filters in the first row and the grid in the second. Otherwise
		// it returns the grid layout alone.
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			FiltersNode filtersChild = this.GetChildByType<FiltersNode>();

			// An empty FiltersNode, or one in another visualization mode, adds no table.
			if (filtersChild != null && !filtersChild.Children.IsEmpty() && filtersChild.VisualizationMode == VisualizationModeEnum.FixedPosition)
			{
				StringBuilder layOut = new StringBuilder();
				layOut.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridFilter")));
				layOut.Append(SDLayoutHelper.BeginTableRow());
				layOut.Append(SDLayoutHelper.BeginTableCell());
				layOut.Append(filtersChild.GetLayout(s, layoutRoot));
				layOut.Append(SDLayoutHelper.EndTableCell());
				layOut.Append(SDLayoutHelper.EndTableRow());
				layOut.Append(SDLayoutHelper.BeginTableRow());
				layOut.Append(SDLayoutHelper.BeginTableCell());
				layOut.Append(GetGridLayout(s, layoutRoot));
				layOut.Append(SDLayoutHelper.EndTableCell());
				layOut.Append(SDLayoutHelper.EndTableRow());
				layOut.Append(SDLayoutHelper.EndTable());
				return layOut.ToString();
			}
			return GetGridLayout(s, layoutRoot);
		}

		// Requires a FiltersNode child: the action control and event names are taken from it, with
		// no null check.
		internal string GetSearchButtonLayout(XmlNode layoutRoot, LayoutSize s)
		{
			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			FiltersNode filtersChild = this.GetChildByType<FiltersNode>();

			// Emits a single high-priority action bar item that fires the filters' ShowFilters
			// event. The item is visible, enabled, collapses its space when hidden, and its width
			// and height are zero.
			return SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) +
					SDLayoutHelper.Action(
						actionControlName: filtersChild.GetControlNameFromId("ShowFilters"),
						actionEventName: filtersChild.GetEventNameFromId("ShowFilters"),
						width: 0,
						height: 0,
						image: string.Empty,
						visible: true,
						invisibleMode: InvisibleModeEnum.CollapseSpace,
						enabled: true,
						tooltip: settings.ShowFiltersActionImage,
						imageName: null,
						imagePosition: ImagePositionEnum.AboveText,
						cssClass: null) +
					SDLayoutHelper.EndActionBarItem();
		}

		// Injects the attributes node's layout into the grid element of the grid content layout,
		// so the attribute controls are placed inside the grid.
		private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
		{
			var gridLayout = GetGridContentLayout(s, layoutRoot);
			var attributesNode = this.GetChildByType<AttributesNode>();
			if (attributesNode != null)
			{
				XmlDocument gridLayoutXmlDocument = new XmlDocument();
				// Parsing assumes the content layout is a well-formed XML document with a single
				// root that contains a grid element.
				gridLayoutXmlDocument.InnerXml = gridLayout;

				// Takes the first grid element at any depth. The attributes layout is appended
				// after that element's existing children.
				XmlNode gridNode = gridLayoutXmlDocument.SelectSingleNode($"//grid");
				string afterContent = attributesNode.GetLayout(s, layoutRoot);
                gridNode.InnerXml = gridNode.InnerXml + afterContent;
				gridLayout = gridLayoutXmlDocument.InnerXml;
			}
			return gridLayout;
		}

		// The Load code ends with a Do call to this subroutine. The body generated here is empty.
		[BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
		public string GenerateLoadRowVarsSubroutine()
		{
			return string.Empty;
		}

		[BaseDesignerNodeMethodImplementer("Load")]
		public string GenerateLoadMethod()
		{
			// Precedence follows GridType, so a grid that has both an SDT and a DataProvider takes
			// the SDT branch. Any enum value not listed here gives null.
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

		// Builds a Load event that loops over the DataProvider output item by item, counts rows in
		// LoadCount, and loads only the rows of the current page, with an optional summary row
		// before or after them.
		private string GenerateLoadMethodDataProviderGrid()
		{
			AttributesNode attributesChild = this.GetChildByType<AttributesNode>();

			SDForm form = FormDesignerPart.RootElement as SDForm;
			// GenerateLoadMethod only reaches this method when GridType is DataProviderGrid, which
			// needs a DataProvider reference. The exception covers a reference that does not
			// resolve to a DataProvider.
			DataProvider dataprovider = DataProvider.GetKBObject(FormDesignerPart.Model) as DataProvider;

			if (dataprovider == null)
			{
				throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);
			}

			// LoadCount is reset first so that the summary row and each DataProvider item are
			// counted from zero on every Load.
			StringBuilder loadCode = new StringBuilder();

			//Count: &LoadCount = 0
			loadCode.AppendLine($"&{GetVariableNameFromId("LoadCount")} = 0");

			//Attribute node may be null if the grid SDT and DataProvider output SDT are the same. In that case, AttributesNode is not generated.
			if (attributesChild != null && SummaryLocation == SummaryLocation_Enum.Top)
			{
				//Gets summary before the rows
				//If &start = 0 Then
				loadCode.AppendLine($"If &{form.GetVariableNameFromId("start")} = 0");

				//{InternalName}.ItemLayout = "GridSummary_{InternalName}"
				loadCode.AppendLine($"{GetControlNameFromId("Grid")}.ItemLayout = \"{GetControlNameFromId("GridSummary")}\"");

				//load;
				loadCode.AppendLine("Load");

				//&LoadCount += 1;
				loadCode.AppendLine($"&{GetVariableNameFromId("LoadCount")} += 1");


				//End If
				loadCode.AppendLine("EndIf");
			}

			//Gets data from DataProvider:
			//For &DP_SDT_ITEM_Grid1 in DataProvider.Udp(parameters):
			loadCode.AppendLine($"For &{GetVariableNameFromId("DataProviderSdtItem")} in {dataprovider.Name}.Udp({GenerateParameterOrdering(dataprovider)})");

			//&LoadCount += 1;
			loadCode.AppendLine($"&{GetVariableNameFromId("LoadCount")} += 1");

			//if only grid:	&LoadRow_{InternalName} = True
			loadCode.AppendLine($"&{GetVariableNameFromId("LoadRow")} = True");

			//Append Initialize in Grid Variables
			AppendInitializeInGridItemsCode(loadCode);

			//Append custom code before automatic load code (if selected)
			AppendSpecificLoadCode(loadCode);

			//<userSection>LoadRowVars{InternalName}
			//Append LoadRowVars user section that can be preserved by developer.
			UserMethodGeneratorHelper userHelper = new UserMethodGeneratorHelper("LoadRowVars");
			// A user section start is written immediately followed by its end, so the section is
			// generated empty.
			loadCode.AppendLine(userHelper.GetUserSectionStart());
			loadCode.AppendLine(userHelper.GetUserSectionEnd());

			//Do U_LoadRowVars{InternalName}
			loadCode.AppendLine($"Do {GetEventNameFromId("SubLoadRowVars")}");

			// When the DataProvider takes paging parameters, it already returns only the requested
			// page, and every item is loaded with no window check. Otherwise every item is fetched
			// and filtered here. For example, with start = 10 and count = 5, only the items with
			// LoadCount 11 to 15 are loaded, and count = 0 loads them all. An item whose LoadRow
			// was set to False has its count taken back, so it does not use up a page slot.
			if (!ParametersHelper.ContainsPagingParameters(dataprovider))
			{
				//If &LoadRow_{InternalName} = True:
				loadCode.AppendLine($"If &{GetVariableNameFromId("LoadRow")} = True");

				//if &LoadCount > &start and &LoadCount <= &start + &count or &count = 0:
				loadCode.AppendLine($"If (&{GetVariableNameFromId("LoadCount")} > &{form.GetVariableNameFromId("start")} and &{GetVariableNameFromId("LoadCount")} <= &{form.GetVariableNameFromId("start")} + &{form.GetVariableNameFromId("count")}) or &{form.GetVariableNameFromId("count")} = 0");

				//load;
				loadCode.AppendLine("Load");

				//EndIf
				loadCode.AppendLine("EndIf");

				//Else:
				loadCode.AppendLine("Else");

				//&LoadCount -= 1;
				loadCode.AppendLine($"&{GetVariableNameFromId("LoadCount")} -= 1");

				//EndIf
				loadCode.AppendLine("EndIf");
			}
			else
			{
				//load;
				loadCode.AppendLine("Load");
			}

			//EndFor
			loadCode.AppendLine("EndFor");

			// The bottom summary is loaded only when the page was not filled. For example, with
			// paging inside the DataProvider and count = 5, if 3 items come back then 3 < 5 and
			// the summary row is added. Without paging, start is added to count to give the end of
			// the window.
			if (attributesChild != null && SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				//Gets summary after the rows
				//If &LoadCount < &count (+ &start when paging is applied here) Then
				loadCode.AppendLine($"If &{GetVariableNameFromId("LoadCount")} < &{form.GetVariableNameFromId("count")}" + (ParametersHelper.ContainsPagingParameters(dataprovider) ? string.Empty : $" + &{form.GetVariableNameFromId("start")}"));
				// The summary row swaps the grid's item layout to the GridSummary control before
				// calling Load.
				loadCode.AppendLine($"{GetControlNameFromId("Grid")}.ItemLayout = \"{GetControlNameFromId("GridSummary")}\"");
				loadCode.AppendLine("Load");
				loadCode.AppendLine("EndIf");
			}

			return loadCode.ToString();
		}

		// Each grid variable writes its own initialization text for the current grid type. The
		// text is appended as is, with no line break added between variables.
		private void AppendInitializeInGridItemsCode(StringBuilder sb)
		{
			var gridType = this.GridType;

			//Set variables defined on SDT
			foreach (IGridVariableNode node in GridVariables)
			{
				sb.Append(node.InitializeGridVariable(gridType, this));
			}
		}

		/// <summary>
		/// Builds the arguments of the data provider call, passing the parameters in order
		/// according to the type of the parameter (order, paging or filter),
		/// returning a string formatted args[0], args[1] etc
		/// </summary>
		/// <param name="dataprovider"></param>
		/// <returns></returns>
		private string GenerateParameterOrdering(DataProvider dataprovider)
		{
			// Maps each DataProvider parameter to the variable passed for it. For example, the
			// parameters OrderBy, Skip, Count and a filter parameter produce "&<OrderBy
			// var>,&<start var>,&<count var>,&<filter var>", using the form's names for these
			// variables.
			SDForm form = (SDForm)FormDesignerPart.RootElement;
			// Only the first signature is used. With no signature, the call is generated with an
			// empty argument list.
			Signature signature = dataprovider.GetSignatures().FirstOrDefault();
			if (signature == null)
				return string.Empty;

			// The array has one slot per parameter except ReturnValue. The parameters matched
			// below are written in signature order.
			string[] ordering = new string[signature.ParametersCount - 1];
			int arg = 0;
			foreach (Parameter parameter in signature.Parameters.Where(p => p.Name != "ReturnValue"))
			{
				// arg advances only for parameters that have an Object. The slots left over at the
				// end are null, and string.Join writes a null slot as an empty element.
				if (parameter.Object != null)
				{
					// Lowercasing makes the names orderby, count and skip match regardless of
					// case.
					string parm = parameter.Name.ToLowerInvariant();
					if (parm == "orderby")
					{
						ordering[arg] = "&" + form.GetVariableNameFromId("OrderBy");
					}
					else if (parm == "count")
					{
						ordering[arg] = "&" + form.GetVariableNameFromId("count");
					}
					else if (parm == "skip")
					{
						ordering[arg] = "&" + form.GetVariableNameFromId("start");
					}
					else
					{
						// Any other parameter is treated as a filter value. It must match the
						// internal name of a FilterNode child, taken from the parameter's
						// candidate name.
						FiltersNode filtersNode = GetChildByType<FiltersNode>();

						if (filtersNode != null)
						{
							bool found = false;
							var variableName = ParametersHelper.CandidateParameterName(parameter);

							foreach (FilterNode filter in filtersNode.GetChildrenByType<FilterNode>())
							{
								if (filter.InternalName == variableName)
								{
									ordering[arg] = "&" + filter.GetVariableNameForLoadEvent();
									found = true;
									break;
								}
							}

							// When a FiltersNode exists but no filter matches the parameter,
							// generation stops with an error naming that parameter. When there is
							// no FiltersNode, the slot is left unset and no error is raised.
							if (!found)
							{
								throw new SDPanelDesignerException(string.Format(Messages.ParameterValueNotFoundForParameter, parameter.Name));
							}
						}
					}
					arg++;
				}
			}

			return string.Join(",", ordering);
		}

		// SDT grids get no loop or paging code: only the optional specific load code, the empty
		// user section and the Do call to the row variables subroutine.
		private string GenerateLoadMethodSDTGrid()
		{
			StringBuilder loadCode = new StringBuilder();

			//Append custom code before automatic load code (if selected)
			AppendSpecificLoadCode(loadCode);

			//<userSection>LoadRowVars{InternalName}
			UserMethodGeneratorHelper userHelper = new UserMethodGeneratorHelper("LoadRowVars");
			loadCode.AppendLine(userHelper.GetUserSectionStart());
			loadCode.AppendLine(userHelper.GetUserSectionEnd());

			//Do U_LoadRowVars{InternalName}
			loadCode.AppendLine($"Do {GetEventNameFromId("SubLoadRowVars")}");

			return loadCode.ToString();
		}

		// Grids without a base table get a comment block that describes the search, paging and
		// order variables, plus the empty user section. No loading loop is generated, so the
		// developer supplies the loading code.
		private string GenerateLoadMethodNoBaseTable()
		{
			StringBuilder loadCode = new StringBuilder();
			loadCode.AppendLine("/* Usage tips:");
			loadCode.AppendLine("&SearchText: Contains the text placed in the search field");
			loadCode.AppendLine("&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields are used");
			loadCode.AppendLine("&start: Contains the index of the first record that should be loaded");
			loadCode.AppendLine("&count: Contains the amount of records that should be loaded");
			loadCode.AppendLine("&OrderedBy: Contains the order in which the records should be loaded");
			loadCode.AppendLine("*/");

			//<userSection>LoadRowVars{InternalName}
			UserMethodGeneratorHelper userHelper = new UserMethodGeneratorHelper("LoadRowVars");
			loadCode.AppendLine(userHelper.GetUserSectionStart());
			loadCode.AppendLine(userHelper.GetUserSectionEnd());

			//Do U_LoadRowVars{InternalName}
			loadCode.AppendLine($"Do {GetEventNameFromId("SubLoadRowVars")}");
			return loadCode.ToString();
		}

		// Collects the where clauses of the inferred for-each from three sources, in this order:
		// the filter conditions, the Conditions property, and the advanced conditions.
		private IEnumerable<string> GetGridConditions()
		{
			//If has filters: one condition per filter
			FiltersNode filtersChild = this.GetChildByType<FiltersNode>();
			// Filters whose condition is empty are skipped, so they produce no blank where line.
			if (filtersChild != null && !filtersChild.Children.IsEmpty())
			{
				// Each filter with a non-empty condition contributes it, as the WithBaseTable
				// property value below also does.
				foreach (var condition in filtersChild.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data).Where(c => !string.IsNullOrEmpty(c)))
					yield return condition;
			}

			if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data))
			{
				// The text is split on semicolons and each piece is yielded as is. For example, "A
				// > 1;B < 2" gives two where lines. The pieces are not trimmed.
				var conditions = this.Conditions.Data.Split(';');
				foreach (var condition in conditions)
					yield return condition;
			}

			if (this.AdvancedConditions != null && !string.IsNullOrEmpty(this.AdvancedConditions.StrCode))
			{
				// Advanced conditions are split on semicolons in the same way as Conditions.
				var advancedConditions = this.AdvancedConditions.StrCode.Split(';');
				foreach (var condition in advancedConditions)
					yield return condition;
			}
		}

		/// <summary>
		/// Generates a for each over the base transaction with the grid conditions, loading the rows
		/// of the current page and the grid summary, if any.
		/// </summary>
		/// <returns></returns>
		private string GenerateLoadMethodInferredForeach()
		{
			// Builds a Load event around an inferred for-each over the base transaction, with the
			// grid conditions as where clauses. Rows are counted and loaded only inside the page
			// window.
			SDForm form = FormDesignerPart.RootElement as SDForm;
			AttributesNode attrNode = this.GetChildByType<AttributesNode>();
			StringBuilder loadCode = new StringBuilder();

			//&LoadCount = 0
			loadCode.AppendLine($"&{GetVariableNameFromId("LoadCount")} = 0");

			// The top summary is loaded only on the first page (start = 0), and it takes a count
			// slot.
			if (attrNode != null && SummaryLocation == SummaryLocation_Enum.Top)
			{
				//Gets summary before the rows
				//If &start = 0 Then
				loadCode.AppendLine($"If &{form.GetVariableNameFromId("start")} = 0");
				loadCode.AppendLine($"{GetControlNameFromId("Grid")}.ItemLayout = \"{GetControlNameFromId("GridSummary")}\"");
				loadCode.AppendLine("Load");
				loadCode.AppendLine($"&{GetVariableNameFromId("LoadCount")} += 1");
				loadCode.AppendLine("EndIf");
			}

			//for each 'transactionName'
			if (this.BaseTrn != null)
				loadCode.AppendLine($"\r\nFor each {this.BaseTrn.GetFullQualifiedName(FormDesignerPart.Model)}");
			else
				loadCode.AppendLine("\r\nFor each");

			//where condition
			foreach (var condition in this.GetGridConditions())
				loadCode.AppendLine($"where {condition}");

			// The defined by clause is written on its own line, ahead of the next generated
			// statement.
			if (this.DefinedBy != null && !string.IsNullOrEmpty(this.DefinedBy.Data))
				loadCode.AppendLine($"\r\n\t\tdefined by {this.DefinedBy.Data}");

			//&LoadCount += 1;
			loadCode.AppendLine($"&{GetVariableNameFromId("LoadCount")} += 1");

			//&LoadRow_{InternalName} = True
			loadCode.AppendLine($"&{GetVariableNameFromId("LoadRow")} = True");

			//Append Initialize in Grid Variables
			AppendInitializeInGridItemsCode(loadCode);

			//Append custom code before automatic load code (if selected)
			AppendSpecificLoadCode(loadCode);

			//<userSection>LoadRowVars{InternalName}
			UserMethodGeneratorHelper userHelper = new UserMethodGeneratorHelper("LoadRowVars");
			loadCode.AppendLine(userHelper.GetUserSectionStart());
			loadCode.AppendLine(userHelper.GetUserSectionEnd());

			//Do U_LoadRowVars{InternalName}
			loadCode.AppendLine($"Do {GetEventNameFromId("SubLoadRowVars")}");

			//If &LoadRow_{InternalName} = True:
			loadCode.AppendLine($"If &{GetVariableNameFromId("LoadRow")} = True");
			// Same page window as the DataProvider grid. For example, start = 10 and count = 5
			// loads the rows with LoadCount 11 to 15, and count = 0 loads every row.
			loadCode.AppendLine($"If (&{GetVariableNameFromId("LoadCount")} > &{form.GetVariableNameFromId("start")} and &{GetVariableNameFromId("LoadCount")} <= &{form.GetVariableNameFromId("start")} + &{form.GetVariableNameFromId("count")}) or &{form.GetVariableNameFromId("count")} = 0");
			loadCode.AppendLine("Load");
			loadCode.AppendLine("Else");

			//Stops when the page is complete
			loadCode.AppendLine($"If  &{GetVariableNameFromId("LoadCount")} > &{form.GetVariableNameFromId("start")} + &{form.GetVariableNameFromId("count")}");
			// Leaves the for-each once the count passes the end of the page, so rows beyond the
			// page are not read. For example, with start = 10 and count = 5, the loop exits at
			// LoadCount 16.
			loadCode.AppendLine("Exit");
			loadCode.AppendLine("EndIf");
			loadCode.AppendLine("EndIf");
			loadCode.AppendLine("Else");
			// A row rejected through LoadRow is not counted against the page.
			loadCode.AppendLine($"&{GetVariableNameFromId("LoadCount")} -= 1");
			loadCode.AppendLine("EndIf");
			loadCode.AppendLine("EndFor");

			// The bottom summary is added only when fewer rows than start + count were counted.
			// For example, with start = 10 and count = 5: if 12 rows matched, then 12 < 15 and the
			// summary is loaded. If the page filled, the count reaches 15 or the loop exits at 16,
			// so there is no summary.
			if (attrNode != null && SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				//Gets summary after the rows
				loadCode.AppendLine($"If &{GetVariableNameFromId("LoadCount")} < &{form.GetVariableNameFromId("count")} + &{form.GetVariableNameFromId("start")}");
				loadCode.AppendLine($"{GetControlNameFromId("Grid")}.ItemLayout = \"{GetControlNameFromId("GridSummary")}\"");
				loadCode.AppendLine("Load");
				loadCode.AppendLine("EndIf");
			}

			return loadCode.ToString();
		}

		// Grids with a base table get the same minimal body as SDT grids, with no loop or counting
		// code.
		private string GenerateLoadMethodWithBaseTable()
		{
			StringBuilder loadCode = new StringBuilder();

			//Append custom code before automatic load code (if selected)
			AppendSpecificLoadCode(loadCode);

			//<userSection>LoadRowVars{InternalName}
			UserMethodGeneratorHelper userHelper = new UserMethodGeneratorHelper("LoadRowVars");
			loadCode.AppendLine(userHelper.GetUserSectionStart());
			loadCode.AppendLine(userHelper.GetUserSectionEnd());

			//Do U_LoadRowVars{InternalName}
			loadCode.AppendLine($"Do {GetEventNameFromId("SubLoadRowVars")}");

			return loadCode.ToString();
		}
		#endregion


		#region IMethodsGenerator Members
		// Returns true here, so GenerateDefaultActionMethod always produces a body for this class.
		public bool ShouldGenerateDefaultAction()
		{
			return true;
		}

		[BaseDesignerNodeMethodImplementer("UserDefaultAction")]
		public string GenerateDefaultActionUserMethod()
		{
			return string.Empty;
		}

		// The default action body is an empty user section followed by a Do call to the user
		// default action method.
		[BaseDesignerNodeMethodImplementer("DefaultAction")]
		public string GenerateDefaultActionMethod()
		{
			if (ShouldGenerateDefaultAction())
			{
				StringBuilder actionCode = new StringBuilder();

				//<userSection>DefaultActionXXXXX
				UserMethodGeneratorHelper userHelper = new UserMethodGeneratorHelper("DefaultAction");
				actionCode.AppendLine(userHelper.GetUserSectionStart());
				actionCode.AppendLine(userHelper.GetUserSectionEnd());

				//Do U_GridDefaultAction{InternalName}
				actionCode.AppendLine($"Do {GetEventNameFromId("UserDefaultAction")}");
				return actionCode.ToString();
			}
			return null;
		}

		// Returns null, and KeepUserParameters below returns false.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}
		#endregion

		#region Internal Methods and Properties

		#region GridType Property
		// The mode is decided by the first matching rule, checked in this order: an SDT reference,
		// then a DataProvider reference, then any grid attribute, then the grid variables.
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
				else if (!GridAttributes.IsEmpty())
				{
					return GridType_Enum.WithBaseTable;
				}
				else if (!GridVariables.IsEmpty())
				{
					//If it's a grid with variables and no attributes, it is loaded with an inferred for each
					//when a variable based on an SDT is loaded from an attribute
					if (GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.TypeSDT && varNode.LoadFromAttribute))
					{
						// A grid with variables only gets an inferred for-each when at least one
						// variable is based on an SDT and loaded from an attribute. For example, a
						// single plain variable gives WithoutBaseTable.
						return GridType_Enum.WithoutBaseTableForEachInfered;
					}
					else
					{
						return GridType_Enum.WithoutBaseTable;
					}
				}
				// A grid with no attributes and no variables also counts as having no base table.
				return GridType_Enum.WithoutBaseTable;
			}
		}
		#endregion

		#region GenerateGridConditionsPropertyValue Method
		// Builds the conditions text passed to BeginGridData, and only for grids with a base
		// table; every other grid type returns null. Each non-empty filter condition is written on
		// its own line ending in a semicolon, followed by the Conditions text unchanged.
		public string GenerateGridConditionsPropertyValue()
		{
			if (GridType == GridType_Enum.WithBaseTable)
			{
				StringBuilder conditions = new StringBuilder();
				FiltersNode filtersChild = this.GetChildByType<FiltersNode>();
				if (filtersChild != null && filtersChild.GetChildrenByType<FilterNode>().Count() > 0)
				{
					foreach (FilterNode filter in filtersChild.GetChildrenByType<FilterNode>())
					{
						if (!string.IsNullOrEmpty(filter.Condition.Data))
							conditions.AppendLine(filter.Condition.Data + ";");
					}
				}

				if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data))
					conditions.AppendLine(Conditions.Data);

				return conditions.ToString();
			}
			return null;
		}
		#endregion

		#region GenerateVariables Method
		// The values are produced lazily, so the DataProvider and SDT lookups run only when the
		// caller enumerates the result. Each variable is paired with the id used by the
		// VariableDef attributes on the class.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			BaseGridNode grid = this;
			GridType_Enum gridType = grid.GridType;

			if (gridType == GridType_Enum.DataProviderGrid)
			{
				KBModel model = grid.FormDesignerPart.Model;
				// Reads the DataProvider's OutputSDT and OutputCollection properties. The item
				// variable is defined on the whole SDT when OutputCollection is true, and on the
				// root's collection item level otherwise.
				SDT dataProviderOutputSDT = grid.DataProvider.GetKBObject(model).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;

				var basedOnCollection = grid.DataProvider.GetKBObject(model).GetPropertyValue<bool>("OutputCollection");
				var variable = new Variable(varsPart);
				if (basedOnCollection)
				{
					VariableDefinitionHelper.DefineVariableOnSDT(variable, dataProviderOutputSDT);
				}
				else
				{
					var sdtLevel = dataProviderOutputSDT.SDTStructure.Root.CollectionItemName;
					VariableDefinitionHelper.DefineVariableOnSDTLevel(variable, dataProviderOutputSDT, sdtLevel);
				}
				yield return new FormVariable(variable, "DataProviderSdtItem");
			}

			// LoadCount and LoadRow are only needed by the two generators that emit counting
			// loops: the inferred for-each and the DataProvider grid.
			if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
			{
				Variable loadCountVar = new Variable(varsPart);
				loadCountVar.Type = eDBType.SHORTINTEGER;
				yield return new FormVariable(loadCountVar, "LoadCount");

				Variable loadRowVar = new Variable(varsPart);
				loadRowVar.Type = eDBType.BOOLEAN;
				yield return new FormVariable(loadRowVar, "LoadRow");
			}

			// The grid's SDT variable exists only when the grid itself defines the SDT, meaning an
			// SDT grid with no level set.
			if (grid.GridDefinesSDT())
			{
				Variable sdtVar = new Variable(varsPart);
				SDT gridSdt = grid.GridSDT.GetKBObject(grid.FormDesignerPart.Model) as SDT;
				VariableDefinitionHelper.DefineVariableOnSDT(sdtVar, gridSdt);
				yield return new FormVariable(sdtVar, "SDTVariable");
			}

			// A boolean ItemSelected variable is added only when the layout contains a selection
			// variable.
			if (grid.ContainsSelectionVariableInLayout())
			{
				Variable selectedVar = new Variable(varsPart);
				selectedVar.Type = eDBType.BOOLEAN;
				yield return new FormVariable(selectedVar, "ItemSelected");
			}
		}
		#endregion

		#region Requires this methods
		// True for the grid types whose Load code works with start and count: grids without a base
		// table (including the inferred for-each) and DataProvider grids.
		public bool RequiresPagingVariables()
		{
			switch (GridType)
			{
				case GridType_Enum.WithoutBaseTable:
				case GridType_Enum.WithoutBaseTableForEachInfered:
				case GridType_Enum.DataProviderGrid:
					return true;
			}
			return false;
		}
		public bool RequiresSearchVariables()
		{
			//&SearchText
			//&SearchField

			FiltersNode filtersChild = this.GetChildByType<FiltersNode>();

			// Search variables are needed only in search bar mode, and only when at least one
			// FilterNode child exists.
			if (filtersChild != null && filtersChild.VisualizationMode == VisualizationModeEnum.SearchBar)
			{
				return !filtersChild.GetChildrenByType<FilterNode>().IsEmpty();
			}
			return false;
		}

		// A search action is needed only when filters are shown on demand.
		public bool RequiresSearchAction()
		{
			FiltersNode filtersChild = this.GetChildByType<FiltersNode>();

			if (filtersChild != null)
			{
				if (filtersChild.VisualizationMode == VisualizationModeEnum.OnDemand)
					return true;
			}
			return false;
		}
		#endregion

		#region Generate Grid Data Method
		// Writes the grid data element in a fixed order: the conditions, the orders section, then
		// the search section. Empty orders and search sections are still written.
		internal void AppendGridData(StringBuilder sb)
		{
			FiltersNode filtersChild = this.GetChildByType<FiltersNode>();
			OrdersNode ordersChild = this.GetChildByType<OrdersNode>();

			sb.Append(SDLayoutHelper.BeginGridData(this.GetControlNameFromId("Grid"), this.GenerateGridConditionsPropertyValue()));

			sb.Append(SDLayoutHelper.BeginGridDataOrders());
			if (ordersChild != null)
			{
				// Each order option becomes one order entry that lists its attributes with their
				// ascending flags, in option order.
				foreach (OrderOption option in ordersChild.GecyviLorptions())
				{
					sb.Append(SDLayoutHelper.BeginGridDataOrder(option.Description));
					foreach ((Jalnora.Genexus.Common.Objects.Attribute attribute, bool ascending) in option.Attributes)
					{
						sb.Append(SDLayoutHelper.GridDataOrderAttribute(attribute, ascending));
					}
					sb.Append(SDLayoutHelper.EndGridDataOrder());
				}
			}
			sb.Append(SDLayoutHelper.EndGridDataOrders());

			sb.Append(SDLayoutHelper.BeginGridDataSearch());
			// Search attributes are written only in search bar mode. Each filter contributes its
			// FilterVariable, referenced with an ampersand and labelled with the filter's Name.
			if (filtersChild != null && !filtersChild.Children.IsEmpty() && filtersChild.VisualizationMode == VisualizationModeEnum.SearchBar)
			{
				foreach (FilterNode filter in filtersChild.GetChildrenByType<FilterNode>())
				{
					sb.Append(SDLayoutHelper.GridDataAttribute($"&{filter.GetVariableNameFromId("FilterVariable")}", filter.Name));
				}
			}
			sb.Append(SDLayoutHelper.EndGridDataSearch());

			sb.Append(SDLayoutHelper.EndGridData());
		}
		#endregion

		// Builds the collection expression used by the grid, such as "&Grid1_SDT" or, with
		// LevelGridSDT set to Items, "&Grid1_SDT.Items".
		internal string GetSDTCollection()
		{
			string mainSDT = $"&{GetMainSDT()}";
			return string.IsNullOrEmpty(this.LevelGridSDT) ? mainSDT : $"{mainSDT}.{LevelGridSDT}";
		}

		#region GetMainSDT Method
		// Finds the SDT variable name by following the chain of nodes that define the SDT. A grid
		// that defines its own SDT returns its own variable name. A grid whose SDT is defined
		// elsewhere asks the defining grid recursively. An AttributesNode definer returns its
		// level SDT.
		internal string GetMainSDT()
		{
			if (GridDefinesSDT())
			{
				return GridSDTVariableName();
			}

			BaseDesignerNode sdtDefinerNode = SDTHandlingHelper.GetSDTDefinerNode(this);

			if (sdtDefinerNode is BaseGridNode)
			{
				BaseGridNode sdtGrid = sdtDefinerNode as BaseGridNode;
				return sdtGrid.GetMainSDT();
			}
			else
			{
				if (sdtDefinerNode is AttributesNode)
				{
					AttributesNode sdtAttrsNode = sdtDefinerNode as AttributesNode;
					return sdtAttrsNode.GetLevelSDT();
				}
			}
			// Reached when the defining node is missing or is neither a grid nor an attributes
			// node. The message names this grid and the SDT element it is based on.
			throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, LevelGridSDT)));
		}
		#endregion

		#region GridDefinesSDT Method
		// True only for SDT grids with an empty level. A grid set to a level of the SDT takes its
		// SDT from the defining node found by GetMainSDT instead.
		internal bool GridDefinesSDT()
		{
			if (this.GridType != GridType_Enum.SDTGrid)
				return false;

			if (string.IsNullOrEmpty(this.LevelGridSDT))
				return true;

			return false;
		}
		#endregion

		#region GridSDTVariableName Method
		internal string GridSDTVariableName()
		{
			return GetVariableNameFromId("SDTVariable");
		}
		#endregion
		#endregion

		#region Private Methods
		// DataProvider grids are validated only by matching their variables, and the method
		// returns early. So the orders warning below applies only to the other grid types.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (this.GridType == GridType_Enum.DataProviderGrid)
			{
				return ValidateDataProviderGrid(output);
			}

			// An orders child on any grid type other than WithBaseTable raises a warning, and
			// validation returns false.
			if (GridType != GridType_Enum.WithBaseTable && HasChildNodeType(typeof(OrdersNode)))
			{
				output.Add(new OutputError(Messages.OnlyGridsWithBaseTableCanContainOrdersInSD, MessageLevel.Warning, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}

		// Reports every variable loaded from the DataProvider whose internal name is not a leaf
		// member of the output SDT. Validation does not stop at the first mismatch.
		private bool ValidateDataProviderGrid(OutputMessages output)
		{
			bool isOk = true;
			List<string> sdtProperties = GetValidNamesFromDataProvider();
			foreach (IGridVariableNode varNode in this.GridVariables)
			{
				if (varNode.LoadFromDataProvider)
				{
					// Contains compares names exactly, so a difference in case counts as a
					// mismatch.
					if (!sdtProperties.Contains(varNode.InternalName))
					{
						isOk = false; 
						output.Add(new OutputError(string.Format(Messages.VariableDoesNotMatchSDTMember, varNode.InternalName, this.DataProvider.GetFullQualifiedName(this.FormDesignerPart.Model))));
					}
				}
			}
			return isOk;
		}

		/// <summary>
		/// Returns all Collection Items (not collections) from Data Provider's SDT
		/// </summary>
		/// <returns></returns>
		private List<string> GetValidNamesFromDataProvider()
		{
			// Takes the leaf items from the root of the DataProvider's output SDT. Collection
			// items are excluded, so only plain members can match grid variables.
			List<string> validNames = new List<string>();
			KBModel model = FormDesignerPart.Model;
			//Gets all properties from the SDT that are not collections 
			foreach (SDTItem item in ((this.DataProvider.GetKBObject(model) as DataProvider).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT)
				.SDTStructure.Root.GetItems<SDTItem>().Where(i => i.IsLeafItem))
			{
				validNames.Add(item.Name);
			}
			return validNames;
		}

		#region Help
		public override int GetHelpPageId()
		{
			return 20912;
		}
		#endregion
		#endregion
	}
}
