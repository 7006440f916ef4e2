/*
 * Generates everything a grid node contributes to a panel: its layout XML, the text of its Load
 * and default-action events, the variables it declares, and its validation. The `GridType` getter
 * drives most of this. It checks, in a fixed order, whether an SDT, a data provider, grid
 * attributes or attribute-loaded variables are present, and the result picks the Load generator,
 * the declared variables and the validation that run. Child nodes feed the output: `FiltersNode`
 * supplies conditions, search variables and a filter table, `AttributesNode` supplies the summary
 * layout, and `OrdersNode` supplies order options. Variable, control and event names are resolved
 * through the ids declared in the class attributes, so each id string passed to a
 * `Get...NameFromId` call must match one of those declarations.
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
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	//This class defines all variables that this node type generates in its layout using the VariableDefAttribute
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.local, "DP_SDT_ITEM_{InternalName}", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.local, "{InternalName}_SDT", true)]	
    [VariableDef("LoadCount", VariableVisibilityType_Enum.local, "LoadCount_{InternalName}", true)]
	[VariableDef("LoadRow", VariableVisibilityType_Enum.local , "LoadRow_{InternalName}", true)]
	[VariableDef("ItemSelected", VariableVisibilityType_Enum.local, "ItemSelected_{InternalName}", true)]

	//This class declares one or more Controls using the ControlDefAttribute
	[ControlDef("Grid", ControlType_Enum.IsGrid, ControlVisibilityType_Enum.Public, "{InternalName}", false)]
	[ControlDef("GridFilter", ControlType_Enum.IsGrid, ControlVisibilityType_Enum.Public, "GridFilter_{InternalName}", false)]
	[ControlDef("GridSummary", ControlType_Enum.IsGrid, ControlVisibilityType_Enum.Public, "GridSummary_{InternalName}", false)]

	//This class declares one or more Methods using the MethodDefAttribute.
	[MethodDef("Load", MethodType_Enum.IsComplementEvent, MethodVisibilityType_Enum.global, "{InternalName}.Load", false)]
	[MethodDef("SubLoadRowVars", MethodType_Enum.IsSub, MethodVisibilityType_Enum.private_, "'U_LoadRowVars{InternalName}'", false)]
	[MethodDef("DefaultAction", MethodType_Enum.IsComplementEvent, MethodVisibilityType_Enum.global, "'E_GridDefaultAction{InternalName}'", false)]
	[MethodDef("UserDefaultAction", MethodType_Enum.IsSub, MethodVisibilityType_Enum.private_, "'U_GridDefaultAction{InternalName}'", false)]
	
	public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
	{
		// Falls back to the base caption when `InternalName` is null or empty; otherwise the
		// internal name is the caption.
		public override string InternalCaption
		{
			get
			{
				return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
			}
		}
		
		#region IGetCommands Members
		// Iterator method: each enumeration of the result creates a new `CommandChangeGridLayout`
		// instance.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandChangeGridLayout();
        }
        #endregion

		#region Define Properties

		// Stored in the node property bag under the key "Page"; the attribute offers "<default>"
		// and "<unlimited>" as listed values.
		[NodePropertyDefinition(Values="{<default>;<unlimited>;*}")]
		[global::System.ComponentModel.DefaultValue("<default>")]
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
		
		// The `Data` text is split on ';' by `GetGridConditions` for inferred For each code, and
		// is appended unsplit by `GenerateGridConditionsPropertyValue` for base-table grids.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[global::System.ComponentModel.DefaultValue("")]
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

		// Split on ';' into where clauses only by the inferred For each generator;
		// `GenerateGridConditionsPropertyValue` does not include it.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[global::System.ComponentModel.DefaultValue("")]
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

		// Emitted as a "defined by" clause only in the inferred For each Load code, and only when
		// its `Data` is non-empty.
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

		// When set and `GridSDT` is not set, `GridType` becomes `DataProviderGrid`; setting it
		// also hides `BaseTrn` in the property grid.
		[NodePropertyDefinition]
		[global::System.ComponentModel.Category("Data Source")]
		[KBObjectReferenceSettings(typeof(DataProvider))]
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

		// Names the table after "For each" in inferred Load code; it is visible only while no data
		// provider is set and the grid has attributes.
		[NodePropertyDefinition]
		[global::System.ComponentModel.Category("Data Source")]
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
                SetPropertyValue("BaseTrn", value);
            }
		}
		
		// Takes precedence over every other data source: any non-null value makes `GridType`
		// return `SDTGrid`.
		[NodePropertyDefinition]
		[global::System.ComponentModel.Category("SDT")]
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

		// Null when `GridSDT` is unset or when the reference does not resolve to an SDT in the
		// current model.
		public SDT BasedOnSdtObject
		{
			get
			{
				return GridSDT?.GetKBObject(FormDesignerPart.Model) as SDT;
			}
		}

		// Member path inside the SDT. When empty, an SDT grid declares its own SDT variable; when
		// set, `GetSDTCollection` appends it, e.g. main variable "G_SDT" and level "Items" give
		// "&G_SDT.Items".
		[NodePropertyDefinition]
		[global::System.ComponentModel.Category("SDT")]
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

		// Top or Bottom decides where the generated Load code adds the summary item; it has an
		// effect only when an `AttributesNode` child exists.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[global::System.ComponentModel.Category("Grid Summary")]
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
		#endregion
		#region INodeIsVisibleProperty Members

		// Only "BaseTrn" and "SummaryLocation" are conditional; every other property name falls
		// through to visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "BaseTrn":
					if (DataProvider == null)
					{
						return !GridAttributes.IsEmpty(); //Show Base Transaction only if the grid contains attributes
					}
					//If DataProvider is set, Base Transaction is not visible as a property.
					return false;
				case "SummaryLocation":
					return GetChildByType<AttributesNode>() != null;	//Grid Summary is visible only if the grid contains attributes
				default:
					break;
			}
			return true;
		}
		#endregion
		#region ISDLayoutGenerator Members

		// A fixed-position filter with at least one child wraps the result in a two-row table
		// named by the GridFilter control: the filter layout goes in the first row and the grid in
		// the second. Any other filter setup returns the grid layout alone.
		public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			FiltersNode filterNode = GetChildByType<FiltersNode>();
			if (filterNode != null && filterNode.VisualizationMode == VisualizationModeEnum.FixedPosition && !filterNode.Children.IsEmpty<BaseDesignerNode>())
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridFilter")));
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
			return GetGridLayout(s, layoutRoot);
		}

		// Expects a `FiltersNode` child, because the ShowFilters control and event names are taken
		// from it; the image comes from the designer settings.
		internal string GetSearchButtonLayout(System.Xml.XmlNode layoutRoot, LayoutSize s)
		{
			//Pull the action bar image property from the configured settings
			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			FiltersNode filterNode = GetChildByType<FiltersNode>();
			return SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) +
				   SDLayoutHelper.Action(filterNode.GetControlNameFromId("ShowFilters"), filterNode.GetEventNameFromId("ShowFilters"), 0, 0, string.Empty, true, InvisibleModeEnum.CollapseSpace, true, settings.ShowFiltersActionImage, null, ImagePositionEnum.AboveText, null) +
				   SDLayoutHelper.EndActionBarItem();
		}

		// With an `AttributesNode` child, the content layout is parsed as XML and the attributes
		// layout is appended inside it, so the content must be well-formed XML containing a grid
		// element.
		private string GetGridLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			string gridLayout = GetGridContentLayout(s, layoutRoot);
			AttributesNode attributes = GetChildByType<AttributesNode>();
			if (attributes != null)
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.InnerXml = gridLayout;
				// "//grid" selects the first grid element in document order, however deeply it is
				// nested.
				var summaryNode = xmlDoc.SelectSingleNode("//grid");
				string summary = attributes.GetLayout(s, layoutRoot);
				// The summary markup goes after the existing children, so it ends up as the last
				// content of that grid element.
				summaryNode.InnerXml = summaryNode.InnerXml + summary;
				return xmlDoc.InnerXml;
			}
			return gridLayout;
		}
		#endregion
		#region IMethodsGenerator Members
		// The sub body is generated empty.
		[BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
		public string GenerateLoadRowVarsSubroutine()
		{
			return string.Empty;
		}
		// Dispatches on `GridType`, which is computed once for the switch; the method returns null
		// only if the value matches none of the listed cases.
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

		// Builds a loop over the data provider's `Udp` call. The emitted code counts rows in
		// `LoadCount`, initializes grid variables, runs the specific load code and the user
		// section, calls the `LoadRowVars` sub, and then loads the row. A summary item is added
		// before or after the rows depending on `SummaryLocation`.
		private string GenerateLoadMethodDataProviderGrid()
		{
			AttributesNode attributesNode = GetChildByType<AttributesNode>();
			SDForm sdForm = FormDesignerPart.RootElement as SDForm;
			DataProvider dataprovider = DataProvider.GetKBObject(FormDesignerPart.Model) as DataProvider;
			if (dataprovider == null)
			{
				// Reached when the `DataProvider` reference does not resolve to a data provider
				// object in the model.
				throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);
			}
			StringBuilder sb = new StringBuilder();
			// `LoadCount` is reset at the start of every Load, so it always counts from the first
			// item of the current call.
			sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));
			//A summary placed at the top is loaded only with the first page.
			if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Top )
			{
				// The top summary is loaded only when start is 0, and it increments `LoadCount`,
				// so it uses one paging slot. With start=0 and count=10, the summary takes slot 1
				// and data rows fill slots 2 to 10, so the first page shows 9 rows.
				sb.AppendLine(string.Format("If &{0} = 0", sdForm.GetVariableNameFromId("start"))); 
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount"))); 
				sb.AppendLine("EndIf");
			}
			// The loop variable uses the `DataProviderSdtItem` id; `GetVariables` declares it only
			// for data provider grids.
			sb.AppendLine(string.Format("For &{0} in {1}.Udp({2})", GetVariableNameFromId("DataProviderSdtItem"), dataprovider.Name, GenerateParameterOrdering(dataprovider)));
			sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
			// `LoadRow` is set to True for every row. Code emitted before the check (grid-variable
			// initialization, specific load code, the user section and the sub) may set it to
			// False to skip the row.
			sb.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("LoadRow"))); 
			// Grid variables are initialized before the specific and user code, so that code sees
			// the values for the current row.
			AppendInitializeInGridItemsCode(sb);
			AppendSpecificLoadCode(sb);
			// The "LoadRowVars" user section is emitted as an empty start/end pair for user code
			// to fill.
			UserMethodGeneratorHelper userSection = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userSection.GetUserSectionStart());
			sb.AppendLine(userSection.GetUserSectionEnd());
			sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("SubLoadRowVars")));			
			// Without paging parameters, the panel pages on its own: every row is read, and only
			// those inside the start/count window are loaded.
			if (!ParametersHelper.ContainsPagingParameters(dataprovider))
			{
				sb.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
				// With start=20 and count=10, rows whose `LoadCount` is 21 to 30 are loaded;
				// count=0 loads every row.
				sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("start"), sdForm.GetVariableNameFromId("count")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
				sb.AppendLine("Else");
				// A skipped row gives its count back, so it does not take a paging slot.
				sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}
			else
			{
				// When the data provider takes paging parameters, it returns only the requested
				// page, so every row it yields is loaded.
				sb.AppendLine("Load");
			}
			sb.AppendLine("EndFor");
			//A summary placed at the bottom is loaded after the last record.
			if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				// The bottom summary is loaded only when `LoadCount` stays below count. For
				// example, count=10 with 7 rows gives 7<10, so the summary is loaded.
				sb.AppendLine(string.Format("If &{0} < &{1}", GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("count")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
			}
			return sb.ToString();
		}

		// Each grid variable node supplies its own initialization text, given the grid type and
		// this grid node.
		private void AppendInitializeInGridItemsCode(StringBuilder sb)
		{
			// The `GridType` getter re-evaluates properties and children on every call, so it is
			// read once here instead of once per variable.
			GridType_Enum gridType = GridType; //Cache gridType
			foreach (IGridVariableNode varNode in GridVariables)
			{
				sb.Append(varNode.InitializeGridVariable(gridType, this));
			}
		}

		// Builds the comma-separated argument list for the first signature, in parameter order and
		// without "ReturnValue". Names compared in lower case map OrderBy, Count and Skip to the
		// form's OrderBy, count and start variables. Any other parameter is matched to the filter
		// whose `InternalName` equals the candidate name, and a missing match throws.
		private string GenerateParameterOrdering(DataProvider dataprovider)
		{
			SDForm sdForm = FormDesignerPart.RootElement as SDForm; 
			Signature signature = dataprovider.GetSignatures().FirstOrDefault();
			if (signature != null)
			{
				// One slot per parameter minus one, leaving out the ReturnValue parameter.
				string[] parameterOrdering = new string[signature.ParametersCount - 1];
				int position = 0;
				foreach (Parameter p in signature.Parameters.Where(p => p.Name != "ReturnValue"))
				{
					// A parameter whose `Object` is null is skipped without taking a slot, because
					// `position` is not advanced.
					if (p.Object != null)
					{
						string variableName = p.Name.ToLowerInvariant();
						if (variableName == "orderby")
						{
							parameterOrdering[position] = "&" + sdForm.GetVariableNameFromId("OrderBy");
						}
						else if (variableName == "count")
						{
							parameterOrdering[position] = "&" + sdForm.GetVariableNameFromId("count");
						}
						else if (variableName == "skip")
						{
							parameterOrdering[position] = "&" + sdForm.GetVariableNameFromId("start");
						}
						else
						{
							// With no `FiltersNode` child, the slot is left null, and
							// `string.Join` writes a null element as an empty string.
							FiltersNode filters = GetChildByType<FiltersNode>();
							if (filters != null)
							{
								bool parameterFound = false;
								string candidateName = ParametersHelper.CandidateParameterName(p);
								foreach (FilterNode filter in filters.GetChildrenByType<FilterNode>())
								{
									//Filter variable names are based on InternalName and not name, since name can be repeatead, and variable name must be different from every other object in the model.
									if (filter.InternalName == candidateName)
									{
										parameterOrdering[position] = "&" + filter.GetVariableNameForLoadEvent();
										parameterFound = true;
										break;
									}
								}
								if (!parameterFound)
								{
									// The system will not be able to compile the generated code, so we throw the error right away
									throw new SDPanelDesignerException(string.Format(Messages.ParameterValueNotFoundForParameter, p.Name));
								}
							}
						}
						position++;
					}
				}
				// For example, parameters OrderBy, Skip and Count give "&<OrderBy var>,&<start
				// var>,&<count var>".
				return string.Join(",", parameterOrdering);
			}
			// A data provider without a signature gets an empty argument list.
			return string.Empty;
		}

		// SDT grids get no loop or paging code, only the specific load code, the empty user
		// section and the sub call.
		private string GenerateLoadMethodSDTGrid()
		{
			StringBuilder sb = new StringBuilder();
			AppendSpecificLoadCode(sb);
			UserMethodGeneratorHelper userSection = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userSection.GetUserSectionStart());
			sb.AppendLine(userSection.GetUserSectionEnd());
			sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("SubLoadRowVars")));
			return sb.ToString();
		}


		// No loading code is generated: the block only lists the available paging and search
		// variables in a comment, followed by the empty user section and the sub call.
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

			UserMethodGeneratorHelper userSection = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userSection.GetUserSectionStart());
			sb.AppendLine(userSection.GetUserSectionEnd());
			sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("SubLoadRowVars")));
			return sb.ToString();
		}

		// Lazily yields filter conditions first, then the `Conditions` entries, then the
		// `AdvancedConditions` entries. Both property texts are split on ';' and whitespace-only
		// pieces are dropped, so "A > 1;;B = 2;" yields "A > 1" and "B = 2"; the pieces are not
		// trimmed.
		private IEnumerable<string> GetGridConditions()
		{
			FiltersNode filtersNode = GetChildByType<FiltersNode>();
			if (filtersNode != null && !filtersNode.Children.IsEmpty<BaseDesignerNode>())
			{
				foreach (string condition in filtersNode.GetChildrenByType<FilterNode>().Select(filter => filter.Condition.Data).Where(c => !string.IsNullOrWhiteSpace(c)))
					yield return condition;
			}
			if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data))
			{
				foreach (string condition in Conditions.Data.Split(';').Where(c => !string.IsNullOrWhiteSpace(c)))
					yield return condition;
			}
			if (AdvancedConditions != null && !string.IsNullOrEmpty(AdvancedConditions.StrCode))
			{
				string[] conditions = AdvancedConditions.StrCode.Split(';');
				foreach (string condition in conditions.Where(c => !string.IsNullOrWhiteSpace(c)))
					yield return condition;
			}
		}

		// Emits a For each loop that has the same counting and `LoadRow` handling as the data
		// provider loop. Unlike that loop, it adds where clauses, an optional "defined by" clause,
		// and an Exit once the row count passes the end of the page.
		private string GenerateLoadMethodInferredForeach()
		{
			SDForm sdForm = FormDesignerPart.RootElement as SDForm;
			AttributesNode attributesNode = GetChildByType<AttributesNode>();
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));

			//A summary placed at the top is loaded only with the first page.
			if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Top)
			{
                sb.AppendLine(string.Format("If &{0} = 0", sdForm.GetVariableNameFromId("start")));
                sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}
			// Without a base transaction the loop header is a bare "For each" with no table name.
			if (BaseTrn != null)
			{
				sb.AppendLine(string.Format("\r\nFor each {0}", BaseTrn.GetFullQualifiedName(FormDesignerPart.Model)));
			}
			else
			{
				sb.AppendLine("\r\nFor each");
			}
			// Each condition from `GetGridConditions` becomes its own where line, in the order it
			// was yielded.
			foreach (string condition in GetGridConditions())
				sb.AppendLine(string.Format("where {0}", condition));
			if (DefinedBy != null && !string.IsNullOrEmpty(DefinedBy.Data))
			{
				sb.AppendFormat("\r\n\t\tdefined by {0}\r\n", DefinedBy.Data);
			}
			sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
			sb.AppendFormat("&{0} = True\r\n", GetVariableNameFromId("LoadRow"));
			AppendInitializeInGridItemsCode(sb);
			AppendSpecificLoadCode(sb);
			UserMethodGeneratorHelper userSection = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userSection.GetUserSectionStart());
			sb.AppendLine(userSection.GetUserSectionEnd());
			sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("SubLoadRowVars")));
			sb.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
			sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("start"), sdForm.GetVariableNameFromId("count")));
			sb.AppendLine("Load");
			sb.AppendLine("Else");
			// Rows outside the window that come before it are just not loaded. With start=20 and
			// count=10, the row that reaches `LoadCount` 31 triggers Exit, so no further rows are
			// read.
			sb.AppendLine(string.Format("If  &{0} > &{1} + &{2}", GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("start"), sdForm.GetVariableNameFromId("count")));
			sb.AppendLine("Exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			sb.AppendLine("Else");
			// As in the data provider loop, a skipped row returns its slot.
			sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			//A summary placed at the bottom is loaded after the last record.
			if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				// The bottom summary is loaded when `LoadCount` stays below count plus start. For
				// example, start=20 and count=10 with 25 rows in total gives 25<30, so the summary
				// closes the last page.
				sb.AppendLine(string.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("count"), sdForm.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", GetControlNameFromId("Grid"), GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
			}
			return sb.ToString();
		}

		// Base-table grids get only the specific load code, the empty user section and the sub
		// call, with no loop or paging code.
		private string GenerateLoadMethodWithBaseTable()
		{
			StringBuilder sb = new StringBuilder();
			AppendSpecificLoadCode(sb);
			UserMethodGeneratorHelper userSection = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userSection.GetUserSectionStart());
			sb.AppendLine(userSection.GetUserSectionEnd());
			sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("SubLoadRowVars")));
			return sb.ToString();
		}

		#endregion
		#region IMethodGenerator members (Default Action)

		// Always true here, so `GenerateDefaultActionMethod` never takes its null branch in this
		// class.
		public bool ShouldGenerateDefaultAction()
		{
			return true;
		}


		[BaseDesignerNodeMethodImplementer("UserDefaultAction")]
		public string GenerateDefaultActionUserMethod()
		{
			return string.Empty;
		}
		
		// Emits an empty "DefaultAction" user section, then a Do of the `UserDefaultAction` sub,
		// whose generated body is empty.
		[BaseDesignerNodeMethodImplementer("DefaultAction")]
		public string GenerateDefaultActionMethod()
		{
			if (ShouldGenerateDefaultAction())
			{
				StringBuilder sb = new StringBuilder();
				UserMethodGeneratorHelper userSection = new UserMethodGeneratorHelper("DefaultAction");
				sb.AppendLine(userSection.GetUserSectionStart());
				sb.AppendLine(userSection.GetUserSectionEnd());
				sb.AppendLine(string.Format("Do {0}", GetEventNameFromId("UserDefaultAction")));
				return sb.ToString();
			}
			return null;
		}

		// No method declared by this class gets generated parameters.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}
		
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		#endregion
		#region Grid Properties

		// Checks sources in priority order: SDT, data provider, grid attributes, variables loaded
		// from attributes, then none. For example, a grid with both `GridSDT` and `DataProvider`
		// set is an SDT grid, and one with both attributes and variables is a base-table grid.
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
					return GridType_Enum.WithBaseTable;
				}
				// The inferred type needs at least one grid variable whose BasedOn type is `Type`
				// and that is flagged `LoadFromAttribute`.
				if (!GridVariables.IsEmpty() && GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.Type && varNode.LoadFromAttribute))
				{
					return GridType_Enum.WithoutBaseTableForEachInfered;
				}
				return GridType_Enum.WithoutBaseTable;
			}
		}

 		//This is used as a ValueResolver
		public string GenerateGridConditionsPropertyValue()
		{
			// Only base-table grids produce text; every other type returns null. Each non-empty
			// filter condition is written on its own line ending in ';', followed by the raw
			// `Conditions` data; `AdvancedConditions` is not included.
			if (GridType == GridType_Enum.WithBaseTable)
			{
				StringBuilder sb = new StringBuilder();
				FiltersNode filtersNode = GetChildByType<FiltersNode>();
				if (filtersNode != null)
				{
					if (filtersNode.GetChildrenByType<FilterNode>().Count() > 0)
					{
						foreach (var filter in filtersNode.GetChildrenByType<FilterNode>())
						{
							if (!string.IsNullOrEmpty(filter.Condition.Data))
							{
								sb.AppendLine(filter.Condition.Data + ";");
							}
						}
					}
				}
				if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data))
				{
					sb.AppendLine(Conditions.Data);
				}
				return sb.ToString();
			}
			return null;
		}

		#endregion
		#region IVariablesGenerator Members

		// Lazily yields the grid's variables, each paired with an id declared in the class
		// attributes, so the id strings must match those declarations.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			//This class defines its variables in the attributes at the beginning of the class
			Variable variable;
			GridType_Enum gridType = GridType;
			if (gridType == GridType_Enum.DataProviderGrid)
			{
				KBModel model = FormDesignerPart.Model;
                // The item type comes from the data provider's OutputSDT. If `OutputCollection` is
                // true, the variable is defined on the SDT itself; otherwise it is defined on the
                // collection item of the SDT root.
                SDT dpSDT = ((DataProvider)DataProvider.GetKBObject(model)).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
				bool outputCollection = ((DataProvider)DataProvider.GetKBObject(model)).GetPropertyValue<bool>("OutputCollection");
				variable = new Variable(varsPart);
				if (outputCollection)
				{
					VariableDefinitionHelper.DefineVariableOnSDT(variable, dpSDT);
				}
				else
				{
					VariableDefinitionHelper.DefineVariableOnSDTLevel(variable, dpSDT, dpSDT.SDTStructure.Root.CollectionItemName);
				}
				yield return new FormVariable(variable, "DataProviderSdtItem");
			}
			// LoadCount and LoadRow are declared only for base-table, inferred For each and data provider grids.
			if (gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.INTEGER;
				yield return new FormVariable(variable, "LoadCount");
				variable = new Variable(varsPart);
				variable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(variable, "LoadRow");
			}
			// Only an SDT grid without a level declares its own SDT variable; level grids reach an
			// SDT declared elsewhere through `GetMainSDT`.
			if (GridDefinesSDT())
			{
				variable = new Variable(varsPart);
				SDT sdt = GridSDT.GetKBObject(FormDesignerPart.Model) as SDT;
				VariableDefinitionHelper.DefineVariableOnSDT(variable, sdt);
				yield return new FormVariable(variable, "SDTVariable");
			}
			// The selection flag is declared only when the layout contains the selection variable.
			if (ContainsSelectionVariableInLayout())
			{
				variable = new Variable(varsPart);
				variable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(variable, "ItemSelected");
			}
		}

		#endregion
		#region Grid Utility Methods

		//Indicates whether the grid requires its variables to do its paging.
		public bool RequiresPagingVariables()
		{
			// Inferred For each grids and SDT grids are excluded.
			GridType_Enum gridType = GridType; //Cache gridType
			return gridType == GridType_Enum.WithoutBaseTable
				|| gridType == GridType_Enum.WithBaseTable
				|| gridType == GridType_Enum.DataProviderGrid;
		}

		// Needs an on-demand filter with at least one `FilterNode` child, while
		// `RequiresSearchAction` needs only the on-demand mode.
		public bool RequiresSearchVariables()
        {
			FiltersNode filter = GetChildByType<FiltersNode>();
			return (filter != null 
				&& filter.VisualizationMode == VisualizationModeEnum.OnDemand
				&& !filter.GetChildrenByType<FilterNode>().IsEmpty());
        }

		public bool RequiresSearchAction()
        {
			FiltersNode filter = GetChildByType<FiltersNode>();
			return filter != null && filter.VisualizationMode == VisualizationModeEnum.OnDemand;
		}
		
		// Writes the grid data block. Conditions come from `GenerateGridConditionsPropertyValue`,
		// which is null unless the grid has a base table. The orders and search sections are
		// always present, even when empty. Search entries are written only for on-demand filters,
		// one filter variable per `FilterNode`.
		internal void AppendGridData(StringBuilder sb)
		{
			FiltersNode filters = GetChildByType<FiltersNode>();
			OrdersNode orders = GetChildByType<OrdersNode>();
			sb.Append(SDLayoutHelper.BeginGridData(GetControlNameFromId("Grid"), GenerateGridConditionsPropertyValue()));
			sb.Append(SDLayoutHelper.BeginGridDataOrders());
			if (orders != null)
			{
				// Each order option writes its description, then each attribute with its ascending
				// flag, in the option's order.
				foreach (OrderOption option in orders.GecyviLorptions())
				{
					sb.Append(SDLayoutHelper.BeginGridDataOrder(option.Description));
					foreach (var (att, ascending) in option.Attributes)
					{
						sb.Append(SDLayoutHelper.GridDataOrderAttribute(att, ascending));
					}
					sb.Append(SDLayoutHelper.EndGridDataOrder());
				}
			}
			sb.Append(SDLayoutHelper.EndGridDataOrders());
			sb.Append(SDLayoutHelper.BeginGridDataSearch());
			if (filters != null && !filters.Children.IsEmpty<BaseDesignerNode>() && filters.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				foreach (var filter in filters.GetChildrenByType<FilterNode>())
				{
					sb.Append(SDLayoutHelper.GridDataAttribute($"&{filter.GetVariableNameFromId("FilterVariable")}", filter.Name));
				}
            }
			sb.Append(SDLayoutHelper.EndGridDataSearch());

			sb.Append(SDLayoutHelper.EndGridData());
		}

		// Starts from the main SDT variable and adds the level as a member path when
		// `LevelGridSDT` is set.
		internal string GetSDTCollection()
		{
			string collection = $"&{GetMainSDT()}";
			if (!string.IsNullOrEmpty(LevelGridSDT))
			{
				return collection + "." + LevelGridSDT;
			}
			return collection;
		}

        // Climbs the SDT definers: a grid that defines its own SDT returns its variable, and
        // otherwise the search moves to the definer node. A definer that is a grid recurses, an
        // `AttributesNode` returns its level SDT, and any other definer throws.
        internal string GetMainSDT()
		{
			if (GridDefinesSDT())
			{
				return GridSDTVariableName();
			}
			//It can be a Level SDT structure with the CollectionItem as root node
			var sdtDefiner = SDTHandlingHelper.GetSDTDefinerNode(this);
			if (sdtDefiner is BaseGridNode)
			{
				return (sdtDefiner as BaseGridNode).GetMainSDT();
			}
			if (sdtDefiner is AttributesNode)
			{
				return (sdtDefiner as AttributesNode).GetLevelSDT();
			}
			throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, LevelGridSDT)));
		}

        // True only for `SDTGrid` with an empty `LevelGridSDT`; any level means the SDT variable
        // belongs to another node.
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

		#endregion

		#region Validation

		// Data provider grids are checked only for variable-to-member matching. Any other grid
		// that is not a base-table grid fails when it has an `OrdersNode` child.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (GridType == GridType_Enum.DataProviderGrid)
			{
				return ValidateDataProviderGrid(output);
			}
            if (GridType != GridType_Enum.WithBaseTable && this.HasChildNodeType(typeof(OrdersNode)))
			{
				output.Add(new OutputError(Messages.OnlyGridsWithBaseTableCanContainOrdersInSD, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}

		// Reports every mismatching variable rather than stopping at the first. Only variables
		// flagged `LoadFromDataProvider` are checked.
		private bool ValidateDataProviderGrid(OutputMessages output)
		{
			bool valid = true;
			List<string> validNames = GetValidNamesFromDataProvider();
			foreach (IGridVariableNode gridVariable in GridVariables)
			{
				if (gridVariable.LoadFromDataProvider && !validNames.Contains(gridVariable.InternalName))
				{
					valid = false;
					output.Add(new OutputError(string.Format(Messages.VariableDoesNotMatchSDTMember, gridVariable.InternalName, DataProvider.GetFullQualifiedName(FormDesignerPart.Model))));
				}
			}
			return valid;
		}

		// Collects the names of the leaf items returned by the root of the data provider's output
		// SDT; `List.Contains` then compares them to variable names case-sensitively.
		private List<string> GetValidNamesFromDataProvider()
		{
			List<string> validNames = new List<string>();
			KBModel model = FormDesignerPart.Model;
			foreach (SDTItem item in (((DataProvider)DataProvider.GetKBObject(model))
							.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT).SDTStructure.Root.GetItems<SDTItem>().Where(i => i.IsLeafItem))
			{
				validNames.Add(item.Name);
			}
			return validNames;
		}

		#endregion

		#region Help Integration

		public override int GetHelpPageId()
		{
			return 20912;
		}

		#endregion
	}
}
