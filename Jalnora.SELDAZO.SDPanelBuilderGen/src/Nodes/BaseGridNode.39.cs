/*
 * Defines an abstract designer node for a grid that works out its data source from its properties
 * and children, then emits the panel layout, the generated Load and default-action event code, and
 * the variables that code uses. The GridType property drives almost every choice: Load generation,
 * variable creation, paging needs and validation all branch on it. The SDForm root element
 * supplies the shared start, count and OrderBy variables. Child FiltersNode, AttributesNode and
 * OrdersNode nodes supply conditions, layout fragments, search entries and sort orders. Load code
 * for data provider and inferred for-each grids counts rows in LoadCount and uses it to page and
 * to place a summary row.
 */
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Patterns;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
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
using Jalnora.SELDAZO.SDPanelBuilderGen.Project;
using Jalnora.SELDAZO.SDPanelBuilderGen.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Messages = LanviRa.Resources.Messages;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("Grid", ControlType_Enum.GridControl, ControlVisibilityType_Enum.Visible, "{InternalName}", false)]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Visible, "DP_SDT_ITEM_{InternalName}", true)]
	[ControlDef("GridFilter", ControlType_Enum.GridControl, ControlVisibilityType_Enum.Visible, "GridFilter_{InternalName}", false)]
	[ControlDef("GridSummary", ControlType_Enum.GridControl, ControlVisibilityType_Enum.Visible, "GridSummary_{InternalName}", false)]
	[VariableDef("ItemSelected", VariableVisibilityType_Enum.Visible, "ItemSelected_{InternalName}", true)]
	[VariableDef("LoadRow", VariableVisibilityType_Enum.Visible, "LoadRow_{InternalName}", true)]
	[MethodDef("SubLoadRowVars", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_LoadRowVars{InternalName}'", false)]
	[MethodDef("DefaultAction", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_GridDefaultAction{InternalName}'", false)]
	[MethodDef("UserDefaultAction", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_GridDefaultAction{InternalName}'", false)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Visible, "{InternalName}_SDT", true)]
	[MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.Load", false)]
	[VariableDef("LoadCount", VariableVisibilityType_Enum.Visible, "LoadCount_{InternalName}", true)]
	public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
	{
		// Falls back to the base caption when InternalName is null or empty.
		public override string InternalCaption => !string.IsNullOrEmpty(InternalName) ? InternalName : base.InternalCaption;

		// An iterator, so the single layout command is created anew each time the sequence is
		// enumerated.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandChangeGridLayout();
		}

		// The value is stored as a string in the property bag under the same name; the definition
		// offers the two bracketed choices besides any other value.
		[DefaultValue("<default>")]
		[NodePropertyDefinitionAttribute(Values = "{<default>;<unlimited>;*}")]
		public string Page
		{
			get { return GetPropertyValue<string>("Page"); }
			set { SetPropertyValue("Page", value); }
		}

		// Raw condition text separated by ';'. Inferred for-each grids split it into one where
		// clause per piece. Base-table grids copy it whole into the grid data conditions.
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinitionAttribute]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); }
		}

		// Its StrCode is split on ';', and each piece becomes a where clause in the inferred
		// for-each Load code, after the filter and plain conditions.
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue("")]
		[NodePropertyDefinitionAttribute]
		public K2B.Common.Code AdvancedConditions
		{
			get { return GetPropertyValue<K2B.Common.Code>("AdvancedConditions"); }
			set { SetPropertyValue("AdvancedConditions", value); }
		}

		// When it has data, it is appended as a defined by clause to the generated For each.
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinitionAttribute]
		public ParseAttributesList DefinedBy
		{
			get { return GetPropertyValue<ParseAttributesList>("DefinedBy"); }
			set { SetPropertyValue("DefinedBy", value); }
		}

		// When set and GridSDT is not, GridType becomes DataProviderGrid, which changes Load
		// generation, variables and validation, and hides BaseTrn.
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(DataProvider))]
		[Category("Data Source")]
		[NodePropertyDefinitionAttribute]
		public Jalnora.Architecture.Common.Objects.KBObjectReference DataProvider
		{
			get { return GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		// Qualifies the generated For each with the transaction's full name; its visibility is
		// decided in IsVisibleProperty.
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Transaction))]
		[Category("Data Source")]
		[NodePropertyDefinitionAttribute]
		public Jalnora.Architecture.Common.Objects.KBObjectReference BaseTrn
		{
			get { return GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("BaseTrn"); }
			set { SetPropertyValue("BaseTrn", value); }
		}

		// Takes priority over every other data source: when set, GridType is SDTGrid even if a
		// data provider is also given.
		[NodePropertyDefinitionAttribute]
		[Category("SDT")]
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(SDT))]
		public Jalnora.Architecture.Common.Objects.KBObjectReference GridSDT
		{
			get { return GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("GridSDT"); }
			set { SetPropertyValue("GridSDT", value); }
		}

		// Null when GridSDT is unset or the reference does not resolve to an SDT in the current
		// model.
		public SDT BasedOnSdtObject => GridSDT?.GetKBObject(FormDesignerPart.Model) as SDT;

		// Empty means the grid owns its SDT variable (see GridDefinesSDT). Otherwise it is a
		// member path that GetSDTCollection appends to the main SDT variable.
		[Category("SDT")]
		[NodePropertyDefinitionAttribute]
		public string LevelGridSDT
		{
			get { return GetPropertyValue<string>("LevelGridSDT"); }
			set { SetPropertyValue("LevelGridSDT", value); }
		}

		// Decides whether the generated Load code adds the summary row before the data rows or
		// after them. The property is only visible when an AttributesNode child exists.
		[Category("Grid Summary")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinitionAttribute]
		public SummaryLocation_Enum SummaryLocation
		{
			get { return GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }
			set { SetPropertyValue("SummaryLocation", value); }
		}

		// Properties other than the two handled below are always visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "SummaryLocation":
					return GetChildByType<AttributesNode>() != null;

				case "BaseTrn":
					// Setting a data provider hides the base transaction. Otherwise the base
					// transaction is shown when the grid has attributes or uses an inferred for each.
					if (DataProvider != null)
					{
						return false;
					}
					return !GridAttributes.IsEmpty() || GridType == GridType_Enum.WithoutBaseTableForEachInfered;

				default:
					return true;
			}
		}

		// When a FiltersNode child has children and uses fixed position, the grid is wrapped in a
		// one-column table named after the GridFilter control, with the filters in the first row
		// and the grid in the second. Otherwise the grid layout is returned alone.
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			FiltersNode filter_part = GetChildByType<FiltersNode>();

			if (filter_part != null && !filter_part.Children.IsEmpty() && filter_part.VisualizationMode == VisualizationModeEnum.FixedPosition)
			{
				StringBuilder sb = new StringBuilder();

				sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridFilter"), null, null));
				sb.Append(SDLayoutHelper.BeginTableRow());
				sb.Append(SDLayoutHelper.BeginTableCell());
				sb.Append(filter_part.GetLayout(s, layoutRoot));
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

		// Builds one high-priority action bar item bound to the filter node's ShowFilters control
		// and event, using the image from the designer settings. It reads names from the
		// FiltersNode child, so that child must exist.
		internal string GetSearchButtonLayout(XmlNode layoutRoot, LayoutSize s)
		{
			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			FiltersNode filters_node = GetChildByType<FiltersNode>();
			return SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High)
				+ SDLayoutHelper.Action(filters_node.GetControlNameFromId("ShowFilters"), filters_node.GetEventNameFromId("ShowFilters"), 0, 0, string.Empty, true, InvisibleModeEnum.CollapseSpace, true, settings.ShowFiltersActionImage, null, ImagePositionEnum.AboveText, null)
				+ SDLayoutHelper.EndActionBarItem();
		}

		// Starts from the content layout. When an AttributesNode child exists, the result is
		// parsed as XML, and the attributes layout is appended inside the first grid element found
		// at any depth.
		private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
		{
			string grid_layout = GetGridContentLayout(s, layoutRoot);
			AttributesNode attribute_part = GetChildByType<AttributesNode>();
			if (attribute_part != null)
			{
				XmlDocument xmlDocument = new XmlDocument();
				// The content layout must be well-formed XML that contains a grid element for the
				// append below to work.
				xmlDocument.LoadXml(grid_layout);
				XmlNode gridNode = xmlDocument.SelectSingleNode("//grid");
				string groupLayout = attribute_part.GetLayout(s, layoutRoot);
				gridNode.InnerXml = gridNode.InnerXml + groupLayout;
				return xmlDocument.InnerXml;
			}

			return grid_layout;
		}

		// Emits an empty body. The user fills in this subroutine, and each generated Load body
		// ends by calling it with Do.
		[BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
		public string GenerateLoadRowVarsSubroutine()
		{
			return string.Empty;
		}

		// Chooses the Load generator from GridType and returns null for any value not listed.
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

				default:
					return null;
			}
		}

		// Emits a loop over the items the data provider returns. LoadCount counts rows as they go,
		// and rows are paged here unless the provider takes paging parameters itself. A summary
		// row can be added at the top or bottom. Throws when the DataProvider reference does not
		// resolve to a DataProvider object.
		private string GenerateLoadMethodDataProviderGrid()
		{
			SDForm sdForm_part = FormDesignerPart.RootElement as SDForm;

			DataProvider dataprovider = DataProvider.GetKBObject(FormDesignerPart.Model) as DataProvider;
			if (dataprovider == null)
			{
				throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);
			}

			StringBuilder sb = new StringBuilder();
			// LoadCount is reset for every Load. It also counts the top summary row, so that row
			// takes a slot in the start and count window.
			sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));
			AttributesNode attribute_part = GetChildByType<AttributesNode>();
			// The top summary row is only loaded on the first page (start = 0), using the summary
			// item layout.
			if (attribute_part != null && SummaryLocation == SummaryLocation_Enum.Top)
			{
				sb.AppendLine(string.Format("If &{0} = 0", sdForm_part.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}

			// Each iteration binds one provider item to the DataProviderSdtItem variable. The call
			// arguments come from GenerateParameterOrdering.
			sb.AppendLine(string.Format("For &{0} in {1}.Udp({2})", GetVariableNameFromId("DataProviderSdtItem"), dataprovider.Name, GenerateParameterOrdering(dataprovider)));
			sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
			// LoadRow is set to True for every item. The initialization code or the user
			// subroutine may set it to False to skip the row.
			sb.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("LoadRow")));
			AppendInitializeInGridItemsCode(sb);
			// Grid variable initialization and type-specific code run before the empty LoadRowVars
			// user section and the call to the user subroutine, so user code sees the initialized
			// values.
			AppendSpecificLoadCode(sb);
			//CallUserMethod
			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
			// Without paging parameters the provider returns everything, and this loop pages the
			// rows: a row loads only when start < LoadCount <= start + count, or when count is 0.
			// For example, start 20 and count 10 load items 21 to 30. A skipped row (LoadRow
			// False) gives its count back.
			if (!ParametersHelper.ContainsPagingParameters(dataprovider))
			{
				sb.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
				sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), sdForm_part.GetVariableNameFromId("start"), sdForm_part.GetVariableNameFromId("count")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
				sb.AppendLine("Else");
				sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}
			else
			{
				// The provider already pages by itself, so every item it returns is loaded.
				sb.AppendLine("Load");
			}

			sb.AppendLine("EndFor");
			if (attribute_part != null && SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				// The bottom summary is added only when the final LoadCount is below count, or
				// below count + start when the data provider does not page by itself.
				if (!ParametersHelper.ContainsPagingParameters(dataprovider))
				{
					// Example for a provider without paging parameters: start 20, count 10 and 25
					// items leave LoadCount at 25, which is below 30. So the summary is added,
					// since this page is the last one.
					sb.AppendLine(string.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), sdForm_part.GetVariableNameFromId("count"), sdForm_part.GetVariableNameFromId("start")));
				}
				else
				{
					sb.AppendLine(string.Format("If &{0} < &{1}", GetVariableNameFromId("LoadCount"), sdForm_part.GetVariableNameFromId("count")));
				}
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
			}

			return sb.ToString();
		}

		// Each grid variable node adds its own initialization code for the current grid type, in
		// GridVariables order.
		private void AppendInitializeInGridItemsCode(StringBuilder sb)
		{
			GridType_Enum type = GridType;
			foreach (IGridVariableNode varNode in GridVariables)
			{
				sb.Append(varNode.InitializeGridVariable(type, this));
			}
		}

		// Builds the comma-separated argument list in the order of the provider's first signature.
		// ReturnValue and any parameter whose Object is null are left out. Parameters named
		// orderby, count and skip map to the form's OrderBy, count and start variables, and any
		// other parameter maps to a filter's load variable. Returns an empty string when there is
		// no signature.
		private string GenerateParameterOrdering(DataProvider dataprovider)
		{
			Signature signature = dataprovider.GetSignatures().FirstOrDefault();
			if (signature != null)
			{
				// Sized as ParametersCount minus one to leave out the ReturnValue parameter.
				string[] result = new string[signature.ParametersCount - 1];
				int index = 0;
				foreach (Parameter parameter in signature.Parameters.Where(p => p.Name != "ReturnValue"))
				{
					if (parameter.Object != null)
					{
						// Lowercased so that the reserved names match whatever their casing, for
						// example "OrderBy" or "SKIP".
						string parameter_value = parameter.Name.ToLowerInvariant();
						if (parameter_value == "orderby")
						{
							SDForm sdForm_part = FormDesignerPart.RootElement as SDForm;
							result[index] = "&" + sdForm_part.GetVariableNameFromId("OrderBy");
						}
						else if (parameter_value == "count")
						{
							SDForm sdForm_part = FormDesignerPart.RootElement as SDForm;
							result[index] = "&" + sdForm_part.GetVariableNameFromId("count");
						}
						else if (parameter_value == "skip")
						{
							SDForm sdForm_part = FormDesignerPart.RootElement as SDForm;
							result[index] = "&" + sdForm_part.GetVariableNameFromId("start");
						}
						else
						{
							// Any other parameter is matched against the filter whose InternalName
							// equals the candidate name computed from the parameter.
							FiltersNode filter_part = GetChildByType<FiltersNode>();
							if (filter_part != null)
							{
								bool parameter_found = false;
								string candidate_parameter = ParametersHelper.CandidateParameterName(parameter);
								foreach (FilterNode filter_node in filter_part.GetChildrenByType<FilterNode>())
								{
									if (filter_node.InternalName == candidate_parameter)
									{
										result[index] = "&" + filter_node.GetVariableNameForLoadEvent();
										parameter_found = true;
										break;
									}
								}

								// A parameter with no matching filter stops generation with an
								// error that names the parameter.
								if (!parameter_found)
								{
									throw new SDPanelDesignerException(string.Format(Messages.ParameterValueNotFoundForParameter, parameter.Name));
								}
							}
						}

						// index only advances for parameters that were mapped, so the arguments
						// stay in signature order with no gaps.
						++index;
					}
				}

				return string.Join(",", result);
			}

			return string.Empty;
		}

		// SDT grids get no loop: only the type-specific code, the empty LoadRowVars user section
		// and the call to the user subroutine.
		private string GenerateLoadMethodSDTGrid()
		{
			StringBuilder sb = new StringBuilder();
			AppendSpecificLoadCode(sb);
			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
			return sb.ToString();
		}

		// No data source is known, so only a usage-tip comment about the paging and search
		// variables is emitted, and loading is left to the user subroutine.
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

		/// <summary>
		/// This method yields an enumerator for the set of Conditions that apply to Grids without a base table. 
		/// It is a private, secondary method that should be used to get all the conditions needed to generate the Grid load event for these particular Grids.
		/// </summary>
		private IEnumerable<string> GetGridConditions()
		{
			FiltersNode filter_part = GetChildByType<FiltersNode>();
			if (filter_part != null && !filter_part.Children.IsEmpty())
			{
				foreach (string code in filter_part.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data))
				{
					yield return code;
				}
			}

			if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data))
			{
				string[] result = Conditions.Data.Split(';');
				foreach (string code in result)
				{
					yield return code;
				}
			}

			if (AdvancedConditions != null && !string.IsNullOrEmpty(AdvancedConditions.StrCode))
			{
				string[] result = AdvancedConditions.StrCode.Split(';');
				foreach (string code in result)
				{
					yield return code;
				}
			}
		}

		/// <summary>
		/// Generates load method  user code for grids wuthout base table
		/// For each {DefinedBy} where {Search or filter condition} (+ Conditions + AdvancedSettings)
		/// Load
		/// EndFor
		/// </summary>
		private string GenerateLoadMethodInferredForeach()
		{
			SDForm sdForm_part = FormDesignerPart.RootElement as SDForm;
			AttributesNode attribute_part = GetChildByType<AttributesNode>();

			StringBuilder sb = new StringBuilder();

			sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));
			// The top summary row only appears on the first page and takes one slot of the page
			// window, as in the data provider case.
			if (attribute_part != null && SummaryLocation == SummaryLocation_Enum.Top)
			{
				sb.AppendLine(string.Format("If &{0} = 0", sdForm_part.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}

			// A BaseTrn qualifies the For each with the transaction's full name. Without one, a
			// bare For each is emitted.
			if (BaseTrn != null)
			{
				sb.AppendLine(string.Format("\r\nFor each {0}", BaseTrn.GetFullQualifiedName(FormDesignerPart.Model)));
			}
			else
			{
				sb.AppendLine("\r\nFor each");
			}

			// Each condition gets its own where line, in the order GetGridConditions yields them.
			foreach (string code in GetGridConditions())
			{
				sb.AppendLine(string.Format("where {0}", code));
			}

			if (DefinedBy != null && !string.IsNullOrEmpty(DefinedBy.Data))
			{
				sb.AppendLine(string.Format("\r\n\t\tdefined by {0}", DefinedBy.Data));
			}

			sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
			sb.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("LoadRow")));

			AppendInitializeInGridItemsCode(sb);

			AppendSpecificLoadCode(sb);
			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
			sb.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
			sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), sdForm_part.GetVariableNameFromId("start"), sdForm_part.GetVariableNameFromId("count")));
			sb.AppendLine("Load");
			sb.AppendLine("Else");
			// Reached only for rows outside the window: rows before start fall through, and once
			// LoadCount passes start + count, Exit leaves the For each so that no further records
			// are read.
			sb.AppendLine(string.Format("If  &{0} > &{1} + &{2}", GetVariableNameFromId("LoadCount"), sdForm_part.GetVariableNameFromId("start"), sdForm_part.GetVariableNameFromId("count")));
			sb.AppendLine("Exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			sb.AppendLine("Else");
			// A row the user rejected does not count toward the page window.
			sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");

			if (attribute_part != null && SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				// Here count + start is always used, because this loop pages on its own.
				sb.AppendLine(string.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), sdForm_part.GetVariableNameFromId("count"), sdForm_part.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
			}

			return sb.ToString();
		}

		// Base-table grids leave the reading of records to the grid's own conditions and orders,
		// so their Load body only holds the type-specific code and the user hook.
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

		/// <summary>
		/// Returns true if the default action should be generated.
		/// </summary>
		public bool ShouldGenerateDefaultAction()
		{
			return true;
		}

		// Emits an empty user subroutine, which the generated default-action event calls with Do.
		[BaseDesignerNodeMethodImplementer("UserDefaultAction")]
		public string GenerateDefaultActionUserMethod()
		{
			return string.Empty;
		}

		// Returns null when no default action is wanted. Otherwise it returns an empty
		// DefaultAction user section followed by the call to the user subroutine.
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

		// No generated method takes parameters.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		// Checked in priority order. GridSDT beats DataProvider, and DataProvider beats attribute
		// columns (WithBaseTable). With no variables the grid is WithoutBaseTable. With variables,
		// it becomes WithoutBaseTableForEachInfered only if at least one variable is based on an
		// attribute and loads from it. Otherwise it is WithoutBaseTable.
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
				else if (!GridAttributes.IsEmpty())
				{
					return GridType_Enum.WithBaseTable;
				}
				else if (GridVariables.IsEmpty())
				{
					return GridType_Enum.WithoutBaseTable;
				}
				else if (GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.Attribute && varNode.LoadFromAttribute))
				{
					return GridType_Enum.WithoutBaseTableForEachInfered;
				}

				return GridType_Enum.WithoutBaseTable;
			}
		}

		// Only base-table grids get a value. Each non-empty filter condition is written on its own
		// line ending in ';', followed by the Conditions text as it stands. AdvancedConditions are
		// not included. Returns null for other grid types.
		public string GenerateGridConditionsPropertyValue()
		{
			if (GridType != GridType_Enum.WithBaseTable)
			{
				return null;
			}

			StringBuilder sb = new StringBuilder();
			FiltersNode filter_part = GetChildByType<FiltersNode>();
			if (filter_part != null && filter_part.GetChildrenByType<FilterNode>().Count() > 0)
			{
				IEnumerable<string> filter_conditions = filter_part.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data);
				foreach (string code in filter_conditions)
				{
					if (!string.IsNullOrEmpty(code))
					{
						sb.AppendLine(code + ";");
					}
				}
			}

			if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data))
			{
				sb.AppendLine(Conditions.Data);
			}

			return sb.ToString();
		}

		// The variables depend on GridType. A data provider grid gets an item variable typed from
		// the provider's OutputSDT. Data provider and inferred grids get the LoadCount and LoadRow
		// counters. A grid that defines its own SDT gets the SDT variable, and a grid with a
		// selection variable in its layout gets ItemSelected.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			GridType_Enum type = GridType;
			if (type == GridType_Enum.DataProviderGrid)
			{
				Jalnora.Architecture.Common.Objects.KBModel model = FormDesignerPart.Model;
				SDT output_sdt = ((Jalnora.Genexus.Common.Objects.DataProvider)DataProvider.GetKBObject(model)).GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
				bool output_collection = DataProvider.GetKBObject(model).GetPropertyValue<bool>("OutputCollection");
				Variable item_variable = new Variable(varsPart);
				// When the provider outputs a collection, the item variable takes the whole SDT.
				// Otherwise it is defined on the level named by the root's CollectionItemName.
				if (output_collection)
				{
					VariableDefinitionHelper.DefineVariableOnSDT(item_variable, output_sdt);
				}
				else
				{
					VariableDefinitionHelper.DefineVariableOnSDTLevel(item_variable, output_sdt, output_sdt.SDTStructure.Root.CollectionItemName);
				}

				yield return new FormVariable(item_variable, "DataProviderSdtItem");
			}

			if (type == GridType_Enum.WithoutBaseTableForEachInfered || type == GridType_Enum.DataProviderGrid)
			{
				// These match the LoadCount and LoadRow variables that the data provider and
				// inferred Load code read and write.
				yield return new FormVariable(new Variable(varsPart) { Type = eDBType.NUMERIC }, "LoadCount");
				yield return new FormVariable(new Variable(varsPart) { Type = eDBType.BOOLEAN }, "LoadRow");
			}

			if (GridDefinesSDT())
			{
				Variable sdt_variable = new Variable(varsPart);
				var sdt = GridSDT.GetKBObject(FormDesignerPart.Model) as SDT;
				VariableDefinitionHelper.DefineVariableOnSDT(sdt_variable, sdt);
				yield return new FormVariable(sdt_variable, "SDTVariable");
			}

			if (ContainsSelectionVariableInLayout())
			{
				yield return new FormVariable(new Variable(varsPart) { Type = eDBType.BOOLEAN }, "ItemSelected");
			}
		}

		// True for the grid types whose Load code, generated or written by the user, pages with
		// start and count. Base-table and SDT grids return false.
		public bool RequiresPagingVariables()
		{
			GridType_Enum type = GridType;
			if (type == GridType_Enum.WithoutBaseTable || type == GridType_Enum.WithoutBaseTableForEachInfered || type == GridType_Enum.DataProviderGrid)
			{
				return true;
			}

			return false;
		}

		// Search variables are needed only for fixed-position filters that have at least one
		// FilterNode.
		public bool RequiresSearchVariables()
		{
			FiltersNode filter_part = GetChildByType<FiltersNode>();
			if (filter_part != null && filter_part.VisualizationMode == VisualizationModeEnum.FixedPosition)
			{
				return !filter_part.GetChildrenByType<FilterNode>().IsEmpty();
			}

			return false;
		}

		// An on-demand FiltersNode needs a search action even when it has no filters.
		public bool RequiresSearchAction()
		{
			FiltersNode filter_part = GetChildByType<FiltersNode>();
			return (filter_part != null && filter_part.VisualizationMode == VisualizationModeEnum.OnDemand);
		}

		// Writes the grid data block: the conditions from GenerateGridConditionsPropertyValue,
		// then an orders section that is written even when empty, then a search section. The
		// search section lists each filter's variable only for non-empty, fixed-position filters.
		internal void AppendGridData(StringBuilder sb)
		{
			FiltersNode filter_part = GetChildByType<FiltersNode>();
			OrdersNode order_part = GetChildByType<OrdersNode>();
			sb.Append(SDLayoutHelper.BeginGridData(GetControlNameFromId("Grid"), GenerateGridConditionsPropertyValue()));
			sb.Append(SDLayoutHelper.BeginGridDataOrders());
			if (order_part != null)
			{
				foreach (OrderOption option in order_part.GecyviLorptions())
				{
					sb.Append(SDLayoutHelper.BeginGridDataOrder(option.Description));
					// Each order option contributes its attributes in sequence, each with its own
					// ascending or descending direction.
					foreach ((Jalnora.Genexus.Common.Objects.Attribute attr, bool ascending) in option.Attributes)
					{
						sb.Append(SDLayoutHelper.GridDataOrderAttribute(attr, ascending));
					}

					sb.Append(SDLayoutHelper.EndGridDataOrder());
				}
			}

			sb.Append(SDLayoutHelper.EndGridDataOrders());
			sb.Append(SDLayoutHelper.BeginGridDataSearch());
			if (filter_part != null && !filter_part.Children.IsEmpty() && filter_part.VisualizationMode == VisualizationModeEnum.FixedPosition)
			{
				foreach (FilterNode filter in filter_part.GetChildrenByType<FilterNode>())
				{
					sb.Append(SDLayoutHelper.GridDataAttribute(string.Format("&{0}", filter.GetVariableNameFromId("FilterVariable")), filter.Name));
				}
			}

			sb.Append(SDLayoutHelper.EndGridDataSearch());
			sb.Append(SDLayoutHelper.EndGridData());
		}

		// Example: with main SDT variable X and LevelGridSDT "Items", the result is "&X.Items".
		// With no level, it is just "&X".
		internal string GetSDTCollection()
		{
			string sdt_variable_name = "&" + GetMainSDT();
			if (!string.IsNullOrEmpty(LevelGridSDT))
			{
				return sdt_variable_name + "." + LevelGridSDT;
			}

			return sdt_variable_name;
		}

		// A grid that owns its SDT returns its own variable. Otherwise the node that defines the
		// SDT is asked, recursively for a parent grid or by level for an attributes node. Throws
		// when neither case applies.
		internal string GetMainSDT()
		{
			if (GridDefinesSDT())
			{
				return GridSDTVariableName();
			}

			var definer_node = SDTHandlingHelper.GetSDTDefinerNode(this);
			if (definer_node is BaseGridNode gridNode)
			{
				return gridNode.GetMainSDT();
			}

			if (definer_node is AttributesNode attributes_node)
			{
				return attributes_node.GetLevelSDT();
			}

			throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, LevelGridSDT)));
		}

		// True only for an SDT grid with no level, meaning that this grid owns the SDT variable.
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
			return GetVariableNameFromId("SDTVariable");
		}

		// Data provider grids are checked against the provider's output members. Other grids that
		// are not base-table grids fail when they have an OrdersNode child, because orders are
		// only written for base-table grids.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (GridType == GridType_Enum.DataProviderGrid)
			{
				return ValidateDataProviderGrid(output);
			}
			else if (GridType != GridType_Enum.WithBaseTable)
			{
				if (HasChildNodeType(typeof(OrdersNode)))
				{
					output.Add(new OutputError(Messages.OnlyGridsWithBaseTableCanContainOrdersInSD, MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
			}

			return true;
		}

		// Every variable loaded from the data provider must match an output leaf name. All
		// mismatches are reported, not just the first, before the method returns false.
		private bool ValidateDataProviderGrid(OutputMessages output)
		{
			bool result = true;
			List<string> names = GetValidNamesFromDataProvider();
			foreach (IGridVariableNode varNode in GridVariables)
			{
				if (varNode.LoadFromDataProvider)
				{
					if (!names.Contains(varNode.InternalName))
					{
						output.Add(new OutputError(string.Format(Messages.VariableDoesNotMatchSDTMember, varNode.InternalName, DataProvider.GetFullQualifiedName(FormDesignerPart.Model))));
						result = false;
					}
				}
			}

			return result;
		}

		// Collects the names of the leaf items that GetItems returns for the root of the
		// provider's OutputSDT. Names are compared by exact string match in
		// ValidateDataProviderGrid.
		private List<string> GetValidNamesFromDataProvider()
		{
			List<string> result = new List<string>();
			Jalnora.Architecture.Common.Objects.KBModel model = FormDesignerPart.Model;
			foreach (SDTItem item in (((Jalnora.Genexus.Common.Objects.DataProvider)DataProvider.GetKBObject(model)).GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject(model) as SDT).SDTStructure.Root.GetItems<SDTItem>().Where(i => i.IsLeafItem))
			{
				result.Add(item.Name);
			}
			return result;
		}

		// Returns a fixed help page identifier for this node.
		public override int GetHelpPageId()
		{
			return 20912;
		}
	}
}
