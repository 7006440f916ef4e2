/*
 * Builds, for one grid node of a panel designer, the layout XML of the grid and the text of its
 * generated events, and declares the variables and validation rules that go with them. GridType
 * sorts the grid by its properties and children (SDT, data provider, attributes or variables).
 * That sort picks the Load body GenerateLoadMethod writes, the variables GetVariables yields, the
 * conditions AppendGridData puts in the layout and the checks InternalValidateData runs. The data
 * provider and inferred For each bodies share the LoadCount and LoadRow variables, and
 * GetVariables declares those two only for these two grid types.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Util;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Text;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Helpers.Structure;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// Each id that the methods below pass to GetControlNameFromId, GetVariableNameFromId or
	// GetEventNameFromId ("Grid", "LoadCount", "SubLoadRowVars" and so on) is declared here. Each
	// declaration has a name pattern that embeds {InternalName}, such as LoadCount_{InternalName}.
	[ControlDefAttribute("Grid", ControlType_Enum.DomainUserControl, ControlVisibilityType_Enum.Private, "{InternalName}")]
	[VariableDefAttribute("DataProviderSdtItem", VariableVisibilityType_Enum.Private, "DP_SDT_ITEM_{InternalName}", true)]
	[ControlDefAttribute("GridFilter", ControlType_Enum.DomainUserControl, ControlVisibilityType_Enum.Private, "GridFilter_{InternalName}")]
	[ControlDefAttribute("GridSummary", ControlType_Enum.DomainUserControl, ControlVisibilityType_Enum.Private, "GridSummary_{InternalName}")]
	[VariableDefAttribute("ItemSelected", VariableVisibilityType_Enum.Private, "ItemSelected_{InternalName}", true)]
	[MethodDefAttribute("SubLoadRowVars", MethodType_Enum.CustomSubroutine, MethodVisibilityType_Enum.CustomEnd, "'U_LoadRowVars{InternalName}'")]
	[VariableDefAttribute("LoadRow", VariableVisibilityType_Enum.Private, "LoadRow_{InternalName}", true)]
	[MethodDefAttribute("DefaultAction", MethodType_Enum.Event, MethodVisibilityType_Enum.Normal, "'E_GridDefaultAction{InternalName}'")]
	[MethodDefAttribute("UserDefaultAction", MethodType_Enum.CustomSubroutine, MethodVisibilityType_Enum.CustomEnd, "'U_GridDefaultAction{InternalName}'")]
	[VariableDefAttribute("SDTVariable", VariableVisibilityType_Enum.Private, "{InternalName}_SDT", true)]
	[MethodDefAttribute("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.Normal, "{InternalName}.Load")]
    [VariableDefAttribute("LoadCount", VariableVisibilityType_Enum.Private, "LoadCount_{InternalName}", true)]

    public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
	{        
		// Falls back to the base caption only while InternalName is null or empty. Otherwise the
		// caption is the internal name itself.
		public override string InternalCaption { get { 
				if(String.IsNullOrEmpty(this.InternalName))
					return base.InternalCaption;
				else
					return this.InternalName; 
				} } 

        // Offers a single designer command, produced lazily by the iterator.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandChangeGridLayout();
        }

        // Kept in the property bag under "Page". The values list offers <default>, <unlimited> and
        // a * entry. Nothing in this class reads it.
        [System.ComponentModel.DefaultValue("<default>")]
        [NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
        public string Page
        {
            get { return GetPropertyValue<string>("Page"); }
            set { SetPropertyValue("Page", value); }
        }

		
		// Its Data is split on ';' when For each where clauses are built. For base table grids it
		// is copied unsplit into the grid conditions of the layout.
		[System.ComponentModel.DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition()]
        public Jalnora.Genexus.Common.CustomTypes.ConditionType Conditions
        {
            get { return GetPropertyValue<ConditionType>("Conditions"); }
            set { SetPropertyValue("Conditions", value); }
        }
		
        // Its StrCode is split on ';' into where clauses of the inferred For each only.
        // GenerateGridConditionsPropertyValue does not include it.
        [System.ComponentModel.DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition()]
        public Jalnora.SELDAZO.Common.Code AdvancedConditions
        {
            get { return GetPropertyValue<Code>("AdvancedConditions"); }
            set { SetPropertyValue("AdvancedConditions", value); }
        }

        // When its Data is not empty, the inferred For each gets a "defined by" line with that
        // text.
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition()]
        public Jalnora.Genexus.Common.CustomTypes.ParseAttributesList DefinedBy
        {
            get { return GetPropertyValue<ParseAttributesList>("DefinedBy"); }
            set { SetPropertyValue("DefinedBy", value); }
        }

		// A non-null reference makes the grid a DataProviderGrid, but only when GridSDT is null,
		// because GridType checks GridSDT first.
		[KBObjectReferenceSettingsAttribute(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
        [System.ComponentModel.Category("Data Source")]
		[NodePropertyDefinition]
		public Jalnora.Architecture.Common.Objects.KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}
		
		// When set, the inferred For each names this transaction by its full qualified name. When
		// null, a bare "For each" is written.
		[System.ComponentModel.Category("Data Source")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        [KBObjectReferenceSettingsAttribute(typeof(Jalnora.Genexus.Common.Objects.Transaction))]
        public Jalnora.Architecture.Common.Objects.KBObjectReference BaseTrn
        {
            get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
            set { SetPropertyValue("BaseTrn", value); }
        }

        // Any non-null value makes GridType return SDTGrid, ahead of the data provider and
        // attribute checks.
        [NodePropertyDefinition]
        [KBObjectReferenceSettingsAttribute(typeof(Jalnora.Genexus.Common.Objects.SDT))]
        [System.ComponentModel.Category("SDT")]
		public Jalnora.Architecture.Common.Objects.KBObjectReference GridSDT
		{
			get { return GetPropertyValue<KBObjectReference>("GridSDT"); }
			set { SetPropertyValue("GridSDT", value); }
		}
		
		// Null when GridSDT is null, and also when the reference resolves to an object that is not
		// an SDT, because of the as cast.
		public Jalnora.Genexus.Common.Objects.SDT BasedOnSdtObject
		{ 
			get { return GridSDT?.GetKBObject(this.FormDesignerPart.Model) as SDT; }
		}
		
		// Empty means this grid owns its SDT variable (see GridDefinesSDT). Otherwise the text is
		// appended after a dot to the main SDT in GetSDTCollection.
		[NodePropertyDefinition]
        [System.ComponentModel.Category("SDT")]
        public string LevelGridSDT
        {
            get { return GetPropertyValue<string>("LevelGridSDT"); }
            set { SetPropertyValue("LevelGridSDT", value); }
        }
		
		// The Load bodies read it only when an AttributesNode child exists. Top loads the summary
		// item before the rows, and Bottom loads it after the loop.
		[NodePropertyDefinition]
        [System.ComponentModel.Category("Grid Summary")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public SummaryLocation_Enum SummaryLocation
        {
            get { return GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }
            set { SetPropertyValue("SummaryLocation", value); }
        }

        // SummaryLocation is shown only when the grid has an attributes node. BaseTrn is shown
        // only when there is no data provider and the grid has attributes or is the inferred For
        // each grid.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
			// Matching is by exact, case-sensitive string equality, and any other property name
			// stays visible.
			if("SummaryLocation" == propertyName)
			{
                return GetChildByType<AttributesNode>() != null;
			}
			else if("BaseTrn" == propertyName)
			{
                return DataProvider == null && (!GridAttributes.IsEmpty<IGridAttributeNode>() || GridType == GridType_Enum.WithoutBaseTableForEachInfered);
			}
			return true;
        }
		
		// The result is a two-row table, filters above the grid, only when a FiltersNode has
		// children and uses FixedPosition. A missing filters node, an empty one or any other mode
		// yields the bare grid layout.
		public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            FiltersNode filterNodes = this.GetChildByType<FiltersNode>();
            if(filterNodes != null)
            {
                if(filterNodes.Children.IsEmpty<BaseDesignerNode>())
                    return this.GetGridLayout(s, layoutRoot);
				else if(filterNodes.VisualizationMode == VisualizationModeEnum.FixedPosition )
                {
                    StringBuilder layout = new StringBuilder();
                    // The table takes the name of the GridFilter control declared on the class, so
                    // the filters and grid sit inside that control.
                    layout.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("GridFilter")));
                    layout.Append(SDLayoutHelper.BeginTableRow());
                    layout.Append(SDLayoutHelper.BeginTableCell());
                    layout.Append(filterNodes.GetLayout(s, layoutRoot));
                    layout.Append(SDLayoutHelper.EndTableCell());
                    layout.Append(SDLayoutHelper.EndTableRow());
                    layout.Append(SDLayoutHelper.BeginTableRow());
                    layout.Append(SDLayoutHelper.BeginTableCell());
                    layout.Append(this.GetGridLayout(s, layoutRoot));
                    layout.Append(SDLayoutHelper.EndTableCell());
                    layout.Append(SDLayoutHelper.EndTableRow());
                    layout.Append(SDLayoutHelper.EndTable());
                    return layout.ToString();
                }
            }
			return GetGridLayout(s, layoutRoot);
        }

        // Returns one high-priority action bar item bound to the ShowFilters control and event of
        // the filters node, using the image set in the designer settings. filterNode is used
        // without a null check, so callers must ensure a FiltersNode child exists.
        internal string GetSearchButtonLayout(System.Xml.XmlNode layoutRoot, LayoutSize s)
        {
            SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
            FiltersNode filterNode = this.GetChildByType<FiltersNode>();
            return SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) +
                SDLayoutHelper.Action(filterNode.GetControlNameFromId("ShowFilters"), filterNode.GetEventNameFromId("ShowFilters"),
                    0,
                    0,
                    string.Empty, true, InvisibleModeEnum.CollapseSpace, true, settings.ShowFiltersActionImage,
                    null, ImagePositionEnum.AboveText, null) +
            SDLayoutHelper.EndActionBarItem();
        }

        // Parses the content layout as an XML document, takes the first grid element found
        // anywhere in it (//grid), appends the column layout of the attributes node to that
        // element, and serializes the whole document again. Both strings must therefore be
        // well-formed XML, and the content layout must contain a grid element.
        private string GetGridLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            string layout = this.GetGridContentLayout(s, layoutRoot);

            //Only applies column layout if the grid contains an AttributeNodes with attributes
            AttributesNode attributesNode = this.GetChildByType<AttributesNode>();
            if (attributesNode == null)
                return layout;

            //Append column layouts inside the grid element
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.InnerXml = layout;
            System.Xml.XmlNode root = (System.Xml.XmlNode)doc.SelectSingleNode("//grid");
            string attributesLayout = attributesNode.GetLayout(s, layoutRoot);
            // The columns go after the grid's existing children. For example, "<grid><a/></grid>"
            // plus "<col/>" becomes "<grid><a/><col/></grid>".
            root.InnerXml = root.InnerXml + attributesLayout;
            return doc.InnerXml;
        }


        // The body is empty because this subroutine is the user's place for per-row code. Each
        // Load body ends with a "Do" of it.
        [BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
        public string GenerateLoadRowVarsSubroutine()
        {
            return string.Empty;
        }

        // Chooses the Load body by GridType. Any value outside the five cases handled here yields
        // null.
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

        // Writes a For loop over the data provider's output. LoadCount numbers each kept row. When
        // the data provider has no paging parameters, only rows inside the page window are loaded.
        // Example: start 10 and count 5 load the rows numbered 11 to 15, and count 0 loads every
        // row. With paging parameters every row is loaded, because the provider already received
        // start and count as arguments.
        private string GenerateLoadMethodDataProviderGrid()
        {
            SDForm rootForm = this.FormDesignerPart.RootElement as SDForm;

            DataProvider dataprovider = this.DataProvider.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
            if (dataprovider == null)
            {
                // Reached when the DataProvider reference does not resolve to a DataProvider
                // object in the model.
                throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);
            }

            StringBuilder sb = new StringBuilder();
            // LoadCount starts at 0 on each run, so the page window checks below count only the
            // rows of this run.
            sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId("LoadCount")));
            AttributesNode gridAttributeNodes = this.GetChildByType<AttributesNode>();
            if (gridAttributeNodes != null && this.SummaryLocation == SummaryLocation_Enum.Top)
            {
                //If summary is on top we load it before the rows
                sb.AppendLine(string.Format("If &{0} = 0", rootForm.GetVariableNameFromId("start")));
                // On the first page only (start 0), the item layout switches to the summary before
                // Load. LoadCount is then raised, so the summary takes one slot of the page.
                sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
                sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
                sb.AppendLine("EndIf");
            }
            // The arguments of Udp come from GenerateParameterOrdering, in the order of the data
            // provider's signature.
            sb.AppendLine(string.Format("For &{0} in {1}.Udp({2})", this.GetVariableNameFromId("DataProviderSdtItem"), dataprovider.Name, this.GenerateParameterOrdering(dataprovider)));

            sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
            // LoadRow is set to True before the user code and the row-vars subroutine run, so
            // either can set it to False to skip the current row.
            sb.AppendLine(string.Format("&{0} = True", this.GetVariableNameFromId("LoadRow")));
            AppendInitializeInGridItemsCode(sb);
            this.AppendSpecificLoadCode(sb);
            var helper = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
            if (!ParametersHelper.ContainsPagingParameters(dataprovider))
            {
                // A skipped row gives back its number (the Else branch below), so it does not use
                // up a slot of the page window.
                sb.AppendLine(string.Format("If &{0} = True", this.GetVariableNameFromId("LoadRow")));
                sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", this.GetVariableNameFromId("LoadCount"), rootForm.GetVariableNameFromId("start"), rootForm.GetVariableNameFromId("count")));
                sb.AppendLine("Load");
                sb.AppendLine("EndIf");
                sb.AppendLine("Else");
                sb.AppendLine(string.Format("&{0} -= 1", this.GetVariableNameFromId("LoadCount")));
                sb.AppendLine("EndIf");
            }
            else
                sb.AppendLine("Load");
            sb.AppendLine("EndFor");
            // Without paging parameters, start plus count is the highest row number of the page.
            // Example: start 20 and count 10 with data ending at LoadCount 25 gives 25 < 30, so
            // the summary is added.
            if (gridAttributeNodes != null && this.SummaryLocation == SummaryLocation_Enum.Bottom)
            {
                // The bottom summary is added only when the data ran out within the current page.
                // Without paging parameters LoadCount counts every row, so start is added to count.
                if (ParametersHelper.ContainsPagingParameters(dataprovider))
                    sb.AppendLine(string.Format("If &{0} < &{1}", this.GetVariableNameFromId("LoadCount"), rootForm.GetVariableNameFromId("count")));
                else
                    sb.AppendLine(string.Format("If &{0} < &{1} + &{2}", this.GetVariableNameFromId("LoadCount"), rootForm.GetVariableNameFromId("count"), rootForm.GetVariableNameFromId("start")));
                sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
                sb.AppendLine("EndIf");
            }
			return sb.ToString();
        }

        // Each grid variable writes its own initialization text for the current grid type. Append
        // adds no line break, so each fragment must end its own lines.
        private void AppendInitializeInGridItemsCode(StringBuilder sb)
        {
            GridType_Enum gridType = GridType;
            foreach (IGridVariableNode varNode in GridVariables)
            {
                sb.Append(varNode.InitializeGridVariable(gridType, this));
            }
        }


        // Maps the parameters of the first signature, except ReturnValue, to argument expressions
        // in order. Names are compared in lower case: orderby maps to the root form's OrderBy
        // variable, count to count and skip to start. Any other parameter maps to the filter whose
        // InternalName equals its candidate name. Example: (OrderBy, Skip, Count, Country) yields
        // the OrderBy, start and count variables, then the Country filter's load variable, joined
        // by commas. A data provider without a signature yields an empty string.
        private string GenerateParameterOrdering(DataProvider dataprovider)
        {
            SDForm rootForm = this.FormDesignerPart.RootElement as SDForm;

            Signature signature = dataprovider.GetSignatures().FirstOrDefault();
            if (signature != null)
            {
                // The array has one slot for each parameter but one, which leaves out the single
                // ReturnValue excluded by the Where below.
                string[] orderBy = new string[signature.ParametersCount - 1];
                int count = 0;
                foreach (Parameter p in signature.Parameters.Where(p => p.Name != "ReturnValue"))
                {
                    // Only parameters with an Object take a slot, and count advances only for
                    // them.
                    if (p.Object != null)
                    {
                        string param = p.Name.ToLowerInvariant();
                        if (param == "orderby")
                        {
                            orderBy[count] = "&" + (this.FormDesignerPart.RootElement as SDForm).GetVariableNameFromId("OrderBy");
                        }
                        else if (param == "count")
                        {
                            orderBy[count] = "&" + rootForm.GetVariableNameFromId("count");
                        }
                        else if (param == "skip")
                        {
                            orderBy[count] = "&" + rootForm.GetVariableNameFromId("start");
                        }
                        else
                        {
                            //Otherwise the parameter might come from the filters node
                            FiltersNode filterNode = this.GetChildByType<FiltersNode>();
                            if (filterNode != null)
                            {
                                bool isFilterParam = false;
                                string filterName = ParametersHelper.CandidateParameterName(p);
                                foreach (FilterNode filter in filterNode.GetChildrenByType<FilterNode>())
                                {
                                    if (filter.InternalName == filterName)
                                    {
                                        orderBy[count] = "&" + filter.GetVariableNameForLoadEvent();
                                        isFilterParam = true;
                                        break;
                                    }
                                }
                                // With a filters node present, a parameter that matches no filter
                                // stops generation with an error that names the parameter.
                                if (!isFilterParam)
                                    throw new SDPanelDesignerException(string.Format(Messages.ParameterValueNotFoundForParameter, p.Name));
                            }

                        }
                        count++;
                    }
                }

                return String.Join(",", orderBy);
            }
            return string.Empty;
        }

        // SDT grids get no loop here: only the subclass-specific load code, the user section
        // markers and the "Do" of the row-vars subroutine.
        private string GenerateLoadMethodSDTGrid()
        {
            StringBuilder sb = new System.Text.StringBuilder();
            this.AppendSpecificLoadCode(sb);

            var helper = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());

            sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
            return sb.ToString();
        }

        // Writes a usage tips comment block into the generated event, then the user section. No
        // loop is generated, so the user code has to provide the rows.
        private string GenerateLoadMethodNoBaseTable()
        {
            StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine("/* Usage tips:");
            sb.AppendLine("&SearchText: Contains the text placed in the search field");
            sb.AppendLine("&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields are used");
            sb.AppendLine("&start: Contains the index of the first record that should be loaded");
            sb.AppendLine("&count: Contains the amount of records that should be loaded");
            sb.AppendLine("&OrderedBy: Contains the order in which the records should be loaded");
            sb.AppendLine("*/");
            var helper = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());

            sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
            return sb.ToString();
        }

        // Yields the conditions lazily in a fixed order: one per filter (only when the filters
        // node has children), then the pieces of Conditions, then the pieces of
        // AdvancedConditions. Splitting on ';' can yield empty or blank pieces, as "A>1;" gives
        // "A>1" and "". Filter conditions can be null, so the caller drops null or blank entries.
        private IEnumerable<string> GetGridConditions()
        {
            FiltersNode node = GetChildByType<FiltersNode>();
            if (node != null && !node.Children.IsEmpty<BaseDesignerNode>())
            {
                foreach (string condition in node.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data))
                {
                    yield return condition;
                }
            }

            if (!string.IsNullOrEmpty(this.Conditions?.Data))
            {

                string[] conditions = this.Conditions.Data.Split(';');
                for (int i = 0; i < conditions.Length; i++)
                {
                    yield return conditions[i];
                }
            }

            if (!string.IsNullOrEmpty(this.AdvancedConditions?.StrCode))
            {
                string[] conditions = this.AdvancedConditions.StrCode.Split(';');
                for (int i = 0; i < conditions.Length; i++)
                {
                    yield return conditions[i];
                }
            }
        }

        // Works like the data provider body, but the For each always filters by start and count
        // and also stops the loop. Example: start 0 and count 10 load the rows numbered 1 to 10,
        // and the 11th row runs Exit. Rows numbered at or below start are skipped without leaving
        // the loop. Count 0 loads every row and never exits.
        private string GenerateLoadMethodInferredForeach()
        {
            SDForm rootForm = this.FormDesignerPart.RootElement as SDForm;

            AttributesNode gridAttributeNodes = this.GetChildByType<AttributesNode>();
            StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId("LoadCount")));
            if (gridAttributeNodes != null && this.SummaryLocation == SummaryLocation_Enum.Top)
            {
                //If summary is on top we load it before the rows
                sb.AppendLine(string.Format("If &{0} = 0", rootForm.GetVariableNameFromId("start")));
                sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
                sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
                sb.AppendLine("EndIf");
            }

            if (this.BaseTrn != null)
                sb.AppendLine(string.Format("\r\nFor each {0}", this.BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model)));
            else
                sb.AppendLine("\r\nFor each");

            // Each condition that is not blank becomes its own "where" line under the For each.
            foreach (string condition in GetGridConditions().Where(c => !string.IsNullOrWhiteSpace(c)))
            {
                sb.AppendLine(string.Format("where {0}", condition));
            }

            if (!string.IsNullOrEmpty(this.DefinedBy?.Data))
            {
                sb.AppendLine(string.Format("\r\n\t\tdefined by {0}", this.DefinedBy.Data));
            }

            sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
            sb.AppendLine(string.Format("&{0} = True", this.GetVariableNameFromId("LoadRow")));
            AppendInitializeInGridItemsCode(sb);
            this.AppendSpecificLoadCode(sb);
            var helper = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
            sb.AppendLine(string.Format("If &{0} = True", this.GetVariableNameFromId("LoadRow")));
            sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", this.GetVariableNameFromId("LoadCount"), rootForm.GetVariableNameFromId("start"), rootForm.GetVariableNameFromId("count")));
            sb.AppendLine("Load");
            sb.AppendLine("Else");
            // Reached only for rows outside the window. A row number past start plus count means
            // the page is full, so the loop is left instead of reading more records.
            sb.AppendLine(string.Format("If  &{0} > &{1} + &{2}", this.GetVariableNameFromId("LoadCount"), rootForm.GetVariableNameFromId("start"), rootForm.GetVariableNameFromId("count")));
            sb.AppendLine("Exit");
            sb.AppendLine("EndIf");
            sb.AppendLine("EndIf");
            sb.AppendLine("Else");
            sb.AppendLine(string.Format("&{0} -= 1", this.GetVariableNameFromId("LoadCount")));
            sb.AppendLine("EndIf");
            sb.AppendLine("EndFor");
            if (gridAttributeNodes != null && this.SummaryLocation == SummaryLocation_Enum.Bottom)
            {
                // After an Exit, LoadCount is start + count + 1. With start 20 and count 10 it is
                // 31, so no summary is added. Data that runs out at 25 is below 30, so the summary
                // is loaded.
                sb.AppendLine(string.Format("If &{0} < &{1} + &{2}", this.GetVariableNameFromId("LoadCount"), rootForm.GetVariableNameFromId("count"), rootForm.GetVariableNameFromId("start")));
                sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
                sb.AppendLine("EndIf");
            }
            return sb.ToString();
        }

        // Base table grids get no For each here. Their conditions and orders reach the layout
        // through AppendGridData, where GenerateGridConditionsPropertyValue returns text only for
        // this grid type.
        private string GenerateLoadMethodWithBaseTable()
        {
            StringBuilder sb = new System.Text.StringBuilder();
            this.AppendSpecificLoadCode(sb);
            var helper = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(helper.GetUserSectionStart());
            sb.AppendLine(helper.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));
            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementerAttribute("UserDefaultAction")]
        public string GenerateDefaultActionUserMethod()
        {
            return string.Empty;
        }

        // As written, ShouldGenerateDefaultAction returns true, so this always returns the user
        // section markers followed by a "Do" of the UserDefaultAction subroutine.
        [BaseDesignerNodeMethodImplementer("DefaultAction")]
        public string GenerateDefaultActionMethod()
        {
            string template = null;
            if (ShouldGenerateDefaultAction())
            {
                StringBuilder sb = new System.Text.StringBuilder();

                var helper = new UserMethodGeneratorHelper("DefaultAction");
                sb.AppendLine(helper.GetUserSectionStart());
                sb.AppendLine(helper.GetUserSectionEnd());

                sb.AppendLine("Do " + this.GetEventNameFromId("UserDefaultAction"));

                template = sb.ToString();
            }

            return template;
        }

        public bool ShouldGenerateDefaultAction()
        {
            return true;
        }

        // No declared method gets generated parameters.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        // Returns text only for base table grids and null for every other type. Each non-empty
        // filter condition gets a ';' and its own line, and Conditions is added unchanged.
        // Example: filters "A>1" and "" with Conditions "B=2" give "A>1;" and "B=2" on two lines.
        public string GenerateGridConditionsPropertyValue()
        {

            if (this.GridType == GridType_Enum.WithBaseTable)
            {
                StringBuilder sb = new StringBuilder();
                FiltersNode node = GetChildByType<FiltersNode>();
                if (node != null && node.GetChildrenByType<FilterNode>().Count() > 0)
                {
                    foreach (FilterNode condition in node.GetChildrenByType<FilterNode>())
                    {
                        if (!string.IsNullOrEmpty(condition.Condition.Data))
                        {
                            sb.AppendLine(condition.Condition.Data + ";");
                        }
                    }
                }

                if (!string.IsNullOrEmpty(this.Conditions?.Data))
                {
                    sb.AppendLine(this.Conditions.Data);
                }

                return sb.ToString();
            }
            return null;

        }

        // Yields, lazily and in this order, only the variables the current grid type uses, each
        // tagged with the id declared on the class. These are the data provider item, LoadCount
        // and LoadRow, the grid's own SDT variable and ItemSelected.
        public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varsPart)
        {
            GridType_Enum gridType = this.GridType;

            if (gridType == GridType_Enum.DataProviderGrid)
            {
                KBModel model = this.FormDesignerPart.Model;
                DataProvider dataprovider = this.DataProvider.GetKBObject(model) as DataProvider;
                Jalnora.Genexus.Common.Objects.SDT dataProviderSdtOutput = ((DataProvider)this.DataProvider.GetKBObject(model)).GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject(model) as Jalnora.Genexus.Common.Objects.SDT;
                bool outputCollection = dataprovider.GetPropertyValue<bool>("OutputCollection");
                Jalnora.Genexus.Common.Variable dpSdtItemVar = new Jalnora.Genexus.Common.Variable(varsPart);
                // A data provider that returns a collection makes the item variable the output SDT
                // itself. Otherwise the output SDT is the collection, and the item takes the type
                // of its root's collection item level.
                if (outputCollection)
                {
                    VariableDefinitionHelper.DefineVariableOnSDT(dpSdtItemVar, dataProviderSdtOutput);
                }
                else
                {
                    VariableDefinitionHelper.DefineVariableOnSDTLevel(dpSdtItemVar, dataProviderSdtOutput, dataProviderSdtOutput.SDTStructure.Root.CollectionItemName);
                }
                yield return new FormVariable(dpSdtItemVar, "DataProviderSdtItem");
            }

            //paging variables
            if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
            {
                Jalnora.Genexus.Common.Variable loadCountVar = new Jalnora.Genexus.Common.Variable(varsPart);
                loadCountVar.Type = Jalnora.Genexus.Common.eDBType.NUMERIC;
                yield return new FormVariable(loadCountVar, "LoadCount");

                Jalnora.Genexus.Common.Variable loadRowVar = new Jalnora.Genexus.Common.Variable(varsPart);
                loadRowVar.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
                yield return new FormVariable(loadRowVar, "LoadRow");
            }

            if (this.GridDefinesSDT())
            {
                Jalnora.Genexus.Common.Variable sdtVar = new Jalnora.Genexus.Common.Variable(varsPart);
                Jalnora.Genexus.Common.Objects.SDT gridSdt = this.GridSDT.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
                VariableDefinitionHelper.DefineVariableOnSDT(sdtVar, gridSdt);
                yield return new FormVariable(sdtVar, "SDTVariable");
            }

            // ItemSelected is declared only when the layout contains a selection variable, so
            // grids without one get no extra variable.
            if (this.ContainsSelectionVariableInLayout())
            {
                //Selected row variable
                Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(varsPart);
                variable.Type = Jalnora.Genexus.Common.eDBType.BOOLEAN;
                yield return new FormVariable(variable, "ItemSelected");
            }

        }

        // GridType is read once into gridType, and the later comparisons reuse it. The result is
        // true for the inferred For each, WithoutBaseTable and data provider grids.
        public bool RequiresPagingVariables()
        {
            GridType_Enum gridType;
            return (gridType = this.GridType) == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.WithoutBaseTable
                || gridType == GridType_Enum.DataProviderGrid;
        }

		// True only when the filters node has at least one FilterNode child and shows its filters
		// OnBrowser.
		public bool RequiresSearchVariables()
        {
            FiltersNode filterNodes = this.GetChildByType<FiltersNode>();
            if(filterNodes != null)
            {
                if (!filterNodes.GetChildrenByType<FilterNode>().IsEmpty() && filterNodes.VisualizationMode == VisualizationModeEnum.OnBrowser)
                    return true;
            }
            return false;
        }

        // True whenever the filters node uses OnDemand mode, even with no filters under it.
        public bool RequiresSearchAction()
        {
            FiltersNode filterNodes = this.GetChildByType<FiltersNode>();
            if (filterNodes != null)
            {
				return filterNodes.VisualizationMode == VisualizationModeEnum.OnDemand;
            }
			return false;
		}

        // Checks run in a fixed order of precedence, and the first match wins. Example: a grid
        // with both a data provider and attribute children is a DataProviderGrid. A grid with only
        // variables is inferred For each when at least one variable is based on an attribute and
        // loads from it. Otherwise it is WithoutBaseTable.
        public GridType_Enum GridType
        {
            get
            {
                if (this.GridSDT != null)
                    return GridType_Enum.SDTGrid;

                if (this.DataProvider != null)
                    return GridType_Enum.DataProviderGrid;

                if (!GridAttributes.IsEmpty())
                {
                    return GridType_Enum.WithBaseTable;
                }

                if (GridVariables.IsEmpty())
                {
                    return GridType_Enum.WithoutBaseTable;
                }

                if (GridVariables.Any(varNode => varNode.BasedOn.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Attribute && varNode.LoadFromAttribute))
                    return GridType_Enum.WithoutBaseTableForEachInfered;

                return GridType_Enum.WithoutBaseTable;
            }
        }

        // Writes the grid data block of the layout: the conditions text, one order entry per
        // option with its attribute and flag pairs, and a search attribute per filter. Search
        // attributes are written only for filters shown OnBrowser. The orders and search wrappers
        // are written even when they are empty.
        internal void AppendGridData (StringBuilder sb)
        {
            FiltersNode filterNodes = this.GetChildByType<FiltersNode>();
            OrdersNode ordersNode = this.GetChildByType<OrdersNode>();
            sb.Append(SDLayoutHelper.BeginGridData(this.GetControlNameFromId("Grid"), GenerateGridConditionsPropertyValue()));
            sb.Append(SDLayoutHelper.BeginGridDataOrders());
            if (ordersNode != null)
            {
                foreach(OrderOption orderOption in ordersNode.GecyviLorptions())
                {
                    sb.Append(SDLayoutHelper.BeginGridDataOrder(orderOption.Description));
                    foreach((Jalnora.Genexus.Common.Objects.Attribute, bool) attr in orderOption.Attributes)
                    {
                        // Item1 is the attribute and Item2 its flag, passed to the helper in that
                        // order.
                        sb.Append(SDLayoutHelper.GridDataOrderAttribute(attr.Item1, attr.Item2));
                    }
                    sb.Append(SDLayoutHelper.EndGridDataOrder());
                }
            }
            sb.Append(SDLayoutHelper.EndGridDataOrders());
            sb.Append(SDLayoutHelper.BeginGridDataSearch());
            if (filterNodes != null && !filterNodes.Children.IsEmpty<BaseDesignerNode>() && filterNodes.VisualizationMode == VisualizationModeEnum.OnBrowser)
            {
                foreach(FilterNode filterNode in filterNodes.GetChildrenByType<FilterNode>())
                {
                    // Each search entry binds the filter's FilterVariable, prefixed with '&', to
                    // the filter's Name.
                    sb.Append(SDLayoutHelper.GridDataAttribute(string.Format("&{0}", filterNode.GetVariableNameFromId("FilterVariable")), filterNode.Name));
                }
            }
            sb.Append(SDLayoutHelper.EndGridDataSearch());
            sb.Append(SDLayoutHelper.EndGridData());
        }

        // Example: a main SDT variable X with LevelGridSDT "Lines" gives "&X.Lines". An empty
        // level gives "&X".
        internal string GetSDTCollection()
        {
            string prefix = "&" + GetMainSDT();
            return !String.IsNullOrEmpty(LevelGridSDT) ? prefix + "." + LevelGridSDT : prefix;
        }
		
		// A grid that owns its SDT returns its own variable. Otherwise the node found by
		// SDTHandlingHelper supplies the name, recursively for a parent grid or as a level for an
		// attributes node. Any other node, or none, raises an error that names this grid and its
		// SDT element.
		internal string GetMainSDT()
		{
            if (this.GridDefinesSDT())
            {
                return this.GridSDTVariableName();
            }
            BaseDesignerNode commonParentNode = SDTHandlingHelper.GetSDTDefinerNode(this);
            if (commonParentNode is BaseGridNode)
            {
                return (commonParentNode as BaseGridNode).GetMainSDT();
            }
            else if (commonParentNode is AttributesNode)
            {
                return (commonParentNode as AttributesNode).GetLevelSDT();
            }
            throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, GetBasedOnSdtElementName(this.BasedOnSdtObject, this.LevelGridSDT)));
        }

        // True only for an SDT grid with an empty LevelGridSDT. Grids bound to a level borrow the
        // SDT of an enclosing node instead.
        internal bool GridDefinesSDT()
		{
			if (this.GridType != GridType_Enum.SDTGrid)
				return false;
            else if(String.IsNullOrEmpty(this.LevelGridSDT))
                return true;
			else 
				return false;
		}

		internal string GridSDTVariableName()
		{
            return this.GetVariableNameFromId("SDTVariable");
		}

        // Data provider grids are checked against the provider's output, and base table grids
        // always pass. Every other type fails when it has an OrdersNode child, and reports that
        // error at this node's designer position.
        protected override bool InternalValidateData(OutputMessages output)
        {
			switch(this.GridType)
			{
                case GridType_Enum.DataProviderGrid:
                    return ValidateDataProviderGrid(output);
                case GridType_Enum.WithBaseTable:
                    return true;
            }
            if (this.HasChildNodeType(typeof(OrdersNode)))
            {
                output.Add(new Jalnora.Common.Diagnostics.OutputError(Messages.OnlyGridsWithBaseTableCanContainOrdersInSD, Jalnora.Common.Diagnostics.MessageLevel.Error, new Jalnora.Common.Location.IPosition[] { new K2B.ObjectDesigner.FormDesignerPosition(this) }));
                return false;
            }
			return true;
        }

        // Checks every grid variable that loads from the data provider and reports each one with
        // no matching leaf member, rather than stopping at the first. The name match is
        // case-sensitive.
        private bool ValidateDataProviderGrid(OutputMessages output)
        {
            bool result = true;

            List<string> sdtMemberNames = GetValidNamesFromDataProvider();

            foreach (IGridVariableNode varNode in GridVariables)
            {
                if (!sdtMemberNames.Contains(varNode.InternalName) && varNode.LoadFromDataProvider)
                {
                    output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(Messages.VariableDoesNotMatchSDTMember, varNode.InternalName, this.DataProvider.GetFullQualifiedName(this.FormDesignerPart.Model))));
                    result = false;
                }
            }
            return result;

        }

        // Collects the names of the leaf items under the root of the data provider's output SDT,
        // the members a grid variable can be loaded from.
        private List<string> GetValidNamesFromDataProvider()
        {
            List<string> names = new List<string>();
            KBModel model = this.FormDesignerPart.Model;
            foreach (Jalnora.Genexus.Common.Parts.SDT.SDTItem item in (((Jalnora.Genexus.Common.Objects.DataProvider)this.DataProvider.GetKBObject(model)).
                GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject(model) as
                Jalnora.Genexus.Common.Objects.SDT).SDTStructure.Root.GetItems<Jalnora.Genexus.Common.Parts.SDT.SDTItem>().Where(i=> i.IsLeafItem))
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
