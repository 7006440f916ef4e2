/*
 * Generates the pieces a grid node contributes to a panel: the Load and helper event code, the
 * variables to declare, the layout XML and the validation messages. The GridType getter drives
 * nearly everything. The Load variant, the PrepareDataProvider body, the dynamic and form
 * variables, the paging requirement and the validation all branch on it, so its priority order
 * affects every one of them. Generated code names controls, events and variables through string
 * ids that the attributes on the class declare. Subclasses supply the variable, attribute and SDT
 * children, the per-row load code, the grid content layout and the selection-variable check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using static Jalnora.SELDAZO.Common.Helpers.Parameters;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.PropertyDefinitions;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using ParametersHelper = Jalnora.SELDAZO.ObjectDesigner.ParametersHelper;
using ConditionsHelper = Jalnora.SELDAZO.Common.Helpers.ConditionsHelper;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Messages = LanviRa.Resources.Messages;
using ConditionType = Jalnora.SELDAZO.Common.Types.ConditionType;
using MethodType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum;
using Strings = LanviRa.Utils.Helpers.Strings;
using BasedOnType = Jalnora.SELDAZO.Common.Types.BasedOnType;
using Variable = Artech.Genexus.Common.Variable;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// Each attribute declares a variable, control or event by id, visibility and a name pattern
	// containing {InternalName}. That gives each grid on a panel its own names. The ids must stay
	// equal to the constants in the nested id classes below, because code generation looks names
	// up with GetVariableNameFromId, GetControlNameFromId and GetEventNameFromId using those
	// constants.
	[VariableDef("LoadCount", VariableVisibilityType_Enum.Protected, "LoadCount_{InternalName}", true)]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Protected, "DP_SDT_ITEM_{InternalName}", true)]
	[VariableDef("LoadRow", VariableVisibilityType_Enum.Protected, "LoadRow_{InternalName}", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Protected, "{InternalName}_SDT", true)]
	[VariableDef("ItemSelected", VariableVisibilityType_Enum.Protected, "ItemSelected_{InternalName}", true)]
	[ControlDef("GridSummary", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "GridSummary_{InternalName}")]
	[ControlDef("GridFilter", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "GridFilter_{InternalName}")]
	[ControlDef("Grid", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "{InternalName}")]
	[MethodDef("PrepareDataProvider", MethodType_Enum.EventWithUserSection, MethodVisibilityType_Enum.Protected, "'U_PrepareDataProvider({InternalName})'", true)]
	[MethodDef("DefaultAction", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_GridDefaultAction{InternalName}'")]
	[MethodDef("SubLoadRowVars", MethodType_Enum.EventWithUserSection, MethodVisibilityType_Enum.Protected, "'U_LoadRowVars{InternalName}'")]
	[MethodDef("UserDefaultAction", MethodType_Enum.EventWithUserSection, MethodVisibilityType_Enum.Protected, "'U_GridDefaultAction{InternalName}'")]
	[MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.Load")]
	public abstract class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty
	{
		// Same text as the ScrollHeight property's DefaultValue.
		public const string ScrollHeight100Percent = "100%";
		// Event ids; each must equal the first argument of one MethodDef attribute on the class.
		internal static class EventsId
		{
			public const string DefaultAction = "DefaultAction";
			public const string UserDefaultAction = "UserDefaultAction";
			public const string Load = "Load";
			public const string SubLoadRowVars = "SubLoadRowVars";
			public const string PrepareDataProvider = "PrepareDataProvider";
		}
		// Control ids. GridFilterSection maps to the GridFilter control, which names the table
		// that GetLayout wraps around filters and grid.
		internal static class ControlsId
		{
			public const string GridFilterSection = "GridFilter";
			public const string GridSummary = "GridSummary";
			public const string Grid = "Grid";
		}

		// Variable ids, matching the VariableDef attributes; GetVariables yields FormVariables
		// tagged with these ids.
		internal static class VariablesId
		{
			public const string LoadCount = "LoadCount";
			public const string DataProviderSdtItem = "DataProviderSdtItem";
			public const string LoadRow = "LoadRow";
			public const string SDTVariable = "SDTVariable";
			public const string ItemSelected = "ItemSelected";
		}
		// Names of the user-editable sections that UserMethodGeneratorHelper opens in generated
		// code. LoadRowVars appears in every Load variant.
		internal static class UserCodeSectionId
		{
			public const string DefaultAction = "DefaultAction";
			public const string LoadRowVars = "LoadRowVars";
		}

		// Where the summary item is loaded relative to the data rows. It is read only when the
		// grid has an AttributesNode child.
		public enum SummaryLocation_Enum
		{
			Top = 0,
			Bottom = 1,
		}

		// Variable children. Their BasedOn and LoadFromAttribute values choose between the two
		// no-base-table grid types, and each one emits its own row initialization in the counted
		// Load variants.
		internal abstract IEnumerable<IGridVariableNode> GridVariables { get; }

		// Attribute children; any one of them makes the grid a base table grid unless GridSDT or
		// DataProvider is set.
		internal abstract IEnumerable<IGridAttributeNode> GridAttributes { get; }

		internal abstract IEnumerable<IGridSDTVariableNode> GridSDTVariables { get; }

		public BaseGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}

		// Appends the subclass's per-row load code. In the data provider and inferred variants it
		// runs inside the loop, after the grid variables are initialized and before the
		// LoadRowVars user section.
		internal abstract void AppendSpecificLoadCode(StringBuilder sb);



		// Shows the internal name once one is set and falls back to the base caption for a node
		// that has none yet.
		public override string InternalCaption
		{
			get
			{
				if (!string.IsNullOrEmpty(InternalName))
					return InternalName;
				return base.InternalCaption;
			}
		}

		#region Properties

		#region Data source
		// Stored as text so the <default> and <unlimited> markers from the value list can share
		// the property with other entries.
		[DefaultValue("<default>")]
		[NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
		public string Page
		{
			get { return this.GetPropertyValue<string>("Page"); }
			set { this.SetPropertyValue("Page", value); }
		}

		// User conditions. GetGridConditions splits them into where lines for the inferred For
		// each, and GenerateGridConditionsPropertyValue copies them as written for base table
		// grids.
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition()]
		public ConditionType Conditions
		{
			get { return this.GetPropertyValue<ConditionType>("Conditions"); }
			set { this.SetPropertyValue("Conditions", value); }
		}

		// Extra conditions held as code. In this class only the inferred For each reads them,
		// through GetGridConditions; the base table conditions value leaves them out.
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue("")]
		[NodePropertyDefinition()]
		public Jalnora.SELDAZO.Common.Code AdvancedConditions
		{
			get { return this.GetPropertyValue<Jalnora.SELDAZO.Common.Code>("AdvancedConditions"); }
			set { this.SetPropertyValue("AdvancedConditions", value); }
		}

		// Written as the defined by clause of the inferred For each when its text is not empty.
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition()]
		public ParseAttributesList DefinedBy
		{
			get { return this.GetPropertyValue<ParseAttributesList>("DefinedBy"); }
			set { this.SetPropertyValue("DefinedBy", value); }
		}
		// Defaults to the ScrollHeight100Percent value.
		[DefaultValue("100%")]
		[NodePropertyDefinition()]
		public string ScrollHeight
		{
			get { return this.GetPropertyValue<string>("ScrollHeight"); }
			set { this.SetPropertyValue("ScrollHeight", value); }
		}

		#endregion

		#region Data source

		// Makes the grid a data provider grid unless GridSDT is also set. Load then loops over the
		// provider's Udp call, and its non-predefined parameters become dynamic variables.
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[Category("Data Source")]
		[NodePropertyDefinition()]
		public KBObjectReference DataProvider
		{
			get { return this.GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { this.SetPropertyValue("DataProvider", value); }
		}

		// Named after For each in the inferred Load; when null the For each is written with no
		// transaction. IsVisibleProperty hides it for data provider grids.
		[KBObjectReferenceSettings(typeof(Transaction))]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		[Category("Data Source")]
		[NodePropertyDefinition()]
		public KBObjectReference BaseTrn
		{
			get
			{
				return this.GetPropertyValue<KBObjectReference>("BaseTrn");
			}
			set
			{
				this.SetPropertyValue("BaseTrn", value);
			}
		}
		#endregion

		#region SDT

		// Any non-null value makes the grid an SDT grid, ahead of every other grid type, including
		// a grid that also has a data provider.
		[Category("SDT")]
		[KBObjectReferenceSettings(typeof(SDT))]
		[NodePropertyDefinition()]
		public KBObjectReference GridSDT
		{
			get { return this.GetPropertyValue<KBObjectReference>("GridSDT"); }
			set { this.SetPropertyValue("GridSDT", value); }
		}

		// Resolves GridSDT in the current model. It is null when no SDT is set or the reference
		// does not resolve to an SDT; GetMainSDT only uses it to build its error text.
		public SDT BasedOnSdtObject
		{
			get
			{
				if (this.GridSDT == null)
					return null;
				else
					return this.GridSDT.GetKBObject(FormDesignerPart.Model) as SDT;
			}

		}

		// Member path below the main SDT variable. Empty means the grid owns its SDT variable (see
		// GridDefinesSDT); otherwise GetSDTCollection appends it after the main variable.
		[Category("SDT")]
		[NodePropertyDefinition()]
		public string LevelGridSDT
		{
			get { return this.GetPropertyValue<string>("LevelGridSDT"); }
			set { this.SetPropertyValue("LevelGridSDT", value); }
		}

		#endregion

		#region Grid Summary

		// Visible only when there is an AttributesNode child. Top loads the summary before the
		// rows on the first page, and Bottom loads it after the rows when the page looks like the
		// last one.
		[Category("Grid Summary")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition()]
		public SummaryLocation_Enum SummaryLocation
		{
			get { return this.GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }
			set
			{
				this.SetPropertyValue("SummaryLocation", value);
			}
		}

		#endregion

		#region Refresh timeout
		// Passed to BeginGridData in AppendGridData together with the grid name and conditions.
		[Category("Refresh timeout")]
		[NodePropertyDefinition()]
		public int Lapse
		{
			get { return this.GetPropertyValue<int>("Lapse"); }
			set { this.SetPropertyValue("Lapse", value); }
		}
		// Unlike the properties above, this and the empty-grid properties are read and written
		// through shared property definition instances over the node's Attributes, not through the
		// named property bag.
		[NodePropertyDefinition(Definition = typeof(GridPullToRefreshProperty))]
		public bool PullToRefresh
		{
			get { return GridPullToRefreshProperty.Instance.GetValue(Attributes); }
			set { GridPullToRefreshProperty.Instance.SetValue(Attributes, value); }
		}
		#endregion
		#region Empty Grid
		[NodePropertyDefinition(Definition = typeof(GridEmptyGridBackground))]
		public KBObjectReference EmptyGridBackground
		{
			get { return GridEmptyGridBackground.Instance.GetValue(Attributes); }
			set { GridEmptyGridBackground.Instance.SetValue(Attributes, value); }
		}
		[NodePropertyDefinition(Definition = typeof(GridEmptyGridBackgroundClass))]
		public ClassType EmptyGridBackgroundClass
		{
			get { return GridEmptyGridBackgroundClass.Instance.GetValue(Attributes); }
			set { GridEmptyGridBackgroundClass.Instance.SetValue(Attributes, value); }
		}
		[NodePropertyDefinition(Definition = typeof(GridEmptyGridText))]
		public string EmptyGridText
		{
			get { return GridEmptyGridText.Instance.GetValue(Attributes); }
			set { GridEmptyGridText.Instance.SetValue(Attributes, value); }
		}
		[NodePropertyDefinition(Definition = typeof(GridEmptyGridTextClass))]
		public ClassType EmptyGridTextClass
		{
			get { return GridEmptyGridTextClass.Instance.GetValue(Attributes); }
			set { GridEmptyGridTextClass.Instance.SetValue(Attributes, value); }
		}
		#endregion
		#endregion

		// Hides properties that the current configuration ignores; any property name not listed
		// here stays visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "BaseTrn":
					// BaseTrn is shown only for grids with no data provider, since a data provider
					// grid never reads BaseTrn: for grids with attributes, and for the inferred For
					// each grid, whose Load is a For each on BaseTrn.
					return DataProvider == null ? !GridAttributes.IsEmpty() || GridType == GridType_Enum.WithoutBaseTableForEachInfered : false;
				// The summary location matters only when an AttributesNode exists to render the
				// summary.
				case "SummaryLocation":
					return GetChildByType<AttributesNode>() != null;
				default:
					return true;
			}
		}

		#region Layout

		// When a FiltersNode has children and a fixed position, the filters and the grid are
		// wrapped in a two-row table named after the GridFilter control, filters above grid. In
		// any other case, including on-demand filters, only the grid layout is returned, so the
		// filters add nothing here.
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			FiltersNode filtersNode = GetChildByType<FiltersNode>();
			if (filtersNode != null && !filtersNode.Children.IsEmpty() && filtersNode.VisualizationMode == VisualizationModeEnum.FixedPosition)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId(BaseGridNode.ControlsId.GridFilterSection), null, null));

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
			else
			{
				return GetGridLayout(s, layoutRoot);
			}
		}
		// Builds a high-priority action bar item that fires the FiltersNode's ShowFilters event,
		// using the image from the designer settings. It reads the FiltersNode without a null
		// check, so callers need that child to exist.
		internal string GetSearchButtonLayout()
		{
			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

			FiltersNode filtersNode = GetChildByType<FiltersNode>();
			return SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) +
				   SDLayoutHelper.Action(filtersNode.GetControlNameFromId("ShowFilters"), filtersNode.GetEventNameFromId("ShowFilters"), 0, 0, string.Empty, true, InvisibleModeEnum.CollapseSpace, true, settings.ShowFiltersActionImage, null, ImagePositionEnum.AboveText, null) +
				   SDLayoutHelper.EndActionBarItem();
		}

		// Takes the subclass's grid XML, finds the first grid element anywhere in it and appends
		// the AttributesNode layout as its last children, then returns the whole document
		// serialized again.
		private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
		{
			string gridLayout = GetGridContentLayout(s, layoutRoot);
			AttributesNode attributes = GetChildByType<AttributesNode>();
			if (attributes == null) //if no attributes, no search footer neither...
				return gridLayout;

			// The content layout must be one well-formed fragment with a single root, or setting
			// InnerXml throws.
			XmlDocument doc = new XmlDocument { InnerXml = gridLayout };
			XmlNode gridLayoutRoot = doc.SelectSingleNode("//grid");
			string searchFooterLayout = attributes.GetLayout(s, layoutRoot);
			// Appending to InnerXml parses the existing children together with the footer, so the
			// footer layout must also be well-formed XML.
			gridLayoutRoot.InnerXml += searchFooterLayout;

			return doc.InnerXml;
		}

		protected abstract string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot);

		#endregion

		#region Code generation

		// Returns an empty body, so the SubLoadRowVars event holds only the user section that its
		// EventWithUserSection type provides.
		[BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
		public string GenerateLoadRowVarsSubroutine()
		{
			return string.Empty;
		}

		// Picks the Load body by GridType and returns null for any value not listed.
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
		// Only data provider grids get this subroutine. Its body is two comment lines naming the
		// Grid control and listing each non-predefined provider parameter variable with a leading
		// &, separated by commas, for the user to assign.
		[BaseDesignerNodeMethodImplementer("PrepareDataProvider")]
		public string GeneratePrepareDataProviderMethod()
		{
			if (GridType != GridType_Enum.DataProviderGrid)
				return null;

			StringBuilder sb = new StringBuilder();
			sb.AppendLine("// Use this subroutine to map data provider filters with grid " + GetControlNameFromId(BaseGridNode.ControlsId.Grid) + " filters");
			sb.AppendLine("// Variables to map are: " + string.Join(", ", DataProviders.NotPredefinedParameters(DataProvider.GetKBObject(Model) as DataProvider)
				.Select(parameter => '&' + GetVariableNameFromId(DataProviders.GetInternalId(parameter)))));
			return sb.ToString();
		}

		// Generates a data provider Load in this order: reset the counter, optionally load the top
		// summary, copy filter values into the parameter variables, run PrepareDataProvider, loop
		// over the items from Udp loading each kept row, then optionally load the bottom summary.
		// Mapping and PrepareDataProvider must precede the loop because the call arguments are
		// those parameter variables.
		private string GenerateLoadMethodDataProviderGrid()
		{
			AttributesNode attributesNode = GetChildByType<AttributesNode>();
			SDForm form = FormDesignerPart.RootElement as SDForm;
			DataProvider dataprovider = DataProvider.GetKBObject(FormDesignerPart.Model) as DataProvider;
			// Throws instead of returning null, so a grid whose provider no longer resolves stops
			// generation with a message.
			if (dataprovider == null)
				throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);
			StringBuilder loadMethod = new StringBuilder();
			// Reset at the start of every Load, so counting restarts for each page request.
			loadMethod.AppendLine($"&{GetVariableNameFromId(VariablesId.LoadCount)} = 0");
			// With the summary at the top it is emitted only on the first page (start = 0), and its
			// slot is counted as one loaded item on every page, so the paging window of each page
			// is shifted alike and no row falls between two pages.
			if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Top)
			{
				loadMethod.AppendLine($"If &{form.GetVariableNameFromId("start")} = 0");
				loadMethod.AppendLine(GetControlNameFromId(BaseGridNode.ControlsId.Grid) + ".ItemLayout = \"" + GetControlNameFromId(BaseGridNode.ControlsId.GridSummary) + "\"");
				loadMethod.AppendLine("Load");
				loadMethod.AppendLine("EndIf");
				loadMethod.AppendLine($"&{GetVariableNameFromId(VariablesId.LoadCount)} += 1");
			}
			// Filter values are assigned before Do PrepareDataProvider, so user code in that
			// subroutine sees them and can overwrite them.
			AppendDataproviderFilterMapping(loadMethod);
			loadMethod.AppendLine($"Do {GetEventNameFromId(BaseGridNode.EventsId.PrepareDataProvider)}");
			// GenerateParameterOrdering builds the argument list. LoadCount is raised for every
			// item before user code runs, so an item rejected through LoadRow can be subtracted
			// again.
			loadMethod.AppendLine($"For &{GetVariableNameFromId(VariablesId.DataProviderSdtItem)} in {dataprovider.Name}.Udp({GenerateParameterOrdering(dataprovider)})");
			loadMethod.AppendLine($"&{GetVariableNameFromId(VariablesId.LoadCount)} += 1");
			// LoadRow starts True for every item; the LoadRowVars user section or the
			// SubLoadRowVars subroutine can set it to False to drop the item.
			loadMethod.AppendLine($"&{GetVariableNameFromId(VariablesId.LoadRow)} = True");
			AppendInitializeInGridItemsCode(loadMethod);
			AppendSpecificLoadCode(loadMethod);
			UserMethodGeneratorHelper UserMethod = new UserMethodGeneratorHelper(UserCodeSectionId.LoadRowVars);
			loadMethod.AppendLine(UserMethod.GetUserSectionStart());
			loadMethod.AppendLine(UserMethod.GetUserSectionEnd());
			loadMethod.AppendLine($"Do {GetEventNameFromId(EventsId.SubLoadRowVars)}");
			// Paging is filtered here only when the data provider takes no paging parameters;
			// otherwise it already received start and count through the call arguments and every
			// returned item that LoadRow keeps is loaded.
			if (!ParametersHelper.ContainsPagingParameters(dataprovider))
			{

				loadMethod.AppendLine($"If &{GetVariableNameFromId(VariablesId.LoadRow)} = True");
				// Example: with start 10 and count 10, the kept items counted 11 through 20 are
				// loaded. The loop still runs over the remaining items, since this variant has no
				// Exit. With count 0 every kept item is loaded.
				loadMethod.AppendLine($"If (&{GetVariableNameFromId(VariablesId.LoadCount)} > &{form.GetVariableNameFromId("start")} and &{GetVariableNameFromId(VariablesId.LoadCount)} <= &{form.GetVariableNameFromId("start")} + &{form.GetVariableNameFromId("count")}) or &{form.GetVariableNameFromId("count")} = 0");
				loadMethod.AppendLine("Load");
				loadMethod.AppendLine("EndIf");
				loadMethod.AppendLine("Else");
				// A dropped item gives back its count, so page windows are measured in kept items
				// only.
				loadMethod.AppendLine($"&{GetVariableNameFromId(VariablesId.LoadCount)} -= 1");
				loadMethod.AppendLine("EndIf");
			}
			else
			{
				// Here the provider already pages, so every kept item is loaded, and a dropped
				// item is not subtracted from LoadCount.
				loadMethod.AppendLine($"If &{GetVariableNameFromId(VariablesId.LoadRow)} = True");
				loadMethod.AppendLine("Load");
				loadMethod.AppendLine("EndIf");
			}
			loadMethod.AppendLine("EndFor");
			// The bottom summary is added only when fewer items than the page needs were loaded,
			// that is, when this looks like the last page, or when count is 0 and every item was
			// loaded. A data provider with paging parameters is compared against count alone;
			// without them the counter runs over all items from the first, so, as in the inferred
			// variant, it is compared against start + count.
			if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				// Example without paging parameters: start 20, count 10 and 25 counted items gives
				// 25 < 30, so the summary is loaded; with 30 or more counted items it is not.
				loadMethod.AppendLine(ParametersHelper.ContainsPagingParameters(dataprovider)
					? $"If &{GetVariableNameFromId(VariablesId.LoadCount)} < &{form.GetVariableNameFromId("count")}"
					: $"If &{GetVariableNameFromId(VariablesId.LoadCount)} < &{form.GetVariableNameFromId("count")} + &{form.GetVariableNameFromId("start")} or &{form.GetVariableNameFromId("count")} = 0");
				loadMethod.AppendLine($"{GetControlNameFromId(BaseGridNode.ControlsId.Grid)}.ItemLayout = \"{GetControlNameFromId(BaseGridNode.ControlsId.GridSummary)}\"");
				loadMethod.AppendLine("Load");
				loadMethod.AppendLine("EndIf");
			}
			return loadMethod.ToString();
		}

		// For each non-predefined provider parameter, looks for the first filter whose internal
		// name equals the candidate name or the parameter name, ignoring case, and assigns that
		// filter's load-event variable. A parameter with no matching filter is set empty on every
		// Load.
		private void AppendDataproviderFilterMapping(StringBuilder sb)
		{
			foreach (var parameter in DataProviders.NotPredefinedParameters(DataProvider.GetKBObject(Model) as DataProvider))
			{
				string expectedParameterName = ParametersHelper.CandidateParameterName(parameter);
				// The ?. yields null when there is no FiltersNode child, which leads to the
				// SetEmpty branch.
				FilterNode filter = GetChildByType<FiltersNode>()?.GetChildrenByType<FilterNode>()
					.FirstOrDefault(f => f.InternalName.Equals(expectedParameterName, StringComparison.InvariantCultureIgnoreCase) || f.InternalName.Equals(parameter.Name, StringComparison.InvariantCultureIgnoreCase));
				if (filter != null)
				{
					sb.AppendLine($"&{GetVariableNameFromId(DataProviders.GetInternalId(parameter))} = &{filter.GetVariableNameForLoadEvent()}");
				}
				else
				{
					sb.AppendLine($"&{GetVariableNameFromId(DataProviders.GetInternalId(parameter))}.SetEmpty()");
				}
			}
		}

		// Appends each grid variable's initialization for the current grid type. GridType is read
		// once, since the getter examines the properties and children again on every read.
		private void AppendInitializeInGridItemsCode(StringBuilder sb)
		{
			GridType_Enum gridType = GridType;

			foreach (IGridVariableNode varNode in GridVariables)
			{
				sb.Append(varNode.InitializeGridVariable(gridType, this));
			}
		}

		// Builds the call arguments in the data provider's parameter order. Parameters named
		// OrderBy or OrderedBy map to the form's OrderBy variable, Count maps to count, Skip maps
		// to start, and every other one maps to the grid's own variable for it. Name matching
		// ignores case. Example: (Skip, Name, Count) gives "&start, &<Name var>, &count". A
		// parameter with no object gets an empty argument, so the later ones keep their position.
		private string GenerateParameterOrdering(Artech.Genexus.Common.Objects.DataProvider dataprovider)
		{
			// A cast rather than as: a root element that is not an SDForm throws here.
			SDForm form = (SDForm)FormDesignerPart.RootElement;
			// Only the first signature is used, and the parameter named Returnvalue is left out of
			// the argument list.
			return string.Join(", ", dataprovider.GetSignatures().First().Parameters.Where(parameter => !Strings.EqualsIgnoreCase(parameter.Name, "Returnvalue"))
				.Select(parameter => parameter.Object == null ? string.Empty
					: !Strings.EqualsIgnoreCase(parameter.Name, "OrderBy")
					   && !Strings.EqualsIgnoreCase(parameter.Name, "OrderedBy")
					   && !Strings.EqualsIgnoreCase(parameter.Name, "Count")
					   && !Strings.EqualsIgnoreCase(parameter.Name, "Skip")
						   ? $"&{GetVariableNameFromId(DataProviders.GetInternalId(parameter))}"
						   : (Strings.EqualsIgnoreCase(parameter.Name, "OrderBy")
						   || Strings.EqualsIgnoreCase(parameter.Name, "OrderedBy")
							   ? $"&{form.GetVariableNameFromId("OrderBy")}"
							   : (Strings.EqualsIgnoreCase(parameter.Name, "Count")
								   ? $"&{form.GetVariableNameFromId("count")}"
								   : $"&{form.GetVariableNameFromId("start")}"))));
		}

		// SDT grids get no counting or paging: the body is the subclass code, the LoadRowVars user
		// section and the call to SubLoadRowVars.
		private string GenerateLoadMethodSDTGrid()
		{
			//Source code
			StringBuilder Code = new StringBuilder();
			AppendSpecificLoadCode(Code);
			UserMethodGeneratorHelper UserMethod = new UserMethodGeneratorHelper(UserCodeSectionId.LoadRowVars);
			Code.AppendLine(UserMethod.GetUserSectionStart());
			Code.AppendLine(UserMethod.GetUserSectionEnd());
			Code.AppendLine($"Do {GetEventNameFromId(EventsId.SubLoadRowVars)}");
			return Code.ToString();
		}

		// No loop is generated for this grid type. The body is a usage-tips comment on the search
		// and paging variables, then the empty user section where the user loads rows, then the
		// SubLoadRowVars call.
		private string GenerateLoadMethodNoBaseTable()
		{
			//Source code
			StringBuilder Code = new StringBuilder();
			Code.AppendLine("/* Usage tips:");
			Code.AppendLine("&SearchText: Contains the text placed in the search field");
			Code.AppendLine("&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields are used");
			Code.AppendLine("&start: Contains the index of the first record that should be loaded");
			Code.AppendLine("&count: Contains the amount of records that should be loaded");
			Code.AppendLine("&OrderedBy: Contains the order in which the records should be loaded");
			Code.AppendLine("*/");
			UserMethodGeneratorHelper UserMethod = new UserMethodGeneratorHelper(UserCodeSectionId.LoadRowVars);
			Code.AppendLine(UserMethod.GetUserSectionStart());
			Code.AppendLine(UserMethod.GetUserSectionEnd());
			Code.AppendLine($"Do {GetEventNameFromId(EventsId.SubLoadRowVars)}");
			return Code.ToString();
		}

		// Yields filter conditions first, then the Conditions property, then advanced conditions.
		// Each becomes one "where" line of the inferred For each, so empty ones are left out.
		private IEnumerable<string> GetGridConditions()
		{
			FiltersNode filters = GetChildByType<FiltersNode>();
			if (filters != null && !filters.Children.IsEmpty())
			{
				// Filter conditions whose data is blank or whitespace are dropped; the others keep
				// the order of the filter children.
				foreach (string condition in filters.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data).Where(c => !string.IsNullOrWhiteSpace(c)))
				{
					yield return condition;
				}
			}
			foreach (string basedOnCondition in ConditionsHelper.GetConditionList(Conditions?.Data))
			{
				yield return basedOnCondition;
			}
			foreach (string advancedCondition in ConditionsHelper.GetConditionList(AdvancedConditions?.StrCode))
			{
				yield return advancedCondition;
			}
		}

		// Generates a Load built on a For each, filtered by the grid conditions and an optional
		// defined by clause. It counts rows like the data provider variant, but all paging happens
		// in the generated code, which also leaves the loop early once the page is full.
		private string GenerateLoadMethodInferredForeach()
		{
			SDForm form = FormDesignerPart.RootElement as SDForm;
			AttributesNode attributesNode = GetChildByType<AttributesNode>();

			StringBuilder loadMethod = new StringBuilder();
			loadMethod.AppendLine($"&{GetVariableNameFromId(VariablesId.LoadCount)} = 0");
			if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Top)
			{
				loadMethod.AppendLine($"If &{form.GetVariableNameFromId("start")} = 0");
				loadMethod.AppendLine($"{GetControlNameFromId(BaseGridNode.ControlsId.Grid)}.ItemLayout = \"{GetControlNameFromId(BaseGridNode.ControlsId.GridSummary)}\"");
				loadMethod.AppendLine("Load");
				loadMethod.AppendLine("EndIf");
				loadMethod.AppendLine($"&{GetVariableNameFromId(VariablesId.LoadCount)} += 1");
			}
			if (BaseTrn != null)
			{
				// The leading line break separates the For each from the counter and summary code
				// above it.
				loadMethod.AppendLine($"\r\nFor each {this.BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model)}");
			}
			else
			{
				loadMethod.AppendLine("\r\nFor each");
			}

			foreach (var condition in GetGridConditions())
			{
				// One where line per condition, in the order GetGridConditions yields them.
				loadMethod.AppendLine($"where {condition}");
			}

			// Defined by is written after the where lines, on its own line, so it stays inside the
			// For each header ahead of the row body.
			if (DefinedBy != null && !string.IsNullOrEmpty(DefinedBy.Data))
			{
				loadMethod.AppendLine($"\r\n\t\tdefined by {DefinedBy.Data}");
			}
			loadMethod.AppendLine($"&{GetVariableNameFromId(VariablesId.LoadCount)} += 1");
			loadMethod.AppendLine($"&{GetVariableNameFromId(VariablesId.LoadRow)} = True");
			AppendInitializeInGridItemsCode(loadMethod);
			AppendSpecificLoadCode(loadMethod);

			UserMethodGeneratorHelper UserMethod = new UserMethodGeneratorHelper(UserCodeSectionId.LoadRowVars);
			loadMethod.AppendLine(UserMethod.GetUserSectionStart());
			loadMethod.AppendLine(UserMethod.GetUserSectionEnd());
			loadMethod.AppendLine($"Do {GetEventNameFromId(BaseGridNode.EventsId.SubLoadRowVars)}");

			loadMethod.AppendLine($"If &{GetVariableNameFromId(VariablesId.LoadRow)} = True");
			// Example: with start 10 and count 10, the kept rows counted 11 through 20 are loaded.
			// Rows 1 through 10 fall through without Load, and row 21 takes the Exit branch below.
			// With count 0 every kept row is loaded and Exit is never reached.
			loadMethod.AppendLine($"If (&{GetVariableNameFromId(VariablesId.LoadCount)} > &{form.GetVariableNameFromId("start")} and &{GetVariableNameFromId(VariablesId.LoadCount)} <= &{form.GetVariableNameFromId("start")} + &{form.GetVariableNameFromId("count")}) or &{form.GetVariableNameFromId("count")} = 0");
			loadMethod.AppendLine("Load");
			loadMethod.AppendLine("Else");
			// Only a count past start + count reaches Exit; rows at or before start keep the loop
			// going.
			loadMethod.AppendLine($"If  &{GetVariableNameFromId(VariablesId.LoadCount)} > &{form.GetVariableNameFromId("start")} + &{form.GetVariableNameFromId("count")}");
			loadMethod.AppendLine("Exit");
			loadMethod.AppendLine("EndIf");
			loadMethod.AppendLine("EndIf");
			loadMethod.AppendLine("Else");
			// A row rejected through LoadRow is subtracted, so it takes no slot in the page window
			// and cannot trigger the Exit.
			loadMethod.AppendLine($"&{GetVariableNameFromId(VariablesId.LoadCount)} -= 1");
			loadMethod.AppendLine("EndIf");
			loadMethod.AppendLine("EndFor");

			if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				// LoadCount here counts every matching row from the start, so the last-page test
				// compares against start + count; with count 0 every row was loaded.
				loadMethod.AppendLine($"If &{GetVariableNameFromId(VariablesId.LoadCount)} < &{form.GetVariableNameFromId("count")} + &{form.GetVariableNameFromId("start")} or &{form.GetVariableNameFromId("count")} = 0");
				loadMethod.AppendLine($"{GetControlNameFromId(BaseGridNode.ControlsId.Grid)}.ItemLayout = \"{GetControlNameFromId(BaseGridNode.ControlsId.GridSummary)}\"");
				loadMethod.AppendLine("Load");
				loadMethod.AppendLine("EndIf");
			}
			return loadMethod.ToString();
		}

		// Base table grids get no loop or paging here. The body is the subclass code, the
		// LoadRowVars user section and the SubLoadRowVars call, while filters and conditions reach
		// the grid through GenerateGridConditionsPropertyValue in the grid data.
		private string GenerateLoadMethodWithBaseTable()
		{
			StringBuilder loadMethodContent = new StringBuilder();
			AppendSpecificLoadCode(loadMethodContent);

			UserMethodGeneratorHelper UserMethod = new UserMethodGeneratorHelper(UserCodeSectionId.LoadRowVars);
			loadMethodContent.AppendLine(UserMethod.GetUserSectionStart());
			loadMethodContent.AppendLine(UserMethod.GetUserSectionEnd());
			loadMethodContent.AppendLine($"Do {GetEventNameFromId(EventsId.SubLoadRowVars)}");

			return loadMethodContent.ToString();
		}

        // Returns true, so GenerateDefaultActionMethod builds a body for every grid.
        public bool ShouldGenerateDefaultAction()
        {
            return true;
        }
        
        // Returns an empty body, leaving the UserDefaultAction event with only its user section.
        [BaseDesignerNodeMethodImplementer("UserDefaultAction")]
        public string GenerateDefaultActionUserMethod()
        {
            return string.Empty;
        }

        // The body opens a user section named by the DefaultAction event id and then calls the
        // UserDefaultAction event.
        [BaseDesignerNodeMethodImplementer("DefaultAction")]
        public string GenerateDefaultActionMethod()
        {
            if (ShouldGenerateDefaultAction())
            {
                StringBuilder Code = new StringBuilder();
                UserMethodGeneratorHelper UserMethod = new UserMethodGeneratorHelper(BaseGridNode.EventsId.DefaultAction);
                Code.AppendLine(UserMethod.GetUserSectionStart());
                Code.AppendLine(UserMethod.GetUserSectionEnd());
                Code.AppendLine($"Do {GetEventNameFromId(EventsId.UserDefaultAction)}");
                return Code.ToString();
            }

            return null;
        }

        // No event gets generated parameters.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // User-edited parameters are kept for no event.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        // Computed on every read, in this order: GridSDT, then DataProvider, then any attribute
        // child, then the variables. Example: a grid with a DataProvider and attribute children is
        // DataProviderGrid. A grid with only variables, one of them attribute-based with
        // LoadFromAttribute set, is WithoutBaseTableForEachInfered. A grid with nothing set and no
        // variables is WithoutBaseTable.
        public GridType_Enum GridType
        {
            get
            {
                // Sdt has higher priority
                if (GridSDT != null)
                    return GridType_Enum.SDTGrid;

                // Dp grid has higher priority
                if (DataProvider != null)
                    return GridType_Enum.DataProviderGrid;

                // Base table has higher priority
                if (!GridAttributes.IsEmpty())
                    return GridType_Enum.WithBaseTable;

                if (!GridVariables.IsEmpty())
                {
                    // One qualifying variable is enough; the ?. makes a variable with no BasedOn
                    // count as not attribute-based.
                    bool isForEachGrid = GridVariables.Any((varNode) => { return varNode.BasedOn?.BasedOn == BasedOnType.Attribute && varNode.LoadFromAttribute; });
                    if (isForEachGrid)
                        return GridType_Enum.WithoutBaseTableForEachInfered;
                    else
                        return GridType_Enum.WithoutBaseTable;
                }

                return GridType_Enum.WithoutBaseTable;
            }
        }

        // For base table grids only, returns each non-empty filter condition followed by ";" on
        // its own line, then the Conditions text as written; every other grid type gets null.
        // Example: filters A>1 and B<2 with Conditions C=3 give three lines, "A>1;", "B<2;" and
        // "C=3". AdvancedConditions are not included.
        public string GenerateGridConditionsPropertyValue()
        {
            if (GridType == GridType_Enum.WithBaseTable)
            {
                StringBuilder sb = new StringBuilder();
                FiltersNode filtersnode = GetChildByType<FiltersNode>();
                if (filtersnode != null && filtersnode.GetChildrenByType<FilterNode>().Any())
                {
                    foreach (FilterNode filter in filtersnode.GetChildrenByType<FilterNode>())
                    {
                        if (!string.IsNullOrEmpty(filter.Condition.Data))
                        {
                            sb.AppendLine(filter.Condition.Data + ";");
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

		// Declares one protected variable per non-predefined provider parameter, using the id and
		// name pattern from DataProviders. This is what lets
		// GetVariableNameFromId(GetInternalId(parameter)) in the mapping, call and
		// PrepareDataProvider code resolve to a name.
		public IEnumerable<VariableDefAttribute> GetDynamicVariables()
		{
			if (GridType == GridType_Enum.DataProviderGrid)
				foreach (var parameter in DataProviders.NotPredefinedParameters(DataProvider.GetKBObject(Model) as DataProvider))
				{
					yield return new VariableDefAttribute(DataProviders.GetInternalId(parameter), VariableVisibilityType_Enum.Protected, DataProviders.GetParameterNamePattern(parameter), true);
				}
		}

		// Pairs each non-predefined provider parameter's name with its object.
		public IEnumerable<VariableDefinition> GetDataProviderParameterVariables()
		{
			foreach (var parameter in DataProviders.NotPredefinedParameters(DataProvider.GetKBObject(Model) as DataProvider))
			{
				yield return new VariableDefinition(parameter.Name, parameter.Object);
			}
		}

		public IEnumerable<VariableDefinition> GetDataProviderCustomizableParameterVariables()
		{
			foreach (var original in GetDataProviderParameterVariables())
			{
				// Each copy is renamed to the grid's variable name for the id DP_Filter_ followed
				// by the parameter name without its ampersand.
				var clone = original.Clone(GetVariableNameFromId("DP_Filter_" + original.NameNoAmp));
				yield return clone;
			}
		}

		// Yields the form variables this grid needs, in this order: for data provider grids the
		// item variable and the parameter variables; for data provider and inferred grids the
		// LoadCount and LoadRow variables read by the generated paging; the grid's own SDT
		// variable when it defines one; and ItemSelected when the layout uses a selection
		// variable.
		public IEnumerable<FormVariable> GetVariables(Artech.Genexus.Common.Parts.VariablesPart varPart)
		{
			GridType_Enum gridType = GridType;

			// Variable of SDT type for the grid data 
			if (gridType == GridType_Enum.DataProviderGrid)
			{
				var model = this.FormDesignerPart.Model;

				var dataprovider = (DataProvider)DataProvider.GetKBObject(model);
				var sdt = dataprovider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
				bool outputCollection = dataprovider.GetPropertyValue<bool>("OutputCollection");

				var var = new Variable(varPart);

				// When the provider's output is not marked as a collection, the item variable is
				// typed on the collection item level of the SDT root; otherwise it is typed on the
				// SDT itself.
				if (!outputCollection)
				{
					string levelCollectionItemName = sdt.SDTStructure.Root.CollectionItemName;
					VariableDefinitionHelper.DefineVariableOnSDTLevel(var, sdt, levelCollectionItemName);
				}
				else
				{
					VariableDefinitionHelper.DefineVariableOnSDT(var, sdt);
				}

				yield return new FormVariable(var, VariablesId.DataProviderSdtItem);

				// Declaration of dataprovider parameters
				foreach (var parameter in GetDataProviderCustomizableParameterVariables())
				{
					// Each parameter gets its own new Variable; only the local name var is reused
					// after the earlier one has been yielded.
					var = Variables.NewVariableWithEmptyDescription(varPart);
					parameter.ToVariable(var);
					yield return new FormVariable(var);
				}
			}

			// If rows are created with inferred for each, we need a numeric var
			if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
			{
				// Numeric for the counting arithmetic and boolean for the LoadRow flag, matching
				// how the generated Load uses them.
				Variable loadCountVar = new Variable(varPart) { Type = Artech.Genexus.Common.eDBType.NUMERIC };
				yield return new FormVariable(loadCountVar, VariablesId.LoadCount);

				Variable loadRowVar = new Variable(varPart) { Type = Artech.Genexus.Common.eDBType.BOOLEAN };
				yield return new FormVariable(loadRowVar, VariablesId.LoadRow);
			}

			// Grids with SDT declaration
			if (this.GridDefinesSDT())
			{
				Variable gridVar = new Variable(varPart);
				SDT gridSDT = this.GridSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;

				VariableDefinitionHelper.DefineVariableOnSDT(gridVar, gridSDT);
				yield return new FormVariable(gridVar, VariablesId.SDTVariable);
			}

			if (ContainsSelectionVariableInLayout())
			{
				var itemSelectedVar = new Variable(varPart) { Type = Artech.Genexus.Common.eDBType.BOOLEAN };
				yield return new FormVariable(itemSelectedVar, VariablesId.ItemSelected);
			}
		}

		// Subclasses report whether their layout uses the ItemSelected variable, which decides
		// whether GetVariables declares it.
		protected abstract bool ContainsSelectionVariableInLayout();

		#endregion

		// True for the grid types whose generated or user-written Load works with start and count;
		// SDT and base table grids get false.
		public bool RequiresPagingVariables()
		{
			GridType_Enum gridType = GridType;
			return ((gridType == GridType_Enum.WithoutBaseTable ||
					 gridType == GridType_Enum.WithoutBaseTableForEachInfered ||
					 gridType == GridType_Enum.DataProviderGrid));
		}

		// Search variables are needed only for fixed-position filters with at least one FilterNode
		// child.
		public bool RequiresSearchVariables()
		{
			FiltersNode filters = GetChildByType<FiltersNode>();
			return filters != null && filters.VisualizationMode == VisualizationModeEnum.FixedPosition && !filters.GetChildrenByType<FilterNode>().IsEmpty();
		}

		// On-demand filters need the search action even when they have no filter children.
		public bool RequiresSearchAction()
		{
			FiltersNode filters = GetChildByType<FiltersNode>();
			return filters != null && filters.VisualizationMode == VisualizationModeEnum.OnDemand;
		}

		// Writes the grid data element for the Grid control. It holds an orders section with one
		// entry per OrdersNode option and a search section listing each filter's FilterVariable
		// when the filters are fixed-position and non-empty. Both sections are written even when
		// they stay empty.
		internal void AppendGridData(StringBuilder sb)
		{
			FiltersNode filters = GetChildByType<FiltersNode>();
			OrdersNode orders = GetChildByType<OrdersNode>();

			// Begin grid data
			sb.Append(SDLayoutHelper.BeginGridData(GetControlNameFromId(BaseGridNode.ControlsId.Grid), GenerateGridConditionsPropertyValue(), Lapse));

			// Orders section
			sb.Append(SDLayoutHelper.BeginGridDataOrders());
			if (orders != null)
			{
				var orderOptions = orders.GecyviLorptions();
				foreach (var option in orderOptions)
				{
					// Each option becomes one order entry titled by its description, with one
					// attribute line per attribute and order pair.
					sb.Append(SDLayoutHelper.BeginGridDataOrder(option.Description));
					foreach (var tuple in option.Attributes)
					{
						var attribute = tuple.Item1;
						var order = tuple.Item2;
						sb.Append(SDLayoutHelper.GridDataOrderAttribute(attribute, order));
					}
					sb.Append(SDLayoutHelper.EndGridDataOrder());
				}
			}
			sb.Append(SDLayoutHelper.EndGridDataOrders());

			// Search section
			sb.Append(SDLayoutHelper.BeginGridDataSearch());
			if (filters != null && !filters.Children.IsEmpty() && filters.VisualizationMode == VisualizationModeEnum.FixedPosition)
			{
				foreach (var filter in filters.GetChildrenByType<FilterNode>())
				{
					sb.Append(SDLayoutHelper.GridDataAttribute($"&{filter.GetVariableNameFromId("FilterVariable")}", filter.Name));
				}
			}
			sb.Append(SDLayoutHelper.EndGridDataSearch());

			// End grid data
			sb.Append(SDLayoutHelper.EndGridData());
		}

		// Example: if the main SDT variable is Grid1_SDT and LevelGridSDT is Items, the result is
		// "&Grid1_SDT.Items"; with an empty level it is "&Grid1_SDT".
		internal string GetSDTCollection()
		{
			String mainSDT = "&" + GetMainSDT();
			if (!String.IsNullOrEmpty(LevelGridSDT))
				return mainSDT + "." + LevelGridSDT;
			else
				return mainSDT;
		}

		// Returns the name of the SDT variable that holds the grid's data, without the ampersand.
		// That is the grid's own variable when it defines one; otherwise it comes from the node
		// that SDTHandlingHelper reports as the definer. Throws when that node is neither a grid
		// nor an AttributesNode.
		internal string GetMainSDT()
		{
			if (GridDefinesSDT())
			{
				return GridSDTVariableName();
			}
			else
			{
				BaseDesignerNode sdtDefiner = SDTHandlingHelper.GetSDTDefinerNode(this);
				// A definer grid answers with its own main SDT, so nested grids resolve up the
				// chain; an AttributesNode answers with its level SDT.
				if (sdtDefiner is BaseGridNode)
					return (sdtDefiner as BaseGridNode).GetMainSDT();
				else if (sdtDefiner is AttributesNode)
					return (sdtDefiner as AttributesNode).GetLevelSDT();
				else
					throw new Exception.SDPanelDesignerException(String.Format(
						Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, InternalName,
						KBObjectUtils.StructureItem.GetTypeText(BasedOnSdtObject, LevelGridSDT)));
			}
		}

		// True only for SDT grids whose LevelGridSDT is empty.
		internal bool GridDefinesSDT()
		{
			if (GridType != GridType_Enum.SDTGrid)
				return false;

			return string.IsNullOrEmpty(LevelGridSDT);
		}

		internal string GridSDTVariableName()
		{
			return GetVariableNameFromId(BaseGridNode.VariablesId.SDTVariable);
		}

		// Data provider grids get only the provider checks. For the other types, an OrdersNode
		// child is an error unless the grid is a base table grid.
		protected override bool InternalValidateData(Artech.Common.Diagnostics.OutputMessages output)
		{
			if (GridType == GridType_Enum.DataProviderGrid)
				return ValidateDataProviderGrid(output);

			if (GridType != GridType_Enum.WithBaseTable && HasChildNodeType(typeof(OrdersNode)))
			{
				output.Add(new Artech.Common.Diagnostics.OutputError(Messages.OnlyGridsWithBaseTableCanContainOrdersInSD, Artech.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}

		private bool ValidateDataProviderGrid(Artech.Common.Diagnostics.OutputMessages output)
		{
			// A data provider reference that no longer resolves is reported as the Load generation
			// reports it, and a data provider whose output is not an SDT is reported too, since
			// the grid's item variable is declared on that SDT.
			DataProvider dataprovider = DataProvider.GetKBObject(FormDesignerPart.Model) as DataProvider;
			if (dataprovider == null)
			{
				output.Add(new Artech.Common.Diagnostics.OutputError(Messages.SDDataProviderMustBeSpecified, Artech.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			// The ?. sends a provider with no OutputSDT reference to the not-found error below.
			SDT outputSDT = dataprovider.GetPropertyValue<KBObjectReference>("OutputSDT")?.GetKBObject(FormDesignerPart.Model) as SDT;
			if (outputSDT == null)
			{
				output.Add(new Artech.Common.Diagnostics.OutputError(string.Format(Messages.DataProviderOutputSDTNotFound, dataprovider.Name), Artech.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			// Every mismatching variable is reported before returning, not only the first.
			bool res = true;
			var validNames = GetValidNamesFromDataProvider(outputSDT);
			foreach (var gridVariableNode in GridVariables)
			{
				if (gridVariableNode.LoadFromDataProvider)
				{
					// List.Contains compares names exactly, so a variable whose name differs only
					// in case from the SDT member is reported.
					if (!validNames.Contains(gridVariableNode.InternalName))
					{
						res = false;
						output.Add(new Artech.Common.Diagnostics.OutputError(string.Format(Messages.VariableDoesNotMatchSDTMember, gridVariableNode.InternalName, DataProvider.GetFullQualifiedName(FormDesignerPart.Model))));
					}
				}
			}
			return res;
		}

		// Collects the names of the leaf items returned for the output SDT root; items that are
		// not leaves are left out, so a variable loaded from the provider must match a leaf.
		private List<string> GetValidNamesFromDataProvider(SDT outputSDT)
		{
			List<string> validNames = new List<string>();
			foreach (var item in outputSDT.SDTStructure.Root.GetItems<SDTItem>().Where(i => i.IsLeafItem))
			{
				validNames.Add(item.Name);
			}
			return validNames;
		}

        #region IActiveHelp Members

        // Returns a fixed active-help page id for grid nodes.
        public override int GetHelpPageId()
        {
            return 20912;
        }

        #endregion
    }
}
