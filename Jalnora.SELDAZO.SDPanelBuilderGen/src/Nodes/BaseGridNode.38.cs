/*
 * Represents a grid in a panel designer. It stores its settings in a property bag: paging,
 * conditions, defined-by, data provider, base transaction, SDT and summary location. From the
 * settings that are present it works out a grid kind through the GridType property. Each time the
 * Load method, the variable list, the paging requirement or validation is needed, GridType
 * recomputes that kind and the code branches on it. The generated Load code for data provider and
 * inferred grids uses the LoadCount and LoadRow variables, and GetVariables declares those two
 * variables for exactly those two kinds, so the two methods have to stay in step. Layout building
 * puts the filters layout above the grid when filters are in fixed position, and appends the
 * summary layout inside the grid element.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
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
using Jalnora.Common.Helpers.Structure;
using System.Collections;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// Grids
	[ControlDef("Grid", ControlType_Enum.Generic, ControlVisibilityType_Enum.CanBeUsed, "{InternalName}")]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.CanBeUsed, "DP_SDT_ITEM_{InternalName}", ShowVariableInBasedName = true)]	
	[ControlDef("GridFilter", ControlType_Enum.Generic, ControlVisibilityType_Enum.CanBeUsed, "GridFilter_{InternalName}")]
	[ControlDef("GridSummary", ControlType_Enum.Generic, ControlVisibilityType_Enum.CanBeUsed, "GridSummary_{InternalName}")]
	[VariableDef("ItemSelected", VariableVisibilityType_Enum.CanBeUsed, "ItemSelected_{InternalName}", ShowVariableInBasedName = true)]
	[VariableDef("LoadRow", VariableVisibilityType_Enum.CanBeUsed, "LoadRow_{InternalName}", ShowVariableInBasedName = true)]
	[MethodDef("SubLoadRowVars", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.CanBeModified, "'U_LoadRowVars{InternalName}'")]
	[MethodDef("DefaultAction", MethodType_Enum.SystemMethod, MethodVisibilityType_Enum.CannotBeModified, "'E_GridDefaultAction{InternalName}'")]
	[MethodDef("UserDefaultAction", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.CanBeModified, "'U_GridDefaultAction{InternalName}'")]
    
    //SDT
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.CanBeUsed, "{InternalName}_SDT", ShowVariableInBasedName=true)]
    
    // Paging support
    [MethodDef("Load", MethodType_Enum.SystemMethod, MethodVisibilityType_Enum.CannotBeModified, "{InternalName}.Load")]
    [VariableDef("LoadCount", VariableVisibilityType_Enum.CanBeUsed, "LoadCount_{InternalName}", ShowVariableInBasedName = true)]
    public abstract partial class BaseGridNode : BaseDesignerNode, IMethodsGenerator, IVariablesGenerator, ISDLayoutGenerator, INodeIsVisibleProperty, IGetCommands
	{        
        /// <summary>
        /// Shows the INTERNAL NAME (e.g. GRIDBASICO)
        /// Instead of the usual cation (e.g. Grid (Simple Grid))
        /// </summary>
        public override string InternalCaption
        {
            // Falls back to the base caption when InternalName is null or empty, so an unnamed
            // grid still shows a caption in the designer.
            get { return string.IsNullOrEmpty((string)InternalName) ? base.InternalCaption : (string)InternalName; }
        }
        
        /// <summary>
        /// Gets the commands available for the grid node.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Because this is an iterator, a new command instance is created on each enumeration;
            // the grid offers exactly one command.
            yield return new CommandChangeGridLayout();
        }
        
        /// <summary>
        /// Grid paging
        /// </summary>
		[DefaultValue("<default>")]
		[NodePropertyDefinition(Values = "{<default>;<unlimited>;*}")]
        public string Page
        {
            // The getter and setter both use the property bag key "Page", which must match the
            // property name so that stored values and the NodePropertyDefinition metadata line up;
            // the same pattern holds for every stored property below.
            get { return this.GetPropertyValue<string>("Page"); }
            set { this.SetPropertyValue("Page", value); }
        }
        
        /// <summary>
        /// Gets or sets the conditions.
        /// </summary>
        /// <value>
        /// The conditions.
        /// </value>
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        public ConditionType Conditions
        {
            // GetGridConditions splits Conditions.Data on ';' and emits each piece as its own
            // where clause. GenerateGridConditionsPropertyValue appends the text whole, so a
            // semicolon is what separates individual conditions.
            get { return this.GetPropertyValue<ConditionType>("Conditions"); }
            set { this.SetPropertyValue("Conditions", value); }
        }
        
        /// <summary>
        /// Modification for SD
        /// In case that it should be possible to enter a conditions for a SDT
        /// or similar, just as we did in the filters, you can use this
        /// advanced conditions parameter
        /// </summary>
        [BaseDesignerNodeVisibleResolver("")]
        [DefaultValue("")]
        [NodePropertyDefinition]
        public Code AdvancedConditions
        {
        	// StrCode is split on ';' by GetGridConditions and emitted after Conditions in the
        	// inferred For each. GenerateGridConditionsPropertyValue does not read it.
        	get { return this.GetPropertyValue<Code>("AdvancedConditions"); }
        	set { this.SetPropertyValue("AdvancedConditions", value); }
        }
        
        
        /// <summary>
        /// Gets or sets the DefinedBy parameter of the for each command.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        public ParseAttributesList DefinedBy
        {
            // When Data is non-empty, it becomes the defined by clause of the inferred For each
            // and is placed after all where lines.
            get { return this.GetPropertyValue<ParseAttributesList>("DefinedBy"); }
            set { this.SetPropertyValue("DefinedBy", value); }
        }

        /// <summary>
        /// Gets or sets the data provider.
        /// </summary>
        /// <value>
        /// The data provider.
        /// </value>
        [Category("Data Source")]
        [KBObjectReferenceSettings(typeof(DataProvider))]
        [NodePropertyDefinition]
        public KBObjectReference DataProvider
        {
            // Any non-null reference makes GridType return DataProviderGrid, unless GridSDT is
            // also set, because GridSDT is tested first.
            get { return this.GetPropertyValue<KBObjectReference>("DataProvider"); }
            set { this.SetPropertyValue("DataProvider", value); }
        }

        /// <summary>
        /// Gets or sets the base transaction.
        /// </summary>
        /// <value>
        /// The base transaction.
        /// </value>
        [Category("Data Source")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnAddOrRemoveNode")]
        [KBObjectReferenceSettings(typeof(Transaction))]
        public KBObjectReference BaseTrn
        {
            // Read only by the inferred For each generator, where a null value produces a bare
            // "For each" with no transaction name.
            get { return this.GetPropertyValue<KBObjectReference>("BaseTrn"); }
            set { this.SetPropertyValue("BaseTrn", value); }
        }
        
        //SDT
        
        /// <summary>Gets or sets the grid SDT.</summary>
        /// <value>The grid SDT.</value>
        [Category("SDT")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(SDT))]
        public KBObjectReference GridSDT
        {
            // A non-null value makes GridType return SDTGrid, whatever data provider, attributes
            // or variables the grid has.
            get { return this.GetPropertyValue<KBObjectReference>("GridSDT"); }
            set { this.SetPropertyValue("GridSDT", value); }
        }

        /// <summary>
        /// Gets the SDT being used by the grid.
        /// </summary>
        /// <value>The SDT being used by the grid.</value>
        public SDT BasedOnSdtObject
        {
            get
            {
                // Resolves the reference against the form part's model. The result is null both
                // when no SDT is referenced and when the resolved object is not an SDT, because of
                // the as cast.
                KBObjectReference sdtObjectReference = this.GridSDT;
                return sdtObjectReference != null ? sdtObjectReference.GetKBObject(((FormDesignerPart)this.FormDesignerPart).Model) as SDT : null;
            }
        }

        /// <summary>Gets or sets the level grid SDT.</summary>
        /// <value>The level grid SDT.</value>
        [Category("SDT")]
        [NodePropertyDefinition]
        public string LevelGridSDT
        {
            // A non-empty level makes GridDefinesSDT return false, so this grid does not declare
            // its own SDT variable. GetSDTCollection then appends the level after a dot to the
            // main SDT expression.
            get { return this.GetPropertyValue<string>("LevelGridSDT"); }
            set { this.SetPropertyValue("LevelGridSDT", value); }
        }
        
        
        /// <summary>
        /// Gets or sets the location of the summary.
        /// </summary>
        /// <value>
        /// The location of the summary.
        /// </value>
        [Category("Grid Summary")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public SummaryLocation_Enum SummaryLocation
        {
            // Read only when the grid has an AttributesNode child. Top emits a summary row before
            // the data rows on the first page; Bottom emits it after the loop when the data ran
            // out.
            get { return this.GetPropertyValue<SummaryLocation_Enum>("SummaryLocation"); }
            set { this.SetPropertyValue("SummaryLocation", value); }
        }

        /// <summary>
        /// Determines whether a property should be visible or not.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="propertyBag">The property bag.</param>
        /// <returns>
        ///   <c>true</c> if the property is visible; otherwise, <c>false</c>.
        /// </returns>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Any property name not listed in this switch stays visible.
            switch (propertyName)
            {
                // The summary location is only shown when there is an attributes node
                case "SummaryLocation":
                    return GetChildByType<AttributesNode>() != null;
                case "BaseTrn":
                    // The base transaction is offered only when no data provider is set and the
                    // grid has attributes.
                    return DataProvider == null && !this.GridAttributes.IsEmpty();
            }
            return true;
        }

        /// <summary>
        /// Get the layout.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="layoutRoot"></param>
        /// <returns></returns>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // Returns null when the grid has no filters child, which the condition below handles.
            FiltersNode filtersNode = this.GetChildByType<FiltersNode>();

			// Only a non-empty filters node in FixedPosition mode wraps the grid. No filters, an
			// empty filters node or any other mode returns the bare grid layout.
			if (filtersNode != null && !filtersNode.Children.IsEmpty() && filtersNode.VisualizationMode == VisualizationModeEnum.FixedPosition)
			{
				// Gets the generic layout . For fixed position mode.
				StringBuilder gridLayout = new StringBuilder();
				// The outer table takes the GridFilter control name. Its first row holds the
				// filters layout and its second row the grid, so the filters render above the
				// grid.
				gridLayout.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("GridFilter")));
				gridLayout.Append(SDLayoutHelper.BeginTableRow());
				gridLayout.Append(SDLayoutHelper.BeginTableCell());
				gridLayout.Append(filtersNode.GetLayout(s, layoutRoot));
				gridLayout.Append(SDLayoutHelper.EndTableCell());
				gridLayout.Append(SDLayoutHelper.EndTableRow());

				gridLayout.Append(SDLayoutHelper.BeginTableRow());
				gridLayout.Append(SDLayoutHelper.BeginTableCell());
				gridLayout.Append(this.GetGridLayout(s, layoutRoot));
				gridLayout.Append(SDLayoutHelper.EndTableCell());
				gridLayout.Append(SDLayoutHelper.EndTableRow());
				gridLayout.Append(SDLayoutHelper.EndTable());

				return gridLayout.ToString();
			}
			else
				return GetGridLayout(s, layoutRoot);
        }

        /// <summary>Gets the search button layout.</summary>
        /// <param name="layoutRoot">The layout root.</param>
        /// <param name="s">The size.</param>
        /// <returns>The search button layout.</returns>
        internal string GetSearchButtonLayout(XmlNode layoutRoot, LayoutSize s)
        {
            // Settings are read here only to supply ShowFiltersActionImage as the action's image.
            SDPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
            // The next statement dereferences this node, so the method needs a grid with a
            // FiltersNode child.
            FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
			// The action reuses the filters node's ShowFilters control and event names, and is
			// wrapped in a high-priority action bar item.
			return SDLayoutHelper.BeginActionBarItem(ToolbarActionPriority.High) +
            	SDLayoutHelper.Action(filtersNode.GetControlNameFromId("ShowFilters"), filtersNode.GetEventNameFromId("ShowFilters"), 0, 0, string.Empty, true, InvisibleModeEnum.CollapseSpace, true, settings.ShowFiltersActionImage) + 
				SDLayoutHelper.EndActionBarItem();
        }
        
        /// <summary>
        /// Get the layout.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="layoutRoot"></param>
        /// <returns></returns>
        private string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // Without an AttributesNode child there is no summary to add, so the content layout is
            // returned exactly as produced.
            string layout = this.GetGridContentLayout(s, layoutRoot);
            AttributesNode attributesNode = this.GetChildByType<AttributesNode>();
            if (attributesNode == null)
                return layout;

            // The layout text is loaded as XML, so it must be a well-formed document with a single
            // root. Otherwise loading throws before the summary can be inserted.
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.InnerXml = layout;

            // The XPath picks the first grid element in document order at any depth. The content
            // layout must contain one, or gridNode is null on the next use.
            XmlNode gridNode = xmldoc.SelectSingleNode("//grid");

            string summaryLayout = attributesNode.GetLayout(s, layoutRoot);

            // Assigning InnerXml re-parses the concatenated text, so the summary layout must be a
            // well-formed fragment. It ends up as the last children of the grid element.
            gridNode.InnerXml = gridNode.InnerXml + summaryLayout;

            return xmldoc.InnerXml;
        }
        
        #region Load Method

        /// <summary>
        /// Generates the load row vars subroutine.
        /// </summary>
        /// <returns></returns>
        [BaseDesignerNodeMethodImplementerAttribute("SubLoadRowVars")]
        public string GenerateLoadRowVarsSubroutine()
        {
            // Produces an empty body for the SubLoadRowVars method, which every Load variant
            // except the default null case calls with Do after its user section.
            return string.Empty;
        }
        
		/// <summary>
        /// Generates the load method.
        /// </summary>
        /// <returns></returns>
        [BaseDesignerNodeMethodImplementerAttribute("Load")]
        public string GenerateLoadMethod()
        {
			// GridType is recomputed from the current properties on this read. Any kind not listed
			// here yields null, meaning no Load body.
			switch(this.GridType)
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
            }
            return null;
        }
        
        /// <summary>Generates the load method for a grid with a DataProvider as source.</summary>
        /// <returns>The Load method for a grid with a DataProvider as source.</returns>
        private string GenerateLoadMethodDataProviderGrid()
        {
        	// The as cast yields null for a root that is not an SDForm. The form supplies the
        	// start and count variable names that drive paging below.
        	SDForm form = this.FormDesignerPart.RootElement as SDForm;
        	
			// GetKBObject is called on DataProvider directly, so this path needs a non-null
			// reference. A reference that does not resolve to a data provider throws
			// SDPanelDesignerException with a dedicated message.
			Jalnora.Genexus.Common.Objects.DataProvider additionalDP = this.DataProvider.GetKBObject(((FormDesignerPart)this.FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.DataProvider;
			if(additionalDP == null)
				throw new SDPanelDesignerException(Messages.SDDataProviderMustBeSpecified);		
			
			StringBuilder sb = new StringBuilder();
			// LoadCount is reset on every Load run. It then counts the top summary row, if any,
			// and each data item that is kept.
			sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId("LoadCount")));

            AttributesNode attNode = this.GetChildByType<AttributesNode>();
			
			// The top summary is emitted only on the first page, when start is 0. It is counted in
			// LoadCount, so the data row window shifts by one on that page.
			if(attNode != null && this.SummaryLocation == SummaryLocation_Enum.Top)
			{
				sb.AppendLine(string.Format("If &{0} = 0", form.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
				sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}			
			// The loop variable is the DataProviderSdtItem variable declared by GetVariables. The
			// Udp arguments come from GenerateParameterOrdering, which can throw when a parameter
			// has no matching filter.
			sb.AppendLine(string.Format("For &{0} in {1}.Udp({2})", this.GetVariableNameFromId("DataProviderSdtItem"), additionalDP.Name, this.GenerateParameterOrdering(additionalDP)));			
			// Each item is counted and assumed loadable. LoadRow is checked only after
			// SubLoadRowVars runs, so code reached through that Do can set it to False to skip the
			// item.
			sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
			sb.AppendLine(string.Format("&{0} = True", this.GetVariableNameFromId("LoadRow")));
			
			// Grid variables are initialized from the current item before the specific load code
			// and the user section, so both see the item's values.
			this.AppendInitializeInGridItemsCode(sb);

            this.AppendSpecificLoadCode(sb);
			
			// The helper is keyed by "LoadRowVars". Its start and end markers are appended with
			// nothing between them, leaving an empty user section in the generated body.
			Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper userMethodHelper = new Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper("LoadRowVars");
			
			sb.AppendLine(userMethodHelper.GetUserSectionStart());
            sb.AppendLine(userMethodHelper.GetUserSectionEnd());
            sb.AppendLine("Do " + base.GetEventNameFromId("SubLoadRowVars"));
			
			// Without paging parameters the data provider returns every row, so the generated code
			// pages by comparing LoadCount with start and count. With paging parameters each
			// returned item is loaded directly.
			if(!ParametersHelper.ContainsPagingParameters(additionalDP))
			{				
				sb.AppendLine(string.Format("If &{0} = True", this.GetVariableNameFromId("LoadRow")));
				// Worked example: with start = 20 and count = 10, items with LoadCount from 21 to
				// 30 are loaded. When count is 0, every item is loaded.
				sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0", 
                    this.GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("start"), form.GetVariableNameFromId("count")));			
				sb.AppendLine("Load");
				sb.AppendLine("EndIf");
				sb.AppendLine("Else");
				// A skipped item is uncounted, so LoadCount reflects only rows that passed LoadRow
				// and the paging window stays correct.
				sb.AppendLine(string.Format("&{0} -= 1", this.GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}
			else
				sb.AppendLine("Load");
				
			sb.AppendLine("EndFor");
			
			if(attNode != null && this.SummaryLocation == SummaryLocation_Enum.Bottom)
            {
                // The bottom summary is loaded only when the loop filled fewer rows than the
                // requested page needs, that is, when this is the last page; without paging
                // parameters LoadCount counts from the first row, so start is added.
                if(ParametersHelper.ContainsPagingParameters(additionalDP))
                    sb.AppendLine(string.Format("If &{0} < &{1}", this.GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("count")));
                else
                    sb.AppendLine(string.Format("If &{0} < &{1} + &{2}", this.GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("count"), form.GetVariableNameFromId("start")));
                // Switching ItemLayout to the GridSummary control name before this Load makes the
                // appended row use the summary layout.
                sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
                sb.AppendLine("EndIf");
            }

			return sb.ToString();
        }

        /// <summary>
        /// Appends to the passed <paramref name="sb"/> the code required to initialize all variable nodes which 
        /// loads their values from the grid item (aka, the grid item contains those variables).
        /// </summary>
        private void AppendInitializeInGridItemsCode(StringBuilder sb)
        {
            // GridType is read once here because its getter recomputes the kind on every access.
            GridType_Enum gridType = GridType;
            foreach (IGridVariableNode varNode in GridVariables)
            {
                // Each grid variable node produces its own initialization text for the given grid
                // kind and this grid. The texts are appended in GridVariables order.
                sb.Append(varNode.InitializeGridVariable(gridType, this));
            }
        }

        /// <summary>
        /// Based on the passed <paramref name="dataprovider"/> and the parameters defined by the default SD
        /// panel patterns, this method returns the parameter ordering to be used when obtaining the output of
        /// the <paramref name="dataprovider"/>'s Udp.
        /// </summary>
        private string GenerateParameterOrdering(Jalnora.Genexus.Common.Objects.DataProvider dataprovider)
        {
        	// A direct cast, unlike the as casts elsewhere, so a root that is not an SDForm throws
        	// InvalidCastException here.
        	SDForm form = (SDForm)this.FormDesignerPart.RootElement ;
            // Only the first signature is used. A data provider with no signature gives an empty
            // string, which produces an Udp call with no arguments.
            Signature sgn = dataprovider.GetSignatures().FirstOrDefault();
            if (sgn != null)
            {
            	// One slot is reserved for every parameter except one, matching the ReturnValue
            	// parameter that the filter below leaves out.
            	string[] parameters = new string[sgn.ParametersCount - 1];
        		int i = 0;
        		foreach (Parameter p in sgn.Parameters.Where<Parameter>(p => p.Name != "ReturnValue"))
                {
                	// Only parameters with a non-null Object get a value and advance i.
                	if(p.Object != null)
                	{
	            		// Names are compared lower-cased. Example: a signature (Skip, Count, Name,
	            		// ReturnValue) with a filter matching Name yields "&<start var>,&<count
	            		// var>,&<filter load var>".
	            		string pLowCase = p.Name.ToLowerInvariant();
		        		if (pLowCase =="orderby")
		            	{
							parameters[i] = string.Concat("&", form.GetVariableNameFromId("OrderBy"));
		            	}
		            	else if (pLowCase == "count")
		            	{
		            		parameters[i] = string.Concat("&", form.GetVariableNameFromId("count"));
		            	}
		            	else if (pLowCase == "skip")
		            	{
		             		parameters[i] = string.Concat("&", form.GetVariableNameFromId("start"));
		            	}
		            	else
		            	{
		            		FiltersNode filters = this.GetChildByType<FiltersNode>();
		            		if (filters != null)	
		                	{
		                		bool ok = false;
		                		// The candidate name is what a FilterNode's InternalName must
		                		// equal for that filter to supply the value.
		                		string parameterName = ParametersHelper.CandidateParameterName(p);
		                		foreach (var filter in  filters.GetChildrenByType<FilterNode>())
		                        {
		                       		if((string)filter.InternalName == parameterName)
		                       		{
		                       			// The first filter whose InternalName matches supplies its
		                       			// load-event variable, and the search stops.
		                       			parameters[i] = string.Concat("&", filter.GetVariableNameForLoadEvent());
		                       			ok = true;
		                       			break;
		                       		}
		                        }			                      
		                        // A parameter that matches no filter throws, as it does when the
		                        // grid has no FiltersNode at all.
		                        if(!ok)
		                        	throw new SDPanelDesignerException(string.Format(Messages.ParameterValueNotFoundForParameter, p.Name));
		                	}
		                	else
		                		throw new SDPanelDesignerException(string.Format(Messages.ParameterValueNotFoundForParameter, p.Name));
		            	}
	                	i++;
                	}
                }
                // Values are joined with commas in the order the parameters appear in the
                // signature.
                return string.Join(",", parameters);
            }
            else
                return string.Empty;
        }

		/// <summary>
		/// Generates an specific load method for an SDT grid
		/// </summary>
		/// <returns>string</returns>
		private string GenerateLoadMethodSDTGrid()
		{
			// An SDT grid gets no loop or paging in its Load body, only the specific load code,
			// the empty user section and the SubLoadRowVars call.
			StringBuilder sb = new StringBuilder();
            this.AppendSpecificLoadCode(sb);

            Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper userMethodHelper = new Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(userMethodHelper.GetUserSectionStart());
            sb.AppendLine(userMethodHelper.GetUserSectionEnd());
            sb.AppendLine("Do " + base.GetEventNameFromId("SubLoadRowVars"));
				
			return sb.ToString();
		}

        /// <summary>
        /// Generates the load method with no base table.
        /// </summary>
        /// <returns></returns>
        private string GenerateLoadMethodNoBaseTable()
        {
            StringBuilder sb = new StringBuilder();

            // This block is written into the generated method as a comment, describing the search
            // and paging variables to whoever fills in the load logic.
            sb.AppendLine("/* Usage tips:");
            sb.AppendLine("&SearchText: Contains the text placed in the search field");
            sb.AppendLine("&SearchField: Contains the field by which the search is being performed. If its value is zero, all fields are used");
            sb.AppendLine("&start: Contains the index of the first record that should be loaded");
            sb.AppendLine("&count: Contains the amount of records that should be loaded");
            sb.AppendLine("&OrderedBy: Contains the order in which the records should be loaded");
            sb.AppendLine("*/");

            // Same empty LoadRowVars user section and SubLoadRowVars call as the other variants.
            Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper userMethodHelper = new Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(userMethodHelper.GetUserSectionStart());
            sb.AppendLine(userMethodHelper.GetUserSectionEnd());
            sb.AppendLine("Do " + base.GetEventNameFromId("SubLoadRowVars"));
				
            return sb.ToString();
        }
        
        #region Infered Grid

        /// <summary>Gets the grid conditions.</summary>
        /// <returns>The grid conditions.</returns>
        private IEnumerable<string> GetGridConditions()
        {
            // Runs lazily as an iterator, so the properties are read only when the caller
            // enumerates.
            FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
            if (filtersNode != null && !filtersNode.Children.IsEmpty())
            {
                // Filter conditions are yielded first, then Conditions, then AdvancedConditions;
                // empty filter conditions are skipped here.
                foreach (var condition in from x in filtersNode.GetChildrenByType<FilterNode>()
                                          where !string.IsNullOrEmpty(x.Condition.Data)
                                          select x.Condition.Data)
                {
                    yield return condition;
                }
            }

            if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data))
            {
                // Example: Conditions.Data "A>1;B=2" yields "A>1" and "B=2", each becoming its own
                // where line.
                var tokens = this.Conditions.Data.Split(';');

                foreach (var token in tokens)
                    yield return token;
            }

            if (this.AdvancedConditions != null && !string.IsNullOrEmpty(this.AdvancedConditions.StrCode))
            {
                // AdvancedConditions is split the same way, and its tokens come after those of
                // Conditions.
                var tokens = this.AdvancedConditions.StrCode.Split(';');

                foreach (var token in tokens)
                    yield return token;
            }
        }

		/// <summary>Generates the load method for inferred Grids.</summary>
		/// <returns>The Load method for inferred Grids.</returns>
		private string GenerateLoadMethodInferredForeach()
		{
			// The as cast yields null for a root that is not an SDForm. The form supplies the
			// start and count variable names used below.
			SDForm form = this.FormDesignerPart.RootElement as SDForm;
            AttributesNode attNode = this.GetChildByType<AttributesNode>();

            StringBuilder sb = new StringBuilder();	
            sb.AppendLine(string.Format("&{0} = 0", this.GetVariableNameFromId("LoadCount")));
			
            // Same first-page top summary as the data provider grid. It is counted in LoadCount,
            // which shifts the data window by one when start is 0.
            if(attNode != null && this.SummaryLocation == SummaryLocation_Enum.Top)
			{
				sb.AppendLine(string.Format("If &{0} = 0", form.GetVariableNameFromId("start")));
				sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
				sb.AppendLine("Load");
                sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
				sb.AppendLine("EndIf");
			}
			
			// The For each names the base transaction by its fully qualified name in the model.
			// Without one, the loop relies on inference from the attributes it uses.
			if(this.BaseTrn != null)
				sb.AppendLine(string.Format("\r\nFor each {0}", this.BaseTrn.GetFullQualifiedName(((FormDesignerPart)this.FormDesignerPart).Model)));			
			else
				sb.AppendLine("\r\nFor each");
			
			// Each condition from GetGridConditions becomes a separate where line under the For
			// each, in filters, Conditions, AdvancedConditions order.
			foreach(var condition in this.GetGridConditions())
				sb.AppendLine(string.Format("where {0}", condition));

			// The defined by clause is emitted after every where line, on its own indented line.
			if(this.DefinedBy != null && !string.IsNullOrEmpty(this.DefinedBy.Data))
				sb.AppendLine(string.Format("\r\n\t\tdefined by {0}", this.DefinedBy.Data));

            // Runs once per record inside the For each, before LoadRow is reset to True for that
            // record.
            sb.AppendLine(string.Format("&{0} += 1", this.GetVariableNameFromId("LoadCount")));
			sb.AppendLine(string.Format("&{0} = True", this.GetVariableNameFromId("LoadRow")));
			
			this.AppendInitializeInGridItemsCode(sb);

            this.AppendSpecificLoadCode(sb);
			
			Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper userMethodHelper = new Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper("LoadRowVars");
			
			sb.AppendLine(userMethodHelper.GetUserSectionStart());
            sb.AppendLine(userMethodHelper.GetUserSectionEnd());
            sb.AppendLine("Do " + base.GetEventNameFromId("SubLoadRowVars"));
			
            // Nested logic: a kept record inside the window is loaded, and a kept record past the
            // window ends the loop with Exit. A record rejected through LoadRow is uncounted.
            sb.AppendLine(string.Format("If &{0} = True", this.GetVariableNameFromId("LoadRow")));
            // Filter the rows if we are between the start range
            sb.AppendLine(string.Format("If (&{0} > &{1} and &{0} <= &{1} + &{2}) or &{2} = 0",
                this.GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("start"), form.GetVariableNameFromId("count")));
			sb.AppendLine("Load");
			sb.AppendLine("Else");
            // Worked example: with start = 20 and count = 10, records 21 to 30 load and record 31
            // triggers Exit. When count is 0 the first test always holds, so Exit is never
            // reached.
            sb.AppendLine(string.Format("If  &{0} > &{1} + &{2}",
                this.GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("start"), form.GetVariableNameFromId("count")));
            sb.AppendLine("Exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndIf");
			sb.AppendLine("Else");
			sb.AppendLine(string.Format("&{0} -= 1", this.GetVariableNameFromId("LoadCount")));
			sb.AppendLine("EndIf");
			
			sb.AppendLine("EndFor");
			
            if (attNode != null && this.SummaryLocation == SummaryLocation_Enum.Bottom)
            {
                // As in the data provider grid without paging parameters, this test adds start, because LoadCount here
                // counts every record from the beginning: with start = 20 and count = 10, a
                // LoadCount of 27 means the data ran out and the summary row is added.
                sb.AppendLine(string.Format("If &{0} < &{1} + &{2}", this.GetVariableNameFromId("LoadCount"), form.GetVariableNameFromId("count"), form.GetVariableNameFromId("start")));
                // Sets ItemLayout to the summary layout for the final appended row, as in the data
                // provider grid.
                sb.AppendLine(string.Format("{0}.ItemLayout = \"{1}\"", this.GetControlNameFromId("Grid"), this.GetControlNameFromId("GridSummary")));
                sb.AppendLine("Load");
                sb.AppendLine("EndIf");
            }
			
			return sb.ToString();
		}
        
        /// <summary>
        /// Generates the load method with base table.
        /// </summary>
        /// <returns></returns>
        private string GenerateLoadMethodWithBaseTable()
        {
            // A base-table grid gets no For each here, only the specific load code, the empty user
            // section and the SubLoadRowVars call.
            StringBuilder sb = new StringBuilder();
            this.AppendSpecificLoadCode(sb);

            Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper userMethodHelper = new Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper("LoadRowVars");
            sb.AppendLine(userMethodHelper.GetUserSectionStart());
            sb.AppendLine(userMethodHelper.GetUserSectionEnd());
            sb.AppendLine("Do " + base.GetEventNameFromId("SubLoadRowVars"));
            
            return sb.ToString();
        }

        // Default Action
        /// <summary>Checks whether the grid should generate the default action or not.</summary>
        /// <returns></returns>
        public bool ShouldGenerateDefaultAction()
        {
            // Returns true unconditionally, so GenerateDefaultActionMethod always produces a body
            // and never takes its null branch.
            return true;
        }
        
        
        /// <summary>
        /// Generates the default action user method.
        /// </summary>
        /// <returns></returns>
        [BaseDesignerNodeMethodImplementerAttribute("UserDefaultAction")]
        public string GenerateDefaultActionUserMethod()
        {
            // Produces an empty body for the UserDefaultAction method, which the DefaultAction
            // body calls with Do.
            return string.Empty;
        }
        
        /// <summary>
        /// Generates the default action method.
        /// </summary>
        /// <returns></returns>
        [BaseDesignerNodeMethodImplementerAttribute("DefaultAction")]
        public string GenerateDefaultActionMethod()
        {
            if (this.ShouldGenerateDefaultAction())
            {
                StringBuilder sb = new StringBuilder();
                // The helper is keyed by "DefaultAction". Its empty user section is followed by a
                // Do of the UserDefaultAction event name.
                Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper userMethodHelper = new Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper("DefaultAction");
                sb.AppendLine(userMethodHelper.GetUserSectionStart());
                sb.AppendLine(userMethodHelper.GetUserSectionEnd());
                sb.AppendLine("Do " + base.GetEventNameFromId("UserDefaultAction"));
                
                return sb.ToString();
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Gets the method parameters.
        /// </summary>
        /// <param name="method">The method.</param>
        /// <returns></returns>
        public string GetMethodParameters(MethodDefAttribute method)
        {
			// Returns null for every method definition this node declares.
			return null;
        }

        /// <summary>
        /// Keeps the user parameters.
        /// </summary>
        /// <param name="methodDef">The method def.</param>
        /// <returns></returns>
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            // Returns false for every method definition this node declares.
            return false;
        }
        
        #endregion

        #region Auxiliary Methods

        /// <summary>Gets the type of the grid.</summary>
        /// <value>The type of the grid.</value>
        public GridType_Enum GridType
        {
            get
            {
                // The order of the tests sets the precedence: SDT, data provider, grid attributes,
                // then variables. Example: a grid with both a DataProvider and attributes is
                // DataProviderGrid.
                if(this.GridSDT != null)
					return GridType_Enum.SDTGrid;
				if(this.DataProvider != null)
					return GridType_Enum.DataProviderGrid;
				if(!this.GridAttributes.IsEmpty())
					return GridType_Enum.WithBaseTable;
				// Reached only with no SDT, no data provider and no attributes. A grid with no
				// variables either is WithoutBaseTable.
				if(this.GridVariables.IsEmpty())
					return GridType_Enum.WithoutBaseTable;
				// One attribute-based variable that loads from its attribute is enough to make the
				// grid an inferred For each. Variables without that combination leave it
				// WithoutBaseTable.
				if(this.GridVariables.Any(varNode => varNode.BasedOn.BasedOn == BasedOnType.Attribute && varNode.LoadFromAttribute))
					return GridType_Enum.WithoutBaseTableForEachInfered;
				
				return GridType_Enum.WithoutBaseTable;
            }
        }
        
        /// <summary>Generates the grid conditions property value.</summary>
        /// <returns>The grid conditions as string</returns>
        public string GenerateGridConditionsPropertyValue()
        {
        	// Only base-table grids produce a conditions property value. Every other kind returns
        	// null, which AppendGridData passes on.
        	if(this.GridType == GridType_Enum.WithBaseTable)
            {
                StringBuilder sb = new StringBuilder();
        		FiltersNode f = this.GetChildByType<FiltersNode>();
	            // Filter conditions come first, each ending with ';' on its own line, then
	            // Conditions.Data appended as-is. Example: filters "A>1" and "" plus Conditions
	            // "B=2" give "A>1;" and "B=2" on separate lines.
	            if (f != null && f.GetChildrenByType<FilterNode>().Count() > 0)
	            {
					foreach (var node in f.GetChildrenByType<FilterNode>())
	                    if (!string.IsNullOrEmpty(node.Condition.Data))
	                        sb.AppendLine(string.Concat(node.Condition.Data, ";"));
	            }
	            if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data))
	            {
		            sb.AppendLine(this.Conditions.Data);
	            }
	            return sb.ToString();
            }
            return null; //No condition
        }

        // Declares each variable the generated code refers to, keyed by the VariableDef ids on the
        // class. Branches are independent, so one grid can yield several variables.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            GridType_Enum gridType = this.GridType;
            KBModel model = ((FormDesignerPart)this.FormDesignerPart).Model;
            FormVariable fv;
            
            if (gridType == GridType_Enum.DataProviderGrid)
            {
            	/// - DPSDTITEM
                PropertiesObject dataProvider = (Jalnora.Genexus.Common.Objects.DataProvider)this.DataProvider.GetKBObject(model);
                SDT outputSdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(model) as SDT;
                bool outputCollection = dataProvider.GetPropertyValue<bool>("OutputCollection");
            	Jalnora.Genexus.Common.Variable itemSDVariable = new Jalnora.Genexus.Common.Variable(varsPart);
                // When OutputCollection is true the item variable is defined on the SDT. Otherwise
                // it is defined on the SDT level named by the root's CollectionItemName.
                if (outputCollection)
                    Jalnora.SELDAZO.Common.Helpers.VariableDefinitionHelper.DefineVariableOnSDT(itemSDVariable, outputSdt);
                else
                    Jalnora.SELDAZO.Common.Helpers.VariableDefinitionHelper.DefineVariableOnSDTLevel(itemSDVariable, outputSdt, (string)outputSdt.SDTStructure.Root.CollectionItemName);
                fv = new FormVariable(itemSDVariable, "DataProviderSdtItem");
                yield return fv;
        	}

            // LoadCount and LoadRow are declared only for the two kinds whose generated Load code
            // references them.
            if (gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid)
            {
                //LoadCount
                Jalnora.Genexus.Common.Variable v = new Jalnora.Genexus.Common.Variable(varsPart);
                // Numeric, so the generated code can increment it and compare it with start and
                // count.
                v.Type = eDBType.NUMERIC;
                fv = new FormVariable(v, "LoadCount");
                yield return fv;

                //LoadRow
                Jalnora.Genexus.Common.Variable loadRowVariable = new Jalnora.Genexus.Common.Variable(varsPart);
                // Boolean, matching the True comparisons and assignments in the generated Load
                // code.
                loadRowVariable.Type = eDBType.Boolean;
                fv = new FormVariable(loadRowVariable, "LoadRow");
                yield return fv;
            }

            // Only an SDT grid with no level owns its SDT. Level grids reach the SDT declared by
            // an ancestor through GetMainSDT instead.
            if (this.GridDefinesSDT())
            {
            	/// - SDTVariable
                Jalnora.Genexus.Common.Variable sdtVariable = new Jalnora.Genexus.Common.Variable(varsPart);                
                Jalnora.Genexus.Common.Objects.SDT sdt = this.GridSDT.GetKBObject(model) as Jalnora.Genexus.Common.Objects.SDT;
                Jalnora.SELDAZO.Common.Helpers.VariableDefinitionHelper.DefineVariableOnSDT(sdtVariable, sdt);
                fv = new FormVariable(sdtVariable, "SDTVariable");
                yield return fv;                
            }
            
            if (this.ContainsSelectionVariableInLayout())
            {
                /// - SELECTED, only when it is referenced in the generated layout
                Jalnora.Genexus.Common.Variable selectedVariable = new Jalnora.Genexus.Common.Variable(varsPart);
                selectedVariable.Type = eDBType.Boolean;
                fv = new FormVariable(selectedVariable, "ItemSelected");
                yield return fv;
            }
        }

        // The three kinds returned here are those whose Load code pages with start and count,
        // either generated or described in the usage tips.
        public bool RequiresPagingVariables()
        {
            GridType_Enum gridType = this.GridType;
            return gridType == GridType_Enum.WithoutBaseTable || gridType == GridType_Enum.WithoutBaseTableForEachInfered || gridType == GridType_Enum.DataProviderGrid;
        }
        
        public bool RequiresSearchVariables()
        {
            FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
            // Search variables need filters in the enum's default visualization mode (value 0) and
            // at least one FilterNode child.
            return filtersNode != null && filtersNode.VisualizationMode == default(VisualizationModeEnum) && !filtersNode.GetChildrenByType<FilterNode>().IsEmpty();
        }

		public bool RequiresSearchAction()
		{
			FiltersNode fn = this.GetChildByType<FiltersNode>();
            // A search action is needed only when the filters are shown on demand.
            return fn != null && fn.VisualizationMode == VisualizationModeEnum.OnDemand;
		}

        /// <summary>
        /// Appends the grid data definition: conditions, orders and search attributes.
        /// </summary>
        /// <param name="sb"></param>
        internal void AppendGridData(StringBuilder sb)
        {
            // Both children may be null. Each section below is still opened and closed, so empty
            // orders and search blocks are always emitted.
            FiltersNode filtersNode = this.GetChildByType<FiltersNode>();
            OrdersNode ordersNode = this.GetChildByType<OrdersNode>();

        	// The conditions argument is null for every kind except base-table grids.
        	sb.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.BeginGridData(this.GetControlNameFromId("Grid"), this.GenerateGridConditionsPropertyValue()));

            sb.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.BeginGridDataOrders());
            if (ordersNode != null)
            {
                // Each order option becomes a named order, and both items of each attribute tuple
                // are passed through unchanged.
                foreach (OrderOption option in ordersNode.GecyviLorptions())
                {
                    sb.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.BeginGridDataOrder(option.Description));
                    foreach (var orderAttribute in option.Attributes)
                        sb.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.GridDataOrderAttribute(orderAttribute.Item1, orderAttribute.Item2));
                    sb.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.EndGridDataOrder());
                }
            }
            sb.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.EndGridDataOrders());

            sb.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.BeginGridDataSearch());
            // Search entries are written only in the default visualization mode with at least one
            // child. Each FilterNode pairs "&" plus its FilterVariable name with the filter's
            // Name.
            if (filtersNode != null && !filtersNode.Children.IsEmpty() && filtersNode.VisualizationMode == default(VisualizationModeEnum))
            {
			    foreach (FilterNode filter in filtersNode.GetChildrenByType<FilterNode>())	
                    sb.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.GridDataAttribute(string.Format("&{0}", filter.GetVariableNameFromId("FilterVariable")), filter.Name));
            }
            sb.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.EndGridDataSearch());

            sb.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.EndGridData());
		}
        
        /// <summary>
        /// Gets the expression of the SDT collection loaded by the grid.
        /// </summary>
        internal string GetSDTCollection()
        {
            // Example: a main SDT variable X with level Items gives "&X.Items"; an empty level
            // gives "&X".
            string ret = string.Concat("&", GetMainSDT());
            if (!string.IsNullOrEmpty(LevelGridSDT))
                return ret + "." + LevelGridSDT;
            return ret;
        }
        
        internal string GetMainSDT()
        {
            // A grid that owns its SDT returns its own SDTVariable name.
            if (this.GridDefinesSDT())
                return this.GridSDTVariableName();

            // Otherwise the node that defines the SDT is looked up. A grid defining node recurses
            // into its GetMainSDT, and an attributes node returns its level SDT.
            BaseDesignerNode parent = SDTHandlingHelper.GetSDTDefinerNode(this) as BaseDesignerNode;
            if (parent is BaseGridNode)
            {
                var grid = parent as BaseGridNode;
                return grid.GetMainSDT();
            }
            if (parent is AttributesNode)
            {
                var attributes = parent as AttributesNode;
                return attributes.GetLevelSDT();
            }
            // Any other result, including null, throws with this grid's name and the name of the
            // SDT element it is based on.
            throw new SDPanelDesignerException(string.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, this.InternalName, BaseDesignerNode.GetBasedOnSdtElementName(this.BasedOnSdtObject, this.LevelGridSDT)));
        }
        
        internal bool GridDefinesSDT()
        {
            // Only SDT grids can own an SDT, and only when no level is set.
            if (this.GridType != GridType_Enum.SDTGrid)
                return false;
            return string.IsNullOrEmpty(LevelGridSDT);
        }
        
        internal string GridSDTVariableName()
        {
            // The name comes from the SDTVariable VariableDef pattern "{InternalName}_SDT".
            return (string)this.GetVariableNameFromId("SDTVariable");
        }
        #endregion
                
        #region Validation
        protected override bool InternalValidateData(OutputMessages output)
        {
            // Data provider grids are validated on variable names. Base-table grids always pass.
            // Any other grid fails only when it contains an OrdersNode.
            if (this.GridType == GridType_Enum.DataProviderGrid)
                return ValidateDataProviderGrid(output);
			if (this.GridType == GridType_Enum.WithBaseTable)
				return true;
			if (!this.HasChildNodeType(typeof(OrdersNode)))
				return true;
			
			// The error is positioned at this node so the designer can point the user to the
			// offending grid.
			output.Add(new OutputError(Messages.OnlyGridsWithBaseTableCanContainOrdersInSD, 
			                           MessageLevel.Error,
			                           new FormDesignerPosition(this)));
			return false;
        }

        private bool ValidateDataProviderGrid(OutputMessages output)
        {
            // Every mismatch is reported rather than stopping at the first one, and the result is
            // false if any mismatch was found.
            bool ret = true;
            List<string> validNames = this.GetValidNamesFromDataProvider();
            foreach (IGridVariableNode gridVarNode in this.GridVariables)
            {
                // Only variables that load from the data provider are checked. Names must equal a
                // leaf item name exactly, because List.Contains uses ordinal string equality.
                if (gridVarNode.LoadFromDataProvider && !validNames.Contains((string)gridVarNode.InternalName))
                {
                    ret = false;
                    output.Add(new OutputError(string.Format(Messages.VariableDoesNotMatchSDTMember, gridVarNode.InternalName, this.DataProvider.GetFullQualifiedName(((FormDesignerPart)this.FormDesignerPart).Model))));
                }
            }
            return ret;
        }

        private List<string> GetValidNamesFromDataProvider()
        {	
        	List<string> validNames = new List<string>();
			Jalnora.Architecture.Common.Objects.KBModel model = ((KBObjectPart)this.FormDesignerPart).Model;
        	// Valid names are the leaf items returned by the output SDT root's GetItems. The chain
        	// assumes DataProvider and OutputSDT both resolve, and throws otherwise.
        	foreach (SDTItem i in 
        	         (((PropertiesObject)this.DataProvider.GetKBObject(model)).GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject(model) as SDT).SDTStructure.Root.GetItems<SDTItem>()
        	         .Where(item => item.IsLeafItem))
        	{
        		validNames.Add(i.Name);
        	}
        	return validNames;
        }
        #endregion

        /// <summary>Gets the help page file.</summary>
        /// <returns>The help page Id.</returns>
        public override int GetHelpPageId()
        {
            return 20912;
        }
        
    }//class
}//namespace
