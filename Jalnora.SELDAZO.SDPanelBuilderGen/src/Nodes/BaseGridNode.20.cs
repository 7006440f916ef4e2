/*
 * Describes a grid element of a panel designer and turns its settings into layout markup, Load
 * event source text, variable declarations and validation messages. Settings such as the data
 * provider, base transaction, SDT, conditions and summary location are kept in the node's property
 * bag. GridType is worked out from which data source is set, and most generators branch on it, so
 * changing its rules changes the generated code, the declared variables and the validation at
 * once. Child nodes for filters, orders and attributes add filter tables, where clauses, parameter
 * values, order sections and summary rows. The generated Load text relies on the counter, row flag
 * and paging variables declared by GetVariables and by the root form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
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
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("Grid", ControlType_Enum.Grid, ControlVisibilityType_Enum.DesignerOnly, "{InternalName}", false)]
	[ControlDef("GridFilter", ControlType_Enum.Grid, ControlVisibilityType_Enum.DesignerOnly, "GridFilter_{InternalName}", false)]
	[MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateNotInUserControl, "{InternalName}.Load", false)]
	[MethodDef("UserDefaultAction", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Private, "'U_GridDefaultAction{InternalName}'", false)]
	[MethodDef("SubLoadRowVars", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Private, "'U_LoadRowVars{InternalName}'", false)]
	[ControlDef("GridSummary", ControlType_Enum.Grid, ControlVisibilityType_Enum.DesignerOnly, "GridSummary_{InternalName}", false)]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.DesignerOnly, "DP_SDT_ITEM_{InternalName}", true)]
	[VariableDef("LoadCount", VariableVisibilityType_Enum.DesignerOnly, "LoadCount_{InternalName}", true)]
	[MethodDef("DefaultAction", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateNotInUserControl, "'E_GridDefaultAction{InternalName}'", false)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.DesignerOnly, "{InternalName}_SDT", true)]
	[VariableDef("LoadRow", VariableVisibilityType_Enum.DesignerOnly, "LoadRow_{InternalName}", true)]
	[VariableDef("ItemSelected", VariableVisibilityType_Enum.DesignerOnly, "ItemSelected_{InternalName}", true)]
	public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
	{
		// Falls back to the base caption whenever InternalName is null or empty.
		public override string InternalCaption
		{
			get
			{
				if ((string.IsNullOrEmpty(InternalName)))
				{
					return base.InternalCaption;
				}
				return InternalName;
			}
		}

		// Offers a single command, which changes the grid layout.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandChangeGridLayout();
		}

		[DefaultValue("<default>")]
		[NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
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

		// Stored as text and read in two ways: GetGridConditions splits Data on ';' into where
		// clauses, while GenerateGridConditionsPropertyValue appends Data unchanged.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue("")]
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

		// Read only by GetGridConditions, which splits StrCode on ';'. It therefore affects only
		// the inferred For each load and never the grid conditions property value.
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		[DefaultValue("")]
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

		// When Data is non-empty, it is emitted as a defined by clause, and only in the inferred
		// For each load.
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
				SetPropertyValue("DefinedBy", value);
			}
		}

		[DefaultValue("100%")]
		[NodePropertyDefinition]
		public string ScrollHeight
		{
			get
			{
				return GetPropertyValue<string>("ScrollHeight");
			}
			set
			{
				SetPropertyValue("ScrollHeight", value);
			}
		}

		// When set and GridSDT is not, GridType becomes DataProviderGrid. A set value also hides
		// BaseTrn in IsVisibleProperty.
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[Category("Data Source")]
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

		// Names the table in the inferred For each. When it is null, a bare For each is emitted.
		[Category("Data Source")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		[KBObjectReferenceSettings(typeof(Transaction))]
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

		// Takes priority over every other data source: any non-null value makes GridType SDTGrid.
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

		// Yields null when GridSDT is null or when the referenced object is not an SDT.
		public SDT BasedOnSdtObject
		{
			get
			{
				return GridSDT?.GetKBObject(FormDesignerPart.Model) as SDT;
			}
		}

		// With an SDT grid, an empty level means this grid declares its own SDT variable. A
		// non-empty level is appended as a member path in GetSDTCollection.
		[Category("SDT")]
		[NodePropertyDefinition]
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

		// Decides whether the generated Load emits the summary row before the data rows (only on
		// the first page) or after them (only on the last page). It has effect only when an
		// AttributesNode child exists.
		[Category("Grid Summary")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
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

		// Passed unchanged to BeginGridData as the refresh value.
		[Category("Refresh timeout")]
		[NodePropertyDefinition]
		public int Lapse
		{
			get
			{
				return GetPropertyValue<int>("Lapse");
			}
			set
			{
				SetPropertyValue("Lapse", value);
			}
		}

		// BaseTrn is hidden whenever a data provider is set, and otherwise shown only when the
		// grid has attributes. SummaryLocation is shown only when an AttributesNode child exists.
		// Every other property is visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "BaseTrn":
					if ((DataProvider != null))
					{
						return false;
					}
					return !GridAttributes.IsEmpty();
				case "SummaryLocation":
					return (GetChildByType<AttributesNode>() != null);
			}
			return true;
		}

		// The filter table wraps the grid only when a FiltersNode exists, has children and uses
		// fixed position. The result is a two-row table with the filters above the grid. On-demand
		// filters leave the grid layout unwrapped.
		public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			var filterNode = GetChildByType<FiltersNode>();
			if ((filterNode == null))
			{
				return GetGridLayout(s, layoutRoot);
			}
			if (filterNode.Children.IsEmpty())
			{
				return GetGridLayout(s, layoutRoot);
			}
			if (filterNode.VisualizationMode == VisualizationModeEnum.FixedPosition)
			{
				var sb = new StringBuilder();
				sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridFilter"), null, null));
				sb.Append(SDLayoutHelper.BeginTableRow());
				sb.Append(SDLayoutHelper.BeginTableCell());
				sb.Append(filterNode.GetLayout(s, layoutRoot));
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

		// A FiltersNode child must exist, since filterNode is dereferenced with no null check.
		// Builds one high-priority action bar item that triggers the filter node's ShowFilters
		// event, using the image from the designer settings.
		internal string GetSearchButtonLayout(System.Xml.XmlNode layoutRoot, LayoutSize s)
		{
			var settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			var filterNode = GetChildByType<FiltersNode>();
			return SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) +
				SDLayoutHelper.Action(filterNode.GetControlNameFromId("ShowFilters"), filterNode.GetEventNameFromId("ShowFilters"), 0, 0, string.Empty, true, InvisibleModeEnum.CollapseSpace, true, settings.ShowFiltersActionImage, null, ImagePositionEnum.AboveText, null)
				+ SDLayoutHelper.EndActionBarItem();
		}

		// When an AttributesNode child exists, the content layout is parsed as XML and the level's
		// layout is appended inside the first grid element. This nests the level markup within the
		// grid. The base layout must be well-formed and contain a grid element.
		private string GetGridLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			string baseLayout = GetGridContentLayout(s, layoutRoot);
			var level2 = GetChildByType<AttributesNode>();
			if (level2 == null)
			{
				return baseLayout;
			}

			var doc = new System.Xml.XmlDocument();
			doc.InnerXml = baseLayout;
			var grid = doc.SelectSingleNode("//grid");
			var level2Layout = level2.GetLayout(s, layoutRoot);
			grid.InnerXml = grid.InnerXml + level2Layout;
			return doc.InnerXml;
		}

		// Returns an empty body, so the subroutine starts empty.
		[BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
		public string GenerateLoadRowVarsSubroutine()
		{
			return string.Empty;
		}

		// Chooses the Load body from GridType. Each of the five known types has its own generator;
		// any other value yields null.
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

		// Builds Load for a data provider grid. The counter is reset, one For loop runs over the
		// provider's Udp result, and each row raises the counter and sets the row flag. Item
		// initialization, specific load code, a user section and the row variables subroutine
		// follow. Paging is applied by the counter only when the provider takes no paging
		// parameters; otherwise every returned row is loaded.
		private string GenerateLoadMethodDataProviderGrid()
		{
			var summaryNode = GetChildByType<AttributesNode>();
			var pageSearchForm = FormDesignerPart.RootElement as SDForm;

			// Throws the designer exception when the reference does not resolve to a DataProvider.
			var dp = DataProvider.GetKBObject(FormDesignerPart.Model) as DataProvider;

			if (dp == null)
			{
				throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);
			}

			var sb = new StringBuilder();
			sb.AppendLine(String.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));
			// The top summary is loaded only when start is 0, and it counts as a row. Example
			// without paging parameters, with start 0 and count 10: the summary makes the counter
			// 1, the next rows reach 2 to 10 and are loaded, and the row at 11 is not. The first
			// page thus holds the summary and nine data rows.
			if (summaryNode != null && SummaryLocation == SummaryLocation_Enum.Top)
			{
				sb.AppendLine(String.Format("If &{0} = 0", pageSearchForm.GetVariableNameFromId("start")));
				sb.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine(String.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}
			sb.AppendLine(String.Format("For &{0} in {1}.Udp({2})", GetVariableNameFromId("DataProviderSdtItem"), dp.Name, GenerateParameterOrdering(dp)));
			sb.AppendLine(String.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
			// The flag is set to True before the user section and subroutine run, so code there
			// can set it to False to skip the current row.
			sb.AppendLine(String.Format("&{0} = True", GetVariableNameFromId("LoadRow")));
			AppendInitializeInGridItemsCode(sb);
			AppendSpecificLoadCode(sb);
			var userMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userMethodHelper.GetUserSectionStart());
			sb.AppendLine(userMethodHelper.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
			// Without paging parameters, the provider returns every row, so the window start <
			// LoadCount <= start + count selects the page. Example: start 10 and count 10 load the
			// rows counted 11 to 20, and a count of 0 loads all rows.
			if (!dp.ContainsPagingParameters())
			{
				sb.AppendLine(String.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
				sb.AppendLine(String.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), pageSearchForm.GetVariableNameFromId("start"), pageSearchForm.GetVariableNameFromId("count")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
				sb.AppendLine("Else");
				// A skipped row gives its count back, so LoadCount counts only rows that passed
				// the row flag.
				sb.AppendLine(String.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}
			else
			{
				sb.AppendLine("Load");
			}
			sb.AppendLine("EndFor");

			if (summaryNode != null && SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				// The bottom summary is added only when this load filled fewer than &count rows,
				// which marks the last page. Without paging parameters the counter includes
				// skipped rows, so &start is added, as in the inferred For each version.
				if (!dp.ContainsPagingParameters())
				{
					sb.AppendLine(String.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), pageSearchForm.GetVariableNameFromId("count"), pageSearchForm.GetVariableNameFromId("start")));
				}
				else
				{
					sb.AppendLine(String.Format("If &{0} < &{1}", GetVariableNameFromId("LoadCount"), pageSearchForm.GetVariableNameFromId("count")));
				}
				// The item layout is switched to the summary layout just before the extra Load, so
				// only that item uses it.
				sb.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
			}

			return sb.ToString();
		}

		// Each grid variable writes its own initialization for the current grid type, in
		// GridVariables order.
		private void AppendInitializeInGridItemsCode(StringBuilder sb)
		{
			var mode = GridType;
			foreach (var varNode in GridVariables)
			{
				sb.Append(varNode.InitializeGridVariable(mode, this));
			}
		}

		// Builds the comma-separated argument list for the Udp call, following the first
		// signature's parameter order. Parameters named orderby, count and skip (in any case) map
		// to the form's OrderBy, count and start variables. Any other parameter is matched to a
		// filter whose InternalName equals the parameter name or its candidate name. Example: for
		// a signature (Skip, Count, Name), the result is the start variable, the count variable
		// and the matching filter's load variable. With no signature, the result is empty.
		private string GenerateParameterOrdering(DataProvider dataprovider)
		{
			var pageSearchForm = (SDForm)this.FormDesignerPart.RootElement;
			var methodSignature = dataprovider.GetSignatures().FirstOrDefault();

			if (methodSignature != null)
			{
				// One slot for each parameter except the one excluded by name as ReturnValue.
				var parameters = new string[methodSignature.ParametersCount - 1];

				int ix = 0;

				var parms = methodSignature.Parameters.Where(p => p.Name != "ReturnValue");
				foreach (var p in parms)
				{
					// Parameters with a null Object get no value and do not advance ix.
					if (p.Object != null)
					{
						string param = p.Name.ToLowerInvariant();
						if (param == "orderby")
						{
							parameters[ix] = "&" + pageSearchForm.GetVariableNameFromId("OrderBy");
						}
						else if (param == "count")
						{
							parameters[ix] = "&" + pageSearchForm.GetVariableNameFromId("count");
						}
						else if (param == "skip")
						{
							parameters[ix] = "&" + pageSearchForm.GetVariableNameFromId("start");
						}
						else
						{
							var filtersNode = GetChildByType<FiltersNode>();

							if (filtersNode != null)
							{
								bool found = false;
								var filterParmName = p.CandidateParameterName();
								foreach (var f in filtersNode.GetChildrenByType<FilterNode>())
								{
									if (f.InternalName.Equals(p.Name, StringComparison.InvariantCultureIgnoreCase) || f.InternalName.Equals(filterParmName, StringComparison.InvariantCultureIgnoreCase))
									{
										parameters[ix] = "&" + f.GetVariableNameForLoadEvent();
										found = true;
										break;
									}
								}

								// When a filters node exists but no filter matches, generation
								// stops with an exception naming the parameter.
								if (!found)
								{
									throw new SDPanelDesignerException(string.Format(Messages.ParameterValueNotFoundForParameter, p.Name));
								}
							}
						}

						ix++;
					}
				}

				return string.Join(",", parameters);
			}
			return string.Empty;

		}


		// The SDT grid Load holds no loop or paging code: only specific load code, the user
		// section and the row variables subroutine.
		private string GenerateLoadMethodSDTGrid()
		{
			StringBuilder sb = new StringBuilder();

			this.AppendSpecificLoadCode(sb);

			var userMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userMethodHelper.GetUserSectionStart());
			sb.AppendLine(userMethodHelper.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));

			return sb.ToString();
		}

		// Emits usage tips as a comment block, followed by an empty user section. Loading is left
		// entirely to the user, who can rely on the listed search and paging variables.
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
			var userMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userMethodHelper.GetUserSectionStart());
			sb.AppendLine(userMethodHelper.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
			return sb.ToString();
		}

		// A lazy sequence of filter conditions first, then the ';'-split Conditions, then the
		// ';'-split AdvancedConditions. Splitting works on plain text, so each ';' starts a new
		// condition. Empty filter conditions are yielded too; callers drop blank items.
		private IEnumerable<string> GetGridConditions()
		{
			var filtersNode = GetChildByType<FiltersNode>();
			if (filtersNode != null && !filtersNode.Children.IsEmpty())
			{
				foreach (var condition in filtersNode.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data))
				{
					yield return condition;
				}
			}

			if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data))
			{
				var conditions = Conditions.Data.Split(';');
				foreach (var condition in conditions)
				{
					yield return condition;
				}
			}

			if (AdvancedConditions != null && !string.IsNullOrEmpty(AdvancedConditions.StrCode))
			{
				var advCods = AdvancedConditions.StrCode.Split(';');
				foreach (var condition in advCods)
				{
					yield return condition;
				}
			}
		}

		// Builds Load as a For each over the attributes used by the variables. The loop can stop
		// early because the database scan itself yields rows in order. Example with start 20 and
		// count 10: rows counted 1 to 20 are skipped, 21 to 30 are loaded, and the row counted 31
		// triggers Exit. With a count of 0, every row is loaded and Exit is never reached.
		private string GenerateLoadMethodInferredForeach()
		{

			var pageSearchForm = this.FormDesignerPart.RootElement as SDForm;
			var summaryNode = GetChildByType<AttributesNode>();

			var sb = new StringBuilder();
			sb.AppendLine(String.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));
			if ((summaryNode != null) && (SummaryLocation == SummaryLocation_Enum.Top))
			{
				sb.AppendLine(String.Format("If &{0} = 0", pageSearchForm.GetVariableNameFromId("start")));
				sb.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine(String.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}
			if (BaseTrn == null)
			{
				sb.AppendLine("\r\nFor each");
			}
			else
			{
				sb.AppendLine(String.Format("\r\nFor each {0}", BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model)));
			}
			// Filter conditions come first, then the ';'-separated Conditions, then the
			// ';'-separated AdvancedConditions. Each non-empty one becomes its own where clause.
			foreach (var condition in GetGridConditions().Where(c => !string.IsNullOrWhiteSpace(c)))
			{
				sb.AppendLine(String.Format("where {0}", condition));
			}
			// A DefinedBy value whose Data is empty adds no clause.
			if ((DefinedBy != null) && (!string.IsNullOrEmpty(DefinedBy.Data)))
			{
				sb.AppendFormat("\r\n\t\tdefined by {0}", DefinedBy.Data).AppendLine();
			}
			sb.AppendLine(String.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
			sb.AppendLine(String.Format("&{0} = True", GetVariableNameFromId("LoadRow")));
			AppendInitializeInGridItemsCode(sb);
			AppendSpecificLoadCode(sb);
			var userMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userMethodHelper.GetUserSectionStart());

			sb.AppendLine(userMethodHelper.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
			sb.AppendLine(String.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
			sb.AppendLine(String.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), pageSearchForm.GetVariableNameFromId("start"), pageSearchForm.GetVariableNameFromId("count")));
			sb.AppendLine("Load");
			sb.AppendLine("Else");
			// This branch runs only for kept rows outside the window. Rows below the window fall
			// through, and the first row above it ends the loop.
			sb.AppendLine(String.Format("If  &{0} > &{1} + &{2}", GetVariableNameFromId("LoadCount"), pageSearchForm.GetVariableNameFromId("start"), pageSearchForm.GetVariableNameFromId("count")));
			sb.AppendLine("Exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			sb.AppendLine("Else");
			sb.AppendLine(String.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			if ((summaryNode != null) && (SummaryLocation == SummaryLocation_Enum.Bottom))
			{
				// The summary is added only when the loop ended before filling the window, which
				// marks the last page. The bound includes start because the counter also counts
				// the rows skipped before the window.
				sb.AppendLine(String.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), pageSearchForm.GetVariableNameFromId("count"), pageSearchForm.GetVariableNameFromId("start")));
				sb.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
			}
			return sb.ToString();
		}

		// A base-table grid gets no loop or paging code in Load. Its conditions and orders go out
		// through AppendGridData instead.
		private string GenerateLoadMethodWithBaseTable()
		{

			StringBuilder sb = new StringBuilder();
			this.AppendSpecificLoadCode(sb);

			var userMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userMethodHelper.GetUserSectionStart());
			sb.AppendLine(userMethodHelper.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
			return sb.ToString();
		}

		// ShouldGenerateDefaultAction always returns true, so this body, a user section followed
		// by a call to the user default action, is always produced.
		[BaseDesignerNodeMethodImplementer("DefaultAction")]
		public string GenerateDefaultActionMethod()
		{
			if (ShouldGenerateDefaultAction())
			{
				var sb = new StringBuilder();
				var userMethodHelper = new UserMethodGeneratorHelper("DefaultAction");
				sb.AppendLine(userMethodHelper.GetUserSectionStart());
				sb.AppendLine(userMethodHelper.GetUserSectionEnd());
				sb.AppendLine("Do " + GetEventNameFromId("UserDefaultAction"));
				return sb.ToString();
			}
			return null;
		}

		public bool ShouldGenerateDefaultAction()
		{
			return true;
		}

		// Returns an empty body, so the user method starts empty.
		[BaseDesignerNodeMethodImplementer("UserDefaultAction")]
		public string GenerateDefaultActionUserMethod()
		{
			return string.Empty;
		}


		// No generated method declares parameters, and user-added parameters are not kept.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Priority order: GridSDT, then DataProvider, then attributes, which give WithBaseTable.
		// Without attributes, the result is the inferred For each when any variable is based on an
		// attribute and has LoadFromAttribute set; otherwise it is WithoutBaseTable. Example: with
		// both GridSDT and DataProvider set, the result is SDTGrid.
		public GridType_Enum GridType
		{
			get
			{
				if (GridSDT != null) { return GridType_Enum.SDTGrid; }
				if (DataProvider != null) { return GridType_Enum.DataProviderGrid; }
				if (GridAttributes.IsEmpty())
				{
					if (!GridVariables.IsEmpty())
					{
						if (GridVariables.Any(varNode=>varNode.BasedOn.BasedOn== Common.Types.BasedOnType.Attribute && varNode.LoadFromAttribute))
						{
							return GridType_Enum.WithoutBaseTableForEachInfered;
						}
						return GridType_Enum.WithoutBaseTable;
					}
					return GridType_Enum.WithoutBaseTable;
				}
				return GridType_Enum.WithBaseTable;
			}
		}

		// Only base-table grids get a value; every other type returns null. Each non-empty filter
		// condition is followed by ';', then Conditions.Data is added with a line break. Example:
		// filters "A>1" and "" with Conditions "B=2" give "A>1;B=2" and a newline.
		// AdvancedConditions is not included.
		public string GenerateGridConditionsPropertyValue()
		{
			if (GridType == GridType_Enum.WithBaseTable)
			{
				StringBuilder sb = new StringBuilder();

				var filterNode = GetChildByType<FiltersNode>();
				if (filterNode != null)
				{
					if (filterNode.GetChildrenByType<FilterNode>().Any())
					{
						foreach (var filter in filterNode.GetChildrenByType<FilterNode>())
						{
							if (!string.IsNullOrEmpty(filter.Condition.Data))
							{
								sb.Append(filter.Condition.Data + ";");
							}
						}
					}
				}

				if ((Conditions != null) && (!string.IsNullOrEmpty(Conditions.Data)))
				{
					sb.AppendLine(Conditions.Data);
				}

				return sb.ToString();
			}
			return null;
		}

		// A lazy sequence of variables, each tagged with the VariableDef id whose naming pattern
		// it takes. Which ones appear depends on GridType, on whether the grid defines its own SDT
		// and on the selection variable.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable variable;
			GridType_Enum gridType = this.GridType;

			if (gridType == GridType_Enum.DataProviderGrid)
			{
				var model = this.FormDesignerPart.Model;
				var dp = (DataProvider)this.DataProvider.GetKBObject(model);
				// The item variable is typed from the provider's OutputSDT. When OutputCollection
				// is set, it is defined on the whole SDT; otherwise it is defined on the root's
				// collection item level.
				var defaultSdt = ((KBObjectReference)dp.GetPropertyValue("OutputSDT")).GetKBObject(model) as SDT;
				var outputCollection = dp.GetPropertyValue<bool>("OutputCollection");
				variable = new Variable(varPart);
				if (outputCollection)
				{
					VariableDefinitionHelper.DefineVariableOnSDT(variable, defaultSdt);
				}
				else
				{
					VariableDefinitionHelper.DefineVariableOnSDTLevel(variable, defaultSdt, (string)defaultSdt.SDTStructure.Root.CollectionItemName);
				}
				yield return new FormVariable(variable, "DataProviderSdtItem");
			}

			// The counter and row flag are declared only for these grid types.
			if (gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.DataProviderGrid || gridType == GridType_Enum.WithoutBaseTableForEachInfered)
			{
				variable = new Variable(varPart);
				variable.Type = eDBType.NUMERIC;
				yield return new FormVariable(variable, "LoadCount");

				variable = new Variable(varPart);
				variable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(variable, "LoadRow");
			}

			// Only an SDT grid with an empty level declares its own SDT variable. Nested levels
			// reach their data through the node that defines the SDT.
			if (GridDefinesSDT())
			{
				variable = new Variable(varPart);
				VariableDefinitionHelper.DefineVariableOnSDT(variable, this.GridSDT.GetKBObject(this.FormDesignerPart.Model) as SDT);
				yield return new FormVariable(variable, "SDTVariable");
			}

			// The item selection flag is declared only when the layout uses the selection
			// variable.
			if (ContainsSelectionVariableInLayout())
			{
				variable = new Variable(varPart);
				variable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(variable, "ItemSelected");
			}
		}

		// Every grid type except SDTGrid asks for the shared paging variables.
		public bool RequiresPagingVariables()
		{
			GridType_Enum mode = GridType;
			// SDT grids do not request the shared paging variables.
			if ((mode == GridType_Enum.WithBaseTable)
				|| (mode == GridType_Enum.WithoutBaseTable)
				|| (mode == GridType_Enum.WithoutBaseTableForEachInfered)
				|| (mode == GridType_Enum.DataProviderGrid))
			{
				return true;
			}
			return false;
		}

		// Search variables are needed only for fixed-position filters with at least one FilterNode
		// child.
		public bool RequiresSearchVariables()
		{
			var filtersNode = GetChildByType<FiltersNode>();
			if (filtersNode != null && filtersNode.VisualizationMode == VisualizationModeEnum.FixedPosition)
			{
				return !filtersNode.GetChildrenByType<FilterNode>().IsEmpty();
			}
			return false;
		}

		// An on-demand filters node needs the search action even when it has no children.
		public bool RequiresSearchAction()
		{
			var filtersNode = GetChildByType<FiltersNode>();
			return filtersNode != null && filtersNode.VisualizationMode == VisualizationModeEnum.OnDemand;
		}

		// Writes the grid data section: the grid name, the conditions from
		// GenerateGridConditionsPropertyValue and Lapse, then orders, then search fields. The
		// orders and search sections are written even when empty. Search fields are listed only
		// for fixed-position filters, one for each FilterNode, as the filter variable paired with
		// the filter name.
		internal void AppendGridData(StringBuilder sb)
		{
			var filtersNode = GetChildByType<FiltersNode>();
			var ordersNode = GetChildByType<OrdersNode>();
			sb.Append(SDLayoutHelper.BeginGridData(GetControlNameFromId("Grid"), GenerateGridConditionsPropertyValue(), Lapse));
			sb.Append(SDLayoutHelper.BeginGridDataOrders());
			if (ordersNode != null)
			{
				// Each order is written with its description and then its attribute pairs, passing
				// Item1 and Item2 in that order.
				foreach (var order in ordersNode.GecyviLorptions())
				{
					sb.Append(SDLayoutHelper.BeginGridDataOrder(order.Description));
					foreach (var attribute in order.Attributes)
					{
						sb.Append(SDLayoutHelper.GridDataOrderAttribute(attribute.Item1, attribute.Item2));
					}
					sb.Append(SDLayoutHelper.EndGridDataOrder());
				}
			}
			sb.Append(SDLayoutHelper.EndGridDataOrders());
			sb.Append(SDLayoutHelper.BeginGridDataSearch());
			if (filtersNode != null)
			{
				if (!filtersNode.Children.IsEmpty())
				{
					if (filtersNode.VisualizationMode == VisualizationModeEnum.FixedPosition)
					{
						foreach (var filter in filtersNode.GetChildrenByType<FilterNode>())
						{
							sb.Append(SDLayoutHelper.GridDataAttribute(string.Format("&{0}", filter.GetVariableNameFromId("FilterVariable")), filter.Name));
						}
					}
				}
			}
			sb.Append(SDLayoutHelper.EndGridDataSearch());
			sb.Append(SDLayoutHelper.EndGridData());
		}

		// Example: if the main SDT variable is X and the level is Items, the result is "&X.Items".
		// With an empty level, it is "&X".
		internal string GetSDTCollection()
		{
			string gridSDTVar = "&" + GetMainSDT();
			if (!string.IsNullOrEmpty(LevelGridSDT))
			{
				return gridSDTVar + "." + LevelGridSDT;
			}
			return gridSDTVar;
		}

		#region SDT Handling
		// Resolves the SDT variable name for this grid. A grid that defines its own SDT uses its
		// own variable. Otherwise the defining node found by SDTHandlingHelper is asked: a grid
		// recurses through this method, and an attributes node returns its level SDT. Any other
		// result, including none, throws with the grid name and the SDT element name.
		internal string GetMainSDT()
		{
			if (GridDefinesSDT())
			{
				return GridSDTVariableName();
			}

			var sdtDefinerNode = SDTHandlingHelper.GetSDTDefinerNode(this);

			if (sdtDefinerNode is BaseGridNode)
			{
				return ((BaseGridNode)sdtDefinerNode).GetMainSDT();
			}
			else if (sdtDefinerNode is AttributesNode)
			{
				return ((AttributesNode)sdtDefinerNode).GetLevelSDT();
			}
			throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode.GetBasedOnSdtElementName(this.BasedOnSdtObject, this.LevelGridSDT)));
		}

		// True only for an SDT grid whose LevelGridSDT is null or empty.
		internal bool GridDefinesSDT()
		{
			if (this.GridType == GridType_Enum.SDTGrid)
			{
				if (string.IsNullOrEmpty(this.LevelGridSDT))
					return true;
			}
			return false;
		}

		internal string GridSDTVariableName()
		{
			return GetVariableNameFromId("SDTVariable");
		}
		#endregion

		// Data provider grids are checked only against the provider's SDT members, so the orders
		// rule below does not apply to them. Any other grid without a base table fails when it
		// contains an OrdersNode.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (this.GridType == GridType_Enum.DataProviderGrid)
			{
				return ValidateDataProviderGrid(output);
			}

			if (this.GridType != GridType_Enum.WithBaseTable)
			{
				if (HasChildNodeType(typeof(OrdersNode)))
				{
					output.Add(new OutputError(Messages.OnlyGridsWithBaseTableCanContainOrdersInSD, MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
			}
			return true;
		}

		#region Data Provider Grid
		// Only variables marked LoadFromDataProvider are checked. Each mismatch adds its own error
		// and the loop continues, so all mismatches are reported in one pass.
		private bool ValidateDataProviderGrid(OutputMessages output)
		{
			bool isValid = true;

			var validNames = GetValidNamesFromDataProvider();

			//validate variables
			foreach (var variable in this.GridVariables)
			{
				if (!variable.LoadFromDataProvider)
					continue;

				// List.Contains compares names by exact, case-sensitive match.
				if (!validNames.Contains(variable.InternalName))
				{
					output.Add(new OutputError(string.Format(Messages.VariableDoesNotMatchSDTMember,variable.InternalName,((KBObjectReference)this.DataProvider).GetFullQualifiedName(this.FormDesignerPart.Model))));
					isValid = false;
				}
			}

			return isValid;
		}

		// Collects the names of the leaf items returned by the root of the provider's OutputSDT.
		// These are the only names a data provider variable may match.
		private List<string> GetValidNamesFromDataProvider()
		{
			var validNames = new List<string>();

			var model = base.FormDesignerPart.Model;
			var dp = (DataProvider)this.DataProvider.GetKBObject(model);
			var sdt = ((KBObjectReference)dp.GetPropertyValue("OutputSDT")).GetKBObject(model) as Jalnora.Genexus.Common.Objects.SDT;
			var root = sdt.SDTStructure.Root;
			var items = root.GetItems<SDTItem>();

			foreach (var item in items.Where(i => i.IsLeafItem))
			{
				validNames.Add(item.Name);
			}

			return validNames;
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 20912;
		}

	}

}
