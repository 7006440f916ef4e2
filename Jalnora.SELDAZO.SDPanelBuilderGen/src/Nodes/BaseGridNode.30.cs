/*
 * Generates the designer's output for a grid node: the text of the grid's Load and default-action
 * events in the target language, the internal variables those events use, the grid's layout XML,
 * and its grid-data definition of conditions, orders and search fields. The GridType getter
 * classifies the grid from its properties and children (SDT, Data Provider, attributes or
 * variables). That classification decides which Load generator runs, which variables GetVariables
 * declares, whether paging variables are needed and how validation works. Variable, control and
 * event names come from the VariableDef, ControlDef and MethodDef entries above the class, keyed
 * by id, with InternalName in their name patterns. The generators read child FiltersNode,
 * AttributesNode and OrdersNode instances and the form's root SDForm for the shared start, count
 * and OrderBy variables.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;

using Artech.Architecture.Common.Objects;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[VariableDef("ItemSelected", VariableVisibilityType_Enum.Internal, "ItemSelected_{InternalName}", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Internal, "{InternalName}_SDT", true)]
	[VariableDef("LoadRow", VariableVisibilityType_Enum.Internal, "LoadRow_{InternalName}", true)]
	[ControlDef("Grid", ControlType_Enum.Grid, ControlVisibilityType_Enum.NoAction, "{InternalName}")]
	[ControlDef("GridFilter", ControlType_Enum.Grid, ControlVisibilityType_Enum.NoAction, "GridFilter_{InternalName}")]
	[ControlDef("GridSummary", ControlType_Enum.Grid, ControlVisibilityType_Enum.NoAction, "GridSummary_{InternalName}")]
	[MethodDef("SubLoadRowVars", MethodType_Enum.ReadOnly, MethodVisibilityType_Enum.Private, "'U_LoadRowVars{InternalName}'")]	
	[MethodDef("UserDefaultAction", MethodType_Enum.ReadOnly, MethodVisibilityType_Enum.Private, "'U_GridDefaultAction{InternalName}'")]
	[MethodDef("DefaultAction", MethodType_Enum.Normal, MethodVisibilityType_Enum.Event, "'E_GridDefaultAction{InternalName}'")]
	[MethodDef("Load", MethodType_Enum.Normal, MethodVisibilityType_Enum.Event, "{InternalName}.Load")]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Internal, "DP_SDT_ITEM_{InternalName}", true)]
	[VariableDef("LoadCount", VariableVisibilityType_Enum.Internal, "LoadCount_{InternalName}", true)]
	public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands
	{
		#region Base members

		// Falls back to the base caption when InternalName is null or empty, so an unnamed grid
		// still shows a caption.
		public override string InternalCaption
		{
			get
			{
				return String.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
			}
		}

		// An iterator, so a new CommandChangeGridLayout is created on each enumeration, and it is
		// the only command the grid offers.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandChangeGridLayout();
		}

		#endregion

		#region Base Properties

		[NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
		[DefaultValue("<default>")]
		public string Page
		{
			get { return GetPropertyValue<string>("Page"); }
			set { SetPropertyValue("Page", value); }
		}

		// Semicolon-separated condition text. GetGridConditions splits it on ';' for the inferred
		// for-each Load, while GenerateGridConditionsPropertyValue copies it verbatim into the
		// grid data.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue("")]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); }
		}

		// Split on ';' by GetGridConditions, so it only reaches the inferred for-each Load.
		// GenerateGridConditionsPropertyValue does not include it.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue("")]
		public Code AdvancedConditions
		{
			get { return GetPropertyValue<Code>("AdvancedConditions"); }
			set { SetPropertyValue("AdvancedConditions", value); }
		}

		// Emitted as a "defined by" clause only in the inferred for-each Load, and only when its
		// Data is non-empty.
		[NodePropertyDefinition]		
		[BaseDesignerNodeVisibleResolver("")]
		public ParseAttributesList DefinedBy
		{
			get { return GetPropertyValue<ParseAttributesList>("DefinedBy"); }
			set { SetPropertyValue("DefinedBy", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("100%")]
		public string ScrollHeight
		{
			get { return GetPropertyValue<string>("ScrollHeight"); }
			set { SetPropertyValue("ScrollHeight", value); }
		}

		#endregion

		#region Data Source

		// When set and GridSDT is not, GridType becomes DataProviderGrid. IsVisibleProperty also
		// hides BaseTrn while this is set.
		[Category("Data Source")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
		[NodePropertyDefinition]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}		

		// Used only by the inferred for-each Load, as the qualified base of the generated For
		// each.
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		[Category("Data Source")]
		[KBObjectReferenceSettings(typeof(Transaction))]
		[NodePropertyDefinition]
		public KBObjectReference BaseTrn
		{
			get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
			set { SetPropertyValue("BaseTrn", value); }
		}

		#endregion

		#region SDT

		// Takes precedence over every other data source in GridType: any non-null value makes the
		// grid an SDTGrid.
		[Category("SDT")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[NodePropertyDefinition]
		public KBObjectReference GridSDT
		{
			get { return GetPropertyValue<KBObjectReference>("GridSDT"); }
			set { SetPropertyValue("GridSDT", value); }
		}

		// Resolves GridSDT in the form part's model. The result is null when GridSDT is null or
		// when the referenced object is not an SDT.
		public SDT BasedOnSdtObject
		{
			get
			{
				return GridSDT?.GetKBObject(((KBObjectPart)FormDesignerPart).Model) as SDT;
			}
		}

		// When non-empty, the grid reads a level of an SDT. GridDefinesSDT then returns false, so
		// no SDT variable is declared, and GetSDTCollection appends this value after a dot.
		[Category("SDT")]
		[NodePropertyDefinition]
		public string LevelGridSDT
		{
			get { return GetPropertyValue<string>("LevelGridSDT"); }
			set { SetPropertyValue("LevelGridSDT", value); }
		}

		// Only Bottom is checked in this class: it makes the inferred and Data Provider Load
		// events emit summary items. The property is shown only when an AttributesNode child
		// exists.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Grid Summary")]
		[NodePropertyDefinition]
		public SummaryLocation_Enum SummaryLocation
		{
			get { return GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }
			set { SetPropertyValue("SummaryLocation", value); }
		}
		#endregion


		#region Visibility

		// Only two properties are conditional; every other name is visible. BaseTrn is hidden
		// while a DataProvider is set and otherwise needs grid attributes. SummaryLocation needs
		// an AttributesNode child.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "BaseTrn":
					if(DataProvider != null)
					{
						return false;
					}
					else
						return GridAttributes.IsEmpty() == false;
				case "SummaryLocation":
					return GetChildByType<AttributesNode>() != null;
			}
				
			return true;
		}
		#endregion

		#region Layout

		// A fixed-position filter block that has children is wrapped with the grid in a GridFilter
		// table: filters in the first row, grid in the second. Any other case returns the grid
		// layout alone.
		public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			FiltersNode filters = null;
			filters = GetChildByType<FiltersNode>();
			if (filters != null && filters.Children.IsEmpty() == false)
			{
				if (filters.VisualizationMode == VisualizationModeEnum.FixedPosition)
				{
					StringBuilder sb = new StringBuilder();
					sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridFilter"), null, null));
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
			}
			return GetGridLayout(s, layoutRoot);
		}

		// Builds a high-priority action-bar item for the filters node's ShowFilters action, using
		// the image from the designer settings. It dereferences the FiltersNode child directly, so
		// callers need one to exist.
		internal string GetSearchButtonLayout(System.Xml.XmlNode layoutRoot, LayoutSize s)
		{			
			SDPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
			FiltersNode filters = GetChildByType<FiltersNode>();
			return
				SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) +
					SDLayoutHelper.Action(filters.GetControlNameFromId("ShowFilters"), filters.GetEventNameFromId("ShowFilters"), 0, 0, string.Empty, true,
						InvisibleModeEnum.CollapseSpace, true,
						settings.ShowFiltersActionImage, null, ImagePositionEnum.AboveText, null) +
				SDLayoutHelper.EndActionBarItem();
		}

		// Parses the content layout as XML and appends the AttributesNode layout inside the first
		// grid element. For example, "<grid a='1'/>" with attribute layout "<x/>" becomes "<grid
		// a='1'><x /></grid>". Without an AttributesNode, the content string is returned unparsed.
		private string GetGridLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			string layoutString = GetGridContentLayout(s, layoutRoot);
			AttributesNode descendantByType = this.GetChildByType<AttributesNode>();
			if (descendantByType == null)
				return layoutString;
			XmlDocument layoutDocument = new XmlDocument();
			layoutDocument.InnerXml = layoutString;
			XmlNode documentNode = layoutDocument.SelectSingleNode("//grid");
			string gridAttributes = descendantByType.GetLayout(s, layoutRoot);
			documentNode.InnerXml = documentNode.InnerXml + gridAttributes;
			return layoutDocument.InnerXml;
		}

		#endregion

		#region Methods

		// Returns empty, so the LoadRowVars subroutine gets no generated body. The Load generators
		// still emit a Do call to it after the user section.
		[BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
		public string GenerateLoadRowVarsSubroutine()
		{
			return string.Empty;
		}

		// Dispatches on GridType. Every value the GridType getter can return has a case here; the
		// trailing null covers any other enum value.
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
			}
			return null;
		}

		// Emits a For loop over the Data Provider's items. LoadCount numbers the rows, and LoadRow
		// lets the LoadRowVars user code reject a row. When the provider takes no paging
		// parameters, paging is done here by loading only rows whose count falls after start and
		// up to start + count. For example, with start = 10 and count = 5, rows 11 to 15 are
		// loaded. A count of 0 loads every row.
		private string GenerateLoadMethodDataProviderGrid()
		{
			SDForm form;
			AttributesNode attributeNodes = GetChildByType<AttributesNode>();
			form = ((FormDesignerPart)FormDesignerPart).RootElement as SDForm;

			Jalnora.Genexus.Common.Objects.DataProvider dp = DataProvider.GetKBObject(((KBObjectPart)FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.DataProvider;
			if (dp == null)
			{
				// Thrown when the reference does not resolve to a Data Provider object in the
				// model.
				throw new Exception.SDPanelDesignerException(LanviRa.Resources.Messages.SDDataProviderMustBeSpecified);
			}
			StringBuilder generatedCode = new StringBuilder();
			generatedCode.AppendLine($"&{GetVariableNameFromId("LoadCount")} = 0");
			// On the first page only (start = 0), a summary item is loaded before the data. It is
			// counted in LoadCount, so it takes one slot of the page window.
			if (attributeNodes != null && SummaryLocation == BaseGridNode.SummaryLocation_Enum.Bottom)
			{
				generatedCode.AppendLine($"If &{form.GetVariableNameFromId("start")} = 0");
				generatedCode.AppendLine($"{GetControlNameFromId("Grid")}.ItemLayout = \"{GetControlNameFromId("GridSummary")}\"");
				generatedCode.AppendLine("Load");
				generatedCode.AppendLine($"&{GetVariableNameFromId("LoadCount")} += 1");
				generatedCode.AppendLine("EndIf");
			}
			// The arguments come from GenerateParameterOrdering, which maps each provider
			// parameter to a form or filter variable.
			generatedCode.AppendLine($"For &{GetVariableNameFromId("DataProviderSdtItem")} in {dp.Name}.Udp({GenerateParameterOrdering(dp)})");
			generatedCode.AppendLine($"&{GetVariableNameFromId("LoadCount")} += 1");
			generatedCode.AppendLine($"&{GetVariableNameFromId("LoadRow")} = True");
			// Grid variables are initialised before the specific load code and the user section,
			// so user code sees fresh values for each row.
			AppendInitializeInGridItemsCode(generatedCode);

			AppendSpecificLoadCode(generatedCode);
			// The user section markers are emitted empty, followed by a call to the LoadRowVars
			// subroutine. Either can set LoadRow to False to skip the row.
			UserMethodGeneratorHelper umgHelperLoadRow = new UserMethodGeneratorHelper("LoadRowVars");
			generatedCode.AppendLine(umgHelperLoadRow.GetUserSectionStart());
			generatedCode.AppendLine(umgHelperLoadRow.GetUserSectionEnd());
			generatedCode.AppendLine($"Do {GetEventNameFromId("SubLoadRowVars")}");
			// With paging parameters the provider already returns just the requested page, so
			// every row is loaded without a window check.
			if (!ParametersHelper.ContainsPagingParameters(dp))
			{
				generatedCode.AppendLine($"If &{GetVariableNameFromId("LoadRow")} = True");
				generatedCode.AppendLine($"If (&{GetVariableNameFromId("LoadCount")} > &{form.GetVariableNameFromId("start")} and &{GetVariableNameFromId("LoadCount")} <= &{form.GetVariableNameFromId("start")} + &{form.GetVariableNameFromId("count")}) or &{form.GetVariableNameFromId("count")} = 0");
				generatedCode.AppendLine("Load");
				generatedCode.AppendLine("EndIf");
				generatedCode.AppendLine("Else");
				// A rejected row gives back its number, so it does not use up a place in the
				// start/count window.
				generatedCode.AppendLine($"&{GetVariableNameFromId("LoadCount")} -= 1");
				generatedCode.AppendLine("EndIf");
			}
			else
			{
				generatedCode.AppendLine("Load");
			}
			generatedCode.AppendLine("EndFor");
			// Example without paging: start = 20, count = 10 and 25 provider rows end with
			// LoadCount = 25, which is below 30, so the summary is appended.
			if (attributeNodes != null && SummaryLocation == BaseGridNode.SummaryLocation_Enum.Bottom)
			{
				// The bottom summary is added only when fewer items than requested were loaded, which
				// marks the final page. Without paging parameters the count includes the rows before start.
				generatedCode.AppendLine($"If &{GetVariableNameFromId("LoadCount")} < &{form.GetVariableNameFromId("count")}" + (ParametersHelper.ContainsPagingParameters(dp) ? "" : $" + &{form.GetVariableNameFromId("start")}"));
				generatedCode.AppendLine($"{GetControlNameFromId("Grid")}.ItemLayout = \"{GetControlNameFromId("GridSummary")}\"");
				generatedCode.AppendLine("Load");
				generatedCode.AppendLine("EndIf");
			}
			return generatedCode.ToString();
		}

		// Each grid variable emits its own per-row initialisation for the current grid type, in
		// GridVariables order.
		private void AppendInitializeInGridItemsCode(StringBuilder sb)
		{
			GridType_Enum gridType = GridType;
			foreach (IGridVariableNode varNode in GridVariables)
			{
				sb.Append(varNode.InitializeGridVariable(gridType, this));
			}
		}

		// Builds the argument list for the provider's first signature. OrderBy, Count and Skip
		// (matched case-insensitively) map to the form's OrderBy, count and start variables. Any
		// other parameter must match a filter. For example, parameters (OrderBy, Country, Count)
		// with a filter named Country give the OrderBy variable, the filter's load variable and
		// the count variable, joined by commas. With no signature the result is empty.
		private string GenerateParameterOrdering(Jalnora.Genexus.Common.Objects.DataProvider dataprovider)
		{
			SDForm form;
			Signature defaultSignature;
			string[] orderArray;
			form = (SDForm)((FormDesignerPart)FormDesignerPart).RootElement;
			defaultSignature = dataprovider.GetSignatures().FirstOrDefault();
			if (defaultSignature != null)
			{
				// One slot for each parameter except the one named ReturnValue, which the Where
				// below drops.
				orderArray = new string[defaultSignature.ParametersCount - 1];
				int i = 0;

				var parameters = defaultSignature.Parameters.Where(p => p.Name != "ReturnValue");
				foreach (Parameter param in parameters)
				{
					if (param.Object != null)
					{
						// Lowercased with the invariant culture so the switch matches any casing
						// of the three reserved names.
						string parameterName = param.Name.ToLowerInvariant();
						switch (parameterName)
						{
							case "orderby":
								orderArray[i] = $"&{form.GetVariableNameFromId("OrderBy")}";
								break;
							case "count":
								orderArray[i] = $"&{form.GetVariableNameFromId("count")}";
								break;
							case "skip":
								orderArray[i] = $"&{form.GetVariableNameFromId("start")}";
								break;
							default:
								// A parameter with no reserved name must be fed by a filter.
								// Having no FiltersNode at all is the same error as having no
								// matching filter.
								FiltersNode filterNode = GetChildByType<FiltersNode>();
								if (filterNode != null)
								{
									bool foundParameter = false;
									string candidateFilterVariableName = ParametersHelper.CandidateParameterName(param);
									foreach (FilterNode filter in filterNode.GetChildrenByType<FilterNode>())
									{
										// A filter matches by its InternalName, either equal to
										// the parameter name or to ParametersHelper's candidate
										// name, ignoring case. The first matching filter wins.
										if (filter.InternalName.Equals(param.Name, StringComparison.InvariantCultureIgnoreCase))
										{
											orderArray[i] = $"&{filter.GetVariableNameForLoadEvent()}";
										}
										else if (filter.InternalName.Equals(candidateFilterVariableName, StringComparison.InvariantCultureIgnoreCase))
										{
											orderArray[i] = $"&{filter.GetVariableNameForLoadEvent()}";
										}
										else
											continue;
										foundParameter = true;
										break;
									}
									if (!foundParameter)
									{
										throw new Exception.SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.ParameterValueNotFoundForParameter, param.Name));
									}
								}
								else
									throw new Exception.SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.ParameterValueNotFoundForParameter, param.Name));
								break;
						}
					}
					// Advances for every parameter, so each argument keeps its parameter's slot; a
					// parameter with no object leaves its slot empty.
					++i;
				}
				// string.Join writes null slots as empty strings, keeping the positions of the
				// remaining arguments.
				return string.Join(",", orderArray);
			}
			else
				return string.Empty;
		}

		// The SDT grid's Load emits no loop, counter or paging: only the specific load code, the
		// user section and the LoadRowVars call.
		private string GenerateLoadMethodSDTGrid()
		{
			StringBuilder generatedCode = new StringBuilder();
			AppendSpecificLoadCode(generatedCode);
			UserMethodGeneratorHelper umgHelper = new UserMethodGeneratorHelper("LoadRowVars");
			generatedCode.AppendLine(umgHelper.GetUserSectionStart());
			generatedCode.AppendLine(umgHelper.GetUserSectionEnd());
			generatedCode.AppendLine($"Do {GetEventNameFromId("SubLoadRowVars")}");
			return generatedCode.ToString();
		}

		// Emits a comment block describing the search, paging and order variables for the user,
		// then the user section and the LoadRowVars call. No data is read here.
		private string GenerateLoadMethodNoBaseTable()
		{
			StringBuilder baseMethod = new StringBuilder();
			baseMethod.AppendLine("/* Usage tips:");
			baseMethod.AppendLine("&SearchText: Contains the text placed in the search field");
			baseMethod.AppendLine("&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields are used");
			baseMethod.AppendLine("&start: Contains the index of the first record that should be loaded");
			baseMethod.AppendLine("&count: Contains the amount of records that should be loaded");
			baseMethod.AppendLine("&OrderedBy: Contains the order in which the records should be loaded");
			baseMethod.AppendLine("*/");
			UserMethodGeneratorHelper umgHelper = new UserMethodGeneratorHelper("LoadRowVars");
			baseMethod.AppendLine(umgHelper.GetUserSectionStart());
			baseMethod.AppendLine(umgHelper.GetUserSectionEnd());
			baseMethod.AppendLine($"Do {GetEventNameFromId("SubLoadRowVars")}");
			return baseMethod.ToString();
		}

		// Lazily yields filter conditions first, then the Conditions pieces, then the
		// AdvancedConditions pieces. Pieces may be blank: "A > 1;B = 2;" yields "A > 1", "B = 2"
		// and "". The caller drops blank values.
		private IEnumerable<string> GetGridConditions()
		{
			FiltersNode filterNode = GetChildByType<FiltersNode>();

			if (filterNode != null && filterNode.Children.IsEmpty() == false)
			{
				foreach (string f in filterNode.GetChildrenByType<FilterNode>().Select(node => node.Condition.Data))
				{
					yield return f;
				}
			}

			if (Conditions != null && !String.IsNullOrEmpty(Conditions.Data))
			{
				foreach (string condition in Conditions.Data.Split(';'))
				{
					yield return condition;
				}
			}

			if (AdvancedConditions != null && !String.IsNullOrEmpty(AdvancedConditions.StrCode))
			{
				foreach (string advCondition in AdvancedConditions.StrCode.Split(';'))
				{
					yield return advCondition;
				}
			}
		}

		// Emits a For each with one where clause per non-blank condition. LoadCount and LoadRow
		// work as in the Data Provider Load. Unlike that Load, the loop exits once LoadCount
		// passes start + count. For example, with start = 0 and count = 10, the eleventh accepted
		// row triggers Exit, so no more records are read.
		private string GenerateLoadMethodInferredForeach()
		{
			AttributesNode attributeNodes;
			SDForm form;

			form = ((FormDesignerPart)FormDesignerPart).RootElement as SDForm;
			attributeNodes = GetChildByType<AttributesNode>();

			StringBuilder sb = new StringBuilder();
			sb.AppendLine($"&{GetVariableNameFromId("LoadCount")} = 0");

			if (attributeNodes != null && SummaryLocation == BaseGridNode.SummaryLocation_Enum.Bottom)
			{
				sb.AppendLine($"If &{form.GetVariableNameFromId("start")} = 0");
				sb.AppendLine($"{GetControlNameFromId("Grid")}.ItemLayout = \"{GetControlNameFromId("GridSummary")}\"");
				sb.AppendLine("Load");
				sb.AppendLine($"&{GetVariableNameFromId("LoadCount")} += 1");
				sb.AppendLine("EndIf");
			}

			// With a base transaction the loop names its qualified name. Otherwise a bare For each
			// is emitted.
			if (BaseTrn != null)
			{
				sb.AppendLine($"\r\nFor each {BaseTrn.GetFullQualifiedName(((KBObjectPart)FormDesignerPart).Model)}");
			}
			else
			{
				sb.AppendLine("\r\nFor each");
			}
			foreach (string condition in GetGridConditions().Where(c => !String.IsNullOrWhiteSpace(c)))
			{
				sb.AppendLine($"where {condition}");
			}
			if (DefinedBy != null && !String.IsNullOrEmpty(DefinedBy.Data))
			{
				// Placed after the where clauses, on its own line and indented with tabs.
				sb.AppendFormat("\r\n\t\tdefined by {0}\r\n", DefinedBy.Data);
			}

			sb.AppendLine($"&{GetVariableNameFromId("LoadCount")} += 1");
			sb.AppendLine($"&{GetVariableNameFromId("LoadRow")} = True");
			AppendInitializeInGridItemsCode(sb);

			AppendSpecificLoadCode(sb);
			UserMethodGeneratorHelper umgHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(umgHelper.GetUserSectionStart());
			sb.AppendLine(umgHelper.GetUserSectionEnd());
			sb.AppendLine($"Do {GetEventNameFromId("SubLoadRowVars")}");
			sb.AppendLine($"If &{GetVariableNameFromId("LoadRow")} = True");
			sb.AppendLine($"If (&{GetVariableNameFromId("LoadCount")} > &{form.GetVariableNameFromId("start")} and &{GetVariableNameFromId("LoadCount")} <= &{form.GetVariableNameFromId("start")} + &{form.GetVariableNameFromId("count")}) or &{form.GetVariableNameFromId("count")} = 0");
			sb.AppendLine("Load");
			sb.AppendLine("Else");
			// Rows before start fall into this branch too, but only rows past the end of the
			// window stop the loop.
			sb.AppendLine($"If  &{GetVariableNameFromId("LoadCount")} > &{form.GetVariableNameFromId("start")} + &{form.GetVariableNameFromId("count")}");
			sb.AppendLine("Exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			sb.AppendLine("Else");
			// A row rejected by the user code does not count toward the window.
			sb.AppendLine($"&{GetVariableNameFromId("LoadCount")} -= 1");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");

			if (attributeNodes != null && SummaryLocation == BaseGridNode.SummaryLocation_Enum.Bottom)
			{
				// Fewer counted rows than start + count means the records ran out within this
				// page, so the bottom summary is added.
				sb.AppendLine($"If &{GetVariableNameFromId("LoadCount")} < &{form.GetVariableNameFromId("count")} + &{form.GetVariableNameFromId("start")}");
				sb.AppendLine($"{GetControlNameFromId("Grid")}.ItemLayout = \"{GetControlNameFromId("GridSummary")}\"");
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
			}

			return sb.ToString();
		}

		// The base-table grid's Load has no loop. Its conditions reach the grid through
		// GenerateGridConditionsPropertyValue in the grid data instead.
		private string GenerateLoadMethodWithBaseTable()
		{
			StringBuilder generatedMethod = new StringBuilder();
			AppendSpecificLoadCode(generatedMethod);
			UserMethodGeneratorHelper umgHelper = new UserMethodGeneratorHelper("LoadRowVars");
			generatedMethod.AppendLine(umgHelper.GetUserSectionStart());
			generatedMethod.AppendLine(umgHelper.GetUserSectionEnd());
			generatedMethod.AppendLine($"Do {GetEventNameFromId("SubLoadRowVars")}");
			return generatedMethod.ToString();
		}

		#endregion

		#region Default action

		// Always true, so GenerateDefaultActionMethod always produces an event body.
		public bool ShouldGenerateDefaultAction()
		{
			return true;
		}

		[BaseDesignerNodeMethodImplementer("UserDefaultAction")]
		public string GenerateDefaultActionUserMethod()
		{
			return String.Empty;
		}

		// The event body is an empty user section followed by a call to the UserDefaultAction
		// subroutine, whose generated body is empty.
		[BaseDesignerNodeMethodImplementer("DefaultAction")]
		public string GenerateDefaultActionMethod()
		{
			if (ShouldGenerateDefaultAction())
			{
				StringBuilder generatedCode = new StringBuilder();
				UserMethodGeneratorHelper umgHelper = new UserMethodGeneratorHelper("DefaultAction");
				generatedCode.AppendLine(umgHelper.GetUserSectionStart());
				generatedCode.AppendLine(umgHelper.GetUserSectionEnd());
				generatedCode.AppendLine("Do " + GetEventNameFromId("UserDefaultAction"));
				return generatedCode.ToString();
			}
			return null;
		}

		#endregion

		#region IMethodsGenerator

		// No generated method gets parameters, and user-added parameters are not kept.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		#endregion

		#region IVariablesGenerator

		// Checks the sources in priority order: GridSDT, then DataProvider, then grid attributes,
		// then grid variables. For example, a grid with no SDT, provider or attributes, but with
		// one variable based on a column value and loaded from its attribute, is
		// WithoutBaseTableForEachInfered. A grid with no sources at all is WithoutBaseTable.
		public GridType_Enum GridType
		{
			get
			{
				if (GridSDT != null)
					return GridType_Enum.SDTGrid;
				else if (DataProvider != null)
					return GridType_Enum.DataProviderGrid;
				else if (GridAttributes.IsEmpty() == false)
					return GridType_Enum.WithBaseTable;
				else if (GridVariables.IsEmpty() == false)
				{
					if (GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.ColumnValue && varNode.LoadFromAttribute))
						return GridType_Enum.WithoutBaseTableForEachInfered;
					else
						return GridType_Enum.WithoutBaseTable;
				}
				return GridType_Enum.WithoutBaseTable;
			}
		}

		// Returns null except for base-table grids. Each non-empty filter condition gets its own
		// line ending in ';', and Conditions follows verbatim. For example, filter "X > 0" with
		// Conditions "Y = 1" gives "X > 0;" and "Y = 1" on separate lines. AdvancedConditions is
		// not included.
		public string GenerateGridConditionsPropertyValue()
		{
			if (GridType != GridType_Enum.WithBaseTable)
				return null;

			StringBuilder generatedCode = new StringBuilder();
			FiltersNode filterNode = GetChildByType<FiltersNode>();

			if (filterNode != null && filterNode.GetChildrenByType<FilterNode>().Count() > 0)
			{
				foreach (FilterNode filter in filterNode.GetChildrenByType<FilterNode>())
				{
					if (String.IsNullOrEmpty(filter.Condition.Data))
						continue;
					generatedCode.AppendLine($"{filter.Condition.Data};");
				}
			}

			if (Conditions != null && !String.IsNullOrEmpty(Conditions.Data))
			{
				generatedCode.AppendLine(Conditions.Data);
			}
			return generatedCode.ToString();
		}

		// Lazily yields the internal variables the generated code needs, each tagged with the id
		// used by GetVariableNameFromId.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			Variable variable;
			const string filterVariableName = "ItemSelected";
			const string loadRowVariableName = "LoadRow";
			const string loadCountVariableName = "LoadCount";
			const string sdtVariableName = "SDTVariable";
			const string dpSdtVariableName = "DataProviderSdtItem";

			GridType_Enum gridType = GridType;

			if (gridType == GridType_Enum.DataProviderGrid)
			{
				KBModel model = ((KBObjectPart)FormDesignerPart).Model;
				Jalnora.Genexus.Common.Objects.DataProvider dp = (Jalnora.Genexus.Common.Objects.DataProvider)DataProvider.GetKBObject(model);
				// The item variable is typed from the provider's OutputSDT. When OutputCollection
				// is true it is based on the whole SDT; otherwise it is based on the SDT's
				// collection item level.
				Jalnora.Genexus.Common.Objects.SDT sdt = ((PropertiesObject)dp).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as Jalnora.Genexus.Common.Objects.SDT;
				bool outputCollection = ((PropertiesObject)dp).GetPropertyValue<bool>("OutputCollection");
				variable = new Variable(varsPart);
				if (outputCollection)
				{
					VariableDefinitionHelper.DefineVariableOnSDT(variable, sdt);
				}
				else
				{
					VariableDefinitionHelper.DefineVariableOnSDTLevel(variable, sdt, sdt.SDTStructure.Root.CollectionItemName);
				}
				yield return new FormVariable(variable, dpSdtVariableName);
			}

			// LoadCount and LoadRow are declared only for inferred-foreach and Data Provider grids.
			if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
			{
				variable = new Variable(varsPart);
				// LoadCount is numeric and LoadRow is boolean, matching how the generated Load
				// code uses them.
				variable.Type = eDBType.NUMERIC;
				yield return new FormVariable(variable, loadCountVariableName);
				variable = new Variable(varsPart);
				variable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(variable, loadRowVariableName);
			}

			// An SDT grid that reads a level of a parent SDT declares no variable of its own; it
			// takes its collection from GetMainSDT.
			if (GridDefinesSDT())
			{
				variable = new Variable(varsPart);
				Jalnora.Genexus.Common.Objects.SDT sdt = GridSDT.GetKBObject(((KBObjectPart)FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.SDT;
				VariableDefinitionHelper.DefineVariableOnSDT(variable, sdt);
				yield return new FormVariable(variable, sdtVariableName);
			}

			// The ItemSelected boolean is declared only when the layout contains the selection
			// variable.
			if (ContainsSelectionVariableInLayout())
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(variable, filterVariableName);
			}
		}
		#endregion

		// Paging variables are required for base-table, Data Provider and no-base-table grids, but
		// not for SDT or inferred for-each grids.
		public bool RequiresPagingVariables()
		{
			return GridType == GridType_Enum.WithBaseTable || GridType == GridType_Enum.DataProviderGrid || GridType == GridType_Enum.WithoutBaseTable;
		}

		// Search variables are needed only when the filters are always shown and at least one
		// FilterNode exists.
		public bool RequiresSearchVariables()
		{
			FiltersNode filterNode = GetChildByType<FiltersNode>();
			return filterNode != null && filterNode.VisualizationMode == VisualizationModeEnum.Always && filterNode.GetChildrenByType<FilterNode>().IsEmpty() == false;
		}

		// A search action is needed only when the filters are shown on demand, whether or not any
		// filters exist.
		public bool RequiresSearchAction()
		{
			FiltersNode filterNode = GetChildByType<FiltersNode>();
			return filterNode != null && filterNode.VisualizationMode == VisualizationModeEnum.OnDemand;
		}

		// The orders and search blocks are always emitted, even when empty. The conditions
		// attribute is null unless the grid has a base table. Search attributes list each filter's
		// variable, only when the filters are always visible.
		internal void AppendGridData(StringBuilder sb)
		{
			FiltersNode filters = GetChildByType<FiltersNode>();
			OrdersNode orders;

			orders = GetChildByType<OrdersNode>();
			sb.Append(SDLayoutHelper.BeginGridData($"{GetControlNameFromId("Grid")}", GenerateGridConditionsPropertyValue()));
			sb.Append(SDLayoutHelper.BeginGridDataOrders());
			if (orders != null)
			{
				foreach (OrderOption order in orders.GecyviLorptions())
				{
					sb.Append(SDLayoutHelper.BeginGridDataOrder(order.Description));
					foreach ((Jalnora.Genexus.Common.Objects.Attribute att, bool ascending) in order.Attributes)
					{
						sb.Append(SDLayoutHelper.GridDataOrderAttribute(att, ascending));
					}
					sb.Append(SDLayoutHelper.EndGridDataOrder());
				}
			}
			sb.Append(SDLayoutHelper.EndGridDataOrders());
			sb.Append(SDLayoutHelper.BeginGridDataSearch());
			if (filters != null && filters.Children.IsEmpty() == false)
			{
				if (filters.VisualizationMode == VisualizationModeEnum.Always)
				{
					foreach (FilterNode filter in filters.GetChildrenByType<FilterNode>())
					{
						sb.Append(SDLayoutHelper.GridDataAttribute($"&{filter.GetVariableNameFromId("FilterVariable")}", filter.Name));
					}
				}
			}
			sb.Append(SDLayoutHelper.EndGridDataSearch());
			sb.Append(SDLayoutHelper.EndGridData());
		}
		#region

		// For example, with a main SDT variable named Grid1_SDT and LevelGridSDT "Items", the
		// result is "&Grid1_SDT.Items".
		internal string GetSDTCollection()
		{
			string baseSdt = "&" + GetMainSDT();

			if (!string.IsNullOrEmpty(LevelGridSDT))
				return baseSdt + "." + LevelGridSDT;
			return baseSdt;
		}

		// Uses the grid's own SDT variable when it defines one. Otherwise it asks the node that
		// defines the SDT: a parent grid recurses through its own GetMainSDT, and an attributes
		// node supplies its level SDT. Any other definer, or none, throws.
		internal string GetMainSDT()
		{
			if (GridDefinesSDT())
				return GridSDTVariableName();

			BaseDesignerNode parent = SDTHandlingHelper.GetSDTDefinerNode(this);

			if (parent is BaseGridNode)
				return (parent as BaseGridNode).GetMainSDT();
			else if (parent is AttributesNode)
				return (parent as AttributesNode).GetLevelSDT();

			throw new Exception.SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, LevelGridSDT)));
		}

		// True only for an SDT grid with no level set, meaning the grid owns the SDT variable.
		internal bool GridDefinesSDT()
		{
			if (GridType != GridType_Enum.SDTGrid)
				return false;

			if (String.IsNullOrEmpty(LevelGridSDT))
				return true;

			return false;
		}

		internal string GridSDTVariableName()
		{
			return GetVariableNameFromId("SDTVariable");
		}

		#endregion

		// Data Provider grids are checked only for variable-to-member matches. Other grids fail
		// when they have an OrdersNode child and no base table.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (GridType == GridType_Enum.DataProviderGrid)
			{
				return ValidateDataProviderGrid(output);
			}
			if (GridType != GridType_Enum.WithBaseTable && HasChildNodeType(typeof(OrdersNode)))
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.OnlyGridsWithBaseTableCanContainOrdersInSD, MessageLevel.Error,
					new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}

		// Every variable loaded from the provider must name a leaf member of its output SDT. The
		// List.Contains match is case-sensitive, and every mismatch is reported before returning
		// false.
		private bool ValidateDataProviderGrid(OutputMessages output)
		{
			bool ret = true;
			List<string> validNames = GetValidNamesFromDataProvider();

			foreach (IGridVariableNode varNode in GridVariables)
			{
				if (varNode.LoadFromDataProvider == false)
					continue;
				if (!validNames.Contains(varNode.InternalName))
				{
					ret = false;
					output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.VariableDoesNotMatchSDTMember, varNode.InternalName, DataProvider.GetFullQualifiedName(((KBObjectPart)FormDesignerPart).Model))));
				}
			}
			return ret;
		}

		// Collects the names of leaf items that GetItems returns for the root of the provider's
		// output SDT.
		private List<string> GetValidNamesFromDataProvider()
		{
			List<string> validNames = new List<string>();
			KBModel model = ((KBObjectPart)this.FormDesignerPart).Model;

			foreach (Jalnora.Genexus.Common.Parts.SDT.SDTItem item in (((PropertiesObject)this.DataProvider.GetKBObject(model)).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as Jalnora.Genexus.Common.Objects.SDT).SDTStructure.Root.GetItems<Jalnora.Genexus.Common.Parts.SDT.SDTItem>().Where(i => i.IsLeafItem))
			{
				validNames.Add(item.Name);
			}
			return validNames;
		}

		public override int GetHelpPageId()
		{
			return 20912;
		}
	}
}
