/*
 * Generates the design-time output of a grid node in a panel designer: the text of its Load and
 * default-action events, the variables those events use, its XML layout and its grid data.
 * GridType picks one grid kind from the data-source properties, and GenerateLoadMethod,
 * GetVariables, RequiresPagingVariables, the conditions property and validation all branch on that
 * same choice. Generated names come from the class attribute templates through the
 * GetVariableNameFromId, GetControlNameFromId and GetEventNameFromId calls, so an id used in
 * emitted code must match a variable yielded by GetVariables. FiltersNode, AttributesNode and
 * OrdersNode children, when present, add conditions, summary rows, search items and order data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using System.Windows.Forms;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;

using Jalnora.Common.Collections;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;

using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Properties;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;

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

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("Grid", ControlType_Enum.Grid, ControlVisibilityType_Enum.Normal, "{InternalName}", false)]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Private, "DP_SDT_ITEM_{InternalName}", true)]
	[ControlDef("GridFilter", ControlType_Enum.Grid, ControlVisibilityType_Enum.Normal, "GridFilter_{InternalName}", false)]
	[ControlDef("GridSummary", ControlType_Enum.Grid, ControlVisibilityType_Enum.Normal, "GridSummary_{InternalName}", false)]

	[VariableDef("ItemSelected", VariableVisibilityType_Enum.Private, "ItemSelected_{InternalName}", true)]
	[VariableDef("LoadRow", VariableVisibilityType_Enum.Private, "LoadRow_{InternalName}", true)]

	[MethodDef("SubLoadRowVars", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_LoadRowVars{InternalName}'")]

	[MethodDef("DefaultAction", MethodType_Enum.Editable, MethodVisibilityType_Enum.Protected, "'E_GridDefaultAction{InternalName}'")]
	[MethodDef("UserDefaultAction", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_GridDefaultAction{InternalName}'")]

	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]
    [MethodDef("Load", MethodType_Enum.Editable, MethodVisibilityType_Enum.Protected, "{InternalName}.Load")]
	[VariableDef("LoadCount", VariableVisibilityType_Enum.Private, "LoadCount_{InternalName}", true)]
	public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
	{
		// Falls back to the base caption when InternalName is null or empty, so an unnamed grid
		// still shows a caption.
		public override string InternalCaption
		{
			get { return string.IsNullOrEmpty(base.InternalName) ? base.InternalCaption : base.InternalName; }
		}

		// Yields a single command, and each enumeration creates a new instance of it.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandChangeGridLayout();
		}

		#region Properties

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
				this.SetPropertyValue("Page", value);
			}
		}

		// Holds semicolon-separated conditions. GetGridConditions splits them into separate where
		// lines, while GenerateGridConditionsPropertyValue copies the text unchanged.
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
				this.SetPropertyValue("Conditions", value);
			}
		}

        // Split on ';' and used only by GetGridConditions, so these conditions reach the inferred
        // For each load but not the grid data conditions property.
        [BaseDesignerNodeVisibleResolver("")]
		[DefaultValue("")]
		[NodePropertyDefinition]
		public Jalnora.SELDAZO.Common.Code AdvancedConditions
		{
			get { return GetPropertyValue<Jalnora.SELDAZO.Common.Code>("AdvancedConditions"); }
			set { this.SetPropertyValue("AdvancedConditions", value); }
		}

        // Emitted as a defined by clause only by GenerateLoadMethodInferredForeach.
        [BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		public ParseAttributesList DefinedBy 
		{
			get { return GetPropertyValue<ParseAttributesList>("DefinedBy"); }
			set { this.SetPropertyValue("DefinedBy", value); }
		}

		// When set and GridSDT is not, GridType becomes DataProviderGrid, and IsVisibleProperty
		// hides BaseTrn.
		[Category("Data Source")]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[NodePropertyDefinition]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { this.SetPropertyValue("DataProvider", value); }
		}

		// Names the base of the inferred For each. When null, the For each is emitted without a
		// base.
		[Category("Data Source")]
		[KBObjectReferenceSettings(typeof(Transaction))]
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		public KBObjectReference BaseTrn
		{
			get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
			set { this.SetPropertyValue("BaseTrn", value); }
		}

		// Takes precedence over every other source: any non-null value makes GridType return
		// SDTGrid.
		[Category("SDT")]
		[KBObjectReferenceSettings(typeof(SDT))]
		[NodePropertyDefinition]
		public KBObjectReference GridSDT
		{
			get { return GetPropertyValue<KBObjectReference>("GridSDT"); }
			set { this.SetPropertyValue("GridSDT", value); }
		}

		// Null when GridSDT is unset, and also null when the reference resolves to something that
		// is not an SDT, because of the as-cast.
		public SDT BasedOnSdtObject
		{
			get
			{
				return this.GridSDT == null ? null : this.GridSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
			}
		}

		// Empty means the grid owns its SDT variable (see GridDefinesSDT). Otherwise
		// GetSDTCollection appends this value as a member path after the main SDT.
		[Category("SDT")]
		[NodePropertyDefinition]
		public string LevelGridSDT
		{
			get { return GetPropertyValue<string>("LevelGridSDT"); }
			set { this.SetPropertyValue("LevelGridSDT", value); }
		}

		// Has an effect only with an AttributesNode child. Top emits a summary row before the loop
		// when start is 0, and Bottom emits one after the loop when the page is not full.
		[Category("Grid Summary")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public SummaryLocation_Enum SummaryLocation
		{
			get { return GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }
			set { this.SetPropertyValue("SummaryLocation", value); }
		} 

		#endregion //Properties

        #region BaseDesignerNodeService INodeIsVisibleProperty
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
			// SummaryLocation is offered only when an AttributesNode child exists to supply the
			// summary row.
			if(propertyName == "SummaryLocation")
				return (GetChildByType<Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.AttributesNode>() != null);
			else if (propertyName == "BaseTrn")
			{
				// A data provider makes BaseTrn irrelevant, because GridType then never reaches
				// the attribute-based kinds.
				if (this.DataProvider != null)
					return false;

				// With a data provider absent, BaseTrn is offered only when the grid has
				// attributes. Every other property is always visible.
				return !this.GridAttributes.IsEmpty();
			}

            return true;
        }
        #endregion

        #region BaseDesignerNodeService ISDLayoutGenerator
        // Fixed-position filters with at least one child are wrapped with the grid in a two-row
        // table named by the GridFilter control: filters in the first row, grid in the second. Any
        // other filter setup returns the grid layout alone.
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            FiltersNode filterNode = GetChildByType<Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.FiltersNode>();

            if(filterNode != null && !filterNode.Children.IsEmpty()
                        && filterNode.VisualizationMode == VisualizationModeEnum.FixedPosition)
            {
                var sb = new StringBuilder();

                sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("GridFilter"), null, null));
                sb.Append(SDLayoutHelper.BeginTableRow());
                sb.Append(SDLayoutHelper.BeginTableCell());
                sb.Append(filterNode.GetLayout(s, layoutRoot));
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
            else
            {
                return this.GetGridLayout(s, layoutRoot);
            }
        }
            
		// Expects a FiltersNode child, whose ShowFilters control and event name the action. Its
		// image comes from the panel designer settings.
		internal string GetSearchButtonLayout(XmlNode layoutRoot, LayoutSize s)
		{
			SDPanelDesignerSettings settings = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
		
			FiltersNode filterNode = this.GetChildByType<FiltersNode>();
			return SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) +
				SDLayoutHelper.Action(filterNode.GetControlNameFromId("ShowFilters"),
				filterNode.GetEventNameFromId("ShowFilters"), 0, 0, string.Empty, true, InvisibleModeEnum.CollapseSpace, true, settings.ShowFiltersActionImage,
				null, ImagePositionEnum.AboveText, null) + 
				SDLayoutHelper.EndActionBarItem();
		}

		// Adds the attribute layout to the grid content layout when an AttributesNode child
		// exists.
		private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
		{
			string gridLayout = this.GetGridContentLayout(s, layoutRoot);

			AttributesNode attNode = this.GetChildByType<AttributesNode>();
			if(attNode != null)
			{
				XmlDocument doc = new XmlDocument();
				doc.InnerXml = gridLayout;

				// The XPath selects the first grid element anywhere in the document, and the
				// attribute layout is appended after its existing children.
				XmlNode gridNode = doc.SelectSingleNode("//grid");
				string attLayout = attNode.GetLayout(s, layoutRoot);
				// Setting InnerXml parses the combined text, so the attribute layout must be a
				// well-formed XML fragment or XmlDocument throws an XmlException.
				gridNode.InnerXml = gridNode.InnerXml + attLayout;
				return doc.InnerXml;
			}
			else
			{
				return gridLayout;
			}
		}
        #endregion

		#region BaseDesignerNodeService IMethodsGenerator

		// Produces an empty subroutine body. Every Load variant ends with a Do of this subroutine
		// after its user section.
		[BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
		public string GenerateLoadRowVarsSubroutine()
		{
			return string.Empty;
		}

        // Dispatches on GridType. Each case emits a different loop shape, and an unrecognised kind
        // yields null.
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
				default:
					return null;
			}
        }

		// Emits a For loop over the data provider output. LoadCount numbers each item, LoadRow
		// lets the row be skipped, and the start/count window decides which items are loaded.
		// Example without paging parameters, start 0, count 5, Top summary: the summary row sets
		// LoadCount to 1, and items then get counts 2 to 5, so four items plus the summary fill
		// the five rows.
		private string GenerateLoadMethodDataProviderGrid()
		{
			SDForm sdPanel = this.FormDesignerPart.RootElement as SDForm;
			DataProvider dataprovider = this.DataProvider.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
			// The as-cast yields null when the reference resolves to something that is not a
			// DataProvider, which raises the designer exception here.
			if (dataprovider == null)
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDDataProviderMustBeSpecified);

			StringBuilder sb = new StringBuilder();
			sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId("LoadCount")));

			if (SummaryLocation == SummaryLocation_Enum.Top && this.GetChildByType<AttributesNode>() != null)
			{
				// The top summary row is loaded only on the first page, when start is 0, and it
				// counts toward LoadCount.
				sb.AppendLine(string.Format("If &{0} = 0", sdPanel.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}

			// Iterates the item variable over the provider call, whose arguments are built in
			// signature order by GenerateParameterOrdering.
			sb.AppendLine(string.Format("For &{0} in {1}.Udp({2})", this.GetVariableNameFromId("DataProviderSdtItem"), dataprovider.Name, this.GenerateParameterOrdering(dataprovider)));
			sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
			// LoadRow is reset to True for every item. Code run before the check below can set it
			// to False, and the Else branch then undoes the increment so skipped items don't shift
			// the window.
			sb.AppendLine(string.Format("&{0} = True", this.GetVariableNameFromId("LoadRow")));
			this.AppendInitializeInGridItemsCode(sb);
			this.AppendSpecificLoadCode(sb);

			UserMethodGeneratorHelper userHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userHelper.GetUserSectionStart());
			sb.AppendLine(userHelper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			// With paging parameters, GenerateParameterOrdering passes start and count as skip and
			// count, so the provider already returns one page and every item is loaded without the
			// window test.
			if (!ParametersHelper.ContainsPagingParameters(dataprovider))
			{
				sb.AppendLine(string.Format("If &{0} = True", this.GetVariableNameFromId("LoadRow")));
				// Window test: loads items whose LoadCount is greater than start and at most start
				// plus count; a count of 0 loads everything. Example: start 10, count 5 loads
				// items 11 to 15.
				sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", this.GetVariableNameFromId("LoadCount"),
					sdPanel.GetVariableNameFromId("start"), sdPanel.GetVariableNameFromId("count")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
				sb.AppendLine("Else");
				sb.AppendLine(string.Format("&{0} -= 1", this.GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}
			else
			{
				sb.AppendLine("Load");
			}

			sb.AppendLine("EndFor");

			if (SummaryLocation == SummaryLocation_Enum.Bottom && this.GetChildByType<AttributesNode>() != null)
			{
				// When the data provider pages itself, LoadCount covers only the page, so the
				// bottom summary is compared against count. Otherwise it is compared against start + count.
				sb.AppendLine(ParametersHelper.ContainsPagingParameters(dataprovider)
					? string.Format("If &{0} < &{1}", this.GetVariableNameFromId("LoadCount"), sdPanel.GetVariableNameFromId("count"))
					: string.Format("If &{0} < &{1} + &{2}", this.GetVariableNameFromId("LoadCount"), sdPanel.GetVariableNameFromId("count"), sdPanel.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));						
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
			}

			return sb.ToString();
		}

		// GridType is computed once, then each grid variable appends its own initialisation code
		// for that kind.
		private void AppendInitializeInGridItemsCode(StringBuilder sb)
		{
			GridType_Enum type = this.GridType;
			foreach (IGridVariableNode var in this.GridVariables)
				sb.Append(var.InitializeGridVariable(type, this));
		}

		// Builds the comma-separated argument list for the provider call from its first signature,
		// excluding ReturnValue. Names are compared in lower case: orderby, count and skip map to
		// the panel's OrderBy, count and start variables. Any other parameter maps to the filter
		// whose InternalName matches ParametersHelper.CandidateParameterName.
		private string GenerateParameterOrdering(DataProvider dataprovider)
		{
			SDForm sdPanel = (SDForm)this.FormDesignerPart.RootElement;

			Signature sig = dataprovider.GetSignatures().FirstOrDefault();

			if (sig != null)
			{
				// Sized for every parameter except ReturnValue. string.Join renders any slot left
				// null as empty text between commas.
				string[] allParams = new string[sig.ParametersCount - 1]; //minus 1 because ReturnValue

				int i = 0;
				foreach (Parameter p in sig.Parameters.Where(p => p.Name != "ReturnValue"))
				{
					// Parameters whose Object is null get no slot and do not advance the index.
					if (p.Object != null)
					{
						string name = p.Name.ToLowerInvariant();
						// Lowercasing means "OrderBy", "ORDERBY" and "orderby" all map to the
						// OrderBy variable.
						if (name == "orderby")
							allParams[i] = "&" + (this.FormDesignerPart.RootElement as SDForm).GetVariableNameFromId("OrderBy");
						else if (name == "count")
							allParams[i] = "&" + sdPanel.GetVariableNameFromId("count");
						else if (name == "skip")
							allParams[i] = "&" + sdPanel.GetVariableNameFromId("start");
						else
						{
							string filterName = ParametersHelper.CandidateParameterName(p);
							bool filterFound = false;
							// The FiltersNode is looked up again for each non-paging parameter.
							FiltersNode filters = this.GetChildByType<FiltersNode>();

							if (filters != null)
							{
								foreach (FilterNode f in filters.GetChildrenByType<FilterNode>())
								{
									if (f.InternalName == filterName)
									{
										allParams[i] = "&" + f.GetVariableNameForLoadEvent();
										filterFound = true;
										break;
									}
								}

								// The exception is raised only when a FiltersNode exists but none
								// of its filters matches. Without a FiltersNode, the slot is left
								// null.
								if (!filterFound)
									throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.ParameterValueNotFoundForParameter, p.Name));
							}
						}

						i++;
					}
				}

				// Example: parameters Skip, Count and ReturnValue give two slots, joined as the
				// start variable then the count variable, each prefixed with '&'.
				return string.Join(",", allParams);
			}

			// A provider with no signature is called with an empty argument list.
			return string.Empty;
		}

		// Emits no loop: only the specific load code, the LoadRowVars user section and the
		// subroutine call.
		private string GenerateLoadMethodSDTGrid()
		{
			StringBuilder sb = new StringBuilder();

			this.AppendSpecificLoadCode(sb);

			UserMethodGeneratorHelper userHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userHelper.GetUserSectionStart());
			sb.AppendLine(userHelper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			return sb.ToString();
		}

		// Emits no loop or specific load code. It writes a comment block listing the variables
		// available to hand-written code, then the user section and the subroutine call.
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

			UserMethodGeneratorHelper userHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userHelper.GetUserSectionStart());
			sb.AppendLine(userHelper.GetUserSectionEnd());			
			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			return sb.ToString();
		}

		// Lazily yields conditions in a fixed order: filter conditions first, then the Conditions
		// pieces, then the AdvancedConditions pieces. For example, a Conditions value of "A > 1;B
		// = 2" yields two separate conditions.
		private IEnumerable<string> GetGridConditions()
		{
			FiltersNode filters = this.GetChildByType<FiltersNode>();

			if (filters != null && !filters.Children.IsEmpty())
			{
				// As in the conditions property, empty filter conditions are skipped here.
				foreach (string c in filters.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data).Where(c => !string.IsNullOrEmpty(c)))
				{
					yield return c;
				}
			}

			if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data))
			{
				foreach (string c in this.Conditions.Data.Split(';'))
				{
					yield return c;
				}
			}

			if (this.AdvancedConditions != null && !string.IsNullOrEmpty(this.AdvancedConditions.StrCode))
			{
				foreach (string c in this.AdvancedConditions.StrCode.Split(';'))
				{
					yield return c;
				}
			}
		}

		// Emits a For each over the base transaction (or an inferred base) with the same
		// LoadCount/LoadRow window as the data provider grid. It also exits the loop as soon as
		// LoadCount passes start plus count, so later records are not read.
		private string GenerateLoadMethodInferredForeach()
		{
			SDForm sdPanel = this.FormDesignerPart.RootElement as SDForm;
			Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.AttributesNode attNode = this.GetChildByType<Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.AttributesNode>();
			StringBuilder sbLoadNode = new StringBuilder();

			sbLoadNode.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId("LoadCount")));
			if (attNode != null && this.SummaryLocation == SummaryLocation_Enum.Top)
			{
				sbLoadNode.AppendLine(string.Format("If &{0} = 0", sdPanel.GetVariableNameFromId("start")));
				sbLoadNode.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
				sbLoadNode.AppendLine("Load");
				sbLoadNode.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
				sbLoadNode.AppendLine("EndIf");
			}

			// The leading line break places the For each on a new line after any top summary
			// block.
			if (this.BaseTrn != null)
				sbLoadNode.AppendLine(string.Format("\r\nFor each {0}", this.BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model)));
			else
				sbLoadNode.AppendLine("\r\nFor each");

			// Each condition becomes its own where line, in the order GetGridConditions yields
			// them.
			foreach (string condition in this.GetGridConditions())
				sbLoadNode.AppendLine(string.Format("where {0}", condition));

			// The defined by clause is written on its own line, before the LoadCount increment.
			if(this.DefinedBy != null && !string.IsNullOrEmpty(this.DefinedBy.Data))
				sbLoadNode.AppendLine(string.Format("\r\n\t\tdefined by {0}", this.DefinedBy.Data));

			sbLoadNode.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
			sbLoadNode.AppendLine(string.Format("&{0} = True", this.GetVariableNameFromId("LoadRow")));
			this.AppendInitializeInGridItemsCode(sbLoadNode);
			this.AppendSpecificLoadCode(sbLoadNode);

			UserMethodGeneratorHelper userHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sbLoadNode.AppendLine(userHelper.GetUserSectionStart());
			sbLoadNode.AppendLine(userHelper.GetUserSectionEnd());
			sbLoadNode.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			sbLoadNode.AppendLine(string.Format("If &{0} = True", this.GetVariableNameFromId("LoadRow")));
			sbLoadNode.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", this.GetVariableNameFromId("LoadCount"), sdPanel.GetVariableNameFromId("start"), sdPanel.GetVariableNameFromId("count")));
			sbLoadNode.AppendLine("Load");
			sbLoadNode.AppendLine("Else");
			// Records before the window fall through without a Load. Past the window the loop
			// stops: with start 10 and count 5, the record counted 16 triggers Exit.
			sbLoadNode.AppendLine(string.Format("If  &{0} > &{1} + &{2}", this.GetVariableNameFromId("LoadCount"), sdPanel.GetVariableNameFromId("start"), sdPanel.GetVariableNameFromId("count")));
			sbLoadNode.AppendLine("Exit");
			sbLoadNode.AppendLine("EndIf");
			sbLoadNode.AppendLine("EndIf");
			sbLoadNode.AppendLine("Else");
			// A row rejected through LoadRow gives back its count, so it is not included in the
			// window.
			sbLoadNode.AppendLine(string.Format("&{0} -= 1", this.GetVariableNameFromId("LoadCount")));
			sbLoadNode.AppendLine("EndIf");
			sbLoadNode.AppendLine("EndFor");

			if (attNode != null && this.SummaryLocation == SummaryLocation_Enum.Bottom)
			{
				// The bottom summary is added only when the loop did not fill the page. Example:
				// start 0, count 10 and 7 loaded rows gives 7 < 10, so the summary row is loaded.
				sbLoadNode.AppendLine(string.Format("If &{0} < &{1} + &{2}", this.GetVariableNameFromId("LoadCount"), sdPanel.GetVariableNameFromId("count"), sdPanel.GetVariableNameFromId("start")));
				sbLoadNode.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
				sbLoadNode.AppendLine("Load");
				sbLoadNode.AppendLine("EndIf");
			}
			return sbLoadNode.ToString();
		}

		// Emits no For each. For this kind, conditions and orders reach the layout's grid data
		// through GenerateGridConditionsPropertyValue and AppendGridData instead.
		private string GenerateLoadMethodWithBaseTable()
		{
			StringBuilder sbLoadNode = new StringBuilder();
			this.AppendSpecificLoadCode(sbLoadNode);

			UserMethodGeneratorHelper userHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sbLoadNode.AppendLine(userHelper.GetUserSectionStart());
			sbLoadNode.AppendLine(userHelper.GetUserSectionEnd());
			sbLoadNode.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			return sbLoadNode.ToString();
		}

		#endregion

		#region BaseDesignerNodeService ICommandFactory

		// Always returns true here, so GenerateDefaultActionMethod always produces a body.
		public bool ShouldGenerateDefaultAction()
		{
			return true;
		}

		[BaseDesignerNodeMethodImplementer("UserDefaultAction")]
		public string GenerateDefaultActionUserMethod()
		{
			return string.Empty;
		}

		// The body holds the DefaultAction user section followed by a Do of the UserDefaultAction
		// subroutine.
		[BaseDesignerNodeMethodImplementer("DefaultAction")]
		public string GenerateDefaultActionMethod()
		{
			if (this.ShouldGenerateDefaultAction())
			{
				StringBuilder sbDefaultAction = new StringBuilder();
				UserMethodGeneratorHelper userHelper = new UserMethodGeneratorHelper("DefaultAction");
				sbDefaultAction.AppendLine(userHelper.GetUserSectionStart());
				sbDefaultAction.AppendLine(userHelper.GetUserSectionEnd());
				sbDefaultAction.AppendLine("Do " + this.GetEventNameFromId("UserDefaultAction"));

				return sbDefaultAction.ToString();
			}

			return null;
		}

		#endregion

		#region BaseDesignerNodeService IUserMethodParametersGenerator

		// Returns no parameters for any method definition.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// Returns false for every method definition.
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		#endregion

		#region Information

		// Precedence runs GridSDT, then DataProvider, then grid attributes, then grid variables.
		// For example, a grid with both GridSDT and DataProvider set is an SDTGrid.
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
					// Only variables based on an attribute and marked LoadFromAttribute switch the
					// grid to an inferred For each. Other variables give the plain
					// WithoutBaseTable kind.
					if (this.GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.Attribute && varNode.LoadFromAttribute))
						return GridType_Enum.WithoutBaseTableForEachInfered;
					else
						return GridType_Enum.WithoutBaseTable;
				}
				else
				{
					return GridType_Enum.WithoutBaseTable;
				}
			}
		}

        // Returns null for every kind except WithBaseTable. It writes each non-empty filter
        // condition followed by ';' on its own line, then the Conditions text unchanged, so an
        // empty result is "".
        public string GenerateGridConditionsPropertyValue()
        {
			if (this.GridType != GridType_Enum.WithBaseTable)
				return null;

            StringBuilder sb = new StringBuilder();

            FiltersNode filters = this.GetChildByType<FiltersNode>();

            if (filters != null && filters.GetChildrenByType<FilterNode>().Count() > 0)
            {
				foreach (FilterNode f in filters.GetChildrenByType<FilterNode>())
				{
					if (string.IsNullOrEmpty(f.Condition.Data))
						continue;

					sb.AppendLine(f.Condition.Data + ";");
				}
            }

			if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data))
				sb.AppendLine(this.Conditions.Data);

            return sb.ToString();
        }

        // Yields lazily, by grid kind. The ids passed to FormVariable match the VariableDef
        // attributes on the class and the names used in the generated Load code.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
			GridType_Enum gridType = this.GridType;
			Variable var;
			SDT sdtObject;

			if (gridType == GridType_Enum.DataProviderGrid)
			{
				Jalnora.Architecture.Common.Objects.KBModel model = this.FormDesignerPart.Model;
				// The item variable's type comes from the provider's OutputSDT. With
				// OutputCollection true the variable is defined on the SDT itself; otherwise it is
				// defined on the root's collection item level.
				sdtObject = ((DataProvider)this.DataProvider.GetKBObject(model)).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
				bool hasCollection = this.DataProvider.GetKBObject(model).GetPropertyValue<bool>("OutputCollection");
				var = new Variable(varsPart);

				if (hasCollection)
					VariableDefinitionHelper.DefineVariableOnSDT(var, sdtObject);
				else
					VariableDefinitionHelper.DefineVariableOnSDTLevel(var, sdtObject, sdtObject.SDTStructure.Root.CollectionItemName);

				yield return new FormVariable(var, "DataProviderSdtItem");
			}

			// LoadCount and LoadRow are declared only for the two kinds whose Load code uses them.
			if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
			{
				var = new Variable(varsPart);
				var.Type = eDBType.NUMERIC;
				yield return new FormVariable(var, "LoadCount");

				var = new Variable(varsPart);
				var.Type = eDBType.Boolean;
				yield return new FormVariable(var, "LoadRow");
			}

			// The SDT variable is declared only when GridSDT is set and LevelGridSDT is empty.
			if (this.GridDefinesSDT())
			{
				var = new Variable(varsPart);
				sdtObject = this.GridSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
				VariableDefinitionHelper.DefineVariableOnSDT(var, sdtObject);
				yield return new FormVariable(var, "SDTVariable");
			}

			// ItemSelected is declared only when the layout contains a selection variable.
			if (this.ContainsSelectionVariableInLayout())
			{
				var = new Variable(varsPart);
				var.Type = eDBType.Boolean;
				yield return new FormVariable(var, "ItemSelected");
			}
        }

		// These are the kinds whose Load code or usage tips rely on the panel's start and count
		// variables.
		public bool RequiresPagingVariables()
		{
			GridType_Enum gridType = this.GridType;
			return gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid;
		}

		// Search variables need an OnDemand FiltersNode with at least one FilterNode.
		// RequiresSearchAction below needs only the OnDemand mode.
		public bool RequiresSearchVariables()
		{
			var filterNode = this.GetChildByType<FiltersNode>();
			if (filterNode != null)
			{
				return filterNode.VisualizationMode == VisualizationModeEnum.OnDemand && !filterNode.GetChildrenByType<FilterNode>().IsEmpty();
			}
			return false;
		}

		public bool RequiresSearchAction()
		{
			var filterNode = this.GetChildByType<FiltersNode>();
			return filterNode != null && filterNode.VisualizationMode == VisualizationModeEnum.OnDemand;
		}

        // Writes the grid data block: conditions from GenerateGridConditionsPropertyValue, then an
        // orders section, then a search section. Both sections are always opened and closed, even
        // when empty.
        internal void AppendGridData(StringBuilder sb)
        {
            FiltersNode filters = this.GetChildByType<FiltersNode>();
			OrdersNode orders = this.GetChildByType<OrdersNode>();

			sb.Append(SDLayoutHelper.BeginGridData(this.GetControlNameFromId("Grid"), this.GenerateGridConditionsPropertyValue()));

			sb.Append(SDLayoutHelper.BeginGridDataOrders());
			if (orders != null)
			{
				// Each order option lists its attributes with an ascending flag, in the order the
				// option yields them.
				foreach (OrderOption o in orders.GecyviLorptions())
				{
					sb.Append(SDLayoutHelper.BeginGridDataOrder(o.Description));
					foreach ((Jalnora.Genexus.Common.Objects.Attribute attr, bool ascending) in o.Attributes)
					{
						sb.Append(SDLayoutHelper.GridDataOrderAttribute(attr, ascending));
					}
					sb.Append(SDLayoutHelper.EndGridDataOrder());
				}
			}
			sb.Append(SDLayoutHelper.EndGridDataOrders());

			sb.Append(SDLayoutHelper.BeginGridDataSearch());
			// Filter variables are listed for search only in OnDemand mode. Fixed-position filters
			// are placed in the layout by GetLayout instead.
			if (filters != null && !filters.Children.IsEmpty() && filters.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				foreach (FilterNode filter in filters.GetChildrenByType<FilterNode>())
				{
					sb.Append(SDLayoutHelper.GridDataAttribute(string.Format("&{0}", filter.GetVariableNameFromId("FilterVariable")), filter.Name));
				}
			}
			sb.Append(SDLayoutHelper.EndGridDataSearch());

            sb.Append(SDLayoutHelper.EndGridData());
        }

		// Example: if the main SDT variable is Orders_SDT and LevelGridSDT is Lines, the result is
		// "&Orders_SDT.Lines".
		internal string GetSDTCollection()
		{
			string mainSDT = "&" + this.GetMainSDT();

			if (!string.IsNullOrEmpty(this.LevelGridSDT))
			{
				return mainSDT + "." + this.LevelGridSDT;
			}

			return mainSDT;
		}

		// Resolves the SDT variable name by walking up through definer nodes. A grid that defines
		// its own SDT ends the walk, an attributes node supplies its level SDT, and any other
		// definer raises the designer exception.
		internal string GetMainSDT()
		{
			if (this.GridDefinesSDT())
				return this.GridSDTVariableName();

			var sdtDefiner = SDTHandlingHelper.GetSDTDefinerNode(this);

			if (sdtDefiner is BaseGridNode)
			{
				return (sdtDefiner as BaseGridNode).GetMainSDT();
			}
			else if (sdtDefiner is AttributesNode)
			{
				return (sdtDefiner as AttributesNode).GetLevelSDT();
			}
			else
			{
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(this.BasedOnSdtObject, this.LevelGridSDT)));
			}
		}

		// True only for an SDTGrid whose LevelGridSDT is empty. A grid with a level uses a member
		// of an SDT defined elsewhere.
		internal bool GridDefinesSDT()
		{
			if (this.GridType != GridType_Enum.SDTGrid)
				return false;

			if (string.IsNullOrEmpty(this.LevelGridSDT))
				return true;

			return false;
		}

		internal string GridSDTVariableName()
		{
			return this.GetVariableNameFromId("SDTVariable");
		}

		#endregion

		#region BaseDesignerNode

		// Data provider grids get only the member-name check. Every other kind fails validation
		// only when it has an OrdersNode without being WithBaseTable.
		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			if (this.GridType == GridType_Enum.DataProviderGrid)
				return this.ValidateDataProviderGrid(output);

			if (this.GridType != GridType_Enum.WithBaseTable && this.HasChildNodeType(typeof(OrdersNode)))
			{
				output.Add(new Jalnora.Common.Diagnostics.OutputError(LanviRa.Resources.Messages.OnlyGridsWithBaseTableCanContainOrdersInSD, Jalnora.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			return true;
		}

		// Checks every grid variable marked LoadFromDataProvider rather than stopping at the first
		// mismatch, so each missing SDT member gets its own error.
		private bool ValidateDataProviderGrid(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			var validNames = this.GetValidNamesFromDataProvider();

			bool res = true;
			foreach (IGridVariableNode varNode in this.GridVariables)
			{
				if (varNode.LoadFromDataProvider && !validNames.Contains(varNode.InternalName))
				{
					res = false;
					output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(LanviRa.Resources.Messages.VariableDoesNotMatchSDTMember,
						varNode.InternalName, this.DataProvider.GetFullQualifiedName(this.FormDesignerPart.Model))));
				}
			}

			return res;
		}

		// Collects the names of leaf items of the provider's output SDT. List.Contains compares
		// them with case-sensitive ordinal equality.
		private List<string> GetValidNamesFromDataProvider()
		{
			List<String> vars = new List<string>();
			var model = this.FormDesignerPart.Model;

			foreach(SDTItem item in (((DataProvider)this.DataProvider.GetKBObject(model)).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT).SDTStructure.Root.GetItems<SDTItem>().Where(i => i.IsLeafItem))
			{
				vars.Add(item.Name);
			}

			return vars;
		}

		#endregion
    
		public override int GetHelpPageId()
        {
			return 20912;
        }
    }
}
