/*
 * Turns a grid node of the panel designer into generated artifacts: event source for its Load and
 * default-action methods, layout XML for the grid and its fixed-position filters, a grid-data
 * element with conditions, orders and search attributes, and the variables that this code uses.
 * GridType classifies the grid from its properties and variables, and that one value picks the
 * load generator and also gates variable declarations, paging and validation. Generated names come
 * from the ids in the class attributes, resolved through GetVariableNameFromId,
 * GetControlNameFromId and GetEventNameFromId, so the generators and GetVariables must use the
 * same ids. Child FiltersNode, OrdersNode and AttributesNode nodes, when present, add filters,
 * order options and a summary item.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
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
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[MethodDef("Load", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "{InternalName}.Load")]
	[MethodDef("DefaultAction", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'E_GridDefaultAction{InternalName}'")]
	[VariableDef("ItemSelected", VariableVisibilityType_Enum.Local, "ItemSelected_{InternalName}")]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Local, "{InternalName}_SDT")]
	[VariableDef("LoadRow", VariableVisibilityType_Enum.Local, "LoadRow_{InternalName}")]
	[ControlDef("Grid", ControlType_Enum.Control, ControlVisibilityType_Enum.Control, "{InternalName}")]
	[ControlDef("GridFilter", ControlType_Enum.Control, ControlVisibilityType_Enum.Control, "GridFilter_{InternalName}")]
	[ControlDef("GridSummary", ControlType_Enum.Control, ControlVisibilityType_Enum.Control, "GridSummary_{InternalName}")]
	[MethodDef("SubLoadRowVars", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Public, "'U_LoadRowVars{InternalName}'")]
	[MethodDef("UserDefaultAction", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Public, "'U_GridDefaultAction{InternalName}'")]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Local, "DP_SDT_ITEM_{InternalName}")]
	[VariableDef("LoadCount", VariableVisibilityType_Enum.Local, "LoadCount_{InternalName}")]
	public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
	{
		/// <summary>
		/// Shows the node's InternalName when it has one and falls back to the base caption only
		/// when that name is null or empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				return String.IsNullOrEmpty(this.InternalName) ? (string)base.InternalCaption : (string)this.InternalName;
			}
		}
		
		/// <summary>
		/// Yields a single command, so the designer offers exactly one grid-specific action for
		/// this node.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandChangeGridLayout();
		}
		
		/// <summary>
		/// Accepts the literal values "&lt;default&gt;" and "&lt;unlimited&gt;" or any other text,
		/// as the "*" entry in the value list allows.
		/// </summary>
		[NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
		[DefaultValue("<default>")]
		public string Page
		{
			get
			{
				return (string)this.GetPropertyValue<string>("Page");
			}
			
			set
			{
				this.SetPropertyValue("Page", value);
			}
		}
		
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue("")]
		[NodePropertyDefinition]
		public Jalnora.Genexus.Common.CustomTypes.ConditionType Conditions
		{
			get
			{
				return (Jalnora.Genexus.Common.CustomTypes.ConditionType)this.GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ConditionType>("Conditions");
			}
			
			set
			{
				this.SetPropertyValue("Conditions", value);
			}
		}
		
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue("")]
		[NodePropertyDefinition]
		public Jalnora.SELDAZO.Common.Code AdvancedConditions
		{
			get
			{
				return (Jalnora.SELDAZO.Common.Code)this.GetPropertyValue<Jalnora.SELDAZO.Common.Code>("AdvancedConditions");
			}
			
			set
			{
				this.SetPropertyValue("AdvancedConditions", value);
			}
		}
		
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		public Jalnora.Genexus.Common.CustomTypes.ParseAttributesList DefinedBy
		{
			get
			{
				return (Jalnora.Genexus.Common.CustomTypes.ParseAttributesList)this.GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ParseAttributesList>("DefinedBy");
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
				return (string)this.GetPropertyValue<string>("ScrollHeight");
			}
			
			set
			{
				this.SetPropertyValue("ScrollHeight", value);
			}
		}
		
		[Category("Data Source")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		public Jalnora.Architecture.Common.Objects.KBObjectReference DataProvider
		{
			get
			{
				return (Jalnora.Architecture.Common.Objects.KBObjectReference)this.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider");
			}
			
			set
			{
				this.SetPropertyValue("DataProvider", value);
			}
		}
		
		[NodePropertyDefinition]
		[Category("Data Source")]
		[KBObjectReferenceSettings(typeof(Transaction))]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		public Jalnora.Architecture.Common.Objects.KBObjectReference BaseTrn
		{
			get
			{
				return (Jalnora.Architecture.Common.Objects.KBObjectReference)this.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("BaseTrn");
			}
			
			set
			{
				this.SetPropertyValue("BaseTrn", value);
			}
		}
		
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[Category("SDT")]
		public Jalnora.Architecture.Common.Objects.KBObjectReference GridSDT
		{
			get
			{
				return (Jalnora.Architecture.Common.Objects.KBObjectReference)this.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("GridSDT");
			}
			
			set
			{
				this.SetPropertyValue("GridSDT", value);
			}
		}
		
		/// <summary>
		/// Resolves the GridSDT reference against the designer model; yields null when GridSDT is
		/// unset or the reference does not resolve to an SDT.
		/// </summary>
		public Jalnora.Genexus.Common.Objects.SDT BasedOnSdtObject
		{
			get
			{
				return this.GridSDT?.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
			}
		}
		
		[NodePropertyDefinition]
		[Category("SDT")]
		public string LevelGridSDT
		{
			get
			{
				return (string)this.GetPropertyValue<string>("LevelGridSDT");
			}
			
			set
			{
				this.SetPropertyValue("LevelGridSDT", value);
			}
		}
		
		[NodePropertyDefinition]
		[Category("Grid Summary")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public BaseGridNode.SummaryLocation_Enum SummaryLocation
		{
			get
			{
				return (BaseGridNode.SummaryLocation_Enum)this.GetPropertyValue<BaseGridNode.SummaryLocation_Enum>("SummaryLocation");
			}
			
			set
			{
				this.SetPropertyValue("SummaryLocation", value);
			}
		}
		
		/// <summary>
		/// Decides which designer properties are shown. BaseTrn is hidden whenever a data provider
		/// is set, and otherwise shown only when the grid has attributes. SummaryLocation is shown
		/// only when an AttributesNode child exists, since only then is a summary item generated.
		/// Every other property is visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "BaseTrn":
					if (this.DataProvider != null)
					{
						return false;
					}
					return !this.GridAttributes.IsEmpty();
				case "SummaryLocation":
					return this.GetChildByType<AttributesNode>() != null;
			}
			return true;
		}
		
		/// <summary>
		/// Fixed-position filters that have at least one child are stacked above the grid in a
		/// two-row table named after the GridFilter control: filter layout in the first row, grid
		/// layout in the second. In any other case, including on-demand filters or an empty filters
		/// node, only the grid layout is returned.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			FiltersNode filter = this.GetChildByType<FiltersNode>();
			if ((filter == null) || filter.Children.IsEmpty<BaseDesignerNode>() || (filter.VisualizationMode != VisualizationModeEnum.FixedPosition))
			{
				return this.GetGridLayout(s, layoutRoot);
			}
			StringBuilder sb = new StringBuilder();
			sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("GridFilter"), null, null));
			sb.Append(SDLayoutHelper.BeginTableRow());
			sb.Append(SDLayoutHelper.BeginTableCell());
			sb.Append(filter.GetLayout(s, layoutRoot));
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
		
		/// <summary>
		/// Builds one high-priority action-bar item that runs the filters node's ShowFilters event,
		/// with the image from the panel settings. It reads names from the FiltersNode child, so
		/// callers must only use it when such a child exists.
		/// </summary>
		internal string GetSearchButtonLayout(XmlNode layoutRoot, LayoutSize s)
		{
			SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			FiltersNode filters = this.GetChildByType<FiltersNode>();
			
			return SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) + 
				SDLayoutHelper.Action(
				                      filters.GetControlNameFromId("ShowFilters"),
				                      filters.GetEventNameFromId("ShowFilters"), 0, 0, String.Empty, true,
				                      InvisibleModeEnum.CollapseSpace, true, settings.ShowFiltersActionImage, null,
				                      ImagePositionEnum.AboveText, null) +
				SDLayoutHelper.EndActionBarItem();
		}
		
		/// <summary>
		/// Without an AttributesNode child the content layout is returned as is. Otherwise the
		/// content is parsed as XML and the attributes layout is appended inside the first grid
		/// element found, so the content layout must be well-formed XML containing a grid element.
		/// </summary>
		private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
		{
			string layout = (string)this.GetGridContentLayout(s, layoutRoot);
			AttributesNode attrNode = this.GetChildByType<AttributesNode>();
			if (attrNode == null)
			{
				return layout;
			}
			XmlDocument doc = new XmlDocument();
			doc.InnerXml = layout;
			XmlNode gridNode = doc.SelectSingleNode("//grid");
			string attributesLayout = (string)attrNode.GetLayout(s, layoutRoot);
			gridNode.InnerXml = ((XmlNode)gridNode).InnerXml + attributesLayout;
			return (string)((XmlNode)doc).InnerXml;
		}
		
		/// <summary>
		/// The row-variables user subroutine is generated with an empty body; the Load generators
		/// call it through a Do.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
		public string GenerateLoadRowVarsSubroutine()
		{
			return string.Empty;
		}
		
		/// <summary>
		/// Dispatches on GridType to one of five generators, so the precedence rules in GridType
		/// decide which Load body is produced; any other enum value yields null.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("Load")]
		public string GenerateLoadMethod()
		{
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
			}
			return null;
		}
		
		/// <summary>
		/// Emits a For loop over the data provider's output, counting rows in LoadCount. Without
		/// paging parameters on the provider, the generated code itself keeps only rows inside the
		/// start/count window; with them, every returned row is loaded because the provider already
		/// applied skip and count. Throws when the DataProvider reference does not resolve to a
		/// data provider.
		/// </summary>
		private string GenerateLoadMethodDataProviderGrid()
		{
			SDForm form = this.FormDesignerPart.RootElement as SDForm;
			DataProvider dataprovider = this.DataProvider.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
			
			if (dataprovider == null)
			{
				throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);
			}
			
			StringBuilder result = new StringBuilder();
			// LoadCount is reset at the start of every Load so the window check below counts from
			// the first item of this load.
			result.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId("LoadCount")));
			
			AttributesNode summaryNode = this.GetChildByType<AttributesNode>();
			// A top summary is loaded only on the first page (start = 0) and is counted as a row.
			// Example: start = 0, count = 5; the summary takes LoadCount 1, so only four data rows
			// (LoadCount 2 to 5) fit in that page.
			if ((summaryNode != null) && (this.SummaryLocation == SummaryLocation_Enum.Top))
			{
				result.AppendLine(string.Format("If &{0} = 0", form.GetVariableNameFromId("start")));
				result.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
				result.AppendLine("Load");
				result.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
				result.AppendLine("EndIf");
			}
			// The call arguments come from GenerateParameterOrdering, which maps each provider
			// parameter to a form or filter variable in signature order.
			result.AppendLine(string.Format("For &{0} in {1}.Udp({2})", this.GetVariableNameFromId("DataProviderSdtItem"), dataprovider.Name, this.GenerateParameterOrdering(dataprovider)));
			result.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
			// LoadRow starts True for every item; the user section and subroutine below run before
			// the check and can set it to False to skip the row.
			result.AppendLine(string.Format("&{0} = True", this.GetVariableNameFromId("LoadRow")));
			
			this.AppendInitializeInGridItemsCode(result);
			this.AppendSpecificLoadCode(result);
			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
			result.AppendLine(helper.GetUserSectionStart());
			result.AppendLine(helper.GetUserSectionEnd());
			// User code runs after the grid variables are initialised and the specific load code
			// is appended, so it sees the current row's values.
			result.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
			
			if (!ParametersHelper.ContainsPagingParameters(dataprovider))
			{
				result.AppendLine(string.Format("If &{0} = True", this.GetVariableNameFromId("LoadRow")));
				// Window check, worked: start = 10, count = 5 loads the items whose LoadCount is
				// 11 to 15; count = 0 loads every item.
				result.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0",
				                                this.GetVariableNameFromId("LoadCount"),
				                                form.GetVariableNameFromId("start"),
				                                form.GetVariableNameFromId("count")));
				result.AppendLine("Load");
				result.AppendLine("EndIf");
				result.AppendLine("Else");
				// A row the user rejected is taken back off LoadCount so it does not use up a slot
				// of the page.
				result.AppendLine(string.Format("&{0} -= 1", this.GetVariableNameFromId("LoadCount")));
				result.AppendLine("EndIf");
			}
			else
			{
				result.AppendLine("Load");
			}
			result.AppendLine("EndFor");
			
			if (summaryNode != null)
			{
				// A bottom summary is loaded only when fewer items than count were counted, that
				// is on a page that was not filled. Example: count = 10 and 7 rows counted, so the
				// summary follows them.
				if (this.SummaryLocation == SummaryLocation_Enum.Bottom)
				{
					result.AppendLine(string.Format("If &{0} < &{1}", this.GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("count")));
					result.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
					result.AppendLine("Load");
					result.AppendLine("EndIf");
				}
			}
			return result.ToString();
		}
		
		/// <summary>
		/// Asks each grid variable node for its own initialisation code for the current grid type
		/// and appends it as returned, in the order GridVariables yields them.
		/// </summary>
		private void AppendInitializeInGridItemsCode(StringBuilder sb)
		{
			GridType_Enum gridType = this.GridType;
			foreach (IGridVariableNode var in this.GridVariables)
			{
				sb.Append(var.InitializeGridVariable(gridType, this));
			}
		}
		
		/// <summary>
		/// Builds the argument list for the data provider call from its first signature. The array
		/// has one slot fewer than the parameter count because the ReturnValue parameter is left
		/// out. OrderBy, count and skip (matched case-insensitively) map to the form's OrderBy,
		/// count and start variables; any other parameter must match a filter by its name or by its
		/// candidate name, or an exception is thrown. Parameters whose Object is null are skipped
		/// and do not take a slot.
		/// </summary>
		private string GenerateParameterOrdering(DataProvider dataprovider)
		{
			SDForm form = (SDForm)this.FormDesignerPart.RootElement;
			
			Signature sig = dataprovider.GetSignatures().FirstOrDefault();
			if (sig != null)
			{
				string[] result = new string[sig.ParametersCount - 1];
				int i = 0;
				
				foreach (Parameter param in sig.Parameters.Where(p => p.Name != "ReturnValue"))
				{
					if (param.Object != null)
					{
						string parameterName = param.Name.ToLowerInvariant();
						if (parameterName == "orderby")
						{
							result[i] = string.Format("&{0}", form.GetVariableNameFromId("OrderBy"));
						}
						else if (parameterName == "count")
						{
							result[i] = string.Format("&{0}", form.GetVariableNameFromId("count"));
						}
						else if (parameterName == "skip")
						{
							result[i] = string.Format("&{0}", form.GetVariableNameFromId("start"));
						}
						else
						{
							// When there is no FiltersNode the slot for this parameter stays null,
							// and string.Join writes it as an empty argument.
							FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
							if (filtersNode != null)
							{
								bool matchingVarFound = false;
								string parameterSlaveName = ParametersHelper.CandidateParameterName(param);
								
								foreach (FilterNode filter in filtersNode.GetChildrenByType<FilterNode>())
								{
									// Filter names are compared with the parameter name and with
									// the helper's candidate name, both ignoring case; the first
									// filter that matches wins.
									if (filter.InternalName.Equals(param.Name, StringComparison.InvariantCultureIgnoreCase) ||
									    filter.InternalName.Equals(parameterSlaveName, StringComparison.InvariantCultureIgnoreCase))
									{
										result[i] = string.Format("&{0}", filter.GetVariableNameForLoadEvent());
										matchingVarFound = true;
										break;
									}
								}
								
								if (!matchingVarFound)
								{
									throw new SDPanelDesignerException(string.Format(Messages.ParameterValueNotFoundForParameter, param.Name));
								}
							}
						}
						i++;
					}
				}
				return string.Join(",", result); //Order of parameters MUST be kept.
			}
			// A data provider without signatures gets an empty argument list.
			return string.Empty;
		}
		
		/// <summary>
		/// SDT grids load without a loop or counters here: only the specific load code, the empty
		/// user section and the call to the row-variables subroutine.
		/// </summary>
		private string GenerateLoadMethodSDTGrid()
		{
			StringBuilder result = new StringBuilder();
			this.AppendSpecificLoadCode(result);
			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
			result.AppendLine(helper.GetUserSectionStart());
			result.AppendLine(helper.GetUserSectionEnd());
			result.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
			
			return result.ToString();
		}
		
		/// <summary>
		/// Grids with no base table and no inferred For each get no loading code at all; the output
		/// is a comment block naming the variables the user's own load code can read, followed by
		/// the user section and the subroutine call.
		/// </summary>
		private string GenerateLoadMethodNoBaseTable()
		{
			StringBuilder result = new StringBuilder();
			result.AppendLine("/* Usage tips:");
			result.AppendLine("&SearchText: Contains the text placed in the search field");
			result.AppendLine("&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields are used");
			result.AppendLine("&start: Contains the index of the first record that should be loaded");
			result.AppendLine("&count: Contains the amount of records that should be loaded");
			result.AppendLine("&OrderedBy: Contains the order in which the records should be loaded");
			result.AppendLine("*/");
			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
			result.AppendLine(helper.GetUserSectionStart());
			result.AppendLine(helper.GetUserSectionEnd());
			result.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
			return result.ToString();
		}
		
		/// <summary>
		/// Yields the where conditions of the inferred For each in three groups: each filter's
		/// non-empty condition, then each ';'-separated piece of Conditions, then each
		/// ';'-separated piece of AdvancedConditions. Example: Conditions "A &gt; 1;B &lt; 2"
		/// yields "A &gt; 1" and "B &lt; 2". Unlike GenerateGridConditionsPropertyValue, this
		/// includes the advanced conditions.
		/// </summary>
		private IEnumerable<String> GetGridConditions()
		{
			//Generate filters based on filter nodes.
			FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
			if ((filtersNode != null) && !filtersNode.Children.IsEmpty<BaseDesignerNode>())
			{
				foreach (string condition in filtersNode.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data).Where(c => !string.IsNullOrEmpty(c)))
				{
					yield return condition;
				}
			}
			//Use node based conditions.
			if ((this.Conditions != null) && !string.IsNullOrEmpty(this.Conditions.Data))
			{
				foreach (string s in this.Conditions.Data.Split(';'))
				{
					yield return s;
				}
			}
			//Use advanced conditions
			if ((this.AdvancedConditions != null) && !string.IsNullOrEmpty(this.AdvancedConditions.StrCode))
			{
				foreach (string s in this.AdvancedConditions.StrCode.Split(';'))
				{
					yield return s;
				}
			}
		}
		
		/// <summary>
		/// Generates a For each loop for grids whose variables load from attributes with no base
		/// table. The structure follows the data provider case, with two differences: once
		/// LoadCount passes start + count the loop exits early, and a bottom summary is compared
		/// with start + count instead of count.
		/// </summary>
		private string GenerateLoadMethodInferredForeach()
		{
			SDForm form = this.FormDesignerPart.RootElement as SDForm;
			StringBuilder result = new StringBuilder();
			result.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId("LoadCount")));
			
			AttributesNode summaryNode = this.GetChildByType<AttributesNode>();
			if ((summaryNode != null) && (this.SummaryLocation == SummaryLocation_Enum.Top))
			{
				result.AppendLine(string.Format("If &{0} = 0", form.GetVariableNameFromId("start")));
				result.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
				result.AppendLine("Load");
				result.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
				result.AppendLine("EndIf");
			}
			// With a BaseTrn the loop names its fully qualified transaction; without one the For
			// each has no table and relies on the where and defined-by clauses.
			if (this.BaseTrn != null)
			{
				result.AppendLine(string.Format("{0}For each {1}", Environment.NewLine, this.BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model)));
			}
			else
			{
				result.AppendLine(Environment.NewLine + "For each");
			}
			
			//Generate where clause.
			foreach (string s in this.GetGridConditions())
			{
				// Each condition becomes its own where line; conditions from GetGridConditions are
				// emitted without changes.
				result.AppendLine(string.Format("where {0}", s));
			}
			
			// The defined by clause ends its own line, so the line that follows starts on a new
			// line.
			if ((this.DefinedBy != null) && !string.IsNullOrEmpty(this.DefinedBy.Data))
			{
				result.AppendLine(string.Format("\r\n\t\tdefined by {0}", this.DefinedBy.Data));
			}
			
			// Counting, the LoadRow flag and the user section follow the same order as in the data
			// provider loop, so row skipping works the same way.
			result.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
			result.AppendLine(string.Format("&{0} = True", this.GetVariableNameFromId("LoadRow")));
			this.AppendInitializeInGridItemsCode(result);
			this.AppendSpecificLoadCode(result);
			UserMethodGeneratorHelper helperUserMethod = new UserMethodGeneratorHelper("LoadRowVars");
			result.AppendLine(helperUserMethod.GetUserSectionStart());
			result.AppendLine(helperUserMethod.GetUserSectionEnd());
			result.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
			result.AppendLine(string.Format("If &{0} = True", this.GetVariableNameFromId("LoadRow")));
			result.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0",
			                                this.GetVariableNameFromId("LoadCount"),
			                                form.GetVariableNameFromId("start"),
			                                form.GetVariableNameFromId("count")));
			result.AppendLine("Load");
			result.AppendLine("Else");
			// Early exit, worked: start = 10, count = 5; items 11 to 15 are loaded, and the item
			// counted as 16 ends the loop, so later records are not read. With count = 0 the first
			// check always passes and the loop never exits early.
			result.AppendLine(string.Format("If  &{0} > &{1} + &{2}", this.GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("start"), form.GetVariableNameFromId("count")));
			result.AppendLine("Exit");
			result.AppendLine("EndIf");
			result.AppendLine("EndIf");
			result.AppendLine("Else");
			result.AppendLine(string.Format("&{0} -= 1", this.GetVariableNameFromId("LoadCount")));
			result.AppendLine("EndIf");
			result.AppendLine("EndFor");
			
			if (summaryNode != null)
			{
				if (this.SummaryLocation == SummaryLocation_Enum.Bottom)
				{
					// Here the summary is added when LoadCount is below count + start. Example:
					// start = 10, count = 5 and the loop stopped at LoadCount 13, so 13 < 15 and
					// the summary follows the last row.
					result.AppendLine(string.Format("If &{0} < &{1} + &{2}", this.GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("count"), form.GetVariableNameFromId("start")));
					result.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
					result.AppendLine("Load");
					result.AppendLine("EndIf");
				}
			}
			return result.ToString();
		}
		
		/// <summary>
		/// Base-table grids get no loop here; the loading itself is driven by the grid-data element
		/// from AppendGridData, and only the per-row specific code and user hooks are emitted.
		/// </summary>
		private string GenerateLoadMethodWithBaseTable()
		{
			StringBuilder result = new StringBuilder();
			this.AppendSpecificLoadCode(result);
			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("LoadRowVars");
			result.AppendLine(helper.GetUserSectionStart());
			result.AppendLine(helper.GetUserSectionEnd());
			result.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
			return result.ToString();
		}
		
		/// <summary>
		/// Always true, so GenerateDefaultActionMethod never takes its null branch.
		/// </summary>
		public bool ShouldGenerateDefaultAction()
		{
			return true;
		}
		
		[BaseDesignerNodeMethodImplementer("UserDefaultAction")]
		public string GenerateDefaultActionUserMethod()
		{
			return string.Empty;
		}
		
		/// <summary>
		/// Emits an empty DefaultAction user section followed by a Do of the user default-action
		/// subroutine.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("DefaultAction")]
		public string GenerateDefaultActionMethod()
		{
			if (this.ShouldGenerateDefaultAction())
			{
				StringBuilder result = new StringBuilder();
				UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("DefaultAction");
				result.AppendLine(helper.GetUserSectionStart());
				result.AppendLine(helper.GetUserSectionEnd());
				result.AppendLine("Do " + this.GetEventNameFromId("UserDefaultAction"));
				return result.ToString();
			}
			return null;
		}
		
		/// <summary>
		/// No method of this node declares parameters, and user-edited parameters are not kept.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}
		
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}
		
		/// <summary>
		/// Classifies the grid by fixed precedence: an SDT reference wins, then a data provider,
		/// then any grid attribute, then any variable based on an inferred For each that loads from
		/// an attribute. Example: a grid with both GridSDT and DataProvider set is an SDTGrid.
		/// Variables with no such member, or no variables at all, give WithoutBaseTable.
		/// </summary>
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
				else if (!this.GridAttributes.IsEmpty())
				{
					return GridType_Enum.WithBaseTable;
				}
				else if (!this.GridVariables.IsEmpty())
				{
					if (this.GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.ForEachInfered && varNode.LoadFromAttribute))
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
		
		/// <summary>
		/// Builds the conditions text for the grid-data element, only for base-table grids; other
		/// types get null. Filter conditions are each followed by ';' and Conditions is appended
		/// last with a line break. Example: filters "A &gt; 1" and "B &lt; 2" plus Conditions "C =
		/// 3" give "A &gt; 1;B &lt; 2;C = 3" and a newline.
		/// </summary>
		public string GenerateGridConditionsPropertyValue()
		{
			if (this.GridType != GridType_Enum.WithBaseTable)
			{
				return null;
			}
			StringBuilder sb = new StringBuilder();
			FiltersNode filters = this.GetChildByType<FiltersNode>();
			if (filters != null && filters.GetChildrenByType<FilterNode>().Count() > 0)
			{
				foreach (FilterNode filter in filters.GetChildrenByType<FilterNode>())
				{
					if (!string.IsNullOrEmpty(filter.Condition.Data))
					{
						sb.Append(filter.Condition.Data + ";");
					}
				}
			}
			if ((this.Conditions != null) && !string.IsNullOrEmpty(this.Conditions.Data))
			{
				sb.AppendLine(this.Conditions.Data);
			}
			return sb.ToString();
		}
		
		/// <summary>
		/// Declares, lazily and in this order, the variables the generated code uses, each tagged
		/// with a VariableDef id so its name is built from the class attributes. The set depends on
		/// GridType, so it must stay in step with what the Load generators emit.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			Variable var;
			GridType_Enum gridType = this.GridType;
			
			if (gridType == GridType_Enum.DataProviderGrid)
			{
				KBModel model = this.FormDesignerPart.Model;
				DataProvider dataProvider = (DataProvider)this.DataProvider.GetKBObject(model);
				// The item variable follows the provider's output: with OutputCollection it is
				// defined on the whole output SDT, otherwise on the level named by the SDT root's
				// collection item name.
				Jalnora.Genexus.Common.Objects.SDT sdtObject = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as Jalnora.Genexus.Common.Objects.SDT;
				bool outputCollection = dataProvider.GetPropertyValue<bool>("OutputCollection");
				var = new Variable(varsPart);
				if (outputCollection)
				{
					VariableDefinitionHelper.DefineVariableOnSDT(var, sdtObject);
				}
				else
				{
					VariableDefinitionHelper.DefineVariableOnSDTLevel(var, sdtObject, sdtObject.SDTStructure.Root.CollectionItemName);
				}
				yield return new FormVariable(var, "DataProviderSdtItem");
			}
			
			// LoadCount and LoadRow are declared for base-table, data provider and inferred For
			// each grids.
			if ((gridType == GridType_Enum.WithBaseTable) || (gridType == GridType_Enum.DataProviderGrid) || (gridType == GridType_Enum.WithoutBaseTableForEachInfered))
			{
				//LoadCount
				var = new Variable(varsPart);
				// Numeric type values are cast straight to eDBType; LoadRow and ItemSelected below
				// share the same value.
				var.Type = (eDBType)4;
				yield return new FormVariable(var, "LoadCount");
				//LoadRow
				var = new Variable(varsPart);
				var.Type = (eDBType)15;
				yield return new FormVariable(var, "LoadRow");
			}
			
			// Only an SDT grid with no level set owns its SDT variable; grids on a level read the
			// collection of another node instead.
			if (this.GridDefinesSDT())
			{
				var = new Variable(varsPart);
				Jalnora.Genexus.Common.Objects.SDT sdtObject = this.GridSDT.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
				VariableDefinitionHelper.DefineVariableOnSDT(var, sdtObject);
				yield return new FormVariable(var, "SDTVariable");
			}
			
			if (this.ContainsSelectionVariableInLayout())
			{
				var = new Variable(varsPart);
				var.Type = (eDBType)15;
				yield return new FormVariable(var, "ItemSelected");
			}
		}
		
		/// <summary>
		/// Paging variables are required for base-table, no-base-table and data provider grids, but
		/// not for SDT grids or inferred For each grids.
		/// </summary>
		public bool RequiresPagingVariables()
		{
			GridType_Enum gridType = this.GridType;
			return (gridType == GridType_Enum.WithoutBaseTable) || (gridType == GridType_Enum.WithBaseTable) || (gridType == GridType_Enum.DataProviderGrid);
		}
		
		/// <summary>
		/// Search variables are needed only when the filters are in fixed position and at least one
		/// FilterNode child exists.
		/// </summary>
		public bool RequiresSearchVariables()
		{
			FiltersNode filter = this.GetChildByType<FiltersNode>();
			if (filter != null)
			{
				if ((filter.VisualizationMode == VisualizationModeEnum.FixedPosition) && (!filter.GetChildrenByType<FilterNode>().IsEmpty()))
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// An on-demand filters node requires the search action, even when it has no filters.
		/// </summary>
		public bool RequiresSearchAction()
		{
			FiltersNode filter = this.GetChildByType<FiltersNode>();
			return filter != null && filter.VisualizationMode == VisualizationModeEnum.OnDemand;
		}
		
		/// <summary>
		/// Writes the grid-data element: the Grid control name and the conditions from
		/// GenerateGridConditionsPropertyValue, then an orders section and a search section. Both
		/// sections are always emitted, empty when there is no OrdersNode or no fixed-position
		/// filters. Each order lists its attribute pairs, and each fixed filter contributes its
		/// FilterVariable as a search attribute under the filter's name.
		/// </summary>
		internal void AppendGridData(StringBuilder sb)
		{
			FiltersNode filter = this.GetChildByType<FiltersNode>();
			OrdersNode ordersNode = this.GetChildByType<OrdersNode>();
			sb.Append(SDLayoutHelper.BeginGridData(this.GetControlNameFromId("Grid"), this.GenerateGridConditionsPropertyValue()));
			sb.Append(SDLayoutHelper.BeginGridDataOrders());
			if (ordersNode != null)
			{
				foreach (OrderOption order in ordersNode.GecyviLorptions())
				{
					sb.Append(SDLayoutHelper.BeginGridDataOrder(order.Description));
					foreach (var atts in order.Attributes)
					{
						sb.Append(SDLayoutHelper.GridDataOrderAttribute(atts.Item1, atts.Item2));
					}
					sb.Append(SDLayoutHelper.EndGridDataOrder());
				}
			}
			sb.Append(SDLayoutHelper.EndGridDataOrders());
			sb.Append(SDLayoutHelper.BeginGridDataSearch());
			if ((filter != null) && !filter.Children.IsEmpty<BaseDesignerNode>() && (filter.VisualizationMode == VisualizationModeEnum.FixedPosition))
			{
				foreach (FilterNode filterNode in filter.GetChildrenByType<FilterNode>())
				{
					sb.Append(SDLayoutHelper.GridDataAttribute(String.Format("&{0}", filterNode.GetVariableNameFromId("FilterVariable")), filterNode.Name));
				}
			}
			sb.Append(SDLayoutHelper.EndGridDataSearch());
			sb.Append(SDLayoutHelper.EndGridData());
		}
		
		/// <summary>
		/// Builds the expression for the collection the grid iterates. Example: main SDT variable
		/// Grid1_SDT and LevelGridSDT "Items" give "&amp;Grid1_SDT.Items"; with no level it is
		/// "&amp;Grid1_SDT".
		/// </summary>
		internal string GetSDTCollection()
		{
			string result = "&" + this.GetMainSDT();
			if (!String.IsNullOrEmpty(this.LevelGridSDT))
			{
				return result + "." + this.LevelGridSDT;
			}
			return result;
		}
		
		/// <summary>
		/// Finds the SDT variable name: its own when this grid defines the SDT, otherwise that of
		/// the node the helper reports as SDT definer, following parent grids recursively or asking
		/// an AttributesNode for its level SDT. Any other definer, including none, throws with the
		/// grid name and its SDT element.
		/// </summary>
		internal string GetMainSDT()
		{
			if (this.GridDefinesSDT())
			{
				return this.GridSDTVariableName();
			}
			BaseDesignerNode definerNode = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);
			if (definerNode is BaseGridNode)
			{
				return ((BaseGridNode)definerNode).GetMainSDT();
			}
			if (definerNode is AttributesNode)
			{
				return ((AttributesNode)definerNode).GetLevelSDT();
			}
			
			throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, BaseDesignerNode.GetBasedOnSdtElementName(this.BasedOnSdtObject, this.LevelGridSDT)));
		}
		
		/// <summary>
		/// True only for an SDT grid with no LevelGridSDT; such a grid declares the SDTVariable
		/// itself.
		/// </summary>
		internal bool GridDefinesSDT()
		{
			if (this.GridType != GridType_Enum.SDTGrid)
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
			return (string)this.GetVariableNameFromId("SDTVariable");
		}
		
		/// <summary>
		/// Data provider grids are checked only against their provider's output, so the orders
		/// check below does not apply to them. Any other grid type except base-table fails when it
		/// has an OrdersNode child.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (this.GridType == GridType_Enum.DataProviderGrid)
			{
				return this.ValidateDataProviderGrid(output);
			}
			
			//Validate that orders are only defined in a grid based on a table.
			if ((this.GridType != GridType_Enum.WithBaseTable) && (this.HasChildNodeType(typeof(OrdersNode))))
			{
				output.Add(new OutputError(Messages.OnlyGridsWithBaseTableCanContainOrdersInSD, (MessageLevel)1,
				                           new FormDesignerPosition(this)));
				return false;
			}
			
			return true;
		}
		
		/// <summary>
		/// Checks every variable marked LoadFromDataProvider against the provider's output members,
		/// reporting each mismatch instead of stopping at the first, and returns false if any
		/// failed. The name match is case-sensitive.
		/// </summary>
		private bool ValidateDataProviderGrid(OutputMessages output)
		{
			bool isValid = true;
			List<string> possibleNames = this.GetValidNamesFromDataProvider();
			
			foreach (IGridVariableNode varNode in this.GridVariables)
			{
				if (!varNode.LoadFromDataProvider)
				{
					continue;
				}
				if (!possibleNames.Contains(varNode.InternalName))
				{
					output.Add(new OutputError(string.Format(Messages.VariableDoesNotMatchSDTMember, varNode.InternalName, this.DataProvider.GetFullQualifiedName(this.FormDesignerPart.Model))));
					isValid = false;
				}
			}
			
			return isValid;
		}
		
		/// <summary>
		/// Collects the names of the leaf items that GetItems returns for the root of the
		/// provider's OutputSDT; these are the only names a provider-loaded variable may have.
		/// </summary>
		private List<string> GetValidNamesFromDataProvider()
		{
			List<string> ret = new List<string>();
			KBModel kbModel = this.FormDesignerPart.Model;
			var dataItems = this.DataProvider.GetKBObject(kbModel).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(kbModel) as Jalnora.Genexus.Common.Objects.SDT;
			var root = dataItems.SDTStructure.Root;
			foreach (SDTItem item in root.GetItems<SDTItem>().Where(i => i.IsLeafItem))
			{
				ret.Add(item.Name);
			}
			return ret;
		}
		
		public override int GetHelpPageId()
		{
			return 20912;
		}
	}
}
