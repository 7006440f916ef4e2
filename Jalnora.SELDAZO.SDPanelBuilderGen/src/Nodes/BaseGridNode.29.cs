/*
 * Abstract, partial base for a grid node in a panel designer. Its attributes declare the methods,
 * variables and controls that each grid exposes, with names built from InternalName. The GridType
 * property classifies the grid from which data sources are set: GridSDT, then DataProvider, then
 * grid attributes, then grid variables. That type decides which variables GetVariables declares,
 * which Load generator writes the event code as text, and which checks InternalValidateData runs.
 * Layout methods build XML strings that combine the filters, the grid content and the
 * AttributesNode summary. All state lives in the node's property bag and its child nodes
 * (FiltersNode, AttributesNode, OrdersNode), and GridType is recomputed on every read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Layouts;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Packages.Patterns.Nodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[MethodDef("Load", MethodType_Enum.Abstract, MethodVisibilityType_Enum.Private, "{InternalName}.Load", false)]
	[MethodDef("DefaultAction", MethodType_Enum.Abstract, MethodVisibilityType_Enum.Private, "'E_GridDefaultAction{InternalName}'", false)]
	[VariableDef("ItemSelected", VariableVisibilityType_Enum.Detail, "ItemSelected_{InternalName}", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Detail, "{InternalName}_SDT", true)]
	[VariableDef("LoadRow", VariableVisibilityType_Enum.Detail, "LoadRow_{InternalName}", true)]
	[ControlDef("Grid", ControlType_Enum.Grid, ControlVisibilityType_Enum.Detail, "{InternalName}", false)]
	[ControlDef("GridFilter", ControlType_Enum.Grid, ControlVisibilityType_Enum.Detail, "GridFilter_{InternalName}", false)]
	[ControlDef("GridSummary", ControlType_Enum.Grid, ControlVisibilityType_Enum.Detail, "GridSummary_{InternalName}", false)]
	[MethodDef("SubLoadRowVars", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_LoadRowVars{InternalName}'", false)]
	[MethodDef("UserDefaultAction", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_GridDefaultAction{InternalName}'", false)]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Detail, "DP_SDT_ITEM_{InternalName}", true)]
    [VariableDef("LoadCount", VariableVisibilityType_Enum.Detail, "LoadCount_{InternalName}", true)]
    public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, 
		ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
	{
        #region Properties
        public override string InternalCaption
        {
            // Falls back to the base caption only when InternalName is null or empty, so a named
            // grid shows its own name.
            get { return string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName; }
        }
        #endregion

        #region Commands
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Yields a single command, so this node contributes exactly one command to the
            // designer.
            yield return new CommandChangeGridLayout();
        }
        #endregion

        #region Node Properties

		// Like every node property below, the value is stored in the node property bag under the
		// property's own name; this one defaults to "<default>".
		[NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
		[DefaultValue("<default>")]
		public string Page
		{
			get { return GetPropertyValue<string>("Page"); }
			set { SetPropertyValue("Page", value); }
		}

		// Read as semicolon-separated text in two places: GetGridConditions splits it into
		// separate where clauses, and GenerateGridConditionsPropertyValue appends it whole.
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		[DefaultValue("")]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); }
		}

		// Only the inferred for-each load reads this, through GetGridConditions, which splits
		// StrCode on ';' and emits one where clause per non-blank piece.
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		[DefaultValue("")]
		public Code AdvancedConditions
		{
			get { return GetPropertyValue<Code>("AdvancedConditions"); }
			set { SetPropertyValue("AdvancedConditions", value); }
		}

		// When its Data is non-empty, the inferred for-each load emits it as a "defined by" clause
		// after the where clauses.
		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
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

		// A non-null value makes GridType return DataProviderGrid, unless GridSDT is also set,
		// because GridSDT is checked first.
		[Category("Data Source")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		// IsVisibleProperty shows this only when no DataProvider is set and grid attributes exist;
		// the inferred for-each uses it as the For each base when present.
		[Category("Data Source")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Transaction))]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		public KBObjectReference BaseTrn
		{
			get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
			set { SetPropertyValue("BaseTrn", value); }
		}
		
		// Setting this overrides every other source: GridType returns SDTGrid as soon as it is
		// non-null.
		[Category("SDT")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDT))]
		public KBObjectReference GridSDT
		{
			get { return GetPropertyValue<KBObjectReference>("GridSDT"); }
			set { SetPropertyValue("GridSDT", value); }
		}
		
		public SDT BasedOnSdtObject
		{
			get 
			{
				KBObjectReference gridSdt = GridSDT;
				// Resolves against the designer part's model; gives null when no reference is set
				// or when the resolved object is not an SDT.
				return (gridSdt == null) ? null : gridSdt.GetKBObject(FormDesignerPart.Model) as SDT;
			}
		}
		
		// Empty means the grid declares its own SDT variable (GridDefinesSDT); non-empty makes
		// GetMainSDT look up the defining node, and GetSDTCollection appends the value as a member
		// path.
		[Category("SDT")]
		[NodePropertyDefinition]
		public string LevelGridSDT
		{
			get { return GetPropertyValue<string>("LevelGridSDT"); }
			set { SetPropertyValue("LevelGridSDT", value); }
		}

		// Chooses whether the generated Load code adds the GridSummary item before the rows (Top)
		// or after them (Bottom); it only has an effect when an AttributesNode child exists.
		[Category("Grid Summary")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public SummaryLocation_Enum SummaryLocation
		{
			get { return GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }
			set { SetPropertyValue("SummaryLocation", value); }
		}

        #endregion

        #region Variables

		// Yields FormVariables whose ids match the VariableDef attributes on the class. For
		// example, a DataProviderGrid yields DataProviderSdtItem, LoadCount and LoadRow, plus
		// ItemSelected when the layout has a selection variable.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			// Read once, because GridType reclassifies the grid on every access.
			GridType_Enum gridType = GridType;

			if (gridType == GridType_Enum.DataProviderGrid)
			{
				KBModel model = this.FormDesignerPart.Model;
				// DataProvider is non-null here, since GridType only returns DataProviderGrid in
				// that case; the direct cast throws if the reference resolves to another object
				// type.
				Genexus.Common.Objects.DataProvider dataProvider = (Genexus.Common.Objects.DataProvider)this.DataProvider.GetKBObject(model);
				SDT outputSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
				bool outputCollection = dataProvider.GetPropertyValue<bool>("OutputCollection");

				Variable sdtItemVariable = new Variable(varsPart);
				// When the provider outputs a collection, each iterated element is the SDT itself;
				// otherwise the SDT is the collection, and the item variable is typed on its root
				// CollectionItemName level.
				if (outputCollection)
				{
					Jalnora.SELDAZO.Common.Helpers.VariableDefinitionHelper.DefineVariableOnSDT(sdtItemVariable, outputSdt);
				}
				else
				{
					Jalnora.SELDAZO.Common.Helpers.VariableDefinitionHelper.DefineVariableOnSDTLevel(sdtItemVariable, outputSdt, outputSdt.SDTStructure.Root.CollectionItemName);
				}

				yield return new FormVariable(sdtItemVariable, "DataProviderSdtItem");
			}

			// Only these two grid types emit a For loop that counts rows in LoadCount and lets
			// user code skip a row through LoadRow.
			if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
			{
                yield return new FormVariable(
                    new Variable(varsPart)
                    {
                        Type = eDBType.INT
                    },
                    "LoadCount"
                );

                yield return new FormVariable(
                    new Variable(varsPart)
                    {
                        Type = eDBType.Boolean
                    },
                    "LoadRow"
                );
			}

			// Only an SDTGrid with an empty LevelGridSDT owns its SDT variable; a level grid
			// reaches its data through GetMainSDT instead.
			if (GridDefinesSDT())
			{
				Variable sdtVariable = new Variable(varsPart);
				Jalnora.SELDAZO.Common.Helpers.VariableDefinitionHelper.DefineVariableOnSDT(sdtVariable, this.GridSDT.GetKBObject(this.FormDesignerPart.Model) as SDT);

				yield return new FormVariable(sdtVariable, "SDTVariable");
			}

			if (ContainsSelectionVariableInLayout())
			{
				yield return new FormVariable(
                    new Variable(varsPart)
                    {
                        Type = eDBType.Boolean
                    },
                    "ItemSelected"
                );
			}
		}
        #endregion

        #region Layout

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only BaseTrn and SummaryLocation have conditional visibility; every other property
			// name falls through to true.
			switch (propertyName)
			{
				case "BaseTrn":
					// The base transaction only makes sense for a grid built from attributes that
					// is not fed by a data provider.
					return DataProvider == null && !this.GridAttributes.IsEmpty();
				case "SummaryLocation":
					return this.GetChildByType<AttributesNode>() != null;
			}
			return true;
		}
        
		public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			FiltersNode filtersNode = this.GetChildByType<FiltersNode>();

            // The filter panel is laid out only when the FiltersNode has children and uses
            // FixedPosition; in every other case, including a missing FiltersNode, the grid layout
            // is returned alone.
            if (filtersNode != null && !filtersNode.Children.IsEmpty()
                && filtersNode.VisualizationMode == VisualizationModeEnum.FixedPosition)
			{
				StringBuilder layout = new StringBuilder();

				// Builds a two-row table under the GridFilter control name, with the filters in
				// the first row and the grid in the second.
				layout.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("GridFilter"), null, null));
				layout.Append(SDLayoutHelper.BeginTableRow());
				layout.Append(SDLayoutHelper.BeginTableCell());

                layout.Append(filtersNode.GetLayout(s, layoutRoot));

                layout.Append(SDLayoutHelper.EndTableCell());
				layout.Append(SDLayoutHelper.EndTableRow());

                layout.Append(SDLayoutHelper.BeginTableRow());
                layout.Append(SDLayoutHelper.BeginTableCell());

                layout.Append(GetGridLayout(s, layoutRoot));

				layout.Append(SDLayoutHelper.EndTableCell());
				layout.Append(SDLayoutHelper.EndTableRow());

				layout.Append(SDLayoutHelper.EndTable());

                return layout.ToString();
			}
            
			return GetGridLayout(s, layoutRoot);
		}

        // Builds a high-priority action bar item bound to the FiltersNode's ShowFilters control
        // and event, using the image from the panel settings; callers must make sure a FiltersNode
        // child exists, because it is dereferenced directly.
        internal string GetSearchButtonLayout(System.Xml.XmlNode layoutRoot, LayoutSize s)
        {
            SDPanelDesignerSettings sdPanelSettings = (SDPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
            FiltersNode filtersNode = base.GetChildByType<FiltersNode>();

            return
                SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) +
                    SDLayoutHelper.Action(
                        filtersNode.GetControlNameFromId("ShowFilters"),
                        filtersNode.GetEventNameFromId("ShowFilters"),
                        0,
                        0,
                        string.Empty,
                        true,
                        InvisibleModeEnum.CollapseSpace,
                        true,
                        sdPanelSettings.ShowFiltersActionImage,
                        null,
                        ImagePositionEnum.AboveText,
                        null
                    ) +
                SDLayoutHelper.EndActionBarItem();
        }

        // Inserts the AttributesNode layout (the summary item) into the grid element of the
        // content layout; without that child, the content layout is returned unchanged.
        private string GetGridLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            string result = this.GetGridContentLayout(s, layoutRoot);
            AttributesNode attributesNode = this.GetChildByType<AttributesNode>();

            if (attributesNode == null)
            {
                return result;
            }
            System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
            // The content layout must be a well-formed XML document with a single root that
            // contains a grid element, or parsing and SelectSingleNode fail.
            xmlDocument.InnerXml = result;
            System.Xml.XmlNode xmlNode = xmlDocument.SelectSingleNode("//grid");
            string innerXml = attributesNode.GetLayout(s, layoutRoot);
            // Setting InnerXml re-parses the combined text, so the attributes layout must be a
            // well-formed XML fragment.
            xmlNode.InnerXml += innerXml;
            return xmlDocument.InnerXml;
        }

        #endregion

        #region Methods

        // Starts the user subroutine empty; every Load generator ends each row with a Do call to
        // this subroutine.
        [BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
        public string GenerateLoadRowVarsSubroutine()
		{
			return string.Empty;
		}

		[BaseDesignerNodeMethodImplementer("Load")]
		public string GenerateLoadMethod()
        {
			// Dispatches on the current grid type to the matching generator, and returns null for
			// any other value.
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

		// Builds Load event code for a data provider grid. LoadCount is reset, an optional top
		// summary row is added, and a For loop iterates the provider's output into
		// DataProviderSdtItem, initializing grid variables and calling the user row subroutine for
		// each item. Client-side paging is applied only when the provider has no paging
		// parameters, and an optional bottom summary row is added last.
		private string GenerateLoadMethodDataProviderGrid()
		{
            AttributesNode attributesNode = this.GetChildByType<AttributesNode>();
            SDForm sdForm = this.FormDesignerPart.RootElement as SDForm;

			Genexus.Common.Objects.DataProvider dataProvider = this.DataProvider.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.DataProvider;

            // The as-cast yields null when the reference resolves to something other than a data
            // provider; the error is raised before any code is generated.
            if (dataProvider == null)
            {
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDDataProviderMustBeSpecified);
            }

			StringBuilder sb= new StringBuilder();

			// LoadCount starts at 0 and counts every item added, including a top summary row, so
			// the paging window compares against real item positions.
			sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));
            
			//Prompt the summary item
			if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Top)
			{
                // The top summary is loaded only on the first page (start equals 0), and it counts
                // toward LoadCount, so it takes one slot of that page.
                sb.AppendLine(string.Format("If &{0} = 0", sdForm.GetVariableNameFromId("start")));
                sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
                sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
                sb.AppendLine("EndIf");
			}

			// The argument list comes from GenerateParameterOrdering, so the call follows the
			// order of the provider's first signature.
			sb.AppendLine(string.Format("For &{0} in {1}.Udp({2})", GetVariableNameFromId("DataProviderSdtItem"), dataProvider.Name, GenerateParameterOrdering(dataProvider)));
            sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
			// LoadRow is reset to True on every item; user code in SubLoadRowVars can set it False
			// to drop the row.
			sb.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("LoadRow")));

			AppendInitializeInGridItemsCode(sb);

			AppendSpecificLoadCode(sb);
			{
                //Load User info

                UserMethodGeneratorHelper userHelper = new UserMethodGeneratorHelper("LoadRowVars");
                sb.AppendLine(userHelper.GetUserSectionStart());
                
				//Here fields that are based on a variable.
				sb.AppendLine(userHelper.GetUserSectionEnd());
				sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
                // A provider with paging parameters already returns only the requested page, so
                // every item is loaded. Otherwise only items with start < LoadCount <= start +
                // count are loaded, or all items when count is 0. For example, start 10 and count
                // 5 load items 11 to 15.
                if (!dataProvider.ContainsPagingParameters())
                {
                    sb.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
                    sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("start"), sdForm.GetVariableNameFromId("count")));
                    sb.AppendLine("Load");
                    sb.AppendLine("EndIf");
                    sb.AppendLine("Else");
                    // A dropped row gives back its LoadCount slot, so skipped items do not shift
                    // the paging window.
                    sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
                    sb.AppendLine("EndIf");
                }
				else
                    sb.AppendLine("Load");
                
				sb.AppendLine("EndFor");
			}

			//Prompt the summary item
			if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Bottom)
			{
                // The bottom summary is added only while LoadCount is still below count, which
                // compares the running total against the page size alone.
                sb.AppendLine(string.Format("If &{0} < &{1}", GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("count")));
                sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
				sb.AppendLine("EndIf");
			}

			return sb.ToString();
		}

		/// <summary>
		///		Appends the code that initializes each grid variable according to the Grid Type
		/// </summary>
		/// <param name="sb"></param>
		private void AppendInitializeInGridItemsCode(StringBuilder sb)
		{
			// Read once rather than once per variable, because GridType recomputes its
			// classification on each access.
			GridType_Enum gridType = GridType;

			foreach (IGridVariableNode varNode in this.GridVariables)
			{
                // Each grid variable node writes its own initialization text, based on the grid
                // type and this grid.
                sb.Append(varNode.InitializeGridVariable(gridType, this));
			}
		}

		// Builds the comma-separated argument list for the provider call, in the order of its
		// first signature. The special names orderby, count and skip (compared in lowercase) map
		// to the form's OrderBy, count and start variables. Any other parameter maps to the filter
		// whose InternalName matches the parameter name or its candidate name, ignoring case.
		// Without a signature, the list is empty.
		private string GenerateParameterOrdering(Genexus.Common.Objects.DataProvider dataprovider)
		{
			SDForm sdForm = (SDForm)this.FormDesignerPart.RootElement;
            Genexus.Common.Objects.Signature signature = dataprovider.GetSignatures().FirstOrDefault();

            if (signature != null)
            {
                // The array has room for every parameter except one, the one named ReturnValue
                // that the Where clause drops.
                string[] paramList = new string[signature.ParametersCount - 1];
                int i = 0;

                foreach (Genexus.Common.Objects.Parameter parm in signature.Parameters.Where(p => p.Name != "ReturnValue"))
                {
                    // A parameter whose Object is null leaves its slot null, but i still advances,
                    // so later arguments keep their positions.
                    if (parm.Object != null)
                    {
                        string parmName = parm.Name.ToLowerInvariant();

                        if (parmName == "orderby")
                        {
                            paramList[i] = "&" + sdForm.GetVariableNameFromId("OrderBy");
                        }
                        else if (parmName == "count")
                        {
                            paramList[i] = "&" + sdForm.GetVariableNameFromId("count");
                        }
                        else if (parmName == "skip")
                        {
                            paramList[i] = "&" + sdForm.GetVariableNameFromId("start");
                        }
                        else
                        {
                            FiltersNode filters = this.GetChildByType<FiltersNode>();
                            // With no FiltersNode, an unmatched parameter silently keeps a null
                            // slot; with filters present, an unmatched parameter raises a designer
                            // exception that names it.
                            if (filters != null)
                            {
                                bool found = false;
                                string parameterName = parm.CandidateParameterName();
                                foreach (FilterNode filter in filters.GetChildrenByType<FilterNode>())
                                {
                                    if (filter.InternalName.Equals(parameterName, System.StringComparison.InvariantCultureIgnoreCase) ||
                                        filter.InternalName.Equals(parm.Name, System.StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        paramList[i] = "&" + filter.GetVariableNameForLoadEvent();
                                        found = true;
                                        break;
                                    }
                                }
                                if (!found)
                                    throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.ParameterValueNotFoundForParameter, parm.Name));
                            }
                        }

                    }

                    //Continue with next parameter
                    i++;
                }

                // string.Join renders null slots as empty text, so an unfilled parameter shows up
                // as an empty argument between commas.
                return string.Join(",", paramList);
            }
            return string.Empty;
        }

		// For an SDT grid, no loop is generated: only the type-specific load code, the empty user
		// section markers and the call to the row subroutine.
		private string GenerateLoadMethodSDTGrid()
		{
			StringBuilder sb = new StringBuilder();

			AppendSpecificLoadCode(sb);

			{
                UserMethodGeneratorHelper userHelper = new UserMethodGeneratorHelper("LoadRowVars");
                sb.AppendLine(userHelper.GetUserSectionStart());
				sb.AppendLine(userHelper.GetUserSectionEnd());
				sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
            }

			return sb.ToString();
		}

		// For a grid without a base table, the generated body is only a comment block of usage
		// tips followed by the user section and the row subroutine call, so the user writes the
		// actual loading.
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

            {
                //Load User info
                UserMethodGeneratorHelper userHelper = new UserMethodGeneratorHelper("LoadRowVars");
                sb.AppendLine(userHelper.GetUserSectionStart());

				//Here fields that are based on a variable.
				sb.AppendLine(userHelper.GetUserSectionEnd());
				sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
			}

			return sb.ToString();
		}

        // Yields conditions in a fixed order: every FilterNode's condition, then Conditions split
        // on ';', then AdvancedConditions split on ';'. Empty pieces are kept, so "A>1;B<2;" gives
        // "A>1", "B<2" and "", and the caller has to skip blanks.
        private IEnumerable<string> GetGridConditions()
        {
            FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
            if (filtersNode != null && !filtersNode.Children.IsEmpty())
            {
                // Filter conditions are yielded without an emptiness check, unlike in
                // GenerateGridConditionsPropertyValue.
                foreach (string filterVar in filtersNode.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data))
                {
                    yield return filterVar;
                }
            }

            if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data))
            {
                string[] parms = Conditions.Data.Split(new[] { ';' });
                for (int i = 0; i < parms.Length; i++)
                {
                    yield return parms[i];
                }
            }

            if (AdvancedConditions != null && !string.IsNullOrEmpty(AdvancedConditions.StrCode))
            {
                string[] parms = AdvancedConditions.StrCode.Split(new[] { ';' });
                for (int i = 0; i < parms.Length; i++)
                {
                    yield return parms[i];
                }
            }
        }

		/// <summary>
		///		For each grid without base table
		/// </summary>
		/// <returns></returns>
		private string GenerateLoadMethodInferredForeach()
		{
            // Builds Load event code for a grid without a base table that has a variable loaded
            // from attributes. A For each, with one where clause per condition and an optional
            // defined-by clause, counts records, initializes grid variables, runs the user row
            // subroutine and applies the paging window. The optional top and bottom summary items
            // surround the loop.
            SDForm sdForm = this.FormDesignerPart.RootElement as SDForm;
            AttributesNode attributesNode = this.GetChildByType<AttributesNode>();
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(string.Format("&{0} = 0", GetVariableNameFromId("LoadCount")));

            //Prompt the summary item
            if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Top)
            {
                sb.AppendLine(string.Format("If &{0} = 0", sdForm.GetVariableNameFromId("start")));
                sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
                sb.AppendLine(string.Format("&{0} += 1", GetVariableNameFromId("LoadCount")));
                sb.AppendLine("EndIf");
            }
			
            // Without BaseTrn, a bare For each is emitted; with it, the loop is based on the
            // transaction's fully qualified name.
            if (BaseTrn == null)
            {
                sb.AppendLine("\r\nFor each");
            }
            else
            {
                sb.AppendLine(string.Format("\r\nFor each {0}", this.BaseTrn.GetFullQualifiedName(FormDesignerPart.Model)));
            }

            // Each non-blank condition becomes its own where line; IsNullOrWhiteSpace also skips
            // null and empty pieces.
            foreach (string parm in this.GetGridConditions())
            {
                if (!string.IsNullOrWhiteSpace(parm))
                    sb.AppendLine(string.Format("where {0}", parm));
            }

            if (DefinedBy != null && !string.IsNullOrEmpty(DefinedBy.Data))
            {
                // This is appended with a trailing newline. The LoadCount line that follows
                // starts on its own text line.
                sb.AppendLine(string.Format("\r\n\t\tdefined by {0}", DefinedBy.Data));
            }

            // The counter is incremented inside the loop after the where clauses, so only records
            // that pass the conditions take a position.
            sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
            sb.AppendLine(string.Format("&{0} = True", GetVariableNameFromId("LoadRow")));

            AppendInitializeInGridItemsCode(sb);
			
			AppendSpecificLoadCode(sb);
			
			{
                UserMethodGeneratorHelper userHelper = new UserMethodGeneratorHelper("LoadRowVars");
                sb.AppendLine(userHelper.GetUserSectionStart());
				//Here fields that are based on a variable.
				sb.AppendLine(userHelper.GetUserSectionEnd());
				sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
				
				// A kept row is loaded inside the window, or always when count is 0. Past the
				// window the loop exits early, and before the window the row is only skipped. For
				// example, start 0 and count 10 load records 1 to 10 and exit on record 11.
				sb.AppendLine(string.Format("If &{0} = True", GetVariableNameFromId("LoadRow")));
				sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("start"), sdForm.GetVariableNameFromId("count")));
				sb.AppendLine("Load");
				sb.AppendLine("Else");
				sb.AppendLine(string.Format("If  &{0} > &{1} + &{2}", GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("start"), sdForm.GetVariableNameFromId("count")));
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndIf");
				sb.AppendLine("Else");
				// A row dropped through LoadRow gives back its counter slot, so it never uses up a
				// window position.
				sb.AppendLine(string.Format("&{0} -= 1", GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}

			sb.AppendLine("EndFor");

			//Prompt the summary item
            if (attributesNode != null && SummaryLocation == SummaryLocation_Enum.Bottom)
            {
                // Unlike the data provider version, this compares against count + start. For
                // example, start 10, count 10 and 15 records give a LoadCount of 15, which is
                // below 20, so the summary is added.
                sb.AppendLine(string.Format("If &{0} < &{1} + &{2}", GetVariableNameFromId("LoadCount"), sdForm.GetVariableNameFromId("count"), sdForm.GetVariableNameFromId("start")));
                sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
                sb.AppendLine("EndIf");
            }

			return sb.ToString();
		}

		/// <summary>
		///		For each grid with base table
		/// </summary>
		/// <returns></returns>
		private string GenerateLoadMethodWithBaseTable()
		{
            // For a grid with a base table, no loop is generated; its conditions and orders go
            // into the grid data block through GenerateGridConditionsPropertyValue and
            // AppendGridData.
            StringBuilder sb = new StringBuilder();

			AppendSpecificLoadCode(sb);

			{
                //Load User info
                UserMethodGeneratorHelper userHelper= new UserMethodGeneratorHelper("LoadRowVars");
                sb.AppendLine(userHelper.GetUserSectionStart());

				//Here fields that are based on a variable.
				sb.AppendLine(userHelper.GetUserSectionEnd());
				sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
			}

			return sb.ToString();
		}

		#region Default action methods
		public bool ShouldGenerateDefaultAction()
		{
			// Returns true, so GenerateDefaultActionMethod always produces a body here.
			return true;
		}

		[BaseDesignerNodeMethodImplementer("UserDefaultAction")]
		public string GenerateDefaultActionUserMethod()
		{
			// Starts the user default action empty; the generated DefaultAction calls it with Do.
			return string.Empty;
		}

		[BaseDesignerNodeMethodImplementer("DefaultAction")]
		public string GenerateDefaultActionMethod()
		{	
			// Emits the user section markers followed by a Do call to the UserDefaultAction event;
			// it returns null only when ShouldGenerateDefaultAction is false.
			if (ShouldGenerateDefaultAction())
            {
                StringBuilder sb = new StringBuilder();
                UserMethodGeneratorHelper userHelper = new UserMethodGeneratorHelper("DefaultAction");
				sb.AppendLine(userHelper.GetUserSectionStart());
				sb.AppendLine(userHelper.GetUserSectionEnd());
				sb.AppendLine("Do " + this.GetEventNameFromId("UserDefaultAction"));
				return sb.ToString();
			}
			return null;
		}
		#endregion

		public string GetMethodParameters(MethodDefAttribute method)
		{
			// Returns null for every method definition, whatever method is passed.
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			// Returns false for every method definition, so user-edited parameters are not kept.
			return false;
		}
		#endregion

		public GridType_Enum GridType
        {
            get
            {
                // The checks run in precedence order. A grid with both a DataProvider and grid
                // attributes is a DataProviderGrid. A grid with no attributes counts as
                // WithoutBaseTableForEachInfered only if a variable is based on collection items
                // and loaded from an attribute; any other mix of variables is WithoutBaseTable.
                if (this.GridSDT != null)
                    return GridType_Enum.SDTGrid;
                else if (this.DataProvider != null)
                    return GridType_Enum.DataProviderGrid;
                else if (!this.GridAttributes.IsEmpty())
                    return GridType_Enum.WithBaseTable;
                else if (this.GridVariables.IsEmpty())
                    return GridType_Enum.WithoutBaseTable;
                else if (this.GridVariables.Any(varNode => varNode.BasedOn.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.CollectionItems && varNode.LoadFromAttribute))
                    return GridType_Enum.WithoutBaseTableForEachInfered;
                else
                    return GridType_Enum.WithoutBaseTable;
            }
		}

		// Only a grid with a base table gets conditions: each non-empty filter condition ends with
		// ';' and a line break, and Conditions is appended unchanged after them. Every other type
		// gets null, which AppendGridData passes on.
		public string GenerateGridConditionsPropertyValue()
		{
			if (GridType == GridType_Enum.WithBaseTable)
			{
				StringBuilder sb = new StringBuilder();

				//Filters
				FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
				if (filtersNode != null)
				{
					foreach (FilterNode filter in filtersNode.GetChildrenByType<FilterNode>())
					{
						if (!string.IsNullOrEmpty(filter.Condition.Data))
						{
							sb.AppendLine(filter.Condition.Data + ";");
						}
					}
				}

				//Pure conditions
				if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data))
				{
					sb.AppendLine(Conditions.Data);
				}

				return sb.ToString();
			}
			else
			{
				return null;
			}
		}

		public bool RequiresPagingVariables()
		{
			GridType_Enum gridType = GridType;
			// These are the grid types whose generated Load code reads start and count itself.
			return gridType == GridType_Enum.WithoutBaseTable
				|| gridType == GridType_Enum.WithoutBaseTableForEachInfered
				|| gridType == GridType_Enum.DataProviderGrid;
		}

		public bool RequiresSearchVariables()
		{
			FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
			// Search variables are needed only for FloatingSearch filters that have at least one
			// FilterNode child.
			return filtersNode != null
				&& filtersNode.VisualizationMode == VisualizationModeEnum.FloatingSearch
				&& !filtersNode.GetChildrenByType<FilterNode>().IsEmpty();
		}

		public bool RequiresSearchAction()
		{
			FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
			// Unlike RequiresSearchVariables, this does not require any filter children.
			return filtersNode != null && filtersNode.VisualizationMode == VisualizationModeEnum.OnDemand;
		}

        // Writes the grid data block: conditions, then the order options, then the search
        // attributes. The order and search elements are written even when empty, so the block
        // always has both sections.
        internal void AppendGridData(StringBuilder sb)
        {
            FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
            OrdersNode orders = this.GetChildByType<OrdersNode>();

            sb.Append(SDLayoutHelper.BeginGridData(
                this.GetControlNameFromId("Grid"),
                GenerateGridConditionsPropertyValue()
            ));

            sb.Append(SDLayoutHelper.BeginGridDataOrders());

            if (orders != null)
            {
				// Each order option becomes one entry holding its attribute pairs, in the order
				// the option lists them.
				foreach (OrderOption order in orders.GecyviLorptions())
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

            // Only FloatingSearch filters contribute search attributes, each one pairing the
            // filter's FilterVariable with the filter name.
            if (filtersNode != null && !filtersNode.Children.IsEmpty() && filtersNode.VisualizationMode == VisualizationModeEnum.FloatingSearch)
            {
				foreach (FilterNode filter in filtersNode.GetChildrenByType<FilterNode>())
				{
                    sb.Append(SDLayoutHelper.GridDataAttribute(string.Format("&{0}", filter.GetVariableNameFromId("FilterVariable")), filter.Name));
				}
            }

            sb.Append(SDLayoutHelper.EndGridDataSearch());

            sb.Append(SDLayoutHelper.EndGridData());
        }
        
        internal string GetSDTCollection()
		{
			// Prefixes the variable marker and appends the level as a member path; for example, a
			// main SDT "X" and level "Items" give "&X.Items".
			string mainSDT = "&" + this.GetMainSDT();

			if (!string.IsNullOrEmpty(this.LevelGridSDT))
                return mainSDT + "." + this.LevelGridSDT;
			else
				return mainSDT;
		}

		internal string GetMainSDT()
		{
			// A grid that owns its SDT returns its own variable name. Otherwise the defining node
			// is looked up: a grid recurses into its own GetMainSDT, an attributes node gives its
			// level SDT, and anything else raises an exception naming this grid and its SDT
			// element.
			if (GridDefinesSDT())
			{
                return this.GridSDTVariableName();
			}
			else
			{
                BaseDesignerNode node = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);
				if (node is BaseGridNode)
				{
					return ((BaseGridNode)node).GetMainSDT();
				}
				else if (node is AttributesNode)
				{
					return ((AttributesNode)node).GetLevelSDT();
				}
				else
				{
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, LevelGridSDT)));
				}
			}
		}

		internal bool GridDefinesSDT()
		{
			// True only for an SDT grid without a level, the same case in which GetVariables
			// declares the SDTVariable.
			if (GridType == GridType_Enum.SDTGrid)
				return string.IsNullOrEmpty(LevelGridSDT);
			return false;
		}

		internal string GridSDTVariableName()
		{
			// Uses the same id as the SDTVariable declaration, so the name matches the declared
			// variable.
			return (string)GetVariableNameFromId("SDTVariable");
		}

		protected override bool InternalValidateData(OutputMessages output)
		{ 
            //Check grid types for false information
            if (GridType == GridType_Enum.DataProviderGrid)
			{
                return ValidateDataProviderGrid(output);
			}

            // Only grids with base table can hold orderings
            if (GridType != GridType_Enum.WithBaseTable && this.HasChildNodeType(typeof(OrdersNode)))
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.OnlyGridsWithBaseTableCanContainOrdersInSD, MessageLevel.Low, new FormDesignerPosition(this)));
                return false;
            }

			return true;
		}

		// Every grid variable flagged LoadFromDataProvider must match the name of a leaf item in
		// the provider's output SDT, compared case-sensitively. Every mismatch adds an error
		// rather than stopping at the first one, and the result is false if any mismatch was
		// found.
		private bool ValidateDataProviderGrid(OutputMessages output)
		{
			bool ret = true;
			List<string> outputDataPRovider = GetValidNamesFromDataProvider();

			foreach (IGridVariableNode gridVariable in this.GridVariables)
			{
				// Only validate variables that are to be fetched by the Data Provider
				if (gridVariable.LoadFromDataProvider)
				{
					if (!outputDataPRovider.Contains(gridVariable.InternalName))
					{
                        output.Add(
                            new OutputError(
                                string.Format(LanviRa.Resources.Messages.VariableDoesNotMatchSDTMember, gridVariable.InternalName, this.DataProvider.GetFullQualifiedName(FormDesignerPart.Model))
                            )
                        );

						ret = false;
					}
				}
			}

			return ret;
		}

		private List<string> GetValidNamesFromDataProvider()
		{
			// Resolves the provider and its OutputSDT through the model, then collects the names
			// of the leaf items returned under the SDT root.
			List<string> names = new List<string>();
            KBModel model = this.FormDesignerPart.Model;

			foreach (SDTItem item in 
                (((Genexus.Common.Objects.DataProvider)DataProvider.GetKBObject(model)).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT).SDTStructure.Root.GetItems<SDTItem>()
                .Where(i => i.IsLeafItem))
            {
				names.Add(item.Name);
			}

			return names;
		}

        public override int GetHelpPageId()
        {
            // Returns a fixed help page identifier for this node type in place of the base value.
            return 20912;
        }
    }
}
