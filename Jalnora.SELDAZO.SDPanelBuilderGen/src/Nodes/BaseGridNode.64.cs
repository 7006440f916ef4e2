/*
 * Describes one grid node of a panel designer and turns its settings into panel layout XML,
 * generated event code and variable definitions. Properties are stored in the node's property bag
 * under their own names. The GridType getter picks a kind of grid from which of those properties
 * are set and which attributes and variables the grid holds. GenerateLoadMethod, GetVariables,
 * RequiresPagingVariables and validation all branch on that value, so the variables it declares
 * match the names the generated Load code uses. Child nodes such as FiltersNode and AttributesNode
 * are looked up on demand, so their absence changes the output.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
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
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[VariableDef("LoadCount", VariableVisibilityType_Enum.Private, "LoadCount_{InternalName}", true)]
	[ControlDef("GridFilter", ControlType_Enum.Container, ControlVisibilityType_Enum.Private, "GridFilter_{InternalName}", false)]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Private, "DP_SDT_ITEM_{InternalName}", true)]
	[MethodDef("DefaultAction", MethodType_Enum.Class, MethodVisibilityType_Enum.Private, "'E_GridDefaultAction{InternalName}'", false)]
	[MethodDef("Load", MethodType_Enum.Class, MethodVisibilityType_Enum.Private, "{InternalName}.Load", false)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]
	[ControlDef("Grid", ControlType_Enum.Container, ControlVisibilityType_Enum.Private, "{InternalName}", false)]
	[MethodDef("UserDefaultAction", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_GridDefaultAction{InternalName}'", false)]
	[VariableDef("LoadRow", VariableVisibilityType_Enum.Private, "LoadRow_{InternalName}", true)]
	[MethodDef("SubLoadRowVars", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_LoadRowVars{InternalName}'", false)]
	[VariableDef("ItemSelected", VariableVisibilityType_Enum.Private, "ItemSelected_{InternalName}", true)]
	[ControlDef("GridSummary", ControlType_Enum.Container, ControlVisibilityType_Enum.Private, "GridSummary_{InternalName}", false)]
	public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
	{
		public override string InternalCaption
		{
			get
			{
				// With no InternalName the caption falls back to the base class value, so an
				// unnamed grid still shows a caption.
				if (string.IsNullOrEmpty(InternalName))
					return base.InternalCaption;

				return InternalName;
			}
		}

		// Yields exactly one command, which lets the designer change the grid layout.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandChangeGridLayout();
		}

		// Each property reads and writes the property bag through a string key, so the key must
		// stay equal to the property name for bag lookups to keep working.
		[DefaultValue("<default>")]
		[NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
		public string Page
		{
			get { return GetPropertyValue<string>("Page"); }
			set { SetPropertyValue("Page", value); }
		}

		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); }
		}

		[DefaultValue("")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public Code AdvancedConditions
		{
			get { return GetPropertyValue<Code>("AdvancedConditions"); }
			set { SetPropertyValue("AdvancedConditions", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public ParseAttributesList DefinedBy
		{
			get { return GetPropertyValue<ParseAttributesList>("DefinedBy"); }
			set { SetPropertyValue("DefinedBy", value); }
		}

		#region Selection

		// Setting a Data Provider makes GridType return DataProviderGrid unless GridSDT is also
		// set, because the SDT check comes first.
		[Category("Data Source"), KBObjectReferenceSettings(typeof (DataProvider))]
		[NodePropertyDefinition]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		// IsVisibleProperty shows BaseTrn only when no Data Provider is set and the grid has
		// attributes.
		[Category("Data Source")]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition, KBObjectReferenceSettings(typeof(Transaction))]
		public KBObjectReference BaseTrn
		{
			get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
			set { SetPropertyValue("BaseTrn", value); }
		}

		// GridSDT outranks every other setting when GridType classifies the grid.
		[KBObjectReferenceSettings(typeof (SDT)), Category("SDT")]
		[NodePropertyDefinition]
		public KBObjectReference GridSDT
		{
			get { return GetPropertyValue<KBObjectReference>("GridSDT"); }
			set { SetPropertyValue("GridSDT", value); }
		}

		// An empty level means the grid declares its own SDT variable (GridDefinesSDT). A
		// non-empty level is appended as a member path in GetSDTCollection.
		[NodePropertyDefinition]
		[Category("SDT")]
		public string LevelGridSDT
		{
			get { return GetPropertyValue<string>("LevelGridSDT"); }
			set { SetPropertyValue("LevelGridSDT", value); }
		}

		// Shown only when an AttributesNode child exists. Top or Bottom decides whether the Load
		// code loads the summary row before or after the data rows.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Grid Summary")]
		public SummaryLocation_Enum SummaryLocation
		{
			get { return GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }
			set { SetPropertyValue("SummaryLocation", value); }
		}
		#endregion

		// Only BaseTrn and SummaryLocation have conditions; any other property name is visible.
		public bool IsVisibleProperty(String propertyName, IPropertyBag propertyBag)
		{
			switch(propertyName)
			{
				case "BaseTrn":
					return DataProvider == null && !GridAttributes.IsEmpty();
				case "SummaryLocation":
					return GetChildByType<AttributesNode>() != null;				
			}
			
			return true;
		}

		// The filters and the grid are wrapped in a two-row table only when the filters node has
		// children and uses FixedPosition. In every other case only the grid layout is returned.
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			var filtersNode = GetChildByType<FiltersNode>();
			if (filtersNode != null && !filtersNode.Children.IsEmpty() && filtersNode.VisualizationMode == VisualizationModeEnum.FixedPosition)
			{
				var sb = new StringBuilder();

				sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridFilter")));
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

			return GetGridLayout(s, layoutRoot);
		}

		// Builds a high-priority action bar item that fires the filters node's ShowFilters event.
		// It expects a FiltersNode child, because filtersNode is used without a null check.
		internal string GetSearchButtonLayout(XmlNode layoutRoot, LayoutSize s)
		{
			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			var filtersNode = GetChildByType<FiltersNode>();
			return SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) +
				   SDLayoutHelper.Action(filtersNode.GetControlNameFromId("ShowFilters"), filtersNode.GetEventNameFromId("ShowFilters"), 0, 0, string.Empty, true, InvisibleModeEnum.CollapseSpace, true, settings.ShowFiltersActionImage, null, ImagePositionEnum.AboveText, null) +
				   SDLayoutHelper.EndActionBarItem();
		}

		// The content layout is parsed as XML and the AttributesNode summary layout is appended
		// inside the first grid element. That element is the first match of //grid in document
		// order. Without an AttributesNode the text is returned unchanged.
		private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
		{
			string layout = GetGridContentLayout(s, layoutRoot);
			var attributesNode = GetChildByType<AttributesNode>();
			if (attributesNode == null)
				return layout;

			var doc = new XmlDocument();
			doc.InnerXml = layout;

			XmlNode gridNode = doc.SelectSingleNode("//grid");
			var summaryTableLayout = attributesNode.GetLayout(s, layoutRoot);
			// Setting InnerXml re-parses the concatenated string, so the summary layout must be a
			// well-formed fragment or the assignment throws.
			gridNode.InnerXml = gridNode.InnerXml + summaryTableLayout;
			return doc.InnerXml;
		}

		#region IVariablesGenerator implementation

		// The SubLoadRowVars routine gets an empty generated body.
		[BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
		public string GenerateLoadRowVarsSubroutine()
		{
			return string.Empty;
		}
		#endregion
		
		#region IMethodsGenerator Members
		

		// Picks the Load generator by grid kind. Each value the GridType getter can return has a
		// case, and both base-table kinds share one generator.
		[BaseDesignerNodeMethodImplementer("Load")]
		public string GenerateLoadMethod()
		{
			switch (GridType)
			{
				case GridType_Enum.WithBaseTableWithVariables:
				case GridType_Enum.WithBaseTableOnlyAttributes:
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

		// LoadCount numbers the rows as the generated loop reads them from the Data Provider. When
		// the provider has no paging parameters, rows are paged in the generated code by comparing
		// LoadCount with the form's start and count. For example, with start 10 and count 10, rows
		// 11 to 20 are loaded, and count 0 loads every row.
		private string GenerateLoadMethodDataProviderGrid()
		{
			var sb = new StringBuilder();
			
			sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));

			var attributesNode = GetChildByType<AttributesNode>();
			var sdform = FormDesignerPart.RootElement as SDForm;
			var dataProvider = DataProvider.GetKBObject((((KBObjectPart) FormDesignerPart).Model)) as DataProvider;
            // Generation stops when the reference does not resolve to a Data Provider.
            if (dataProvider == null)
                throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);

            // The top summary row is only loaded for the first page (start = 0). It also
            // increments LoadCount, so it takes one of the page's slots.
            if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Top)
			{
				sb.AppendLine(string.Format("If &{0} = 0", sdform.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}
			
			// The argument list comes from GenerateParameterOrdering and follows the order of the
			// provider's parameters.
			sb.AppendLine(string.Format("For &{0} in {1}.Udp({2})",
										GetVariableNameFromId("DataProviderSdtItem"),
										dataProvider.Name, GenerateParameterOrdering(dataProvider)));
			sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
			// LoadRow is set True before the user section and the SubLoadRowVars call. Code run
			// there can clear it, and a cleared row then has LoadCount decremented, so it does not
			// use a page slot.
			sb.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("LoadRow")));
			AppendInitializeInGridItemsCode(sb);
			AppendSpecificLoadCode(sb);
			var subLoadRowVarsHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(subLoadRowVarsHelper.GetUserSectionStart());
			sb.AppendLine(subLoadRowVarsHelper.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));
			// A provider with paging parameters returns only the requested page, so every row it
			// yields is loaded without counting against start.
			if (!ParametersHelper.ContainsPagingParameters(dataProvider))
			{
				sb.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
				sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), sdform.GetVariableNameFromId("start"), sdform.GetVariableNameFromId("count")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
				sb.AppendLine("Else");
				sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}
			else
			{
				sb.AppendLine("Load");
			}
			sb.AppendLine("EndFor");
			// Without paging parameters LoadCount counts from the first record, so it is compared
			// with start + count. With paging it counts only the returned page, so it is compared
			// with count. Example: start 20, count 10 and 25 records give LoadCount 25 < 30, so
			// the summary row is loaded.
			if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				if (!ParametersHelper.ContainsPagingParameters(dataProvider))
					sb.AppendLine(string.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), sdform.GetVariableNameFromId("count"), sdform.GetVariableNameFromId("start")));
				else
					sb.AppendLine(string.Format("If &{0} < &{1}", GetVariableNameFromId("LoadCount"), sdform.GetVariableNameFromId("count")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
			}
			return sb.ToString();
		}

		// Each grid variable emits its own initialisation code for the current grid kind, in
		// GridVariables order.
		private void AppendInitializeInGridItemsCode(StringBuilder sb)
		{
			GridType_Enum gridType = GridType;
			foreach (IGridVariableNode varNode in GridVariables)
			{
				sb.Append(varNode.InitializeGridVariable(gridType,this));
			}
		}

		// Builds the comma-separated argument list for the first signature of the provider.
		// orderby, count and skip map to the form's OrderBy, count and start variables, and any
		// other parameter maps to the matching filter's load variable. Names are compared
		// case-sensitively. Example: a signature (skip, count, ReturnValue) gives "&" plus the
		// start variable, a comma, then "&" plus the count variable. A provider with no signature
		// yields an empty string.
		private string GenerateParameterOrdering(DataProvider dataprovider)
		{
			string[] paramOrdering = null;
			var sdform = FormDesignerPart.RootElement as SDForm;
			var signature = dataprovider.GetSignatures().FirstOrDefault();
			if (signature != null)
			{
				var paramCount = 0;
				// The array is sized for every parameter but ReturnValue, and each parameter keeps
				// its own slot. A parameter with a null Object leaves its slot null, which Join
				// writes as an empty argument, so the later ones keep their position.
				paramOrdering = new string[signature.ParametersCount-1];
				foreach (var param in signature.Parameters.Where(p=>p.Name != "ReturnValue"))
				{
					if (param.Object != null)
					{
						string paramName = param.Name;
						
						if (string.Equals(paramName,"orderby"))
						{
							paramOrdering[paramCount] = "&" + sdform.GetVariableNameFromId("OrderBy");
						}
						else if (string.Equals(paramName, "count"))
						{
							paramOrdering[paramCount] = "&" + sdform.GetVariableNameFromId("count");
						}
						else if (string.Equals(paramName, "skip"))
						{
							paramOrdering[paramCount] = "&" + sdform.GetVariableNameFromId("start");
						}
						else
						{
							// A parameter that is not orderby, count or skip must match a filter;
							// with no filters node, or no filter whose InternalName matches, the
							// exception below stops generation.
							var filtersNode = GetChildByType<FiltersNode>();
							if (filtersNode != null)
							{
								bool valueFound = false;
								// The first filter whose InternalName equals the helper's
								// candidate name, compared case-sensitively, supplies the value.
								string candidateParameterName = ParametersHelper.CandidateParameterName(param);
								foreach (FilterNode filter in filtersNode.GetChildrenByType<FilterNode>())
								{
									if (string.Equals(filter.InternalName, candidateParameterName))
									{
										paramOrdering[paramCount] = "&" + filter.GetVariableNameForLoadEvent();
										valueFound = true;
										break;
									}
								}
								if (!valueFound)
								{
									throw new SDPanelDesignerException(string.Format(Messages.ParameterValueNotFoundForParameter,param.Name));
								}
							}
							else
							{
								throw new SDPanelDesignerException(string.Format(Messages.ParameterValueNotFoundForParameter,param.Name));
							}
						}
					}
					// The counter advances for every non-ReturnValue parameter, including ones
					// with a null Object, so slots stay aligned with the signature.
					paramCount++;
				}
			}
			if (paramOrdering != null)
			{
				return String.Join(",", paramOrdering);
			}
			return String.Empty;
		}

		#region GenerateGridMethodLoad
		// SDT grids get no loop, counting or paging. Only the node-specific load code, the user
		// section and the SubLoadRowVars call are emitted.
		private string GenerateLoadMethodSDTGrid()
		{
			var sb = new StringBuilder();

			AppendSpecificLoadCode(sb);
			var subLoadRowVarsHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(subLoadRowVarsHelper.GetUserSectionStart());
			sb.AppendLine(subLoadRowVarsHelper.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));

			return sb.ToString();
		}

		// Nothing reads data here. A comment listing the form variables is emitted so the user can
		// write the load code in the user section.
		private string GenerateLoadMethodNoBaseTable()
		{
			var sb = new StringBuilder();
			sb.AppendLine("/* Usage tips:");
			sb.AppendLine("&SearchText: Contains the text placed in the search field");
			sb.AppendLine("&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields are used");
			sb.AppendLine("&start: Contains the index of the first record that should be loaded");
			sb.AppendLine("&count: Contains the amount of records that should be loaded");
			sb.AppendLine("&OrderedBy: Contains the order in which the records should be loaded");			
			sb.AppendLine("*/");
			var subLoadRowVarsHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(subLoadRowVarsHelper.GetUserSectionStart());
			sb.AppendLine(subLoadRowVarsHelper.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));

			return sb.ToString();
		}

		// A lazy sequence in fixed order: filter conditions first, then Conditions split on ';',
		// then AdvancedConditions split on ';'. Empty pieces are skipped but pieces are not
		// trimmed. For example "A>1;;B<2" yields two conditions, while " " would be kept.
		private IEnumerable<string> GetGridConditions()
		{
			var filtersNode = GetChildByType<FiltersNode>();
			if (filtersNode != null && !filtersNode.Children.IsEmpty())
			{
				foreach (var filter in filtersNode.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data))
				{
					if (!string.IsNullOrEmpty(filter))
						yield return filter;
				}
			}

			if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data))
			{
				foreach (string condition in Conditions.Data.Split(';'))
				{
					if (!string.IsNullOrEmpty(condition))
						yield return condition;
				}
			}

			if (AdvancedConditions != null && !string.IsNullOrEmpty(AdvancedConditions.StrCode))
			{
				foreach (string condition in AdvancedConditions.StrCode.Split(';'))
				{
					if (!string.IsNullOrEmpty(condition))
						yield return condition;
				}
			}
		}

		// Emits a For each over BaseTrn, or one with no table named when BaseTrn is null. It adds
		// a where line per grid condition and an optional defined-by clause, then pages by
		// LoadCount the same way as a Data Provider grid without paging parameters.
		private string GenerateLoadMethodInferredForeach()
		{
			var sdform = FormDesignerPart.RootElement as SDForm;
			var attributesNode = GetChildByType<AttributesNode>();
			var sb = new StringBuilder();
			sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));
			if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Top)
			{
				sb.AppendLine(string.Format("If &{0} = 0", sdform.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}
			
			if (BaseTrn != null)
				sb.AppendLine(string.Format("\r\nFor each {0}", BaseTrn.GetFullQualifiedName(((KBObjectPart) FormDesignerPart).Model)));
			else
				sb.AppendLine("\r\nFor each");

			var conditions = GetGridConditions();
			foreach (var condition in conditions)
				sb.AppendLine(string.Format("where {0}", condition));

			if (DefinedBy != null && !string.IsNullOrEmpty(DefinedBy.Data))
				sb.AppendLine(string.Format("\r\n\t\tdefined by {0}", DefinedBy.Data));
			
			sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
			sb.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("LoadRow")));
			AppendInitializeInGridItemsCode(sb);

			AppendSpecificLoadCode(sb);
			var subLoadRowVarsHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(subLoadRowVarsHelper.GetUserSectionStart());
			sb.AppendLine(subLoadRowVarsHelper.GetUserSectionEnd());
			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));

			sb.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
			sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), sdform.GetVariableNameFromId("start"), sdform.GetVariableNameFromId("count")));
			sb.AppendLine("Load");
			sb.AppendLine("Else");
			
			// Once LoadCount passes start + count the loop exits, so later records are not read.
			// Example: start 0, count 10 loads rows 1 to 10 and exits on row 11. With count 0 the
			// window test is always true, so this branch is never reached.
			sb.AppendLine(string.Format("If  &{0} > &{1} + &{2}", GetVariableNameFromId("LoadCount"), sdform.GetVariableNameFromId("start"), sdform.GetVariableNameFromId("count")));
			sb.AppendLine("Exit");
			sb.AppendLine("EndIf");

			sb.AppendLine("EndIf");
			sb.AppendLine("Else");
			sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
			sb.AppendLine("EndIf");
			
			sb.AppendLine("EndFor");
			if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				// LoadCount here counts from the first record, so the bottom summary uses the same
				// start + count limit as a Data Provider grid without paging parameters.
				sb.AppendLine(string.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), sdform.GetVariableNameFromId("count"), sdform.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
			}

			return sb.ToString();
		}

		// Base-table grids get no loop or paging code. Their conditions go into the layout through
		// GenerateGridConditionsPropertyValue and AppendGridData.
		private string GenerateLoadMethodWithBaseTable()
		{
			StringBuilder sb = new StringBuilder();

			AppendSpecificLoadCode(sb);
			var subLoadRowVarsHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(subLoadRowVarsHelper.GetUserSectionStart());
			sb.AppendLine(subLoadRowVarsHelper.GetUserSectionEnd());

			sb.AppendLine("Do " + GetEventNameFromId("SubLoadRowVars"));

			return sb.ToString();
		}
		#endregion

		#region GenerateDefaultAction

		// Always true, so GenerateDefaultActionMethod never returns null.
		public bool ShouldGenerateDefaultAction()
		{
			return true;
		}

		[BaseDesignerNodeMethodImplementer("UserDefaultAction")]
		public string GenerateDefaultActionUserMethod()
		{
			return string.Empty;
		}

		// Emits an empty user section followed by a call to the public UserDefaultAction routine.
		[BaseDesignerNodeMethodImplementer("DefaultAction")]
		public string GenerateDefaultActionMethod()
		{
			if (ShouldGenerateDefaultAction())
			{
				var sb = new StringBuilder();
				var helper = new UserMethodGeneratorHelper("DefaultAction");
				sb.AppendLine(helper.GetUserSectionStart());
				sb.AppendLine(helper.GetUserSectionEnd());
				sb.AppendLine("Do " + GetEventNameFromId("UserDefaultAction"));
				return sb.ToString();
			}
			return null;
		}
		#endregion



		// No method gets generated parameters, and KeepUserParameters returns false for every
		// method.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}
		#endregion

		// Order of checks: GridSDT, then DataProvider, then grid attributes, where any variables
		// give WithVariables. With no attributes and no variables the result is WithoutBaseTable.
		// Otherwise a For each is inferred only if some variable is based on an attribute with
		// LoadFromAttribute set. Example: no SDT, no provider, no attributes and one such variable
		// gives WithoutBaseTableForEachInfered.
		public GridType_Enum GridType
		{
			get
			{
				if (GridSDT != null)
					return GridType_Enum.SDTGrid;

				if (DataProvider != null)
					return GridType_Enum.DataProviderGrid;

				if (!GridAttributes.IsEmpty())
				{
					if (!GridVariables.IsEmpty())
						return GridType_Enum.WithBaseTableWithVariables;
					return GridType_Enum.WithBaseTableOnlyAttributes;
				}

				if (GridVariables.IsEmpty())
					return GridType_Enum.WithoutBaseTable;

				if (GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.Attribute && varNode.LoadFromAttribute))
					return GridType_Enum.WithoutBaseTableForEachInfered;

				return GridType_Enum.WithoutBaseTable;
			}
		}

		// Returns null for grid kinds without a base table. Otherwise each non-empty filter
		// condition is written on its own line ending in ';', followed by Conditions.Data as
		// stored. AdvancedConditions are not part of this value.
		public string GenerateGridConditionsPropertyValue()
		{
			if (GridType != GridType_Enum.WithBaseTableOnlyAttributes && GridType != GridType_Enum.WithBaseTableWithVariables)
				return null;

			var sb = new StringBuilder();
			var filtersNode = GetChildByType<FiltersNode>();
			if (filtersNode != null && filtersNode.GetChildrenByType<FilterNode>().Count() > 0)
			{
				foreach (var filter in filtersNode.GetChildrenByType<FilterNode>())
				{
					if (string.IsNullOrEmpty(filter.Condition.Data))
						continue;

					sb.AppendLine(filter.Condition.Data + ";");
				}
			}

			if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data))
				sb.AppendLine(Conditions.Data);

			return sb.ToString();
		}

		#region IVariableGenerator Members



		// A lazy iterator, so the model lookups run only when the result is enumerated. Data
		// Provider grids get an item variable typed on the provider's output SDT. When
		// OutputCollection is true it is typed on the whole SDT; otherwise it is typed on the
		// level named by the root's CollectionItemName.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			GridType_Enum gridType = GridType;
			if (gridType == GridType_Enum.DataProviderGrid)
			{
				KBModel model = ((KBObjectPart) FormDesignerPart).Model;
				var outputSDT = ((DataProvider) DataProvider.GetKBObject(model)).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
				var outputCollection = ((DataProvider) DataProvider.GetKBObject(model)).GetPropertyValue<bool>("OutputCollection");
				Variable sdtVariable = new Variable(varsPart);
				if (outputCollection)
				{
					VariableGenerationHelper.DefineVariableOnSDT(sdtVariable, outputSDT);
				}
				else
				{
					string sdtLevel = (string) outputSDT.SDTStructure.Root.CollectionItemName;
					VariableGenerationHelper.DefineVariableOnSDTLevel(sdtVariable, outputSDT, sdtLevel);
				}
				yield return new FormVariable(sdtVariable, "DataProviderSdtItem");
			}

			// LoadCount and LoadRow are declared exactly for the two grid kinds whose generated
			// Load code uses them.
			if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
			{
				Variable countVariable = new Variable(varsPart);
				countVariable.Type = eDBType.NUMERIC;
				yield return new FormVariable(countVariable, "LoadCount");
				Variable loadRowVariable = new Variable(varsPart);
				loadRowVariable.Type = eDBType.Boolean;
				yield return new FormVariable(loadRowVariable, "LoadRow");
			}

			// The SDT variable is declared only when the grid defines its own SDT, that is an SDT
			// grid with no level set.
			if (GridDefinesSDT())
			{
				Variable sdtVariable = new Variable(varsPart);
				SDT mainSDT = GridSDT.GetKBObject(((KBObjectPart) FormDesignerPart).Model) as SDT;
				VariableGenerationHelper.DefineVariableOnSDT(sdtVariable, mainSDT);
				yield return new FormVariable(sdtVariable, "SDTVariable");
			}

			if (ContainsSelectionVariableInLayout())
			{
				Variable itemSelectedVariable = new Variable(varsPart);
				itemSelectedVariable.Type = eDBType.Boolean;
				yield return new FormVariable(itemSelectedVariable, "ItemSelected");
			}
		}
		#endregion

		// True for the grid kinds whose Load code, or the usage tips written for it, relies on the
		// form's start and count variables.
		public bool RequiresPagingVariables()
		{
			var gridType = GridType;
			return gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid ;
		}

		// Search variables are needed only when filters are shown at the top and at least one
		// filter exists. A search action is needed whenever filters are shown on demand.
		public bool RequiresSearchVariables()
		{
			var filtersNode = GetChildByType<FiltersNode>();
			return filtersNode != null && filtersNode.VisualizationMode == VisualizationModeEnum.AtTheTop && !filtersNode.GetChildrenByType<FilterNode>().IsEmpty();
		}

		public bool RequiresSearchAction()
		{
			var filtersNode = GetChildByType<FiltersNode>();
			return filtersNode != null && filtersNode.VisualizationMode == VisualizationModeEnum.OnDemand;
		}
		
		// The grid data element carries the conditions property value, which is null for grids
		// without a base table. It lists each filter's variable as a search attribute only when
		// filters are shown at the top and the filters node has children.
		internal void AppendGridData(StringBuilder sb)
		{
			var filtersNode = GetChildByType<FiltersNode>();
			sb.Append(SDLayoutHelper.BeginGridData(GetControlNameFromId("Grid"), GenerateGridConditionsPropertyValue()));
			sb.Append(SDLayoutHelper.BeginGridDataSearch());
			if (filtersNode != null && !filtersNode.Children.IsEmpty() && filtersNode.VisualizationMode == VisualizationModeEnum.AtTheTop)
			{
				foreach (var filter in filtersNode.GetChildrenByType<FilterNode>())
					sb.Append(SDLayoutHelper.GridDataAttribute(string.Format("&{0}", filter.GetVariableNameFromId("FilterVariable")), filter.Name));
			}
			sb.Append(SDLayoutHelper.EndGridDataSearch());
			sb.Append(SDLayoutHelper.EndGridData());
		}

		// Joins "&", the main SDT name and, when LevelGridSDT is set, a dot and the level. For
		// example a main SDT named X with level Items gives "&X.Items".
		internal string GetSDTCollection()
		{
			string sdtVarName = "&" + GetMainSDT();
			if (!string.IsNullOrEmpty(LevelGridSDT))
				return sdtVarName + "." + LevelGridSDT;

			return sdtVarName;
		}

		// Resolves the SDT variable name through the node that defines the SDT. A grid definer
		// recurses into its own GetMainSDT, and an AttributesNode definer returns its level SDT. A
		// missing definer or any other definer type throws.
		internal string GetMainSDT()
		{
			//If grid defines the SDT itself, we need to return the SDT variable defined in the Grid's Load method
			if (GridDefinesSDT())
			{
				return GridSDTVariableName();
			}

			BaseDesignerNode definerNode = (BaseDesignerNode) SDTHandlingHelper.GetSDTDefinerNode(this);

			if (definerNode == null)
				throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, Name));

			if (definerNode is BaseGridNode)
			{
				return (definerNode as BaseGridNode).GetMainSDT();
			}
			else if (definerNode is AttributesNode)
			{
				return (definerNode as AttributesNode).GetLevelSDT();
			}
			else
			{
				throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, Name));
			}
		}

		// True only for an SDT grid whose LevelGridSDT is empty. A grid with a level reads a
		// collection inside an SDT that another node defines.
		internal bool GridDefinesSDT()
		{
			if (GridType != GridType_Enum.SDTGrid)
				return false;

			if (string.IsNullOrEmpty(LevelGridSDT))
				return true;
			return false;
		}

		internal string GridSDTVariableName()
		{
			return GetVariableNameFromId("SDTVariable");
		}

		// Only Data Provider grids have extra checks; every other grid kind passes.
		protected override bool InternalValidateData(OutputMessages output)
		{
			return GridType != GridType_Enum.DataProviderGrid || ValidateDataProviderGrid(output);
		}

		// Every grid variable marked LoadFromDataProvider must have an InternalName equal,
		// case-sensitively, to a leaf item name of the provider's output SDT. Each mismatch adds
		// its own error, so all of them are reported before false is returned.
		private bool ValidateDataProviderGrid(OutputMessages output)
		{
			bool isValid = true;
			//we need to validate that all of our variables match somehow with the Data Provider output SDT members
			var validNames = GetValidNamesFromDataProvider();
			foreach (var variableNode in GridVariables)
			{
				if (variableNode.LoadFromDataProvider && !validNames.Contains(variableNode.InternalName))
				{
					isValid = false;
					output.Add(new OutputError(string.Format(Messages.VariableDoesNotMatchSDTMember, variableNode.InternalName, DataProvider.GetFullQualifiedName(((KBObjectPart) FormDesignerPart).Model))));
				}
			}
			return isValid;
		}

		// Collects the names of the leaf items that the output SDT root's GetItems returns, in
		// that order.
		private List<string> GetValidNamesFromDataProvider()
		{
			List<string> names = new List<string>();
			KBModel model = ((KBObjectPart) FormDesignerPart).Model;

			SDT resultSDT = ((DataProvider) DataProvider.GetKBObject(model)).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
			foreach (SDTItem item in resultSDT.SDTStructure.Root.GetItems<SDTItem>().Where(i=>i.IsLeafItem))
			{
				names.Add(item.Name);
			}
			return names;
		}

		public override int GetHelpPageId()
		{
			return 20912;
		}
	}
}
