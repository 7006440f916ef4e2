/*
 * Generates the code, layout and variables for a grid node in a panel designer. The grid's kind
 * (SDT, data provider, base table, inferred For each, or none) is worked out from its properties
 * by GridType, and that kind decides the Load code, the variables declared and the validation. The
 * Load code for data provider and inferred For each grids counts rows in LoadCount and uses the
 * form's start and count variables to load only the requested page. It can also add a summary row
 * at the top or bottom of the grid when an AttributesNode child exists. Child FiltersNode,
 * OrdersNode and AttributesNode nodes feed conditions, parameters, orders and layout, and the
 * filter node's visualization mode decides where filters appear. Control, variable and method
 * names come from the class attributes, where {InternalName} is replaced, so a grid named Grid1
 * gets names such as GridFilter_Grid1 and LoadCount_Grid1.
 */
using System; 
using System.ComponentModel;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.BL.Framework;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Designer;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WWP;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.ObjectDesignerHelpers;
using LanviRa.Resources;
using Artech.Genexus.Common.Types;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("Grid", ControlType_Enum.Default, ControlVisibilityType_Enum.Show, "{InternalName}")]
    [ControlDef("GridFilter", ControlType_Enum.Default, ControlVisibilityType_Enum.Show, "GridFilter_{InternalName}")] 
    [MethodDef("Load", MethodType_Enum.Defined, MethodVisibilityType_Enum.Protected, "{InternalName}.Load")] 
    [MethodDef("UserDefaultAction", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Public, "'U_GridDefaultAction{InternalName}'")] 
    [MethodDef("SubLoadRowVars", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Public, "'U_LoadRowVars{InternalName}'")] 
    [ControlDef("GridSummary", ControlType_Enum.Default, ControlVisibilityType_Enum.Show, "GridSummary_{InternalName}")]
    [VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Protected, "DP_SDT_ITEM_{InternalName}", true)] 
    [VariableDef("LoadCount", VariableVisibilityType_Enum.Protected, "LoadCount_{InternalName}", true)] 
	[MethodDef("DefaultAction", MethodType_Enum.Defined, MethodVisibilityType_Enum.Protected, "'E_GridDefaultAction{InternalName}'")] 
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Protected, "{InternalName}_SDT", true)]
	[VariableDef("LoadRow", VariableVisibilityType_Enum.Protected, "LoadRow_{InternalName}", true)]
	[VariableDef("ItemSelected", VariableVisibilityType_Enum.Protected, "ItemSelected_{InternalName}", true)]
	public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
	{
        #region Overriden Methods

		public override string InternalCaption
		{
			get 
			{ 
				// Uses the node's InternalName as its caption, and falls back to the base caption
				// only while that name is null or empty.
				return (string.IsNullOrEmpty(this.InternalName)) ? base.InternalCaption : this.InternalName;
			}
		}

        #endregion
	

        #region IGetCommands
		// Yields one command, the grid layout change, so the designer offers it for every grid
		// node.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands() 
		{
            yield return new CommandChangeGridLayout();
        }
        #endregion

        #region Node Properties

        // Takes the literal values "<default>" or "<unlimited>", or any other text, as the
        // attribute's value list allows.
        [DefaultValue("<default>")]
		[NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
		public string Page 
		{
			get { return this.GetPropertyValue<string>("Page"); }
			set { this.SetPropertyValue("Page", value); }
		}
		// Used in two ways. The inferred For each Load code splits the text on ';' and writes one
		// where clause per piece. GenerateGridConditionsPropertyValue passes the text on unchanged
		// for base table grids.
		[DefaultValue("")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public ConditionType Conditions
		{
			get { return this.GetPropertyValue<ConditionType>("Conditions"); }
			set { this.SetPropertyValue("Conditions", value); }
		}
		// Split on ';' just like Conditions, but read only by the inferred For each Load code and
		// not by the grid data conditions.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue("")]
		public Code AdvancedConditions
		{
			get { return this.GetPropertyValue<Code>("AdvancedConditions"); }
			set { this.SetPropertyValue("AdvancedConditions", value); }			
		}

		[BaseDesignerNodeVisibleResolver("")]
		[NodePropertyDefinition]
		public ParseAttributesList DefinedBy
		{
			get { return this.GetPropertyValue<ParseAttributesList>("DefinedBy"); }
			set { this.SetPropertyValue("DefinedBy", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("100%")]
		public string ScrollHeight
		{
			get { return this.GetPropertyValue<string>("ScrollHeight"); }
			set { this.SetPropertyValue("ScrollHeight", value); }
		}

        [Category("Data Source")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        public KBObjectReference DataProvider
        {
            get { return this.GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { this.SetPropertyValue("DataProvider", value); }
        }

        [Category("Data Source")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
		[KBObjectReferenceSettings(typeof(Transaction))]
		public KBObjectReference BaseTrn
		{
			get { return this.GetPropertyValue<KBObjectReference>("BaseTrn"); }
			set { this.SetPropertyValue("BaseTrn", value); }
		}

        [Category("SDT")]
        [KBObjectReferenceSettings(typeof(SDT))]
        [NodePropertyDefinition]
		public KBObjectReference GridSDT 
		{
			get { return this.GetPropertyValue<KBObjectReference>("GridSDT"); }
			set { this.SetPropertyValue("GridSDT", value); }
		}

        // Null when GridSDT is unset or when the reference does not resolve to an SDT in the
        // current model.
        public SDT BasedOnSdtObject
        {
            get
            {
                return this.GridSDT?.GetKBObject(this.FormDesignerPart.Model) as SDT;
            }
        }

		[NodePropertyDefinition]
		[Category("SDT")]
		public string LevelGridSDT
		{
			get { return this.GetPropertyValue<string>("LevelGridSDT"); }
			set { this.SetPropertyValue("LevelGridSDT", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Grid Summary")]
		public SummaryLocation_Enum SummaryLocation
		{
            get { return this.GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }
            set { this.SetPropertyValue("SummaryLocation", value); }
		}

		// Passed as the last argument to BeginGridData in AppendGridData.
		[NodePropertyDefinition]
		[Category("Refresh timeout")]
		public int Lapse
		{
			get { return this.GetPropertyValue<int>("Lapse"); }
			set { this.SetPropertyValue("Lapse", value); }
		}

		// BaseTrn is offered only when no data provider is set and the grid has attributes.
		// SummaryLocation is offered only when an AttributesNode child exists, because the Load
		// code only builds summaries in that case. Every other property stays visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
            if (propertyName == "BaseTrn")
                return DataProvider == null && !GridAttributes.IsEmpty();

            if (propertyName == "SummaryLocation")
				return base.GetChildByType<AttributesNode>() != null;
            return true;
		}

        #endregion

		#region ISDGenerator

		// With fixed-position filters, the filter layout goes in the first row of a table named
		// from the GridFilter control, and the grid goes in the second row. With no filters node,
		// no filter children, or any other visualization mode, only the grid layout is returned.
		public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
            FiltersNode filtersNode = base.GetChildByType<FiltersNode>();
            if (filtersNode == null || filtersNode.Children.IsEmpty() || filtersNode.VisualizationMode != VisualizationModeEnum.FixedPosition )
                return GetGridLayout(s, layoutRoot);   

            return (new StringBuilder())
                .Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("GridFilter")))
                    .Append(SDLayoutHelper.BeginTableRow())
                        .Append(SDLayoutHelper.BeginTableCell())
                            .Append(filtersNode.GetLayout(s, layoutRoot)) 
                        .Append(SDLayoutHelper.EndTableCell())
                    .Append(SDLayoutHelper.EndTableRow())
                    .Append(SDLayoutHelper.BeginTableRow())
                        .Append(SDLayoutHelper.BeginTableCell())
                            .Append(GetGridLayout(s, layoutRoot))
                        .Append(SDLayoutHelper.EndTableCell())
                    .Append(SDLayoutHelper.EndTableRow())
                .Append(SDLayoutHelper.EndTable())
                .ToString();
		}

		// Reads the FiltersNode child without a null check, so it is meant for grids that have
		// filters. It builds a single high-priority action bar item bound to the filters node's
		// ShowFilters control and event, with the image set in the panel settings.
		internal string GetSearchButtonLayout(System.Xml.XmlNode layoutRoot, LayoutSize s)
		{
			SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			FiltersNode filtersNode = base.GetChildByType<FiltersNode>();
			return SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High)
				+ SDLayoutHelper.Action(filtersNode.GetControlNameFromId("ShowFilters"),
					filtersNode.GetEventNameFromId("ShowFilters"),
					0, 0, string.Empty, true, InvisibleModeEnum.CollapseSpace, true, settings.ShowFiltersActionImage,
					null, ImagePositionEnum.AboveText, null)
				+ SDLayoutHelper.EndActionBarItem();
		}

		// Parses the content layout as XML and appends the summary layout inside the first grid
		// element it finds. The content is therefore expected to be one XML document with a grid
		// element. Without an AttributesNode the text is returned unparsed.
		private string GetGridLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			string layout = this.GetGridContentLayout(s, layoutRoot);
			AttributesNode attributesNode = base.GetChildByType<AttributesNode>();
			if (attributesNode == null)
				return layout;

			System.Xml.XmlDocument layoutDoc = new System.Xml.XmlDocument();
			layoutDoc.InnerXml = layout;

			System.Xml.XmlNode gridNode = layoutDoc.SelectSingleNode("//grid");

			string summaryLayout = attributesNode.GetLayout(s, layoutRoot);
			gridNode.InnerXml = gridNode.InnerXml + summaryLayout;
			
			return layoutDoc.InnerXml;
		}

		#endregion

		#region LoadMethod

		// Emits an empty body for the user subroutine. The Load code of every grid type ends with
		// a Do call to it.
		[BaseDesignerNodeMethodImplementer("SubLoadRowVars")]
		public string GenerateLoadRowVarsSubroutine()
		{
			return string.Empty;
		}

		// Picks the generator from GridType. Any enum value not listed here yields null.
		[BaseDesignerNodeMethodImplementer("Load")]
		public string GenerateLoadMethod()
		{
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

        // Reached only through GenerateLoadMethod when GridType is DataProviderGrid, so the
        // DataProvider reference is set, though it may still fail to resolve and then throws. Each
        // item of the provider's output is read in a For loop. LoadCount is raised per item and
        // lowered again for rows whose LoadRow was cleared, so skipped rows take no paging slot.
        private string GenerateLoadMethodDataProviderGrid()
        {
            AttributesNode summaryAttributesNode = base.GetChildByType<AttributesNode>();
            SDForm form = this.FormDesignerPart.RootElement as SDForm;
            DataProvider dataProvider = this.DataProvider.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
            if (dataProvider == null)
                throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);

            var sb = new StringBuilder();
            sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId("LoadCount")));

            // Add summary attributes
            if (summaryAttributesNode != null && this.SummaryLocation == SummaryLocation_Enum.Top)
            {
                sb.AppendLine(string.Format("If &{0} = 0", form.GetVariableNameFromId("start")));
                sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));

                sb.AppendLine("Load");
                sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
                sb.AppendLine("EndIf");
            }

            // The argument list comes from GenerateParameterOrdering, which maps the provider's
            // skip and count parameters to the form's start and count variables.
            sb.AppendLine(string.Format("For &{0} in {1}.Udp({2})", this.GetVariableNameFromId("DataProviderSdtItem"), dataProvider.Name, this.GenerateParameterOrdering(dataProvider)));
            sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
            // Set before the generated init code, the user section and the LoadRowVars subroutine,
            // so any of them can clear it to drop the current row.
            sb.AppendLine(string.Format("&{0} = True", this.GetVariableNameFromId("LoadRow")));

            // Auto generated code
            this.AppendInitializeInGridItemsCode(sb);

            this.AppendSpecificLoadCode(sb);

            UserMethodGeneratorHelper userMethodGenerator = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(userMethodGenerator.GetUserSectionStart());   
            sb.AppendLine(userMethodGenerator.GetUserSectionEnd());
            sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

            // Without paging parameters the provider returns every item, so paging is done here.
            // With start 10 and count 5, only items where LoadCount is 11 to 15 are loaded, and
            // count 0 loads all of them. With paging parameters the provider already returns one
            // page, so each item is loaded.
            if (!ParametersHelper.ContainsPagingParameters(dataProvider))
            {
                sb.AppendLine(string.Format("If &{0} = True", this.GetVariableNameFromId("LoadRow")));
                sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", this.GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("start"), form.GetVariableNameFromId("count")));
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

            // Repeat summary
            if (summaryAttributesNode != null && this.SummaryLocation == SummaryLocation_Enum.Bottom)
            {
                // The bottom summary is added only when fewer rows than the page end were counted,
                // which means this page is the last one. Without paging parameters LoadCount
                // includes skipped rows, so start is added as in the inferred For each variant.
                if (!ParametersHelper.ContainsPagingParameters(dataProvider))
                    sb.AppendLine(string.Format("If &{0} < &{1} + &{2}", this.GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("count"), form.GetVariableNameFromId("start")));
                else
                    sb.AppendLine(string.Format("If &{0} < &{1}", this.GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("count")));
                // Switches the grid to the summary item layout before the extra Load, so that row
                // uses the summary layout.
                sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
                sb.AppendLine("EndIf");
            }

            return sb.ToString();
        }
        
        // Each grid variable writes its own init code for this row. The grid type is read once and
        // passed to every variable.
        private void AppendInitializeInGridItemsCode(StringBuilder sb)
        {
            GridType_Enum gridType = this.GridType;
            foreach (var varNode in this.GridVariables)
            {
                sb.Append(varNode.InitializeGridVariable(gridType, this));
            }
        }

        // Uses the first signature only and returns empty text when there is none. The array
        // leaves one slot out for ReturnValue, which is filtered from the loop. Names are matched
        // case-insensitively. For parameters (Skip, Count, CustomerName) and a filter named
        // CustomerName, the result is the start variable, the count variable and that filter's
        // load variable, each with a leading '&', joined by commas.
        private string GenerateParameterOrdering(DataProvider dataprovider)
		{
			var signature = dataprovider.GetSignatures().FirstOrDefault();
            if (signature == null)
                return string.Empty;

            SDForm form = (SDForm)this.FormDesignerPart.RootElement;
            string[] ordering = new string[signature.ParametersCount - 1];

            int indexParam = 0;
            foreach (var p in signature.Parameters.Where(p => p.Name != "ReturnValue"))
            {
                // Parameters with no Object are skipped without moving indexParam, so the next
                // parameter takes this slot.
                if (p.Object == null)
                    continue;
                
                var parameterName = p.Name.ToLowerInvariant();
                switch (parameterName)
                {
                    case "orderby":
                        ordering[indexParam] = "&" + form.GetVariableNameFromId("OrderBy");
                        break;

                    case "count":
                        ordering[indexParam] = "&" + form.GetVariableNameFromId("count");
                        break;

                    case "skip":
                        ordering[indexParam] = "&" + form.GetVariableNameFromId("start");
                        break;

                    default:
                        // Any other parameter must match a filter node by its own name or by the
                        // helper's candidate name. If no filter matches it, generation stops with
                        // an exception naming the parameter.
                        FiltersNode filterNodes = base.GetChildByType<FiltersNode>();
                        if (filterNodes != null)
                        {
                            bool found = false;
                            string candidateParameterName = ParametersHelper.CandidateParameterName(p);
                            foreach (var filterNode in filterNodes.GetChildrenByType<FilterNode>())
                            {
                                if (filterNode.InternalName.Equals(p.Name, StringComparison.InvariantCultureIgnoreCase) ||
                                    filterNode.InternalName.Equals(candidateParameterName, StringComparison.InvariantCultureIgnoreCase))
                                {                                    
                                    ordering[indexParam] = "&" + filterNode.GetVariableNameForLoadEvent();
                                    found = true;
                                    break;
                                }
                            }
                            if (!found)
                                throw new SDPanelDesignerException(string.Format(Messages.ParameterValueNotFoundForParameter, p.Name));
                        }

                        break;
                }
                indexParam++;
            }

            return string.Join(",", ordering);
		}

		// An SDT grid gets no loop here; its Load code is only the specific load code, the user
		// section and the subroutine call.
		private string GenerateLoadMethodSDTGrid()
		{
            StringBuilder sb = new StringBuilder();
            UserMethodGeneratorHelper userMethodGenerator;

            this.AppendSpecificLoadCode(sb);
            userMethodGenerator = new UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(userMethodGenerator.GetUserSectionStart());
            sb.AppendLine(userMethodGenerator.GetUserSectionEnd());

            sb.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

            return sb.ToString();

        }

		// The usage notes are written as a comment block into the generated code, followed by the
		// user section and the subroutine call. No loop or paging code is emitted.
		private string GenerateLoadMethodNoBaseTable()
		{
			var load = new StringBuilder();
			UserMethodGeneratorHelper userMethodGenerator;

			load.AppendLine("/* Usage tips:");
			load.AppendLine("&SearchText: Contains the text placed in the search field");
			load.AppendLine("&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields are used");
			load.AppendLine("&start: Contains the index of the first record that should be loaded");
			load.AppendLine("&count: Contains the amount of records that should be loaded");
			load.AppendLine("&OrderedBy: Contains the order in which the records should be loaded");
			load.AppendLine("*/");

			userMethodGenerator = new UserMethodGeneratorHelper("LoadRowVars");
			load.AppendLine(userMethodGenerator.GetUserSectionStart());
			load.AppendLine(userMethodGenerator.GetUserSectionEnd());

			load.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			return load.ToString();
		}
        
        // Yields lazily, in this order: each filter's condition, then the Conditions pieces, then
        // the AdvancedConditions pieces. Splitting on ';' can produce empty or blank pieces, and
        // these are yielded too. The caller skips them.
        private IEnumerable<string> GetGridConditions()
        {
            FiltersNode filtersNode = base.GetChildByType<FiltersNode>();
            if (filtersNode != null && !filtersNode.Children.IsEmpty())
            {
                foreach (string condition in filtersNode.GetChildrenByType<FilterNode>().Select(f => f.Condition.Data))
                    yield return condition;
            }
            if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data))
            {
                foreach (string condition in this.Conditions.Data.Split(';'))
                    yield return condition;
            }
            if (this.AdvancedConditions != null && !string.IsNullOrEmpty(this.AdvancedConditions.StrCode))
            {
                foreach (string condition in this.AdvancedConditions.StrCode.Split(';'))
                    yield return condition;
            }
        }

		// Paging works as in the data provider variant, with one difference. Once LoadCount passes
		// start + count, the loop exits, so rows after the page are never read.
		private string GenerateLoadMethodInferredForeach()
		{
            SDForm form = this.FormDesignerPart.RootElement as SDForm;
            AttributesNode summaryAttributesNode = base.GetChildByType<AttributesNode>();
			var load = new StringBuilder();
			UserMethodGeneratorHelper userMethodGenerator;

			load.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId("LoadCount")));

            // Add summary attributes
			if(summaryAttributesNode != null && this.SummaryLocation == SummaryLocation_Enum.Top)
            {
    			load.AppendLine(string.Format("If &{0} = 0", form.GetVariableNameFromId("start")));
    			load.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
    			load.AppendLine("Load");
    			load.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
    			load.AppendLine("EndIf");
            }

			// With no base transaction, a bare For each is written and the table is left to be
			// inferred from the attributes used inside the loop.
			if (this.BaseTrn != null)
				load.AppendLine(string.Format("\r\nFor each {0}",
					this.BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model)));
			else
				load.AppendLine("\r\nFor each");

			// Every condition from filters, Conditions and AdvancedConditions becomes its own
			// where clause. Empty pieces from splitting on ';' are skipped.
			foreach (string condition in this.GetGridConditions())
			{
				if (string.IsNullOrWhiteSpace(condition))
					continue;
				load.AppendLine(string.Format("where {0}", condition));
			}

			// Appended after the where clauses, on its own line.
			if (this.DefinedBy != null && !string.IsNullOrEmpty(this.DefinedBy.Data))
				load.AppendFormat("\r\n\t\tdefined by {0}\r\n", this.DefinedBy.Data);

			load.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));			
			load.AppendLine(string.Format("&{0} = True", this.GetVariableNameFromId("LoadRow")));

			this.AppendInitializeInGridItemsCode(load);
            this.AppendSpecificLoadCode(load);

			userMethodGenerator = new UserMethodGeneratorHelper("LoadRowVars");
			load.AppendLine(userMethodGenerator.GetUserSectionStart());
			load.AppendLine(userMethodGenerator.GetUserSectionEnd());

			load.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			load.AppendLine(string.Format("If &{0} = True", this.GetVariableNameFromId("LoadRow")));
			load.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", this.GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("start"), form.GetVariableNameFromId("count")));
			load.AppendLine("Load");
			load.AppendLine("Else");
			// Reached only for rows outside the page window. A row below start just continues,
			// while a row past the end leaves the loop.
			load.AppendLine(string.Format("If  &{0} > &{1} + &{2}", this.GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("start"), form.GetVariableNameFromId("count")));
			load.AppendLine("Exit");
			load.AppendLine("EndIf");
			load.AppendLine("EndIf");
			load.AppendLine("Else");
			load.AppendLine(string.Format("&{0} -= 1", this.GetVariableNameFromId("LoadCount")));
			load.AppendLine("EndIf");
            load.AppendLine("EndFor");
            
			// Repeat summary
			if (summaryAttributesNode != null && this.SummaryLocation == SummaryLocation_Enum.Bottom)	{
			    // With start 10 and count 5, a final LoadCount of 13 is below 15, so this was the
			    // last page and the bottom summary is loaded. A full page with LoadCount 15 gets
			    // no summary.
			    load.AppendLine(string.Format("If &{0} < &{1} + &{2}",
			    	this.GetVariableNameFromId("LoadCount"),
			        form.GetVariableNameFromId("count"),
			        form.GetVariableNameFromId("start")));

				load.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
			
				load.AppendLine("Load");
				
				load.AppendLine("EndIf");
			}
            
			return load.ToString();
		}

		// Like the SDT variant, this emits no loop: only the specific load code, the user section
		// and the subroutine call.
		private string GenerateLoadMethodWithBaseTable()
		{
			var load = new StringBuilder();
			UserMethodGeneratorHelper userMethodGenerator;

            this.AppendSpecificLoadCode(load);
			userMethodGenerator = new UserMethodGeneratorHelper("LoadRowVars");
			load.AppendLine(userMethodGenerator.GetUserSectionStart());
			load.AppendLine(userMethodGenerator.GetUserSectionEnd());
			
			load.AppendLine("Do " + this.GetEventNameFromId("SubLoadRowVars"));

			return load.ToString();
		}
        #endregion LoadMethod

        #region Default Action Method

		// Returns true unconditionally, so GenerateDefaultActionMethod always builds its body and
		// the null branch there is not taken.
		public bool ShouldGenerateDefaultAction()
		{
			return true;
		}

		[BaseDesignerNodeMethodImplementer("UserDefaultAction")]
		public string GenerateDefaultActionUserMethod()
		{
			return string.Empty;
		}

		// Emits an empty user section followed by a Do call to the user default action method.
		[BaseDesignerNodeMethodImplementer("DefaultAction")]
		public string GenerateDefaultActionMethod()
		{
			if (ShouldGenerateDefaultAction())
			{
				StringBuilder defaultAction = new StringBuilder();
				UserMethodGeneratorHelper userMethodGenerator;

				userMethodGenerator = new UserMethodGeneratorHelper("DefaultAction");
				defaultAction.AppendLine(userMethodGenerator.GetUserSectionStart());
				defaultAction.AppendLine(userMethodGenerator.GetUserSectionEnd());
				
				defaultAction.AppendLine("Do " + this.GetEventNameFromId("UserDefaultAction"));

				return defaultAction.ToString();
			}

			return null;
		}


		// No method of this node gets a parameter list, and user-entered parameters are not kept,
		// whatever the method.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		#endregion

		// Checks run in priority order. An SDT reference wins over a data provider, and a data
		// provider wins over grid attributes. With no attributes and no variables the grid has no
		// base table. If any variable is based on columns and loads from an attribute, the grid
		// becomes an inferred For each; other variables leave it without a base table.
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

                if (this.GridVariables.Any(varNode => varNode.BasedOn.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Columns && varNode.LoadFromAttribute))
                    return GridType_Enum.WithoutBaseTableForEachInfered;

				return GridType_Enum.WithoutBaseTable;
			}
		}

		// Returns null for any grid type except base table. Each non-empty filter condition gets a
		// trailing ';' and a new line, and Conditions is appended as is. Filters "A>1" and "B<2"
		// with Conditions "C=3" give "A>1;", "B<2;" and "C=3" on three lines. AdvancedConditions
		// is not included.
		public string GenerateGridConditionsPropertyValue()
		{  
            if (this.GridType != GridType_Enum.WithBaseTable)
                return null;

			var conditions = new StringBuilder();
            FiltersNode filtersNode = base.GetChildByType<FiltersNode>();
            if (filtersNode != null && filtersNode.GetChildrenByType<FilterNode>().Any())
            {
                foreach (var filter in filtersNode.GetChildrenByType<FilterNode>())
                {
                    if (!String.IsNullOrEmpty(filter.Condition.Data))
                        conditions.AppendLine(filter.Condition.Data + ";");
                }
            }

            if (this.Conditions != null && !String.IsNullOrEmpty(this.Conditions.Data))
			    conditions.AppendLine(this.Conditions.Data);
            
			return conditions.ToString();
		}

		// Yields lazily, after reading GridType once. A data provider grid gets an item variable
		// on the provider's output SDT. When the output is a collection, the item variable uses
		// the SDT itself; otherwise it uses the root's collection item.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable var;
			GridType_Enum gridType = this.GridType;

			if (gridType == GridType_Enum.DataProviderGrid)
			{
				KBModel model = this.FormDesignerPart.Model;
				DataProvider dataProvider = (DataProvider)this.DataProvider.GetKBObject(model);
				SDT outputSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
				bool getOutputCollection = dataProvider.GetPropertyValue<bool>("OutputCollection");
				var = new Variable(varPart);
				if (getOutputCollection)
					Jalnora.SELDAZO.Common.Helpers.VariableDefinitionHelper.DefineVariableOnSDT(var, outputSDT);
				else
					Jalnora.SELDAZO.Common.Helpers.VariableDefinitionHelper.DefineVariableOnSDTLevel(var, outputSDT, outputSDT.SDTStructure.Root.CollectionItemName);
				yield return new FormVariable(var, "DataProviderSdtItem");
			}

			// LoadCount and LoadRow are declared for base table, data provider and inferred For
			// each grids, whose load code refers to them.
			if (gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.DataProviderGrid || gridType == GridType_Enum.WithoutBaseTableForEachInfered)
			{
				var = new Variable(varPart);
				var.Type = eDBType.INT;
				yield return new FormVariable(var, "LoadCount");

				var = new Variable(varPart);
				var.Type = eDBType.Boolean;
				yield return new FormVariable(var, "LoadRow");
			}

			// Only a top-level SDT grid declares its own SDT variable. Grids with a level take
			// their SDT from the node found by GetMainSDT.
			if (this.GridDefinesSDT())
			{
				var = new Variable(varPart);
                SDT sdt = this.GridSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
                Jalnora.SELDAZO.Common.Helpers.VariableDefinitionHelper.DefineVariableOnSDT(var, sdt);
                yield return new FormVariable(var, "SDTVariable");
			}

			// The selection flag is declared only when the grid layout contains a selection
			// variable.
			if (this.ContainsSelectionVariableInLayout())
			{
				var = new Variable(varPart);
				var.Type = eDBType.Boolean;
				yield return new FormVariable(var, "ItemSelected");
			}
		}

		// Paging variables are needed for grids with no base table, base table grids and data
		// provider grids. SDT grids and inferred For each grids do not need them.
		public bool RequiresPagingVariables()
		{
			GridType_Enum gridType = this.GridType;
			return (gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.WithBaseTable || gridType == GridType_Enum.DataProviderGrid);
		}

		// Search variables are needed only for filters shown in None mode that have at least one
		// FilterNode. AppendGridData lists those same filters as search attributes.
		public bool RequiresSearchVariables()
		{
			FiltersNode filtersNode = base.GetChildByType<FiltersNode>();
			return (filtersNode != null && filtersNode.VisualizationMode == VisualizationModeEnum.None && !filtersNode.GetChildrenByType<FilterNode>().IsEmpty());
		}

		// OnDemand filters need a search action. GetSearchButtonLayout builds that action's
		// layout.
		public bool RequiresSearchAction()
		{
			FiltersNode filtersNode = base.GetChildByType<FiltersNode>();
			return (filtersNode != null && filtersNode.VisualizationMode == VisualizationModeEnum.OnDemand);
		}

		// Writes one grid data block holding the conditions from
		// GenerateGridConditionsPropertyValue and Lapse. The orders section is always written, and
		// it stays empty without an OrdersNode. Each order option holds its attribute pairs. The
		// search section lists filter variables only in None mode.
		internal void AppendGridData(StringBuilder sb)
		{
			FiltersNode filtersNode = base.GetChildByType<FiltersNode>();
			OrdersNode ordersNode = base.GetChildByType<OrdersNode>();

			sb.Append(SDLayoutHelper.BeginGridData(this.GetControlNameFromId("Grid"), this.GenerateGridConditionsPropertyValue(), this.Lapse));

			sb.Append(SDLayoutHelper.BeginGridDataOrders());
			if (ordersNode != null)
			{
				foreach (OrderOption orderOption in ordersNode.GecyviLorptions())
				{
					sb.Append(SDLayoutHelper.BeginGridDataOrder(orderOption.Description));
					foreach (var attribute in orderOption.Attributes)
					{
						sb.Append(SDLayoutHelper.GridDataOrderAttribute(attribute.Item1, attribute.Item2));
					}
					sb.Append(SDLayoutHelper.EndGridDataOrder());
				}
			}
			sb.Append(SDLayoutHelper.EndGridDataOrders());

			sb.Append(SDLayoutHelper.BeginGridDataSearch());
			if (filtersNode != null && !filtersNode.Children.IsEmpty() && filtersNode.VisualizationMode == VisualizationModeEnum.None)
			{
				foreach (FilterNode filterNode in filtersNode.GetChildrenByType<FilterNode>())
				{
					sb.Append(SDLayoutHelper.GridDataAttribute("&" + filterNode.GetVariableNameFromId("FilterVariable"), filterNode.Name));
				}
			}
			sb.Append(SDLayoutHelper.EndGridDataSearch());

			sb.Append(SDLayoutHelper.EndGridData());
		}

		// Prefixes the main SDT variable with '&' and adds the level when one is set. A main SDT
		// named Grid1_SDT with level Items gives "&Grid1_SDT.Items".
		internal string GetSDTCollection()
		{			
			string sdtVar = "&" + this.GetMainSDT();
			if (!string.IsNullOrEmpty(this.LevelGridSDT))
				return sdtVar + "." + this.LevelGridSDT;
			else
				return sdtVar;
		}

		// A top-level SDT grid returns its own variable. Otherwise the defining node is looked up,
		// and the call recurses into a parent grid or asks an AttributesNode for its level SDT.
		// Any other outcome throws, naming the grid and its SDT element.
		internal string GetMainSDT()
		{
            if (this.GridDefinesSDT())
                return this.GridSDTVariableName();

            BaseDesignerNode node = SDTHandlingHelper.GetSDTDefinerNode(this);

            if (node is BaseGridNode)
                return ((BaseGridNode)node).GetMainSDT();

            if (node is AttributesNode)
                return ((AttributesNode)node).GetLevelSDT();

            throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, BaseDesignerNode.GetBasedOnSdtElementName(this.BasedOnSdtObject, this.LevelGridSDT)));
		}

		// True only for an SDT grid with no level. An SDT grid with a level reads a collection
		// inside another node's SDT.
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

		// Data provider grids are checked only for matching variable names, so the orders rule
		// below does not apply to them. Any other grid that is not a base table grid fails if it
		// has an OrdersNode.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (this.GridType == GridType_Enum.DataProviderGrid)
			{
				return this.ValidateDataProviderGrid(output);
			}

			if (this.GridType != GridType_Enum.WithBaseTable && this.HasChildNodeType(typeof(OrdersNode)))
			{
				output.Add(new OutputError(Messages.OnlyGridsWithBaseTableCanContainOrdersInSD,
					MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			return true;
		}

        // Checks every variable rather than stopping at the first mismatch, so all bad names are
        // reported in one pass. Names are compared case-sensitively through List.Contains.
        private bool ValidateDataProviderGrid(OutputMessages output)
        {
            bool areValidVariables = true;
            var dataProviderVariableNames = this.GetValidNamesFromDataProvider();
            foreach(var varNode in this.GridVariables)
            {
                if (varNode.LoadFromDataProvider && !dataProviderVariableNames.Contains(varNode.InternalName))
                {
                    areValidVariables = false;
                    output.Add(new OutputError(string.Format(Messages.VariableDoesNotMatchSDTMember, varNode.InternalName, this.DataProvider.GetFullQualifiedName(this.FormDesignerPart.Model))));
                }
            }

            return areValidVariables;
        }

        // Collects the names of the leaf items that the root's GetItems returns from the data
        // provider's output SDT. ValidateDataProviderGrid compares grid variable names against
        // this list.
        private List<string> GetValidNamesFromDataProvider()
        {
            List<string> varNames = new List<string>();            
            KBModel model = this.FormDesignerPart.Model;
            SDT outputSDT = this.DataProvider.GetKBObject(model).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
            foreach(var item in outputSDT.SDTStructure.Root.GetItems<SDTItem>().Where(i => i.IsLeafItem))
            {
                varNames.Add(item.Name);
            }
            
            return varNames;
        }

        // Returns a fixed help page id for this node type.
        public override int GetHelpPageId()
		{
			return 20912;
		}

    }

}
