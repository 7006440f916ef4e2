/*
 * Holds the behavior shared by designer grid nodes: it decides what kind of grid this is from its
 * data source, exposes the properties that describe that source, and turns the node and its
 * filter, order and attribute children into layout XML, grid data markup, declared variables and
 * generated event source. GridType is the hub, choosing SDT, data provider, base table, inferred
 * For Each or no-table, and validation, Load generation, variable declaration and paging checks
 * all branch on it. Variable, control and event names come from ids declared in the class
 * attributes, resolved through GetVariableNameFromId, GetControlNameFromId and GetEventNameFromId,
 * so generated Load code and the variables from GetVariables must use the same ids. The paging
 * variables start and count are read from the root SDForm.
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
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts.SDT;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;

using LanviRa.Resources;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// Class that represents a grid (or any entity that's similar to a grid, such as a TransactionSQJ).
	/// </summary>
	[ControlDef("Grid", ControlType_Enum.Grid, ControlVisibilityType_Enum.InGenXpert, "{InternalName}", false)]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.InGenXpert, "DP_SDT_ITEM_{InternalName}", true)]
	[ControlDef("GridFilter", ControlType_Enum.Grid, ControlVisibilityType_Enum.InGenXpert, "GridFilter_{InternalName}", false)]
	[ControlDef("GridSummary", ControlType_Enum.Grid, ControlVisibilityType_Enum.InGenXpert, "GridSummary_{InternalName}", false)]
	[VariableDef("ItemSelected", VariableVisibilityType_Enum.InGenXpert, "ItemSelected_{InternalName}", true)]
	[VariableDef("LoadRow", VariableVisibilityType_Enum.InGenXpert, "LoadRow_{InternalName}", true)]
	[MethodDef("SubLoadRowVars", MethodType_Enum.SubroutineUser, MethodVisibilityType_Enum.Internal, "'U_LoadRowVars{InternalName}'", false)]
	[MethodDef("DefaultAction", MethodType_Enum.EventSystem, MethodVisibilityType_Enum.Private, "'E_GridDefaultAction{InternalName}'", false)]
	[MethodDef("UserDefaultAction", MethodType_Enum.SubroutineUser, MethodVisibilityType_Enum.Internal, "'U_GridDefaultAction{InternalName}'", false)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.InGenXpert, "{InternalName}_SDT", true)]
	[MethodDef("Load", MethodType_Enum.EventSystem, MethodVisibilityType_Enum.Private, "{InternalName}.Load", false)]
	[VariableDef("LoadCount", VariableVisibilityType_Enum.InGenXpert, "LoadCount_{InternalName}", true)]
	public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
	{
		// Shows the grid's InternalName in the designer when it has one; an empty or null name
		// falls back to the base caption.
		public override string InternalCaption
		{
			get { return (!String.IsNullOrEmpty(InternalName)) ? InternalName : base.InternalCaption; }
		}

		#region IGetCommands Members

		// Iterator yielding a single layout-change command; a new command instance is created on
		// each enumeration.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new Commands.CommandChangeGridLayout();
		}

		#endregion
		#region IGridCommonProperties Members

		/// <summary>
		/// Gets or sets page in which this grid will be shown.
		/// </summary>
		[DefaultValue("<default>")]
		[NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
		public string Page
		{
			// Stored in the node's property bag under the key Page; the property definition allows
			// <default>, <unlimited> or any other text.
			get { return this.GetPropertyValue<string>("Page"); }
			set { this.SetPropertyValue("Page", value); }
		}
		/// <summary>
		/// Gets and sets the conditions applied to the load of each record
		/// </summary>
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		[DefaultValue("")]
		public ConditionType Conditions
		{
			// Holds ';'-separated condition text: GenerateGridConditionsPropertyValue copies it
			// as-is for base-table grids, and GetGridConditions splits it into where clauses for
			// inferred For Each grids.
			get { return this.GetPropertyValue<ConditionType>("Conditions"); }
			set { this.SetPropertyValue("Conditions", value); }
		}

		#endregion

		#region IGridDataSourceProperties Members

		/// <summary>
		/// Gets and sets the Advanced Conditions expresion to affect grid's query
		/// </summary>
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
        [DefaultValue("")]
		public Code AdvancedConditions
		{
			// Like Conditions, this code is split on ';' by GetGridConditions, and each piece
			// becomes a where clause after the filter and plain conditions.
			get { return this.GetPropertyValue<Code>("AdvancedConditions");	}
			set { this.SetPropertyValue("AdvancedConditions", value); }
		}

		/// <summary>
		/// Gets and sets the attributes that define the grid's query
		/// </summary>
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		public ParseAttributesList DefinedBy
		{
			// Its Data text, when non-empty, is emitted as the defined by clause of the inferred
			// For Each.
			get { return this.GetPropertyValue<ParseAttributesList>("DefinedBy"); }
			set { this.SetPropertyValue("DefinedBy", value); }
		}



		/// <summary>
		/// Gets and sets the data provider.
		/// </summary>
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
		[Category("Data Source")]
		[NodePropertyDefinition]
		public KBObjectReference DataProvider
		{
			// Setting this makes GridType report a data provider grid unless GridSDT is also set,
			// since GridSDT is checked first.
			get { return this.GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { this.SetPropertyValue("DataProvider", value); }
		}
		
		/// <summary>
		/// Gets and sets the database table used by this grid.
		/// </summary>
		[Category("Data Source")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Transaction))]
		public KBObjectReference BaseTrn
		{
			// When set, the inferred For Each header names this transaction's full qualified name;
			// when null the header names no base.
			get { return this.GetPropertyValue<KBObjectReference>("BaseTrn"); }
			set { this.SetPropertyValue("BaseTrn", value); }
		}
		/// <summary>
		/// Gets and sets the SDT used by this grid.
		/// </summary>
		[NodePropertyDefinition]
		[Category("SDT")]
		[KBObjectReferenceSettings(typeof(SDT))]
		public KBObjectReference GridSDT
		{
			// Any non-null value makes GridType return SDTGrid, ahead of every other source.
			get { return this.GetPropertyValue<KBObjectReference>("GridSDT"); }
			set { this.SetPropertyValue("GridSDT", value); }
		}	
		
		/// <summary>
		/// Gets and sets the SDT used by this grid, to be used in the model source code
		/// </summary>
		public SDT BasedOnSdtObject
		{
			get
			{
				// Resolves the reference against the form's model; yields null when no SDT is
				// referenced or the resolved object is not an SDT.
				return (GridSDT != null) ? GridSDT.GetKBObject(FormDesignerPart.Model) as SDT : null;
			}
		}


		/// <summary>
		/// Gets and sets the level inside the SDT used by this grid.
		/// </summary>
		[Category("SDT")]
		[NodePropertyDefinition]
		public string LevelGridSDT
		{
			// When empty, an SDT grid declares its own SDT variable (see GridDefinesSDT); when
			// set, GetSDTCollection appends it as a member path to the main SDT.
			get	{ return this.GetPropertyValue<string>("LevelGridSDT"); }
			set { this.SetPropertyValue("LevelGridSDT", value); }
		}

		/// <summary>
		/// Gets or sets the visibility of grid's summary
		/// </summary>
		[Category("Grid Summary")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public SummaryLocation_Enum SummaryLocation
		{
			// Top emits a summary row before the data on the first page; Bottom emits it after the
			// loop when the page is not filled. Read only when the grid has an AttributesNode
			// child.
			get	{ return this.GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }
			set	{ this.SetPropertyValue("SummaryLocation", value); }
		}
		#endregion
		#region INodeIsVisibleProperty Members

		// Answers the designer's visibility query per property name; any property not handled
		// below stays visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "SummaryLocation")
			{
				// The summary only has columns to show when an attributes child exists.
				return (GetChildByType<AttributesNode>() != null);
			}
			
			if (propertyName == "BaseTrn")
			{
				if (DataProvider == null) // solo en grillas clásicas.
				{
                    return !GridAttributes.IsEmpty(); // El base table configuratle solo se muestra si la grilla tiene atributos propios.
				}
				return false; // en grillas inferidas no se muestra BaseTable, siempre es la DP.
			}

			return true;
		}

		#endregion

		#region ISDLayoutGenerator Members

		// With fixed-position filters that have at least one child, the filter layout and the grid
		// layout go into a two-row table named after the GridFilter control, filters on top;
		// otherwise only the grid layout is returned.
		public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			FiltersNode filtersNode;
			if (
				(filtersNode = this.GetChildByType<FiltersNode>()) != null 
				&& !filtersNode.Children.IsEmpty()
				&& filtersNode.VisualizationMode == VisualizationModeEnum.FixedPosition)
            {
                StringBuilder sb = new StringBuilder();

                sb.Append(Helpers.SDLayoutHelper.BeginTable(this.GetControlNameFromId("GridFilter"), null, null));
                sb.Append(Helpers.SDLayoutHelper.BeginTableRow());
                sb.Append(Helpers.SDLayoutHelper.BeginTableCell());

                sb.Append(filtersNode.GetLayout(s, layoutRoot));

                sb.Append(Helpers.SDLayoutHelper.EndTableCell());
                sb.Append(Helpers.SDLayoutHelper.EndTableRow());
                sb.Append(Helpers.SDLayoutHelper.BeginTableRow());
                sb.Append(Helpers.SDLayoutHelper.BeginTableCell());

                // The second row holds the grid with its attribute columns merged in by
                // GetGridLayout.
                sb.Append(GetGridLayout(s, layoutRoot));

                sb.Append(Helpers.SDLayoutHelper.EndTableCell());
                sb.Append(Helpers.SDLayoutHelper.EndTableRow());
                sb.Append(Helpers.SDLayoutHelper.EndTable());
                return sb.ToString();
            }
            return this.GetGridLayout(s, layoutRoot);
		}
		/// <summary>
		/// Gets the search button layout
		/// </summary>
		/// <param name="s"></param>
		/// <returns>Search button layout</returns>
		internal string GetSearchButtonLayout(System.Xml.XmlNode layoutRoot, LayoutSize s)
		{
			// Se obtiene el Settings para saber cuál es la imagen del botón
			Nodes.Settings.SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<Nodes.Settings.SDPanelDesignerSettings>();
			// Requires a FiltersNode child: its ShowFilters control and event name the action, and
			// the image comes from the panel designer settings.
			FiltersNode node = this.GetChildByType<FiltersNode>();

			return
				Helpers.SDLayoutHelper.BeginActionBarItem(Helpers.ToolbarActionPriority.High) +
				Helpers.SDLayoutHelper.Action(node.GetControlNameFromId("ShowFilters"), node.GetEventNameFromId("ShowFilters"), 0, 0, String.Empty,
											true, Helpers.InvisibleModeEnum.CollapseSpace, true,
											settings.ShowFiltersActionImage, null, Helpers.ImagePositionEnum.AboveText, null) +
				Helpers.SDLayoutHelper.EndActionBarItem();
		}
		/// <summary>
		/// Obtiene el layout de la grilla
		/// </summary>
		/// <param name="s">Tamaño</param>
		/// <param name="layoutRoot">Root</param>
		/// <returns>Layout de la grilla</returns>
		private string GetGridLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			// The content layout must parse as one XML document containing a grid element for the
			// attribute columns to be merged in below.
			string layot = this.GetGridContentLayout(s, layoutRoot);

			AttributesNode attributesNode;

			if ((attributesNode = this.GetChildByType<AttributesNode>()) != null) // Si tiene atributos
			{
				XmlDocument doc = new XmlDocument();
				doc.InnerXml = layot;
				// Takes the first grid element anywhere in the document; the column layout is
				// appended after its existing children, so columns follow whatever the content
				// layout already put there.
				XmlNode node = doc.SelectSingleNode("//grid");

				string colsLayout = attributesNode.GetLayout(s, layoutRoot);
				node.InnerXml = node.InnerXml + colsLayout;


				// Without an attributes child the content layout is returned as produced, without
				// parsing.
				return doc.InnerXml;
			}
			return layot;

		}
		#endregion

		#region IMethodsGenerator Members

		/// <summary>
		/// Generates the LoadRowVars subroutine
		/// </summary>
		/// <returns></returns>
		[BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
		public string GenerateLoadRowVarsSubroutine()
		{
			// Returns empty, so the SubLoadRowVars subroutine body starts empty; generated Load
			// code calls it after the user section.
			return string.Empty;
		}

		/// <summary>
		/// Performs an in depth validation of the node's data
		/// </summary>
		/// <returns></returns>
		protected override bool InternalValidateData(OutputMessages output)
		{
			// Data provider grids get only the variable-name check and return before the orders
			// rule below.
			if (GridType == GridType_Enum.DataProviderGrid)
			{
				return ValidateDataProviderGrid(output);
			}
			// Only base-table grids may hold an OrdersNode; an SDT, inferred For Each or no-table
			// grid with orders reports one error and fails.
			if (GridType != GridType_Enum.WithBaseTable && HasChildNodeType(typeof(OrdersNode)))
			{
				output.Add(new OutputError(Messages.OnlyGridsWithBaseTableCanContainOrdersInSD, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}


		/// <summary>
		/// Validates the data provider grid
		/// </summary>
		/// <returns></returns>
		private bool ValidateDataProviderGrid(OutputMessages output)
		{
			// Every offending variable is reported, not just the first; any mismatch turns the
			// result false.
			bool result = true;
			List<string> names = GetValidNamesFromDataProvider();
			foreach (IGridVariableNode varNode in GridVariables)
			{
				// Variables not loaded from the data provider are outside this check.
				if (!varNode.LoadFromDataProvider)
				{
					continue;
				}
				// Matching is exact and case-sensitive against the leaf item names of the
				// provider's output SDT root level.
				if (names.Contains(varNode.InternalName))
				{
					continue;
				}
				result = false;
				output.Add(new OutputError(String.Format(Messages.VariableDoesNotMatchSDTMember, varNode.InternalName, this.DataProvider.GetFullQualifiedName(this.FormDesignerPart.Model))));
			}
			return result;
		}

		/// <summary>
		/// Gets the valid names that a grid can have according to its data provider
		/// </summary>
		/// <returns></returns>
		private List<string> GetValidNamesFromDataProvider()
		{
			List<string> dpItems = new List<string>();
			KBModel model = FormDesignerPart.Model;
			// Reads the data provider's OutputSDT property and takes the root level of that SDT;
			// DataProvider must be set and resolve in the model.
			SDTLevel outputSdt = (((PropertiesObject)DataProvider.GetKBObject(model)).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT).SDTStructure.Root;
			// Only leaf items count. Example: root items Id, Name and a sub-level Lines give the
			// list Id, Name.
			foreach (SDTItem item in outputSdt.GetItems<SDTItem>().Where(i => i.IsLeafItem))
			{
				dpItems.Add(item.Name);
			}
			return dpItems;
		}

		[BaseDesignerNodeMethodImplementer("Load")]
		public string GenerateLoadMethod()
		{
			// Dispatches on the kind computed by GridType; a value not listed returns null,
			// meaning no Load body.
			switch (this.GridType)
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
		/// <summary>
		/// Generates the load method for a datapovider grid
		/// </summary>
		/// <returns></returns>
		private string GenerateLoadMethodDataProviderGrid()
		{
			AttributesNode attributesNode = GetChildByType<AttributesNode>();
			SDForm form = FormDesignerPart.RootElement as SDForm;
			Jalnora.Genexus.Common.Objects.DataProvider dataProvider = DataProvider.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider;
			// An unresolvable provider reference stops generation with a designer exception before
			// any text is built.
			if (dataProvider == null)
			{
				throw new Exception.SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);
			}
			StringBuilder sb = new StringBuilder();
			// LoadCount counts rows handled in one run of the generated Load code and drives
			// client-side paging and the bottom summary; it is reset at the start of every run.
			sb.AppendLine(String.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));
			// On the first page (start = 0) the summary layout is loaded before any data and
			// counted, so it takes a slot: with count 10, data rows get LoadCount 2 to 10, nine
			// rows beside the summary.
			if (attributesNode != null && this.SummaryLocation == SummaryLocation_Enum.Top)
			{
				sb.AppendLine(String.Format("If &{0} = 0", form.GetVariableNameFromId("start")));
				sb.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine(String.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}
			// Iterates the provider's output through Udp with arguments from
			// GenerateParameterOrdering; each item lands in the DataProviderSdtItem variable
			// declared in GetVariables.
			sb.AppendLine(String.Format("For &{0} in {1}.Udp({2})", GetVariableNameFromId("DataProviderSdtItem"), dataProvider.Name, GenerateParameterOrdering(dataProvider)));
			sb.AppendLine(String.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
			// LoadRow starts True for each row and is tested after SubLoadRowVars runs, so code in
			// that subroutine can set it False to drop the row.
			sb.AppendLine(String.Format("&{0} = True", GetVariableNameFromId("LoadRow")));
			// Initializers come before the type-specific code and the user section, so both see
			// the defaults already set.
			AppendInitializeInGridItemsCode(sb);
			AppendSpecificLoadCode(sb);
			UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userMethodHelper.GetUserSectionStart());
			sb.AppendLine(userMethodHelper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
			// Without paging parameters the provider returns all rows and paging happens here: a
			// row loads only when LoadCount is in (start, start + count], or when count is 0.
			// Example: start 10, count 10 loads rows 11 to 20. A dropped row gives its LoadCount
			// back.
			if (!ParametersHelper.ContainsPagingParameters(dataProvider))
			{
				sb.AppendLine(String.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
				sb.AppendLine(String.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("start"), form.GetVariableNameFromId("count")));
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
				sb.AppendLine("Else");
				sb.AppendLine(String.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}
			else
			{
				// With paging parameters the provider already returns only the requested page, so
				// each row it yields is loaded.
				sb.AppendLine("Load");
			}
			sb.AppendLine("EndFor");
			if (attributesNode != null)
			{
				if (this.SummaryLocation == SummaryLocation_Enum.Bottom)
				{
					// The bottom summary is added only when the rows read end before the page does,
					// i.e. on the last, partial page.
					sb.AppendLine(String.Format("If &{0} < &{1}" + (ParametersHelper.ContainsPagingParameters(dataProvider) ? "" : " + &{2}"), GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("count"), form.GetVariableNameFromId("start")));
					sb.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
					sb.AppendLine("Load");
					sb.AppendLine("EndIf");
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Appends the code to initialize the grid items to default
		/// </summary>
		/// <param name="sb"></param>
		private void AppendInitializeInGridItemsCode(StringBuilder sb)
		{
			// Reads GridType once and passes it to each grid variable, which emits its own
			// initialization text.
			GridType_Enum gridType = this.GridType;
			foreach (IGridVariableNode varNode in GridVariables)
			{
				sb.Append(varNode.InitializeGridVariable(gridType, this));
			}
		}
		/// <summary>
		/// Generates a parameters ordering for an SDT Udp
		/// </summary>
		/// <param name="dataProvider"></param>
		/// <returns></returns>
		private string GenerateParameterOrdering(Jalnora.Genexus.Common.Objects.DataProvider dataProvider)
		{
			// Builds the comma-separated Udp argument list from the provider's first signature, in
			// parameter order, or returns empty when there is no signature.
			SDForm form = (SDForm)FormDesignerPart.RootElement;
			Signature signature = dataProvider.GetSignatures().FirstOrDefault();
			if (signature != null)
			{
				// One slot per parameter except the return value, which the loop skips by name.
				string[] sb = new string[signature.ParametersCount - 1];
				int count = 0;
				foreach (Jalnora.Genexus.Common.Objects.Parameter parameter in signature.Parameters.Where(p => p.Name != "ReturnValue"))
				{
					// Parameters with a null Object take no slot, since count only advances inside
					// this branch.
					if (parameter.Object != null)
					{
						// Names are compared lowercased: OrderBy, Count and Skip map to the form's
						// OrderBy, count and start variables. Example: parameters (Skip, Count)
						// give '&' plus the start variable, then '&' plus the count variable.
						string name = parameter.Name.ToLowerInvariant();
						if (name == "orderby")
						{
							sb[count] = "&" + form.GetVariableNameFromId("OrderBy");
						}
						else if (name == "count")
						{
							sb[count] = "&" + form.GetVariableNameFromId("count");
						}
						else if (name == "skip")
						{
							sb[count] = "&" + form.GetVariableNameFromId("start");
						}
						else
						{
							// Any other parameter must match a filter whose InternalName equals
							// the candidate name from ParametersHelper; the first match supplies
							// the variable used in the Load event.
							FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
							if (filtersNode != null)
							{
								bool result = false;
								string candidateParameterName = ParametersHelper.CandidateParameterName(parameter);
								foreach (FilterNode filterNode in filtersNode.GetChildrenByType<FilterNode>())
								{
									if (filterNode.InternalName != candidateParameterName)
									{
										continue;
									}
									sb[count] = "&" + filterNode.GetVariableNameForLoadEvent();
									result = true;
									break;
								}
								if (!result)
								{
									// A filters node with no matching filter aborts generation,
									// naming the parameter.
									throw new Exception.SDPanelDesignerException(String.Format(Messages.ParameterValueNotFoundForParameter, parameter.Name));
								}
							}
						}
						count++;
					}
				}
				return String.Join(",", sb);
			}
			return String.Empty;
		}

		// SDT grids get no loop or paging here: only the type-specific code, the user section
		// markers and the call to SubLoadRowVars.
		private string GenerateLoadMethodSDTGrid()
		{
			StringBuilder sb = new StringBuilder();

			AppendSpecificLoadCode(sb);

			UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userMethodHelper.GetUserSectionStart());
			sb.AppendLine(userMethodHelper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			return sb.ToString();
		}
		// Grids with no base table get a comment block in the generated source listing the
		// variables the user's load code can read, then the user section and the SubLoadRowVars
		// call; no type-specific load code is appended.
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

			UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userMethodHelper.GetUserSectionStart());
			sb.AppendLine(userMethodHelper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			return sb.ToString();
		}
		/// <summary>
		/// Gets the collection defined with the grid's conditions
		/// </summary>
		/// <returns></returns>
		private IEnumerable<string> GetGridConditions()
		{
			// Filter conditions come first, one per filter whose condition text is non-empty;
			// filters without a condition add nothing.
			FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
			if (filtersNode != null && !filtersNode.Children.IsEmpty())
			{
				foreach (string st in filtersNode.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data).Where(c => !String.IsNullOrEmpty(c)))
				{
					yield return st;
				}
			}
			// Conditions and advanced conditions are split on ';' so each piece becomes its own
			// where clause; filter conditions come first, one per filter with a condition.
			if (Conditions != null && !String.IsNullOrEmpty(Conditions.Data))
			{
				foreach (string st in Conditions.Data.Split(';'))
				{
					yield return st;
				}
			}
			if (this.AdvancedConditions != null && !String.IsNullOrEmpty(this.AdvancedConditions.StrCode))
			{
				foreach (string st in this.AdvancedConditions.StrCode.Split(';'))
				{
					yield return st;
				}
			}
		}
		// Emits a For each loop with where clauses from GetGridConditions and an optional defined
		// by clause, then the same LoadCount and LoadRow paging scheme as data provider grids,
		// plus an early exit once the page is full.
		private string GenerateLoadMethodInferredForeach()
		{
			StringBuilder sb = new StringBuilder();
			AttributesNode attributesNode = this.GetChildByType<AttributesNode>();
			SDForm form = (SDForm)FormDesignerPart.RootElement;

			sb.AppendLine(String.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));
			if (attributesNode != null && this.SummaryLocation == SummaryLocation_Enum.Top)
			{
				sb.AppendLine(String.Format("If &{0} = 0", form.GetVariableNameFromId("start")));
				sb.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine(String.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}

			UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
			if (this.BaseTrn != null)
			{
				// The leading line break puts a blank line before the loop header.
				sb.AppendLine(String.Format("\r\nFor each {0}", this.BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model)));
			}
			else
			{
				sb.AppendLine("\r\nFor each");
			}
			// Each condition becomes its own where line, ordered filters, Conditions, then
			// AdvancedConditions.
			foreach (string strCondition in GetGridConditions())
			{
				sb.AppendLine(String.Format("where {0}", strCondition));
			}
			if (DefinedBy != null && !String.IsNullOrEmpty(DefinedBy.Data))
			{
				// The leading tabs indent the clause under the loop header; the AppendLine after
				// it ends the line.
				sb.AppendFormat("\r\n\t\tdefined by {0}", DefinedBy.Data);
				sb.AppendLine();
			}
			sb.AppendLine(String.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
			sb.AppendLine(String.Format("&{0} = True", GetVariableNameFromId("LoadRow")));
			AppendInitializeInGridItemsCode(sb);
			AppendSpecificLoadCode(sb);

			sb.AppendLine(userMethodHelper.GetUserSectionStart());
			sb.AppendLine(userMethodHelper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
			sb.AppendLine(String.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
			// Same page window as the data provider branch. Example: start 0, count 10 loads rows
			// 1 to 10.
			sb.AppendLine(String.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("start"), form.GetVariableNameFromId("count")));
			sb.AppendLine("Load");
			sb.AppendLine("Else");
			// Once LoadCount passes start + count the page is full and Exit leaves the loop, so
			// later rows are not read. Example: start 0, count 10, row 11 exits.
			sb.AppendLine(String.Format("If  &{0} > &{1} + &{2}", GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("start"), form.GetVariableNameFromId("count")));
			sb.AppendLine("Exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			sb.AppendLine("Else");
			// A row dropped by SubLoadRowVars gives back its count, so it uses no slot in the page
			// window.
			sb.AppendLine(String.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			if (attributesNode != null)
			{
				if (this.SummaryLocation == SummaryLocation_Enum.Bottom)
				{
					// Adds the summary only when fewer rows were counted than the page end.
					// Example: start 10, count 10; if LoadCount ends at 15, 15 < 20 adds it, while
					// a full page exits at 21 and gets none.
					sb.AppendLine(String.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("count"), form.GetVariableNameFromId("start")));
					sb.AppendLine(String.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
					sb.AppendLine("Load");
					sb.AppendLine("EndIf");
				}
			}
			return sb.ToString();
		}

		// No loop or paging code is emitted for base-table grids; their conditions and orders
		// reach the layout through AppendGridData.
		private string GenerateLoadMethodWithBaseTable()
		{
			StringBuilder sb = new StringBuilder();

			AppendSpecificLoadCode(sb);

			UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("LoadRowVars");
			sb.AppendLine(userMethodHelper.GetUserSectionStart());
			sb.AppendLine(userMethodHelper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			return sb.ToString();
		}
		#endregion

		#region IMethodsGenerator Members


		/// <summary>
		/// Indicates if the grid should generate an actual body for the default action
		/// </summary>
		/// <returns></returns>
		public bool ShouldGenerateDefaultAction()
		{
			// Returns true, so the null branch of GenerateDefaultActionMethod is not reached.
			return true;
		}
		/// <summary>
		/// Generates the body of the user defined default action
		/// </summary>
		/// <returns></returns>
		[BaseDesignerNodeMethodImplementer("UserDefaultAction")]
		public string GenerateDefaultActionUserMethod()
		{
			// Empty body: the user's default-action subroutine starts empty.
			return String.Empty;
		}

		/// <summary>
		/// Generates the source for the combined method
		/// </summary>
		/// <returns></returns>
		[BaseDesignerNodeMethodImplementer("DefaultAction")]
		public string GenerateDefaultActionMethod()
		{
			// The generated DefaultAction event holds the user section markers and then calls the
			// UserDefaultAction subroutine.
			if (ShouldGenerateDefaultAction())
			{
				StringBuilder sb = new StringBuilder();
				UserMethodGeneratorHelper userMethodHelper = new UserMethodGeneratorHelper("DefaultAction");
				sb.AppendLine(userMethodHelper.GetUserSectionStart());
				sb.AppendLine(userMethodHelper.GetUserSectionEnd());
				sb.AppendLine("Do " + this.GetEventNameFromId("UserDefaultAction"));
				return sb.ToString();
			}
			return null;
		}

		/// <summary>
		/// Gets the parameters or return code of a builder's method
		/// </summary>
		/// <param name="method"></param>
		/// <returns></returns>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			// Null for every method, so builder methods get no generated parameters.
			return null;
		}

		/// <summary>
		/// Indicates if user parameters should be kept when updating the code of the builder's method
		/// </summary>
		/// <param name="methodDef"></param>
		/// <returns></returns>
		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			// False for every method, so user-edited parameters are not kept on regeneration.
			return false;
		}

		#endregion

		#region IMethodsGenerator Members

		// Order decides the kind: GridSDT, then DataProvider, then the grid's own attributes; the
		// remaining checks apply only to grids made of variables.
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
					return GridType_Enum.DataProviderGrid; // Tener ordenado por precedencia.
				}
				if (!GridAttributes.IsEmpty())
				{
					return GridType_Enum.WithBaseTable;
				}
				if (GridVariables.IsEmpty())
				{
					return GridType_Enum.WithoutBaseTable;
				}
				// A variable grid becomes an inferred For Each when at least one variable is based
				// on a procedure attribute and loaded from it; one such variable among plain ones
				// is enough. Otherwise it has no base table.
				if (GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.ProcedureAttribute && varNode.LoadFromAttribute))
				{
					return GridType_Enum.WithoutBaseTableForEachInfered;
				}
				return GridType_Enum.WithoutBaseTable;
			}
		}
		/// <summary>
		/// Obtains the value to write in the Conditions property
		/// </summary>
		/// <returns></returns>
		public string GenerateGridConditionsPropertyValue()
		{
			// Non-base-table grids return null, so no Conditions value is written; a base-table
			// grid with nothing to add gets an empty string.
			if (this.GridType != GridType_Enum.WithBaseTable)
			{
				return null;
			}

			StringBuilder sb = new StringBuilder();

			FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
			if (filtersNode != null && filtersNode.GetChildrenByType<FilterNode>().Count() > 0)
			{
				foreach (FilterNode filter in filtersNode.GetChildrenByType<FilterNode>())
				{
					if (!String.IsNullOrEmpty(filter.Condition.Data))
					{
						// Each filter condition goes on its own line ending in ';', followed by
						// the Conditions text unchanged. Example: filters a>1 and b<2 plus
						// Conditions c=3 give the lines a>1;, b<2; and c=3.
						sb.AppendLine(filter.Condition.Data + ";");
					}
				}
			}
            if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data))
			{
				sb.AppendLine(this.Conditions.Data);
			}
			return sb.ToString();
		}

		#endregion

		#region IVariablesGenerator Members

		// Lazily yields the variables this grid needs, each tagged with the id that Load and
		// layout code resolve through GetVariableNameFromId; the set depends on GridType.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			GridType_Enum gridType = this.GridType;
			if (gridType == GridType_Enum.DataProviderGrid)
			{
				KBModel model = this.FormDesignerPart.Model;
				SDT dpSDT = ((PropertiesObject)DataProvider.GetKBObject(model)).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
				// OutputCollection picks the item variable's type: the whole output SDT when true,
				// otherwise the root level's collection item.
				bool outCollection = ((PropertiesObject)DataProvider.GetKBObject(model)).GetPropertyValue<bool>("OutputCollection");
				Variable sdtVar = new Variable(varsPart);
				if (outCollection)
				{
					VariableDefinitionHelper.DefineVariableOnSDT(sdtVar, dpSDT);
				}
				else
				{
					VariableDefinitionHelper.DefineVariableOnSDTLevel(sdtVar, dpSDT, dpSDT.SDTStructure.Root.CollectionItemName);
				}
				yield return new FormVariable(sdtVar, "DataProviderSdtItem");
			}
			// LoadCount and LoadRow are declared for base-table, data provider and inferred For
			// Each grids.
			if (gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.DataProviderGrid || gridType == GridType_Enum.WithoutBaseTableForEachInfered)
			{
				Variable loadCountVar = new Variable(varsPart);
				// LoadCount is an integer and LoadRow a boolean, matching their use as row counter
				// and row flag in the generated Load code.
				loadCountVar.Type = eDBType.INT;
				yield return new FormVariable(loadCountVar, "LoadCount");
				Variable loadRowVar = new Variable(varsPart);
				loadRowVar.Type = eDBType.BOOLEAN;
				yield return new FormVariable(loadRowVar, "LoadRow");
			}
			// Only SDT grids without a level declare their own SDT variable; grids on a level
			// reach their data through GetMainSDT.
			if (this.GridDefinesSDT())
			{
				Variable sdtVariable = new Variable(varsPart);
				Jalnora.Genexus.Common.Objects.SDT sdt = this.GridSDT.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
				VariableDefinitionHelper.DefineVariableOnSDT(sdtVariable, sdt);
				yield return new FormVariable(sdtVariable, "SDTVariable");
			}
			// ItemSelected is declared only when the layout contains a selection variable.
			if (ContainsSelectionVariableInLayout())
			{
				Variable itemSelected = new Variable(varsPart);
				itemSelected.Type = eDBType.BOOLEAN;
				yield return new FormVariable(itemSelected, "ItemSelected");
			}
		}
		/// <summary>
		/// Gets a value indicating whether this instance requires paging variables.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance requires paging variables; otherwise, <c>false</c>.
		/// </value>
		public bool RequiresPagingVariables()
		{
			// True for base-table, no-table and data provider grids; SDT grids and inferred For
			// Each grids get false.
			GridType_Enum gridType = this.GridType;

			return (gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.WithoutBaseTable) ?
				true :
				(gridType == GridType_Enum.DataProviderGrid);
		}
		/// <summary>
		/// Indicates if this grid requires search variables
		/// </summary>
		/// <returns></returns>
		public bool RequiresSearchVariables()
		{
			FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
			if (filtersNode != null)
			{
				// Search variables are needed only for on-demand filters with at least one
				// FilterNode; fixed-position filters or no filters node give false.
				if (filtersNode.VisualizationMode == VisualizationModeEnum.OnDemand)
				{
					return !filtersNode.GetChildrenByType<FilterNode>().IsEmpty();
				}
			}
			return false;
		}
		/// <summary>
		/// Indicates if this grid requires a search action
		/// </summary>
		/// <returns></returns>
		public bool RequiresSearchAction()
		{
			FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
			// Unlike RequiresSearchVariables, an on-demand filters node asks for the action even
			// when it holds no filters.
			return filtersNode != null && filtersNode.VisualizationMode == VisualizationModeEnum.OnDemand;
		}

		#endregion

		#region IGridCommonVariables Members

		// Writes the grid data block: the Grid control name with conditions from
		// GenerateGridConditionsPropertyValue, then an orders section and a search section, both
		// emitted even when empty.
		internal void AppendGridData(StringBuilder sb)
		{
			FiltersNode filters = base.GetChildByType<FiltersNode>();
			OrdersNode gridOrders = base.GetChildByType<OrdersNode>();

			sb.Append(Helpers.SDLayoutHelper.BeginGridData(GetControlNameFromId("Grid"), GenerateGridConditionsPropertyValue()));
			sb.Append(Helpers.SDLayoutHelper.BeginGridDataOrders());
			if (gridOrders != null)
			{
				// Each order option becomes one order entry listing its attributes with their
				// ascending flags, in the option's own order.
				foreach (OrderOption order in gridOrders.GecyviLorptions())
				{
					sb.Append(Helpers.SDLayoutHelper.BeginGridDataOrder(order.Description));
					foreach ((Jalnora.Genexus.Common.Objects.Attribute, bool) tuple in order.Attributes)
					{
						Jalnora.Genexus.Common.Objects.Attribute attribute = tuple.Item1;
						bool ascending = tuple.Item2;
						sb.Append(Helpers.SDLayoutHelper.GridDataOrderAttribute(attribute, ascending));
					}
					sb.Append(Helpers.SDLayoutHelper.EndGridDataOrder());
				}
			}
			sb.Append(Helpers.SDLayoutHelper.EndGridDataOrders());
			sb.Append(Helpers.SDLayoutHelper.BeginGridDataSearch());
			// Search entries are added only for on-demand filters; each pairs the filter's
			// FilterVariable, prefixed with '&', with the filter's Name.
			if (filters != null && !filters.Children.IsEmpty() && filters.VisualizationMode == VisualizationModeEnum.OnDemand)
			{
				foreach (FilterNode filter in filters.GetChildrenByType<FilterNode>())
				{
					sb.Append(Helpers.SDLayoutHelper.GridDataAttribute(String.Format("&{0}", filter.GetVariableNameFromId("FilterVariable")), filter.Name));
				}
			}
			sb.Append(Helpers.SDLayoutHelper.EndGridDataSearch());
			sb.Append(Helpers.SDLayoutHelper.EndGridData());
		}


		#endregion

		#region ISDTGenerator Members

		/// <summary>
		/// Gets the collection representing the SDT Level in which the grid data will be found.
		/// </summary>
		/// <returns></returns>
		internal string GetSDTCollection()
		{
			// Example: if the main SDT variable is named Grid1_SDT and LevelGridSDT is Items, the
			// result is &Grid1_SDT.Items; with no level it is &Grid1_SDT.
			string gridSdtCollection = String.Format("&{0}", GetMainSDT());
			if (!String.IsNullOrEmpty(this.LevelGridSDT))
			{
				return String.Format("{0}.{1}", gridSdtCollection, this.LevelGridSDT);
			}
			else
			{
				return gridSdtCollection;
			}
		}
		/// <summary>
		/// Gets the grid's main SDT Variable's name
		/// </summary>
		/// <returns></returns>
		internal string GetMainSDT()
		{
			// A grid that defines its own SDT uses its SDTVariable; otherwise the name comes from
			// the node SDTHandlingHelper reports as the SDT definer.
			if (GridDefinesSDT())
			{
				return GridSDTVariableName();
			}
			BaseDesignerNode node = Helpers.SDTHandlingHelper.GetSDTDefinerNode(this);
			if (node is BaseGridNode)
			{
				// Another grid resolves its main SDT the same way, so nested grids walk up until a
				// defining grid or attributes node answers.
				return ((BaseGridNode)node).GetMainSDT();
			}
			if (node is AttributesNode)
			{
				return ((AttributesNode)node).GetLevelSDT();
			}
			// With neither a defining grid nor an attributes node, generation fails, naming this
			// grid and its SDT element.
			throw new Exception.SDPanelDesignerException(String.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, LevelGridSDT)));
		}
		/// <summary>
		/// Indicates if the grid defines an SDT on an SDT Panel
		/// </summary>
		/// <returns></returns>
		internal bool GridDefinesSDT()
		{
			// True only for SDT grids whose LevelGridSDT is empty.
			if (this.GridType == GridType_Enum.SDTGrid)
			{
				if (String.IsNullOrEmpty(LevelGridSDT))
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// The variable name used for an SDT given by a grid
		/// </summary>
		internal string GridSDTVariableName()
		{
			// Resolves the SDTVariable id declared on the class, the same id GetVariables yields
			// for the grid's SDT variable.
			return GetVariableNameFromId("SDTVariable");
		}

		#endregion

		// Returns a fixed help page id shared by grid nodes unless a subclass overrides it.
		public override int GetHelpPageId()
		{
			return 20912;
		}
	}
}
