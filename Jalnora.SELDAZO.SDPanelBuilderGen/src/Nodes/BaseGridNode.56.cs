/*
 * Describes a grid node of a panel designer and generates what a panel needs for it: layout XML,
 * the text of its Load and default-action events, the variables those events use, and validation.
 * The class attributes declare controls, variables and methods whose names come from templates
 * containing {InternalName}. The generators read those names back through GetControlNameFromId,
 * GetVariableNameFromId and GetEventNameFromId. The GridType property is derived from which
 * data-source properties and child nodes are set. It picks the Load body, decides which variables
 * GetVariables yields, and limits validation to data provider grids.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.DataTypes;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Objects.Properties;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.BltInProps;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Resolvers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.Descriptors;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Filters;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Interops;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Resolvers.Binding;
using Artech.Udm.Framework;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Commands.Layout.Masters;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.Masters;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Layout.Masters;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Layout.SharedComponents;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("GridSummary", ControlType_Enum.VariableReference, ControlVisibilityType_Enum.InternalUsage, "GridSummary_{InternalName}", false)]
	[ControlDef("GridFilter", ControlType_Enum.VariableReference, ControlVisibilityType_Enum.InternalUsage, "GridFilter_{InternalName}", false)]
	[ControlDef("Grid", ControlType_Enum.VariableReference, ControlVisibilityType_Enum.InternalUsage, "{InternalName}", false)]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.InternalUsage, "DP_SDT_ITEM_{InternalName}", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.InternalUsage, "{InternalName}_SDT", true)]
	[VariableDef("LoadCount", VariableVisibilityType_Enum.InternalUsage, "LoadCount_{InternalName}", true)]
	[VariableDef("ItemSelected", VariableVisibilityType_Enum.InternalUsage, "ItemSelected_{InternalName}", true)]
	[MethodDef("DefaultAction", MethodType_Enum.BeginBehaviour, MethodVisibilityType_Enum.HideAndDisable, "'E_GridDefaultAction{InternalName}'")]
	[MethodDef("Load", MethodType_Enum.BeginBehaviour, MethodVisibilityType_Enum.HideAndDisable, "{InternalName}.Load")]
	[MethodDef("SubLoadRowVars", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "'U_LoadRowVars{InternalName}'")]
	[MethodDef("UserDefaultAction", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "'U_GridDefaultAction{InternalName}'")]
	[VariableDef("LoadRow", VariableVisibilityType_Enum.InternalUsage, "LoadRow_{InternalName}", true)]
	public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator,
		INodeIsVisibleProperty, IGetCommands
	{
		// Falls back to the base caption when InternalName is null or empty, so an unnamed grid
		// still shows a caption.
		public override string InternalCaption => string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// Exactly one command is offered on this node, the one for changing the grid layout.
			yield return new CommandChangeGridLayout();
		}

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
				SetPropertyValue("Page", value);
			}
		}

		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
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

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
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

		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Transaction))]
		[Category("Data Source")]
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

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDT))]
		[Category("SDT")]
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
				SetPropertyValue("LevelGridSDT", value);
			}
		}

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
				SetPropertyValue("SummaryLocation", value);
			}
		}

		/// <summary>
		/// Implements the logic for the visibility of our properties, in addition to the class it self
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "BaseTrn":
					// BaseTrn is offered only when no data provider is set and GridAttributes is
					// not empty, the case where it feeds the inferred For each.
					return DataProvider == null && !GridAttributes.IsEmpty();
				case "SummaryLocation":
					// The summary position is shown only with an AttributesNode child, since both
					// Load generators that emit a summary row test for that child before using
					// SummaryLocation.
					return this.GetChildByType<AttributesNode>() != null;
				default:
					return true;
			}
		}

		public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			FiltersNode filtersNode = GetChildByType<FiltersNode>();

			if (filtersNode != null)
			{
				// Fixed-position filters that have children are wrapped with the grid in a two-row
				// table named after the GridFilter control: the filters layout goes in the first
				// row and the grid in the second. Any other case, including a filters node with no
				// children, returns the grid layout alone.
				if (filtersNode.VisualizationMode == VisualizationModeEnum.FixedPosition)
				{
					if (!filtersNode.Children.IsEmpty())
					{
						StringBuilder compositeLayout = new StringBuilder();

						// open table
						compositeLayout.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridFilter"), null, null));

						compositeLayout.Append(SDLayoutHelper.BeginTableRow());

						compositeLayout.Append(SDLayoutHelper.BeginTableCell());
						compositeLayout.Append(filtersNode.GetLayout(s, layoutRoot));
						compositeLayout.Append(SDLayoutHelper.EndTableCell());

						compositeLayout.Append(SDLayoutHelper.EndTableRow());

						compositeLayout.Append(SDLayoutHelper.BeginTableRow());

						compositeLayout.Append(SDLayoutHelper.BeginTableCell());
						compositeLayout.Append(GetGridLayout(s, layoutRoot));
						compositeLayout.Append(SDLayoutHelper.EndTableCell());

						compositeLayout.Append(SDLayoutHelper.EndTableRow());

						// close table
						compositeLayout.Append(SDLayoutHelper.EndTable());

						return compositeLayout.ToString();
					}
				}
			}

			return GetGridLayout(s, layoutRoot);
		}

		internal string GetSearchButtonLayout(System.Xml.XmlNode layoutRoot, LayoutSize s)
		{
			// Precondition: a FiltersNode child must exist, because its ShowFilters control and
			// event names build the action. The action image comes from the panel's designer
			// settings.
			var settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			FiltersNode filtersNode = this.GetChildByType<FiltersNode>();

			return SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) +
				   SDLayoutHelper.Action(filtersNode.GetControlNameFromId("ShowFilters"), filtersNode.GetEventNameFromId("ShowFilters"), 0, 0, string.Empty, true, InvisibleModeEnum.CollapseSpace, true,
				   settings.ShowFiltersActionImage, null, ImagePositionEnum.AboveText, null) +
				   SDLayoutHelper.EndActionBarItem();
		}
		private string GetGridLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			// The content layout is parsed as XML, and the attributes layout is appended inside
			// the first grid element found anywhere in it. The content must therefore be a
			// well-formed document that contains a grid element.
			string layoutXML = GetGridContentLayout(s, layoutRoot);
			AttributesNode attributesNode = GetChildByType<AttributesNode>();

			if (attributesNode != null)
			{
				XmlDocument layoutDocument = new XmlDocument();
				layoutDocument.InnerXml = layoutXML;
				var gridNode = layoutDocument.SelectSingleNode("//grid");
				string attributeLayoutXML = attributesNode.GetLayout(s, layoutRoot);

				gridNode.InnerXml = gridNode.InnerXml + attributeLayoutXML;

				return layoutDocument.InnerXml;
			}

			return layoutXML;
		}

		[BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
		public string GenerateLoadRowVarsSubroutine()
		{
			// Returns an empty body for the SubLoadRowVars subroutine, which each Load variant
			// below calls with Do right after its LoadRowVars user section.
			return string.Empty;
		}

		[BaseDesignerNodeMethodImplementer("Load")]
		public string GenerateLoadMethod()
		{
			// FreeStyle grids and any unlisted type get no Load body (null). For example, a grid
			// with GridSDT set always takes the SDT branch here, even if DataProvider is also set,
			// because GridType tests GridSDT first.
			switch (GridType)
			{
				case GridType_Enum.WithBaseTableOnlyAttributes:
				case GridType_Enum.WithBaseTableWithVariables:
					return GenerateLoadMethodWithBaseTable();

				case GridType_Enum.WithoutBaseTableForEachInfered:
					return GenerateLoadMethodInferredForeach();

				case GridType_Enum.WithoutBaseTable:
					return GenerateLoadMethodNoBaseTable();

				case GridType_Enum.SDTGrid:
					return GenerateLoadMethodSDTGrid();

				case GridType_Enum.DataProviderGrid:
					return GenerateLoadMethodDataProviderGrid();

				case GridType_Enum.FreeStyle:
					return null;

				default:
					return null;
			}
		}

		private string GenerateLoadMethodDataProviderGrid()
		{
			AttributesNode attributesNode = this.GetChildByType<AttributesNode>();
			SDForm sdform = this.FormDesignerPart.RootElement as SDForm;
			// The data provider reference must resolve in the model; otherwise generation stops
			// with an exception before any code is written.
			DataProvider dataProvider = this.DataProvider.GetKBObject(this.FormDesignerPart.Model) as DataProvider;

			if (dataProvider == null)
			{
				throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);
			}

			StringBuilder sb = new StringBuilder();

			// reset the load count variable
			sb.AppendLine($"&{this.GetVariableNameFromId("LoadCount")} = 0");

			// update layout
			if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Top)
			{
				// On the first page (start = 0) a summary item is loaded before the data rows and
				// counted in LoadCount, so it takes one slot of the window. For example, with
				// start 0 and count 10 on a provider without paging parameters, the page holds the
				// summary plus nine data rows.
				sb.AppendLine($"If &{sdform.GetVariableNameFromId("start")} = 0");
				sb.AppendLine($"{this.GetControlNameFromId("Grid")}.ItemLayout = \"{this.GetControlNameFromId("GridSummary")}\"");
				sb.AppendLine($"Load");
				sb.AppendLine($"&{this.GetVariableNameFromId("LoadCount")} += 1");
				sb.AppendLine("EndIf");
			}

			// load the rows
			sb.AppendLine($"For &{this.GetVariableNameFromId("DataProviderSdtItem")} in {dataProvider.Name}.Udp({GenerateParameterOrdering(dataProvider)})");
			// Each row is counted and marked to load before the initialization code,
			// AppendSpecificLoadCode and the LoadRowVars user section run. The generated check
			// below reads LoadRow afterwards, so any of those can set it to False to skip the row.
			sb.AppendLine($"&{this.GetVariableNameFromId("LoadCount")} += 1");
			sb.AppendLine($"&{this.GetVariableNameFromId("LoadRow")} = True");
			// Each grid variable appends its own per-row initialization for the current grid type,
			// in GridVariables order.
			this.AppendInitializeInGridItemsCode(sb);
			this.AppendSpecificLoadCode(sb);

			UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userMethodHelper.GetUserSectionStart());
			sb.AppendLine(userMethodHelper.GetUserSectionEnd());

			sb.AppendLine($"Do {this.GetEventNameFromId("SubLoadRowVars")}");

			// Without paging parameters the generated code pages by itself: a row is loaded only
			// while LoadCount is in (start, start + count], or always when count is 0. A skipped
			// row (LoadRow False) gives its count back so it does not use a slot. For example,
			// start 20 and count 10 load rows 21 to 30. This loop has no Exit, so rows past the
			// window are still read.
			if (!ParametersHelper.ContainsPagingParameters(dataProvider))
			{
				sb.AppendLine($"If &{this.GetVariableNameFromId("LoadRow")} = True");
				sb.AppendLine($"If (&{this.GetVariableNameFromId("LoadCount")} > &{sdform.GetVariableNameFromId("start")} and &{this.GetVariableNameFromId("LoadCount")} <= &{sdform.GetVariableNameFromId("start")} + &{sdform.GetVariableNameFromId("count")}) or &{sdform.GetVariableNameFromId("count")} = 0");
				sb.AppendLine("Load");

				sb.AppendLine("EndIf");

				sb.AppendLine("Else");

				sb.AppendLine($"&{this.GetVariableNameFromId("LoadCount")} -= 1");

				sb.AppendLine("EndIf");
			}
			else
			{
				// With paging parameters, start and count are passed to the provider by
				// GenerateParameterOrdering, and every returned row is loaded.
				sb.AppendLine("Load");
			}

			sb.AppendLine($"EndFor");

			// update layout
			if (attributesNode != null)
			{
				if (this.SummaryLocation == SummaryLocation_Enum.Bottom)
				{
					// The bottom summary item is appended after the rows only when LoadCount ends
					// below count. Here the counter is compared with count alone, while the
					// inferred For each compares it with start + count.
					sb.AppendLine($"If &{this.GetVariableNameFromId("LoadCount")} < &{sdform.GetVariableNameFromId("count")}");
					sb.AppendLine($"{this.GetControlNameFromId("Grid")}.ItemLayout = \"{this.GetControlNameFromId("GridSummary")}\"");
					sb.AppendLine("Load");
					sb.AppendLine("EndIf");
				}
			}

			return sb.ToString();
		}

		private void AppendInitializeInGridItemsCode(StringBuilder sb)
		{
			var gridType = this.GridType;
			// Each variable node returns its own initialization text for the given grid type.
			foreach (IGridVariableNode varNode in this.GridVariables)
			{
				sb.Append(varNode.InitializeGridVariable(gridType, this));
			}
		}

		private string GenerateParameterOrdering(DataProvider dataprovider)
		{
			SDForm sdform = this.FormDesignerPart.RootElement as SDForm;
			// Only the first signature is used. The argument array has one slot fewer than
			// ParametersCount, leaving out the ReturnValue parameter that the Where clause filters
			// out.
			Signature defaultSignature = dataprovider.GetSignatures().FirstOrDefault();

			if (defaultSignature != null)
			{
				string[] result = new string[defaultSignature.ParametersCount - 1];
				int counter = 0;
				foreach (Parameter param in defaultSignature.Parameters.Where(p => p.Name != "ReturnValue"))
				{
					// A parameter whose Object is null gets no slot and does not advance counter.
					if (param.Object != null)
					{
						string varName = param.Name;
						// Fixed parameter names map to form variables: orderby to OrderBy, count
						// to count and skip to start. Any other parameter must match, through its
						// candidate name, the InternalName of a FilterNode, and that filter's
						// load-event variable is passed.
						if (varName == "orderby")
						{
							result[counter] = $"&{(this.FormDesignerPart.RootElement as SDForm).GetVariableNameFromId("OrderBy")}";
						}
						else if (varName == "count")
						{
							result[counter] = $"&{sdform.GetVariableNameFromId("count")}";
						}
						else if (varName == "skip")
						{
							result[counter] = $"&{sdform.GetVariableNameFromId("start")}";
						}
						else
						{
							var filters = this.GetChildByType<FiltersNode>();
							if (filters != null)
							{
								bool found = false;
								string candidateParameterName = ParametersHelper.CandidateParameterName(param);
								foreach (var filter in filters.GetChildrenByType<FilterNode>())
								{
									if (filter.InternalName == candidateParameterName)
									{
										result[counter] = $"&{filter.GetVariableNameForLoadEvent()}";
										found = true;
										break;
									}
								}

								// When a filters node exists but no filter matches, generation
								// fails with a message naming the parameter. When there is no
								// filters node at all, the slot stays null, and string.Join writes
								// it as an empty argument.
								if (!found)
								{
									throw new SDPanelDesignerException(string.Format(Messages.ParameterValueNotFoundForParameter, param.Name));
								}
							}
						}

						counter++;
					}
				}

				// Arguments are joined with commas in signature order. For example, a signature
				// (orderby, skip, count, ReturnValue) yields the OrderBy, start and count form
				// variables, in that order.
				return string.Join(",", result);
			}

			// A provider without any signature is called with an empty argument list.
			return string.Empty;
		}

		private string GenerateLoadMethodSDTGrid()
		{
			StringBuilder sb = new StringBuilder();

			// SDT grids get no counting or paging: only the specific load code, the user section
			// and the row-vars subroutine call.
			this.AppendSpecificLoadCode(sb);

			UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");

			sb.AppendLine(userMethodHelper.GetUserSectionStart());
			sb.AppendLine(userMethodHelper.GetUserSectionEnd());

			sb.AppendLine($"Do {this.GetEventNameFromId("SubLoadRowVars")}");

			return sb.ToString();
		}

		private string GenerateLoadMethodNoBaseTable()
		{
			StringBuilder sb = new StringBuilder();

			/* User hints for the loading of rows */
			sb.AppendLine("/* Usage tips:");

			sb.AppendLine($"&SearchText: Contains the text placed in the search field");

			sb.AppendLine("&SearchField: Contains the field by which the search is being performed. " +
						  "If its value is zero, all fields are used");

			sb.AppendLine("&start: Contains the index of the first record that should be loaded");

			sb.AppendLine("&count: Contains the amount of records that should be loaded");

			sb.AppendLine("&OrderedBy: Contains the order in which the records should be loaded");

			sb.AppendLine("*/");

			UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");

			sb.AppendLine(userMethodHelper.GetUserSectionStart());
			sb.AppendLine(userMethodHelper.GetUserSectionEnd());

			sb.AppendLine($"Do {this.GetEventNameFromId("SubLoadRowVars")}");

			return sb.ToString();
		}

		/// <summary>
		/// Returns the conditions of the filters, the grid conditions and the advanced conditions
		/// </summary>
		private IEnumerable<string> GetGridConditions()
		{
			// Filter conditions are yielded whole, while Conditions and AdvancedConditions are
			// split on ';'. Blank pieces are dropped from all three. The sequence is lazy, so the
			// properties are read only when a caller enumerates it.
			var filterNode = this.GetChildByType<FiltersNode>();
			if (filterNode != null && !filterNode.Children.IsEmpty())
			{
				foreach (string condition in filterNode.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data))
				{
					if (!string.IsNullOrWhiteSpace(condition))
						yield return condition;
				}
			}

			if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data))
			{
				// Conditions are split on ';' and empty pieces are skipped, so "A;B;" yields "A"
				// and "B".
				foreach (string condition in this.Conditions.Data.Split(';'))
				{
					if (!string.IsNullOrWhiteSpace(condition))
						yield return condition;
				}
			}

			if (this.AdvancedConditions != null && !string.IsNullOrEmpty(this.AdvancedConditions.StrCode))
			{
				// AdvancedConditions contributes its StrCode text, not a Data value like the other
				// two sources.
				var conditions = this.AdvancedConditions.StrCode.Split(';');
				foreach (string condition in conditions)
				{
					if (!string.IsNullOrWhiteSpace(condition))
						yield return condition;
				}
			}
		}

		private string GenerateLoadMethodInferredForeach()
		{
			SDForm sdform = this.FormDesignerPart.RootElement as SDForm;
			AttributesNode attributesNode = this.GetChildByType<AttributesNode>();
			StringBuilder sb = new StringBuilder();

			// LoadCount restarts at zero on each execution of the Load event, which the window
			// test and the summary tests rely on.
			sb.AppendLine($"&{this.GetVariableNameFromId("LoadCount")} = 0");

			if (attributesNode != null && this.SummaryLocation == SummaryLocation_Enum.Top)
			{
				sb.AppendLine($"If &{sdform.GetVariableNameFromId("start")} = 0");
				sb.AppendLine($"{this.GetControlNameFromId("Grid")}.ItemLayout = \"{this.GetControlNameFromId("GridSummary")}\"");
				sb.AppendLine("Load");
				sb.AppendLine($"&{this.GetVariableNameFromId("LoadCount")} += 1");
				sb.AppendLine("EndIf");
			}

			// With BaseTrn set, the loop names its base transaction by its fully qualified name;
			// without it, the For each is written with no base transaction.
			if (this.BaseTrn != null)
			{
				sb.AppendLine($"\r\nFor each {this.BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model)}");
			}
			else
			{
				sb.AppendLine("\r\nFor each");
			}

			// Each condition becomes a separate where clause; empty pieces from a trailing ';' in
			// the conditions texts are skipped.
			foreach (var condition in this.GetGridConditions())
			{
				sb.AppendLine($"where {condition}");
			}

			// The defined-by clause is written on its own line, ending with a line break.
			if (this.DefinedBy != null && !string.IsNullOrEmpty(this.DefinedBy.Data))
			{
				sb.AppendLine(string.Format("\r\n\t\tdefined by {0}", this.DefinedBy.Data));
			}

			sb.AppendLine($"&{this.GetVariableNameFromId("LoadCount")} += 1");
			sb.AppendLine($"&{this.GetVariableNameFromId("LoadRow")} = True");
			this.AppendInitializeInGridItemsCode(sb);
			this.AppendSpecificLoadCode(sb);

			UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userMethodHelper.GetUserSectionStart());
			sb.AppendLine(userMethodHelper.GetUserSectionEnd());

			sb.AppendLine($"Do {this.GetEventNameFromId("SubLoadRowVars")}");

			// The row filter works as in the data provider variant, with one addition: once
			// LoadCount passes start + count the loop exits, so later records are not read. For
			// example, start 0 and count 10 load rows 1 to 10 and exit on the 11th counted row. A
			// skipped row gives its count back first, so it neither fills the window nor triggers
			// the exit. With count 0 every row loads and the loop never exits.
			sb.AppendLine($"If &{this.GetVariableNameFromId("LoadRow")} = True");
			sb.AppendLine($"If (&{this.GetVariableNameFromId("LoadCount")} > &{sdform.GetVariableNameFromId("start")} and &{this.GetVariableNameFromId("LoadCount")} <= &{sdform.GetVariableNameFromId("start")} + &{sdform.GetVariableNameFromId("count")}) or &{sdform.GetVariableNameFromId("count")} = 0");
			sb.AppendLine("Load");
			sb.AppendLine("Else");
			sb.AppendLine($"If  &{this.GetVariableNameFromId("LoadCount")} > &{sdform.GetVariableNameFromId("start")} + &{sdform.GetVariableNameFromId("count")}");
			sb.AppendLine("Exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			sb.AppendLine("Else");
			sb.AppendLine($"&{this.GetVariableNameFromId("LoadCount")} -= 1");
			sb.AppendLine("EndIf");

			sb.AppendLine("EndFor");

			if (attributesNode != null && this.SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				// The bottom summary is loaded only when the counter ends below start + count. For
				// example, start 10, count 10 and 15 records leave LoadCount at 15, below 20, so
				// the summary follows.
				sb.AppendLine($"If &{this.GetVariableNameFromId("LoadCount")} < &{sdform.GetVariableNameFromId("count")} + &{sdform.GetVariableNameFromId("start")}");
				sb.AppendLine($"{this.GetControlNameFromId("Grid")}.ItemLayout = \"{this.GetControlNameFromId("GridSummary")}\"");
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
			}

			return sb.ToString();
		}

		private string GenerateLoadMethodWithBaseTable()
		{
			StringBuilder sb = new StringBuilder();

			// Base-table grids get no For each here. Their filters and conditions reach the grid
			// as grid data through AppendGridData, which asks GenerateGridConditionsPropertyValue
			// for them.
			this.AppendSpecificLoadCode(sb);

			UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userMethodHelper.GetUserSectionStart());
			sb.AppendLine(userMethodHelper.GetUserSectionEnd());

			sb.AppendLine($"Do {this.GetEventNameFromId("SubLoadRowVars")}");

			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("UserDefaultAction")]
		public string GenerateDefaultActionUserMethod()
		{
			// Empty body for the private UserDefaultAction subroutine, which the DefaultAction
			// event calls.
			return string.Empty;
		}

		public bool ShouldGenerateDefaultAction() => true;

		[BaseDesignerNodeMethodImplementer("DefaultAction")]
		public string GenerateDefaultActionMethod()
		{
			if (ShouldGenerateDefaultAction())
			{
				// The DefaultAction event holds its user section followed by a Do of
				// UserDefaultAction, so user code can go in either place.
				StringBuilder sb = new StringBuilder();
				UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("DefaultAction");

				sb.AppendLine(userMethodHelper.GetUserSectionStart());
				sb.AppendLine(userMethodHelper.GetUserSectionEnd());

				sb.AppendLine($"Do {GetEventNameFromId("UserDefaultAction")}");

				return sb.ToString();
			}

			return null;
		}

		public string GetMethodParameters(Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		// GridType is recomputed on every read, and the test order sets precedence. GridSDT wins
		// over DataProvider, and DataProvider wins over attributes and variables. With neither
		// set, attributes make a base-table grid, split by whether variables also exist. Without
		// attributes, the grid is the inferred For each only when some variable is based on an
		// attribute and loads from it. For example, no attributes plus one such variable gives
		// WithoutBaseTableForEachInfered; no attributes and no variables give WithoutBaseTable.
		public GridType_Enum GridType
		{
			get
			{
				if (GridSDT != null)
				{
					return GridType_Enum.SDTGrid;
				}

				if (DataProvider != null)
				{
					return GridType_Enum.DataProviderGrid;
				}

				if (!GridAttributes.IsEmpty())
				{
					if (!GridVariables.IsEmpty())
						return GridType_Enum.WithBaseTableWithVariables;
					return GridType_Enum.WithBaseTableOnlyAttributes;
				}

				if (GridVariables.IsEmpty())
					return GridType_Enum.WithoutBaseTable;

				if (GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.Attribute && varNode.LoadFromAttribute))
				{
					return GridType_Enum.WithoutBaseTableForEachInfered;
				}

				return GridType_Enum.WithoutBaseTable;
			}
		}

		public string GenerateGridConditionsPropertyValue()
		{
			// Only base-table grids produce a conditions value; every other type returns null.
			// Each non-empty filter condition goes on its own line ending in ';', followed by the
			// Conditions text as written. AdvancedConditions is not included in this value.
			if (this.GridType != GridType_Enum.WithBaseTableOnlyAttributes && this.GridType != GridType_Enum.WithBaseTableWithVariables)
				return null;

			StringBuilder sb = new StringBuilder();

			var filterNode = this.GetChildByType<FiltersNode>();
			if (filterNode != null && filterNode.GetChildrenByType<FilterNode>().Count() > 0)
			{
				foreach (FilterNode filter in filterNode.GetChildrenByType<FilterNode>())
				{
					if (!string.IsNullOrEmpty(filter.Condition.Data))
					{
						sb.AppendLine(filter.Condition.Data + ";");
					}
				}
			}

			if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data))
				sb.AppendLine(this.Conditions.Data);

			return sb.ToString();
		}

		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			GridType_Enum gridType = this.GridType;

			// The item variable is typed on the provider's OutputSDT. It uses the SDT itself when
			// OutputCollection is true, and otherwise the level named by the root's
			// CollectionItemName.
			if (gridType == GridType_Enum.DataProviderGrid)
			{
				KBModel model = this.FormDesignerPart.Model;
				var dp = DataProvider.GetKBObject(model) as DataProvider;
				SDT resultSDT = dp.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;

				Jalnora.Genexus.Common.Variable varResultSDT = new Jalnora.Genexus.Common.Variable(varsPart);
				if (dp.GetPropertyValue<bool>("OutputCollection"))
				{
					VariableDefinitionHelper.DefineVariableOnSDT(varResultSDT, resultSDT);
				}
				else
				{
					VariableDefinitionHelper.DefineVariableOnSDTLevel(varResultSDT, resultSDT, resultSDT.SDTStructure.Root.CollectionItemName);
				}
				yield return new FormVariable(varResultSDT, "DataProviderSdtItem");
			}

			// LoadCount (numeric) and LoadRow (boolean) are the counters the generated data
			// provider Load reads and writes.
			if (gridType == GridType_Enum.FreeStyle || gridType == GridType_Enum.DataProviderGrid)
			{
				Jalnora.Genexus.Common.Variable loadCountVariable = new Jalnora.Genexus.Common.Variable(varsPart);
				loadCountVariable.Type = eDBType.NUMERIC;
				yield return new FormVariable(loadCountVariable, "LoadCount");

				Jalnora.Genexus.Common.Variable loadRowVariable = new Jalnora.Genexus.Common.Variable(varsPart);
				loadRowVariable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(loadRowVariable, "LoadRow");
			}

			// The SDT variable is declared only when this grid defines its own SDT. A grid bound
			// to an SDT level uses the variable that GetMainSDT resolves from another node.
			if (GridDefinesSDT())
			{
				KBModel model = this.FormDesignerPart.Model;

				Jalnora.Genexus.Common.Objects.SDT sdt = this.GridSDT.GetKBObject(model) as Jalnora.Genexus.Common.Objects.SDT;

				// Generate the SDT variable for the SDT
				Jalnora.Genexus.Common.Variable gridSDTVariable = new Jalnora.Genexus.Common.Variable(varsPart);
				VariableDefinitionHelper.DefineVariableOnSDT(gridSDTVariable, sdt);
				yield return new FormVariable(gridSDTVariable, "SDTVariable");
			}

			// ItemSelected is declared only when the layout contains a selection variable.
			if (this.ContainsSelectionVariableInLayout())
			{
				Jalnora.Genexus.Common.Variable itemSelectedVariable = new Jalnora.Genexus.Common.Variable(varsPart);
				itemSelectedVariable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(itemSelectedVariable, "ItemSelected");
			}
		}

		public bool RequiresPagingVariables()
		{
			GridType_Enum gridType = this.GridType;
			if (gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.FreeStyle || gridType == GridType_Enum.DataProviderGrid)
			{
				return true;
			}
			return false;
		}

		public bool RequiresSearchVariables()
		{
			var filters = this.GetChildByType<FiltersNode>();
			if (filters != null)
			{
				// Search variables need on-demand filters with at least one FilterNode, whereas
				// RequiresSearchAction below needs only the on-demand mode.
				if (filters.VisualizationMode == VisualizationModeEnum.OnDemand)
				{
					return filters.GetChildrenByType<FilterNode>().Any();
				}
			}

			return false;
		}

		public bool RequiresSearchAction()
		{
			var filters = this.GetChildByType<FiltersNode>();

			if (filters != null)
			{
				return filters.VisualizationMode == VisualizationModeEnum.OnDemand;
			}

			return false;
		}

		/// <summary>
		/// Appends search related controls grid data to be sent to the server
		/// </summary>
		internal void AppendGridData(StringBuilder sb)
		{
			FiltersNode filterNode = this.GetChildByType<FiltersNode>();

			// The grid-data block carries the grid control name and the conditions value, which is
			// null unless the grid has a base table. Its search section stays empty unless filters
			// are on demand, in which case each filter pairs its FilterVariable with its Name.
			sb.Append(SDLayoutHelper.BeginGridData(this.GetControlNameFromId("Grid"), this.GenerateGridConditionsPropertyValue()));

			sb.Append(SDLayoutHelper.BeginGridDataSearch());
			if (filterNode != null && !filterNode.Children.IsEmpty())
			{
				if (filterNode.VisualizationMode == VisualizationModeEnum.OnDemand)
				{
					foreach (FilterNode f in filterNode.GetChildrenByType<FilterNode>())
					{
						sb.Append(SDLayoutHelper.GridDataAttribute("&" + f.GetVariableNameFromId("FilterVariable"), f.Name));
					}
				}
			}
			sb.Append(SDLayoutHelper.EndGridDataSearch());

			sb.Append(SDLayoutHelper.EndGridData());
		}

		/// <summary>
		/// Returns the sdt node in which this grid is based on
		/// </summary>
		internal string GetSDTCollection()
		{
			// For example, a main SDT variable Grid1_SDT with LevelGridSDT Items gives
			// &Grid1_SDT.Items, and with no level it gives &Grid1_SDT.
			string sdtCollection = "&" + this.GetMainSDT();

			if (!string.IsNullOrEmpty(this.LevelGridSDT))
			{
				return sdtCollection + "." + this.LevelGridSDT;
			}

			return sdtCollection;
		}

		internal string GetMainSDT()
		{
			// A grid that defines its own SDT uses its SDTVariable. Otherwise the definer from
			// SDTHandlingHelper.GetSDTDefinerNode decides: a grid node is asked recursively, and
			// an AttributesNode returns its level SDT. Any other definer, or none, throws.
			if (GridDefinesSDT())
				return GridSDTVariableName();

			BaseDesignerNode sdtDefiner = SDTHandlingHelper.GetSDTDefinerNode(this);

			if (sdtDefiner is BaseGridNode b)
				return b.GetMainSDT();

			if (sdtDefiner is AttributesNode a)
				return a.GetLevelSDT();

			throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.Name));
		}

		internal bool GridDefinesSDT()
		{
			// An SDT grid with LevelGridSDT set is bound to a level of another node's SDT, so only
			// an SDT grid without a level defines its own variable.
			if (this.GridType == GridType_Enum.SDTGrid &&
				string.IsNullOrEmpty(this.LevelGridSDT))
				return true;
			return false;
		}

		internal string GridSDTVariableName()
		{
			return this.GetVariableNameFromId("SDTVariable");
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			// Only data provider grids have checks here; every other grid type passes validation.
			if (this.GridType == GridType_Enum.DataProviderGrid)
				return ValidateDataProviderGrid(output);
			return true;
		}

		private bool ValidateDataProviderGrid(OutputMessages output)
		{
			bool isValid = true;
			var validNames = GetValidNamesFromDataProvider();

			foreach (var variableNode in this.GridVariables)
			{
				// Variables not loaded from the provider are skipped. Each remaining one must
				// match, by exact case-sensitive name, a leaf item of the provider's output SDT.
				// Every mismatch is reported before false is returned, not just the first.
				if (!variableNode.LoadFromDataProvider)
				{
					continue;
				}

				if (!validNames.Contains(variableNode.InternalName))
				{
					isValid = false;
					output.Add(new OutputError(string.Format(Messages.VariableDoesNotMatchSDTMember, variableNode.InternalName,
																			 this.DataProvider.GetFullQualifiedName(this.FormDesignerPart.Model))));
				}
			}

			return isValid;
		}

		private List<string> GetValidNamesFromDataProvider()
		{
			List<string> validNames = new List<string>();
			var model = this.FormDesignerPart.Model;
			var dataProvider = this.DataProvider.GetKBObject(model) as DataProvider;
			// The provider and its OutputSDT are resolved again from the model. Only items
			// returned by the root's GetItems that are leaves count as valid names.
			var sdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;

			foreach (SDTItem i in sdt.SDTStructure.Root.GetItems<SDTItem>().Where(i => i.IsLeafItem))
			{
				validNames.Add(i.Name);
			}

			return validNames;
		}

		public override int GetHelpPageId()
		{
			return 20912;
		}
	}
}
