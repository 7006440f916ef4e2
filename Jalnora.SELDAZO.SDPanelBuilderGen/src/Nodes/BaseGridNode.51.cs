/*
 * Implements the designer node for a grid on a panel form. It works out a grid type from its
 * properties and children, and from that type it generates the layout markup, the Load and
 * default-action event code, the form variables that code needs, and validation messages. The
 * class attributes declare the controls, variables and methods the node owns, each named from a
 * template containing {InternalName`}`, and the Get...NameFromId calls resolve those ids to
 * concrete names. GridType is recomputed on every read, so the generators, GetVariables and
 * validation agree only while the properties stay unchanged between calls. Load code for data
 * provider and inferred for-each grids pages rows through the form's start and count variables,
 * using the LoadCount and LoadRow variables that GetVariables declares for exactly those two
 * types.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common;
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

using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("Grid", ControlType_Enum.Unspecified, ControlVisibilityType_Enum.ThisForm, "{InternalName}", false)]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.ThisForm, "DP_SDT_ITEM_{InternalName}", true)]
	[ControlDef("GridFilter", ControlType_Enum.Unspecified, ControlVisibilityType_Enum.ThisForm, "GridFilter_{InternalName}", false)]
	[ControlDef("GridSummary", ControlType_Enum.Unspecified, ControlVisibilityType_Enum.ThisForm, "GridSummary_{InternalName}", false)]
	[VariableDef("ItemSelected", VariableVisibilityType_Enum.ThisForm, "ItemSelected_{InternalName}", true)]
	[VariableDef("LoadRow", VariableVisibilityType_Enum.ThisForm, "LoadRow_{InternalName}", true)]
	[MethodDef("SubLoadRowVars", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_LoadRowVars{InternalName}'", false)]
	[MethodDef("DefaultAction", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "'E_GridDefaultAction{InternalName}'", false)]
	[MethodDef("UserDefaultAction", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_GridDefaultAction{InternalName}'", false)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.ThisForm, "{InternalName}_SDT", true)]
	[MethodDef("Load", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "{InternalName}.Load", false)]
	[VariableDef("LoadCount", VariableVisibilityType_Enum.ThisForm, "LoadCount_{InternalName}", true)]
	public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
	{
		#region Properties

		// Shows the node's internal name in the designer, and falls back to the base caption while
		// that name is null or empty.
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(this.InternalName))
					return base.InternalCaption;
				return this.InternalName;
			}
		}
		#endregion

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Layout change is the only command offered for grid nodes, and the iterator produces
			// it lazily.
			yield return new CommandChangeGridLayout();
		}

		[DefaultValue("<default>")]
		[NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
		public string Page { get { return this.GetPropertyValue<string>("Page"); } set { this.SetPropertyValue("Page", value); } }

		// Semicolon-separated conditions. GetGridConditions splits them into separate where
		// clauses, while GenerateGridConditionsPropertyValue copies the text unsplit.
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("ITHasAttributesOrEmpty")]
		[NodePropertyDefinition]
		public ConditionType Conditions { get { return this.GetPropertyValue<ConditionType>("Conditions"); } set { this.SetPropertyValue("Conditions", value); } }

		// Code-typed conditions, also split on ';' into where clauses but used only by the
		// inferred for-each Load code. The grid-data conditions property does not include them.
		[BaseDesignerNodeVisibleResolver("ITHasAttributesOrEmpty")]
		[DefaultValue("")]
		[NodePropertyDefinition]
		public Code AdvancedConditions { get { return base.GetPropertyValue<Code>("AdvancedConditions"); } set { this.SetPropertyValue("AdvancedConditions", value); } }

		// Attribute list emitted as a 'defined by' clause after the where clauses of the inferred
		// for-each.
		[BaseDesignerNodeVisibleResolver("ITHasAttributesOrEmpty")]
		[NodePropertyDefinition]
		public ParseAttributesList DefinedBy { get { return base.GetPropertyValue<ParseAttributesList>("DefinedBy"); } set { this.SetPropertyValue("DefinedBy", value); } }

		// When set and GridSDT is not, the grid type becomes DataProviderGrid and Load iterates
		// this data provider's output. Setting it also hides BaseTrn.
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[Category("Data Source")]
		[NodePropertyDefinition]
		public KBObjectReference DataProvider { get { return base.GetPropertyValue<KBObjectReference>("DataProvider"); } set { this.SetPropertyValue("DataProvider", value); } }

		// Optional transaction that qualifies the inferred 'For each'. When it is null, the
		// for-each is emitted without a name. It is visible only when no data provider is set and
		// the grid has attributes.
		[Category("Data Source")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		[KBObjectReferenceSettings(typeof(Transaction))]
		public KBObjectReference BaseTrn { get { return base.GetPropertyValue<KBObjectReference>("BaseTrn"); } set { this.SetPropertyValue("BaseTrn", value); } }

		// In GridType this reference takes precedence over every other data source and makes the
		// grid an SDTGrid.
		[NodePropertyDefinition]
		[Category("SDT")]
		[KBObjectReferenceSettings(typeof(SDT))]
		public KBObjectReference GridSDT { get { return base.GetPropertyValue<KBObjectReference>("GridSDT"); } set { this.SetPropertyValue("GridSDT", value); } }
		// Resolves GridSDT against the form's model. It is null when no SDT is referenced or the
		// reference does not resolve to an SDT.
		public SDT BasedOnSdtObject { get { return (this.GridSDT?.GetKBObject(this.FormDesignerPart.Model)) as SDT; } }

		// Optional level inside the SDT. When it is empty, an SDT grid defines its own SDT
		// variable. When it is set, GetMainSDT looks for the defining node elsewhere and
		// GetSDTCollection appends the level after a dot.
		[Category("SDT")]
		[NodePropertyDefinition]
		public string LevelGridSDT { get { return base.GetPropertyValue<string>("LevelGridSDT"); } set { this.SetPropertyValue("LevelGridSDT", value); } }

		// Where the summary row is loaded relative to the data rows. It is visible only while the
		// grid has an AttributesNode child, and the summary code is generated only in that case
		// too.
		[Category("Grid Summary")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public SummaryLocation_Enum SummaryLocation { get { return base.GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); } set { this.SetPropertyValue("SummaryLocation", value); } }

		#region INodeIsVisibleProperty Members
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only BaseTrn and SummaryLocation have conditional visibility; every other property
			// name returns true.
			switch (propertyName)
			{
				#region BaseTrn
				case "BaseTrn":
					// A data provider replaces the base transaction as data source, so the
					// transaction property is hidden whatever the attributes are.
					if (this.DataProvider != null)
						return false;
					return !this.GridAttributes.IsEmpty();
				#endregion
				#region SummaryLocation
				case "SummaryLocation":
					return (this.GetChildByType<AttributesNode>() != null);
				#endregion
			}
			return true;
		}
		#endregion

		#region ISDLayoutGenerator Members
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// Fixed-position filters with at least one child are wrapped with the grid in a
			// two-row table named by the GridFilter control, with the filters in the first row and
			// the grid in the second. Otherwise the grid layout is returned alone.
			FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
			if (filtersNode != null && filtersNode.VisualizationMode == VisualizationModeEnum.FixedPosition && !filtersNode.Children.IsEmpty())
			{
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
			return this.GetGridLayout(s, layoutRoot);
		}

		internal string GetSearchButtonLayout(XmlNode layoutRoot, LayoutSize s)
		{
			// Builds a high-priority action bar item that fires the filters' ShowFilters event,
			// using the image from the panel designer settings. The filters child is used without
			// a null check, so this must be called only when a FiltersNode child exists.
			SDPanelDesignerSettings settings = (SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			FiltersNode filters = this.GetChildByType<FiltersNode>();
			return SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) +
				SDLayoutHelper.Action(filters.GetControlNameFromId("ShowFilters"), filters.GetEventNameFromId("ShowFilters"),
				0, 0, string.Empty, true, InvisibleModeEnum.CollapseSpace, true,
				settings.ShowFiltersActionImage, null, ImagePositionEnum.AboveText, null
			) +
				SDLayoutHelper.EndActionBarItem();
		}

		#region GetGridLayout
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The grid content must parse as XML and contain a grid element whenever an
			// AttributesNode child exists, because the attributes' layout is injected into it.
			string gridContent = this.GetGridContentLayout(s, layoutRoot);

			AttributesNode attributeNode = this.GetChildByType<AttributesNode>();
			if (attributeNode == null)
				return gridContent;

			XmlDocument doc = new XmlDocument();
			doc.InnerXml = gridContent;
			// '//grid' selects the first grid element in document order. The attributes' layout is
			// appended after that element's existing children.
			var grid = doc.SelectSingleNode("//grid");
			string gridXml = attributeNode.GetLayout(s, layoutRoot);
			grid.InnerXml = grid.InnerXml + gridXml;
			return doc.InnerXml;
		}
		#endregion

		#endregion

		#region IMethodsGenerator Members

		[BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
		public string GenerateLoadRowVarsSubroutine()
		{
			// The LoadRowVars user subroutine is generated empty. Every Load generator emits its
			// user section markers and then a Do call to it.
			return string.Empty;
		}

		[BaseDesignerNodeMethodImplementer("Load")]
		public string GenerateLoadMethod()
		{
			// Each grid type has its own Load generator; any other value yields null.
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

		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		private string GenerateLoadMethodDataProviderGrid()
		{
			AttributesNode attributesNode = this.GetChildByType<AttributesNode>();
			SDForm form = this.FormDesignerPart.RootElement as SDForm;
			// DataProvider is dereferenced before the check; GridType returns DataProviderGrid
			// only when it is non-null. An exception is thrown when the reference does not resolve
			// to a data provider.
			var dp = (this.DataProvider.GetKBObject(this.FormDesignerPart.Model) as DataProvider);
			if (dp == null)
				throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);

			StringBuilder sb = new StringBuilder();
			// LoadCount counts the rows seen so far, including a top summary row, and decides
			// which rows fall in the requested page.
			sb.AppendLine($"&{this.GetVariableNameFromId("LoadCount")} = 0");
			// Top summary: it is loaded only on the first page (start = 0) using the GridSummary
			// item layout, and it is counted in LoadCount, so it takes one slot of the page
			// window.
			if (attributesNode != null && this.SummaryLocation == SummaryLocation_Enum.Top)
			{
				sb.AppendLine($"If &{form.GetVariableNameFromId("start")} = 0");
				sb.AppendLine($"{this.GetControlNameFromId("Grid")}.ItemLayout = \"{this.GetControlNameFromId("GridSummary")}\"");
				sb.AppendLine("Load");
				sb.AppendLine($"&{this.GetVariableNameFromId("LoadCount")} += 1");
				sb.AppendLine("EndIf");
			}
			// Iterates the data provider's output, with arguments built by
			// GenerateParameterOrdering, binding each item to the DataProviderSdtItem variable.
			sb.AppendLine($"For &{this.GetVariableNameFromId("DataProviderSdtItem")} in {dp.Name}.Udp({ GenerateParameterOrdering(dp)})");
			sb.AppendLine($"&{this.GetVariableNameFromId("LoadCount")} += 1");
			// LoadRow starts True for each item. User code in the LoadRowVars subroutine can set
			// it to False to skip the row.
			sb.AppendLine($"&{this.GetVariableNameFromId("LoadRow")} = True");
			AppendInitializeInGridItemsCode(sb);
			this.AppendSpecificLoadCode(sb);
			UserMethodGeneratorHelper subLoadRowVars = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(subLoadRowVars.GetUserSectionStart());
			sb.AppendLine(subLoadRowVars.GetUserSectionEnd());
			sb.AppendLine($"Do {this.GetEventNameFromId("SubLoadRowVars")}");
			// When the data provider takes paging parameters it is handed start and count, and
			// every returned row is loaded. Otherwise the page window is applied here: a row loads
			// when start < LoadCount <= start + count, or when count is 0. Example: start=10,
			// count=10 loads the rows counted 11 through 20. A row whose LoadRow was cleared is
			// uncounted again.
			if (!ParametersHelper.ContainsPagingParameters(dp))
			{
				sb.AppendLine($"If &{GetVariableNameFromId("LoadRow")} = True");
				sb.AppendLine($"If (&{GetVariableNameFromId("LoadCount")} > &{form.GetVariableNameFromId("start")} and &{GetVariableNameFromId("LoadCount")} <= &{form.GetVariableNameFromId("start")} + &{form.GetVariableNameFromId("count")}) or &{form.GetVariableNameFromId("count")} = 0");
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
				sb.AppendLine("Else");
				sb.AppendLine($"&{this.GetVariableNameFromId("LoadCount")} -= 1");
				sb.AppendLine("EndIf");
			}
			else
				sb.AppendLine("Load");
			sb.AppendLine("EndFor");
			// Bottom summary: it is loaded after the loop only when LoadCount is below count.
			if (attributesNode != null && this.SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				sb.AppendLine("If &" + this.GetVariableNameFromId("LoadCount") + " < &" + form.GetVariableNameFromId("count"));
				sb.AppendLine($"{this.GetControlNameFromId("Grid")}.ItemLayout = \"{this.GetControlNameFromId("GridSummary")}\"");
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
			}
			return sb.ToString();
		}

		private void AppendInitializeInGridItemsCode(StringBuilder sb)
		{
			// Each grid variable contributes its own per-row initialization code for the current
			// grid type.
			GridType_Enum gridType = this.GridType;
			foreach (var varNode in this.GridVariables)
			{
				sb.Append(varNode.InitializeGridVariable(gridType, this));
			}
		}

		// Builds the argument list for the data provider's first signature, with one
		// comma-separated slot per parameter other than ReturnValue. OrderBy, Count and Skip,
		// compared case-insensitively, map to the form's OrderBy, count and start variables. Any
		// other parameter must match a filter by candidate name, or an exception names the
		// parameter. With no signature the result is empty.
		private string GenerateParameterOrdering(DataProvider dataprovider)
		{
			var signature = dataprovider.GetSignatures().FirstOrDefault();
			if (signature != null)
			{
				SDForm form = this.FormDesignerPart.RootElement as SDForm;
				// The slot count assumes ReturnValue is among the signature's parameters. Example:
				// Skip, Count, CategoryId and ReturnValue give a count of 4 and three slots,
				// producing "&start,&count,&X", where X is the matching filter's load-event
				// variable.
				string[] parameters = new string[signature.ParametersCount - 1];
				int i = 0;
				foreach (Parameter p in signature.Parameters.Where(p => p.Name != "ReturnValue"))
				{
					// Parameters without an object keep their slot null, and string.Join writes an
					// empty entry for it.
					if (p.Object != null)
					{
						string name = p.Name.ToLowerInvariant();
						if (name == "orderby")
							parameters[i] = "&" + form.GetVariableNameFromId("OrderBy");
						else if (name == "count")
							parameters[i] = "&" + form.GetVariableNameFromId("count");
						else if (name == "skip")
							parameters[i] = "&" + form.GetVariableNameFromId("start");
						else
						{
							// Filters are searched only when a FiltersNode exists. Without one,
							// the slot stays null instead of raising an error.
							FiltersNode filters = this.GetChildByType<FiltersNode>();
							if (filters != null)
							{
								bool foundOne = false;
								// The candidate name is compared with each filter's InternalName,
								// and the first match wins.
								string parameterCandidateName = ParametersHelper.CandidateParameterName(p);
								foreach (FilterNode f in filters.GetChildrenByType<FilterNode>())
								{
									if (f.InternalName == parameterCandidateName)
									{
										parameters[i] = "&" + f.GetVariableNameForLoadEvent();
										foundOne = true;
										break;
									}
								}
								if (!foundOne)
									throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.ParameterValueNotFoundForParameter, p.Name));
							}
						}
					}
					// i advances for every non-return parameter, including skipped ones, so the
					// slots keep the signature's order.
					i++;
				}
				return string.Join(",", parameters);
			}
			else
				return string.Empty;
		}

		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		private string GenerateLoadMethodSDTGrid()
		{
			// SDT grids emit no loop of their own, only the node-specific load code followed by
			// the LoadRowVars user hook.
			StringBuilder sb = new StringBuilder();

			this.AppendSpecificLoadCode(sb);
			UserMethodGeneratorHelper subLoadRowVars = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(subLoadRowVars.GetUserSectionStart());
			sb.AppendLine(subLoadRowVars.GetUserSectionEnd());
			sb.AppendLine($"Do {this.GetEventNameFromId("SubLoadRowVars")}");

			return sb.ToString();
		}

		/*  Usage tips:
		 *	&SearchText: Contains the text placed in the search field
		 *	&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields are used
		 *	&start: Contains the index of the first record that should be loaded
		 *	&count: Contains the amount of records that should be loaded
		 *	&OrderedBy: Contains the order in which the records should be loaded
		 */

		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		private string GenerateLoadMethodNoBaseTable()
		{
			// Grids without a base table get a comment block describing the form's paging and
			// search variables, followed by the user hook. No loading loop is generated.
			StringBuilder sb = new StringBuilder();

			sb.AppendLine("/* Usage tips:");
			sb.AppendLine("&SearchText: Contains the text placed in the search field");
			sb.AppendLine("&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields are used");
			sb.AppendLine("&start: Contains the index of the first record that should be loaded");
			sb.AppendLine("&count: Contains the amount of records that should be loaded");
			sb.AppendLine("&OrderedBy: Contains the order in which the records should be loaded");
			sb.AppendLine("*/");

			UserMethodGeneratorHelper subLoadRowVars = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(subLoadRowVars.GetUserSectionStart());
			sb.AppendLine(subLoadRowVars.GetUserSectionEnd());
			sb.AppendLine($"Do {this.GetEventNameFromId("SubLoadRowVars")}");

			return sb.ToString();
		}

		// Yields filter conditions first, then the ';'-separated parts of Conditions, then those
		// of AdvancedConditions. Empty filter conditions are dropped, but split parts are yielded
		// as they are, so "A>1;" yields "A>1" and an empty string.
		private IEnumerable<string> GetGridConditions()
		{
			FiltersNode filters = this.GetChildByType<FiltersNode>();
			if (filters != null && !filters.Children.IsEmpty())
			{
				// Filter conditions are read only when the FiltersNode has children.
				var filterConditions = filters.GetChildrenByType<FilterNode>().Select(f => (string)f.Condition.Data).Where(c => !string.IsNullOrEmpty(c));
				foreach (string condition in filterConditions)
				{
					yield return condition;
				}
			}

			if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data))
			{
				var conditions = Conditions.Data.Split(';');
				foreach (string condition in conditions)
				{
					yield return condition;
				}
			}

			if (this.AdvancedConditions != null && !string.IsNullOrEmpty(this.AdvancedConditions.StrCode))
			{
				var advancedConditions = this.AdvancedConditions.StrCode.Split(';');
				foreach (string condition in advancedConditions)
				{
					yield return condition;
				}
			}
		}

		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		private string GenerateLoadMethodInferredForeach()
		{
			SDForm form = this.FormDesignerPart.RootElement as SDForm;
			AttributesNode attributesNode = this.GetChildByType<AttributesNode>();

			StringBuilder sb = new StringBuilder();
			sb.AppendLine($"&{this.GetVariableNameFromId("LoadCount")} = 0");
			// Top summary is handled as in data provider grids: it is loaded on the first page
			// only and counted in LoadCount.
			if (attributesNode != null && this.SummaryLocation == SummaryLocation_Enum.Top)
			{
				sb.AppendLine($"If &{form.GetVariableNameFromId("start")} = 0");
				sb.AppendLine($"{this.GetControlNameFromId("Grid")}.ItemLayout = \"{this.GetControlNameFromId("GridSummary")}\"");
				sb.AppendLine("Load");
				sb.AppendLine($"&{this.GetVariableNameFromId("LoadCount")} += 1");
				sb.AppendLine("EndIf");
			}

			// The for-each is qualified by the base transaction's full name when one is set. The
			// leading CRLF puts a blank line before it.
			if (this.BaseTrn != null)
				sb.AppendLine($"\r\nFor each {this.BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model)}");
			else
				sb.AppendLine("\r\nFor each");

			// Each condition becomes its own 'where' line, in the order GetGridConditions yields
			// them.
			foreach (string condition in GetGridConditions())
				sb.AppendLine($"where {condition}");

			// The defined-by clause is appended on its own line.
			if (!string.IsNullOrEmpty(DefinedBy?.Data))
				sb.AppendFormat("\r\n\t\tdefined by {0}\r\n", DefinedBy.Data);

			// The row is counted before the user hook runs, and the count is undone below if the
			// hook clears LoadRow.
			sb.AppendLine($"&{this.GetVariableNameFromId("LoadCount")} += 1");
			sb.AppendLine($"&{this.GetVariableNameFromId("LoadRow")} = True");
			AppendInitializeInGridItemsCode(sb);
			this.AppendSpecificLoadCode(sb);
			UserMethodGeneratorHelper subLoadRowVars = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(subLoadRowVars.GetUserSectionStart());
			sb.AppendLine(subLoadRowVars.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
			sb.AppendLine($"If &{this.GetVariableNameFromId("LoadRow")} = True");
			// Paging is applied inside the loop. Rows with start < LoadCount <= start + count, or
			// every row when count is 0, are loaded, and the loop exits once LoadCount passes
			// start + count. Example: start=0, count=5 loads rows 1 to 5 and exits on row 6.
			sb.AppendLine($"If (&{this.GetVariableNameFromId("LoadCount")} > &{form.GetVariableNameFromId("start")} and &{this.GetVariableNameFromId("LoadCount")} <= &{form.GetVariableNameFromId("start")} + &{form.GetVariableNameFromId("count")}) or &{form.GetVariableNameFromId("count")} = 0");
			sb.AppendLine("Load");
			sb.AppendLine("Else");
			sb.AppendLine($"If  &{this.GetVariableNameFromId("LoadCount")} > &{form.GetVariableNameFromId("start")} + &{form.GetVariableNameFromId("count")}");
			sb.AppendLine("Exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			sb.AppendLine("Else");
			// Rows rejected by the user hook are uncounted, so they do not take a page slot.
			sb.AppendLine($"&{this.GetVariableNameFromId("LoadCount")} -= 1");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");

			if (attributesNode != null && this.SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				// Bottom summary is loaded only when the loop ended before filling the page, that
				// is when LoadCount < start + count. Example: start=10, count=10 with 15 rows
				// counted gives 15 < 20, so the summary is added.
				sb.AppendLine("If &" + this.GetVariableNameFromId("LoadCount") + " < &" + form.GetVariableNameFromId("count") + " + &" + form.GetVariableNameFromId("start"));
				sb.AppendLine($"{this.GetControlNameFromId("Grid")}.ItemLayout = \"{this.GetControlNameFromId("GridSummary")}\"");
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
			}
			return sb.ToString();
		}

		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		private string GenerateLoadMethodWithBaseTable()
		{
			// Base-table grids emit no loop or paging code here, only the node-specific load code
			// and the user hook.
			StringBuilder sb = new StringBuilder();

			this.AppendSpecificLoadCode(sb);
			UserMethodGeneratorHelper subLoadRowVars = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(subLoadRowVars.GetUserSectionStart());
			sb.AppendLine(subLoadRowVars.GetUserSectionEnd());
			sb.AppendLine($"Do {this.GetEventNameFromId("SubLoadRowVars")}");

			return sb.ToString();
		}

		// Always true, so GenerateDefaultActionMethod always produces its user section and the
		// call to the UserDefaultAction subroutine.
		public bool ShouldGenerateDefaultAction()
		{
			return true;
		}

		// The user default-action subroutine is generated empty.
		[BaseDesignerNodeMethodImplementer("UserDefaultAction")]
		public string GenerateDefaultActionUserMethod()
		{
			return string.Empty;

		}

		[BaseDesignerNodeMethodImplementer("DefaultAction")]
		public string GenerateDefaultActionMethod()
		{
			if (this.ShouldGenerateDefaultAction())
			{
				StringBuilder sb = new StringBuilder();

				UserMethodGeneratorHelper subLoadRowVars = new UserMethodGeneratorHelper("DefaultAction");
				sb.AppendLine(subLoadRowVars.GetUserSectionStart());
				sb.AppendLine(subLoadRowVars.GetUserSectionEnd());
				sb.AppendLine($"Do { this.GetEventNameFromId("UserDefaultAction")}");

				return sb.ToString();
			}
			return null;
		}

		// No generated method declares parameters, and KeepUserParameters below returns false for
		// every method.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}
		#endregion

		// Decided in priority order: an SDT reference, then a data provider, then grid attributes.
		// Without attributes, a grid with no variables is WithoutBaseTable. If any variable is
		// based on an attribute and loads from it, the grid is the inferred for-each type,
		// otherwise WithoutBaseTable. Example: an SDT and a data provider both set yield SDTGrid.
		public GridType_Enum GridType
		{
			get
			{
				if (this.GridSDT != null)
					return GridType_Enum.SDTGrid;
				if (this.DataProvider != null)
					return GridType_Enum.DataProviderGrid;
				if (!this.GridAttributes.IsEmpty())
					return GridType_Enum.WithBaseTable;
				if (this.GridVariables.IsEmpty())
					return GridType_Enum.WithoutBaseTable;
				if (this.GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.Attribute && varNode.LoadFromAttribute))
					return GridType_Enum.WithoutBaseTableForEachInfered;
				return GridType_Enum.WithoutBaseTable;
			}
		}

		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		public string GenerateGridConditionsPropertyValue()
		{
			// Only base-table grids get a conditions property; every other type returns null. Each
			// non-empty filter condition gets a trailing ';' on its own line, followed by the
			// Conditions text verbatim with its own separators.
			if (this.GridType != GridType_Enum.WithBaseTable)
				return null;

			StringBuilder sb = new StringBuilder();

			FiltersNode filters = this.GetChildByType<FiltersNode>();
			if (filters != null && filters.GetChildrenByType<FilterNode>().Count() > 0)
			{
				foreach (FilterNode f in filters.GetChildrenByType<FilterNode>())
				{
					if (!string.IsNullOrEmpty(f.Condition.Data))
						sb.AppendLine(f.Condition.Data + ";");
				}
			}

			if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data))
			{
				sb.AppendLine(this.Conditions.Data);
			}
			return sb.ToString();
		}

		#region IVariablesGenerator Members
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			// GridType is read once here, so all branches below use the same type.
			GridType_Enum gridType = this.GridType;

			if (gridType == GridType_Enum.DataProviderGrid)
			{
				KBModel model = this.FormDesignerPart.Model;
				// The item variable takes the data provider's OutputSDT type. That is the whole
				// SDT when OutputCollection is true, and otherwise the level named by the root's
				// collection item name.
				SDT outputSdt = ((Jalnora.Common.Properties.PropertiesObject)this.DataProvider.GetKBObject(model)).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
				bool outputCollection = ((Jalnora.Common.Properties.PropertiesObject)this.DataProvider.GetKBObject(model)).GetPropertyValue<bool>("OutputCollection");
				Variable sdtItemVar = new Variable(varsPart);
				if (outputCollection)
					VariableDefinitionHelper.DefineVariableOnSDT(sdtItemVar, outputSdt);
				else
					VariableDefinitionHelper.DefineVariableOnSDTLevel(sdtItemVar, outputSdt, outputSdt.SDTStructure.Root.CollectionItemName);
				yield return new FormVariable(sdtItemVar, "DataProviderSdtItem");
			}
			if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
			{
				// LoadCount and LoadRow are declared exactly for the two grid types whose Load
				// code references them.
				Variable loadCountVar = new Variable(varsPart);
				loadCountVar.Type = eDBType.NUMERIC;
				yield return new FormVariable(loadCountVar, "LoadCount");

				Variable loadRowVar = new Variable(varsPart);
				loadRowVar.Type = eDBType.BOOLEAN;
				yield return new FormVariable(loadRowVar, "LoadRow");
			}
			// Only an SDT grid with an empty level declares its own SDT variable.
			if (this.GridDefinesSDT())
			{
				Variable sdtVar = new Variable(varsPart);
				SDT sdt = this.GridSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
				VariableDefinitionHelper.DefineVariableOnSDT(sdtVar, sdt);
				yield return new FormVariable(sdtVar, "SDTVariable");
			}
			// ItemSelected is declared only when the layout contains a selection variable.
			if (this.ContainsSelectionVariableInLayout())
			{
				Variable itemSelectedVar = new Variable(varsPart);
				itemSelectedVar.Type = eDBType.BOOLEAN;
				yield return new FormVariable(itemSelectedVar, "ItemSelected");
			}
		}

		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		public bool RequiresPagingVariables()
		{
			// Data provider grids and both no-base-table types need the form's paging variables;
			// SDT and base-table grids do not.
			switch (this.GridType)
			{
				case GridType_Enum.DataProviderGrid:
				case GridType_Enum.WithoutBaseTable:
				case GridType_Enum.WithoutBaseTableForEachInfered:
					return true;
				default:
					return false;
			}
		}
		#endregion

		#region IBaseDesignerNodeVisibleResolver
		public bool RequiresSearchVariables()
		{
			FiltersNode filterNode = this.GetChildByType<FiltersNode>();
			// Search variables are needed only in the enum's default visualization mode, and only
			// with at least one FilterNode child.
			if (filterNode != null && filterNode.VisualizationMode == default(VisualizationModeEnum))
			{
				return !filterNode.GetChildrenByType<FilterNode>().IsEmpty();
			}
			return false;
		}

		public bool RequiresSearchAction()
		{
			FiltersNode filterNode = this.GetChildByType<FiltersNode>();
			// A search action is needed whenever filters are shown on demand, even when there are
			// no filter children.
			return (filterNode != null && filterNode.VisualizationMode == VisualizationModeEnum.OnDemand);
		}

		#endregion

		#region AppendGridData
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		internal void AppendGridData(StringBuilder sb)
		{
			FiltersNode filterNode = this.GetChildByType<FiltersNode>();
			OrdersNode orderNode = this.GetChildByType<OrdersNode>();
			// Writes a grid-data block with the conditions property (null unless the grid is a
			// base-table grid), an orders section, and a search section. The orders and search
			// sections are always written, even when empty.
			sb.Append(SDLayoutHelper.BeginGridData(this.GetControlNameFromId("Grid"), this.GenerateGridConditionsPropertyValue()));

			sb.Append(SDLayoutHelper.BeginGridDataOrders());
			if (orderNode != null)
			{
				// Each order option becomes one order entry listing its attributes with their
				// ascending flag.
				foreach (var order in orderNode.GecyviLorptions())
				{
					sb.Append(SDLayoutHelper.BeginGridDataOrder(order.Description));
					foreach (var (att, ascending) in order.Attributes)
						sb.Append(SDLayoutHelper.GridDataOrderAttribute(att, ascending));
					sb.Append(SDLayoutHelper.EndGridDataOrder());
				}
			}
			sb.Append(SDLayoutHelper.EndGridDataOrders());

			sb.Append(SDLayoutHelper.BeginGridDataSearch());
			// Search attributes, each a filter's variable paired with the filter's name, are
			// listed only in the default visualization mode; in any other mode the section stays
			// empty.
			if (filterNode != null && !filterNode.Children.IsEmpty() && filterNode.VisualizationMode == default(VisualizationModeEnum))
			{
				foreach (var f in filterNode.GetChildrenByType<FilterNode>())
				{
					sb.Append(SDLayoutHelper.GridDataAttribute($"&{f.GetVariableNameFromId("FilterVariable")}", f.Name));
				}
			}
			sb.Append(SDLayoutHelper.EndGridDataSearch());
			sb.Append(SDLayoutHelper.EndGridData());
		}
		#region GetSDTCollection
		internal string GetSDTCollection()
		{
			// Example: a main SDT variable Orders_SDT resolved from a parent grid and the level
			// Lines give "&Orders_SDT.Lines"; with no level the result is just "&Orders_SDT".
			string gridSDT = $"&{GetMainSDT()}";
			if (!string.IsNullOrEmpty(this.LevelGridSDT))
				return gridSDT + $".{LevelGridSDT}";
			return gridSDT;
		}

		internal string GetMainSDT()
		{
			// Resolves recursively. It returns this grid's own SDT variable when the grid defines
			// one. Otherwise it asks the definer found by SDTHandlingHelper, which may be another
			// grid (recursing) or an AttributesNode level. Any other result, including null,
			// raises an error naming this grid and its SDT element.
			if (this.GridDefinesSDT())
				return this.GridSDTVariableName();

			BaseDesignerNode controller = SDTHandlingHelper.GetSDTDefinerNode(this);
			if (controller is BaseGridNode)
			{
				return (controller as BaseGridNode).GetMainSDT();
			}
			if (controller is AttributesNode)
			{
				return (controller as AttributesNode).GetLevelSDT();
			}
			else
				throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, BaseDesignerNode.GetBasedOnSdtElementName(this.BasedOnSdtObject, this.LevelGridSDT)));
		}

		internal bool GridDefinesSDT()
		{
			// True only for an SDT grid with an empty level. Such a grid owns the SDTVariable form
			// variable.
			if (this.GridType != GridType_Enum.SDTGrid)
				return false;

			if (string.IsNullOrEmpty(this.LevelGridSDT))
				return true;
			else
				return false;
		}


		internal string GridSDTVariableName()
		{
			return this.GetVariableNameFromId("SDTVariable");
		}
		#endregion
		#endregion

		#region Grid property composition

		// Data provider grids check variable names and base-table grids always pass. Any other
		// type fails with a warning when it has an OrdersNode child.
		protected override bool InternalValidateData(OutputMessages output)
		{
			switch (this.GridType)
			{
				case GridType_Enum.DataProviderGrid:
					{
						return this.ValidateDataProviderGrid(output);
					}
				case GridType_Enum.WithBaseTable:
					{
						return true;
					}
				default:
					{
						if (this.HasChildNodeType(typeof(OrdersNode)))
						{
							output.Add(new Jalnora.Common.Diagnostics.OutputError(Messages.OnlyGridsWithBaseTableCanContainOrdersInSD, Jalnora.Common.Diagnostics.MessageLevel.Warning, new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this)));
							return false;
						}

						return true;
					}
			}
		}

		private bool ValidateDataProviderGrid(OutputMessages output)
		{
			// Every variable marked to load from the data provider must match, case-sensitively, a
			// leaf member name of the output SDT. Each mismatch is reported, not just the first.
			var result = true;
			var names = GetValidNamesFromDataProvider();
			foreach (var varNode in this.GridVariables)
			{
				if (varNode.LoadFromDataProvider)
				{
					if (!names.Contains(varNode.InternalName))
					{
						output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(Messages.VariableDoesNotMatchSDTMember, varNode.InternalName, this.DataProvider.GetFullQualifiedName(this.FormDesignerPart.Model))));
						result = false;
					}
				}
			}
			return result;
		}

		private List<string> GetValidNamesFromDataProvider()
		{
			List<string> result = new List<string>();
			KBModel model = ((KBObjectPart)this.FormDesignerPart).Model;
			// Collects the names of the leaf items that the output SDT root's GetItems returns.
			SDT sdt = ((Jalnora.Common.Properties.PropertiesObject)this.DataProvider.GetKBObject(model)).GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject(model) as Jalnora.Genexus.Common.Objects.SDT;
			foreach (Jalnora.Genexus.Common.Parts.SDT.SDTItem attribute in sdt.SDTStructure.Root.GetItems<SDTItem>().Where(i => i.IsLeafItem))
			{
				result.Add(attribute.Name);
			}
			return result;
		}
		#endregion

		#region GetHelpPageId
		public override int GetHelpPageId()
		{
			return 20912;
		}
		#endregion
	}
}
